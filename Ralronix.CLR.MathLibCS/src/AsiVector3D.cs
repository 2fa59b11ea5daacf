using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// Summary description for AsiVector3D.
	/// </summary>
	[Serializable]
	public class AsiVector3D : ICloneable
	{
		#region ======== members ========

		private double _i;
		private double _j;
		private double _k;

		/// <summary>
		/// The flag lets Unitize and UnitizeThis skip recomputing the length. Every setter that
		/// changes a component must clear it.
		/// </summary>
		private bool _isUnitized;

		#endregion

		#region ======== constructor ====
		public AsiVector3D(double i, double j, double k)
		{
			_i = i;
			_j = j;
			_k = k;
		}

		public AsiVector3D()
		{
			_i = 0.0;
			_j = 0.0;
			_k = 0.0;
		}

		public AsiVector3D(AsiVector3D v)
		{
			// _isUnitized is not copied and starts false, so the copy is only renormalised when
			// needed.
			_i = v.I;
			_j = v.J;
			_k = v.K;
		}

		public AsiVector3D(AsiPoint3D pt1, AsiPoint3D pt2)
		{
			// The vector runs from pt1 to pt2. The flag stays false.
			_i = pt2._x - pt1._x;
			_j = pt2._y - pt1._y;
			_k = pt2._z - pt1._z;
		}
		#endregion

		#region ======== functions ========
		
		public void IJK(double i, double j, double k) 
		{
			_i = i;
			_j = j;
			_k = k;

			_isUnitized = false;
		}
		#endregion

		// objects
		public override string ToString()
		{
			return string.Format("{0},{1},{2}", _i, _j, _k);
		}

		#region ======== properties ========
		public double I
		{
			get { return _i; }
			set 
			{ 
				_i = value; 
				_isUnitized = false;
			}
		}

		public double J
		{
			get { return _j; }
			set
			{ 
				_j = value; 
				_isUnitized = false;
			}

		}

		public double K
		{
			get { return _k; }
			set 
			{ 
				_k = value;
				_isUnitized = false;
			}
		}
		#endregion

		public  double Length()
		{
			double len = Math.Sqrt( _i*_i + _j*_j + _k*_k );

			return len;
		}
	
		/// <summary>
		/// return a clone that is unitized
		/// </summary>
		public  AsiVector3D Unitize()
		{
			AsiVector3D retVec = new AsiVector3D();
			// This trusts the flag. Because the copy constructor does not carry the flag over,
			// only Clone and the unitize methods propagate it.
			if (_isUnitized)
			{
				retVec.IJK(_i, _j, _k);
				retVec._isUnitized = true;
			}
			else
			{
				double len = this.Length();

				// A zero vector returns a zero vector with the flag false. Callers can detect this
				// with UnitizeThis, not with this method.
				if (len != 0.0)
				{
					retVec.IJK(_i / len, _j / len, _k / len);
					retVec._isUnitized = true;
				}
			}
			return retVec;
		}

		public AsiUnitVector3D ToUnitVector()
		{
			AsiUnitVector3D unit = new AsiUnitVector3D(this.I, this.J, this.K);
			return unit;
		}

		/// <summary>
		/// unitize the vector and return true/false for success
		/// </summary>
		public bool UnitizeThis()
		{
			if (!_isUnitized)
			{
				double len = this.Length();

				if (len != 0.0)
				{
					IJK(_i / len, _j / len, _k / len);
					// IJK has just cleared the flag, so it must be set again afterwards.
					_isUnitized = true;	
				}
			}

			return _isUnitized;

		}

		/// <summary>
		/// cross a 3D vector with this vector
		///
		/// (u1, v1, w1)  X  (u2, v2, w2)
		/// = (v1w2 - w1v2)i + (w1u2 - u1w2)j + (u1v2 - v1u2)k
		///
		/// The resultant vector is orthogonal to both vectors
		/// </summary>
		public AsiVector3D Cross(AsiVector3D v)
		{
			// The cross product result is a fresh vector with the flag false, even when both
			// inputs are unit vectors.
			AsiVector3D retVec = new AsiVector3D();
			if (v != null)
			{
				retVec._i =  (this._j * v._k) - (this._k * v._j);
				retVec._j =  (this._k * v._i) - (this._i * v._k);
				retVec._k =  (this._i * v._j) - (this._j * v._i);
			}
			return retVec;
		}


		/// <summary>
		/// Dot product: u1u2 + v1v2 + w1w2
		///
		/// The dot product is 0 only if the vectors are perpendicular
		/// </summary>
		public double Dot(AsiVector3D v)
		{
			double retVal = 0;
			if (v != null)
			{
				retVal = this._i * v._i + this._j * v._j + this._k * v._k;
			}
			return retVal;
		}
		
		/// <summary>
		/// Find any unit vector orthogonal to this vector
		/// </summary>
		/// <returns></returns>
		public AsiVector3D PerpendicularVector()
		{
			AsiUnitVector3D vecX = new AsiUnitVector3D(1, 0, 0);
			AsiUnitVector3D vecY = new AsiUnitVector3D(0, 1, 0);

			// cross Y with this vector to get a perpendicular vector
			AsiUnitVector3D perpVec = vecY.Cross(this);
			// The Y cross product is zero only when this vector is parallel to Y. In that case X
			// cannot also be parallel, except for a zero input vector.
			if (!perpVec.IsValid())
			{
				// vector is parallel to the y axis - use x axis instead
				perpVec = vecX.Cross(this);
			}

            return perpVec;
		}

		#region	----- operators ----

		// additive identity
		public static AsiVector3D Add(AsiVector3D x, AsiVector3D y)
		{
			return (x + y);
		}
		public static AsiVector3D operator + (AsiVector3D x, AsiVector3D y)
		{
			AsiVector3D retVec = new AsiVector3D();
			if (x != null && y != null)
			{
				retVec._i = x._i + y._i;
				retVec._j = x._j + y._j;
				retVec._k = x._k + y._k;
			}
			return retVec;
		}
	
		// subtractive identity
		public static AsiVector3D Subtract(AsiVector3D x, AsiVector3D y)
		{
			return (x - y);
		}
		public static AsiVector3D  operator - (AsiVector3D x, AsiVector3D y) 
		{
			AsiVector3D retVec = new AsiVector3D();
			if (x != null && y != null)
			{
				retVec._i = x._i - y._i;
				retVec._j = x._j - y._j;
				retVec._k = x._k - y._k;
			}
			return retVec;
		}
			
		// multiplication identity
		public static AsiVector3D Multiply(AsiVector3D x, double y)
		{
			return (x * y);
		}
		public static AsiVector3D  operator * (AsiVector3D x, double y)
		{
			AsiVector3D retVec = new AsiVector3D();
			// Multiplying by zero skips the multiplication, but the zero vector returned is the
			// same result.
			if (x != null && y != 0.0)
			{
				retVec._i = x._i * y;
				retVec._j = x._j * y;
				retVec._k = x._k * y;
			}
			return retVec;
		}

		// division identity
		public static AsiVector3D Divide(AsiVector3D x, double y)
		{
			return (x / y);
		}
		public static AsiVector3D  operator / (AsiVector3D x, double y)
		{
			AsiVector3D retVec = new AsiVector3D();
			// Division by zero returns a zero vector rather than infinities.
			if (x != null && y != 0.0)
			{
				retVec._i = x._i / y;
				retVec._j = x._j / y;
				retVec._k = x._k / y;
			}
			return retVec;
		}

		public static AsiVector3D Negate(AsiVector3D x)
		{
			return (-x);
		}

		public static AsiVector3D operator - (AsiVector3D x)
		{
			AsiVector3D retVec = new AsiVector3D();
			if (x != null)
			{
				retVec.IJK(-x._i, -x._j, -x._k);
			}	
			return retVec;
		}
		
		#endregion
		
		public double AngleBetween(AsiVector3D obj)
		{
				// Atan2 of |u×v| and u·v stays accurate near 0 and pi, where Acos of a dot product
				// loses precision. The result lies in [0, pi].
				return Math.Atan2(this.Cross(obj).Length(), this.Dot(obj));
		}
		
		public bool ExactlyEquals(AsiVector3D vec) {
			return (_i == vec._i) &&
				   (_j == vec._j) &&
				   (_k == vec._k);
		}

		#region ICloneable Members

		public virtual object Clone()
		{
			AsiVector3D newVec = new AsiVector3D();
			newVec._i = this._i;
			newVec._j = this._j;
			newVec._k = this._k;
			newVec._isUnitized = this._isUnitized;

			return newVec;
		}

		#endregion
	}
}
