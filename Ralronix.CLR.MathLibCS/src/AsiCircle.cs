using System;
using System.Collections.Generic;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A circle in 3D space: a center, the unit normal of its plane and a radius.
	/// </summary>
	[Serializable]
	public class AsiCircle : GeomBase, ICloneable
	{
		private AsiPoint3D _ptCen;
		private AsiUnitVector3D _normal;
		private double _rRadius;

		private const int MAX_LOOPS = 50;
		private const double CIRCLE_FIT_EPSILON = 1.0e-12;

		/// <summary>
		/// The unit circle about the origin in the plane z = 0.
		/// </summary>
		public AsiCircle()
		{
			_ptCen = new AsiPoint3D();
			_normal = AsiUnitVector3D.UnitK;
			_rRadius = 1.0;
		}

		public AsiCircle(AsiPoint3D ptCen, AsiVector3D normal, double rRadius)
		{
			_ptCen = new AsiPoint3D(ptCen);
			_normal = new AsiUnitVector3D(normal);
			_rRadius = rRadius;
		}

		public AsiPoint3D Center
		{
			get { return _ptCen; }
			set { _ptCen = value; }
		}

		public AsiUnitVector3D Normal
		{
			get { return _normal; }
			set { _normal = value; }
		}

		public double Radius
		{
			get { return _rRadius; }
			set { _rRadius = value; }
		}

		public override bool IsValid()
		{
			return _ptCen != null && _ptCen.IsValid() && _normal != null && _normal.IsValid() && _rRadius > 0;
		}

		/// <summary>
		/// The distance from the point to the nearest point of the circle line.
		/// </summary>
		public override double Distance(AsiPoint3D pt)
		{
			AsiVector3D v = new AsiVector3D(_ptCen, pt);
			double h = v.Dot(_normal);
			double rho = (v - (AsiVector3D)_normal * h).Length();
			return Math.Sqrt(h * h + (rho - _rRadius) * (rho - _rRadius));
		}

		/// <summary>
		/// The nearest point of the circle line. For a point on the axis every point of the
		/// circle is as near; the center is returned then.
		/// </summary>
		public override AsiPoint3D ClosestPoint(AsiPoint3D pt)
		{
			AsiVector3D v = new AsiVector3D(_ptCen, pt);
			AsiVector3D radial = v - (AsiVector3D)_normal * v.Dot(_normal);
			radial.UnitizeThis();
			return _ptCen + radial * _rRadius;
		}

		public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		{
			return LeastSquares(pts, stats, vecErrs, null);
		}

		/// <summary>
		/// Fits the circle: a least squares plane through the points, then a circle in that plane
		/// (algebraic start, refined on the radial distances).
		/// </summary>
		/// <param name="weights">One weight per point (0 rejects the point), or null.</param>
		public bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs, List<double> weights)
		{
			AsiPlane pln = new AsiPlane(new AsiPoint3D(), (_normal != null && _normal.IsValid()) ? _normal : AsiUnitVector3D.UnitK);
			if (!pln.LeastSquares(pts, null, weights, null, null)) return false;

			// in-plane axes
			AsiUnitVector3D u = pln.Vector.Cross(((AsiVector3D)pln.Vector).PerpendicularVector());
			AsiUnitVector3D w = pln.Vector.Cross(u);

			int n = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				if (weights == null || weights[i] > 0) n++;
			}
			double[] x = new double[n], y = new double[n], sw = new double[n];
			for (int i = 0, k = 0; i < pts.Count; i++)
			{
				double wt = (weights == null) ? 1.0 : weights[i];
				if (wt <= 0) continue;
				AsiVector3D v = new AsiVector3D(pln.Point, pts[i]);
				x[k] = v.Dot(u);
				y[k] = v.Dot(w);
				sw[k] = Math.Sqrt(wt);
				k++;
			}

			// algebraic fit: x² + y² + D·x + E·y + F = 0
			AsiMatrix A = new AsiMatrix(n, 3);
			AsiVectorN B = new AsiVectorN(n);
			for (int i = 0; i < n; i++)
			{
				A[i, 0] = sw[i] * x[i];
				A[i, 1] = sw[i] * y[i];
				A[i, 2] = sw[i];
				B[i] = -sw[i] * (x[i] * x[i] + y[i] * y[i]);
			}
			AsiVectorN s = A.SolveQrDecomposition(B);
			if (s == null) return false;
			double a = -s[0] / 2, b = -s[1] / 2;
			double r2 = a * a + b * b - s[2];
			if (!(r2 > 0)) return false;
			double r = Math.Sqrt(r2);

			// geometric refinement of the center (a, b) and radius r
			for (int nLoop = 0; nLoop < MAX_LOOPS; nLoop++)
			{
				AsiMatrix J = new AsiMatrix(n, 3);
				AsiVectorN F = new AsiVectorN(n);
				for (int i = 0; i < n; i++)
				{
					double dx = x[i] - a, dy = y[i] - b;
					double rho = Math.Sqrt(dx * dx + dy * dy);
					if (rho == 0) return false;
					J[i, 0] = sw[i] * dx / rho;
					J[i, 1] = sw[i] * dy / rho;
					J[i, 2] = sw[i];
					F[i] = sw[i] * (rho - r);
				}
				AsiVectorN delta = J.SolveQrDecomposition(F);
				if (delta == null) return false;
				a += delta[0];
				b += delta[1];
				r += delta[2];
				if (delta.Length() < CIRCLE_FIT_EPSILON * Math.Max(1.0, r)) break;
			}

			Center = pln.Point + (AsiVector3D)u * a + (AsiVector3D)w * b;
			Normal = pln.Vector;
			Radius = r;

			FillLeastSquaresStats(pts, stats, vecErrs);
			return true;
		}

		public override string ToString()
		{
			return string.Format("Circle: cen {0}, normal {1}, radius {2}", _ptCen.ToString(), _normal.ToString(), _rRadius.ToString());
		}

		public virtual object Clone()
		{
			return new AsiCircle(_ptCen, _normal, _rRadius);
		}
	}
}
