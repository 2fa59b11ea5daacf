/*
 * Holds the user's display settings in one shared instance: linear and angular units, decimal
 * counts and a display frame. It converts between internal values and those units. Scalars are
 * only scaled, points are taken into the display frame and then scaled, and vectors are only
 * rotated. Formatting applies the decimal counts in the current culture. A separate converter
 * shows doubles with two decimals in property grids.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// Converts between internal units (metres, radians, instrument frame) and the user's
	/// display units and frame, and formats values for display.
	/// </summary>
	public class DisplayFormat
	{
		public enum LinearUnitType { Meters, Millimeters, Inches, Feet };
		public enum AngularUnitType { Degrees, Radians, ArcSeconds };

		/// <summary>
		/// Created once when the type loads, so settings changed through TheInstance are seen by
		/// every caller that reads TheInstance.
		/// </summary>
		private static readonly DisplayFormat _theInstance = new DisplayFormat();

		public static DisplayFormat TheInstance
		{
			get { return _theInstance; }
		}

		public static double CelsiusToFahrenheit(double c)
		{
			return c * 9.0 / 5.0 + 32.0;
		}

		#region Settings
		public LinearUnitType LinearUnits
		{
			get { return _linearUnits; }
			set { _linearUnits = value; }
		}

		public AngularUnitType AngularUnits
		{
			get { return _angularUnits; }
			set { _angularUnits = value; }
		}

		public int LinearDecimals = 3;
		public int AngularDecimals = 4;
		public int VectorDecimals = 6;

		/// <summary>
		/// The display frame, given in the instrument frame (identity by default).
		/// </summary>
		public AsiTransformationMatrix CoordinateSystem
		{
			get { return _frame; }
			set { _frame = value; }
		}

		public string LinearUnitsSuffix
		{
			get
			{
				switch (_linearUnits)
				{
					case LinearUnitType.Millimeters: return "mm";
					case LinearUnitType.Inches: return "in";
					case LinearUnitType.Feet: return "ft";
					default: return "m";
				}
			}
		}

		public string AngularUnitsSuffix
		{
			get
			{
				switch (_angularUnits)
				{
					case AngularUnitType.Radians: return "rad";
					case AngularUnitType.ArcSeconds: return "arcsec";
					default: return "deg";
				}
			}
		}
		#endregion

		#region Conversions
		/// <summary>
		/// Factor from metres to the chosen unit. For example, 0.0254 m in Inches is 0.0254 * (1 /
		/// 0.0254) = 1 in, and in Millimeters it is 25.4 mm. Meters and any unlisted value use 1,
		/// which matches the "m" suffix.
		/// </summary>
		private double LinearScale
		{
			get
			{
				switch (_linearUnits)
				{
					case LinearUnitType.Millimeters: return 1000.0;
					case LinearUnitType.Inches: return 1.0 / 0.0254;
					case LinearUnitType.Feet: return 1.0 / 0.3048;
					default: return 1.0;
				}
			}
		}

		/// <summary>
		/// Factor from radians. pi/2 rad shows as 90 in Degrees, or 324000 in ArcSeconds. Degrees
		/// and any unlisted value use 180/pi.
		/// </summary>
		private double AngularScale
		{
			get
			{
				switch (_angularUnits)
				{
					case AngularUnitType.Radians: return 1.0;
					case AngularUnitType.ArcSeconds: return 180.0 * 3600.0 / Math.PI;
					default: return 180.0 / Math.PI;
				}
			}
		}

		public double LinearUnitsToUserUnits(double r) { return r * LinearScale; }
		public double UserUnitsToLinearUnits(double r) { return r / LinearScale; }
		public double AngularUnitsToUserUnits(double a) { return a * AngularScale; }
		public double UserUnitsToAngularUnits(double a) { return a / AngularScale; }

		/// <summary>
		/// Maps the point into the display frame before scaling. UserUnitsToPointUnits does the
		/// steps in reverse order (divide, then Multiply), so the two undo each other.
		/// </summary>
		public AsiPoint3D PointUnitsToUserUnits(AsiPoint3D pt)
		{
			AsiPoint3D p = _frame.InverseMultiply(pt);
			return new AsiPoint3D(p.X * LinearScale, p.Y * LinearScale, p.Z * LinearScale);
		}

		public AsiPoint3D UserUnitsToPointUnits(AsiPoint3D pt)
		{
			return _frame.Multiply(new AsiPoint3D(pt.X / LinearScale, pt.Y / LinearScale, pt.Z / LinearScale));
		}

		/// <summary>
		/// Vectors are rotated with the transpose of _frame.Matrix and never scaled by LinearScale.
		/// The transpose undoes the matrix only when the matrix is orthonormal.
		/// </summary>
		public AsiVector3D VectorUnitsToUserUnits(AsiVector3D vec)
		{
			return _frame.Matrix.Transpose().Multiply(vec);
		}

		public AsiVector3D UserUnitsToVectorUnits(AsiVector3D vec)
		{
			return _frame.Matrix.Multiply(vec);
		}
		#endregion

		#region Formatting
		public string FormatLinearToString(double r)
		{
			// The decimal count is read on each call, so a change to LinearDecimals applies to the
			// next string. The separator follows the current culture, so the text may not parse
			// back under another culture.
			return r.ToString("F" + LinearDecimals, CultureInfo.CurrentCulture);
		}

		public string FormatAngleToString(double a)
		{
			return a.ToString("F" + AngularDecimals, CultureInfo.CurrentCulture);
		}

		public string FormatVectorToString(double v)
		{
			return v.ToString("F" + VectorDecimals, CultureInfo.CurrentCulture);
		}
		#endregion

		private LinearUnitType _linearUnits = LinearUnitType.Millimeters;
		private AngularUnitType _angularUnits = AngularUnitType.Degrees;
		private AsiTransformationMatrix _frame = new AsiTransformationMatrix();
	}

	/// <summary>
	/// Shows a double with two decimals (qualities, ratios) in property grids.
	/// </summary>
	public class DoubleFormatterConverter : DoubleConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is double)
			{
				return ((double)value).ToString("F2", culture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
