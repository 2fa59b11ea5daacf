using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// Homogeneous transformation matrix that is nominally used to transform the
	/// coordinates of a point from one coordinate system to another
	/// (also used for a rigid-body translate)
	/// 
	/// _origin = vector
	/// _matrix = orientation
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.Guid("90D140C5-45E4-44c0-BC43-9D01710A4E1C")]
	public class AsiTransformationMatrix : IAsiTransformationMatrix
	{
		private AsiPoint3D _origin = null;
		private AsiRotationMatrix _matrix = null;


		#region Constructors

		public AsiTransformationMatrix()
		{
			_origin = new AsiPoint3D();
			_matrix = new AsiRotationMatrix();
			
		}

		public AsiTransformationMatrix(double x, double y, double z, double rx, double ry, double rz)
		{
			_origin =  new AsiPoint3D(x, y, z);
			_matrix = new AsiRotationMatrix(rx, ry, rz);
		}

		public AsiTransformationMatrix(AsiTransformationMatrix tfmIn)
		{
			_origin = new AsiPoint3D(tfmIn.Origin);
			// Only the angles are copied, so a non-unit scale on the source matrix is dropped.
			_matrix = new AsiRotationMatrix(tfmIn.Matrix.Rx, tfmIn.Matrix.Ry, tfmIn.Matrix.Rz);
		}

		#endregion

		#region public functions

		public void SetTransform(AsiPoint3D ptOrigin, AsiVector3D vecXAxis, AsiVector3D vecYAxis)
		{
			AsiUnitVector3D vecX = new AsiUnitVector3D(vecXAxis);
			AsiUnitVector3D vecY = new AsiUnitVector3D(vecYAxis);
			// vecZ is a true axis only if the given x and y axes are perpendicular. The inputs are
			// not orthogonalised.
			AsiUnitVector3D vecZ = vecX.Cross(vecY);
			Origin = ptOrigin;
			// The axes go into columns, whereas CreateFromPoints puts them into rows, so this
			// matrix maps local coordinates into the parent frame.
			_matrix.SetColumn(0, vecX);
			_matrix.SetColumn(1, vecY);
			_matrix.SetColumn(2, vecZ);
			_matrix.ComputeAngles();
		}

		public void SetTransform(double [] arrVals)
		{
			Origin = new AsiPoint3D(arrVals[0], arrVals[1], arrVals[2]);
			this.Matrix.Set(arrVals[3], arrVals[4], arrVals[5]);
		}

		public void SetTransform(double x, double y, double z, double rx, double ry, double rz)
		{
			Origin = new AsiPoint3D(x, y, z);
			this.Matrix.Set(rx, ry, rz);
		}

		public void Reset()
		{
			this.Origin = new AsiPoint3D(0, 0, 0);
			this.Matrix.Set(0,0,0);
		}


		#endregion

		#region public properties

		public AsiPoint3D Origin
		{
			get { return _origin; }
			set { _origin = value; }
		}
		
		public AsiRotationMatrix Matrix
		{
			get { return _matrix; }
			set { _matrix = value; }
		}

		/// <summary>
		/// transpose a 3d transformation (inverts the transformation)
		///
		/// Note that the transpose of an orthogonal matrix is also orthogonal, 
		/// and an orthogonal matrix with determinant one corresponds to a 
		/// rotation transformation.
		/// </summary>

		public AsiTransformationMatrix Transpose()
		{
			AsiTransformationMatrix retVal = new AsiTransformationMatrix();
			retVal._matrix = _matrix.Transpose();
			// The inverse of x' = R·x + o is x = Rᵀ·x' − Rᵀ·o, so the new origin is −Rᵀ·o.
			AsiPoint3D vec = retVal._matrix.Multiply(_origin);
			retVal._origin.XYZ(-vec.X, -vec.Y, -vec.Z);
			return retVal;

		}

		/// <summary>
		/// multiply this transformation by a 3D point, return the point
		/// </summary>

		public AsiPoint3D Multiply(AsiPoint3D pt)
		{
			return (_matrix.Multiply(pt) + _origin);
		}

		/// <summary>
		/// multiply the transpose of this matrix with a 3D point, return the point
		/// </summary>

		public AsiPoint3D InverseMultiply(AsiPoint3D pt )
		{
			AsiPoint3D newPt = pt - _origin;
			// The point is translated before it is rotated, which is the reverse order of
			// Multiply.
			return _matrix.Transpose().Multiply(newPt);
		}

		/// <summary>
		/// multiply the current transformation by another, and return the resultant transformation
		/// </summary>

		public AsiTransformationMatrix Multiply(AsiTransformationMatrix m)
		{
			AsiTransformationMatrix retVal = new AsiTransformationMatrix();
			retVal.Matrix = Matrix.Multiply(m.Matrix);
			// The origin of m is mapped by this rotation, so the result applies m first and
			// then this transform, matching the matrix product with this rotation on the left.
			retVal.Origin = Matrix.Multiply(m.Origin) + Origin;
			return retVal;
		}


		#endregion

		#region IAsiTransformationMatrix Members

		IAsiPoint3D IAsiTransformationMatrix.Origin
		{
			get { return this.Origin; }
		}

		IAsiRotationMatrix IAsiTransformationMatrix.Matrix
		{
			get { return this.Matrix; }
		}

		IAsiTransformationMatrix IAsiTransformationMatrix.Transpose()
		{
			return this.Transpose();
		}

		IAsiPoint3D IAsiTransformationMatrix.Multiply(IAsiPoint3D pt)
		{
			IAsiPoint3D ret = null;
			// Interface points of any other implementation type yield null rather than being
			// converted.
			if (pt is AsiPoint3D)
			{
				ret = this.Multiply(pt as AsiPoint3D);
			}
			return ret;
		}

		IAsiPoint3D IAsiTransformationMatrix.InverseMultiply(IAsiPoint3D pt)
		{
			IAsiPoint3D ret = null;
			if (pt is AsiPoint3D)
			{
				ret = this.InverseMultiply(pt as AsiPoint3D);
			}
			return ret;
		}

		#endregion IAsiTransformationMatrix Members
	}
}
