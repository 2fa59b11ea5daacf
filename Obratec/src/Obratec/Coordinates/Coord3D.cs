/*
 * Holds a mutable 3-D point or vector together with the vector algebra the calibration uses: sums,
 * differences, scaling, the cross product and in-place normalising. The arithmetic operators
 * return new instances, while Normalize and the setters change this one. Equality and hashing
 * follow the exact component values. Coord3DChangeEventArgs carries such a value as the offset of
 * a move.
 */
using System;

namespace Obratec.Coordinates
{
	/// <summary>
	/// A three dimensional coordinate with value semantics: == and != compare the values.
	/// </summary>
	[Serializable]
	public class Coord3D : ICoord3D
	{
		private double _x;
		private double _y;
		private double _z;

		public Coord3D()
		{
		}

		public Coord3D(double x, double y, double z)
		{
			_x = x;
			_y = y;
			_z = z;
		}

		public Coord3D(ICoord3D coord) : this(coord.X, coord.Y, coord.Z)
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

		public double Z
		{
			get { return _z; }
			set { _z = value; }
		}

		public double Magnitude
		{
			get { return Math.Sqrt(_x * _x + _y * _y + _z * _z); }
		}

		/// <summary>
		/// Scales this vector to length one; a zero vector stays as it is.
		/// </summary>
		public void Normalize()
		{
			double length = Magnitude;
			// A zero vector would divide by zero and give NaN components, so it is left unchanged.
			// For example, (3, 0, 4) becomes (0.6, 0, 0.8).
			if (length > 0)
			{
				_x /= length;
				_y /= length;
				_z /= length;
			}
		}

		public static Coord3D operator +(Coord3D a, ICoord3D b)
		{
			return new Coord3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Coord3D operator -(Coord3D a, ICoord3D b)
		{
			return new Coord3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Coord3D operator *(Coord3D a, double scale)
		{
			return new Coord3D(a.X * scale, a.Y * scale, a.Z * scale);
		}

		public static Coord3D operator /(Coord3D a, double scale)
		{
			// Division by zero follows double arithmetic and yields infinities or NaN instead of
			// throwing.
			return new Coord3D(a.X / scale, a.Y / scale, a.Z / scale);
		}

		/// <summary>
		/// Cross product.
		/// </summary>
		public static Coord3D operator ^(Coord3D a, Coord3D b)
		{
			// The product is right-handed: (1, 0, 0) ^ (0, 1, 0) gives (0, 0, 1), and swapping the
			// operands flips the sign.
			return new Coord3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static bool operator ==(Coord3D a, ICoord3D b)
		{
			// Casting to object avoids re-entering this operator. Two nulls compare equal, and a
			// single null is unequal to anything.
			if ((object)a == null || b == null)
				return (object)a == (object)b;
			return a.Equals(b);
		}

		public static bool operator !=(Coord3D a, ICoord3D b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			ICoord3D other = obj as ICoord3D;
			return other != null && other.X == _x && other.Y == _y && other.Z == _z;
		}

		public override int GetHashCode()
		{
			return _x.GetHashCode() ^ (_y.GetHashCode() << 1) ^ (_z.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return String.Format("({0}, {1}, {2})", _x, _y, _z);
		}
	}

	/// <summary>
	/// Raised with the offset by which a location moved.
	/// </summary>
	public class Coord3DChangeEventArgs : EventArgs
	{
		private Coord3D _offset;

		public Coord3DChangeEventArgs(Coord3D offset)
		{
			_offset = offset;
		}

		public Coord3D Offset
		{
			get { return _offset; }
		}
	}
}
