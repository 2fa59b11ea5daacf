/*
 * These tests drive the math library's fits, transforms, matrices and statistics with generated
 * data whose true answer is known, then compare results within a tolerance through the two Near
 * helpers. Each fact builds exact points, or points with noise from a seeded Random so the run
 * repeats, and calls a library routine. It then checks that the recovered parameters match the
 * ones the data was made from. No state is shared between facts.
 */
using System;
using System.Collections.Generic;
using Ralronix.CLR.MathLibCS;
using Xunit;

namespace Ralronix.Tests.Base
{
    /// <summary>
    /// The math library (009) as a caller uses it: fits of generated points, best-fit
    /// transforms, matrices, statistics.
    /// </summary>
    public class MathLibTests
    {
        /// <summary>
        /// Passes when the absolute difference is at most tol. A tol of 0 demands exact equality,
        /// as the Min, Max and Beta checks use.
        /// </summary>
        private static void Near(double expected, double actual, double tol)
        {
            Assert.True(Math.Abs(expected - actual) <= tol, string.Format("expected {0}, got {1}", expected, actual));
        }

        /// <summary>
        /// Compares points by their Euclidean distance, so tol is a radius around the expected
        /// point.
        /// </summary>
        private static void Near(AsiPoint3D expected, AsiPoint3D actual, double tol)
        {
            Assert.True(expected.Distance(actual) <= tol, string.Format("expected {0}, got {1}", expected, actual));
        }

        [Fact]
        public void BestFitTransformFromPointPairs()
        {
            // The test reads the last three arguments back as Matrix.Rx, Ry and Rz, so the first
            // three form the translation that Origin returns.
            AsiTransformationMatrix truth = new AsiTransformationMatrix(10, -5, 2, 0.1, -0.2, 0.3);
            // The points are not coplanar: (0,0,60) and (50,40,30) leave the XY plane, which lets
            // the fit settle all three rotations.
            AsiPoint3D[] control =
            {
                new AsiPoint3D(0, 0, 0), new AsiPoint3D(100, 0, 0), new AsiPoint3D(0, 80, 0),
                new AsiPoint3D(0, 0, 60), new AsiPoint3D(50, 40, 30),
            };
            AsiLeastSquaresTransformation lsq = new AsiLeastSquaresTransformation();
            // AddControlPoint takes the measured point first and the control point second. Each
            // measured point is the exact image of its control point, so the residuals should be
            // zero.
            foreach (AsiPoint3D c in control)
                lsq.AddControlPoint(truth.Multiply(c), c);

            AsiTransformationMatrix t = new AsiTransformationMatrix();
            AsiVectorN metric = null;
            // Both arguments are passed by ref. metric starts null and is filled by the call, as
            // the Dimension check below relies on.
            Assert.True(lsq.GenerateTransformationFromControlToMeasured(ref t, ref metric));

            Near(truth.Origin, t.Origin, 1e-6);
            Near(0.1, t.Matrix.Rx, 1e-8);
            Near(-0.2, t.Matrix.Ry, 1e-8);
            Near(0.3, t.Matrix.Rz, 1e-8);
            Near(0, lsq.Metric, 1e-6);
            // Six parameters are fitted without scale; with FitWithScale set, the next fact
            // expects seven.
            Assert.Equal(6, metric.Dimension);
            double err = -1;
            // Index 4 is the fifth pair, built from (50,40,30). Its error after an exact fit is
            // zero.
            Assert.True(lsq.GetPointErrorMag(4, ref err));
            Near(0, err, 1e-6);

            // the other direction maps measured points back onto the control points
            AsiTransformationMatrix back = new AsiTransformationMatrix();
            Assert.True(lsq.GenerateTransformationFromMeasuredToControl(ref back, ref metric));
            // Mapping control[4] through truth and then through back must return control[4].
            Near(control[4], back.Multiply(truth.Multiply(control[4])), 1e-6);

            // a product of transforms applies the right-hand one first
            AsiTransformationMatrix shift = new AsiTransformationMatrix(1, 2, 3, 0.4, 0.5, -0.6);
            // truth times shift must act like shift applied first and truth second.
            Near(truth.Multiply(shift.Multiply(control[4])), truth.Multiply(shift).Multiply(control[4]), 1e-9);
            // a fit without points fails through the interface as well, without throwing
            IAsiLeastSquaresTransformation none = new AsiLeastSquaresTransformation();
            // This overload takes its arguments by value. With no control points it returns false
            // instead of throwing.
            Assert.False(none.GenerateTransformationFromControlToMeasured(new AsiTransformationMatrix(), new AsiVectorN()));
        }

