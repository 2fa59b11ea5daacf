using System;
using System.Collections.Generic;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// Steps of the compensation calculation; each returns 0 when it succeeds. The views hold
    /// targets read on both faces (front site, then the head turned half a turn): the fit steps
    /// solve the parameters they name of the instrument's error model (TMapper) with the relative
    /// MCM solver, so that the two readings of each target give one point and neighbouring targets
    /// keep their nominal distances. The pair selections pick the readings that best tell the
    /// range-independent terms from the range-proportional ones and record them in CompOut.
    /// </summary>
    internal class CalCalc
    {
        /// <summary>Status of a step whose data hold too few targets read on both faces.</summary>
        public const int CalcTooFewTargets = 1;

        /// <summary>Angle resolution (rad) and range resolution (m) of a reading.</summary>
        private const double DANTH = 6.54E-6;
        private const double DRTH = 25.4E-6;

        /// <summary>The parameters of a quick calibration (those SetCfgValues takes from it).</summary>
        private static readonly string[] s_quickParameters = { "A1", "A2", "A3", "D1", "Ax", "Ay", "X0", "Y0", "El_ElS" };

        /// <summary>The parameters that change the size of the measured shape.</summary>
        private static readonly string[] s_sizeHarmonics = { "A3", "D1", "Az_AzC", "Az_AzS", "Az_2AzC", "Az_2AzS" };

        /// <summary>
        /// Picks the pair of targets read on both faces whose ranges best separate the beam
        /// offsets x0/y0 from the angle offsets that grow with range: front readings below
        /// nMiddle, their back readings from nMiddle on. CompOut gets the front indexes (nearer
        /// first). reserved is not read (the caller passes null). Returns CalcTooFewTargets
        /// without two such targets at different ranges.
        /// </summary>
        public int Evaluate_x0y0(CalDriveFileMeasurement[] dfms, int nMiddle, object reserved, CompOut compOut)
        {
            double dBestModel = Double.MaxValue;
            for (int i = 0; i < nMiddle && i < dfms.Length; i++)
            {
                if (Partner(dfms, i, nMiddle, dfms.Length) < 0)
                    continue;
                for (int k = i + 1; k < nMiddle && k < dfms.Length; k++)
                {
                    if (Partner(dfms, k, nMiddle, dfms.Length) < 0)
                        continue;
                    double dModel = AngleModel(dfms[i].Range, dfms[k].Range);
                    if (dModel < dBestModel)
                    {
                        dBestModel = dModel;
                        compOut.m_n1_x0y0 = dfms[i].Range < dfms[k].Range ? i : k;
                        compOut.m_n2_x0y0 = dfms[i].Range < dfms[k].Range ? k : i;
                    }
                }
            }
            return dBestModel < Double.MaxValue ? 0 : CalcTooFewTargets;
        }

        /// <summary>
        /// Fits the quick calibration's parameters (A1, A2, A3, D1, Ax, Ay, X0, Y0, El_ElS) into
        /// the mapper from the views' two-face targets; the other parameters keep their values,
        /// and so do those the readings cannot tell from a turn of the whole view (A1, Ax, Ay).
        /// </summary>
        public int QuickCompInsertion(CalDriveFileMeasurement[] dfms, TMapper mapper, CompOut compOut)
        {
            return Fit(Views(dfms, 0), mapper, s_quickParameters);
        }

        /// <summary>
        /// Picks the pair of a reading of dfmsOuter (near view) and a front reading of dfmsInner
        /// whose ranges differ most for the term: with bCm the collimation C_minus against the
        /// x0 offset (both readings of targets read on both faces), otherwise the range offset
        /// against the range scale. CompOut gets the indexes in the two arrays. Returns
        /// CalcTooFewTargets when no pair has two different ranges.
        /// </summary>
        public int SelectPair_d2cm(CalDriveFileMeasurement[] dfmsOuter, CalDriveFileMeasurement[] dfmsInner, CompOut compOut, bool bCm)
        {
            double dBestModel = Double.MaxValue;
            for (int i = 0; i < dfmsOuter.Length; i++)
            {
                if (!dfmsOuter[i].FrontSite || (bCm && Partner(dfmsOuter, i, i + 1, dfmsOuter.Length) < 0))
                    continue;
                for (int k = 0; k < dfmsInner.Length; k++)
                {
                    if (!dfmsInner[k].FrontSite || (bCm && Partner(dfmsInner, k, k + 1, dfmsInner.Length) < 0))
                        continue;
                    double r1 = dfmsOuter[i].Range, r2 = dfmsInner[k].Range;
                    double dModel = bCm ? AngleModel(r1, r2)
                        : DRTH * Math.Sqrt(r1 * r1 + r2 * r2) / Math.Abs(r2 - r1);
                    if (dModel < dBestModel)
                    {
                        dBestModel = dModel;
                        if (bCm)
                        {
                            compOut.m_n1_cm = i;
                            compOut.m_n2_cm = k;
                        }
                        else
                        {
                            compOut.m_n1_d2 = i;
                            compOut.m_n2_d2 = k;
                        }
                    }
                }
            }
            return dBestModel < Double.MaxValue ? 0 : CalcTooFewTargets;
        }

        /// <summary>
        /// Fits the error model into the mapper from all views: the inner views, the near view
        /// (outer and front readings) and the flying ball bar views (dfmsBack, nBackPerView
        /// targets a face in each; 0 when the views are told apart by their faces alone). With
        /// bSizeHarmonicsOnly only the terms that change the size (range scale and offset,
        /// azimuth harmonics) are fitted. nMode is the kind of calibration (1 factory, 2 field):
        /// both fit the same model, the factory one with its ball bar views.
        /// </summary>
        public int FullFullComp(CalDriveFileMeasurement[] dfms, CalDriveFileMeasurement[] dfmsOuter,
            CalDriveFileMeasurement[] dfmsFront, CalDriveFileMeasurement[] dfmsBack, int nBackPerView,
            TMapper mapper, CompOut compOut, int nMode, bool bSizeHarmonicsOnly)
        {
            List<CalDriveFile> views = Views(dfms, 0);
            views.AddRange(Views(dfmsOuter, 0));
            views.AddRange(Views(dfmsFront, 0));
            views.AddRange(Views(dfmsBack, nBackPerView));
            return Fit(views, mapper, bSizeHarmonicsOnly ? s_sizeHarmonics : TMapper.Names);
        }

        /// <summary>
        /// The residuals of the targets read on both faces through the mapper, as vectors (m):
        /// ptsFace the front minus the back point of each target, ptsRes the error of the distance
        /// between neighbouring targets of a view against their nominal distance (along the
        /// measured direction), ptsRot the same for the flying ball bar views (dfmsBack). Lists
        /// may be null. Returns CalcTooFewTargets when no target was read on both faces.
        /// </summary>
        public int ResidualPoints(List<CalDriveFileMeasurement> dfms, List<CalDriveFileMeasurement> dfmsOuter,
            List<CalDriveFileMeasurement> dfmsFront, List<CalDriveFileMeasurement> dfmsBack, TMapper mapper,
            AsiPoint3DCollection ptsRes, AsiPoint3DCollection ptsFace, AsiPoint3DCollection ptsRot)
        {
            List<CalDriveFileMeasurement>[] lists = { dfms, dfmsOuter, dfmsFront, dfmsBack };
            foreach (List<CalDriveFileMeasurement> list in lists)
            {
                if (list == null)
                    continue;
                AsiPoint3DCollection ptsDist = (list == dfmsBack) ? ptsRot : ptsRes;
                foreach (CalDriveFile view in Views(list.ToArray(), 0))
                {
                    // A view holds each front reading followed by its back reading.
                    MList<CalDriveFileMeasurement> li = view.Measurements;
                    for (int i = 0; i < li.Count; i += 2)
                    {
                        li[i].Calibrate(true, mapper);
                        li[i + 1].Calibrate(true, mapper);
                        ptsFace.Add(li[i].Point - li[i + 1].Point);
                        if (i == 0)
                            continue;
                        AsiPoint3D d = li[i].Point - li[i - 2].Point;
                        double len = li[i].Point.Distance(li[i - 2].Point);
                        double err = (len - li[i].PointNom.Distance(li[i - 2].PointNom)) / len;
                        ptsDist.Add(new AsiPoint3D(d.X * err, d.Y * err, d.Z * err));
                    }
                }
            }
            return ptsFace.Count > 0 ? 0 : CalcTooFewTargets;
        }

        /// <summary>
        /// Uncertainty of an offset told apart from a term proportional to range by readings at
        /// ranges r1 and r2 (infinite for equal ranges).
        /// </summary>
        private static double AngleModel(double r1, double r2)
        {
            return DANTH * r1 * r2 / Math.Abs(r2 - r1);
        }

        /// <summary>
        /// Index of the back reading (from index nFrom, below nTo) of the target of front reading
        /// i: the first one with its name and nominal point; -1 when there is none.
        /// </summary>
        private static int Partner(CalDriveFileMeasurement[] dfms, int i, int nFrom, int nTo)
        {
            if (!dfms[i].FrontSite)
                return -1;
            for (int k = nFrom; k < nTo; k++)
                if (!dfms[k].FrontSite && dfms[k].TargetName == dfms[i].TargetName
                    && dfms[k].PointNom.Distance(dfms[i].PointNom) < 1e-6)
                    return k;
            return -1;
        }

        /// <summary>
        /// Cuts the readings into views, one drive file each (a view ends where a front reading
        /// follows a back one, or after 2·nPerView readings when nPerView is given), holding copies
        /// of each front reading followed by its back reading. The back reading is taken in the
        /// head-flipped form the error model expects (elevation past the zenith), whichever form
        /// the list holds it in.
        /// </summary>
        private static List<CalDriveFile> Views(CalDriveFileMeasurement[] dfms, int nPerView)
        {
            List<CalDriveFile> views = new List<CalDriveFile>();
            int nStart = 0;
            for (int i = 1; i <= dfms.Length; i++)
            {
                bool bEnd = (i == dfms.Length) || (nPerView > 0 ? (i - nStart) == 2 * nPerView
                    : dfms[i].FrontSite && !dfms[i - 1].FrontSite);
                if (!bEnd)
                    continue;
                CalDriveFile view = new CalDriveFile();
                for (int k = nStart; k < i; k++)
                {
                    int nPartner = Partner(dfms, k, k + 1, i);
                    if (nPartner < 0)
                        continue;
                    CalDriveFileMeasurement back = new CalDriveFileMeasurement(dfms[nPartner]);
                    if (Math.Cos(back.El) > 0)
                        back.AER = back.AER.Flip();
                    view.Measurements.Add(new CalDriveFileMeasurement(dfms[k]));
                    view.Measurements.Add(back);
                }
                if (view.Measurements.Count > 0)
                    views.Add(view);
                nStart = i;
            }
            return views;
        }

        /// <summary>
        /// Solves the named parameters of the mapper from the views with the relative MCM solver
        /// and puts the solution into the mapper. Returns CalcTooFewTargets with fewer than two
        /// targets read on both faces.
        /// </summary>
        private static int Fit(List<CalDriveFile> views, TMapper mapper, string[] names)
        {
            int nPairs = 0;
            foreach (CalDriveFile view in views)
                nPairs += view.Measurements.Count / 2;
            if (nPairs < 2)
                return CalcTooFewTargets;

            CalibrationSolverRelativeMCM solver = new CalibrationSolverRelativeMCM(views);
            CalibrationRelativeMCMParameters parameters = new CalibrationRelativeMCMParameters(mapper, views);
            foreach (SolvingParameter p in parameters.SolvingParameters)
                p.ToBeSolved = Array.IndexOf(names, p.Name.Substring("Solve_".Length)) >= 0;
            double historyStart;
            if (!solver.Solve(parameters, new List<SolvingParameter>(), new List<double>(), out historyStart))
                return CalcTooFewTargets;
            solver.GetSolution(parameters, mapper);
            return 0;
        }

        /// <summary>
        /// Solves a·x = b for x by Gaussian elimination with partial pivoting; a and b are left
        /// unchanged. Returns 0, or 1 when a is singular (x is then left unchanged).
        /// </summary>
        public static int SysLinEq(double[,] a, double[] b, double[] x)
        {
            int n = b.Length;
            double[,] m = (double[,])a.Clone();
            double[] v = (double[])b.Clone();

            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < n; row++)
                    if (Math.Abs(m[row, col]) > Math.Abs(m[pivot, col]))
                        pivot = row;
                if (Math.Abs(m[pivot, col]) < 1e-300)
                    return 1;
                if (pivot != col)
                {
                    for (int k = 0; k < n; k++)
                    {
                        double t = m[col, k]; m[col, k] = m[pivot, k]; m[pivot, k] = t;
                    }
                    double tv = v[col]; v[col] = v[pivot]; v[pivot] = tv;
                }
                for (int row = col + 1; row < n; row++)
                {
                    double f = m[row, col] / m[col, col];
                    for (int k = col; k < n; k++)
                        m[row, k] -= f * m[col, k];
                    v[row] -= f * v[col];
                }
            }
            for (int row = n - 1; row >= 0; row--)
            {
                double s = v[row];
                for (int k = row + 1; k < n; k++)
                    s -= m[row, k] * x[k];
                x[row] = s / m[row, row];
            }
            return 0;
        }
    }

    /// <summary>
    /// Confidence of a calibration from its residuals.
    /// </summary>
    internal class CalibrationSolver
    {
        /// <summary>
        /// Confidence (0-100) from the residual vectors of ResidualPoints: the relative MCM
        /// solver's confidence that the residuals, all three sets together, are zero (100 for
        /// none left, 50 at an RMS of 50 µm; 0 without residuals).
        /// </summary>
        public static double ComputeConfidence(AsiPoint3DCollection ptsRes, AsiPoint3DCollection ptsFace, AsiPoint3DCollection ptsRot)
        {
            AsiPoint3DCollection residuals = new AsiPoint3DCollection();
            AsiPoint3DCollection zeros = new AsiPoint3DCollection();
            foreach (AsiPoint3DCollection pts in new AsiPoint3DCollection[] { ptsRes, ptsFace, ptsRot })
                foreach (AsiPoint3D p in pts)
                {
                    residuals.Add(p);
                    zeros.Add(new AsiPoint3D());
                }
            return CalibrationSolverRelativeMCM.ComputeConfidenceFSBS(residuals, zeros);
        }
    }
}
