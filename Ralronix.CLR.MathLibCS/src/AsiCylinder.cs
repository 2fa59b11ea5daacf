using System;

namespace Ralronix.CLR.MathLibCS
{
    /// <summary>
    /// A 3D Cylinder.
    /// 
    /// Like many of the classes in the MathLibCS, the AsiCylinder 
    /// object is primarily used to fit a cylinder to a set of 
    /// points.
    /// </summary>
    public class AsiCylinder : GeomBase, ICloneable
    {
        /// <summary>
        /// The underlying representation of the cylinder is as a line 
        /// (a reference point and the direction of the cylinder) and
        /// a radius.
        /// </summary>
        private AsiLine _line;

        /// <summary>
        /// The cylinder radius.
        /// </summary>
        private double _rRadius;

        // Internal constants
        private const int MAX_LOOPS = 200;
        /// <summary>
        /// Convergence test for the iterative fit: the loop stops once the length of the 5-element
        /// correction vector falls below this value.
        /// </summary>
        private const double CYLINDER_FIT_EPSILON = 1e-10;

        /// <summary>
        /// Instantiate a cylinder with the z unit vector as 
        /// the axis vector. The cylinder is instantiated through the 
        /// origin. Radius is 1.
        /// </summary>
        public AsiCylinder()
        {
            // The default cylinder is valid: the z axis through the origin with radius 1 passes
            // IsValid.
            _line = new AsiLine(AsiPoint3D.Origin, AsiUnitVector3D.UnitK);
            _rRadius = 1;
        }

        /// <summary>
        /// Instantiate a cylinder from the axis (in the form of a point on the 
        /// cylinder axis and a axis vector) and a radius.
        /// </summary>
        /// <param name="ptOnAxis">A point on the cylinder axis.</param>
        /// <param name="vecAxis">The cylinder axis. The magnitude does not matter.</param>
        /// <param name="rRadius">The cylinder radius</param>
        public AsiCylinder(AsiPoint3D ptOnAxis, AsiVector3D vecAxis, double rRadius)
        {
            // The axis is normalized here, so callers may pass a vector of any nonzero length.
            _line = new AsiLine(ptOnAxis, new AsiUnitVector3D(vecAxis));
            _rRadius = rRadius;
        }

        /// <summary>
        /// A point in space. This point sits on the center axis of the cylinder.
        /// </summary>
        public AsiPoint3D Point
        {
            get { return _line.Point; }
            set { _line.Point = value; }
        }

        /// <summary>
        /// The axis of the cylinder in 3D space.
        /// </summary>
        public AsiUnitVector3D Axis
        {
            get { return _line.Vector; }
            set { _line.Vector = value; }
        }

        /// <summary>
        /// The radius of the cylinder.
        /// </summary>
        public double Radius
        {
            get { return _rRadius; }
            set { _rRadius = value; }
        }

        /// <summary>
        /// Checks that the radius is positive and that the axis is valid.
        /// </summary>
        /// <returns>True if valid, false otherwise.</returns>
        public override bool IsValid()
        {
            // A zero or negative radius makes the cylinder invalid. LSQ relies on this to flag a
            // failed fit by setting the radius to -1.
            return _line.IsValid() && (Radius > 0.0);
        }

        /// <summary>
        /// The distance from the cylinder to a point in space.
        /// To modify this to have a positive sign outside the cylinder,
        /// use SignedDistance.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <returns>The distance, which is always positive.</returns>
        public override double Distance(AsiPoint3D pt)
        {
            if (!IsValid()) return double.NaN;
            // Takes the absolute difference between the radial distance and the radius. Example:
            // radius 2 and a point 3 from the axis gives 1, and a point 1 from the axis also gives
            // 1.
            return Math.Abs(_line.Distance(pt) - Radius);
        }

        /// <summary>
        /// The signed distance from the cylinder to a point in space.
        /// The distance is positive if the point is outside the cylinder across from the
        /// axis the cylinder. In other words, if the point is outside the radius, accounting
        /// for the direction that the cylinder is pointing.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <returns>The distance.</returns>
        public double SignedDistance(AsiPoint3D pt)
        {
            if (!IsValid()) return double.NaN;
            // Positive outside the surface and negative inside. The fit uses the negation of this
            // value as the residual for each point.
            return _line.Distance(pt) - Radius;
        }

        /// <summary>
        /// The closest point on the cylinder from some point in space.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <returns>The closest point, or null if input cylinder is invalid.</returns>
        public override AsiPoint3D ClosestPoint(AsiPoint3D pt)
        {
            if (!IsValid()) return null;
            // The direction from the axis projection to the point decides where on the surface the
            // result lands. A point lying exactly on the axis gives a zero-length vector, so that
            // direction is undefined.
            AsiPoint3D ptPrj = _line.Project(pt);
            AsiVector3D vec = new AsiVector3D(ptPrj, pt);
            vec.UnitizeThis();
            AsiPoint3D ptRet = ptPrj + vec * Radius;
            return ptRet;
        }

        /// <summary>
        /// The string representation of the cylinder.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
        	return string.Format("Cylinder: point {0}, axis {1}, radius {2}", Point.ToString(), Axis.ToString(), Radius.ToString());
        }

        /// <summary>
        /// Clones the cylinder object.
        /// </summary>
        /// <returns>A copy of the cylinder.</returns>
        public Object Clone()
        {
            AsiCylinder ret = new AsiCylinder();
            // Copies the line instead of sharing it, so changing the clone's point or axis leaves
            // this cylinder unchanged.
            ICloneable cloner = _line as ICloneable;
            if (cloner != null) ret._line = cloner.Clone() as AsiLine;
            ret.Radius = Radius;

            return ret;
        }

