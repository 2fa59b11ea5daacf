/*
 * Checks the calibration calculation on generated drive files. A TMapper with chosen parameter
 * values plays the instrument's error. View and Reading build readings of targets on both faces
 * that this truth compensates back to exact points, and Calibration wraps the files as inner views
 * with a per-run parameters file. The main facts run PerformCalcs and expect the fitted mapper to
 * recover each chosen parameter to seven decimals, the residual RMS from Rms to fall, and the
 * parameters file to appear only on success. Smaller facts cover the transform fit with a bounding
 * box, the ax/ay model's independence from reading order, and rejecting a single target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.UI.ClrCtrls;
using Ralronix.CLR.UI.ClrSoftware;
using Xunit;

namespace Ralronix.Tests.RadarUI
{
    /// <summary>
    /// The calibration calculation as the dialog's Calculate button runs it: drive files of
    /// targets read on both faces by an instrument whose error is a known compensation, then
    /// CalCalculationData.PerformCalcs.
    /// </summary>
    public class CalCalcTests
    {
        /// <summary>
        /// Multiplies degrees into radians.
        /// </summary>
        private const double D2R = Math.PI / 180.0;

        /// <summary>
        /// Readings of a view from a station turned by yaw about the vertical and moved by
        /// (dx, 0, dz): the trihedral (not in a flying ball bar view), each target on the front
        /// face, then each on the back face.
        /// The readings are the raw ones that the truth compensates to the true points.
        /// </summary>
        private static CalDriveFile View(TMapper truth, bool bTri, int nTargets, double rMin, double rMax, double yaw, double dx, double dz)
        {
            CalDriveFile df = new CalDriveFile();
            List<AsiPoint3D> noms = new List<AsiPoint3D>();
            for (int i = 0; i < nTargets; i++)
            {
                // Azimuths step evenly from -50 to 60 degrees; Math.Max keeps the divisor at 1
                // when there is only one target.
                double az = (-50.0 + 110.0 * i / Math.Max(1, nTargets - 1)) * D2R;
                // Multiplying the index by 7, and by 3 for range, modulo the count shuffles
                // elevation and range against azimuth. With 10 targets, i = 1 gives 20 degrees of
                // elevation and 30% of the range span.
                double el = (-15.0 + 50.0 * ((i * 7) % nTargets) / nTargets) * D2R;
                noms.Add(new AzElRange(az, el, rMin + (rMax - rMin) * ((i * 3) % nTargets) / nTargets).ToAsiPoint3D());
            }
            // The trihedral is read once, on the front face, at a fixed nominal point.
            if (bTri)
                df.Measurements.Add(Reading(truth, "Tri", TargetType.Tri, new AsiPoint3D(0.3, -0.5, 3.0), true, yaw, dx, dz));
            // All front readings come before all back readings, in the same target order, so the
            // i-th back reading matches the i-th front one.
            for (int face = 0; face < 2; face++)
                for (int i = 0; i < nTargets; i++)
                    df.Measurements.Add(Reading(truth, "Tb" + (i + 1), TargetType.Tb, noms[i], face == 0, yaw, dx, dz));
            return df;
        }

        private static CalDriveFileMeasurement Reading(TMapper truth, string name, TargetType type, AsiPoint3D nom, bool front, double yaw, double dx, double dz)
        {
            // Turns the nominal point by yaw about the Y axis, mixing X and Z only, then shifts it
            // by dx and dz; Y is left as is.
            AsiPoint3D p = new AsiPoint3D(Math.Cos(yaw) * nom.X + Math.Sin(yaw) * nom.Z + dx, nom.Y,
                -Math.Sin(yaw) * nom.X + Math.Cos(yaw) * nom.Z + dz);
            CalDriveFileMeasurement m = new CalDriveFileMeasurement();
            m.TargetName = name;
            m.TargetType = type;
            m.PointNom = nom;
            m.FrontSite = front;
            m.MeasurementComplete = true;
            m.Confidence = 100;
            m.Temperature = 68;
            // A back-face reading is the flipped AER of the same point.
            m.AER = front ? AzElRange.FromPoint(p) : AzElRange.FromPoint(p).Flip();
            // The true reading taken as compensated by the truth: AER becomes the raw reading.
            m.Calibrate(false, truth);
            return m;
        }

        private static CalibrationData Calibration(CalType type, params CalDriveFile[] views)
        {
            CalibrationData data = new CalibrationData();
            data.Settings.CalibrationType = type;
            // A GUID in the name keeps each fact's parameters file apart; the facts that expect it
            // delete it afterwards.
            data.Settings.ParametersFile = Path.Combine(Path.GetTempPath(), "calcalc-" + Guid.NewGuid().ToString("N") + ".txt");
            foreach (CalDriveFile df in views)
            {
                CalMeasView view = new CalMeasView();
                view.Targets = df;
                data.Measurements.InnerViews.Add(view);
            }
            return data;
        }

        /// <summary>RMS (m) of the residual vectors of the readings of all views through a mapper.</summary>
        private static double Rms(CalibrationData data, TMapper mapper)
        {
            // Readings come from each inner view, the outer view when one is set, and each flying
            // ball bar view, all with drift removed.
            List<CalDriveFileMeasurement> all = new List<CalDriveFileMeasurement>();
            foreach (CalMeasView view in data.Measurements.InnerViews)
                all.AddRange(view.Targets.MeasurementsMinusDrift);
            List<CalDriveFileMeasurement> outer = new List<CalDriveFileMeasurement>();
            if (data.Measurements.OuterView != null)
                outer.AddRange(data.Measurements.OuterView.Targets.MeasurementsMinusDrift);
            List<CalDriveFileMeasurement> back = new List<CalDriveFileMeasurement>();
            foreach (CalMeasView view in data.Measurements.FBBViews)
                back.AddRange(view.Targets.MeasurementsMinusDrift);
            AsiPoint3DCollection ptsRes = new AsiPoint3DCollection(), ptsFace = new AsiPoint3DCollection(), ptsRot = new AsiPoint3DCollection();
            new CalCalc().ResidualPoints(all, outer, null, back, mapper, ptsRes, ptsFace, ptsRot);
            double sum = 0;
            foreach (AsiPoint3DCollection pts in new AsiPoint3DCollection[] { ptsRes, ptsFace, ptsRot })
                foreach (AsiPoint3D p in pts)
                    sum += p.X * p.X + p.Y * p.Y + p.Z * p.Z;
            // Averages the squared lengths over the points of all three collections before taking
            // the root.
            return Math.Sqrt(sum / (ptsRes.Count + ptsFace.Count + ptsRot.Count));
        }

        [Fact]
        public void QuickCalibrationFitsTheQuickParametersAndWritesThem()
        {
            TMapper truth = new TMapper();
            truth.dA2 = 2e-4;
            truth.dA3 = 5e-5;
            truth.dX0 = 3e-4;
            truth.dY0 = -2e-4;
            truth.dEl_ElS = 1e-4;
            CalibrationData data = Calibration(CalType.Quick, View(truth, true, 10, 2.0, 9.0, 0, 0, 0));
            CalCalculationData calc = data.Calculation;
            // Measured before PerformCalcs, while the mapper does not yet hold the truth, so the
            // residual is large.
            double rmsBefore = Rms(data, calc.Mapper);

            // Zero is the success code.
            Assert.Equal(0, calc.PerformCalcs(false));

            Assert.Equal(2e-4, calc.Mapper.dA2, 7);
            Assert.Equal(5e-5, calc.Mapper.dA3, 7);
            Assert.Equal(3e-4, calc.Mapper.dX0, 7);
            Assert.Equal(-2e-4, calc.Mapper.dY0, 7);
            Assert.Equal(1e-4, calc.Mapper.dEl_ElS, 7);
            Assert.True(rmsBefore > 5e-4, "rms before " + rmsBefore);
            // The readings carry no noise, so a correct fit leaves residuals under a micrometre.
            Assert.True(Rms(data, calc.Mapper) < 1e-6, "rms after " + Rms(data, calc.Mapper));
            Assert.True(calc.CompOut.m_nConf >= 99, "confidence " + calc.CompOut.m_nConf);
            // The x0/y0 pair: front readings of two targets, the nearer first.
            Assert.True(calc.CompOut.m_n2_x0y0 > 0);
            // The pair indices refer to the first inner view's MeasurementsMinusDrift list.
            Assert.True(data.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift[calc.CompOut.m_n1_x0y0].Range
                < data.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift[calc.CompOut.m_n2_x0y0].Range);
            // The comparison file: name, new value, difference from the configuration (all 0).
            string strX0 = Array.Find(File.ReadAllLines(data.Settings.ParametersFile), delegate(string l) { return l.StartsWith("x0 "); });
            // Each line holds the parameter name followed by a space; the second space-separated
            // field is the new value.
            Assert.Equal(3e-4, Double.Parse(strX0.Split(' ')[1]), 7);
            File.Delete(data.Settings.ParametersFile);
        }

        [Fact]
        public void FactoryCalibrationFitsTheFullModelOverInnerNearAndBallBarViews()
        {
            TMapper truth = new TMapper();
            truth.dA2 = -1.5e-4;
            truth.dA3 = 4e-5;
            truth.dD1 = 2e-4;
            truth.dX0 = 2e-4;
            truth.dY0 = 1e-4;
            truth.dC_minus = 8e-5;
            truth.dAz_AzC = 6e-5;
            truth.dEl_2AzS = -5e-5;
            truth.dEl_ElS = 7e-5;
            // The second inner view is turned 35 degrees and moved by (0.5, 0, -1), so the targets
            // are seen from two stations.
            CalibrationData data = Calibration(CalType.FactoryAngle,
                View(truth, true, 12, 2.0, 10.0, 0, 0, 0), View(truth, true, 12, 2.0, 10.0, 35 * D2R, 0.5, -1.0));
            // The near view: chunks of four readings, two targets each read on both faces.
            data.Measurements.OuterView = new CalMeasViewOuter();
            CalDriveFile near = View(truth, true, 2, 1.0, 1.5, 0, 0, 0);
            // Index 0 is the trihedral, 1 and 2 are the front readings of Tb1 and Tb2, and 3 and 4
            // their back readings. This order gives Tb1 front, Tb1 back, Tb2 front, Tb2 back.
            foreach (int i in new int[] { 1, 3, 2, 4 })
                data.Measurements.OuterView.Targets.Measurements.Add(near.Measurements[i]);
            // A flying ball bar view: no trihedral, six targets a face.
            CalMeasView fbb = new CalMeasView();
            // No trihedral, six targets from 3 to 6 m, station turned -30 degrees and moved 1
            // along Z.
            fbb.Targets = View(truth, false, 6, 3.0, 6.0, -30 * D2R, 0, 1.0);
            data.Measurements.FBBViews.Add(fbb);
            CalCalculationData calc = data.Calculation;
            double rmsBefore = Rms(data, calc.Mapper);

            Assert.Equal(0, calc.PerformCalcs(false));

            Assert.Equal(-1.5e-4, calc.Mapper.dA2, 7);
            Assert.Equal(4e-5, calc.Mapper.dA3, 7);
            Assert.Equal(2e-4, calc.Mapper.dD1, 7);
            Assert.Equal(2e-4, calc.Mapper.dX0, 7);
            Assert.Equal(1e-4, calc.Mapper.dY0, 7);
            Assert.Equal(8e-5, calc.Mapper.dC_minus, 7);
            Assert.Equal(6e-5, calc.Mapper.dAz_AzC, 7);
            Assert.Equal(-5e-5, calc.Mapper.dEl_2AzS, 7);
            Assert.Equal(7e-5, calc.Mapper.dEl_ElS, 7);
            // With more parameters, the RMS only has to fall below one hundredth of its starting
            // value.
            Assert.True(Rms(data, calc.Mapper) < rmsBefore / 100, "rms " + rmsBefore + " -> " + Rms(data, calc.Mapper));
            Assert.True(calc.CompOut.m_nConf >= 99, "confidence " + calc.CompOut.m_nConf);
            // The cm pair: a near-view target against the farthest inner target.
            double rMax = 0;
            foreach (CalDriveFileMeasurement m in data.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift)
                rMax = Math.Max(rMax, m.Range);
            // The second index of the cm pair must point at a reading with the largest range in
            // the first inner view.
            Assert.Equal(rMax, data.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift[calc.CompOut.m_n2_cm].Range);
            File.Delete(data.Settings.ParametersFile);
        }

        [Fact]
        public void TransformFitTakesABoundingBoxAfterTheFirstReading()
        {
            CalDriveFile df = View(new TMapper(), true, 6, 2.0, 9.0, 0, 0, 0);
            // Index 1 is Tb1's front reading, just after the trihedral; the transform fit over
            // every reading up to the last must still succeed with it marked as a bounding box.
            df.Measurements[1].TargetType = TargetType.BoundingBox;
            Assert.Equal(0, Calibration(CalType.Quick, df).Calculation.UpdateTransform(df, df.Measurements.Count - 1));
        }

        [Fact]
        public void AxAyModelDoesNotDependOnTheReadingOrder()
        {
            CalDriveFile df = View(new TMapper(), true, 10, 2.0, 9.0, 0, 0, 0);
            CalCalculationData calc = Calibration(CalType.Quick, df).Calculation;
            calc.QuickCalEvaluateAxAy(df, false);
            double dModel = calc.CompOut.m_dDaxay_model;
            // Reverses the readings in place; the model value must match the first evaluation to
            // 12 decimals.
            df.Measurements.Reverse();
            calc.QuickCalEvaluateAxAy(df, false);
            Assert.Equal(dModel, calc.CompOut.m_dDaxay_model, 12);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OneTargetReadOnBothFacesIsTooFewAndWritesNothing(bool bAngle)
        {
            // One target still gives the trihedral plus Tb1 on both faces. Both the Angle and
            // Quick types must reject it, write no parameters file and leave confidence at 0.
            CalibrationData data = Calibration(bAngle ? CalType.Angle : CalType.Quick, View(new TMapper(), true, 1, 3.0, 3.0, 0, 0, 0));

            Assert.Equal(CalCalc.CalcTooFewTargets, data.Calculation.PerformCalcs(false));
            Assert.False(File.Exists(data.Settings.ParametersFile));
            Assert.Equal(0, data.Calculation.CompOut.m_nConf);
        }
    }
}