        [Fact]
        public void BestFitTransformWithScaleAndNoise()
        {
            AsiRotationMatrix r = new AsiRotationMatrix(-0.4, 0.25, 1.2);
            // A scale of 1.002 is carried on the rotation matrix, so the measured points are
            // scaled as well as turned.
            r.Scale = 1.002;
            AsiPoint3D o = new AsiPoint3D(-300, 20, 5);
            Random rnd = new Random(7);
            AsiLeastSquaresTransformation lsq = new AsiLeastSquaresTransformation();
            lsq.FitWithScale = true;
            for (int i = 0; i < 12; i++)
            {
                AsiPoint3D c = new AsiPoint3D(rnd.NextDouble() * 1000, rnd.NextDouble() * 1000, rnd.NextDouble() * 500);
                // Each noise component is uniform in ±0.01, that is (NextDouble − 0.5) × 0.02.
                AsiPoint3D m = r.Multiply(c) + o + new AsiVector3D(rnd.NextDouble() - 0.5, rnd.NextDouble() - 0.5, rnd.NextDouble() - 0.5) * 0.02;
                lsq.AddControlPoint(m, c);
            }
            AsiTransformationMatrix t = new AsiTransformationMatrix();
            AsiVectorN metric = null;
            Assert.True(lsq.GenerateTransformationFromControlToMeasured(ref t, ref metric));
            Near(1.002, t.Matrix.Scale, 1e-5);
            Near(1.2, t.Matrix.Rz, 1e-4);
            // The noise keeps Metric above zero but small; the range also rules out a degenerate
            // fit.
            Assert.InRange(lsq.Metric, 1e-4, 0.02);
            // the metric data is the RMS times the spread of each parameter: finite and positive
            Assert.Equal(7, metric.Dimension);
            for (int i = 0; i < 7; i++)
                Assert.InRange(metric[i], 1e-12, 1.0);
        }

        [Fact]
        public void SphereFit()
        {
            AsiPoint3D cen = new AsiPoint3D(1, 2, 3);
            AsiPoint3DCollection pts = new AsiPoint3DCollection();
            for (int i = 0; i < 20; i++)
            {
                // Azimuth steps by 0.7 rad and elevation runs from −1.0 to 0.9 rad, spreading 20
                // points over a sphere of radius 5.
                double az = i * 0.7, el = -1.0 + i * 0.1;
                pts.Add(cen + new AsiVector3D(Math.Cos(el) * Math.Cos(az), Math.Cos(el) * Math.Sin(az), Math.Sin(el)) * 5.0);
            }
            AsiSphere sph = new AsiSphere();
            AsiStat stats = new AsiStat();
            Assert.True(sph.LeastSquares(pts, stats, null));
            Near(cen, sph.Center, 1e-8);
            Near(5.0, sph.Radius, 1e-8);
            Assert.Equal(20, stats.Count);
            // Every point lies exactly on the sphere, so the largest residual is zero.
            Near(0, stats.Max, 1e-8);
        }

