using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A point in the instrument's spherical coordinates: azimuth and elevation in radians and a
	/// range. In XYZ the point is
	///     x = -range·cos(el)·sin(az), y = range·sin(el), z = range·cos(el)·cos(az)
	/// (the conversion the scan rate calculation of UserScanLine uses).
	/// </summary>
	[Serializable]
	public class AzElRange : ICloneable
	{
		private double _az;
		private double _el;
		private double _range;

		#region Constructors
		public AzElRange()
		{
		}

		public AzElRange(double az, double el, double range)
		{
			_az = az;
			_el = el;
			_range = range;
		}

		public AzElRange(AsiPoint3D pt)
		{
			Set(pt);
		}

		public AzElRange(AzElRange aer)
		{
			Set(aer);
		}
		#endregion

		#region Properties
		public double Az
		{
			get { return _az; }
			set { _az = value; }
		}

		public double El
		{
			get { return _el; }
			set { _el = value; }
		}

		public double Range
		{
			get { return _range; }
			set { _range = value; }
		}
		#endregion

		#region Functions
		public void Set(AzElRange aer)
		{
			_az = aer._az;
			_el = aer._el;
			_range = aer._range;
		}

		/// <summary>
		/// Sets the angles and range of an XYZ point. The origin gives all zeros.
		/// </summary>
		public void Set(AsiPoint3D pt)
		{
			_range = Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y + pt.Z * pt.Z);
			_el = (_range == 0) ? 0 : Math.Asin(pt.Y / _range);
			_az = Math.Atan2(-pt.X, pt.Z);
		}

		public static AzElRange FromPoint(AsiPoint3D pt)
		{
			return new AzElRange(pt);
		}

		public AsiPoint3D ToAsiPoint3D()
		{
			double cosEl = Math.Cos(_el);
			return new AsiPoint3D(-_range * cosEl * Math.Sin(_az), _range * Math.Sin(_el), _range * cosEl * Math.Cos(_az));
		}

		/// <summary>
		/// The same point seen with the head flipped: azimuth turned half a turn (kept within
		/// -pi..pi) and elevation mirrored through the zenith.
		/// </summary>
		public AzElRange Flip()
		{
			double az = _az + Math.PI;
			if (az > Math.PI) az -= 2 * Math.PI;
			return new AzElRange(az, Math.PI - _el, _range);
		}

		public override string ToString()
		{
			return string.Format("{0},{1},{2}", _az, _el, _range);
		}

		public object Clone()
		{
			return new AzElRange(this);
		}
		#endregion
	}
}
