/*
 * A dense matrix of doubles held in a fixed-shape two-dimensional array, with a bounds-checked
 * indexer, helpers that fill or extract rows and columns from vectors, element-wise and product
 * arithmetic, and three linear solvers. Arithmetic methods build new matrices and report shape
 * mismatches by returning null, while setters and FastMultiply throw IndexOutOfRangeException
 * instead. Solve copies the matrix, factors the copy with LUdecomp and overwrites the caller's
 * vector through LUbackSub, and Inverse calls Solve once per identity column. SvdSolve copies the
 * matrix into U, lets Svd decompose it in place, zeroes small singular values, then uses
 * SvdBackSub for the solution and SvdCalcCovariance for the covariance. SolveQrDecomposition runs
 * a Householder QR on a copy and back-substitutes every right-hand-side column.
 */
using System;

namespace Ralronix.CLR.MathLibCS
{
    [Serializable]
    public class AsiMatrix : ICloneable
    {
        #region Variables and Properties

        /// <summary>
        /// Storage indexed [row, col]. Its lengths are the shape reported by NbRows and NbCols, and
        /// only the constructors assign it, so a matrix never changes shape after it is built.
        /// </summary>
        internal double[,] _dubs;

        public int NbRows { get { return _dubs.GetLength(0); } }

        public int NbCols { get { return _dubs.GetLength(1); } }

        /// <summary>
        /// Both indices are checked against the array lengths before access, so a negative or
        /// too-large index throws IndexOutOfRangeException. Methods that touch _dubs directly skip
        /// this check and rely on the array's own bounds check.
        /// </summary>
        public double this[int row, int col]
        {
            get
            {
                if ((row >= 0) && (row < _dubs.GetLength(0)) && (col >= 0) && (col < _dubs.GetLength(1)))
                    return _dubs[row, col];
                else
                    throw new IndexOutOfRangeException();
            }
            set
            {
                if ((row >= 0) && (row < _dubs.GetLength(0)) && (col >= 0) && (col < _dubs.GetLength(1)))
                    _dubs[row, col] = value;
                else
                    throw new IndexOutOfRangeException();
            }
        }

        #endregion
        
        #region Constructors

