/*
 * Holds a mutable 2-D point or vector. Its arithmetic operators return new instances and leave
 * both operands unchanged, and equality compares exact component values with any ICoord2D.
 */
using System;

namespace Obratec.Coordinates
{
	/// <summary>
	/// A two dimensional coordinate with value semantics.
	/// </summary>
	[Serializable]
	public class Coord2D : ICoord2D
	{
		private double _x;
		private double _y;

		public Coord2D()
		{
		}

		public Coord2D(double x, double y)
		{
			_x = x;
			_y = y;
		}

		public Coord2D(ICoord2D coord) : this(coord.X, coord.Y)
		{
		}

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

		public double Magnitude
		{
			// Euclidean length; for example, (3, 4) gives 5.
			get { return Math.Sqrt(_x * _x + _y * _y); }
		}

		public static Coord2D operator +(Coord2D a, ICoord2D b)
		{
			return new Coord2D(a.X + b.X, a.Y + b.Y);
		}

		public static Coord2D operator -(Coord2D a, ICoord2D b)
		{
			return new Coord2D(a.X - b.X, a.Y - b.Y);
		}

		public static Coord2D operator *(Coord2D a, double scale)
		{
			return new Coord2D(a.X * scale, a.Y * scale);
		}

		public override bool Equals(object obj)
		{
			ICoord2D other = obj as ICoord2D;
			// The comparison is exact double equality, so (0.1 + 0.2, 0) does not equal (0.3, 0).
			return other != null && other.X == _x && other.Y == _y;
		}

		public override int GetHashCode()
		{
			// Shifting the Y hash keeps equal X and Y values from cancelling to zero under XOR, as
			// they would with a plain x ^ y.
			return _x.GetHashCode() ^ (_y.GetHashCode() << 1);
		}

		public override string ToString()
		{
			return String.Format("({0}, {1})", _x, _y);
		}
	}
}
