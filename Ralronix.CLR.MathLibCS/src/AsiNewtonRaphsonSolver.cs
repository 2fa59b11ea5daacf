using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// Solves a system of nEquations functions F(x) = 0 in nUnknowns unknowns by Newton-Raphson
	/// steps. With more equations than unknowns each step is the least squares (Gauss-Newton)
	/// step. A subclass gives the functions through FillFunc; the AsiJacobianAndF fills F and
	/// its Jacobian J = dF/dx.
	/// </summary>
	public abstract class AsiNewtonRaphsonSolver
	{
		private int _nEquations;
		private int _nUnknowns;
		private double _stop;
		private int _maxLoops;
		private bool _bFillByRow;
		private AsiJacobianAndF _jacobianAndF;

		private AsiMatrix _j;
		private AsiMatrix _lastJ;
		private int _numSteps;

		/// <param name="nEquations">Number of functions (rows of F and J).</param>
		/// <param name="nUnknowns">Number of unknowns (columns of J).</param>
		/// <param name="stop">The solve has converged when a step is shorter than this.</param>
		/// <param name="maxLoops">Most steps before the solve gives up.</param>
		/// <param name="bFillByRow">True: F is filled one row at a time by FillFunc(row, x).
		/// False: FillFunc(x) returns the whole of F.</param>
		/// <param name="jacobianAndF">Fills F and J for a given x.</param>
		protected AsiNewtonRaphsonSolver(int nEquations, int nUnknowns, double stop, int maxLoops, bool bFillByRow, AsiJacobianAndF jacobianAndF)
		{
			_nEquations = nEquations;
			_nUnknowns = nUnknowns;
			_stop = stop;
			_maxLoops = maxLoops;
			_bFillByRow = bFillByRow;
			_jacobianAndF = jacobianAndF;
			_j = new AsiMatrix(nEquations, nUnknowns);
		}

		/// <summary>
		/// The value of function row at x.
		/// </summary>
		public abstract double FillFunc(int row, AsiVectorN x);

		/// <summary>
		/// All function values at x.
		/// </summary>
		public abstract AsiVectorN FillFunc(AsiVectorN x);

		public int NumEquations
		{
			get { return _nEquations; }
		}

		public int NumUnknowns
		{
			get { return _nUnknowns; }
		}

		public bool FillByRow
		{
			get { return _bFillByRow; }
		}

		/// <summary>
		/// The Jacobian saved by CopyJToLastJ.
		/// </summary>
		public AsiMatrix LastJ
		{
			get { return _lastJ; }
		}

		/// <summary>
		/// Steps taken by the last Solve.
		/// </summary>
		public int NumStepsToConverge
		{
			get { return _numSteps; }
		}

		/// <summary>
		/// Saves the Jacobian of the last step.
		/// </summary>
		public void CopyJToLastJ()
		{
			_lastJ = new AsiMatrix(_j);
		}

		/// <summary>
		/// Iterates x from the given start. Each step solves J·dx = -F and adds dx / stepDivisor.
		/// The solve converges once at least minLoops steps are taken and the last step is shorter
		/// than the stop value.
		/// </summary>
		/// <returns>False when a step cannot be solved or maxLoops steps do not converge.</returns>
		public bool Solve(ref AsiVectorN x, int minLoops, int stepDivisor)
		{
			AsiVectorN f = new AsiVectorN(_nEquations);
			for (_numSteps = 1; _numSteps <= _maxLoops; _numSteps++)
			{
				_jacobianAndF.Fill(this, x, f, _j);

				AsiVectorN negF = new AsiVectorN(_nEquations);
				for (int i = 0; i < _nEquations; i++)
				{
					negF[i] = -f[i];
				}
				AsiVectorN dx = _j.SolveQrDecomposition(negF);
				if (dx == null || double.IsNaN(dx.Length()))
				{
					return false;
				}

				for (int i = 0; i < _nUnknowns; i++)
				{
					x[i] += dx[i] / stepDivisor;
				}

				if (_numSteps >= minLoops && dx.Length() < _stop)
				{
					return true;
				}
			}
			_numSteps = _maxLoops;
			return false;
		}
	}

	/// <summary>
	/// Fills the function vector F and the Jacobian J = dF/dx of a solver at x. The Jacobian is
	/// numerical: central differences of the solver's functions.
	/// </summary>
	public class AsiJacobianAndF
	{
		/// <summary>
		/// Relative size of the difference step.
		/// </summary>
		private const double DELTA = 1.0e-6;

		public virtual void Fill(AsiNewtonRaphsonSolver solver, AsiVectorN x, AsiVectorN f, AsiMatrix j)
		{
			Eval(solver, x, f);

			AsiVectorN xStep = (AsiVectorN)x.Clone();
			AsiVectorN fPlus = new AsiVectorN(f.Dimension);
			AsiVectorN fMinus = new AsiVectorN(f.Dimension);
			for (int col = 0; col < solver.NumUnknowns; col++)
			{
				double h = DELTA * Math.Max(1.0, Math.Abs(x[col]));
				xStep[col] = x[col] + h;
				Eval(solver, xStep, fPlus);
				xStep[col] = x[col] - h;
				Eval(solver, xStep, fMinus);
				xStep[col] = x[col];

				for (int row = 0; row < f.Dimension; row++)
				{
					j[row, col] = (fPlus[row] - fMinus[row]) / (2 * h);
				}
			}
		}

		private static void Eval(AsiNewtonRaphsonSolver solver, AsiVectorN x, AsiVectorN f)
		{
			if (solver.FillByRow)
			{
				for (int row = 0; row < f.Dimension; row++)
				{
					f[row] = solver.FillFunc(row, x);
				}
			}
			else
			{
				AsiVectorN all = solver.FillFunc(x);
				for (int row = 0; row < f.Dimension; row++)
				{
					f[row] = all[row];
				}
			}
		}
	}
}