        [Fact]
        public void CylinderFit()
        {
            AsiPoint3D onAxis = new AsiPoint3D(1, 0, 2);
            AsiUnitVector3D axis = new AsiUnitVector3D(1, 1, 3);
            // axis (1,1,3) is not parallel to UnitI, so the cross product is valid. u and w then
            // complete a frame perpendicular to the axis.
            AsiUnitVector3D u = axis.Cross(AsiUnitVector3D.UnitI);
            AsiUnitVector3D w = axis.Cross(u);
            AsiPoint3DCollection pts = new AsiPoint3DCollection();
            for (int i = 0; i < 30; i++)
            {
                double a = i * 0.9, h = -10 + i * 0.7;
                // The points form a helix of radius 2 around the axis, with heights from −10 to
                // 10.3.
                pts.Add(onAxis + (AsiVector3D)axis * h + (AsiVector3D)u * (2 * Math.Cos(a)) + (AsiVector3D)w * (2 * Math.Sin(a)));
            }
            AsiCylinder cyl = AsiCylinder.LSQ(pts);
            Assert.True(cyl.IsValid());
            Near(2.0, cyl.Radius, 1e-6);
            // The fitted axis may point either way, so the absolute dot product is compared with
            // 1.
            Near(1.0, Math.Abs(cyl.Axis.Dot(axis)), 1e-9);
            // The fitted Point may sit anywhere along the axis, so its distance to the true axis
            // line is checked instead of a fixed point.
            Near(0, new AsiLine(onAxis, axis).Distance(cyl.Point), 1e-6);
        }

        [Fact]
        public void PlaneFitAndWeights()
        {
            AsiUnitVector3D n = new AsiUnitVector3D(1, 2, 2);
            // n is (1,2,2)/3; its cross product with K is perpendicular to it and lies in the
            // plane.
            AsiUnitVector3D u = n.Cross(AsiUnitVector3D.UnitK);
            AsiUnitVector3D w = n.Cross(u);
            AsiPoint3D p0 = new AsiPoint3D(5, 5, 5);
            AsiPoint3DCollection pts = new AsiPoint3DCollection();
            for (int i = 0; i < 10; i++)
                pts.Add(p0 + (AsiVector3D)u * (i * 3.0) + (AsiVector3D)w * ((i % 3) * 2.0));
            // an outlier off the plane, weighted out below
            pts.Add(p0 + (AsiVector3D)n * 4.0);

            List<double> weights = new List<double>();
            for (int i = 0; i < pts.Count; i++)
                weights.Add(i < 10 ? 1.0 : 0.0);
            AsiPlane pln = new AsiPlane();
            AsiUnitVector3D major = new AsiUnitVector3D();
            AsiStat stats = new AsiStat();
            Assert.True(pln.LeastSquares(pts, major, weights, stats, null));
            Near(1.0, Math.Abs(pln.Vector.Dot(n)), 1e-12);
            Near(0, pln.Distance(p0), 1e-9);
            // The weighted-out outlier still appears in stats, at its distance of 4 from the
            // plane.
            Near(4.0, stats.Max, 1e-9);
            // the points spread most along u
            Near(1.0, Math.Abs(major.Dot(u)), 1e-2);

            // unweighted the outlier tilts the plane
            AsiPlane all = AsiPlane.LSQ(pts);
            // Without weights the outlier pulls the plane away from p0.
            Assert.True(all.Distance(p0) > 1e-3);

            // a line fit takes its direction from the plane fit's major axis
            AsiPoint3DCollection linePts = new AsiPoint3DCollection();
            for (int i = 0; i < 5; i++)
                linePts.Add(p0 + (AsiVector3D)u * (i * 2.0));
            AsiLine line = new AsiLine();
            // Five collinear points along u.
            Assert.True(line.LeastSquares(linePts));
            Near(1.0, Math.Abs(line.Vector.Dot(u)), 1e-12);
        }

