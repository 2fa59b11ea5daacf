using System;
using System.Collections.Generic;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// Steps of the compensation calculation; each returns 0 when it succeeds. The compensation
    /// model itself (the x0/y0, d2/cm pair selection and the full parameter fit) is not part of
    /// this code base: those steps return CalcModelNotAvailable, so PerformCalcs reports that
    /// status and writes no parameters.
    /// </summary>
    internal class CalCalc
    {
        /// <summary>Status of a step whose compensation model is not available.</summary>
        public const int CalcModelNotAvailable = 100;

        public int Evaluate_x0y0(CalDriveFileMeasurement[] dfms, int nMiddle, object reserved, CompOut compOut)
        {
            return CalcModelNotAvailable;
        }

        public int QuickCompInsertion(CalDriveFileMeasurement[] dfms, TMapper mapper, CompOut compOut)
        {
            return CalcModelNotAvailable;
        }

        public int SelectPair_d2cm(CalDriveFileMeasurement[] dfmsOuter, CalDriveFileMeasurement[] dfmsInner, CompOut compOut, bool bCm)
        {
            return CalcModelNotAvailable;
        }

        public int FullFullComp(CalDriveFileMeasurement[] dfms, CalDriveFileMeasurement[] dfmsOuter,
            CalDriveFileMeasurement[] dfmsFront, CalDriveFileMeasurement[] dfmsBack, int nBackPerView,
            TMapper mapper, CompOut compOut, int nMode, bool bSizeHarmonicsOnly)
        {
            return CalcModelNotAvailable;
        }

        public int ResidualPoints(List<CalDriveFileMeasurement> dfms, List<CalDriveFileMeasurement> dfmsOuter,
            List<CalDriveFileMeasurement> dfmsFront, List<CalDriveFileMeasurement> dfmsBack, TMapper mapper,
            AsiPoint3DCollection ptsRes, AsiPoint3DCollection ptsFace, AsiPoint3DCollection ptsRot)
        {
            return CalcModelNotAvailable;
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
    /// Confidence of a calibration from its residuals. Its model is not part of this code base.
    /// </summary>
    internal class CalibrationSolver
    {
        public static double ComputeConfidence(AsiPoint3DCollection ptsRes, AsiPoint3DCollection ptsFace, AsiPoint3DCollection ptsRot)
        {
            throw new NotSupportedException("The calibration confidence model is not available.");
        }
    }
}
