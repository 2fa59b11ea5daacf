using System;
using System.Collections;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
	/// <summary>
	/// Summary description for Transformation3D.
	/// </summary>
	public class Transformation3D : ICloneable
	{
		#region Member Variables

		private double[,] m_Matrix;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public Transformation3D()
		{
			m_Matrix = new double[4,4];
			this.Identity();
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="trans">Transformation to copy</param>
		public Transformation3D(Transformation3D trans)
		{
			m_Matrix = new double[4,4];
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
					m_Matrix[i,j] = trans.m_Matrix[i,j];
		}

		/// <summary>
		/// Transformation constructor using matrix
		/// </summary>
		/// <param name="mat">Input Matrix</param>
		public Transformation3D(Matrix mat)
		{
			// A rank other than 4 leaves m_Matrix null, and every later member that reads the
			// matrix will then throw.
			if (mat.GetRank() != 4.0)
			{
				m_Matrix = null;
				return;
			}
			m_Matrix = new double[4,4];
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
					m_Matrix[i,j] = mat.GetElement(i,j);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clone from ICloneable inteface
		/// </summary>
		/// <returns>Copy of object</returns>
		public object Clone()
		{
			return new Transformation3D(this);
		}

		/// <summary>
		/// Retrieve a matrix element
		/// </summary>
		/// <param name="row">Row number</param>
		/// <param name="column">Column number</param>
		/// <returns>Element at (row, column), 0.0 if row or column is out of range</returns>
		public double GetElement(int row, int column)
		{
			// Out-of-range indices return 0.0 instead of throwing, so a bad index reads as a zero
			// entry.
			if (row < 0 || row > 3 || column < 0 || column > 3)
				return 0.0;
			return m_Matrix[row,column];
		}

		/// <summary>
		/// Changes transformation to identity
		/// </summary>
		public void Identity()
		{
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
					if (i == j)
						m_Matrix[i,j] = 1.0;
					else
						m_Matrix[i,j] = 0.0;
		}

		/// <summary>
		/// Transpose the matrix
		/// </summary>
		public void Transpose()
		{
			double temp;

			// Swapping only below the diagonal (j < i) exchanges each pair once; looping over all
			// j would swap every pair twice and undo the transpose.
			for (int i=0; i<4; i++)
				for (int j=0; j<i; j++)
				{
					temp = m_Matrix[i,j];
					m_Matrix[i,j] = m_Matrix[j,i];
					m_Matrix[j,i] = temp;
				}
		}

		/// <summary>
		/// Load the matrix from another matrix
		/// </summary>
		/// <param name="inMatrix">Matrix to copy</param>
		/// <returns>0 for success, negative number if error</returns>
		public int FromMatrix(Matrix inMatrix)
		{
			// A matrix of the wrong rank leaves this transformation unchanged and returns -1.
			if (inMatrix.GetRank() != 4.0)
/* Invalid matrix */
				return -1;

			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
					m_Matrix[i,j] = inMatrix.GetElement(i,j);
			return 0;
		}

		/// <summary>
		/// Retrieve the transformation as a matrix
		/// </summary>
		/// <returns>Equivalent matrix</returns>
		public Matrix GetMatrix()
		{
			return new Matrix(this);
		}

		/// <summary>
		/// Applies the transformation to a 3D coordinate
		/// </summary>
		/// <param name="pt">Input coordinate</param>
		/// <returns>Transformed coordinates</returns>
		public Coordinate Transform(Coordinate pt)
		{
			double[] ret;

			ret = Transform(pt.X, pt.Y, pt.Z);
			return new Coordinate(ret[0], ret[1], ret[2]);
		}

		/// <summary>
		/// Applies the transformation to a 3D vector
		/// </summary>
		/// <param name="inVec">Input vector</param>
		/// <returns>Transformed vector</returns>
		public Vector3D Transform(Vector3D inVec)
		{
			double[] outVals;

			outVals = Transform(inVec.I, inVec.J, inVec.K);
			return new Vector3D(outVals[0], outVals[1], outVals[2]);
		}

		/// <summary>
		/// Applies the transformational rotation to a 3D vector
		/// </summary>
		/// <param name="inVec">Input vector</param>
		/// <returns>Transformed vector</returns>
		public Vector3D RotationTransform(Vector3D inVec)
		{
			double[] outVals;

			outVals = RotationTransform(inVec.I, inVec.J, inVec.K);
			return new Vector3D(outVals[0], outVals[1], outVals[2]);
		}

		/// <summary>
		/// Applies the transformation to a NamedCoord3D
		/// </summary>
		/// <param name="pt">Input named coordinate</param>
		/// <returns>Transformed named coordinates</returns>
		public NamedCoord3D Transform(NamedCoord3D pt)
		{
			double[] ret;

			ret = Transform(pt.X, pt.Y, pt.Z);
			return new NamedCoord3D(ret[0], ret[1], ret[2], pt.Name, pt.Use);
		}

		/// <summary>
		/// Multiplies a vector by the transformation matrix
		/// </summary>
		/// <param name="x">X-coordinate of either coord. or vect.</param>
		/// <param name="y">Y-coordinate of either coord. or vect.</param>
		/// <param name="z">Z-coordinate of either coord. or vect.</param>
		/// <returns>Resultant vector</returns>
		protected double[] Transform(double x, double y, double z)
		{
			double[] ret = new double[3];

			// The translation column is added here, so a vector passed through this overload is
			// shifted as well as rotated.
			ret[0] = m_Matrix[0,0] * x + m_Matrix[0,1] * y + m_Matrix[0,2] * z + m_Matrix[0,3];
			ret[1] = m_Matrix[1,0] * x + m_Matrix[1,1] * y + m_Matrix[1,2] * z + m_Matrix[1,3];
			ret[2] = m_Matrix[2,0] * x + m_Matrix[2,1] * y + m_Matrix[2,2] * z + m_Matrix[2,3];

			return ret;
		}

		/// <summary>
		/// Multiplies a vector by the2 rotation part of the transformation matrix
		/// </summary>
		/// <param name="x">X-coordinate of vect.</param>
		/// <param name="y">Y-coordinate of vect.</param>
		/// <param name="z">Z-coordinate of vect.</param>
		/// <returns>Resultant vector</returns>
		protected double[] RotationTransform(double x, double y, double z)
		{
			double[] res = new Double[3];

			// Only the 3x3 part is used, so directions and normals are rotated without being
			// translated.
			res[0] = m_Matrix[0,0] * x + m_Matrix[0,1] * y +  m_Matrix[0,2] * z  + 0.0;
			res[1] = m_Matrix[1,0] * x + m_Matrix[1,1] * y +  m_Matrix[1,2] * z  + 0.0;
			res[2] = m_Matrix[2,0] * x + m_Matrix[2,1] * y +  m_Matrix[2,2] * z  + 0.0;

			return res;
		}

		/// <summary>
		/// Transforms an array list of points
		/// </summary>
		/// <param name="ptList">List of points to transform</param>
		/// <returns>Transformed array list</returns>
		public ArrayList Transform(ArrayList ptList)
		{
			ArrayList outList = new ArrayList();
			// Any element that is not a Coordinate is treated as a NamedCoord3D; other types
			// become null and make the Transform call throw.
			for (int i=0; i<ptList.Count; i++)
				if (ptList[i] is Coordinate)
				{
					Coordinate pt = ptList[i] as Coordinate;
					outList.Add(Transform(pt));
				}
				else
				{
					NamedCoord3D pt3d = ptList[i] as NamedCoord3D;
					outList.Add(Transform(pt3d));
				}

			return outList;
		}

		/// <summary>
		/// Transforms Plane class
		/// </summary>
		/// <param name="inPlane">Plane to transform</param>
		/// <returns>Transformed plane</returns>
		public Plane TransformPlane(Plane inPlane)
		{
			// Plane coefficients (A,B,C,D) transform by the inverse transpose so that points which
			// were on the plane stay on it after the transform.
			double[] outVec = new double[4];
			Plane nplane = new Plane();
			Transformation3D tempTrans = new Transformation3D(this);
			// The inverse is taken on a copy so this transformation is not changed; a singular
			// matrix returns null.
			if (tempTrans.Inverse() >= 0)
			{
				tempTrans.Transpose();
				for (int i=0; i<4; i++)
					outVec[i] = tempTrans.m_Matrix[i,0]*inPlane.A + tempTrans.m_Matrix[i,1]*inPlane.B + tempTrans.m_Matrix[i,2]*inPlane.C + tempTrans.m_Matrix[i,3]*inPlane.D;
				nplane.A = outVec[0];
				nplane.B = outVec[1];
				nplane.C = outVec[2];
				nplane.D = outVec[3];
				nplane.Normalize();
			}
			else
				return null;
			return nplane;
		}

		/// <summary>
		/// Transforms a line
		/// </summary>
		/// <param name="inLine">Original line</param>
		/// <returns>Transformed line</returns>
		public ParametricLine3D TransformLine(ParametricLine3D inLine)
		{
			ParametricLine3D outLine = new ParametricLine3D();

			// The Vector is only rotated; the translation applies to the Centre.
			outLine.Centre = this.Transform(inLine.Centre);
			outLine.Vector = this.RotationTransform(inLine.Vector);
			outLine.HighRange = inLine.HighRange;
			outLine.LowRange = inLine.LowRange;
			return outLine;
		}

		/// <summary>
		/// Inverts the tranformation matrix
		/// </summary>
		/// <returns>0 for succcess, otherwise negative number</returns>
		public int Inverse()
		{
			Matrix imatrix = new Matrix(this);
			if(imatrix.Inverse() < 0)
/* Matrix not invertible */
				return -1;
			// The inverse has the same 4x4 size, so FromMatrix is expected to accept it.
			this.FromMatrix(imatrix);
			return 0;
		}

		/// <summary>
		/// Perform a matrix pre-multiplication
		/// </summary>
		/// <param name="inTrans">Premultiplied transformation</param>
		public void PreMultiply(Transformation3D inTrans)
		{
			// The product goes to a temporary because every output element reads whole rows and
			// columns of the current matrix; writing in place would corrupt later terms. Result =
			// inTrans * this.
			double[,] newMatrix = new double[4,4];
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
				{
					newMatrix[i,j] = 0.0;
					for (int k=0; k<4; k++)
						newMatrix[i,j] += inTrans.m_Matrix[i,k] * this.m_Matrix[k,j];
				}
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
					m_Matrix[i,j] = newMatrix[i,j];
		}

		/// <summary>
		/// Peform a matrix post-multiplication
		/// </summary>
		/// <param name="inTrans">Post-multiplied transformation</param>
		public void PostMultiply(Transformation3D inTrans)
		{
			// Result = this * inTrans, built in a temporary for the same reason as PreMultiply.
			double[,] newMatrix = new double[4,4];
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
				{
					newMatrix[i,j] = 0.0;
					for (int k=0; k<4; k++)
						newMatrix[i,j] += m_Matrix[i,k] * inTrans.m_Matrix[k,j];
				}
			for (int i=0; i<4; i++)
				for (int j=0; j<4; j++)
					m_Matrix[i,j] = newMatrix[i,j];
		}

		/// <summary>
		/// Returns specified 3D point fit status as a string
		/// </summary>
		/// <param name="inState">Fit State</param>
		/// <returns>Fit State as a string</returns>
		public string FitStateString(FitState inState)
		{
			switch(inState)
			{
				case FitState.Success:
		/* Found best fit successfully */
					return("Successful best fit");
				case FitState.ENUMPOINTS:
		/* Unequal number of points in two point sets */
					return("Unequal number of points in two sets");
				case FitState.EDATATYPE:
		/* Unrecognized data type for input point set */
					return("Unrecognized type for input point set");
				case FitState.ECALCULATION:
		/* Unable to find solution */
					return("Unable to find solution");
				default:
					break;
			}
			return("Unknown error");
		}

		/// <summary>
		/// Finds best fit relating to sets of points
		/// </summary>
		/// <param name="refpts">Reference point array</param>
		/// <param name="transpts">Points to transform</param>
		/// <returns>BestFit diagnostic FitState</returns>
		public FitState BestFit(ArrayList refpts, ArrayList transpts)
		{
			int niter=0;
			int numc=0;

			int numpts = refpts.Count;

			// Fewer than three point pairs cannot fix a rotation, so the count is rejected before
			// any arithmetic.
			if (numpts != transpts.Count || numpts < 3)
	/* Must be unequal numbers of points in the inputs or too few points to compute transformation */
				return(FitState.ENUMPOINTS);

			double[,] ATA = new double[4,4];
			double[,] eigvecs = new double[4,4];
			double[] eigvals = new double[4];
			double[] aveCoords = new double[6];
			double[] ptCoords = new double[6];

			int i;
			for (i=0; i<6; i++)
				aveCoords[i] = 0.0;

			// Only the first element of each list decides the type; mixed lists are read by the
			// per-point branch further down.
			if (refpts[0] is Coordinate && transpts[0] is Coordinate)
			{
			/* compute means for each point set */
				for (i=0; i<numpts; i++)
				{
					Coordinate ptr = refpts[i] as Coordinate;
					aveCoords[0] += ptr.X;
					aveCoords[1] += ptr.Y;
					aveCoords[2] += ptr.Z;
					ptr = transpts[i] as Coordinate;
					aveCoords[3] += ptr.X;
					aveCoords[4] += ptr.Y;
					aveCoords[5] += ptr.Z;
					niter++;
				}
			}
			else if(refpts[0] is NamedCoord3D && transpts[0] is NamedCoord3D)
			{
				for (i=0; i<numpts; i++)
				{
					NamedCoord3D ptr;
					ptr = refpts[i] as NamedCoord3D;
					aveCoords[0] += ptr.X;
					aveCoords[1] += ptr.Y;
					aveCoords[2] += ptr.Z;
					ptr = transpts[i] as NamedCoord3D;
					aveCoords[3] += ptr.X;
					aveCoords[4] += ptr.Y;
					aveCoords[5] += ptr.Z;
					niter++;
				}
			}
			else
				return(FitState.EDATATYPE);

			// niter equals numpts because numpts is at least 3, so this division cannot be by
			// zero.
			for (i=0; i<6; i++)
				aveCoords[i] /= niter;

	/*initialize components of the matrix*/
			for (i=0; i<4; i++)
				for (int j=0; j<4; j++)
					ATA[i,j] = 0.0;

			for (i=0; i<numpts; i++)
			{
				if (refpts[i] is Coordinate)
				{
					Coordinate ptr = refpts[i] as Coordinate;
					ptCoords[0] = ptr.X;
					ptCoords[1] = ptr.Y;
					ptCoords[2] = ptr.Z;
					ptr = transpts[i] as Coordinate;
					ptCoords[3] = ptr.X;
					ptCoords[4] = ptr.Y;
					ptCoords[5] = ptr.Z;
				}
				else
				{
					NamedCoord3D ptr = refpts[i] as NamedCoord3D;
					ptCoords[0] = ptr.X;
					ptCoords[1] = ptr.Y;
					ptCoords[2] = ptr.Z;
					ptr = transpts[i] as NamedCoord3D;
					ptCoords[3] = ptr.X;
					ptCoords[4] = ptr.Y;
					ptCoords[5] = ptr.Z;
				}

				for (int j=0; j<6; j++)
					ptCoords[j] -= aveCoords[j];

				// Centred point pairs are accumulated into the upper triangle of the symmetric 4x4
				// matrix whose eigenvectors are rotation quaternions; the lower triangle is
				// mirrored after the loop.
				ATA[0,0] += (ptCoords[0]*ptCoords[3] + ptCoords[1]*ptCoords[4] + ptCoords[2]*ptCoords[5]);
				ATA[0,1] += (ptCoords[2]*ptCoords[4] - ptCoords[1]*ptCoords[5]);
				ATA[0,2] += (ptCoords[0]*ptCoords[5] - ptCoords[2]*ptCoords[3]);
				ATA[0,3] += (ptCoords[1]*ptCoords[3] - ptCoords[0]*ptCoords[4]);
				ATA[1,1] += (ptCoords[0]*ptCoords[3] - ptCoords[1]*ptCoords[4] - ptCoords[2]*ptCoords[5]);
				ATA[1,2] += (ptCoords[0]*ptCoords[4] + ptCoords[1]*ptCoords[3]);
				ATA[1,3] += (ptCoords[2]*ptCoords[3] + ptCoords[0]*ptCoords[5]);
				ATA[2,2] += (ptCoords[1]*ptCoords[4] - ptCoords[0]*ptCoords[3] - ptCoords[2]*ptCoords[5]);
				ATA[2,3] += (ptCoords[1]*ptCoords[5] + ptCoords[2]*ptCoords[4]);
				ATA[3,3] += (ptCoords[2]*ptCoords[5] - ptCoords[0]*ptCoords[3] - ptCoords[1]*ptCoords[4]);
			}

	/* make symmetric matrix */
			ATA[1,0] = ATA[0,1];
			ATA[2,0] = ATA[0,2];
			ATA[2,1] = ATA[1,2];
			ATA[3,0] = ATA[0,3];
			ATA[3,1] = ATA[1,3];
			ATA[3,2] = ATA[2,3];

	/* solve for eigenvalues and eigenvectors of ATA */
			Matrix inMatrix = new Matrix(4, ATA);
			// A negative result from Jacobi means no eigen solution; the matrix is then left
			// unchanged.
			if(inMatrix.Jacobi(eigvals, eigvecs) < 0)
				return FitState.ECALCULATION;

			// numc begins at 0 and ends as the index of the largest eigenvalue. Its eigenvector is
			// the quaternion (q0,q1,q2,q3) that best maps transpts onto refpts.
			for (i=0; i<4; i++)
				if (eigvals[i] > eigvals[numc])
					numc = i;

			/* Now that we've found the eigenvector corresponding to maximum eigenvalue, we proceed */
			double q0 = eigvecs[0, numc];
			double q1 = eigvecs[1, numc];
			double q2 = eigvecs[2, numc];
			double q3 = eigvecs[3, numc];

			//       [ q0^2+q1^2-q2^2-q3^2      2*(q1*q2-q0*q3)          2*(q0*q2+q1*q3)    ]
			//       |      2*(q0*q3+q1*q2)    q0^2-q1^2+q2^2-q3^2        2*(q2*q3-q0*q1)    |
			// "R" = [                                                                        ]
			//       [      2*(q1*q3-q0*q2)        2*(q0*q1+q2*q3)      q0^2-q1^2-q2^2+q3^2    ]
			//
			m_Matrix[0,0] = (q0*q0 + q1*q1 - q2*q2 - q3*q3);
			m_Matrix[0,1] = 2.0 * (q1 * q2 - q0 * q3);
			m_Matrix[0,2] = 2.0 * (q0 * q2 + q1 * q3);
			m_Matrix[1,0] = 2.0 * (q0 * q3 + q1 * q2);
			m_Matrix[1,1] = (q0*q0 - q1*q1 + q2*q2 - q3*q3);
			m_Matrix[1,2] = 2.0 * (q2 * q3 - q0 * q1);
			m_Matrix[2,0] = 2.0 * (q1 * q3 - q0 * q2);
			m_Matrix[2,1] = 2.0 * (q0 * q1 + q2 * q3);
			m_Matrix[2,2] = (q0*q0 - q1*q1 - q2*q2 + q3*q3);

			// The translation carries the transpts centroid onto the refpts centroid: t =
			// mean(ref) - R * mean(trans).
			for (i=0; i<3; i++)
				m_Matrix[i,3] = aveCoords[i] - (aveCoords[3]* m_Matrix[i,0] + aveCoords[4]* m_Matrix[i,1] + aveCoords[5]* m_Matrix[i,2]);

			return FitState.Success;
		}

		/// <summary>
		/// Computes a transformation for a new z-direction
		/// </summary>
		/// <param name="inVec">Input vector to rotate to z-axis</param>
		public void VectorToZAxis(Vector3D inVec)
		{
			double denom, i, j, k;

			i = inVec.I;
			j = inVec.J;
			k = inVec.K;
			// A negative K is flipped to keep 1 + k at least 1, so denom stays finite; a vector
			// and its negation therefore give the same rotation.
			if (k <  0.0)
			{
				i = -i;
				j = -j;
				k = -k;
			}

			// The formulas assume a unit input vector. For (0,0,1), denom = 0.5 and the result is
			// the identity.
			denom = 1.0 / (1.0 + k);
			this.Identity();
			m_Matrix[0,0] = (j * j + k * k + k) * denom;
			m_Matrix[0,1] = -(i * j) * denom;
			m_Matrix[0,2] = -i;
			m_Matrix[1,0] = -(i * j) * denom;
			m_Matrix[1,1] = (i * i + k * k + k) * denom;
			m_Matrix[1,2] = -j;
			m_Matrix[2,0] = i;
			m_Matrix[2,1] = j;
			m_Matrix[2,2] = k;
		}

		/// <summary>
		/// Computes a transformation for a new z-direction and new xz-plane
		/// </summary>
		/// <param name="newZ">Input vector representing the new z-axis</param>
		/// <param name="inNewXZPlane">New xz-plane</param>
		public void VectorToZAxisAndXPlane(Vector3D newZ, Vector3D inNewXZPlane)
		{
			Vector3D newY = newZ ^ inNewXZPlane;
			Vector3D newX = newZ ^ newY;

			Vector3D xAxis = new Vector3D(1.0, 0.0, 0.0);

			Vector3D zAxis = new Vector3D(0.0, 0.0, 1.0);

			// If any component of newX points against the requested plane vector, the cross
			// product is reversed so newX is flipped.
			if( ( (inNewXZPlane.K * newX.K) < 0.0) || (inNewXZPlane.I * newX.I) < 0.0 || (inNewXZPlane.J * newX.J) < 0.0)
				newX = newY ^ newZ;

			double rotAng, mag1, mag2;

			rotAng = xAxis.GetAngleBetweenVectors(newX);
			// At 0 or pi the cross product inside RotationFromVectors is zero and has no axis, so
			// the identity or a half-turn about Y is used instead.
			if (rotAng == 0.0 || System.Math.Round(rotAng, 12) == System.Math.Round(System.Math.PI, 12))
			{
				this.Identity();
				if (newX.I < 0.0)
				{
					m_Matrix[0,0] = -1.0;
					m_Matrix[2,2] = -1.0;
				}
			}
			else
			{
				this.RotationFromVectors(xAxis, newX);
			}

			Vector3D z0 = this.Transform(zAxis);

			Matrix baseRot = this.GetMatrix();

			// Both signs of the angle about X are tried below, and whichever brings the
			// transformed axis closer to newZ is kept.
			double rotAng2 = newZ.GetAngleBetweenVectors(z0);

			double[,] temp = new double[,] {{1.0, 0.0, 0.0, 0.0},
				{0.0, System.Math.Cos(rotAng2), System.Math.Sin(rotAng2), 0.0},
				{0.0, -System.Math.Sin(rotAng2), System.Math.Cos(rotAng2), 0.0},
				{0.0, 0.0, 0.0, 1.0}};
			Matrix compRot = new Matrix(4, temp);

			temp = new double[,] {{1.0, 0.0, 0.0, 0.0},
				{0.0, System.Math.Cos(rotAng2), -System.Math.Sin(rotAng2), 0.0},
				{0.0, System.Math.Sin(rotAng2), System.Math.Cos(rotAng2), 0.0},
				{0.0, 0.0, 0.0, 1.0}};

			newZ.Normalize();
			Matrix compRot2 = new Matrix(4, temp);

			this.FromMatrix(compRot * baseRot);

			Vector3D z2 = this.Transform(zAxis);

			this.FromMatrix(compRot2 * baseRot);

			Vector3D z3 = this.Transform(zAxis);

			mag1 = newZ.GetAngleBetweenVectors(z2);
			mag2 = newZ.GetAngleBetweenVectors(z3);

			// When mag1 is not smaller, the compRot2 result loaded above is kept.
			if (mag1 < mag2)
				this.FromMatrix(compRot * baseRot);
		}

		/// <summary>
		/// Computes a transformation from one vector to align with another
		/// </summary>
		/// <param name="fromVec">Vector in original system</param>
		/// <param name="toVec">Vector in new system</param>
		public void RotationFromVectors(Vector3D fromVec, Vector3D toVec)
		{
			double angle = fromVec.GetAngleBetweenVectors(toVec);
			// The axis is undefined when the vectors are parallel; callers have to avoid that
			// case, as VectorToZAxisAndXPlane does.
			Vector3D vec2 = fromVec ^ toVec;
			vec2.Normalize();
			double x = vec2.I;
			double y = vec2.J;
			double z = vec2.K;
			double ct = System.Math.Cos(angle);
			double st = System.Math.Sin(angle);

			// This is a rotation by angle about the unit axis (x,y,z).
			double[,] temp = new double[,] {{x*x*(1 - ct) + ct,     x*y*(1-ct) - z*st,         y*st - x*z*ct + x*z,      0},
											  {x*y*(1-ct) + z*st,     y*y*(1-ct) + ct,           y*z*(1-ct) - x*st,        0},
												{x*z*(1-ct) - y*st,     y*z*(1-ct) + x*st,         z*z*(1-ct) + ct,          0},
													{0,                   0,                            0,                        1}};
			Matrix tempMatrix = new Matrix(4, temp);
			this.FromMatrix(tempMatrix);
		}

		/// <summary>
		/// Compute a rotation from Euler angles
		/// </summary>
		/// <param name="angle_x">X angle</param>
		/// <param name="angle_y">Y angle</param>
		/// <param name="angle_z">Z angle</param>
		public void RotationFromEuler(double angle_x, double angle_y, double angle_z)
		{
			// Identity first so that the translation and bottom row are cleared; only the 3x3
			// block is overwritten.
			this.Identity();
			double a = System.Math.Sin(angle_x);
			double b = System.Math.Cos(angle_x);
			double c = System.Math.Sin(angle_y);
			double d = System.Math.Cos(angle_y);
			double e = System.Math.Sin(angle_z);
			double f = System.Math.Cos(angle_z);
			double bc = b * c;
			double ac = a * c;
			m_Matrix[0,0] = d * f;
			m_Matrix[0,1] = -d * e;
			m_Matrix[0,2] = -c;
			m_Matrix[1,0] = -ac * f + b * e;
			m_Matrix[1,1] = ac * e + b * f;
			m_Matrix[1,2] = -a * d;
			m_Matrix[2,0] = bc * f + a * e;
			m_Matrix[2,1] = -bc * e + a * f;
			m_Matrix[2,2] = b * d;
		}

		/// <summary>
		/// Compute Euler angles of a rotation
		/// </summary>
		/// <returns>Euler angles</returns>
		public Vector3D EulerFromRotation()
		{
			double cosB;
			Vector3D ret = new Vector3D();
			ret.J = -System.Math.Asin(m_Matrix[0,2]);
			cosB = System.Math.Cos(ret.J);
			if (System.Math.Abs(cosB) > 0.0001)
			{
				ret.I = System.Math.Atan2(-m_Matrix[1,2] / cosB, m_Matrix[2,2] / cosB);
				ret.K = System.Math.Atan2(-m_Matrix[0,1] / cosB, m_Matrix[0,0] / cosB);
			}
			else
			{
				ret.I = 0.0;
				ret.K= System.Math.Atan2(m_Matrix[1,0], m_Matrix[1,1]);
			}
			return ret;
		}

		#endregion

		#region Static
		/// <summary>
		/// Enumeration of possible errors in best fit for 3D points
		/// </summary>
		public enum FitState
		{
			/* No Errors */
			Success = 0,
			/* Unequal number of points in two point sets */
			ENUMPOINTS = -1,
			/* Unrecognized data type for input point set */
			EDATATYPE = -2,
			/* Unable to find solution */
			ECALCULATION = -3,
		};

		#endregion
	}
}