        public AsiMatrix(int rows, int cols)
        {
            // A negative size makes this allocation throw. A zero size gives an empty matrix on
            // which every loop below does nothing.
            _dubs = new double[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    _dubs[i, j] = 0.0;
        }

        public AsiMatrix(AsiMatrix m)
        {
            // Copies every element one by one, so later writes to either matrix do not show up in
            // the other.
            int nbRows = m._dubs.GetLength(0);
            int nbCols = m._dubs.GetLength(1);
            _dubs = new double[nbRows, nbCols];
            for (int i = 0; i < nbRows; i++)
            {
                for (int j = 0; j < nbCols; j++)
                {
                    _dubs[i, j] = m._dubs[i, j];
                }
            }
        }

        public AsiMatrix()       // for serializing, constructs a 3x3
        {
            int rows = 3;
            int cols = 3;
            _dubs = new double[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    _dubs[i, j] = 0.0;
        
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only for matrices with exactly three columns: I, J and K go into columns 0, 1 and 2 of
        /// the row. For example, on a 4x3 matrix, SetRow(2, (1,2,3)) sets [2,0]=1, [2,1]=2 and
        /// [2,2]=3. Any other shape throws IndexOutOfRangeException.
        /// </summary>
        public void SetRow(int row, AsiVector3D vec)
        {
            int nbCols = 3;
            if ((row >= 0) && (row < _dubs.GetLength(0)) && (nbCols == _dubs.GetLength(1)))
            {
                _dubs[row, 0] = vec.I;
                _dubs[row, 1] = vec.J;
                _dubs[row, 2] = vec.K;
            }
            else
                throw new IndexOutOfRangeException();
         
        }

        /// <summary>
        /// Writes I, J and K into rows 0, 1 and 2 of the given column, and throws
        /// IndexOutOfRangeException when the guard fails.
        /// </summary>
        public void SetColumn(int column, AsiVector3D vec)
        {
            int nbCols = 3;
            if ((column >= 0) && (column < _dubs.GetLength(0)) && (nbCols == _dubs.GetLength(1)))
            {
                _dubs[0, column] = vec.I;
                _dubs[1, column] = vec.J;
                _dubs[2, column] = vec.K;
            }
            else
                throw new IndexOutOfRangeException();
        }

        public void SetRow(int row, AsiVectorN vec)
        {
            // The vector's dimension must equal the column count. Element k goes to column k, and
            // a failed check throws before anything is written.
            if ((row >= 0) && (row < _dubs.GetLength(0)) && (vec.Dimension == _dubs.GetLength(1)))
            {
                for (int k = 0; k < vec.Dimension; k++)
                {
                    _dubs[row, k] = vec[k];
                }
            }
            else
                throw new IndexOutOfRangeException();
        }
      
        //modifies the index
        public void AssignPartOfCol(ref int index, int col, AsiVectorN v)
        {
            // Copies v into column col starting at row index, then moves index past the copied
            // block, so repeated calls stack vectors down one column. The block fits when its last
            // row, index + length - 1, is below the row count. Example: with 6 rows, index 2 and
            // length 3, the test is 6 > 4, rows 2 to 4 are written and index becomes 5. When the
            // block does not fit, nothing is written and index is left unchanged, with no
            // exception, so the caller only notices through index.
            int lengthOfCol = v._dubs.Length;
            int nbRows = this._dubs.GetLength(0);
            bool bFit = (nbRows > (index + lengthOfCol - 1));

            if (bFit)
            {
                int k;
                for (k = 0; k < v._dubs.Length; k++)
                {
                    this._dubs[k + index, col] = v._dubs[k];
                }
                index = index + k;
            }
        }

        public void AssignCol(int col, AsiVectorN v)
        {
            // The dimension must equal the row count. Writes go through the indexer, so for a
            // non-empty vector an invalid col throws on the first write, before any element has
            // changed.
            if (NbRows != v.Dimension)
                throw new IndexOutOfRangeException(String.Format("Matrix # rows={0}, vector dimension={1}",NbRows,v.Dimension));
            for (int i = 0; i < v.Dimension; i++)
                this[i, col] = v[i];
        }

        public AsiVectorN ExtractCol(int column)
        {
            // Only the upper bound is tested here. A negative column throws from the indexer on
            // the first read. The result has NbRows elements.
            if (column >= NbCols)
                throw new IndexOutOfRangeException();
            AsiVectorN v = new AsiVectorN(NbRows);
            for (int i = 0; i < v.Dimension; i++)
                v[i] = this[i, column];
            return v;
        }

        public void AssignPartOfRow(int rowIndex, ref int index, AsiVectorN v)
        {
            // The row counterpart of AssignPartOfCol: v goes into row rowIndex starting at column
            // index, and index then moves past it. Example: with 5 columns, index 1 and length 4,
            // the test is 5 > 4, columns 1 to 4 are filled and index becomes 5. A block that does
            // not fit is silently skipped.
            int length = v._dubs.Length;
            int nbCols = this._dubs.GetLength(1);
            bool bFit = (nbCols > (index + length - 1));

            if (bFit)
            {
                int k;
                for (k = 0; k < length; k++)
                {
                    this._dubs[rowIndex, k+index] = v._dubs[k];
                }
                index = index + k;
            }
        
        }

        public void AssignRow(int row, AsiVectorN v)
        {
            // The dimension must equal the column count. Writes go through the indexer, so an
            // invalid row throws on the first write.
            if (NbCols != v.Dimension)
                throw new IndexOutOfRangeException(String.Format("Matrix # cols={0}, vector dimension={1}", NbCols, v.Dimension));
            for (int i = 0; i < v.Dimension; i++)
                this[row, i] = v[i];
        }

        public AsiVectorN ExtractRow(int row)
        {
            // Returns a new vector of NbCols elements. A negative row is caught by the indexer
            // rather than by this test.
            if (row >= NbRows)
                throw new IndexOutOfRangeException();
            AsiVectorN v = new AsiVectorN(NbCols);
            for (int i = 0; i < v.Dimension; i++)
                v[i] = this[row, i];
            return v;
        }



        public double DotRow(int row, AsiVector3D vec)
        {
            // Needs exactly three columns. Returns row·(I,J,K); for example, row (1,2,3) with
            // vector (4,5,6) gives 4+10+18 = 32.
            int nbCols = 3;
            double dot = 0.0;
            if ((row >= 0) && (row < _dubs.GetLength(0)) && (nbCols == _dubs.GetLength(1)))
            {
                    dot = dot + (_dubs[row, 0] * vec.I);
                    dot = dot + (_dubs[row, 1] * vec.J);
                    dot = dot + (_dubs[row, 2] * vec.K);
            }
            else
                throw new IndexOutOfRangeException();

            return dot;
        }

        public AsiMatrix Transpose()
        {
            // Returns a new matrix of the swapped shape and leaves this unchanged. For a 2x3
            // input, the element at [0,2] ends up at [2,0] of the 3x2 result.
            int nbRows = this.NbRows;
            int nbCols = this.NbCols;
            AsiMatrix tpMatrix = new AsiMatrix(nbCols, nbRows);
            for (int i = 0; i < nbRows; i++)
            {
                for (int j = 0; j < nbCols; j++)
                {
                    tpMatrix._dubs[j, i] = this._dubs[i, j];
                }
            }
            return tpMatrix;
        }

        /// <summary>
        /// Builds the inverse by solving against each identity column and transposing, because each
        /// column is stored as a row of invMatrix. Returns null when a solve fails, as it does for
        /// a singular or non-square matrix.
        /// </summary>
        public AsiMatrix Inverse()
        {
            int m = this._dubs.GetLength(0);
            int n = this._dubs.GetLength(1);
            AsiMatrix invMatrix;

            // For a 1x1 matrix this returns the reciprocal of the element.
            if (m == 1 && n == 1)
            {
                invMatrix = new AsiMatrix(1, 1);
                invMatrix._dubs[0, 0] = 1.0 / this._dubs[0, 0];
                return invMatrix;
            }
            invMatrix = new AsiMatrix(m, n);
            invMatrix.SetIdentity();

            for (int j = 0; j < m; j++)
            {
                // Row j of the identity is the unit vector e_j. It is copied because Solve
                // overwrites its argument with the solution.
                AsiVectorN rowVector = new AsiVectorN(n);
                for (int k = 0; k < n; k++)
                    rowVector[k] = invMatrix._dubs[j, k];

                // Solve factors its own copy of this each time, so this stays intact between
                // iterations. On success rowVector holds x with this·x = e_j, which is column j of
                // the inverse.
                if (this.Solve(rowVector))
                    for (int k = 0; k < n; k++)
                        invMatrix._dubs[j, k] = rowVector[k];
                else
                    return null;
            }
            return invMatrix.Transpose();
        }

        /// <summary>
        /// Resets every element to 0 and keeps the shape.
        /// </summary>
        public void ZeroFill()
        {
            for (int i = 0; i < _dubs.GetLength(0); i++)
            {
                for (int j = 0; j < _dubs.GetLength(1); j++)
                {
                    _dubs[i, j] = 0.0;
                }
            }
        }

        /// <summary>
        /// Puts 1 where row equals column and 0 elsewhere. A non-square shape is allowed; for
        /// example, a 2x3 matrix becomes [[1,0,0],[0,1,0]].
        /// </summary>
        public void SetIdentity()
        {
            for (int i = 0; i < _dubs.GetLength(0); i++)
            {
                for (int j = 0; j < _dubs.GetLength(1); j++)
                {
                    _dubs[i, j] = (i == j) ? 1.0 : 0.0;
                }
            }
        }

        public AsiVectorN Multiply(AsiVectorN v)
        {
            // Computes the matrix-vector product. It returns null, rather than throwing, when the
            // column count differs from v's dimension. The result has one element per row; for
            // example, [[1,2],[3,4]] times (1,1) gives (3,7).
            int row = this._dubs.GetLength(0);
            int col = this._dubs.GetLength(1);
            AsiVectorN vecRes = null;
            if (col == v.Dimension)
            {
                vecRes = new AsiVectorN(row);
                for (int i = 0; i < row; i++)
                {
                    for (int j = 0; j < col; j++)
                    {
                        vecRes._dubs[i] += _dubs[i,j] * v._dubs[j];
                    }
                }
            }
            return vecRes;
        }
        #region Operators
        public AsiMatrix Minus(AsiMatrix m)
        {
            // Returns null unless both shapes match exactly. The result is a new matrix, and
            // neither operand is changed.
            if ((m.NbCols != NbCols) || (m.NbRows != NbRows))
                return null;
            AsiMatrix res = new AsiMatrix(NbRows, NbCols);
            for (int i = 0; i < NbRows; i++)
                for (int j = 0; j < NbCols; j++)
                    res[i, j] = this[i, j] - m[i, j];
            return res;
        }

        public AsiMatrix Plus(AsiMatrix m)
        {
            // Same shape rule as Minus: null on any mismatch, otherwise a new matrix holding the
            // element-wise sum.
            if ((m.NbCols != NbCols) || (m.NbRows != NbRows))
                return null;
            AsiMatrix res = new AsiMatrix(NbRows, NbCols);
            for (int i = 0; i < NbRows; i++)
                for (int j = 0; j < NbCols; j++)
                    res[i, j] = this[i, j] + m[i, j];
            return res;
        }

        public AsiMatrix Minus(AsiVectorN v)
        {
            // Treats this as a column vector, so it needs exactly one column and as many rows as v
            // has elements. Anything else returns null.
            if ((v.Dimension != NbRows) || (NbCols != 1))
                return null;
            AsiMatrix res = new AsiMatrix(NbRows, 1);
            for (int i = 0; i < NbRows; i++)
                res[i, 0] = this[i, 0] - v[i];
            return res;
        }

        public AsiMatrix Plus(AsiVectorN v)
        {
            // Same rule as Minus(AsiVectorN): a one-column matrix of matching height, otherwise
            // null.
            if ((v.Dimension != NbRows) || (NbCols != 1))
                return null;
            AsiMatrix res = new AsiMatrix(NbRows, 1);
            for (int i = 0; i < NbRows; i++)
                res[i, 0] = this[i, 0] + v[i];
            return res;
        }

        public AsiMatrix ScalarMultiply(double s)
        {
            // Only NaN is rejected and gives null. Infinite factors are multiplied through.
            if (Double.IsNaN(s))
                return null;
            AsiMatrix res = new AsiMatrix(NbRows, NbCols);
            for (int i = 0; i < NbRows; i++)
                for (int j = 0; j < NbCols; j++)
                    res[i, j] = this[i, j] * s;
            return res;
        }

        public AsiMatrix Multiply(AsiMatrix m)
        {
            // Computes the standard product of this (r x n) and m (n x c), giving a new r x c
            // matrix. Example: 2x3 times 3x4 gives 2x4. Inner sizes that differ give null.
            int thisNbRows = this._dubs.GetLength(0);
            int thisNbCols = this._dubs.GetLength(1);
            int otherNbRows = m._dubs.GetLength(0);
            int otherNbCols = m._dubs.GetLength(1);
            AsiMatrix resMatrix = null;
            if (thisNbCols == otherNbRows)
            {

                // The constructor fills the result with zeros, which the += accumulation below
                // depends on.
                resMatrix = new AsiMatrix(thisNbRows, otherNbCols);
                for (int i = 0; i < thisNbRows; i++)
                {
                    for (int j = 0; j < otherNbCols; j++)
                    {
                        for (int k = 0; k < thisNbCols; k++)
                            resMatrix._dubs[i, j] += _dubs[i, k] * m._dubs[k, j];
                    }
                }
 
            }
            return resMatrix;
        }

        public void FastMultiply(AsiMatrix m1, AsiMatrix m2)
        {
            // Writes m1·m2 into this without allocating, so this must already have m1's row count
            // and m2's column count. The Equals tests reject this being the same object as either
            // operand (object.Equals compares references unless overridden). Otherwise zeroing
            // this[i,j] would wipe operand entries that later terms still need.
            int m1Col = m1.NbCols;
            int m1Row = m1.NbRows;
            int m2Col = m2.NbCols;
            int m2Row = m2.NbRows;

            if ((m1Col == m2Row) && (m1Row == this.NbRows) && (m2Col == this.NbCols) && (!this.Equals(m1)) && (!this.Equals(m2)))
            {
                for (int i = 0; i < m1Row; i++)
                {
                    for (int j = 0; j < m2Col; j++)
                    {
                        // This still holds old values, so each entry is reset before it is
                        // accumulated.
                        this._dubs[i, j] = 0;
                        for (int k = 0; k < m1Col; k++)
                            this._dubs[i, j] += m1._dubs[i, k] * m2._dubs[k, j];
                    }

                }

            }
            else
                throw new IndexOutOfRangeException();
        }
        #endregion
        #region Solvers/Decompositions
        public bool Solve(AsiVectorN v)
        {
            // Solves this·x = v for a square matrix and overwrites v with x. It returns false,
            // leaving v untouched, when v is null, the matrix is not square, the sizes differ, or
            // the LU factorization finds a zero row or zero pivot.
            int m = this._dubs.GetLength(0);
            int n = this._dubs.GetLength(1);

            if ((v == null) || (m != n) || (v._dubs.Length != m))
                return false;

            if (m == 1) //trivial case
            {
                v._dubs[0] /= this._dubs[0, 0];
                return true;
            }
            // LUdecomp overwrites its array with the factors, so it works on this copy and this
            // itself is not modified.
            double[,] matrix = new double[m, n]; // to prevent getting garbage out

            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                    matrix[i, j] = this._dubs[i, j];

            // indx receives, for each column, the row swapped into the pivot position, and
            // LUbackSub replays those swaps on v.
            int[] indx = new int[m];

            bool bDecomp = false;
            bDecomp = LUdecomp(matrix, indx);
            if (bDecomp)
            {
                LUbackSub(matrix, indx, v);
            }
            return bDecomp;
        }

        private bool LUdecomp(double[,] a, int[] indx)
        {
            // Crout factorization with scaled partial pivoting. On success a holds L below the
            // diagonal (its unit diagonal is not stored) and U on and above it, for the
            // row-permuted matrix. It returns false when a row is entirely zero or a pivot comes
            // out exactly zero.
            int n = indx.GetLength(0);
            if (a.GetLength(0) != n)
                return false;

            int imax = 0;
            double sum;
            int k, i, j;
            double dum, max, big, factor;
            double[] vv = new double[n];
            
            factor = 1.0;


            // vv[i] is 1 over the largest magnitude in row i, so pivots are compared relative to
            // their row's size. Example: for row (2,-8,4), big is 8 and vv[i] is 0.125.
            for (i = 0; i < n; i++)
            {
                big = 0.0;

                for (j = 0; j < n; j++)
                    if ((max = Math.Abs(a[i, j])) > big)
                        big = max;
                if (big == 0.0)
                    return false;
                vv[i] = 1.0 / big; // Save the scaling .
            }

            for (j = 0; j < n; j++)
            {
                // Finishes column j of U above the diagonal, using the L and U entries from
                // earlier columns.
                for (i = 0; i < j; i++)
                {
                    sum = a[i, j];

                    for (k = 0; k < i; k++)
                        sum = sum - a[i, k] * a[k, j];

                    a[i, j] = sum;
                }

                big = 0.0;

                // Computes the diagonal and sub-diagonal entries of column j (not yet divided by
                // the pivot) and tracks the row with the largest scaled magnitude. Because the
                // test is >=, a tie goes to the later row.
                for (i = j; i < n; i++)
                {
                    sum = a[i, j];

                    for (k = 0; k < j; k++)
                        sum = sum - a[i, k] * a[k, j];

                    a[i, j] = sum;


                    if ((dum = vv[i] * Math.Abs(sum)) >= big)
                    {
                        big = dum;
                        imax = i;
                    }
                }

                // Swaps whole rows, including the L entries already built, and moves the scale
                // factor with the row so later pivot tests stay correct.
                if (j != imax)
                {
                    for (k = 0; k < n; k++)
                    {
                        dum = a[imax, k];
                        a[imax, k] = a[j, k];
                        a[j, k] = dum;
                    }

                    factor = -factor;
                    vv[imax] = vv[j];
                }

                // imax is never below j, so every recorded swap moves a value to the current row
                // or a later one.
                indx[j] = imax;

                if (a[j, j] == 0.0)
                    return false;

                if (j != n)
                {
                    // Divides the entries below the pivot by it, turning them into L's
                    // multipliers.
                    dum = 1 / a[j, j];

                    for (i = j + 1; i < n; i++)
                        a[i, j] = a[i, j] * dum;
                }
            }
            return true;
        }

        private void LUbackSub(double[,] a, int[] indx, AsiVectorN b)
        {
            // Forward substitution with L, applying the recorded row swaps as it goes, then back
            // substitution with U; the result replaces b. On a size mismatch it returns without
            // touching b.
            int n = indx.GetLength(0);
            if ((a.GetLength(0) != n) || (b._dubs.Length != n))
                return;

            int i;
            // ii becomes the index of the first nonzero entry of the permuted b, so the forward
            // sums skip the leading zeros. It stays -1 while every entry seen so far is zero.
            int ii = -1;

            for (i = 0; i < n; i++)
            {
                // The value at b[ip] is taken for row i, and b[i] is parked at ip. Since ip is at
                // least i, that slot is handled in a later iteration.
                int ip = indx[i];
                double sum = b._dubs[ip];
                b._dubs[ip] = b._dubs[i];

                if (ii > -1)
                { 
                    for (int j = ii; j <= i - 1; j++)
                    {
                        sum = sum - a[i, j] * b._dubs[j];
                    }
                }
                else if (sum != 0.0)
                    ii = i;

                b._dubs[i] = sum;
            }

            // Back substitution runs from the last row upward and divides by U's diagonal, which
            // LUdecomp has already checked is nonzero.
            for (i = n - 1; i >= 0; i--)
            {
                double sum = b._dubs[i];

                for (int j = i + 1; j < n; j++)
                {
                    sum = sum - a[i, j] * b._dubs[j];
                }

                b._dubs[i] = sum / a[i, i];
            }
        }

        // Singular value decomposition backsubstitution solver
        public bool SvdSolve(AsiVectorN b, AsiVectorN x, ref double condNumber)
        {
            // must be square
            AsiMatrix covariance = new AsiMatrix(this._dubs.GetLength(1), this._dubs.GetLength(1));
            // Uses solveEvenIfSingular true and a relative cutoff of 1e-12. The covariance is
            // computed into a local cols x cols matrix that is then dropped.
            return SvdSolve(b, x, ref condNumber, covariance, true, 1E-12);
        }
        /// <summary>
        /// Finds x that minimises |this·x - b|, using singular value decomposition. b must have one
        /// element per row and x one per column; otherwise it returns false with x unchanged.
        /// covariance must hold at least cols x cols elements.
        /// </summary>
        public bool SvdSolve(AsiVectorN b, AsiVectorN x, ref double condNumber, AsiMatrix covariance, bool solveEvenIfSingular, double singValuePrecMult)
        {
            int j;

            int rows = this._dubs.GetLength(0);
            int cols = this._dubs.GetLength(1);

            // check arguments
            if (rows != b._dubs.Length || cols != x._dubs.Length)
                return false;

            // Create copies to prevent getting garbage out
            AsiMatrix u = new AsiMatrix(this);           // U, decomposition matrix
            // Svd demands exactly cols singular values and a cols x cols V, and throws otherwise.
            AsiVectorN singular = new AsiVectorN(cols);  // holds the singular values
            AsiMatrix v = new AsiMatrix(cols, cols);     // V, the square decomposition matrix

            // From here on, every false return leaves x all zeros.
            x.ZeroFill();
            if (!Svd(u, singular, v))
            {
                condNumber = -1.0; 
                return false;
            }

            // find max and min singular values
            double wmax, wmin;
            // The extremes come from the singular values as Svd returns them, before any are
            // discarded below.
            wmax = wmin = singular._dubs[0];
            for (j = 0; j < singular._dubs.Length; j++)
            {
                if (singular._dubs[j] > wmax)
                    wmax = singular._dubs[j];
                if (singular._dubs[j] < wmin)
                    wmin = singular._dubs[j];
            }
            bool foundZeroSingularValue = false;

            // Reject values
            for (j = 0; j < cols; j++)
            {
                double singValue = singular._dubs[j];
                // The cutoff is relative to the largest value. Example: with wmax 5 and a
                // multiplier of 1e-12, any value below 5e-12 is set to zero. Setting wmin to 0
                // means condNumber comes out as -1 whenever anything is discarded.
                double singMax = wmax * singValuePrecMult;

                if (singValue < singMax)
                {
                    singular._dubs[j] = 0.0; // no contribution of this column to solution
                    wmin = 0.0;
                    if (foundZeroSingularValue == false)
                        foundZeroSingularValue = true;

                }
            }
            if (foundZeroSingularValue && (!solveEvenIfSingular))
            {
                condNumber = -1.0;
                return false;
            }

            // Zeroed singular values are skipped in the back substitution, so their directions add
            // nothing to x and the result is the pseudo-inverse solution.
            SvdBackSub(u, singular, v, b, x);

            // The condition number of this is the ratio of the max and min singular values.
            condNumber = (wmin == 0.0) ? -1.0 : wmax / wmin;

            // Uses the thresholded singular values, so the discarded directions add nothing to the
            // covariance either.
            SvdCalcCovariance(v, singular, covariance);

            return true;
        }
        public bool Svd(AsiMatrix a, AsiVectorN singular, AsiMatrix v)
        {
            // Golub-Reinsch singular value decomposition. It overwrites a with U and fills
            // singular with W and v with V, so the original a equals U·diag(W)·Vᵀ. It returns
            // false only when the diagonalization fails to converge.
            int rows = a._dubs.GetLength(0);
            int cols = a._dubs.GetLength(1);

            // The NaN test is CheckValidity on this, not on a. Wrong sizes or NaN elements throw a
            // plain Exception instead of returning false.
            if (singular._dubs.Length != cols || v._dubs.GetLength(0) != cols || v.NbCols != cols || !CheckValidity())
                throw new Exception("Invalid Matrix elements passed to the Solver!!");

            int flag, i, its;
            int j, jj, k;
            int l = 0;
            int nm = 0;
            double c, f, h, s, x, y, z;
            double anorm = 0.0;
            double g = 0.0;
            double scale = 0.0;
            double temp;
            // rv1 holds the superdiagonal of the bidiagonal form as the reduction builds it.
            AsiVectorN rv1 = new AsiVectorN(cols);

            // Householder reduction to bidiagonal form
            for (i = 0; i < cols; i++)
            {
                l = i + 1;
                // Stores the superdiagonal produced by the previous iteration's row reflection. On
                // the first pass scale and g are both 0, so rv1[0] starts at 0.
                rv1._dubs[i] = scale * g;
                g = s = scale = 0.0;

                if (i < rows)
                {
                    // The column is scaled by the sum of its absolute values before squaring,
                    // which keeps the squares in range. An all-zero column is left as it is and
                    // gives a zero singular value.
                    for (k = i; k < rows; k++)
                        scale += Math.Abs(a._dubs[k, i]);

                    if (scale != 0.0)
                    {
                        for (k = i; k < rows; k++)
                        {
                            a._dubs[k, i] = (a._dubs[k, i] / scale);
                            s += a._dubs[k, i] * a._dubs[k, i];
                        }
                        f = a._dubs[i, i];
                        // g takes the sign opposite to f, so f - g adds two magnitudes instead of
                        // cancelling.
                        g = -((f >= 0.0) ? Math.Abs(Math.Sqrt(s)) : -Math.Abs(Math.Sqrt(s)));
                        h = f * g - s;
                        a._dubs[i, i] = f - g;

                        // Applies the column reflection to every column to the right.
                        for (j = l; j < cols; j++)
                        {
                            s = 0.0;
                            for (k = i; k < rows; k++)
                                s += a._dubs[k, i] * a._dubs[k, j];
                            f = s / h;
                            for (k = i; k < rows; k++)
                                a._dubs[k, j] += f * a._dubs[k, i];
                        }
                        for (k = i; k < rows; k++)
                            a._dubs[k, i] = (a._dubs[k, i] * scale);
                    }
                }

                // The diagonal entry of the bidiagonal form. The next block produces the
                // superdiagonal entry that rv1 picks up on the following pass.
                singular._dubs[i] = (scale * g);
                g = s = scale = 0.0;

                // The row reflection clears row i to the right of the superdiagonal. It is skipped
                // for the last column, where there is nothing to clear.
                if (i < rows && i != (cols - 1))
                {
                    for (k = l; k < cols; k++)
                        scale += Math.Abs(a._dubs[i, k]);

                    if (scale != 0.0)
                    {
                        for (k = l; k < cols; k++)
                        {
                            a._dubs[i, k] = (a._dubs[i, k] / scale);
                            s += a._dubs[i, k] * a._dubs[i, k];
                        }

                        f = a._dubs[i, l];
                        g = -((f >= 0.0) ? Math.Abs(Math.Sqrt(s)) : -Math.Abs(Math.Sqrt(s)));
                        h = f * g - s;
                        a._dubs[i, l] = f - g;
                        for (k = l; k < cols; k++)
                        {
                            rv1._dubs[k] = a._dubs[i, k] / h;
                        }
                        for (j = l; j < rows; j++)
                        {
                            s = 0.0;
                            for (k = l; k < cols; k++)
                                s += a._dubs[j, k] * a._dubs[i, k];
                            for (k = l; k < cols; k++)
                                a._dubs[j, k] += s * rv1._dubs[k];
                        }
                        for (k = l; k < cols; k++)
                        {
                            a._dubs[i, k] = (a._dubs[i, k] * scale);
                        }
                    }
                }
                // anorm is the largest |w_i| + |rv1_i|. Later tests treat a value as negligible
                // when adding it to anorm leaves anorm unchanged.
                temp = Math.Abs(singular._dubs[i]) + Math.Abs(rv1._dubs[i]);
                anorm = (anorm > temp) ? anorm : temp;
            }

            // accumulation of right-hand transformations
            for (i = (cols - 1); i >= 0; i--)
            {
                if (i < (cols - 1))
                {
                    // Builds the columns of V from the row Householder vectors stored in a. g here
                    // is the rv1 value carried over from the previous, higher i.
                    if (g != 0.0)
                    {
                        for (j = l; j < cols; j++)
                        {
                            v._dubs[j,i] = ((a._dubs[i, j] / a._dubs[i, l]) / g);
                        }
                        for (j = l; j < cols; j++)
                        {
                            s = 0.0;
                            for (k = l; k < cols; k++)
                                s += a._dubs[i, k] * v._dubs[k,j];
                            for (k = l; k < cols; k++)
                                v._dubs[k,j] += s * v._dubs[k,i];
                        }
                    }
                    for (j = l; j < cols; j++)
                    {
                        v._dubs[i, j] = v._dubs[j, i] = 0.0;
                    }
                }
                // Each pass finishes row and column i of V as part of an orthogonal matrix, with 1
                // on the diagonal.
                v._dubs[i, i] = 1.0;
                g = rv1._dubs[i];
                l = i;
            }

            // accumulation of left-hand transformations
            for (i = (((rows - 1) < (cols - 1)) ? (rows - 1) : (cols - 1)); i >= 0; i--)
            {
                // Runs down from min(rows, cols) - 1 and turns the stored column vectors in a into
                // U in place.
                l = i + 1;
                g = singular._dubs[i];
                if (i < cols - 1)
                {
                    for (j = l; j < cols; j++)
                        a._dubs[i, j] = 0.0;
                }
                // For a nonzero singular value, the column is scaled by its reciprocal. For a zero
                // one, the column is cleared before the 1 is added to its diagonal.
                if (g != 0.0)
                {
                    g = 1.0 / g;
                    if (i != cols - 1)
                    {
                        for (j = l; j < cols; j++)
                        {
                            s = 0.0;

                            for (k = l; k < rows; k++)
                                s += a._dubs[k, i] * a._dubs[k, j];
                            f = (s / a._dubs[i, i]) * g;
                            for (k = i; k < rows; k++)
                                a._dubs[k, j] = a._dubs[k, j] + f * a._dubs[k, i];
                        }
                    }
                    for (j = i; j < rows; j++)
                        a._dubs[j, i] = a._dubs[j, i] * g;
                }
                else
                {
                    for (j = i; j < rows; j++)
                        a._dubs[j, i] = 0.0;
                }
                // Adding 1 to the diagonal completes column i of the accumulated transformation.
                ++a._dubs[i, i];
            }
            // diagonalization of the bidiagonal form
            for (k = (cols - 1); k >= 0; k--)
            { // loop over singulars
                // Each singular value gets up to 30 shifted QR sweeps.
                for (its = 0; its < 30; its++)
                {// loop over allowed iterations
                    flag = 1;
                    // Looks for a split, either a negligible superdiagonal rv1[l] or a negligible
                    // diagonal w[nm] just above it. flag = 0 records the first kind.
                    for (l = k; l >= 0; l--)
                    {// test for splitting
                        nm = l - 1;
                        if ((Math.Abs(rv1._dubs[l]) + anorm) == anorm)
                        {
                            flag = 0;
                            break;
                        }
                        if ((Math.Abs(singular._dubs[nm]) + anorm) == anorm)
                            break;
                    }

                    // A negligible w[nm] is handled by chasing rv1 away with Givens rotations,
                    // which also rotate columns nm and i of U.
                    if (flag != 0)
                    {
                        c = 0.0;
                        s = 1.0;
                        for (i = l; i <= k; i++)
                        {
                            f = s * rv1._dubs[i];
                            rv1._dubs[i] = c * rv1._dubs[i];
                            if ((Math.Abs(f) + anorm) == anorm)
                                break;
                            g = singular._dubs[i];
                            h = pythag(f, g);
                            singular._dubs[i] = h;
                            h = 1.0 / h;
                            c = g * h;
                            s = -f * h;
                            for (j = 0; j < rows; j++)
                            {
                                y = a._dubs[j, nm];
                                z = a._dubs[j, i];
                                a._dubs[j, nm] = (y * c) + (z * s);
                                a._dubs[j, i] = (z * c) - (y * s);
                            }
                        }
                    }
                    // When l reaches k the value has converged. A negative singular value is
                    // flipped to positive and V's column k negated, so the decomposition still
                    // holds.
                    z = singular._dubs[k];
                    if (l == k)
                    {// done converging hopefully this singular is at least positive
                        if (z < 0.0)
                        {
                            singular._dubs[k] = -z;
                            for (j = 0; j < cols; j++)
                                v._dubs[j,k] = -v._dubs[j,k];
                        }
                        break;
                    }
                    if (its == 30)
                    {// looped too many times return 0
                        return false;
                    }
                    // Sets up a shift from the trailing 2x2 block. f becomes the first rotation's
                    // input for the bulge chase below.
                    x = singular._dubs[l];
                    nm = k - 1;
                    y = singular._dubs[nm];
                    g = rv1._dubs[nm];
                    h = rv1._dubs[k];
                    f = (((y - z) * (y + z)) + ((g - h) * (g + h))) / (2.0 * h * y);
                    g = pythag(f, 1.0);
                    f = (((x - z) * (x + z)) + h * ((y / (f + ((f >= 0.0) ? Math.Abs(g) : -Math.Abs(g)))) - h)) / x;
                    c = s = 1.0;

                    // Each step applies one rotation to columns j and i of V and a second to
                    // columns j and i of U, moving the bulge down the bidiagonal.
                    for (j = l; j <= nm; j++)
                    {
                        i = j + 1;

                        g = rv1._dubs[i];
                        y = singular._dubs[i];
                        h = s * g;
                        g = c * g;
                        z = pythag(f, h);
                        rv1._dubs[j] = z;
                        c = f / z;
                        s = h / z;
                        f = x * c + g * s;
                        g = g * c - x * s;
                        h = y * s;
                        y = y * c;
                        for (jj = 0; jj < cols; jj++)
                        {
                            x = v._dubs[jj,j];
                            z = v._dubs[jj,i];
                            v._dubs[jj,j] = ((x * c) + (z * s));
                            v._dubs[jj,i] = ((z * c) - (x * s));
                        }
                        z = pythag(f, h);
                        singular._dubs[j] = z;
                        // When z is zero, c and s from the previous rotation are kept for the U
                        // update.
                        if (z != 0.0)
                        {
                            z = 1.0 / z;
                            c = f * z;
                            s = h * z;
                        }
                        f = (c * g) + (s * y);
                        x = (c * y) - (s * g);
                        for (jj = 0; jj < rows; jj++)
                        {
                            y = a._dubs[jj, j];
                            z = a._dubs[jj, i];
                            a._dubs[jj, j] = ((y * c) + (z * s));
                            a._dubs[jj, i] = ((z * c) - (y * s));
                        }
                    }
                    // Stores the results of the sweep: rv1[l] is cleared, and the new
                    // superdiagonal f and diagonal x go into slot k.
                    rv1._dubs[l] = 0.0;
                    rv1._dubs[k] = f;
                    singular._dubs[k] = x;
                }
            }
            return true;
        }

        public AsiVectorN SolveQrDecomposition(AsiVectorN b)
        {
            // Wraps b as a one-column matrix and unwraps the solution into a vector of NbCols
            // elements. It returns null on a height mismatch or when the QR solve returns null.
            if (this.NbRows != b.Dimension)
                return null;
            AsiMatrix tmp = new AsiMatrix(b.Dimension, 1);
            tmp.AssignCol(0, b);
            AsiMatrix x = this.SolveQrDecomposition(tmp);
            if (x == null)
                return null;
            AsiVectorN v = new AsiVectorN(this.NbCols);
            for (int i = 0; i < NbCols; i++)
                v[i] = x[i, 0];
            return v;
        }

        public AsiMatrix SolveQrDecomposition(AsiMatrix b)
        {
            // Householder QR of a copy, so this is not changed. Afterwards aMat holds the
            // reflection vectors on and below the diagonal and R's entries above it, and dVector
            // holds R's diagonal.
            AsiMatrix aMat = new AsiMatrix(this);
            int aNbRows = aMat._dubs.GetLength(0);
            int aNbCols = aMat._dubs.GetLength(1);

            AsiVectorN dVector = new AsiVectorN(aNbCols);
            int i; double hypotenuse; int k, j, m; double s; int jj;
            for (i = 0; i < aNbCols; i++)
            {
                // The column norm from row i down, accumulated with Hypotenuse instead of summing
                // squares.
                hypotenuse = 0;
                for (k = i; k < aNbRows; k++)
                    hypotenuse = Hypotenuse(hypotenuse, aMat._dubs[k, i]);

                if (hypotenuse != 0.0)  // a.V[i][i] is Zero for Rank - Deficient case
                {
                    // The norm takes the sign of the diagonal, so adding 1.0 to the normalized
                    // diagonal below never cancels.
                    if (aMat._dubs[i, i] < 0.0)
                        hypotenuse = -hypotenuse;

                    for (j = i; j < aNbRows; j++) 
                        aMat._dubs[j, i] = aMat._dubs[j, i] / hypotenuse;

                    aMat._dubs[i, i] = aMat._dubs[i, i] + 1.0;

                    // Applies the reflection I - u·uᵀ/u_i to each later column, where u is column
                    // i of aMat from row i down.
                    for (j = i + 1; j < aNbCols; j++)
                    {
                        s = 0.0;
                        for (k = i; k < aNbRows; k++)
                        {
                            s = s + aMat._dubs[k, i] * aMat._dubs[k, j];
                        }

                        s = -s / aMat._dubs[i, i];

                        for (k = i; k < aNbRows; k++)
                            aMat._dubs[k, j] = aMat._dubs[k, j] + s * aMat._dubs[k, i];
                    }
                }
                // R's diagonal entry is minus the signed norm. An all-zero column leaves a 0 here.
                dVector._dubs[i] = -hypotenuse;
            }

            AsiMatrix x = null;

            int nbBRows = b._dubs.GetLength(0);
            int nbBCols = b._dubs.GetLength(1);
            // Returns null when b has a different number of rows than this.
            if (nbBRows != aNbRows)
                return x;
            // Any zero diagonal of R means the columns are rank-deficient, so the method returns
            // null instead of dividing by zero.
            for (m = 0; m < aNbCols; m++)
                if (dVector._dubs[m] == 0.0)
                    return x;

            int nx = nbBCols;

            // Works on a copy, so the caller's b is not changed.
            AsiMatrix xMat = new AsiMatrix(b);

            for (j = 0; j < aNbCols; j++)   /* Compute Q.T * x  * b */
                for (k = 0; k < nx; k++)
                {
                    s = 0.0;
                    for (i = j; i < aNbRows; i++)
                    {
                        s = s + aMat._dubs[i, j] * xMat._dubs[i, k];
                    }
                    s = -s / aMat._dubs[j, j];
                    for (i = j; i < aNbRows; i++)
                        xMat._dubs[i, k] = xMat._dubs[i, k] + s * aMat._dubs[i, j];
                }

            // Back substitution with R, one column of the right-hand side at a time: each row k is
            // divided by R's diagonal, then removed from the rows above using R's entries in
            // column k.
            for (k = aNbCols - 1; k >= 0; k--) // backsubs
            {
                for (j = 0; j < nx; j++)
                {
                    xMat._dubs[k, j] = xMat._dubs[k, j] / dVector._dubs[k];
                }

                for (i = 0; i < k; i++)
                {
                    for (jj = 0; jj < nx; jj++)
                    {
                        xMat._dubs[i, jj] = xMat._dubs[i, jj] - xMat._dubs[k, jj] * aMat._dubs[i, k];
                    }
                }
            }
            x = xMat;
            return x;
        }
        #endregion

        #endregion

        #region Private Methods

        public override string ToString()
        {
            // Reports only the shape, e.g. "3,4" for three rows and four columns, not the element
            // values.
            return String.Format("{0},{1}", NbRows, NbCols);
        }

        public bool CheckValidity()
        {
            // Stops at the first NaN. Infinite values still count as valid.
            bool b = true;
            for (int i = 0; b && (i < NbRows); i++)
                for (int j = 0; b && (j < NbCols); j++)
                    b = !Double.IsNaN(_dubs[i, j]);
            return b;
        }
        private double pythag(double a, double b)
        {
            // Returns sqrt(a² + b²) without squaring the larger magnitude. Example: for (3, 4),
            // absb is larger, ratio = 0.75, and 4·sqrt(1.5625) = 5.
            double absa = Math.Abs(a);
            double absb = Math.Abs(b);

            if (absa > absb)
            {
                double ratio = absb / absa;
                double val = (absa * Math.Sqrt(1.0 + ratio * ratio));
                return val;
            }
            else
            {
                if (absb == 0.0)
                    return (0.0);
                else
                {
                    double ratio = absa / absb;
                    double val = (absb * Math.Sqrt(1.0 + ratio * ratio));
                    return val;
                }
            }
        }

        private void SvdBackSub(AsiMatrix u, AsiVectorN singular, AsiMatrix v, AsiVectorN b, AsiVectorN x)
        {
            // Computes x = V·diag(1/w)·Uᵀ·b. A zero w gives 0 for that term instead of a division,
            // which drops that direction from x.
            AsiVectorN tempVal = new AsiVectorN(x.Dimension);

            int j, jj;
            double s;

            int rows = u._dubs.GetLength(0);
            int cols = u._dubs.GetLength(1);

            // Calculate pseudo-inverse
            for (j = 0; j < cols; j++)
            {
                s = 0.0;

                if (singular._dubs[j] != 0.0)
                {
                    for (jj = 0; jj < rows; jj++)
                        s += u._dubs[jj,j] * b[jj];
                    s /= singular._dubs[j];  // scale
                }
                tempVal._dubs[j] = s;
            }
            for (j = 0; j < cols; j++)  // get solution vector[j]
            {
                s = 0.0;
                for (jj = 0; jj < cols; jj++)
                    s += v._dubs[j,jj] * tempVal._dubs[jj];
                x._dubs[j] = s;
            }
        }

        private void SvdCalcCovariance(AsiMatrix v, AsiVectorN singularValues, AsiMatrix covariance)
        {
            int i, j;

            // Each covariance entry [i,j] is the sum over k of V[i,k]·V[j,k] / w_k². A zeroed w_k
            // contributes 0.
            AsiVectorN w = new AsiVectorN(singularValues._dubs.Length);

            // Calculate W's covariance
            for (j = 0; j < singularValues._dubs.Length; j++)
            {
                w._dubs[j] = 0.0;
                if (singularValues._dubs[j] != 0.0)
                    w._dubs[j] = 1.0 / (singularValues._dubs[j] * singularValues._dubs[j]);
            }
            // Calculate covariance matrix.
            for (i = 0; i < singularValues._dubs.Length; i++)
            {
                // Only j <= i is computed, and each sum is written to both [i,j] and [j,i], since
                // the result is symmetric.
                for (j = 0; j <= i; j++)
                {
                    double sum = 0.0;
                    for (int k = 0; k < singularValues._dubs.Length; k++)
                    {
                        sum += v._dubs[i,k] * v._dubs[j,k] * w._dubs[k];
                    }
                    covariance._dubs[j,i] = covariance._dubs[i,j] = sum;
                }

            }
        }
        private double Hypotenuse(double a, double b)
        {
            // Returns |b| when a is 0, and otherwise a·sqrt(1 + (b/a)²), which keeps a's sign.
            // Example: (3, 4) gives 3·sqrt(1 + 16/9) = 5. The QR loop starts from 0, so its
            // running value stays non-negative.
            if (a == 0.0) return Math.Abs(b);
            double d = b / a;
            return a * Math.Sqrt(1 + d * d);
        }
       
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // A deep copy through the copy constructor, returned as object as ICloneable requires.
            AsiMatrix sa = new AsiMatrix(this);
            return sa;
        }
        #endregion

    }
}