        /// <summary>
        /// Returns a cylinder that is the best fit for a set of points in a linear sense.
        /// </summary>
        /// <param name="pts">The points the cylinder must be fit from.</param>
        /// <returns>The cylinder.</returns>
        public static AsiCylinder LSQ(AsiPoint3DCollection pts)
        {
            // A new cylinder starts from the default axis, but the full LeastSquares overload
            // builds its own guesses and does not depend on that starting state.
            AsiCylinder cyl = new AsiCylinder();
            if (cyl.LeastSquares(pts)) return cyl;

            // On failure the cylinder is still returned, with a negative radius so that IsValid
            // reports false.
            cyl.Radius = -1.0;
            return cyl;
        }

        /// <summary>
        /// Creates a cylinder that is the best fit for a collection of points. It basically generates up to three guesses
        /// for the cylinder (via Circle, Line, and Plane), does a least squares fit on each of them, and returns the
        /// one with the smallest SSQ.
        /// </summary>
        /// <param name="pts">The collection of points.</param>
        /// <param name="stats">Statistics about the fit.</param>
        /// <param name="vecErrs">Error values for each point.</param>
        /// <returns>True if fit, false otherwise.</returns>
        public override bool LeastSquares(AsiPoint3DCollection pts, AsiStat stats, AsiVectorN vecErrs)
        {
            // Fewer than three points cannot fix a circle cross-section.
            if (pts.Count < 3) return false;

            // Three points have an exact solution. The axis is the normal of their plane, and the
            // centre is where two in-plane perpendicular bisectors meet, which is the
            // circumcentre.
            if (pts.Count == 3)
            {
                AsiUnitVector3D vec1 = new AsiUnitVector3D(pts[0], pts[1]);
                AsiUnitVector3D vec2 = new AsiUnitVector3D(pts[0], pts[2]);

                // Collinear points give a zero cross product, so the axis is invalid and the
                // method returns false below.
                Axis = vec1.Cross(vec2);

                AsiLine line1 = new AsiLine((pts[0] + pts[1]) / 2, vec1.Cross(Axis));
                AsiLine line2 = new AsiLine((pts[0] + pts[2]) / 2, vec2.Cross(Axis));

                // Intersect returns null when the bisectors are parallel. The radius is then left
                // unchanged and IsValid fails because the point is null.
                Point = line1.Intersect(line2);
                if (Point != null) Radius = Point.Distance(pts[0]);

                if (IsValid()) FillLeastSquaresStats(pts, stats, vecErrs); 
                return IsValid();
            }

            // Up to three starting guesses are tried, because the iterative solver converges
            // locally and may fail or settle on a worse fit from a single start.
            const int MAX_CYLINDERS = 3;

            // Need to generate guesses
            bool[] bFits = new bool[MAX_CYLINDERS];
            AsiCylinder[] rgCyls = new AsiCylinder[MAX_CYLINDERS];
            int nNumCyls = 0;

            // First guess the cylinder by determining the best fit circle and
            // using its normal as the axis.
            AsiCircle circleAll = new AsiCircle();
            // A circle fit through all points suits short cylinders or arcs, where the points lie
            // close to one cross-section and the circle normal approximates the axis.
            circleAll.LeastSquares(pts);
            rgCyls[nNumCyls++] = new AsiCylinder(circleAll.Center, (AsiVector3D)circleAll.Normal, circleAll.Radius);

            // Second guess the cylinder by fitting the best fit line and the best fit plane
            // that is normal to that line and then fit a circle.
            AsiLine line = new AsiLine();
            // For long cylinders the best-fit line runs along the axis. Projecting onto the plane
            // normal to it gives a circular cross-section.
            line.LeastSquares(pts);

            AsiPoint3D ptCentroid = new AsiPoint3D();
            ptCentroid.LeastSquares(pts);

            AsiPlane pln = new AsiPlane(ptCentroid, line.Vector);
            AsiPoint3DCollection ptsProjected = new AsiPoint3DCollection();
            foreach (AsiPoint3D pt in pts)
            {
                ptsProjected.Add(pln.Project(pt));
            }

            AsiCircle circle = new AsiCircle();
            circle.LeastSquares(ptsProjected);
            // When the projected points are nearly collinear, the circle centre can run off toward
            // infinity. Such a guess is dropped rather than passed to the solver.
            if (circle.Center.Distance(ptCentroid) < 1e8)
            {
                rgCyls[nNumCyls++] = new AsiCylinder(circle.Center, (AsiVector3D)line.Vector, circle.Radius);
            }

            // Third guess via circle fit
            if (circleAll.IsValid())
            {
                // Third guess: take the axis perpendicular to both the line direction and the
                // circle normal. This covers point sets where neither earlier axis fits.
                AsiUnitVector3D normal = line.Vector.Cross(circleAll.Normal);
                // A parallel line direction and circle normal give a zero cross product. The guess
                // is then skipped.
                if (normal.IsValid())
                {
                    rgCyls[nNumCyls++] = new AsiCylinder(circleAll.Center, (AsiVector3D)normal, circleAll.Radius);
                }
            }

            // Statistics are allocated only for the guesses actually produced, so index i matches
            // rgCyls and bFits.
            AsiStat[] rgStats = new AsiStat[nNumCyls];
            for (int i = 0; i < nNumCyls; i++)
            {
                rgStats[i] = new AsiStat();
                if (rgCyls[i] != null)
                {
                    // Each guess is refined in place. A fit that fails or does not converge keeps
                    // bFits[i] false and is excluded from the comparison below.
                    bFits[i] = rgCyls[i].LSQSolve(pts);

                    if (bFits[i])
                    {
                        rgCyls[i].FillLeastSquaresStats(pts, rgStats[i], null);
                    }
                }
             }

             AsiCylinder cylRet = null;
             double dLowestSSQ = double.MaxValue;
             for (int i = 0; i < nNumCyls; i++)
             {
                 if (bFits[i] == false) continue;
                 // The refined guess with the smallest sum of squared residuals is chosen. On
                 // equal SSQ the earlier guess wins.
                 if (rgStats[i].SSQ < dLowestSSQ)
                 {
                     cylRet = rgCyls[i];
                     dLowestSSQ = rgStats[i].SSQ;
                 }
             }

             if (cylRet == null)
             {
                 return false;
             }

             // The winning cylinder's point, axis and radius are copied onto this instance before
             // the stats are filled for the caller.
             Point = cylRet.Point;
             Axis = cylRet.Axis;
             Radius = cylRet.Radius;

             FillLeastSquaresStats(pts, stats, vecErrs);

             return true;
        }

