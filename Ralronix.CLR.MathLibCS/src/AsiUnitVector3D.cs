using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A 3D direction of unit length. Every constructor and IJK unitize their input; a zero input
	/// leaves the zero vector, which IsValid reports as not valid. It converts both ways with
	/// AsiVector3D: to a unit vector by unitizing. Arithmetic is done on AsiVector3D, so callers
	/// cast first: (AsiVector3D)unit * d.
	/// </summary>
	[Serializable]
	public class AsiUnitVector3D : ICloneable
	{
		#region ======== members ========

		private double _i;
		private double _j;
		private double _k;

		#endregion

		#region ======== constructor ====
		/// <summary>
		/// The unit vector along z.
		/// </summary>
		public AsiUnitVector3D()
		{
			_k = 1.0;
		}

		public AsiUnitVector3D(double i, double j, double k)
		{
			IJK(i, j, k);
		}

		public AsiUnitVector3D(AsiVector3D v)
		{
			IJK(v.I, v.J, v.K);
		}

		/// <summary>
		/// The direction from pt1 to pt2.
		/// </summary>
		public AsiUnitVector3D(AsiPoint3D pt1, AsiPoint3D pt2)
		{
			IJK(pt2.X - pt1.X, pt2.Y - pt1.Y, pt2.Z - pt1.Z);
		}
		#endregion

		#region ======== properties ========
		public double I
		{
			get { return _i; }
		}

		public double J
		{
			get { return _j; }
		}

		public double K
		{
			get { return _k; }
		}

		public static AsiUnitVector3D UnitI
		{
			get { return new AsiUnitVector3D(1.0, 0.0, 0.0); }
		}

		public static AsiUnitVector3D UnitJ
		{
			get { return new AsiUnitVector3D(0.0, 1.0, 0.0); }
		}

		public static AsiUnitVector3D UnitK
		{
			get { return new AsiUnitVector3D(0.0, 0.0, 1.0); }
		}
		#endregion

		#region ======== functions ========
		/// <summary>
		/// Sets the direction; the components are unitized.
		/// </summary>
		public void IJK(double i, double j, double k)
		{
			double len = Math.Sqrt(i * i + j * j + k * k);
			if (len == 0.0)
			{
				_i = _j = _k = 0.0;
				return;
			}
			_i = i / len;
			_j = j / len;
			_k = k / len;
		}

		/// <summary>
		/// 1, or 0 for the zero vector.
		/// </summary>
		public double Length()
		{
			return Math.Sqrt(_i * _i + _j * _j + _k * _k);
		}

		/// <summary>
		/// False for the zero vector (a unit vector made from a zero input or a zero cross
		/// product).
		/// </summary>
		public bool IsValid()
		{
			return Length() > 0.0;
		}

		public double Dot(AsiVector3D v)
		{
			return ((AsiVector3D)this).Dot(v);
		}

		/// <summary>
		/// The cross product, not unitized: its length is the sine of the angle to a unit v.
		/// Assigned to an AsiUnitVector3D it becomes the unit normal of both.
		/// </summary>
		public AsiVector3D Cross(AsiVector3D v)
		{
			return ((AsiVector3D)this).Cross(v);
		}

		public override string ToString()
		{
			return string.Format("{0},{1},{2}", _i, _j, _k);
		}

		public object Clone()
		{
			AsiUnitVector3D v = new AsiUnitVector3D();
			v._i = _i;
			v._j = _j;
			v._k = _k;
			return v;
		}
		#endregion

		#region	----- operators ----
		public static AsiVector3D operator *(AsiUnitVector3D v, double d)
		{
			return (AsiVector3D)v * d;
		}
		#endregion

		#region	----- conversions ----
		public static implicit operator AsiVector3D(AsiUnitVector3D v)
		{
			return (v == null) ? null : new AsiVector3D(v._i, v._j, v._k);
		}

		public static implicit operator AsiUnitVector3D(AsiVector3D v)
		{
			return (v == null) ? null : new AsiUnitVector3D(v);
		}
		#endregion
	}
}
