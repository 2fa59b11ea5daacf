using System;
using System.Collections.Generic;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// An infinite plane, given by a point on it and its unit normal.
	/// </summary>
	[Serializable]
	public class AsiPlane : GeomBase, ICloneable
	{
		/// <summary>
		/// A point on the plane.
		/// </summary>
		private AsiPoint3D _pt;

		/// <summary>
		/// The unit normal of the plane.
		/// </summary>
		private AsiUnitVector3D _vec;

		/// <summary>
		/// The plane z = 0.
		/// </summary>
		public AsiPlane()
		{
			_pt = new AsiPoint3D();
			_vec = AsiUnitVector3D.UnitK;
		}

		/// <summary>
		/// The plane through a point with the given normal. The magnitude of the normal does not
		/// matter.
		/// </summary>
		public AsiPlane(AsiPoint3D pt, AsiVector3D normal)
		{
			_pt = new AsiPoint3D(pt);
			_vec = new AsiUnitVector3D(normal);
		}

		public AsiPoint3D Point
		{
			get { return _pt; }
			set { _pt = value; }
		}

		/// <summary>
		/// The unit normal of the plane.
		/// </summary>
		public AsiUnitVector3D Vector
		{
			get { return _vec; }
			set { _vec = value; }
		}

		public override bool IsValid()
		{
			return _pt != null && _vec != null && _pt.IsValid() && _vec.IsValid();
		}

		/// <summary>
		/// The unsigned distance of a point from the plane.
		/// </summary>
		public override double Distance(AsiPoint3D pt)
		{
			return Math.Abs(new AsiVector3D(_pt, pt).Dot(_vec));
		}

		public override AsiPoint3D ClosestPoint(AsiPoint3D pt)
		{
			return Project(pt);
		}

		/// <summary>
		/// Projects a point onto the plane along the normal.
		/// </summary>
		public AsiPoint3D Project(AsiPoint3D pt)
		{
			double d = new AsiVector3D(_pt, pt).Dot(_vec);
			return pt - (AsiVector3D)_vec * d;
		}

		/// <summary>
		/// The point where the line meets the plane, or null when the line is parallel to it.
		/// </summary>
		public AsiPoint3D Intersect(AsiLine ln)
		{
			double den = ln.Vector.Dot(_vec);
			if (Math.Abs(den) < 1.0e-12) return null;

			double t = new AsiVector3D(ln.Point, _pt).Dot(_vec) / den;
			return ln.Point + (AsiVector3D)ln.Vector * t;
		}

		/// <summary>
		/// Returns the best fit plane of the points. On failure the plane is not valid.
		/// </summary>
		public static AsiPlane LSQ(AsiPoint3DCollection pts)
		{
			AsiPlane pln = new AsiPlane();
			if (!pln.LeastSquares(pts))
			{
				pln.Vector = new AsiUnitVector3D(0, 0, 0);
			}
			return pln;
		}

		public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		{
			return LeastSquares(pts, new AsiUnitVector3D(), null, stats, vecErrs);
		}

		/// <summary>
		/// Fits the plane, and returns in axis the direction in which the points spread most
		/// (the direction of their best fit line).
		/// </summary>
		public bool LeastSquares(AsiPoint3DCollection pts, AsiUnitVector3D axis)
		{
			return LeastSquares(pts, axis, null, null, null);
		}

		/// <summary>
		/// Weighted least squares plane: the plane through the weighted centroid whose normal is
		/// the direction of least weighted spread. Points of weight 0 do not count, but get their
		/// distance in the stats. The normal keeps the side of the previous normal. axis receives
		/// the direction of most spread, pointing from the first point toward the last.
		/// </summary>
		/// <param name="weights">One weight per point, or null for equal weights.</param>
		public bool LeastSquares(AsiPoint3DCollection pts, AsiUnitVector3D axis, List<double> weights, AsiStat stats, AsiVectorN vecErrs)
		{
			// weighted centroid
			double wSum = 0;
			int nUsed = 0;
			double x = 0, y = 0, z = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				double w = (weights == null) ? 1.0 : weights[i];
				if (w <= 0) continue;
				x += w * pts[i].X;
				y += w * pts[i].Y;
				z += w * pts[i].Z;
				wSum += w;
				nUsed++;
			}
			if (nUsed < 3) return false;
			AsiPoint3D cen = new AsiPoint3D(x / wSum, y / wSum, z / wSum);

			// weighted scatter matrix; being symmetric, its SVD gives its eigenvectors
			AsiMatrix scatter = new AsiMatrix(3, 3);
			for (int i = 0; i < pts.Count; i++)
			{
				double w = (weights == null) ? 1.0 : weights[i];
				if (w <= 0) continue;
				double[] d = { pts[i].X - cen.X, pts[i].Y - cen.Y, pts[i].Z - cen.Z };
				for (int r = 0; r < 3; r++)
					for (int c = 0; c < 3; c++)
						scatter[r, c] += w * d[r] * d[c];
			}

			AsiVectorN singular = new AsiVectorN(3);
			AsiMatrix v = new AsiMatrix(3, 3);
			AsiMatrix u = new AsiMatrix(scatter);
			if (!scatter.Svd(u, singular, v)) return false;

			int nMin = 0, nMax = 0;
			for (int i = 1; i < 3; i++)
			{
				if (singular[i] < singular[nMin]) nMin = i;
				if (singular[i] > singular[nMax]) nMax = i;
			}
			// all points in one spot: no plane
			if (singular[nMax] <= 0 || nMin == nMax) return false;

			AsiVector3D normal = new AsiVector3D(v[0, nMin], v[1, nMin], v[2, nMin]);
			if (_vec != null && normal.Dot(_vec) < 0) normal = -normal;

			if (axis != null)
			{
				AsiVector3D major = new AsiVector3D(v[0, nMax], v[1, nMax], v[2, nMax]);
				if (major.Dot(new AsiVector3D(pts[0], pts[pts.Count - 1])) < 0) major = -major;
				major.UnitizeThis();
				axis.IJK(major.I, major.J, major.K);
			}

			Point = cen;
			Vector = new AsiUnitVector3D(normal);

			FillLeastSquaresStats(pts, stats, vecErrs);
			return true;
		}

		public override string ToString()
		{
			return string.Format("Plane: pt {0}, vec {1}", _pt.ToString(), _vec.ToString());
		}

		public object Clone()
		{
			return new AsiPlane(_pt, _vec);
		}
	}
}
