/*
 * Stores a square matrix of doubles, copied on construction, with multiplication, in-place
 * Gauss-Jordan inversion and Jacobi eigen-decomposition. Inverse and Jacobi both work on a clone
 * of the elements. Inverse replaces the stored values only on success. Jacobi never changes them
 * and writes into arrays the caller supplies.
 */
using System;

namespace Ralronix.Core.Math
{
    /// <summary>
    /// A square n x n matrix with inversion and symmetric eigen-decomposition.
    /// </summary>
    public class Matrix
    {
        private int m_N;
        private double[,] m_E;

        /// <summary>
        /// Copies the first n x n elements of e.
        /// </summary>
        public Matrix(int n, double[,] e)
        {
            // e must be at least n x n or the copy throws IndexOutOfRangeException; extra rows and
            // columns are ignored.
            m_N = n;
            m_E = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    m_E[i, j] = e[i, j];
        }

        /// <summary>
        /// The 4 x 4 matrix of a transformation.
        /// </summary>
        public Matrix(Transformation3D trans)
        {
            m_N = 4;
            m_E = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    m_E[i, j] = trans.GetElement(i, j);
        }

        /// <summary>
        /// Element at (row, column), 0.0 out of range.
        /// </summary>
        public double GetElement(int row, int column)
        {
            if (row < 0 || row >= m_N || column < 0 || column >= m_N)
                return 0.0;
            return m_E[row, column];
        }

        /// <summary>
        /// The dimension n.
        /// </summary>
        public int GetRank()
        {
            return m_N;
        }

        /// <summary>
        /// Inverts the matrix in place (Gauss-Jordan with partial pivoting).
        /// </summary>
        /// <returns>0 for success, -1 for a singular matrix (left unchanged)</returns>
        public int Inverse()
        {
            int n = m_N;
            double[,] a = (double[,])m_E.Clone();
            double[,] inv = new double[n, n];
            for (int i = 0; i < n; i++)
                inv[i, i] = 1.0;

            for (int col = 0; col < n; col++)
            {
                // Partial pivoting: the row with the largest absolute value in this column, at or
                // below the diagonal, becomes the pivot. For [[0,1],[1,0]], column 0 picks row 1;
                // the swap makes a the identity and inv [[0,1],[1,0]], which is the inverse.
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                    if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col]))
                        pivot = r;
                // This threshold is absolute. Returning here, before m_E is replaced, leaves the
                // matrix unchanged.
                if (System.Math.Abs(a[pivot, col]) < 1.0e-300)
                    return -1;

                if (pivot != col)
                {
                    for (int j = 0; j < n; j++)
                    {
                        double t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t;
                        t = inv[col, j]; inv[col, j] = inv[pivot, j]; inv[pivot, j] = t;
                    }
                }

                double d = a[col, col];
                for (int j = 0; j < n; j++)
                {
                    a[col, j] /= d;
                    inv[col, j] /= d;
                }
                // Clearing this column from every other row, above and below, leaves a as the
                // identity after the last column, so inv then holds the inverse.
                for (int r = 0; r < n; r++)
                {
                    if (r == col || a[r, col] == 0.0)
                        continue;
                    double f = a[r, col];
                    for (int j = 0; j < n; j++)
                    {
                        a[r, j] -= f * a[col, j];
                        inv[r, j] -= f * inv[col, j];
                    }
                }
            }
            m_E = inv;
            return 0;
        }

        /// <summary>
        /// Eigenvalues and eigenvectors of the symmetric matrix by Jacobi rotations. Eigenvector
        /// k is column k of eigVecs. The matrix is not changed.
        /// </summary>
        /// <returns>0 for success, -1 if the rotations do not converge</returns>
        public int Jacobi(double[] eigVals, double[,] eigVecs)
        {
            int n = m_N;
            double[,] a = (double[,])m_E.Clone();
            // eigVecs starts as the identity and collects each rotation. The caller must pass
            // eigVals of length at least n and eigVecs of at least n x n.
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    eigVecs[i, j] = (i == j) ? 1.0 : 0.0;

            for (int sweep = 0; sweep < 50; sweep++)
            {
                // Sums the squares of the upper off-diagonal elements only, which relies on
                // symmetry. The test is absolute and is not scaled by the size of the elements.
                double off = 0.0;
                for (int p = 0; p < n - 1; p++)
                    for (int q = p + 1; q < n; q++)
                        off += a[p, q] * a[p, q];
                if (off < 1.0e-30)
                {
                    // Eigenvalues are the remaining diagonal elements in index order, not sorted.
                    for (int i = 0; i < n; i++)
                        eigVals[i] = a[i, i];
                    return 0;
                }

                for (int p = 0; p < n - 1; p++)
                {
                    for (int q = p + 1; q < n; q++)
                    {
                        if (a[p, q] == 0.0)
                            continue;
                        // rotation angle that zeroes a[p,q]
                        double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
                        double t = System.Math.Sign(theta) / (System.Math.Abs(theta) + System.Math.Sqrt(theta * theta + 1.0));
                        // Math.Sign(0) is 0, which would give no rotation when a[p,p] equals
                        // a[q,q]; t = 1 gives a 45 degree turn instead. For [[2,1],[1,2]], c = s =
                        // 1/sqrt(2) and the diagonal becomes 1 and 3.
                        if (theta == 0.0)
                            t = 1.0;
                        double c = 1.0 / System.Math.Sqrt(t * t + 1.0);
                        double s = t * c;

                        // The column update followed by the row update forms J^T A J, which keeps
                        // a symmetric. eigVecs is multiplied on the right by the same rotation.
                        for (int k = 0; k < n; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            a[k, p] = c * akp - s * akq;
                            a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < n; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk;
                            a[q, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < n; k++)
                        {
                            double vkp = eigVecs[k, p], vkq = eigVecs[k, q];
                            eigVecs[k, p] = c * vkp - s * vkq;
                            eigVecs[k, q] = s * vkp + c * vkq;
                        }
                    }
                }
            }
            // Reached after 50 sweeps without convergence; eigVals is then left unfilled.
            return -1;
        }

        public static Matrix operator *(Matrix m1, Matrix m2)
        {
            // The size comes from m1, so m2 must be at least as large. The constructor copies the
            // product again.
            int n = m1.m_N;
            double[,] e = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    for (int k = 0; k < n; k++)
                        e[i, j] += m1.m_E[i, k] * m2.m_E[k, j];
            return new Matrix(n, e);
        }
    }
}
