using System;

namespace Ralronix.CLR.MathLibCS
{
    /// <summary>
    /// An infinite line in 3D space.
    /// 
    /// Much of the mathematic calculations are performed on this class. In particular, the 
    /// AsiLine class is used to find distances in many class, and to calculate closest points!
    /// </summary>
    /// <see cref="AsiLSCircle"/>
    /// <see cref="AsiLSSphere"/>
    /// <see cref="AsiArc"/>
    /// <see cref="AsiBox"/>
    /// <see cref="AsiCone"/>
    /// <see cref="AsiCylinder"/>
    /// <see cref="AsiMaximumInscribedCircle"/>
    /// <see cref="AsiMinimumCircumscribedCircle"/>
    /// <see cref="AsiPerpBisectorFit"/>
    /// <see cref="AsiPlane"/>
    /// <see cref="AsiSquareness"/>
    [Serializable]
    public class AsiLine : GeomBase, ICloneable
    {
        /// <summary>
        /// The point of reference for the vector. This point lies on the line.
        /// </summary>
        private AsiPoint3D _pt;

        /// <summary>
        /// A unit vector that points in the direction of the line.
        /// </summary>
        private AsiUnitVector3D _vec;

        /// <summary>
        /// Instantiate a line with a reference point and a unit vector.
        /// </summary>
        /// <param name="pt">The point of reference.</param>
        /// <param name="vec">The direction.</param> 
        /// <see cref="AsiPoint3D"/>
        /// <see cref="AsiUnitVector3D"/>
        public AsiLine(AsiPoint3D pt, AsiUnitVector3D vec)
        {
            // Stores references without copying, so later changes to pt or vec through other
            // holders change this line.
            _pt = pt;
            _vec = vec;
        }

        /// <summary>
        /// Instantiate a line. The point of reference is the origin, and the vector is
        /// the default unit vector.
        /// </summary>
        public AsiLine()
        {
            _pt = new AsiPoint3D();
            _vec = new AsiUnitVector3D();
        }

        /// <summary>
        /// Point on the line.
        /// </summary>
        public AsiPoint3D Point
        {
            get { return _pt; }
            set { _pt = value; }
        }
        
        /// <summary>
        /// Unit vector indicating the direction of the line.  The vector indicates the direction,
        /// i.e., the vector adjacent to the line shows the action of traversing the line in the direction
        /// of the vector.
        /// </summary>
        public AsiUnitVector3D Vector
        {
            get { return _vec; }
            set { _vec = value; }
        }
        
        /// <summary>
        /// Calculates the nearest distance between the line and a point in space.
        /// </summary>
        /// <remarks>
        /// d = abs(v X u) / abs(v) where u = p2-p1; since v is a unit vector, d = abs(v X u).
        /// </remarks>
        /// <param name="pt">The point.</param>
        /// <returns>The distance between the point and the line.</returns>
        public override double Distance(AsiPoint3D pt)
        {
            // Valid only while Vector has unit length. A longer vector would scale the distance by
            // its length.
            return Vector.Cross(new AsiVector3D(Point, pt)).Length();
        }

        /// <summary>
        /// Checks that the reference point and unit vector is valid (not null).
        /// </summary>
        /// <returns>True if valid, false otherwise.</returns>
        public override bool IsValid()
        {
            bool retVal = false;
            if(this._vec != null && this._pt != null)
            retVal = _vec.IsValid() && _pt.IsValid();
            return retVal;
        }

        /// <summary>
        /// Calculates the closest point on the line based on a point in space.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <returns>The closest point. Returns null if the line is not valid.</returns>
        public override AsiPoint3D ClosestPoint(AsiPoint3D pt)
        {
            return Project(pt);
        }

        /// <summary>
        /// Projects a 3D point onto the line.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The point projected onto the line. Returns null if line is not valid.</returns>
        public AsiPoint3D Project(AsiPoint3D point)
        {
        	AsiPoint3D retVal = null;
        	if (this.IsValid())
            {
                AsiVector3D vec = new AsiVector3D(Point, point);

                // A point exactly at the reference point returns a copy of it rather than the
                // shared instance.
                if (vec.Length() == 0)
                {
                    return new AsiPoint3D(Point.X, Point.Y, Point.Z);
                }

                double dMagnitude = vec.Dot(Vector);
                // Travels from the reference point along the unit direction by the scalar
                // projection.
                retVal = Point + (AsiVector3D)Vector * dMagnitude;
            }
            return retVal;
        }

        /// <summary>
        /// Projects the intersect of this line on a plane.
        /// </summary>
        /// <param name="pln">The plane.</param>
        /// <returns>The intersect point of the line and the plane.</returns>
        public AsiPoint3D Intersect(AsiPlane pln)
        {
            return pln.Intersect(this);
        }