        [Fact]
        public void CircleFitOfAnArcWithRejects()
        {
            AsiPoint3D cen = new AsiPoint3D(3, -1, 2);
            AsiUnitVector3D n = new AsiUnitVector3D(0, 1, 1);
            AsiUnitVector3D u = n.Cross(AsiUnitVector3D.UnitI);
            AsiUnitVector3D w = n.Cross(u);
            AsiPoint3DCollection pts = new AsiPoint3DCollection();
            for (int i = 0; i < 12; i++)
            {
                // Steps of π/18 (10°) from 0 to 110° give 12 points on an arc of radius 4.
                double a = i * Math.PI / 18;   // a 110 degree arc
                pts.Add(cen + (AsiVector3D)u * (4 * Math.Cos(a)) + (AsiVector3D)w * (4 * Math.Sin(a)));
            }
            AsiCircle circle = new AsiCircle();
            Assert.True(circle.LeastSquares(pts));
            Near(cen, circle.Center, 1e-8);
            Near(4.0, circle.Radius, 1e-8);
            Near(1.0, Math.Abs(circle.Normal.Dot(n)), 1e-10);

            // a point off the circle moves the fit until it is rejected
            pts.Add(cen + (AsiVector3D)u * 5.0);
            // The flags keep the 12 arc points and zero the added point at radius 5.
            List<double> keep = new List<double>();
            for (int i = 0; i < pts.Count; i++)
                keep.Add(i < 12 ? 1 : 0);
            // All 13 points are used here, so the radius moves away from 4.
            Assert.True(circle.LeastSquares(pts));
            Assert.True(Math.Abs(circle.Radius - 4.0) > 1e-3);
            // The fourth argument carries the keep flags, which drops the outlier and restores
            // radius 4.
            Assert.True(circle.LeastSquares(pts, null, null, keep));
            Near(4.0, circle.Radius, 1e-8);
        }

        [Fact]
        public void HoleEdgeFitFromSurfaceAndWallPoints()
        {
            // hole of radius 3 in the plane z = 1, wall points down to 2 below the surface
            AsiPoint3DCollection pts = new AsiPoint3DCollection();
            for (int i = 0; i < 24; i++)
            {
                // 24 angles, 15° apart.
                double a = i * Math.PI / 12;
                // A surface ring of radius 4.5 at z = 1, outside the hole.
                pts.Add(new AsiPoint3D(4.5 * Math.Cos(a), 4.5 * Math.Sin(a), 1));
                // A wall ring of radius 3 at z = −0.5, offset 0.1 rad in angle from the surface
                // ring.
                pts.Add(new AsiPoint3D(3 * Math.Cos(a + 0.1), 3 * Math.Sin(a + 0.1), -0.5));
            }
            // The starting guess is off in center, tilt and radius (2.6), so the fit has to
            // converge to the hole.
            AsiCircle guess = new AsiCircle(new AsiPoint3D(0.3, -0.2, 1.2), new AsiVector3D(0.05, 0, 1), 2.6);
            AsiCylinderEdge edge = new AsiCylinderEdge(guess, 2.0, 0.2);
            AsiStat stats = new AsiStat();
            Assert.True(edge.LeastSquares(pts, stats, new AsiVectorN()));
            Near(new AsiPoint3D(0, 0, 1), edge.Center, 1e-6);
            Near(3.0, edge.Radius, 1e-6);
            Near(1.0, Math.Abs(edge.Normal.K), 1e-9);
            Near(0, stats.Max, 1e-6);

            // points of the surface alone, with noise, show no bore wall: refused
            Random noise = new Random(1);
            AsiPoint3DCollection flat = new AsiPoint3DCollection();
            for (int i = 0; i < 96; i++)
            {
                // Radii cycle from 2 to 5 in steps of 0.5, and z gets noise within ±5e-5.
                double a = i * Math.PI / 48, r = 2 + (i % 7) * 0.5;
                flat.Add(new AsiPoint3D(r * Math.Cos(a), r * Math.Sin(a), 1 + 1e-4 * (noise.NextDouble() - 0.5)));
            }
            Assert.False(new AsiCylinderEdge(guess, 2.0, 0).LeastSquares(flat, new AsiStat(), new AsiVectorN()));
        }

