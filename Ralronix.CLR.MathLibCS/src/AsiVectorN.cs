using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A vector of n doubles, used with AsiMatrix by the solvers.
	/// </summary>
	[Serializable]
	public class AsiVectorN : IAsiVectorN, ICloneable
	{
		internal double[] _dubs;

		#region ======== constructor ====
		public AsiVectorN()
		{
			_dubs = new double[0];
		}

		public AsiVectorN(int n)
		{
			_dubs = new double[n];
		}
		#endregion

		public int Dimension
		{
			get { return _dubs.Length; }
		}

		public double this[int index]
		{
			get { return _dubs[index]; }
			set { _dubs[index] = value; }
		}

		/// <summary>
		/// Euclidean norm.
		/// </summary>
		public double Length()
		{
			double ssq = 0.0;
			foreach (double d in _dubs)
			{
				ssq += d * d;
			}
			return Math.Sqrt(ssq);
		}

		public void ZeroFill()
		{
			Array.Clear(_dubs, 0, _dubs.Length);
		}

		/// <summary>
		/// Resizes the vector, keeping the leading values. New elements are zero.
		/// </summary>
		public void ReDimension(int n)
		{
			Array.Resize(ref _dubs, n);
		}

		public static explicit operator AsiVectorN(AsiVector3D vec)
		{
			AsiVectorN v = new AsiVectorN(3);
			v._dubs[0] = vec.I;
			v._dubs[1] = vec.J;
			v._dubs[2] = vec.K;
			return v;
		}

		public override string ToString()
		{
			return string.Join(",", _dubs);
		}

		public object Clone()
		{
			AsiVectorN v = new AsiVectorN();
			v._dubs = (double[])_dubs.Clone();
			return v;
		}
	}
}
