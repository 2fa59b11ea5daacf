using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// Base of the geometric elements that can be fitted to a set of points.
	/// </summary>
	[Serializable]
	public abstract class GeomBase
	{
		public abstract bool IsValid();

		public abstract double Distance(AsiPoint3D pt);

		public abstract AsiPoint3D ClosestPoint(AsiPoint3D pt);

		/// <summary>
		/// Fits the element to the points. stats and vecErrs may be null.
		/// </summary>
		public abstract bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs);

		public bool LeastSquares(AsiPoint3DCollection pts)
		{
			return LeastSquares(pts, null, null);
		}

		/// <summary>
		/// Puts the distance of each point from the element into the stats and the error vector,
		/// when they are given.
		/// </summary>
		protected void FillLeastSquaresStats(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		{
			if (stats != null) stats.Reset();
			if (vecErrs != null) vecErrs.ReDimension(pts.Count);
			for (int i = 0; i < pts.Count; i++)
			{
				double d = Distance(pts[i]);
				if (stats != null) stats.AddValue(d);
				if (vecErrs != null) vecErrs[i] = d;
			}
		}
	}
}