        /// <summary>
        /// Fits a cylinder to a set of points through a least squares fit. This attempts to minimize the square
        /// of the deviation of the points from the cylinder.
        /// 
        /// The iterative technique that this uses is taken from F.L. Bookstein.  Results are close to Chan's fit but calculation
        /// time is faster.  See Chan; Thompson, Forrest, etal; and Bookstein for further information.
        /// </summary>
        /// <param name="pts">The points.</param>
        /// <returns>True if fit, false otherwise.</returns>
        private bool LSQSolve(AsiPoint3DCollection pts)
        {
            // The loop counter is declared outside the loop so that the success check after it can
            // tell a converged break from running out of iterations.
            int nLoop = 0;

            // Loop until comparisons are below an epsilon
            for (nLoop = 0; nLoop < MAX_LOOPS; nLoop++)
            {
                // Step 1: create transformation matrix that will place the cylinder at the origin
                // along the z axis.  Transform points to match new transformation matrix
                AsiTransformationMatrix tfmMat;
                AsiCylinder cyl; // use to set variables and return
                // Each iteration re-expresses the points in a frame where the current axis is the
                // z axis through the origin. This keeps the linearised model valid near zero.
                AsiPoint3DCollection pntsTransformed = TransformToOrigin(pts, this, out cyl, out tfmMat);

                // Step 2: fill matrix A and V
                AsiMatrix A = new AsiMatrix(pts.Count, 5);
                AsiVectorN V = new AsiVectorN(pts.Count);
                for (int i = 0; i < pts.Count; i++)
                {
                    A.SetRow(i, LSQFillRow(cyl, pntsTransformed[i]));
                    // The residual is the negated signed distance, so the solved correction moves
                    // the surface toward the points.
                    V[i] = -cyl.SignedDistance(pntsTransformed[i]);
                }
                // Step 3: solve matrix by QR Decomposition
                AsiVectorN vSolved = new AsiVectorN(5);
                // Solves the overdetermined linear system in the least-squares sense. A null
                // result stops the fit as a failure.
                vSolved = A.SolveQrDecomposition(V);
                if (vSolved == null)
                    return false;

                // Step 4: adjust cylinder and transform it back
                AsiPoint3D pntSolved = new AsiPoint3D(vSolved[0], vSolved[1], -vSolved[0] * vSolved[2] - vSolved[1] * vSolved[3]);

                // Maps the corrected point back to world coordinates.
                Point = tfmMat.Multiply(pntSolved);

                // Tilt corrections a and b are applied to the local z axis and then rotated back
                // to world. Normalizing keeps the axis a unit vector.
                AsiVector3D vecSolved = new AsiVector3D(vSolved[2], vSolved[3], 1);
                Axis = new AsiUnitVector3D(tfmMat.Matrix.Multiply(vecSolved));

                // The radius is updated incrementally by the fifth correction term.
                Radius += vSolved[4];

                // Step 5: compare, loop if needed
                if (!IsValid() || vSolved.Length() < CYLINDER_FIT_EPSILON)
                    break;
            }

            // Cleanup: project the point that needs to be on the line onto the line
            if (IsValid())
            {
                // The axis point is moved to the projection of the point centroid. This gives a
                // stable reference point along an otherwise unbounded axis.
                Point = _line.Project(AsiPoint3D.LSQ(pts));
            }

            // return true if fit
            return IsValid() && (nLoop != MAX_LOOPS);
        }

        /// <summary>
        /// Transforms the input points into a new co-ordinate system based on
        /// the cylinder coordinate system.
        /// </summary>
        private AsiPoint3DCollection TransformToOrigin(AsiPoint3DCollection pts, AsiCylinder cylWorking, out AsiCylinder cylTfm, out AsiTransformationMatrix matTfm)
        {
            // create transformation
            matTfm = new AsiTransformationMatrix();
            matTfm.Origin = cylWorking.Point;
            AsiUnitVector3D vRefVec = AsiUnitVector3D.UnitI;
        	// Crossing the axis with a parallel reference vector gives zero. When the axis is
        	// within about 1e-6 of x, z is used instead.
        	if (cylWorking.Axis.Cross(vRefVec).Length() < 1e-6) 
        	    vRefVec = AsiUnitVector3D.UnitK;
            AsiUnitVector3D normal = cylWorking.Axis.Cross(vRefVec);
            // Builds an orthonormal frame of (vRefVec, normal, axis), with vRefVec perpendicular
            // to both of the others.
            vRefVec = normal.Cross(cylWorking.Axis);
            matTfm.Matrix.SetRow(0, vRefVec);
            matTfm.Matrix.SetRow(1, normal);
            matTfm.Matrix.SetRow(2, cylWorking.Axis);
            // The frame vectors are stored as rows and then transposed, so they become the matrix
            // columns and map local coordinates to world.
            matTfm.Matrix = matTfm.Matrix.Transpose();

            // transform points
            AsiPoint3DCollection pntsTransformed = new AsiPoint3DCollection();
            foreach (AsiPoint3D pnt in pts)
            {
                pntsTransformed.Add(matTfm.InverseMultiply(pnt));
            }

            // adjust cylinder
            cylTfm = new AsiCylinder();
            cylTfm.Point = matTfm.InverseMultiply(cylWorking.Point);
            // Rotates the axis into the local frame, where it comes out as +z. The local point
            // becomes the origin.
            cylTfm.Axis = new AsiUnitVector3D(matTfm.Matrix.Transpose().Multiply(cylWorking.Axis));
            cylTfm.Radius = cylWorking.Radius;

            return pntsTransformed;
        }