        [Fact]
        public void MatrixInverseAndDecompositions()
        {
            AsiMatrix a = new AsiMatrix(3, 3);
            // A symmetric matrix with determinant 36, so it is invertible.
            double[,] e = { { 4, -2, 1 }, { -2, 4, -2 }, { 1, -2, 4 } };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    a[i, j] = e[i, j];

            AsiMatrix id = a.Multiply(a.Inverse());
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Near(i == j ? 1 : 0, id[i, j], 1e-12);
            // A new 2×2 matrix, which the test expects to be singular, returns null from Inverse
            // instead of throwing.
            Assert.Null(new AsiMatrix(2, 2).Inverse());

            // LU solve in place
            AsiVectorN b = new AsiVectorN(3);
            // These values are a × (1,−2,3); for example, the first row gives 4·1 − 2·(−2) + 1·3 =
            // 11.
            b[0] = 11; b[1] = -16; b[2] = 17;     // a * (1, -2, 3)
            // Solve overwrites b with the solution. A copy of a is used so that a stays intact for
            // the SVD below.
            Assert.True(new AsiMatrix(a).Solve(b));
            Near(1, b[0], 1e-12); Near(-2, b[1], 1e-12); Near(3, b[2], 1e-12);

            // SVD reproduces the matrix
            AsiMatrix u = new AsiMatrix(a);
            AsiVectorN s = new AsiVectorN(3);
            AsiMatrix v = new AsiMatrix(3, 3);
            // Svd fills u, s and v. The loop rebuilds a as U·diag(s)·Vᵀ.
            Assert.True(a.Svd(u, s, v));
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 3; k++)
                        sum += u[i, k] * s[k] * v[j, k];
                    Near(a[i, j], sum, 1e-12);
                }

