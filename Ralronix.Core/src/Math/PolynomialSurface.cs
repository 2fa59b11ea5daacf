using System;
using System.Collections;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
	/// <summary>
	/// Summary description for PolynomialSurface.
	/// </summary>
	public class PolynomialSurface : ICloneable
	{
		#region Properties

		/// <summary>
		/// Order of polynomial in x-direction
		/// </summary>
		public double XOrder
		{get{return m_XOrder;}}

		/// <summary>
		/// Order of polynomial in y-direction
		/// </summary>
		public double YOrder
		{get{return m_YOrder;}}

		#endregion

		#region Member Variables

		private int m_XOrder, m_YOrder;
		private double[,] m_PolyCoef;

		#endregion

		#region Constructors

		public PolynomialSurface()
		{
			// With zero orders and null coefficients, SurfaceValue returns 0 and fitting returns
			// -1.
			m_XOrder = m_YOrder = 0;
			m_PolyCoef = null;
		}

		/// <summary>
		/// Specific order constructor
		/// </summary>
		/// <param name="xorder">Order of polynomial in x-direction</param>
		/// <param name="yorder">Order of polynomial in y-direction</param>
		public PolynomialSurface(int xorder, int yorder)
		{
			m_XOrder = xorder;
			m_YOrder = yorder;
			// The orders are coefficient counts per direction, so order 3 gives the powers x^0 to
			// x^2.
			m_PolyCoef = new double[m_XOrder,m_YOrder];
			this.Clear();
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="inPolySurf">Polynomial surface to copy</param>
		public PolynomialSurface(PolynomialSurface inPolySurf)
		{
			m_XOrder = inPolySurf.m_XOrder;
			m_YOrder = inPolySurf.m_YOrder;
			m_PolyCoef = new double[m_XOrder,m_YOrder];
			for (int i=0; i<m_XOrder; i++)
				for (int j=0; j<m_YOrder; j++)
					m_PolyCoef[i,j] = inPolySurf.m_PolyCoef[i,j];
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clone from ICloneable inteface
		/// </summary>
		/// <returns>Copy of object</returns>
		public object Clone()
		{
			return new PolynomialSurface(this);
		}

		/// <summary>
		/// Zeros all the polynomial coefficients
		/// </summary>
		public void Clear()
		{
			for (int i=0; i<m_XOrder; i++)
				for (int j=0; j<m_YOrder; j++)
				   m_PolyCoef[i,j] = 0.0;
		}

		/// <summary>
		/// Sets a coefficient
		/// </summary>
		/// <param name="xindex">X polynomial index</param>
		/// <param name="yindex">Y polyinmial index</param>
		/// <param name="newval">New coefficient value</param>
		public void SetCoefficient(int xindex, int yindex, double newval)
		{
			if (xindex >= 0 && xindex < m_XOrder && yindex >= 0 && yindex < m_YOrder)
				m_PolyCoef[xindex,yindex] = newval;
		}

		/// <summary>
		/// Retrieve a coefficient
		/// </summary>
		/// <param name="xindex">X index of coefficient</param>
		/// <param name="yindex">Y index of coefficient</param>
		/// <returns>Coefficient located at specified index</returns>
		public double GetCoefficient(int xindex, int yindex)
		{
			if (xindex >= 0 && xindex < m_XOrder && yindex >= 0 && yindex < m_YOrder)
				return m_PolyCoef[xindex, yindex];
			// NaN signals an out-of-range index, unlike SetCoefficient, which silently ignores
			// one.
			return Double.NaN;
		}

		/// <summary>
		/// Computes the value of the surface
		/// </summary>
		/// <param name="xval">X value of surface</param>
		/// <param name="yval">Y value of surface</param>
		/// <returns>Z value of surface</returns>
		public double SurfaceValue(double xval, double yval)
		{
			double ret = 0.0;

			double yTerm;
			double xFactor = 1.0;
			// The powers are built incrementally, so coefficient [i,j] multiplies x^i * y^j. For
			// example, [1,2] at x=2, y=3 contributes coef*18.
			for (int i=0; i<m_XOrder; i++)
			{
				yTerm = 1.0;
				for (int j=0; j<m_YOrder; j++)
				{
					ret += m_PolyCoef[i,j] * yTerm * xFactor;
					yTerm *= yval;
				}
				xFactor *= xval;
			}
			return ret;
		}

		/// <summary>
		/// Fits a polynomial surface to Z data of a set of 3D points
		/// </summary>
		/// <param name="pointSet">array lists of points to fit to</param>
		/// <returns>0 if success, otherwise negative number</returns>
		public int FitToPoints(ArrayList pointSet)
		{
			return this.FitToPointsMethod(pointSet, PolySurfaceFitMethod.POLYSURF_MATINV_METHOD);
		}

		/// <summary>
		/// Fits a polynomial surface to Z data of a set of 3D points
		/// </summary>
		/// <param name="pointSet">array lists of points to fit to</param>
		/// <param name="method">fitting method of type PolySurfaceFitMethod</param>
		/// <returns>0 if success, otherwise negative number</returns>
		public int FitToPointsMethod(ArrayList pointSet, PolySurfaceFitMethod method)
		{

			if (m_XOrder <= 0 || m_YOrder <= 0)
		/* Error in number of X or Y polynomial coefficients */
				return(-1);

			int i, j, k;
			int numCoefs = m_XOrder * m_YOrder;
			int numPts = pointSet.Count;
			// Each coefficient needs at least one point; with fewer points the normal matrix is
			// singular.
			if (numPts < numCoefs)
		/* Not enough points to solve coefficients */
				return(-2);

			double x, y, z, xyTerm, temp;

			double[,] ATA = new double[numCoefs, numCoefs];
			double[] ATz = new double[numCoefs];
			double[] pointTerms = new double[numCoefs];

	/* initialize sums */
			for (i=0; i<numCoefs; i++)
			{
				for (j=0; j<numCoefs; j++)
				   ATA[i,j] = 0.0;
				ATz[i] = 0.0;
			}

			for (i=0; i<numPts; i++)
			{
				// Any element that is not a Coordinate is read as a NamedCoord3D; other types
				// throw here.
				if (pointSet[i] is Coordinate)
				{
					Coordinate ptr = pointSet[i] as Coordinate;
					x = ptr.X;
					y = ptr.Y;
					z = ptr.Z;
				}
				else
				{
					NamedCoord3D ptr = pointSet[i] as NamedCoord3D;
					x = ptr.X;
					y = ptr.Y;
					z = ptr.Z;
				}
			/* Set up polynomial terms for these x, y, z  */
				for (j=0; j<numCoefs; j++)
					pointTerms[j] = 1.0;
				// The term index is i*m_YOrder + j for x^i*y^j, the same layout stored back into
				// m_PolyCoef below. With YOrder=2, index 3 is x*y.
				xyTerm = x;
				for (j=1; j<m_XOrder; j++)
				{
					for (k=0; k<m_YOrder; k++)
						pointTerms[k + j*m_YOrder] *= xyTerm;
					xyTerm *= x;
				}
				xyTerm = y;
				for (j=1; j<m_YOrder; j++)
				{
					for (k=0; k<m_XOrder; k++)
						pointTerms[k*m_YOrder + j] *= xyTerm;
					xyTerm *= y;
				}
			/* multiply and accumulate the ATz vector and ATA matrix   */
				for (j=0; j<numCoefs; j++)
				{
					ATz[j] += (pointTerms[j] * z);
					for (k=0; k<numCoefs; k++)
						ATA[j,k] += (pointTerms[j] * pointTerms[k]);
				}
			}

	/* Now we have A(T)A matrix and A(T)z vector.  We solve A(T)A X = A(T)z */
	// by "inverting" A(T)A and multiplying A(INV)(TR)A(T)z

			Matrix inMatrix = new Matrix(numCoefs, ATA);
			// The normal equations are solved by full inversion, which fails on collinear or
			// duplicated point layouts.
			if(inMatrix.Inverse() < 0)
		/* Error in the Matrix inversion routine */
				return(-3);

			for (i=0; i<numCoefs; i++)
			{
				temp = 0.0;
				for (j=0; j<numCoefs; j++)
					temp += (inMatrix.GetElement(i,j) * ATz[j]);
				// This unpacks the flat index back to [i / YOrder, i % YOrder], the inverse of the
				// packing above.
				m_PolyCoef[i / m_YOrder, i % m_YOrder] = temp; /* store result in PolyCoef */
			}
			return 0;
		}

		#endregion

		#region Static
		/// <summary>
		/// Polynomial surface fitting method flag
		/// </summary>
		public enum PolySurfaceFitMethod
		{
			/* Matrix inversion method with n^2 order solution for fitting surface  */
			POLYSURF_MATINV_METHOD = 0,
		};
		#endregion
	}
}
