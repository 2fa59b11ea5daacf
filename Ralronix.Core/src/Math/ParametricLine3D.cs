/*
 * Represents a bounded 3D line as a centre point plus a direction, with points at centre + t ×
 * direction for t between a low and a high range. The Vector setter and both fits normalize the
 * direction. A line can be set directly, copied, fitted to a list of points or transformed by a
 * Transformation3D. Fitting two points centres the line on their midpoint with a symmetric range.
 * Fitting three or more regresses each coordinate on the point index, starts the line at the
 * fitted first point and runs t from 0 to the fitted length; the fits write into the existing
 * centre and direction objects.
 */
using System;
using System.Collections;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    public class ParametricLine3D : ICloneable
    {
        public enum ParametricLine3DFitMethod
        {
            PARALINE3D_MATINV_METHOD,
        }

        private Coordinate m_CentrePoint;
        private Vector3D m_Vector;
        private double m_LowRange;
        private double m_HighRange;

        public ParametricLine3D()
        {
            m_CentrePoint = new Coordinate();
            m_Vector = new Vector3D();
            m_LowRange = 0.0;
            m_HighRange = 0.0;
        }

        public ParametricLine3D(ParametricLine3D inLine)
        {
            // Creates new Coordinate and Vector3D objects, so later fits, which write into these
            // objects, do not change inLine.
            m_CentrePoint = new Coordinate(inLine.m_CentrePoint.X, inLine.m_CentrePoint.Y, inLine.m_CentrePoint.Z);
            m_Vector = new Vector3D(inLine.m_Vector);
            m_LowRange = inLine.m_LowRange;
            m_HighRange = inLine.m_HighRange;
        }

        public void Copy(ParametricLine3D inLine)
        {
            m_CentrePoint = new Coordinate(inLine.m_CentrePoint.X, inLine.m_CentrePoint.Y, inLine.m_CentrePoint.Z);
            m_Vector = new Vector3D(inLine.m_Vector);
            m_LowRange = inLine.m_LowRange;
            m_HighRange = inLine.m_HighRange;
        }

        public object Clone()
        {
            return new ParametricLine3D(this);
        }

        public Coordinate Centre
        {
            get { return m_CentrePoint; }
            // Stores the reference as given; a later fit writes its result into this same object,
            // which the caller still holds.
            set { m_CentrePoint = value; }
        }

        public Vector3D Vector
        {
            get { return m_Vector; }
            set
            {
                this.m_Vector = value;
                // Normalize is applied to the stored reference, which is the caller's object.
                this.m_Vector.Normalize();
            }
        }

        public double LowRange
        {
            get { return m_LowRange; }
            set { m_LowRange = value; }
        }

        public double HighRange
        {
            get { return m_HighRange; }
            set { m_HighRange = value; }
        }

        public void MakeInfinite()
        {
            // With infinite bounds, GetPoint accepts every finite t.
            m_LowRange = Double.NegativeInfinity;
            m_HighRange = Double.PositiveInfinity;
        }

        public Coordinate GetPoint(double tIn)
        {
            double x, y, z;

            // A parameter outside the range gives null instead of an extrapolated point; the
            // bounds themselves are accepted.
            if (tIn < m_LowRange || tIn > m_HighRange) {
                return null;
            }

            x = m_CentrePoint.X + (tIn*m_Vector.I);
            y = m_CentrePoint.Y + (tIn*m_Vector.J);
            z = m_CentrePoint.Z + (tIn*m_Vector.K);

            return new Coordinate(x, y, z);
        }

        public int FitToPoints(ArrayList pointSet)
        {
            return FitToPointsMethod(pointSet, ParametricLine3DFitMethod.PARALINE3D_MATINV_METHOD);
        }

        /// <summary>
        /// Returns -1 for fewer than two points and 0 otherwise. Elements are expected to be
        /// Coordinate or NamedCoord3D; any element that is not a Coordinate is read as a
        /// NamedCoord3D.
        /// </summary>
        public int FitToPointsMethod(ArrayList pointSet, ParametricLine3DFitMethod method)
        {
            int i, n;
            double x, y, z, w;
            double sumX = 0.0, sumY = 0.0, sumZ = 0.0, sumW = 0.0, sumDotProduct = 0.0, avgX = 0.0, avgY = 0.0, avgZ = 0.0;
            double sumWW = 0.0, dirX = 0.0, dirY = 0.0, dirZ = 0.0;
            double avgW = 1.0;
            double low = Double.PositiveInfinity, high = Double.NegativeInfinity;

            n = pointSet.Count;
            if (n < 2)
            {
                return -1; /* not enough points */
            }

            if (n == 2)
            {
                double[,] points = new double[3, 2];
                // The first point's type decides how both points are read.
                if (pointSet[0] as Coordinate != null)
                {
                    Coordinate p1 = pointSet[0] as Coordinate;
                    points[0, 0] = p1.X;
                    points[1, 0] = p1.Y;
                    points[2, 0] = p1.Z;
                    Coordinate p2 = pointSet[1] as Coordinate;
                    points[0, 1] = p2.X;
                    points[1, 1] = p2.Y;
                    points[2, 1] = p2.Z;
                }
                else
                {
                    NamedCoord3D p1 = pointSet[0] as NamedCoord3D;
                    points[0, 0] = p1.X;
                    points[1, 0] = p1.Y;
                    points[2, 0] = p1.Z;
                    NamedCoord3D p2 = pointSet[1] as NamedCoord3D;
                    points[0, 1] = p2.X;
                    points[1, 1] = p2.Y;
                    points[2, 1] = p2.Z;
                }

                // Calculate centre and vector direction.

                m_CentrePoint.X = (points[0, 0] + points[0, 1]) * 0.5;
                m_CentrePoint.Y = (points[1, 0] + points[1, 1]) * 0.5;
                m_CentrePoint.Z = (points[2, 0] + points[2, 1]) * 0.5;

                m_Vector.I = points[0, 1] - points[0, 0];
                m_Vector.J = points[1, 1] - points[1, 0];
                m_Vector.K = points[2, 1] - points[2, 0];

                m_Vector.Normalize();

                // Projects the second point onto the unit direction from the centre, giving half
                // the distance between the points. Example: (0,0,0) and (4,0,0) give centre
                // (2,0,0), direction (1,0,0) and a range of -2 to 2.
                m_HighRange = (points[0, 1] - m_CentrePoint.X)*m_Vector.I + (points[1, 1] - m_CentrePoint.Y)*m_Vector.J + (points[2, 1] - m_CentrePoint.Z)*m_Vector.K;
                m_LowRange = -m_HighRange;
                return 0;
            }

            if (method == ParametricLine3DFitMethod.PARALINE3D_MATINV_METHOD)
            {
                // First compute the average of all the x, y, z, w in the point set.

                for (i = 0; i < n; i++)
                {
                    if (pointSet[i] as Coordinate != null)
                    {
                        Coordinate p = pointSet[i] as Coordinate;
                        x = p.X;
                        y = p.Y;
                        z = p.Z;
                    }
                    else
                    {
                        NamedCoord3D p = pointSet[i] as NamedCoord3D;
                        x = p.X;
                        y = p.Y;
                        z = p.Z;
                    }
                    
                    // The index is the independent variable, so the result depends on the points'
                    // order in the list; avgW ends up as (n - 1) / 2.
                    w = i;
                    sumX += x;
                    sumY += y;
                    sumZ += z;
                    sumW += w;
                }

                avgX = sumX/n;
                avgY = sumY/n;
                avgZ = sumZ/n;
                avgW = sumW/n;

                /* 
                 * Calculate the vector using dot product method.
                 */
                for (i = 0; i < n; i++)
                {
                    if (pointSet[i] as Coordinate != null)
                    {
                        Coordinate p = pointSet[i] as Coordinate;
                        x = p.X;
                        y = p.Y;
                        z = p.Z;
                    }
                    else
                    {
                        NamedCoord3D p = pointSet[i] as NamedCoord3D;
                        x = p.X;
                        y = p.Y;
                        z = p.Z;
                    }
                    
                    w = i - avgW;
                    sumWW += (w*w);
                    dirX += (x - avgX)*w;
                    dirY += (y - avgY)*w;
                    dirZ += (z - avgZ)*w;
                }

                // Each dir component becomes the least-squares slope of that coordinate per index
                // step, the covariance over the variance. sumWW is positive here because n is at
                // least three.
                dirX /= sumWW;
                dirY /= sumWW;
                dirZ /= sumWW;

                // Moves each mean back by avgW steps to the fitted value at index 0. Example: x =
                // 0, 1, 2 gives avgW 1, sumWW 2, dirX 1 and a fitted start of 0.
                avgX -= dirX*avgW;
                avgY -= dirY*avgW;
                avgZ -= dirZ*avgW;

                // Each coordinate is fitted against the point's index, so the line runs from the
                // fitted first point (t = 0) to the fitted last point.
                low = 0.0;
                // This is (n - 1) steps of the slope vector's length, which is the distance from
                // the fitted first point to the fitted last point along the normalized direction;
                // the example above gives 2.
                high = (n - 1)*System.Math.Sqrt(dirX*dirX + dirY*dirY + dirZ*dirZ);
            }

            /*
             * Fitted position of the first point.
             */
            m_CentrePoint.X = avgX;
            m_CentrePoint.Y = avgY;
            m_CentrePoint.Z = avgZ;

            m_Vector.I = dirX;
            m_Vector.J = dirY;
            m_Vector.K = dirZ;

            m_Vector.Normalize();

            m_LowRange = low;
            m_HighRange = high;

            return 0;
        }

        public void Transform(Transformation3D inTrans)
        {
            // TransformLine produces the transformed line, and Copy takes its values into new
            // objects, so this line shares no Coordinate or Vector3D with the returned one.
            Copy(inTrans.TransformLine(this));
        }
    }
}