            // QR least squares: y = 2 + 3x through points with symmetric errors
            AsiMatrix q = new AsiMatrix(4, 2);
            AsiVectorN y = new AsiVectorN(4);
            // The errors sum to zero, and their sum weighted by x is 0 − 0.1 − 0.2 + 0.3 = 0. The
            // normal equations therefore recover 2 and 3 exactly.
            double[] xs = { 0, 1, 2, 3 }, err = { 0.1, -0.1, -0.1, 0.1 };
            for (int i = 0; i < 4; i++)
            {
                q[i, 0] = 1; q[i, 1] = xs[i];
                y[i] = 2 + 3 * xs[i] + err[i];
            }
            // An overdetermined 4×2 system, solved in the least-squares sense.
            AsiVectorN sol = q.SolveQrDecomposition(y);
            Near(2, sol[0], 1e-12);
            Near(3, sol[1], 1e-12);
        }

        [Fact]
        public void Statistics()
        {
            AsiMedianStat stat = new AsiMedianStat();
            foreach (double d in new double[] { 7, 1, 3, 9, 5, 11 })
                stat.AddValue(d);
            // The mean is 36/6 = 6. The squared deviations sum to 70, and 70/5 = 14, so
            // StandardDeviation divides by n − 1.
            Near(6, stat.Mean, 1e-12);
            Near(Math.Sqrt(14), stat.StandardDeviation, 1e-12);
            Near(1, stat.Min, 0);
            Near(11, stat.Max, 0);

            // an even count has the mean of the two middle values as median
            int index = -1;
            // Sorted, the values are 1,3,5,7,9,11, so the median is (5+7)/2 = 6. index returns the
            // insertion position of the lower middle value.
            Near(6, stat.Median(ref index), 1e-12);
            Assert.Equal(4, index);              // 5 is the lower middle value, added fifth
            // the central half: 3, 5, 7, 9
            AsiStat mid = stat.Quartile(50);
            Assert.Equal(4, mid.Count);
            Near(6, mid.Mean, 1e-12);
        }

        [Fact]
        public void ParallelInputsGiveNoUnitCrossOrIntersection()
        {
            AsiUnitVector3D a = new AsiUnitVector3D(1, 1, 0);
            // the cross product keeps its length (the line distance rests on it); as a unit
            // vector it is unitized, and not valid for parallel inputs
            Near(5.0, a.Cross(new AsiVector3D(0, 0, 5)).Length(), 1e-15);
            // A parallel input gives a zero cross product, which cannot be unitized.
            AsiUnitVector3D parallel = a.Cross(new AsiVector3D(2, 2, 0));
            Assert.False(parallel.IsValid());
            AsiUnitVector3D normal = a.Cross(new AsiVector3D(0, 0, 5));
            Near(1.0, normal.Length(), 1e-15);
            // The offset from (0,0,1) to (0,0,3) is perpendicular to a, so the distance is 2.
            Near(2.0, new AsiLine(new AsiPoint3D(0, 0, 1), a).Distance(new AsiPoint3D(0, 0, 3)), 1e-15);

            AsiLine l1 = new AsiLine(new AsiPoint3D(0, 0, 0), a);
            AsiLine l2 = new AsiLine(new AsiPoint3D(0, 1, 0), new AsiUnitVector3D(1, 1, 0));
            // Distinct parallel lines do not meet, and Intersect returns null.
            Assert.Null(l1.Intersect(l2));
            AsiLine l3 = new AsiLine(new AsiPoint3D(0, 1, 0), new AsiUnitVector3D(1, -1, 0));
            // l1 is y = x; l3 runs from (0,1) along (1,−1). They meet at (0.5,0.5,0).
            Near(new AsiPoint3D(0.5, 0.5, 0), l1.Intersect(l3), 1e-12);
            // The test expects no intersection between a default plane and a line along I, and a
            // null result.
            Assert.Null(new AsiPlane().Intersect(new AsiLine(new AsiPoint3D(0, 0, 1), AsiUnitVector3D.UnitI)));
        }

        [Fact]
        public void AzElRangeConvertsBothWaysAndFlipKeepsThePoint()
        {
            // the scan rate conversion of the controller: x = -r cos(el) sin(az), y = r sin(el)
            AzElRange aer = new AzElRange(0.3, -0.2, 2500);
            // The test's own comment gives the formulas checked on the next lines.
            AsiPoint3D p = aer.ToAsiPoint3D();
            Near(-2500 * Math.Cos(-0.2) * Math.Sin(0.3), p.X, 1e-9);
            Near(2500 * Math.Sin(-0.2), p.Y, 1e-9);

            AzElRange back = AzElRange.FromPoint(p);
            Near(0.3, back.Az, 1e-12);
            Near(-0.2, back.El, 1e-12);
            Near(2500, back.Range, 1e-9);

            AzElRange flipped = aer.Flip();
            // The flip changes azimuth by more than 3 rad while the Cartesian point stays the
            // same.
            Assert.True(Math.Abs(flipped.Az - aer.Az) > 3);
            Near(p, flipped.ToAsiPoint3D(), 1e-9);
        }

        [Fact]
        public void AbgTransformRoundTripAndParameterisation()
        {
            AsiABGTransformationMatrix t = new AsiABGTransformationMatrix(1, 2, 3, 0.2, -0.1, 0.4);
            AsiPoint3D p = new AsiPoint3D(10, -4, 7);
            Near(p, t.InverseMultiply(t.Multiply(p)), 1e-12);
            // Beta is stored and returned exactly as given.
            Near(-0.1, t.Matrix.Beta, 0);

            // the calibration's derivatives take x' independent of alpha
            AsiABGTransformationMatrix t2 = new AsiABGTransformationMatrix(t);
            // Set changes only the first angle, from 0.2 to 1.3. X must stay the same while Y
            // changes.
            t2.Matrix.Set(1.3, -0.1, 0.4);
            Near(t.Multiply(p).X, t2.Multiply(p).X, 1e-12);
            Assert.True(Math.Abs(t.Multiply(p).Y - t2.Multiply(p).Y) > 1e-3);
        }
    }
}
