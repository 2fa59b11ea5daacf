/*
 * Holds the result of a measurement action: a label and error passed to ActionData, plus one
 * azimuth/elevation/range/quality point. That point is exposed both as angles and range and as
 * Cartesian X, Y and Z. LineActionData adds a second azimuth/elevation/range point and
 * SphereActionData adds a radius; both have internal constructors. GetMeasurementPoints extends
 * the base collection, and LogFileString writes base.ToString() followed by the first point
 * converted to user units.
 */
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
	using System;
	using Ralronix.CLR.MathLibCS;
	using Ralronix.CLR.Core;

	public class PointActionData : ActionData, IPointConverter
	{
		//Members
		private AzElRangeQuality _ap = null;

		public PointActionData(string label, AzElRangeQuality ap, ClrError errorCode, string errorString) : base(label, errorCode, errorString)
		{
			_ap = ap;
		}

		[System.ComponentModel.Browsable(false)]
		public AzElRangeQuality ActionData
		{
			get
			{
				return (_ap);
			}
			set
			{
				_ap = value;
			}
		}

		public double Quality
		{
			get
			{
				return (_ap.Quality);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(Point3DConverter))]
		public double X
		{
			get
			{
				// Each of X, Y and Z converts the whole polar point again, so reading all three
				// performs three conversions.
				AsiPoint3D rP = _ap.ToAsiPoint3D();
				return (rP.X);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(Point3DConverter))]
		public double Y
		{
			get
			{
				AsiPoint3D rP = _ap.ToAsiPoint3D();
				return (rP.Y);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(Point3DConverter))]
		public double Z
		{
			get
			{
				AsiPoint3D rP = _ap.ToAsiPoint3D();
				return (rP.Z);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		public double Range
		{
			get
			{
				return (_ap.Range);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		public double Azimuth
		{
			get
			{
				return (_ap.Az);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		public double Elevation
		{
			get
			{
				return (_ap.El);
			}
		}

		public override AsiPoint3DCollection GetMeasurementPoints()
		{
			AsiPoint3DCollection bap = base.GetMeasurementPoints();
			// The point is appended after whatever the base collection holds; LineActionData then
			// appends its second point after this one.
			bap.Add(_ap.ToAsiPoint3D());
			return (bap);
		}

		public override string LogFileString()
		{
			DisplayFormat df = DisplayFormat.TheInstance;
			AsiPoint3D ap = df.PointUnitsToUserUnits(ConverterPoint);

			// Numbers are formatted with the current culture, so the decimal separator follows the
			// machine's locale; LineActionData uses the invariant culture instead.
			return (String.Format(@"{0}, {1}, {2}, {3}", base.ToString(), ap.X, ap.Y, ap.Z));
		}

		[System.ComponentModel.Browsable(false)]
		public AsiPoint3D ConverterPoint
		{
			get
			{
				return (_ap.ToAsiPoint3D());
			}
			set
			{
			}
		}
	}

	public class LineActionData : PointActionData
	{
		private AzElRange _a2p = null;

		internal LineActionData(string label, AzElRangeQuality ap, AzElRange a2p, ClrError errorCode, string errorString)
			: base(label, ap, errorCode, errorString)
		{
			_a2p = a2p;
		}

		[System.ComponentModel.TypeConverter(typeof(Point3DConverter))]
		public double X2
		{
			get
			{
				AsiPoint3D rP = _a2p.ToAsiPoint3D();
				return (rP.X);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(Point3DConverter))]
		public double Y2
		{
			get
			{
				AsiPoint3D rP = _a2p.ToAsiPoint3D();
				return (rP.Y);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(Point3DConverter))]
		public double Z2
		{
			get
			{
				AsiPoint3D rP = _a2p.ToAsiPoint3D();
				return (rP.Z);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		public double Range2
		{
			get
			{
				return (_a2p.Range);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		public double Azimuth2
		{
			get
			{
				return (_a2p.Az);
			}
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		public double Elevation2
		{
			get
			{
				return (_a2p.El);
			}
		}

		public override AsiPoint3DCollection GetMeasurementPoints()
		{
			AsiPoint3DCollection bap = base.GetMeasurementPoints();
			bap.Add(_a2p.ToAsiPoint3D());
			return (bap);
		}

		public override string LogFileString()
		{
			DisplayFormat df = DisplayFormat.TheInstance;
			// Only the first point is written; the second point in _a2p does not appear in the log
			// line.
			AsiPoint3D ap = df.PointUnitsToUserUnits(this.ConverterPoint);

			// The invariant culture with the round-trip R format gives a '.' decimal separator and
			// enough digits to parse each coordinate back to the same double.
			string str = String.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0:R}, {1:R}, {2:R}, {3:R}", base.ToString(), ap.X, ap.Y, ap.Z);
			return (str);
		}
	}

	public class SphereActionData : PointActionData
	{
		private double _rRadius = 0.0;

		internal SphereActionData(string label, AzElRangeQuality ap, double radius, ClrError errorCode, string errorString) : base(label, ap, errorCode, errorString)
		{
			_rRadius = radius;
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		public double Radius
		{
			get
			{
				return (_rRadius);
			}
		}

		public override string LogFileString()
		{
			DisplayFormat df = DisplayFormat.TheInstance;
			AsiPoint3D ap = df.PointUnitsToUserUnits(this.ConverterPoint);

			// Same format as PointActionData, so the radius does not appear in the log line.
			return (String.Format(@"{0}, {1}, {2}, {3}", base.ToString(), ap.X, ap.Y, ap.Z));
		}
	}
}
