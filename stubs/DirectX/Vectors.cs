// Stand-in for Managed DirectX (Microsoft.DirectX): the vector, quaternion and matrix structs the
// 3D viewer of 014 uses, with their plain arithmetic. No rendering happens anywhere.
using System;

namespace Microsoft.DirectX
{
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 Empty
		{
			get { return new Vector3(); }
		}

		public float Length()
		{
			return (float) Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 a, float scale)
		{
			return new Vector3(a.X * scale, a.Y * scale, a.Z * scale);
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static Vector3 Normalize(Vector3 a)
		{
			float length = a.Length();
			return length > 0 ? a * (1 / length) : a;
		}

		/// <summary>
		/// The point v transformed by m (row vector, divided by w).
		/// </summary>
		public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
		{
			float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
			return new Vector3(
				(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41) / w,
				(v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42) / w,
				(v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43) / w);
		}

		public override string ToString()
		{
			return String.Format("({0}, {1}, {2})", X, Y, Z);
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}
	}

	public struct Quaternion
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Quaternion(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public static Quaternion RotationAxis(Vector3 axis, float angle)
		{
			Vector3 n = Vector3.Normalize(axis);
			float s = (float) Math.Sin(angle / 2);
			return new Quaternion(n.X * s, n.Y * s, n.Z * s, (float) Math.Cos(angle / 2));
		}

		/// <summary>
		/// Yaw about Y, then pitch about X, then roll about Z.
		/// </summary>
		public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			return RotationAxis(new Vector3(0, 0, 1), roll) * RotationAxis(new Vector3(1, 0, 0), pitch) * RotationAxis(new Vector3(0, 1, 0), yaw);
		}

		/// <summary>
		/// The rotation a followed by b, as in Direct3D.
		/// </summary>
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				b.W * a.X + b.X * a.W + b.Y * a.Z - b.Z * a.Y,
				b.W * a.Y - b.X * a.Z + b.Y * a.W + b.Z * a.X,
				b.W * a.Z + b.X * a.Y - b.Y * a.X + b.Z * a.W,
				b.W * a.W - b.X * a.X - b.Y * a.Y - b.Z * a.Z);
		}
	}

	/// <summary>
	/// A 4x4 matrix, row vectors (p' = p M) as in Direct3D.
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = m.M22 = m.M33 = m.M44 = 1;
				return m;
			}
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			float[,] x = a.ToArray(), y = b.ToArray(), r = new float[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i, j] += x[i, k] * y[k, j];
			return FromArray(r);
		}

		public static Matrix Translation(Vector3 v)
		{
			Matrix m = Identity;
			m.M41 = v.X;
			m.M42 = v.Y;
			m.M43 = v.Z;
			return m;
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M11 = x;
			m.M22 = y;
			m.M33 = z;
			return m;
		}

		public static Matrix RotationQuaternion(Quaternion q)
		{
			Matrix m = Identity;
			m.M11 = 1 - 2 * (q.Y * q.Y + q.Z * q.Z);
			m.M12 = 2 * (q.X * q.Y + q.Z * q.W);
			m.M13 = 2 * (q.X * q.Z - q.Y * q.W);
			m.M21 = 2 * (q.X * q.Y - q.Z * q.W);
			m.M22 = 1 - 2 * (q.X * q.X + q.Z * q.Z);
			m.M23 = 2 * (q.Y * q.Z + q.X * q.W);
			m.M31 = 2 * (q.X * q.Z + q.Y * q.W);
			m.M32 = 2 * (q.Y * q.Z - q.X * q.W);
			m.M33 = 1 - 2 * (q.X * q.X + q.Y * q.Y);
			return m;
		}

		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			return RotationQuaternion(Quaternion.RotationYawPitchRoll(yaw, pitch, roll));
		}

		/// <summary>
		/// Left-handed view matrix looking from eye at target.
		/// </summary>
		public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up)
		{
			Vector3 z = Vector3.Normalize(target - eye);
			Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
			Vector3 y = Vector3.Cross(z, x);
			Matrix m = Identity;
			m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
			m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
			m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
			m.M41 = -Vector3.Dot(x, eye);
			m.M42 = -Vector3.Dot(y, eye);
			m.M43 = -Vector3.Dot(z, eye);
			return m;
		}

		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znear, float zfar)
		{
			float yScale = (float) (1 / Math.Tan(fieldOfViewY / 2));
			Matrix m = new Matrix();
			m.M11 = yScale / aspectRatio;
			m.M22 = yScale;
			m.M33 = zfar / (zfar - znear);
			m.M34 = 1;
			m.M43 = -znear * zfar / (zfar - znear);
			return m;
		}

		public static Matrix OrthoLH(float width, float height, float znear, float zfar)
		{
			Matrix m = Identity;
			m.M11 = 2 / width;
			m.M22 = 2 / height;
			m.M33 = 1 / (zfar - znear);
			m.M43 = -znear / (zfar - znear);
			return m;
		}

		private float[,] ToArray()
		{
			return new float[,] { { M11, M12, M13, M14 }, { M21, M22, M23, M24 }, { M31, M32, M33, M34 }, { M41, M42, M43, M44 } };
		}

		private static Matrix FromArray(float[,] r)
		{
			Matrix m = new Matrix();
			m.M11 = r[0, 0]; m.M12 = r[0, 1]; m.M13 = r[0, 2]; m.M14 = r[0, 3];
			m.M21 = r[1, 0]; m.M22 = r[1, 1]; m.M23 = r[1, 2]; m.M24 = r[1, 3];
			m.M31 = r[2, 0]; m.M32 = r[2, 1]; m.M33 = r[2, 2]; m.M34 = r[2, 3];
			m.M41 = r[3, 0]; m.M42 = r[3, 1]; m.M43 = r[3, 2]; m.M44 = r[3, 3];
			return m;
		}
	}
}
