/*
 * Holds a sphere as a centre Coordinate and a radius and fits them to a list of points.
 * FitToPointsMethod either iterates toward the centre of a sphere with the current, known radius,
 * or solves a 4×4 least-squares system for centre and radius together. Both are written only when
 * the fit succeeds; each failure returns a negative code and leaves them unchanged.
 */
using System;
using System.Collections;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    /// <summary>
    /// Sphere given by centre and radius; copies get their own Centre Coordinate.
    /// </summary>
    public class Sphere : ICloneable
    {
        #region Const
        /// <summary>
        /// Upper bound on passes of the fixed-radius iteration; running out of passes returns −3.
        /// </summary>
        const int MAX_FIT_ITERATIONS =64;
        #endregion

        #region SphereFitMethod
        /// <summary>
        /// SPHERE_MATINV_METHOD fits centre and radius; SPHERE_MATINV_FIXED_METHOD keeps the
        /// current radius and fits only the centre.
        /// </summary>
        public enum SphereFitMethod
        {
            SPHERE_MATINV_METHOD = 0,
            SPHERE_MATINV_FIXED_METHOD = 1
        }
        #endregion // SphereFitMethod

        #region Properties
        private double m_Radius;
        private Coordinate m_Centre;
        #endregion

        #region Constructors
        public Sphere()
        {
            m_Radius = 1.0;
            m_Centre = new Coordinate();
        }

        public Sphere(Sphere inSphere)
        {
            m_Radius = inSphere.m_Radius;
            m_Centre = new Coordinate(inSphere.m_Centre.X, inSphere.m_Centre.Y, inSphere.m_Centre.Z);
        }
        #endregion // Constructors

        #region Set
        public void Copy(Sphere inSphere)
        {
            m_Centre = new Coordinate(inSphere.m_Centre.X, inSphere.m_Centre.Y, inSphere.m_Centre.Z);
            m_Radius = inSphere.m_Radius;
        }
        #endregion // Set

        #region ICloneable Interface
        public object Clone()
        {
            return new Sphere(this);
        }

        #endregion // ICloneable Interface

        #region Accessors

        /// <summary>
        /// The setter stores the reference, and a successful fit writes into that same object, so
        /// other holders of it see the new centre.
        /// </summary>
        public Coordinate Centre
        {
            get
            {
                return m_Centre;
            }
            set
            {
                m_Centre = value;
            }
        }

        public double Radius
        {
            get
            {
                return m_Radius;
            }
            set
            {
                m_Radius = value;
            }
        }
        #endregion // Accessors

        /// <summary>
        /// Fits both centre and radius; FitToPointsMethod gives the return codes.
        /// </summary>
        public int FitToPoints(ArrayList pointSet)
        {
            return FitToPointsMethod(pointSet, SphereFitMethod.SPHERE_MATINV_METHOD);
        }

        /// <summary>
        /// Returns 0 on success, −1 for the fixed method with a radius not above zero, −2 for fewer
        /// than three points, −3 when the fixed method does not settle, −4 when the fitted radius
        /// squared is below 0.001 and −5 when the 4×4 system cannot be inverted. Each item must be
        /// a Coordinate or a NamedCoord3D; for any other type the as cast yields null and reading X
        /// throws.
        /// </summary>
        public int FitToPointsMethod(ArrayList pointSet, SphereFitMethod method)
        {
	        int i, j;
            double x = 0, y = 0, z = 0;
            double dist = 0;
	        if (method == SphereFitMethod.SPHERE_MATINV_FIXED_METHOD)
	        {
		        if (m_Radius <= 0.0)
			        return -1;
	        }

	        int n = pointSet.Count;
	        if (n < 3)
		        return -2;	// impossible to compute a valid sphere with less than 3 points

            double ptX, ptY, ptZ;

	        double[] centroid = new double[4];
	        double[] center = new double[4];
	        double[,] xy = new double[4,4];

	        if (method == SphereFitMethod.SPHERE_MATINV_FIXED_METHOD)
	        {
                double[] prev = new double[3];
		        double[] change = new double[3];

		        for(i=0; i<3; i++)
			        centroid[i] = 0.0;
		        // The iteration starts from the mean of the points.
		        for(i=0; i<n; i++)
		        {
                    if (pointSet[i] is Coordinate)
                    {
                        Coordinate coord = pointSet[i] as Coordinate;
                        ptX = coord.X;
                        ptY = coord.Y;
                        ptZ = coord.Z;
                    }
                    else
                    {
                        NamedCoord3D coord = pointSet[i] as NamedCoord3D;
                        ptX = coord.X;
                        ptY = coord.Y;
                        ptZ = coord.Z;
                    }
			        centroid[0] += ptX;
			        centroid[1] += ptY;
			        centroid[2] += ptZ;
		        }

		        for(i=0; i<3; i++)
		        {
			        centroid[i] /= n;
			        center[i] = centroid[i];
		        }

		        // Each pass moves the centre to centroid − radius·(mean unit vector from the
		        // centre to each point); for points on a sphere of that radius, its true centre is
		        // a fixed point. The loop stops once no coordinate moves more than 0.0001.
		        for(j=0; j<MAX_FIT_ITERATIONS; j++)
		        {
			        for(i=0; i<3; i++)
			        {
				        prev[i] = center[i];
				        change[i] = 0.0;
			        }

			        for(i=0; i<n; i++)
                    {
                        if (pointSet[i] is Coordinate)
                        {
                            Coordinate coord = pointSet[i] as Coordinate;
                            ptX = coord.X;
                            ptY = coord.Y;
                            ptZ = coord.Z;
                        }
                        else
                        {
                            NamedCoord3D coord = pointSet[i] as NamedCoord3D;
                            ptX = coord.X;
                            ptY = coord.Y;
                            ptZ = coord.Z;
                        }
				        x = ptX - center[0];
				        y = ptY - center[1];
				        z = ptZ - center[2];
				        dist = System.Math.Sqrt(x*x + y*y + z*z);
				        // A point within 1e-8 of the current centre has no direction and is
				        // skipped, but n still divides the sum.
				        if(System.Math.Abs(dist)>0.00000001)
				        {
					        change[0] -=  x/dist;
					        change[1] -=  y/dist;
					        change[2] -=  z/dist;
				        }
			        }
			        for(i=0; i<3; i++)
			        {
				        change[i] /= n;
				        center[i] = centroid[i] + m_Radius*change[i];
			        }

			        if( (System.Math.Abs(center[0]-prev[0])<=0.0001) && (System.Math.Abs(center[1] - prev[1]) <= 0.0001) &&  (System.Math.Abs(center[2] - prev[2]) <= 0.0001))
				        break;
		        }

		        // j reaches MAX_FIT_ITERATIONS only when the loop ended without the break.
		        if(j>=MAX_FIT_ITERATIONS)
			        return -3;  // convergence not achieved

		        x = center[0];
		        y = center[1];
		        z = center[2];
                dist = m_Radius;
	        }
	        else if (method == SphereFitMethod.SPHERE_MATINV_METHOD)
	        {
                // Fits x² + y² + z² + a·x + b·y + c·z + d = 0 by least squares: xy gathers sums of
                // products of (x, y, z, 1), and centroid gathers −Σ t·(x, y, z, 1) with t = x² +
                // y² + z², so solving xy·(a, b, c, d) = centroid gives the coefficients.
                Matrix Mat4;
		
		        for(i=0; i<4; i++)
		        {
			        for(j=0; j<4; j++) 
				        xy[i,j] = 0.0;
			        centroid[i] = 0.0;
			        center[i] = 0.0;
		        }
		        for(i=0; i<n; i++)
                {
                    if (pointSet[i] is Coordinate)
                    {
                        Coordinate coord = pointSet[i] as Coordinate;
                        ptX = coord.X;
                        ptY = coord.Y;
                        ptZ = coord.Z;
                    }
                    else
                    {
                        NamedCoord3D coord = pointSet[i] as NamedCoord3D;
                        ptX = coord.X;
                        ptY = coord.Y;
                        ptZ = coord.Z;
                    }

                    double t;
                    x = ptX;
			        y = ptY;
			        z = ptZ;
			        t = (x*x + y*y + z*z);
			        centroid[0] -= x*t;
			        centroid[1] -= y*t;
			        centroid[2] -= z*t;
			        centroid[3] -= t;

                    xy[0, 3] += x;
                    xy[1, 3] += y;
                    xy[2, 3] += z;
                    xy[0, 0] += x * x;
                    xy[1, 1] += y * y;
                    xy[2, 2] += z * z;
                    xy[0, 1] += x * y;
                    xy[0, 2] += x * z;
                    xy[1, 2] += y * z;
		        }

		        // Only the upper triangle was summed; this mirrors it, since the matrix is
		        // symmetric.
		        xy[1,0] = xy[0,1];
		        xy[2,0] = xy[0,2];
		        xy[3,0] = xy[0,3];
		        xy[2,1] = xy[1,2];
		        xy[3,1] = xy[1,3];
		        xy[3,2] = xy[2,3];

		        // The sum of 1·1 over all points is the point count.
		        xy[3,3] = n;

		        Mat4 = new Matrix(4, xy);

		        // A nonzero return from Inverse counts as failure; the elements read afterwards
		        // are used as the inverse.
		        if (Mat4.Inverse() != 0)
			        return -5;	// inversion did not succeed - singularity or error in points

		        for(i=0; i<4; i++)
		        {
			        for(j=0; j<4; j++)
			        {
				        center[i]+= Mat4.GetElement(i, j) * centroid[j];
			        }
		        }

		        // Completing the square gives centre (−a/2, −b/2, −c/2) and radius² = |centre|² −
		        // d. Example: a = −2, b = c = d = 0 gives centre (1, 0, 0) and radius² = 1 − 0 =
		        // 1.
		        x = -center[0]*0.5;
		        y = -center[1]*0.5;
		        z = -center[2]*0.5;

		        dist = x*x+y*y+z*z - center[3];
		        // The threshold applies to radius squared, so radii below about 0.0316 fail.
		        if(dist<0.001) 
			        return -4;	// sphere degenerates to a single point or a circle

		        dist = System.Math.Sqrt(dist); 
	        }

	        // Written into the existing centre object rather than replacing it.
	        m_Centre.X = x;
	        m_Centre.Y = y;
	        m_Centre.Z = z;
	        m_Radius = dist;

	        return 0;
        }
    }
}