        /// <summary>
        /// Fills the row elements of matrix A with the additional jacoabian terms.
        /// These terms are fabiron dot by the gradient function of the point
        /// </summary>
        /// <param name="cyl">The cylinder we are working with.</param>
        /// <param name="pt">The point of interest.</param>
        /// <returns></returns>
        private AsiVectorN LSQFillRow(AsiCylinder cyl, AsiPoint3D pt)
        {
            AsiVectorN vec = new AsiVectorN(5);
            // A point on the axis gives a zero distance, and the divisions below then produce
            // infinities or NaN.
            double dDistance = cyl._line.Distance(pt);

            // Partial derivatives of the radial distance with respect to (x, y, a, b, r) for a
            // cylinder along z through the origin. The radius term is constant at -1.
            vec[0] = -pt.X / dDistance;
            vec[1] = -pt.Y / dDistance;
            vec[2] = -pt.X * pt.Z / dDistance;
            vec[3] = -pt.Y * pt.Z / dDistance;
            vec[4] = -1;

            return vec;
        }
    }

    /// <summary>
    /// Describes a three degrees of freedom translation and three degrees of
    /// freedom rotation transformation.
    /// </summary>
    /// <see cref="IAsiTransformationMatrix"/>
    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("261ECB2C-BB4D-4777-88CA-88ABBFAFD2A3")]
    public class AsiLeastSquaresTransformation : IAsiLeastSquaresTransformation
    {
        /// <summary>
        /// Triangle sides shorter than this are rejected when building the initial guess, to avoid
        /// an ill-conditioned rotation.
        /// </summary>
        private static double GUESS_PT_TOLERANCE = 0.01;
        /// <summary>
        /// Angles within this many radians of 0 or pi mark a degenerate triangle, which is skipped
        /// in the guess.
        /// </summary>
        private static double GUESS_ANGLE_TOLERANCE = 0.002;

        /// <summary>
        /// The list of control points. These are reference
        /// points in a known coordinate system.
        /// </summary>
        private AsiPoint3DCollection _controlPts;

        /// <summary>
        /// The list of measured points. These are reference
        /// points in a coordinate system to be aligned with
        /// the control points.
        /// </summary>
        private AsiPoint3DCollection _measurePts;

        /// <summary>
        /// Last value of the transform metric calculation.
        /// </summary>
        private double _lastMetric;

        /// <summary>
        /// Number of steps taken to reach the metric.
        /// </summary>
        private int _lastStepCount;

        /// <summary>
        /// Last calculated transformation vector.
        /// </summary>
        private AsiVectorN _lastVector;

        /// <summary>
        /// Flag to indicate if the transform should be calculated
        /// with or without scaling factor.
        /// </summary>
        private bool _bFitWithScale;

        public AsiLeastSquaresTransformation()
        {
            _controlPts = new AsiPoint3DCollection();
            _measurePts = new AsiPoint3DCollection();
            // Sized for the six-parameter form. The per-point error getters read index 6 only in
            // scale mode, so they rely on a fit having replaced this vector first.
            _lastVector = new AsiVectorN(6);
        }

        /// <summary>
        /// True if fitting with scale factor. False if
        /// not.
        /// </summary>
        public bool FitWithScale
        {
            get { return _bFitWithScale; }
            set { _bFitWithScale = value; }
        }

        /// <summary>
        /// Adds a pair of a measured point and its control coordinate.
        /// </summary>
        public void AddControlPoint(AsiPoint3D measuredPt, AsiPoint3D controlCoordinate)
        {
            // The two lists are appended together, so index i pairs a measured point with its
            // control point.
            _controlPts.Add(controlCoordinate);
            _measurePts.Add(measuredPt);
        }

        /// <summary>
        /// Removes all control points.
        /// </summary>
        public void Reset()
        {
            _controlPts.Clear();
            _measurePts.Clear();
            // The last solution vector is kept, so the error getters still use the previous fit
            // after a reset.
            _lastMetric = 0;
            _lastStepCount = 0;
        }

        /// <summary>
        /// Calculates a transformation matrix from the measured to control points.
        /// </summary>
        /// <param name="t">Reference to the transformation</param>
        /// <param name="metricData">The metric data.</param>
        /// <returns></returns>
        public bool GenerateTransformationFromMeasuredToControl(ref AsiTransformationMatrix t, ref AsiVectorN metricData)
        {
            bool bRet = GenerateTransformationFromControlToMeasured(ref t, ref metricData);
            // Assumes transposing the control-to-measured transform yields its inverse.
            t = t.Transpose();
            return bRet;
        }

        /// <summary>
        /// Calculates a transformation matrix from the control to measured points.
        /// </summary>
        /// <param name="t">Reference to the transformation</param>
        /// <param name="metricData">The metric data.</param>
        /// <returns></returns>
        public bool GenerateTransformationFromControlToMeasured(ref AsiTransformationMatrix t, ref AsiVectorN metricData)
        {
            bool bTestExtremelyLargeScaleDifference = false;

            // If the control and measure points have a VERY disproportional scale, the
            // solver has difficulty, so if an extremely large scale difference is detected,
            // the control and measured points are swapped before calculating the transformation

            // First get the centroid of the measured and control points
            AsiPoint3D controlPointCentroid = new AsiPoint3D();
            AsiPoint3D measurePointCentroid = new AsiPoint3D();
            for (int i = 0; i < _controlPts.Count; ++i)
            {
                // Each point is divided by the count as it is added. An empty list leaves both
                // centroids at the origin.
                controlPointCentroid += _controlPts[i] / _controlPts.Count;
                measurePointCentroid += _measurePts[i] / _controlPts.Count;
            }

            AsiPoint3D origin = new AsiPoint3D();
            double controlToOriginDistance = controlPointCentroid.Distance(origin);
            double measureToOriginDistance = measurePointCentroid.Distance(origin);

            double Ratio = 1;
            // With the measured centroid at the origin, the ratio stays at 1 and no swap happens.
            if (measureToOriginDistance > 0)
                Ratio = controlToOriginDistance / measureToOriginDistance;

            // Test for extremely large scale difference
            double ExtremelyLargeScaleDifference = 1e+06;
            // Only a control centroid much farther out than the measured one triggers the swap.
            // Example: 2e6 against 1 gives a ratio of 2e6, which is above 1e6.
            if (Ratio > ExtremelyLargeScaleDifference)
            {
                bTestExtremelyLargeScaleDifference = true;
            }

            // swap control and measured points
            AsiPoint3DCollection controlPtsOrg = null;
            AsiPoint3DCollection measurePtsOrg = null;
            if (bTestExtremelyLargeScaleDifference)
            {
                // The lists are swapped on the instance fields because the internal solver reads
                // them directly. They are restored right after solving.
                controlPtsOrg = _controlPts;
                measurePtsOrg = _measurePts;
                _controlPts = measurePtsOrg;
                _measurePts = controlPtsOrg;
            }

            bool bRet = InternalGenerateTransformationFromControlToMeasured(ref t, ref metricData);

            if (bTestExtremelyLargeScaleDifference)
            {
                _controlPts = controlPtsOrg;
                _measurePts = measurePtsOrg;
                // The solve ran in the reverse direction, so the result is transposed back to
                // control-to-measured.
                t = t.Transpose();
            }

            return bRet;
        }

        private bool InternalGenerateTransformationFromControlToMeasured(ref AsiTransformationMatrix t, ref AsiVectorN metricData)
        {
            // Generate a guess for the transformation.
            AsiVectorN guess = new AsiVectorN(_bFitWithScale ? 7 : 6);
            // When no point triple qualifies, the guess is left at its default value.
            GenerateGuess(ref guess);

            _lastMetric = 0;
            _lastStepCount = 0;

            // Pass everything on to a Newton-Raphson Solver built
            // for transformations. Assume jacobian function is doing
            // its thing here.
            AsiTransformationSolver solver = new AsiTransformationSolver(_controlPts, _measurePts, _bFitWithScale);
            // The Jacobian must be copied before reading LastJ, because the metric data is derived
            // from the Jacobian at the converged solution.
            if (solver.Solve(ref guess, 1, 1))
            {
                // calculate the metric
                solver.CopyJToLastJ();
                _lastMetric = CalcMetric(ref guess);
                _lastVector = guess;
                _lastStepCount = solver.NumStepsToConverge;

                AsiMatrix jacobian = solver.LastJ;
                metricData = new AsiVectorN(_bFitWithScale ? 7 : 6);
                // When the metric data cannot be built, false is returned and t is left unchanged,
                // although the metric and last vector are already updated.
                if (!CalcMetricData(jacobian, _lastMetric, ref metricData))
                {
                    return false;
                }

                // process the guess vector into the output transformation
                t.Origin.XYZ(guess[0], guess[1], guess[2]);
                t.Matrix.Rx = guess[3];
                t.Matrix.Ry = guess[4];
                t.Matrix.Rz = guess[5];
                if (_bFitWithScale)
                {
                    t.Matrix.Scale = guess[6];
                }

                return true;
            }

            return false;
        }

        public bool CalcMetricData(AsiMatrix jacobian, double lastMetric, ref AsiVectorN metricData)
        {
            // (JT_times_J)^-1 gives the variance matrix that shows how solution vector
            // elements are related to the data measurements.  The metric calculated
            // from the solved residuals is a least squares based verification that the
            // solution falls within this variance matrix.  Taking the square root of the
            // diagonal transposed over the metric is a reasonable estimate of expected
            // error in each solution vector element.
            AsiMatrix jacobianTranspose = jacobian.Transpose();
            AsiMatrix jT_times_J = jacobianTranspose.Multiply(jacobian);
            AsiMatrix metricMatrix = jT_times_J.Inverse();

            // The variance matrix must exist, and the output must have room for one entry per
            // solved parameter: 6, or 7 with scale.
            if (metricMatrix == null || metricData.Dimension < metricMatrix.NbRows)
            {
                return false;
            }

            for (int i = 0; i < metricMatrix.NbRows; ++i)
            {
                // Each entry is the RMS metric times the square root of the variance diagonal.
                // Example: a metric of 0.02 and a diagonal of 4 give 0.04.
                metricData[i] = lastMetric * System.Math.Sqrt(metricMatrix[i, i]);
            }

            return true;
        }

        /// <summary>
        /// The metric from the last
        /// generate of transformation from control to measured points.
        /// </summary>
        public double Metric
        {
            get { return _lastMetric; }
        }

        /// <summary>
        /// The number of steps needed to find the metric.
        /// </summary>
        public int StepCount
        {
            get { return _lastStepCount; }
        }

        /// <summary>
        /// The number of control points that were used to 
        /// generate the transformation.
        /// </summary>
        public int NumControlPts
        {
            get { return _controlPts.Count; }
        }

        /// <summary>
        /// The error magnitude between the transformed control point and 
        /// the original measured point at the passed index.
        /// </summary>
        /// <param name="index">Index that points to a point in the control 
        /// and measured points collection</param>
        /// <returns>Error value.</returns>
        public bool GetPointErrorMag(int index, ref double errorMagnitude)
        {
            // Only the upper bound is checked, so a negative index reaches the collection indexer.
            if (index >= _controlPts.Count)
            {
                return false;
            }

            AsiPoint3D offset = new AsiPoint3D(_lastVector[0], _lastVector[1], _lastVector[2]);
            AsiRotationMatrix r = new AsiRotationMatrix(_lastVector[3], _lastVector[4], _lastVector[5]);
            if (_bFitWithScale)
            {
                r.Scale = _lastVector[6];
            }

            AsiPoint3D measuredPt = _measurePts[index];
            AsiPoint3D controlPt = _controlPts[index];
            // The error is measured in the measured-point frame, as R*control*scale + offset
            // against the measured point, using the last solution vector.
            AsiPoint3D transformedControlPoint = r.Multiply(controlPt) + offset;

            errorMagnitude = measuredPt.Distance(transformedControlPoint);
            return true;
        }

        /// <summary>
        /// The distance in x between the transformed control point and 
        /// the original measured point at the passed index.
        /// </summary>
        /// <param name="index">Index that points to a point in the control 
        /// and measured points collection</param>
        /// <param name="errorMagnitude">Error value.</param>
        public bool GetPointErrorX(int index, ref double errorMagnitude)
        {
            if (index >= _controlPts.Count)
            {
                return false;
            }

            AsiPoint3D offset = new AsiPoint3D(_lastVector[0], _lastVector[1], _lastVector[2]);
            AsiRotationMatrix r = new AsiRotationMatrix(_lastVector[3], _lastVector[4], _lastVector[5]);
            if (_bFitWithScale)
            {
                r.Scale = _lastVector[6];
            }

            AsiPoint3D measuredPt = _measurePts[index];
            AsiPoint3D controlPt = _controlPts[index];
            AsiPoint3D transformedControlPoint = r.Multiply(controlPt) + offset;

            errorMagnitude = measuredPt.X - transformedControlPoint.X;
            return true;        	
        }

        /// <summary>
        /// The distance in y between the transformed control point and 
        /// the original measured point at the passed index.
        /// </summary>
        /// <param name="index">Index that points to a point in the control 
        /// and measured points collection</param>
        /// <param name="errorMagnitude">Error value.</param>
        public bool GetPointErrorY(int index, ref double errorMagnitude)
        {
            if (index >= _controlPts.Count)
            {
                return false;
            }

            AsiPoint3D offset = new AsiPoint3D(_lastVector[0], _lastVector[1], _lastVector[2]);
            AsiRotationMatrix r = new AsiRotationMatrix(_lastVector[3], _lastVector[4], _lastVector[5]);
            if (_bFitWithScale)
            {
                r.Scale = _lastVector[6];
            }

            AsiPoint3D measuredPt = _measurePts[index];
            AsiPoint3D controlPt = _controlPts[index];
            AsiPoint3D transformedControlPoint = r.Multiply(controlPt) + offset;

            errorMagnitude = measuredPt.Y - transformedControlPoint.Y;
            return true;
        }

        /// <summary>
        /// The distance in z between the transformed control point and 
        /// the original measured point at the passed index.
        /// </summary>
        /// <param name="index">Index that points to a point in the control 
        /// and measured points collection</param>
        /// <param name="errorMagnitude">Error value.</param>
        public bool GetPointErrorZ(int index, ref double errorMagnitude)
        {
            if (index >= _controlPts.Count)
            {
                return false;
            }

            AsiPoint3D offset = new AsiPoint3D(_lastVector[0], _lastVector[1], _lastVector[2]);
            AsiRotationMatrix r = new AsiRotationMatrix(_lastVector[3], _lastVector[4], _lastVector[5]);
            if (_bFitWithScale)
            {
                r.Scale =_lastVector[6];
            }

            AsiPoint3D measuredPt = _measurePts[index];
            AsiPoint3D controlPt = _controlPts[index];
            AsiPoint3D transformedControlPoint = r.Multiply(controlPt) + offset;

            errorMagnitude = measuredPt.Z - transformedControlPoint.Z;
            return true;
        }

        /// <summary>
        /// Returns the average scale factor of the points that were used to generate the transformation.  The scale factor
        /// is calculated by accumulating the distances between consecutive points, weighted by their position in the list,
        /// for the measured and the control points.  The ratio of the average distance between the measured points to the
        /// average distance between the control points yields the scale factor.
        /// </summary>
        public double GetScaleFactor()
        {
            // get average distances between the measured and comparison points
            int nDistances = 0;
            double dMeasuredPointDistances = 0;
            double dControlPointDistances = 0;
            // The inner loop restarts at each i, so the gap between j and j+1 is counted j+1
            // times. Later gaps therefore weigh more. Example: with n=4, gaps 0-1, 1-2 and 2-3
            // are counted 1, 2 and 3 times, 6 distances in all.
            for (int i = 0, n = _controlPts.Count; i < n-1; ++i)
            {
                for (int j = i; j < n-1; ++j)
                {
                    dMeasuredPointDistances += _measurePts[j].Distance(_measurePts[j+1]);
                    dControlPointDistances += _controlPts[j].Distance(_controlPts[j+1]);
                    ++nDistances;
                }
            }
            // With fewer than two points nDistances is 0, so both sums become NaN from 0/0.
            dMeasuredPointDistances /= nDistances;
            dControlPointDistances /= nDistances;

            // scale: measured = control * dScale so, measured/control = s
            if (dControlPointDistances == 0)
                return -1;

            // This gives measured over control, matching measured = control * scale.
            return dMeasuredPointDistances / dControlPointDistances;
        }

        /// <summary>
        /// Generates the overall metric
        /// </summary>
        private double CalcMetric(ref AsiVectorN x)
        {
            AsiPoint3D offset = new AsiPoint3D(x[0], x[1], x[2]);
            AsiRotationMatrix r = new AsiRotationMatrix(x[3], x[4], x[5]);
            if (_bFitWithScale)
            {
                r.Scale = x[6];
            }

            double metric = 0;
            for (int i = 0; i < _measurePts.Count; ++i)
            {
                AsiPoint3D measuredPt = _measurePts[i];
                AsiPoint3D controlPt = _controlPts[i];

                // the distance between the transformed control point and the original measured point
                double d = measuredPt.Distance(r.Multiply(controlPt) + offset);

                // sum of squared distances
                metric += d * d;
            }

            // RMS residual distance across all point pairs. An empty list yields NaN.
            return System.Math.Sqrt(metric / _measurePts.Count);
        }

        /// <summary>
        /// Generates a guess for the transformation based on averaging the rotations and translations needed
        /// to align three points pair subsets of the data set.  The subsets are formed from indexing the measured points
        /// in a clockwise direction.
        /// </summary>
        private void GenerateGuess(ref AsiVectorN x)
        {
            AsiPoint3D o = new AsiPoint3D();
            double rx1 = 0, rx2 = 0;
            double ry1 = 0, ry2 = 0;
            double rz1 = 0, rz2 = 0;
            double scale = 0;
            int nPtsUsed = 0;

            for (int i = 0; i < _measurePts.Count; ++i)
            {
                int nIndexA = i;
                // Consecutive triples wrap around modulo the count, so every point starts one
                // triple. Example: 4 points give (0,1,2), (1,2,3), (2,3,0) and (3,0,1).
                int nIndexB = (i + 1) % _measurePts.Count;
                int nIndexC = (i + 2) % _measurePts.Count;
                AsiPoint3D[] ptsMeasured = new AsiPoint3D[3];
                AsiPoint3D[] ptsControl = new AsiPoint3D[3];
                ptsMeasured[0] = _measurePts[nIndexA];
                ptsMeasured[1] = _measurePts[nIndexB];
                ptsMeasured[2] = _measurePts[nIndexC];
                ptsControl[0] = _controlPts[nIndexA];
                ptsControl[1] = _controlPts[nIndexB];
                ptsControl[2] = _controlPts[nIndexC];
                AsiVector3D ab1 = new AsiVector3D(ptsMeasured[0], ptsMeasured[1]);
                AsiVector3D ac1 = new AsiVector3D(ptsMeasured[0], ptsMeasured[2]);
                AsiVector3D bc1 = new AsiVector3D(ptsMeasured[1], ptsMeasured[2]);
                AsiVector3D ab2 = new AsiVector3D(ptsControl[0], ptsControl[1]);
                AsiVector3D ac2 = new AsiVector3D(ptsControl[0], ptsControl[2]);
                AsiVector3D bc2 = new AsiVector3D(ptsControl[1], ptsControl[2]);

                double dAB1 = ab1.Length();
                double dAC1 = ac1.Length();
                double dBC1 = bc1.Length();
                double dAB2 = ab2.Length();
                double dAC2 = ac2.Length();
                double dBC2 = bc2.Length();

                // For this guess to be used the points must all be within a reasonable distance from
                // a triangle.  If any of the distances is too small then reject the sample.
                if (!(dAB1 < GUESS_PT_TOLERANCE) &&
                    !(dAC1 < GUESS_PT_TOLERANCE) &&
                    !(dBC1 < GUESS_PT_TOLERANCE) &&
                    !(dAB2 < GUESS_PT_TOLERANCE) &&
                    !(dAC2 < GUESS_PT_TOLERANCE) &&
                    !(dBC2 < GUESS_PT_TOLERANCE))
                {
                    // The angle at vertex A tests for a degenerate triangle in both point sets.
                    double angle1 = ab1.AngleBetween(ac1);
                    double angle2 = ab2.AngleBetween(ac2);

                    // For this guess to be used the triangle formed by the points cannot have an angle closer
                    // than the tolerance to 0 or Pi.
                    if (!(angle1 < GUESS_ANGLE_TOLERANCE) &&
                        !(angle1 > System.Math.PI - GUESS_ANGLE_TOLERANCE) &&
                        !(angle2 < GUESS_ANGLE_TOLERANCE) &&
                        !(angle2 > System.Math.PI - GUESS_ANGLE_TOLERANCE))
                    {
                        // calculate transformation
                        AsiRotationMatrix r = new AsiRotationMatrix();
                        if (_bFitWithScale)
                        {
                            r.CreateFromPointsWithScale(ptsMeasured, ptsControl);
                            scale += r.Scale;
                        }
                        else
                        {
                            r.CreateFromPoints(ptsMeasured, ptsControl);
                        }

                        // The offset sample is the translation that maps control point A onto
                        // measured point A under this rotation.
                        o += ptsMeasured[0] - r.Multiply(ptsControl[0]);
                        // Angles are averaged through the sums of their cosines and sines and then
                        // atan2. This avoids wrap-around errors: averaging pi-0.1 and -pi+0.1
                        // gives pi, not 0.
                        rx1 += System.Math.Cos(r.Rx);
                        rx2 += System.Math.Sin(r.Rx);
                        ry1 += System.Math.Cos(r.Ry);
                        ry2 += System.Math.Sin(r.Ry);
                        rz1 += System.Math.Cos(r.Rz);
                        rz2 += System.Math.Sin(r.Rz);
                        ++nPtsUsed;
                    }
                }
            }

            if (nPtsUsed > 0)
            {
                o /= nPtsUsed;
                x[0] = o.X;
                x[1] = o.Y;
                x[2] = o.Z;
                x[3] = System.Math.Atan2(rx2, rx1);
                x[4] = System.Math.Atan2(ry2, ry1);
                x[5] = System.Math.Atan2(rz2, rz1);
                if (_bFitWithScale)
                {
                    x[6] = scale / nPtsUsed;
                }
            }
        }

        // Explicit interface implementation
        bool IAsiLeastSquaresTransformation.GenerateTransformationFromMeasuredToControl(IAsiTransformationMatrix t, IAsiVectorN metricData)
        {
            bool bRet = false;    
            if (t is AsiTransformationMatrix)
            {
                AsiTransformationMatrix tfm = t as AsiTransformationMatrix;
                AsiVectorN vecMetricData = null;
                bRet = GenerateTransformationFromMeasuredToControl(ref tfm, ref vecMetricData);
                if (vecMetricData == null) return false;
                // If t is not an AsiTransformationMatrix, this block is skipped and metricData is
                // left untouched.
                metricData.ReDimension(vecMetricData.Dimension);

                for (int i = 0; i < vecMetricData.Dimension; ++i)
                    metricData[i] = vecMetricData[i];
            }

            return bRet;
        }

        // Explicit interface implementation
        bool IAsiLeastSquaresTransformation.GenerateTransformationFromControlToMeasured(IAsiTransformationMatrix t, IAsiVectorN metricData)
        {
            bool bRet = false;
            if (t is AsiTransformationMatrix)
            {
                // The local copy is passed by ref, but the solver fills the same object in place,
                // so the caller's matrix receives the result unless it is reassigned.
                AsiTransformationMatrix tfm = t as AsiTransformationMatrix;
                AsiVectorN vecMetricData = null;
                bRet = GenerateTransformationFromControlToMeasured(ref tfm, ref vecMetricData);
                if (vecMetricData == null) return false;
                metricData.ReDimension(vecMetricData.Dimension);

                for (int i = 0; i < vecMetricData.Dimension; ++i)
                    metricData[i] = vecMetricData[i];
            }

            return bRet;
        }

        /// <summary>
        /// Adds a pair of a measured point and its control coordinate given through their interfaces.
        /// </summary>
        public void AddControlPoint(IAsiPoint3D measuredPt, IAsiPoint3D controlCoordinate)
        {
            // Pairs whose arguments are not both concrete AsiPoint3D are silently ignored.
            if (measuredPt is AsiPoint3D && controlCoordinate is AsiPoint3D)
                this.AddControlPoint(measuredPt as AsiPoint3D, controlCoordinate as AsiPoint3D);
        }
    }

    internal class AsiTransformationSolver : AsiNewtonRaphsonSolver
    {
        private static double TRANSFORM_STOP_CONDITION = 0.0000001;
        private static int TRANSFORM_MAX_NEWTON_LOOPS = 200;

        private AsiPoint3DCollection _controlPts;
        private AsiPoint3DCollection _measurePts;
        private bool _bFitWithScale;

        public AsiTransformationSolver(AsiPoint3DCollection controlPts, AsiPoint3DCollection measurePts, bool fitWithScale)
            : base(
                   controlPts.Count * 3,
                   fitWithScale ? 7 : 6,
                   TRANSFORM_STOP_CONDITION,
                   TRANSFORM_MAX_NEWTON_LOOPS,
                   true,
                   new AsiJacobianAndF()
                   )
        {
            _controlPts = controlPts;
            _measurePts = measurePts;
            _bFitWithScale = fitWithScale;
        }

        public override double FillFunc(int row, AsiVectorN x)
        {
            AsiTransformationMatrix transform = new AsiTransformationMatrix();
            transform.Origin.XYZ(x[0], x[1], x[2]);
            transform.Matrix.Rx = x[3];
            transform.Matrix.Ry = x[4];
            transform.Matrix.Rz = x[5];
            if (_bFitWithScale)
            {
                transform.Matrix.Scale = x[6];
            }
            
            // Row r maps to point r/3 and axis r%3. Example: row 7 is point 2, y component.
            int ptIndex = row / 3;
            int dimIndex = row % 3;

            AsiPoint3D measuredPt = _measurePts[ptIndex];
            AsiPoint3D controlPt = _controlPts[ptIndex];
            // The residual is measured minus transformed control, matching the direction of the
            // error getters.
            AsiPoint3D diff = measuredPt - transform.Multiply(controlPt);

            // Defaults to z. Rows with index 0 or 1 override it with x or y.
            double retval = diff.Z;
            if (dimIndex == 0) retval = diff.X;
            else if (dimIndex == 1) retval = diff.Y;
            return retval;
        }

        public override AsiVectorN FillFunc(AsiVectorN x)
        {
            // unused due to AsiJacobianAndF implementation
            return null;
        }
    }
}
