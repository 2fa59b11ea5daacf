using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A spherical surface.
	/// Defined in the parameter space by a radius (R) and a center/origin (O).
	/// Each point (P) on the sphere is:
	///     P(n) = O + R * <cos(n[1])cos(n[0]), cos(n[1])sin(n[0]), sin(n[1])> 
	///     0 <= n[0] <= 2pi
	///     -pi/2 <= n[1] <= pi/2
	/// Note that each point has a normalized vector from the center/origin.
	/// </summary>
	public class AsiSphere : GeomBase, ICloneable
	{
		// members
		// center (x,y,z)
		private AsiPoint3D _ptCen;
		// radius
		private double _rRadius;

		/// <summary>
		/// Create a default sphere with center (0, 0, 0) and radius 1. 
		/// </summary>
		public AsiSphere()
		{
			_ptCen = AsiPoint3D.Origin;
			_rRadius = 1.0;
		}

		/// <summary>
		/// Create a sphere that has a specified center and radius. Upon 
		/// initialization, these properties are set to match the specified values.
		/// </summary>
		/// <param name="ptCen">
		/// A tuple(x,y,z) value that represents the coordinates of the 
		/// center of the sphere.
		/// </param>
		/// <param name="rRadius">
		/// A Real value that represents the radius of the 
		/// sphere.
		/// </param>
		public AsiSphere(AsiPoint3D ptCen, double rRadius)
		{
			_ptCen = (AsiPoint3D)ptCen.Clone();
			_rRadius = rRadius;
		}

		/// <summary>
		/// Gets and sets the center of the sphere. Setting this property changes 
		/// the coordinates of the sphere's center.
		/// </summary>
		/// <value>An AsiPoint3D value that represents the coordinates of the center of the sphere. </value>
		public AsiPoint3D Center
		{
			get { return _ptCen; }
			set { _ptCen = value; }
		}
        
		/// <summary>
		/// Gets and sets the radius of the sphere. Setting this property changes the radius of the sphere.
		/// </summary>
		/// <value>
		/// A Real value that represents the radius in mm.
		/// </value>
		public double Radius
		{
			get { return _rRadius; }
			set { _rRadius = value; }
		}

		#region Object overrides

		public override bool IsValid()
		{
			return this.Radius > 0;
		}

		public override double Distance(AsiPoint3D pt)
		{
			// The distance is unsigned, so points inside and outside the sphere at the same gap
			// from the surface give equal values.
			return Math.Abs(this.Center.Distance(pt) - this.Radius);
		}

		public override AsiPoint3D ClosestPoint(AsiPoint3D pt)
		{
			// the closest point is the one that lies along the line between pt and center
			AsiVector3D v1 = new AsiVector3D(this.Center, pt);
			// If pt is at the center, the vector stays zero and the center itself is returned.
			v1.UnitizeThis();

			AsiPoint3D ptClosest = this.Center + (v1 * this.Radius);
			return ptClosest;
		}

		public override string ToString()
		{
			return string.Format("Sphere: cen {0}, radius {1}", this.Center.ToString(), this.Radius.ToString());
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			return new AsiSphere(this.Center, this.Radius);
		}

		#endregion

		#region Least Squares Routines

		private const int MAX_LOOPS = 50;

		private const double SPHERE_FIT_EPSILON = 1.0e-10;

		public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		{
			bool retStat = false;

			// must have at least 4 points
			if (pts.Count >= 4)
			{
				// first guess at center and radius
				AsiPoint3D ptCen = new AsiPoint3D();
				// The starting guess is the least-squares centroid, with the radius set to the
				// mean distance from it.
				ptCen.LeastSquares(pts);

				double radius = 0;
				foreach (AsiPoint3D pt in pts)
				{
					radius += ptCen.Distance(pt);
				}
				radius /= (double)pts.Count;

				// iterative loop while the dx is above epsilon or until MAX_LOOPS iterations are performed
				int nCnt;
				for (nCnt = 0; nCnt < MAX_LOOPS; nCnt++)
				{
					// build the linearized system for the center and radius corrections
					AsiMatrix AA = new AsiMatrix(pts.Count, 4);
					AsiVectorN BB = new AsiVectorN(pts.Count);
					for (int j = 0; j < pts.Count; j++)
					{
						AsiVector3D vec = new AsiVector3D(ptCen, pts[j]);
						vec.UnitizeThis();

						int nAssign = 0;
						AA.AssignPartOfRow(j, ref nAssign, (AsiVectorN)vec);

						// The radius column is -1 because the residual decreases as the radius
						// grows. This is why the radius correction below is subtracted rather than
						// added.
						AA[j, 3] = -1.0;

						BB[j] = ptCen.Distance(pts[j]) - radius;
					}

					// do a QR decomposition
					AsiVectorN solnVec = new AsiVectorN(4);
					solnVec = AA.SolveQrDecomposition(BB);

					// singular matrix
					if (solnVec == null)
					{
						// On a singular system the method returns without updating Center and
						// Radius.
						return false;
					}

					ptCen.X  += solnVec[0];
					ptCen.Y  += solnVec[1];
					ptCen.Z  += solnVec[2];
					radius -= solnVec[3];

					if (solnVec.Length() < SPHERE_FIT_EPSILON)
					{
						break;
					}
				}

				// package results
				Center = ptCen;
				Radius = radius;

				// after loop ends
				if (nCnt < MAX_LOOPS)
				{
					FillLeastSquaresStats(pts, stats, vecErrs);
					retStat = true;
				}
			}	//	if (pts.Count >= 4)

			return retStat;
		}	//	public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		#endregion
	}
}
