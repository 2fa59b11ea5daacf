using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A frame given by an origin and the angles alpha, beta, gamma (radians) about the fixed x,
	/// y and z axes. A point maps as p' = M·p + origin, where M is the transpose of
	/// Rz(gamma)·Ry(beta)·Rx(alpha): the form whose derivatives the calibration of the drive file
	/// transform (CalCalculationData) is written against.
	/// </summary>
	[Serializable]
	public class AsiABGTransformationMatrix : AsiTransformationMatrix
	{
		#region Constructors
		public AsiABGTransformationMatrix()
		{
			base.Matrix = new AsiABGRotationMatrix();
		}

		public AsiABGTransformationMatrix(AsiABGTransformationMatrix tfm)
			: this()
		{
			SetTransform(tfm);
		}

		public AsiABGTransformationMatrix(double x, double y, double z, double alpha, double beta, double gamma)
			: this()
		{
			SetTransform(x, y, z, alpha, beta, gamma);
		}

		/// <summary>
		/// The frame whose origin is the point aer.
		/// </summary>
		public AsiABGTransformationMatrix(AzElRange aer, double alpha, double beta, double gamma)
			: this()
		{
			AsiPoint3D pt = aer.ToAsiPoint3D();
			SetTransform(pt.X, pt.Y, pt.Z, alpha, beta, gamma);
		}
		#endregion

		public new AsiABGRotationMatrix Matrix
		{
			get { return (AsiABGRotationMatrix)base.Matrix; }
		}

		public new void SetTransform(double x, double y, double z, double alpha, double beta, double gamma)
		{
			Origin = new AsiPoint3D(x, y, z);
			Matrix.Set(alpha, beta, gamma);
		}

		public void SetTransform(AsiABGTransformationMatrix tfm)
		{
			SetTransform(tfm.Origin.X, tfm.Origin.Y, tfm.Origin.Z, tfm.Matrix.Alpha, tfm.Matrix.Beta, tfm.Matrix.Gamma);
		}

		public override string ToString()
		{
			return string.Format("{0},{1}", Origin, Matrix);
		}
	}

	/// <summary>
	/// The rotation of an AsiABGTransformationMatrix, kept with its alpha, beta and gamma angles.
	/// </summary>
	[Serializable]
	public class AsiABGRotationMatrix : AsiRotationMatrix
	{
		private double _alpha;
		private double _beta;
		private double _gamma;

		public double Alpha
		{
			get { return _alpha; }
		}

		public double Beta
		{
			get { return _beta; }
		}

		public double Gamma
		{
			get { return _gamma; }
		}

		/// <summary>
		/// Sets the angles and computes the matrix from them.
		/// </summary>
		public new void Set(double alpha, double beta, double gamma)
		{
			_alpha = alpha;
			_beta = beta;
			_gamma = gamma;

			double sa = Math.Sin(alpha), ca = Math.Cos(alpha);
			double sb = Math.Sin(beta), cb = Math.Cos(beta);
			double sg = Math.Sin(gamma), cg = Math.Cos(gamma);

			_dubs[0, 0] = cb * cg;
			_dubs[0, 1] = cb * sg;
			_dubs[0, 2] = -sb;

			_dubs[1, 0] = sa * sb * cg - ca * sg;
			_dubs[1, 1] = sa * sb * sg + ca * cg;
			_dubs[1, 2] = sa * cb;

			_dubs[2, 0] = ca * sb * cg + sa * sg;
			_dubs[2, 1] = ca * sb * sg - sa * cg;
			_dubs[2, 2] = ca * cb;

			// keep Rx, Ry, Rz in step with the matrix
			ComputeAngles();
		}

		public override string ToString()
		{
			return string.Format("ABG[{0},{1},{2}]", _alpha, _beta, _gamma);
		}
	}
}
