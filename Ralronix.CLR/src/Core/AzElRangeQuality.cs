using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// A measured point in instrument coordinates with its quality (0..100).
	/// </summary>
	public class AzElRangeQuality : AzElRange
	{
		public AzElRangeQuality()
		{
		}

		public AzElRangeQuality(double range, double az, double el, double quality)
			: base(az, el, range)
		{
			_rQuality = quality;
		}

		public AzElRangeQuality(AzElRange aer, double quality)
			: base(aer)
		{
			_rQuality = quality;
		}

		public double Quality
		{
			get { return _rQuality; }
			set { _rQuality = value; }
		}

		private double _rQuality;
	}

	/// <summary>
	/// A vector given by two points in instrument coordinates: Point and Point2.
	/// </summary>
	public class AzElRangeVector
	{
		public AzElRangeVector()
		{
		}

		public AzElRangeVector(AzElRange pt, AzElRange pt2)
		{
			_pt = pt;
			_pt2 = pt2;
		}

		public AzElRange Point
		{
			get { return _pt; }
			set { _pt = value; }
		}

		public AzElRange Point2
		{
			get { return _pt2; }
			set { _pt2 = value; }
		}

		/// <summary>
		/// The first point in XYZ.
		/// </summary>
		public AsiPoint3D XYZ
		{
			get { return _pt.ToAsiPoint3D(); }
		}

		/// <summary>
		/// The unit direction from Point to Point2.
		/// </summary>
		public AsiVector3D IJK
		{
			get { return new AsiVector3D(_pt.ToAsiPoint3D(), _pt2.ToAsiPoint3D()).Unitize(); }
		}

		private AzElRange _pt = new AzElRange();
		private AzElRange _pt2 = new AzElRange();
	}

	/// <summary>
	/// A vector (or a scan point with its second return) with a quality (0..100).
	/// </summary>
	public class AzElRangeVectorQuality : AzElRangeVector
	{
		public AzElRangeVectorQuality()
		{
		}

		public AzElRangeVectorQuality(AzElRange pt, AzElRange pt2, double quality)
			: base(pt, pt2)
		{
			_rQuality = quality;
		}

		/// <summary>
		/// A point and a direction: Point2 is pt + vec.
		/// </summary>
		public AzElRangeVectorQuality(AsiPoint3D pt, AsiVector3D vec, double quality)
			: base(new AzElRange(pt), new AzElRange(pt + vec))
		{
			_rQuality = quality;
		}

		public double Quality
		{
			get { return _rQuality; }
			set { _rQuality = value; }
		}

		private double _rQuality;
	}
}
