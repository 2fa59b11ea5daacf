using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// rotation about fixed Z axis by angle gamma: (z' = z)
	/// |  cos g   -sin g   0 |
	/// |  sin g   cos g    0 |
	/// |  0       0        1 |
	/// 
	/// rotation about fixed Y axis by angle beta: (y' = y)
	/// |  cos b    0   sin b |
	/// |  0        1   0     |
	/// | -sin b    0   cos b |
	/// 
	/// rotation about fixed X axis by angle alpha: (x' = x)
	/// |  1   0        0     |
	/// |  0   cos a    sin a |
	/// |  0  -sin a    cos a |
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.Guid("61169DA4-E86A-4815-8158-50C997CAC219")]
	public class AsiRotationMatrix : AsiMatrix, ICloneable, IAsiRotationMatrix
	{
		// 2nd most commonly-used matrix in metrology library
		// suitable for data exchange across languages (not generic)

		// in radians, all counter-clockwise about x-y-z
		private double _rx;
		/// <summary>
		/// Angles are stored alongside the matrix and must be kept in step with it: ComputeMatrix
		/// derives the matrix from the angles, and ComputeAngles derives the angles back from the
		/// matrix.
		/// </summary>
		private double _ry;
		private double _rz;
		/// <summary>
		/// Every matrix entry carries this factor, so every read of an entry that needs a pure
		/// rotation divides by it first.
		/// </summary>
		private double _scale = 1.0;

		#region Constructors

		public AsiRotationMatrix()
			: base(3, 3)
		{
			_rx = 0.0;
			_ry = 0.0;
			_rz = 0.0;

			ComputeMatrix();
		}

		/// <summary>
		/// constructor using angles in radians, all counter-clockwise about x-y-z
		/// </summary>
		/// <param name="rx">rotation about x-axis (radians), counter-clockwise</param>
		/// <param name="ry">rotation about y-axis (radians), counter-clockwise</param>
		/// <param name="rz">rotation about z-axis (radians), counter-clockwise</param>
		public AsiRotationMatrix(double rx, double ry, double rz)
			: base(3, 3)
		{
			_rx = rx;
			_ry = ry;
			_rz = rz;

			ComputeMatrix();
		}

		#endregion

		#region public functions

		public void Set(double rx, double ry, double rz)
		{
			_rx = rx;
			_ry = ry;
			_rz = rz;

			ComputeMatrix();
		}

		public void Set(double rx, double ry, double rz, double scale)
		{
			_rx = rx;
			_ry = ry;
			_rz = rz;
			_scale = scale;

			ComputeMatrix();
		}

		/// <summary>
		/// Set a row given a 3D vector
		/// </summary>
		/// <param name="row">row index (0 to 2)</param>
		/// <param name="vec">3D vector</param>
		public void SetRow(int row, AsiVector3D vec)
		{
			AsiVector3D vecUnit = vec.Clone() as AsiVector3D;
			// A zero-length vector fails to unitize, so the row keeps its previous values and the
			// angles are not recomputed.
			if (vecUnit.UnitizeThis())
			{
				// Rows are written one at a time, so the angles recomputed after each row reflect
				// a matrix that may not yet be orthogonal.
				_dubs[row, 0] = vecUnit.I * _scale;
				_dubs[row, 1] = vecUnit.J * _scale;
				_dubs[row, 2] = vecUnit.K * _scale;
				ComputeAngles();
			}
		}

		/// <summary>
		/// returns the transposed matrix
		///
		/// Note that the transpose of an orthogonal matrix is also orthogonal, 
		/// and an orthogonal matrix with determinant one corresponds to a 
		/// rotation transformation.
		/// </summary>
		public AsiRotationMatrix Transpose()
		{
			AsiRotationMatrix tfmInv = new AsiRotationMatrix();
			// The reciprocal scale makes the transpose undo both the rotation and the scaling. For
			// example, scale 2 gives entries of 0.5 times the rotation.
			tfmInv._scale = 1.0 / _scale;

			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					// Dividing by the old scale and multiplying by the new one rescales each
					// entry. With _scale 2, an entry of 2·r becomes r·0.5.
					tfmInv._dubs[j, i] = _dubs[i, j] / _scale * tfmInv._scale;
				}
			}

			tfmInv.ComputeAngles();

			return tfmInv;
		}

		#endregion

		#region public properties

		public double this[int row, int col]
		{
			get { return _dubs[row, col]; }
		}

		public double Rx
		{
			get { return _rx; }
			set { Set(value, _ry, _rz); }
		}

		public double Ry
		{
			get { return _ry; }
			set { Set(_rx, value, _rz); }
		}

		public double Rz
		{
			get { return _rz; }
			set { Set(_rx, _ry, value); }
		}

		public double Scale
		{
			get { return _scale; }
			set { Set(_rx, _ry, _rz, value); }
		}

		/// <summary>
		/// multiply matrix by a vector of 3 double
		/// </summary>
		public AsiVector3D Multiply(AsiVector3D v)
		{
			AsiVector3D retVec = new AsiVector3D();
			if (v != null)
			{
				retVec.I += _dubs[0, 0] * v.I;
				retVec.I += _dubs[0, 1] * v.J;
				retVec.I += _dubs[0, 2] * v.K;
				retVec.J += _dubs[1, 0] * v.I;
				retVec.J += _dubs[1, 1] * v.J;
				retVec.J += _dubs[1, 2] * v.K;
				retVec.K += _dubs[2, 0] * v.I;
				retVec.K += _dubs[2, 1] * v.J;
				retVec.K += _dubs[2, 2] * v.K;
			}
			return retVec;
		}

		/// <summary>
		/// multiply matrix by a 3D point
		/// </summary>
		/// <param name="v">the axyz point</param>
		public AsiPoint3D Multiply(AsiPoint3D v)
		{
			AsiPoint3D retVec = new AsiPoint3D();
			if (v != null)
			{
				retVec.X += _dubs[0, 0] * v.X;
				retVec.X += _dubs[0, 1] * v.Y;
				retVec.X += _dubs[0, 2] * v.Z;
				retVec.Y += _dubs[1, 0] * v.X;
				retVec.Y += _dubs[1, 1] * v.Y;
				retVec.Y += _dubs[1, 2] * v.Z;
				retVec.Z += _dubs[2, 0] * v.X;
				retVec.Z += _dubs[2, 1] * v.Y;
				retVec.Z += _dubs[2, 2] * v.Z;
			}
			return retVec;
		}


		/// <summary>
		/// Multiplies two RotationMatrices
		/// </summary>
		/// <param name="v">The rotationmatrix to multiply with</param>
		/// <returns>RotationMatrix representing result of rotationmatrix multiplication</returns>
		public AsiRotationMatrix Multiply(AsiRotationMatrix v)
		{
			AsiRotationMatrix retVec = null;
			if (v != null)
			{
				// multiply, create new rotationmatrix
				retVec = new AsiRotationMatrix();
				AsiMatrix newMatrix = new AsiMatrix(3, 3);

				// multiply, store result in new Matrix
				for (int iRow = 0; iRow < 3; iRow++)
				{
					for (int iCol = 0; iCol < 3; iCol++)
					{
						for (int i = 0; i < 3; i++)
						{
							newMatrix._dubs[iRow, iCol] += this._dubs[iRow, i] * v._dubs[i, iCol];
						}
					}
				}

				// compute the lengths of the rows
				double lenX = Math.Sqrt(newMatrix._dubs[0, 0] * newMatrix._dubs[0, 0] + newMatrix._dubs[0, 1] * newMatrix._dubs[0, 1] + newMatrix._dubs[0, 2] * newMatrix._dubs[0, 2]);
				double lenY = Math.Sqrt(newMatrix._dubs[1, 0] * newMatrix._dubs[1, 0] + newMatrix._dubs[1, 1] * newMatrix._dubs[1, 1] + newMatrix._dubs[1, 2] * newMatrix._dubs[1, 2]);
				double lenZ = Math.Sqrt(newMatrix._dubs[2, 0] * newMatrix._dubs[2, 0] + newMatrix._dubs[2, 1] * newMatrix._dubs[2, 1] + newMatrix._dubs[2, 2] * newMatrix._dubs[2, 2]);
				// A zero-length row would make the division produce NaN. In that case the result
				// keeps the identity that its constructor built.
				if (lenX != 0 && lenY != 0 && lenZ != 0)
				{
					// assign unit vector rows
					retVec._dubs[0, 0] = newMatrix._dubs[0, 0] / lenX;
					retVec._dubs[0, 1] = newMatrix._dubs[0, 1] / lenX;
					retVec._dubs[0, 2] = newMatrix._dubs[0, 2] / lenX;
					retVec._dubs[1, 0] = newMatrix._dubs[1, 0] / lenY;
					retVec._dubs[1, 1] = newMatrix._dubs[1, 1] / lenY;
					retVec._dubs[1, 2] = newMatrix._dubs[1, 2] / lenY;
					retVec._dubs[2, 0] = newMatrix._dubs[2, 0] / lenZ;
					retVec._dubs[2, 1] = newMatrix._dubs[2, 1] / lenZ;
					retVec._dubs[2, 2] = newMatrix._dubs[2, 2] / lenZ;

					retVec.ComputeAngles();
				}
			}

			return retVec;
		}	//	public AsiRotationMatrix Multiply(AsiRotationMatrix v)

		#endregion

		#region Object overrides

		public override string ToString()
		{
			return string.Format("R[{0},{1},{2}]", _rx, _ry, _rz);
		}

		#endregion

		#region private functions

		/// <summary>
		/// compute the rotation matrix from the rx,ry,rz angles
		/// </summary>
		private void ComputeMatrix()
		{
			double sx = Math.Sin(_rx);
			double cx = Math.Cos(_rx);
			double sy = Math.Sin(_ry);
			double cy = Math.Cos(_ry);
			double sz = Math.Sin(_rz);
			double cz = Math.Cos(_rz);

			// The product applies the x rotation, then y, then z, so row 0 depends only on ry and
			// rz. ComputeAngles relies on that layout when it reads the angles back.
			_dubs[0, 0] = cy * cz * _scale;
			_dubs[0, 1] = -cy * sz * _scale;
			_dubs[0, 2] = sy * _scale;

			_dubs[1, 0] = (cx * sz + sx * sy * cz) * _scale;
			_dubs[1, 1] = (cx * cz - sx * sy * sz) * _scale;
			_dubs[1, 2] = -sx * cy * _scale;

			_dubs[2, 0] = (sx * sz - cx * sy * cz) * _scale;
			_dubs[2, 1] = (sx * cz + cx * sy * sz) * _scale;
			_dubs[2, 2] = cx * cy * _scale;
		}	//	private void ComputeMatrix()

		internal void ComputeAngles()
		{
			// The results of Atan2 lie in (-pi, pi], so angles recovered here can differ from the
			// ones originally set by a multiple of 2pi. They still give the same matrix.
			_rx = Math.Atan2(-_dubs[1, 2] / _scale, _dubs[2, 2] / _scale);
			_rz = Math.Atan2(-_dubs[0, 1] / _scale, _dubs[0, 0] / _scale);
			// The divisor is whichever of sin and cos of rz is larger in magnitude, so it never
			// approaches zero. When cos(ry) is near zero, both row 0 entries vanish, and rx and rz
			// are no longer separately determined.
			if (Math.Abs(Math.Sin(_rz)) > Math.Abs(Math.Cos(_rz)))
			{
				_ry = Math.Atan2(_dubs[0, 2] / _scale, -_dubs[0, 1] / _scale / Math.Sin(_rz));
			}
			else
			{
				_ry = Math.Atan2(_dubs[0, 2] / _scale, _dubs[0, 0] / _scale / Math.Cos(_rz));
			}
		}

		#endregion

		public void CreateFromPoints(AsiPoint3D[] frameAPt, AsiPoint3D[] frameBPt)
		{
			// must have three pts
			if (frameAPt.Length == 3 && frameBPt.Length == 3)
			{
				AsiRotationMatrix rotA = new AsiRotationMatrix();
				AsiRotationMatrix rotB = new AsiRotationMatrix();

				// x = pt0 -> pt2
				// z = x X (pt0 -> pt1)
				// y = z X x
				AsiVector3D vecA1 = new AsiVector3D(frameAPt[0], frameAPt[2]);
				// The z axis is the normal to the plane of the three points. If the points are
				// collinear it is zero, and SetRow then leaves that row as it was.
				AsiVector3D vecA2 = vecA1.Cross(new AsiVector3D(frameAPt[0], frameAPt[1]));
				AsiVector3D vecA3 = vecA2.Cross(vecA1);
				// Row 1 is set last, but it is derived from rows 0 and 2, so all three rows come
				// from a single right-handed frame.
				rotA.SetRow(0, vecA1.Unitize());
				rotA.SetRow(2, vecA2.Unitize());
				rotA.SetRow(1, vecA3.Unitize());

				AsiVector3D vecB1 = new AsiVector3D(frameBPt[0], frameBPt[2]);
				AsiVector3D vecB2 = vecB1.Cross(new AsiVector3D(frameBPt[0], frameBPt[1]));
				AsiVector3D vecB3 = vecB2.Cross(vecB1);
				rotB.SetRow(0, vecB1.Unitize());
				rotB.SetRow(2, vecB2.Unitize());
				rotB.SetRow(1, vecB3.Unitize());

				AsiRotationMatrix rotAInv = rotA.Transpose();

				// Transpose(rotA) times rotB maps frame B's axes onto frame A's.
				AsiRotationMatrix rotC = rotAInv.Multiply(rotB);

				Set(rotC.Rx, rotC.Ry, rotC.Rz);
			}
		}

		/// <summary>
		/// Create a rotation matrix from three points in each of two frames.
		/// The scale is set to the sum of the distances between the base pt and
		/// the other two points in frame B divided by the same distances between
		/// the corresponding points in frame A.
		/// </summary>
		/// <param name="frameAPt">Three reference points in A</param>
		/// <param name="frameBPt">Corresponding points in B</param>
		public void CreateFromPointsWithScale(AsiPoint3D[] frameAPt, AsiPoint3D[] frameBPt)
		{
			// must have three pts
			if (frameAPt.Length == 3 && frameBPt.Length == 3)
			{
				AsiRotationMatrix rotA = new AsiRotationMatrix();
				AsiRotationMatrix rotB = new AsiRotationMatrix();

				// x = pt0 -> pt2
				// z = x X (pt0 -> pt1)
				// y = z X x
				AsiVector3D vecA1 = new AsiVector3D(frameAPt[0], frameAPt[2]);
				AsiVector3D vecA2 = new AsiVector3D(frameAPt[0], frameAPt[1]);
				// The scale ratio uses the sums of the two distances from point 0. For example,
				// arms of 3+4 in A and 6+8 in B give a scale of 2.
				double scaleA = vecA1.Length() + vecA2.Length();
				AsiVector3D tempVec = vecA1.Cross(vecA2);
				AsiVector3D vecA3 = tempVec.Cross(vecA1);
				rotA.SetRow(0, vecA1.Unitize());
				rotA.SetRow(2, tempVec.Unitize());
				rotA.SetRow(1, vecA3.Unitize());

				AsiVector3D vecB1 = new AsiVector3D(frameBPt[0], frameBPt[2]);
				AsiVector3D vecB2 = new AsiVector3D(frameBPt[0], frameBPt[1]);
				double scaleB = vecB1.Length() + vecB2.Length();
				tempVec = vecB1.Cross(vecB2);
				AsiVector3D vecB3 = tempVec.Cross(vecB1);
				rotB.SetRow(0, vecB1.Unitize());
				rotB.SetRow(2, tempVec.Unitize());
				rotB.SetRow(1, vecB3.Unitize());

				AsiRotationMatrix rotAInv = rotA.Transpose();

				AsiRotationMatrix rotC = rotAInv.Multiply(rotB);

				// The rotation is taken from a product of unscaled frames, and only the
				// point-distance ratio is applied as scale.
				Set(rotC.Rx, rotC.Ry, rotC.Rz, scaleB / scaleA);
			}
		}

		public void SetIdentity()
		{
			base.SetIdentity();
			// Calling base.SetIdentity alone would leave the angles stale. It also writes 1s that
			// ignore _scale, so the angles are reset and the matrix is rebuilt with the scale.
			_rx = 0.0;
			_ry = 0.0;
			_rz = 0.0;
			ComputeMatrix();
		}

		#region ICloneable Members

		public object Clone()
		{
			AsiRotationMatrix clone = new AsiRotationMatrix(_rx, _ry, _rz);
			// Setting Scale goes through Set, which rebuilds the matrix from the angles and the
			// new scale.
			clone.Scale = _scale;
			return clone;
		}

		#endregion
	}
}
