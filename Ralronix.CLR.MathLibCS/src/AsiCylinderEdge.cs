using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// The edge of a hole: the circle where a cylindrical bore meets the surface plane around it.
	/// Center and Normal give the surface plane and Radius the bore. The fit takes points on the
	/// surface around the hole and on the bore wall down to AllowedDepth below the surface;
	/// points closer than ChamferEdge to the edge circle lie on the chamfer and are not used.
	/// </summary>
	[Serializable]
	public class AsiCylinderEdge : AsiCircle
	{
		private double _allowedDepth;
		private double _chamferEdge;

		private const int MAX_LOOPS = 20;
		private const double EDGE_FIT_EPSILON = 1.0e-9;

		/// <param name="guess">The starting edge circle.</param>
		/// <param name="allowedDepth">How far from the surface plane wall points are used.</param>
		/// <param name="chamferEdge">Points nearer than this to the edge circle are left out.</param>
		public AsiCylinderEdge(AsiCircle guess, double allowedDepth, double chamferEdge)
			: base(guess.Center, guess.Normal, guess.Radius)
		{
			_allowedDepth = allowedDepth;
			_chamferEdge = chamferEdge;
		}

		public double AllowedDepth
		{
			get { return _allowedDepth; }
			set { _allowedDepth = value; }
		}

		public double ChamferEdge
		{
			get { return _chamferEdge; }
			set { _chamferEdge = value; }
		}

		/// <summary>
		/// The distance from the nearer of the two surfaces: the plane outside the bore, the bore
		/// wall.
		/// </summary>
		public override double Distance(AsiPoint3D pt)
		{
			double h, rho;
			Split(pt, out h, out rho);
			double toWall = Math.Abs(rho - Radius);
			double toPlane = (rho >= Radius) ? Math.Abs(h) : Math.Sqrt(h * h + toWall * toWall);
			return Math.Min(toPlane, toWall);
		}

		/// <summary>
		/// Alternately fits the surface plane to the points nearer the plane and the bore circle
		/// to the points nearer the wall, projected into the plane, until the edge stops moving.
		/// Fails when fewer than three wall points lie farther off the plane than any surface
		/// point does: the scan shows no bore wall.
		/// </summary>
		public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		{
			int nWallPts = 0;
			for (int nLoop = 0; nLoop < MAX_LOOPS; nLoop++)
			{
				AsiPoint3DCollection planePts = new AsiPoint3DCollection();
				AsiPoint3DCollection wallPts = new AsiPoint3DCollection();
				foreach (AsiPoint3D pt in pts)
				{
					double h, rho;
					Split(pt, out h, out rho);
					if (Math.Sqrt(h * h + (rho - Radius) * (rho - Radius)) < _chamferEdge) continue;
					if (Math.Abs(h) > _allowedDepth && Math.Abs(rho - Radius) > _allowedDepth) continue;
					if (Math.Abs(rho - Radius) < Math.Abs(h)) wallPts.Add(pt);
					else planePts.Add(pt);
				}

				AsiPlane pln = new AsiPlane(Center, Normal);
				if (planePts.Count >= 3)
				{
					if (!pln.LeastSquares(planePts)) return false;
				}
				double noise = 0;
				foreach (AsiPoint3D pt in planePts) noise = Math.Max(noise, pln.Distance(pt));
				nWallPts = 0;
				foreach (AsiPoint3D pt in wallPts) if (pln.Distance(pt) > noise) nWallPts++;

				AsiPoint3DCollection ring = new AsiPoint3DCollection();
				foreach (AsiPoint3D pt in (wallPts.Count >= 3) ? wallPts : planePts)
				{
					ring.Add(pln.Project(pt));
				}
				AsiCircle circle = new AsiCircle(pln.Point, pln.Vector, Radius);
				if (!circle.LeastSquares(ring)) return false;

				double move = circle.Center.Distance(Center) + Math.Abs(circle.Radius - Radius) + ((AsiVector3D)circle.Normal - Normal).Length();
				Center = pln.Project(circle.Center);
				Normal = pln.Vector;
				Radius = circle.Radius;
				if (move < EDGE_FIT_EPSILON) break;
			}

			if (nWallPts < 3) return false;
			FillLeastSquaresStats(pts, stats, vecErrs);
			return IsValid();
		}

		/// <summary>
		/// Height of the point above the surface plane and its distance from the bore axis.
		/// </summary>
		private void Split(AsiPoint3D pt, out double h, out double rho)
		{
			AsiVector3D v = new AsiVector3D(Center, pt);
			h = v.Dot(Normal);
			rho = (v - (AsiVector3D)Normal * h).Length();
		}

		public override object Clone()
		{
			AsiCircle circle = new AsiCircle(Center, Normal, Radius);
			return new AsiCylinderEdge(circle, _allowedDepth, _chamferEdge);
		}
	}
}
