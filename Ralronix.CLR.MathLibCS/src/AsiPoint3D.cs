/*
 * A mutable 3D point that works both as plain coordinates and as a geometric element. As an
 * element its distance and closest point treat it as one location, and its least squares fit moves
 * it to the centroid of a collection and then fills stats through the shared base helper. The
 * arithmetic operators return new points and leave their operands unchanged. The fields are
 * internal, so the rest of the assembly can read them directly.
 */
using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A point in 3D space. As a geometric element its least squares fit is the centroid.
	/// </summary>
	[Serializable]
	public class AsiPoint3D : GeomBase, IAsiPoint3D, ICloneable
	{
		#region ======== members ========

		internal double _x;
		internal double _y;
		internal double _z;

		#endregion

		#region ======== constructor ====
		/// <summary>
		/// Starts at the origin, since the fields default to zero.
		/// </summary>
		public AsiPoint3D()
		{
		}

		public AsiPoint3D(double x, double y, double z)
		{
			_x = x;
			_y = y;
			_z = z;
		}

		/// <summary>
		/// Copies the coordinates, so the new point does not follow later changes to pt.
		/// </summary>
		public AsiPoint3D(AsiPoint3D pt)
		{
			_x = pt._x;
			_y = pt._y;
			_z = pt._z;
		}
		#endregion

		#region ======== properties ========
		public double X
		{
			get { return _x; }
			set { _x = value; }
		}

		public double Y
		{
			get { return _y; }
			set { _y = value; }
		}

		public double Z
		{
			get { return _z; }
			set { _z = value; }
		}

		/// <summary>
		/// A new point at the origin.
		/// </summary>
		public static AsiPoint3D Origin
		{
			// Each read returns a fresh point, so changing one never alters later reads.
			get { return new AsiPoint3D(); }
		}
		#endregion

		#region ======== functions ========
		public void XYZ(double x, double y, double z)
		{
			_x = x;
			_y = y;
			_z = z;
		}

		/// <summary>
		/// The centroid of the points, or null for an empty collection.
		/// </summary>
		public static AsiPoint3D LSQ(AsiPoint3DCollection pts)
		{
			AsiPoint3D pt = new AsiPoint3D();
			// An empty collection makes LeastSquares fail, which gives null rather than a point at
			// the origin.
			return pt.LeastSquares(pts) ? pt : null;
		}

		public override bool IsValid()
		{
			// Only NaN makes a point invalid; infinite coordinates still pass.
			return !(double.IsNaN(_x) || double.IsNaN(_y) || double.IsNaN(_z));
		}

		public override double Distance(AsiPoint3D pt)
		{
			double dx = pt._x - _x;
			double dy = pt._y - _y;
			double dz = pt._z - _z;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public override AsiPoint3D ClosestPoint(AsiPoint3D pt)
		{
			// Returns a copy, so a caller who changes the result leaves this point as it was.
			return new AsiPoint3D(this);
		}

		/// <summary>
		/// Moves this point to the centroid of the points.
		/// </summary>
		public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
		{
			if (pts.Count == 0) return false;

			double x = 0, y = 0, z = 0;
			foreach (AsiPoint3D pt in pts)
			{
				x += pt._x;
				y += pt._y;
				z += pt._z;
			}
			// Example: the points (0,0,0) and (2,4,6) give (1,2,3). The early return on an empty
			// collection keeps these divisions from becoming 0/0, which is NaN.
			XYZ(x / pts.Count, y / pts.Count, z / pts.Count);

			// Runs after the move, so the errors are measured from the new centroid.
			FillLeastSquaresStats(pts, stats, vecErrs);
			return true;
		}

		public override string ToString()
		{
			return string.Format("{0},{1},{2}", _x, _y, _z);
		}

		public object Clone()
		{
			return new AsiPoint3D(this);
		}
		#endregion

		#region	----- operators ----
		/// <summary>
		/// Sums the coordinates, which lets (p1 + p2) / 2 give the midpoint.
		/// </summary>
		public static AsiPoint3D operator +(AsiPoint3D p1, AsiPoint3D p2)
		{
			return new AsiPoint3D(p1._x + p2._x, p1._y + p2._y, p1._z + p2._z);
		}

		public static AsiPoint3D operator +(AsiPoint3D p, AsiVector3D v)
		{
			return new AsiPoint3D(p._x + v.I, p._y + v.J, p._z + v.K);
		}

		public static AsiPoint3D operator -(AsiPoint3D p1, AsiPoint3D p2)
		{
			return new AsiPoint3D(p1._x - p2._x, p1._y - p2._y, p1._z - p2._z);
		}

		public static AsiPoint3D operator -(AsiPoint3D p, AsiVector3D v)
		{
			return new AsiPoint3D(p._x - v.I, p._y - v.J, p._z - v.K);
		}

		public static AsiPoint3D operator /(AsiPoint3D p, double d)
		{
			return new AsiPoint3D(p._x / d, p._y / d, p._z / d);
		}
		#endregion
	}
}
