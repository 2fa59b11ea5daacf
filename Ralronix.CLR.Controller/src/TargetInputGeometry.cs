using System.Collections.Generic;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Base class for inputs passed to targets. No common members. Must be
	/// derived.
	/// </summary>
	public abstract class TargetInputGeometry
	{
		/// <summary>
		/// Hidden constructor
		/// </summary>
		protected TargetInputGeometry()
		{
		}
	}

	/// <summary>
	/// Input geometry of a PointGroup. Used to define a single target.
	/// </summary>
	public class InputGeometryPointGroup : TargetInputGeometry
	{
		/// <summary>
		/// Public and replaceable, so it may be null if a caller assigns null or passes null to the
		/// list constructor.
		/// </summary>
		public List<AzElRange> Points;

		public InputGeometryPointGroup()
		{
			Points = new List<AzElRange>();
		}

		/// <summary>
		/// The list is stored by reference, not copied, so the caller and the target share it.
		/// </summary>
		public InputGeometryPointGroup(List<AzElRange> pts)
		{
			Points = pts;
		}
	}

	/// <summary>
	/// Input geometry of a PointToPoint object. Used to define one or more targets.
	/// </summary>
	public class InputGeometryPointToPoint : TargetInputGeometry
	{
		/// <summary>
		/// Each array is meant as one pair of points, but the length of each array is never checked
		/// here.
		/// </summary>
		public List<AzElRange[]> PointPairs;

		public InputGeometryPointToPoint()
		{
			PointPairs = new List<AzElRange[]>();
		}

		/// <summary>
		/// Stored by reference, not copied; a null list stays null.
		/// </summary>
		public InputGeometryPointToPoint(List<AzElRange[]> ptPairs)
		{
			PointPairs = ptPairs;
		}
	}

	/// <summary>
	/// Input geometry of a VectorGroup. Used to define one or more targets.
	/// </summary>
	public class InputGeometryVectorGroup : TargetInputGeometry
	{
		public List<AzElRangeVector> Vectors;

		public InputGeometryVectorGroup()
		{
			Vectors = new List<AzElRangeVector>();
		}

		public InputGeometryVectorGroup(List<AzElRangeVector> vecs)
		{
			Vectors = vecs;
		}
	}

	/// <summary>
	/// Input geometry of multiple PointGroups. Used to define one or more targets.
	/// </summary>
	public class InputGeometryGroupPointGroup : TargetInputGeometry
	{
		/// <summary>
		/// Each inner list is one point group; inner lists may be empty or null, as nothing checks
		/// them.
		/// </summary>
		public List<List<AzElRange>> Groups;

		public InputGeometryGroupPointGroup()
		{
			Groups = new List<List<AzElRange>>();
		}

		/// <summary>
		/// Stored by reference, so edits to the outer or inner lists by the caller are seen by the
		/// target.
		/// </summary>
		public InputGeometryGroupPointGroup(List<List<AzElRange>> grps)
		{
			Groups = grps;
		}
	}

	/// <summary>
	/// Input geometry of a single point. Used to define one or more targets.
	/// </summary>
	public class InputGeometryPoint : TargetInputGeometry
	{
		/// <summary>The point</summary>
		public AzElRange Point;

		public InputGeometryPoint()
		{
			Point = new AzElRange();
		}

		public InputGeometryPoint(AzElRange pt)
		{
			Point = pt;
		}
	}

	/// <summary>
	/// Input geometry of a single AzElRangeVector. Used to define one or more targets.
	/// </summary>
	public class InputGeometryVector : TargetInputGeometry
	{
		/// <summary>The vector point</summary>
		public AzElRangeVector Vector;

		public InputGeometryVector()
		{
			Vector = new AzElRangeVector();
		}

		public InputGeometryVector(AzElRangeVector vec)
		{
			Vector = vec;
		}
	}

	/// <summary>
	/// Input geometry of a single circle. Used to define one or more targets.
	/// </summary>
	public class InputGeometryCircle : TargetInputGeometry
	{
		/// <summary>The vector point</summary>
		public AzElRangeVector Vector;

		/// <summary>
		/// The radius of the circle
		/// </summary>
		public double Radius;

		public InputGeometryCircle()
		{
			Vector = new AzElRangeVector();
			// A zero radius is the default until a caller sets one.
			Radius = 0.0;
		}

		public InputGeometryCircle(AzElRangeVector vec,
								   double rad)
		{
			Vector = vec;
			Radius = rad;
		}
	}
}
