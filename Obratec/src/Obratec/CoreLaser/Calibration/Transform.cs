using System;
using Obratec.Coordinates;

namespace Obratec.CoreLaser.Calibration
{
	/// <summary>
	/// A rigid placement: rotation (Euler angles about X, then Y, then Z, in radians) and
	/// translation. A point p of the placed frame is R·p + Translation in the parent frame.
	/// </summary>
	[Serializable]
	public class Transform
	{
		double[,]	r;
		Coord3D		translation;

		public Transform() : this(new Coord3D(), new Coord3D())
		{
		}

		public Transform(ICoord3D translation, ICoord3D rotation)
		{
			this.translation	= new Coord3D(translation);
			r					= FromEuler(rotation.X, rotation.Y, rotation.Z);
		}

		public Transform(ICoord3D xDirection, ICoord3D yDirection, ICoord3D zDirection, ICoord3D translation)
		{
			this.translation	= new Coord3D(translation);
			r					= new double[3, 3];
			ICoord3D[] axes		= new ICoord3D[] {xDirection, yDirection, zDirection};
			for (int c = 0; c < 3; c++)
			{
				r[0, c] = axes[c].X;
				r[1, c] = axes[c].Y;
				r[2, c] = axes[c].Z;
			}
		}

		Transform(double[,] r, Coord3D translation)
		{
			this.r				= r;
			this.translation	= translation;
		}

		public Coord3D Translation
		{
			get { return new Coord3D(translation); }
			set { translation = new Coord3D(value); }
		}

		/// <summary>
		/// The Euler angles (radians) of the rotation, the solution with |Y| not above pi/2.
		/// </summary>
		public Coord3D Rotation
		{
			get { return GetRotation2()[0]; }
			set { r = FromEuler(value.X, value.Y, value.Z); }
		}

		/// <summary>
		/// The placed frame's X, Y and Z axes in parent coordinates.
		/// </summary>
		public ICoord3D[] Direction
		{
			get
			{
				return new ICoord3D[] {new Coord3D(r[0, 0], r[1, 0], r[2, 0]), new Coord3D(r[0, 1], r[1, 1], r[2, 1]), new Coord3D(r[0, 2], r[1, 2], r[2, 2])};
			}
			set { r = new Transform(value[0], value[1], value[2], translation).r; }
		}

		public Coord3D RotatePoint(ICoord3D p)
		{
			return new Coord3D(r[0, 0] * p.X + r[0, 1] * p.Y + r[0, 2] * p.Z,
							   r[1, 0] * p.X + r[1, 1] * p.Y + r[1, 2] * p.Z,
							   r[2, 0] * p.X + r[2, 1] * p.Y + r[2, 2] * p.Z);
		}

		/// <summary>
		/// Maps a point of the placed frame into the parent frame.
		/// </summary>
		public Coord3D TransformPoint(ICoord3D p)
		{
			return RotatePoint(p) + translation;
		}

		/// <summary>
		/// Both Euler angle sets (radians) that give this rotation.
		/// </summary>
		public Coord3D[] GetRotation2()
		{
			double ry	= -Math.Asin(Math.Max(-1.0, Math.Min(1.0, r[2, 0])));
			double ry2	= Math.PI - ry;
			return new Coord3D[] {Solve(ry), Solve(ry2)};
		}

		Coord3D Solve(double ry)
		{
			double cy	= Math.Cos(ry);
			if (Math.Abs(cy) < 1e-12)
			{
				// Gimbal lock: Z is taken as zero.
				return new Coord3D(Math.Atan2(-r[1, 2], r[1, 1]), ry, 0.0);
			}
			return new Coord3D(Math.Atan2(r[2, 1] / cy, r[2, 2] / cy), ry, Math.Atan2(r[1, 0] / cy, r[0, 0] / cy));
		}

		/// <summary>
		/// a after b: the placement of b's frame seen from a's parent.
		/// </summary>
		public static Transform Multply(Transform a, Transform b)
		{
			double[,] m = new double[3, 3];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					m[i, j] = a.r[i, 0] * b.r[0, j] + a.r[i, 1] * b.r[1, j] + a.r[i, 2] * b.r[2, j];
			return new Transform(m, a.TransformPoint(b.translation));
		}

		public static Transform operator ~(Transform t)
		{
			double[,] m = new double[3, 3];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					m[i, j] = t.r[j, i];
			Transform inverse = new Transform(m, new Coord3D());
			inverse.translation = inverse.RotatePoint(t.translation) * -1.0;
			return inverse;
		}

		static double[,] FromEuler(double rx, double ry, double rz)
		{
			double cx = Math.Cos(rx), sx = Math.Sin(rx), cy = Math.Cos(ry), sy = Math.Sin(ry), cz = Math.Cos(rz), sz = Math.Sin(rz);
			// Rz·Ry·Rx
			return new double[,] {
				{cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx},
				{sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx},
				{-sy,     cy * sx,                cy * cx}};
		}
	}
}