        /// <summary>
        /// Take the intersect point of the line with the passed line.  If the lines
        /// are far enough apart to make the intersect point questionable then calculate
        /// the closest points along each line and return the average of the closest points.
        /// Get the closest points by calculating the normals for each line and find
        /// the closest points to each line along their respective normal at the closest
        /// point to the other line.
        /// </summary>
        /// <param name="ln">The other line.</param>
        /// <returns>The midpoint of the closest points. Returns null if the lines are parallel.</returns>
        public AsiPoint3D Intersect(AsiLine ln)
        {
            return Intersect(ln, null, null);
        }

        /// <summary>
        /// Take the intersect point of the line with the passed line.  If the lines
        /// are far enough apart to make the intersect point questionable then calculate
        /// the closest points along each line and return the average of the closest points.
        /// Get the closest points by calculating the normals for each line and find
        /// the closest points to each line along their respective normal at the closest
        /// point to the other line.
        /// Returns null if the lines are parallel.
        /// </summary>
        /// <param name="ptClosestOnThis">The closest point on this line (the input point is modified).</param>
        /// <param name="ptClosestOnLn">The closest point on the other line (the input point is modified).</param>
        /// <returns>The midpoint of the closest points.</returns>
        public AsiPoint3D Intersect(AsiLine ln, AsiPoint3D ptClosestOnThis, AsiPoint3D ptClosestOnLn)
        {
            // get the common normal
            AsiUnitVector3D normalN = Vector.Cross(ln.Vector);

            // check to see if parallel
            const double EPSILON = 1.0e-08;
        	// Lines closer than 1e-8 to parallel have no unique closest points, so the method
        	// returns null.
        	if (normalN.Length() < EPSILON)
                return null;

            // The plane through this line that contains the common normal. The other line meets it
            // at its own closest point.
            AsiPlane plnX = new AsiPlane(Point, Vector.Cross(normalN));
            AsiPlane plnY = new AsiPlane(ln.Point, ln.Vector.Cross(normalN));

            // intersect
            AsiPoint3D ptTmpClosestOnThis = Intersect(plnY);
            AsiPoint3D ptTmpClosestOnLn = ln.Intersect(plnX);

            // fill input points
            if (ptClosestOnThis != null) ptClosestOnThis.XYZ(ptTmpClosestOnThis.X, ptTmpClosestOnThis.Y, ptTmpClosestOnThis.Z);
            if (ptClosestOnLn != null)  ptClosestOnLn.XYZ(ptTmpClosestOnLn.X, ptTmpClosestOnLn.Y, ptTmpClosestOnLn.Z);

            // For intersecting lines both closest points coincide. Otherwise the midpoint of the
            // common perpendicular is returned.
            return (ptTmpClosestOnThis + ptTmpClosestOnLn) / 2;
        }

        /// <summary>
        /// Computes the least squared best fit line on a group of 3D points. For two points the line
        /// passes through their midpoint along the direction between them. Otherwise the point and
        /// direction are taken from a least squares plane fit of the points.
        /// </summary>
        /// <param name="pts">List of points upon which to fit the line.</param>
        /// <param name="stats">Statistics about the solution</param>
        /// <param name="vecErrs">Error vector for each point.</param>
        /// <returns></returns>
        public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
        {
        	// check to make sure the points are valid
        	if (pts.Count < 2) return false;

            // if 2 points, just use point and vector
            if (pts.Count == 2)
            {
                AsiUnitVector3D vec = new AsiUnitVector3D(pts[0], pts[1]);
                // Two coincident points give no direction, so the fit fails.
                if (!vec.IsValid()) return false;

                // Two points have an exact line through them, anchored at their midpoint.
                Point = (pts[0] + pts[1]) / 2;
                Vector = vec;
            }
            else
            {
                // compute the best fit plane
                AsiPlane pln = new AsiPlane();
                AsiUnitVector3D normal = new AsiUnitVector3D();
                // The direction comes from the vector the plane fit returns.
                if (!pln.LeastSquares(pts, normal)) return false;

                // The vector returned by the plane fit becomes the direction vector
                // of the line, and the plane point becomes the point of the line.
                Point = pln.Point;
                Vector = normal;
            }

        	FillLeastSquaresStats(pts, stats, vecErrs);        	
        	return true;
        }

        /// <summary>
        /// Returns a string representation of the line.
        /// </summary>
        /// <returns>The point and vector sets of the line in string form.</returns>
        public override string ToString()
        {
            return string.Format("Line: pt {0}, vec {1}", _pt.ToString(), _vec.ToString());
        }

        /// <summary>
        /// Returns a copy of the line.
        /// </summary>
        public object Clone()
        {
            AsiLine clonedLn = new AsiLine();
            // Copies the point and vector, so the clone shares no mutable state with this line.
            ICloneable cloner = Point as ICloneable;
            if (cloner != null) clonedLn.Point = cloner.Clone() as AsiPoint3D;

            cloner = Vector as ICloneable;
            if (cloner != null) clonedLn.Vector = cloner.Clone() as AsiUnitVector3D;

            return clonedLn;
        }
    }
}
