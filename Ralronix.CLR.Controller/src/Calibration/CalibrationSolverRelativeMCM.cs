using System;
using System.Collections.Generic;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// One parameter of the error model for the solver.
	/// </summary>
	public class SolvingParameter
	{
		public SolvingParameter(string name, double value)
		{
			Name = name;
			BeginningValue = value;
			ComputedValue = value;
		}

		/// <summary>
		/// "Solve_" and the mapper's name of the parameter.
		/// </summary>
		public string Name;
		public bool ToBeSolved = true;
		public double BeginningValue;
		public double ComputedValue;
		/// <summary>
		/// How much the RMS of the solution dropped when this parameter was added.
		/// </summary>
		public double Metric;

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// The parameters of a solution, by index or by name ("Solve_A1"...).
	/// </summary>
	public class SolvingParameterList : List<SolvingParameter>
	{
		public SolvingParameter this[string name]
		{
			get { return Find(delegate(SolvingParameter p) { return p.Name == name; }); }
		}
	}

	/// <summary>
	/// The error model's parameters for a relative MCM solution, starting from a mapper.
	/// </summary>
	public class CalibrationRelativeMCMParameters
	{
		private SolvingParameterList _parameters = new SolvingParameterList();
		private TMapper _start = new TMapper();

		public CalibrationRelativeMCMParameters(TMapper start, List<CalDriveFile> measurements)
		{
			_start.CopyFrom(start);
			double[] values = start.GetValues();
			for (int i = 0; i < TMapper.Names.Length; i++)
			{
				_parameters.Add(new SolvingParameter("Solve_" + TMapper.Names[i], values[i]));
			}
		}

		public SolvingParameterList SolvingParameters
		{
			get { return _parameters; }
		}

		/// <summary>
		/// The start mapper with the computed values.
		/// </summary>
		public TMapper ToMapper()
		{
			TMapper tm = new TMapper();
			tm.CopyFrom(_start);
			tm.SetValues(_parameters.ConvertAll(delegate(SolvingParameter p) { return p.ComputedValue; }).ToArray());
			return tm;
		}
	}

	/// <summary>
	/// A reading of a tooling ball and, if it was read from the other side too, that reading.
	/// </summary>
	public class CalibrationRelativeMCMControlPt
	{
		public CalDriveFileMeasurement UnComp;
		public CalDriveFileMeasurement Partner;
		public int PointIndex;
		public int ViewIndex;

		/// <summary>
		/// The centre of the ball from the readings of the given sides (both when both are set)
		/// through the computed parameters; a side not read falls back to the other.
		/// </summary>
		public AsiPoint3D GetCogActual(CalibrationRelativeMCMParameters parameters, bool frontSite, bool backSite)
		{
			TMapper tm = parameters.ToMapper();
			return Cog(Reading(frontSite, backSite, true), Reading(frontSite, backSite, false), delegate(CalDriveFileMeasurement m)
			{
				return tm.Compensate(m.AER).ToAsiPoint3D();
			});
		}

		/// <summary>
		/// The nominal centre of the ball for the given sides.
		/// </summary>
		public AsiPoint3D GetCogNominal(bool frontSite, bool backSite)
		{
			return Cog(Reading(frontSite, backSite, true), Reading(frontSite, backSite, false), delegate(CalDriveFileMeasurement m)
			{
				return m.PointNom;
			});
		}

		private CalDriveFileMeasurement Reading(bool frontSite, bool backSite, bool front)
		{
			CalDriveFileMeasurement m = (UnComp.FrontSite == front) ? UnComp : Partner;
			if (!(front ? frontSite : backSite))
				return null;
			return m;
		}

		private delegate AsiPoint3D PointOf(CalDriveFileMeasurement m);

		private AsiPoint3D Cog(CalDriveFileMeasurement a, CalDriveFileMeasurement b, PointOf point)
		{
			if (a == null && b == null)
			{
				a = UnComp;
			}
			if (a == null || b == null)
			{
				return new AsiPoint3D(point(a ?? b));
			}
			AsiPoint3D pa = point(a), pb = point(b);
			return new AsiPoint3D((pa.X + pb.X) / 2, (pa.Y + pb.Y) / 2, (pa.Z + pb.Z) / 2);
		}
	}

	/// <summary>
	/// Solves the error model's parameters so that the readings of each tooling ball from the
	/// front and from the back give the same centre, and the balls keep their nominal distances
	/// (least squares, parameters added one at a time in the order that lowers the RMS most).
	/// </summary>
	public class CalibrationSolverRelativeMCM
	{
		/// <summary>
		/// The RMS (m) at which the confidence is 50.
		/// </summary>
		private const double c_HalfConfidenceRms = 0.00005;
		private const double c_Tie = 0.01;

		private List<CalibrationRelativeMCMControlPt> _controlPts = new List<CalibrationRelativeMCMControlPt>();
		private List<CalibrationRelativeMCMControlPt> _pairs = new List<CalibrationRelativeMCMControlPt>();
		private double[] _start;

		/// <summary>
		/// Pairs the accepted readings (confidence above 50) of each view: a front reading with the
		/// back reading of the same nominal point.
		/// </summary>
		public CalibrationSolverRelativeMCM(List<CalDriveFile> measurements)
		{
			for (int view = 0; view < measurements.Count; view++)
			{
				MList<CalDriveFileMeasurement> list = measurements[view].Measurements;
				for (int i = 0; i < list.Count; i++)
				{
					CalDriveFileMeasurement m = list[i];
					if (m.Confidence <= 50)
						continue;
					CalibrationRelativeMCMControlPt cp = new CalibrationRelativeMCMControlPt();
					cp.UnComp = m;
					cp.ViewIndex = view;
					cp.PointIndex = i;
					double best = Double.MaxValue;
					foreach (CalDriveFileMeasurement other in list)
					{
						double d = other.PointNom.Distance(m.PointNom);
						if (other.FrontSite != m.FrontSite && other.Confidence > 50 && d < best)
						{
							best = d;
							cp.Partner = other;
						}
					}
					_controlPts.Add(cp);
					if (cp.Partner != null && m.FrontSite)
						_pairs.Add(cp);
				}
			}
		}

		public List<CalibrationRelativeMCMControlPt> ControlPts
		{
			get { return _controlPts; }
		}

		/// <summary>
		/// Solves the parameters marked ToBeSolved. iterations and metrics get, per step, the
		/// parameter added and the RMS after it; historyStart is the RMS before. False without a
		/// front and back pair.
		/// </summary>
		public bool Solve(CalibrationRelativeMCMParameters parameters, List<SolvingParameter> iterations, List<double> metrics, out double historyStart)
		{
			SolvingParameterList list = parameters.SolvingParameters;
			double[] x = new double[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				x[i] = list[i].BeginningValue;
				list[i].ComputedValue = x[i];
			}
			_start = (double[])x.Clone();
			historyStart = Rms(x);
			if (_pairs.Count == 0)
				return false;

			List<int> active = new List<int>();
			double rms = historyStart;
			while (true)
			{
				int bestIndex = -1;
				double bestRms = rms;
				double[] bestX = null;
				for (int i = 0; i < list.Count; i++)
				{
					if (!list[i].ToBeSolved || active.Contains(i))
						continue;
					List<int> trial = new List<int>(active);
					trial.Add(i);
					double[] xt = LeastSquares(x, trial);
					double r = Rms(xt);
					if (r < bestRms * (1 - 1e-6) - 1e-12)
					{
						bestRms = r;
						bestIndex = i;
						bestX = xt;
					}
				}
				if (bestIndex < 0)
					break;
				active.Add(bestIndex);
				list[bestIndex].Metric = rms - bestRms;
				x = bestX;
				rms = bestRms;
				iterations.Add(list[bestIndex]);
				metrics.Add(rms);
			}
			for (int i = 0; i < list.Count; i++)
			{
				list[i].ComputedValue = x[i];
			}
			return true;
		}

		/// <summary>
		/// Puts the start mapper with the computed values into a mapper.
		/// </summary>
		public void GetSolution(CalibrationRelativeMCMParameters parameters, TMapper tm)
		{
			tm.CopyFrom(parameters.ToMapper());
		}

		/// <summary>
		/// Confidence (0-100) that points d, taken from points c, move as b from a: 100 when
		/// (d - c) equals (b - a) for every point, 50 at an RMS difference of 50 µm.
		/// </summary>
		public static double ComputeConfidence(AsiPoint3DCollection a, AsiPoint3DCollection b, AsiPoint3DCollection c, AsiPoint3DCollection d)
		{
			int n = Math.Min(Math.Min(a.Count, b.Count), Math.Min(c.Count, d.Count));
			double sum = 0;
			for (int i = 0; i < n; i++)
			{
				double dx = (d[i].X - c[i].X) - (b[i].X - a[i].X);
				double dy = (d[i].Y - c[i].Y) - (b[i].Y - a[i].Y);
				double dz = (d[i].Z - c[i].Z) - (b[i].Z - a[i].Z);
				sum += dx * dx + dy * dy + dz * dz;
			}
			return n == 0 ? 0.0 : Confidence(Math.Sqrt(sum / n));
		}

		/// <summary>
		/// Confidence (0-100) that the points of a and b coincide (front and back readings).
		/// </summary>
		public static double ComputeConfidenceFSBS(AsiPoint3DCollection a, AsiPoint3DCollection b)
		{
			int n = Math.Min(a.Count, b.Count);
			double sum = 0;
			for (int i = 0; i < n; i++)
			{
				double d = a[i].Distance(b[i]);
				sum += d * d;
			}
			return n == 0 ? 0.0 : Confidence(Math.Sqrt(sum / n));
		}

		private static double Confidence(double rms)
		{
			double q = rms / c_HalfConfidenceRms;
			return 100.0 / (1.0 + q * q);
		}

		/// <summary>
		/// Front minus back centre of each pair through parameters x (3 values a pair), then the
		/// distance of each pair's front centre to the next one's in the view minus that of their
		/// nominal points, which keeps the scale, then how far the mid-point of each pair turns
		/// from where the start parameters put it (3 values a pair): front and back readings
		/// cannot tell where the instrument points, so the solution must not turn it.
		/// </summary>
		private double[] Residuals(double[] x)
		{
			TMapper tm = new TMapper();
			tm.SetValues(x);
			TMapper start = new TMapper();
			start.SetValues(_start);
			double[] res = new double[_pairs.Count * 7];
			AsiPoint3D[] front = new AsiPoint3D[_pairs.Count];
			for (int i = 0; i < _pairs.Count; i++)
			{
				front[i] = tm.Compensate(_pairs[i].UnComp.AER).ToAsiPoint3D();
				AsiPoint3D b = tm.Compensate(_pairs[i].Partner.AER).ToAsiPoint3D();
				AsiPoint3D f0 = start.Compensate(_pairs[i].UnComp.AER).ToAsiPoint3D();
				AsiPoint3D b0 = start.Compensate(_pairs[i].Partner.AER).ToAsiPoint3D();
				AsiPoint3D c = new AsiPoint3D((front[i].X + b.X) / 2, (front[i].Y + b.Y) / 2, (front[i].Z + b.Z) / 2);
				AsiPoint3D c0 = new AsiPoint3D((f0.X + b0.X) / 2, (f0.Y + b0.Y) / 2, (f0.Z + b0.Z) / 2);
				double s = c.Distance(new AsiPoint3D()) / c0.Distance(new AsiPoint3D());
				res[3 * i] = front[i].X - b.X;
				res[3 * i + 1] = front[i].Y - b.Y;
				res[3 * i + 2] = front[i].Z - b.Z;
				res[4 * _pairs.Count + 3 * i] = c.X - s * c0.X;
				res[4 * _pairs.Count + 3 * i + 1] = c.Y - s * c0.Y;
				res[4 * _pairs.Count + 3 * i + 2] = c.Z - s * c0.Z;
			}
			for (int i = 1; i < _pairs.Count; i++)
			{
				if (_pairs[i].ViewIndex == _pairs[i - 1].ViewIndex)
				{
					res[3 * _pairs.Count + i] = front[i].Distance(front[i - 1])
						- _pairs[i].UnComp.PointNom.Distance(_pairs[i - 1].UnComp.PointNom);
				}
			}
			return res;
		}

		private double Rms(double[] x)
		{
			double[] res = Residuals(x);
			double sum = 0;
			foreach (double r in res)
				sum += r * r;
			return res.Length == 0 ? 0.0 : Math.Sqrt(sum / _pairs.Count);
		}

		/// <summary>
		/// Gauss-Newton steps (numeric derivatives) on the given parameters, from x. Each parameter
		/// is tied to its start value (c_Tie metres per unit), so those the readings cannot tell
		/// apart (an azimuth offset turns every point alike) stay where they were.
		/// </summary>
		private double[] LeastSquares(double[] x0, List<int> active)
		{
			double[] x = (double[])x0.Clone();
			int n = active.Count;
			for (int iter = 0; iter < 10; iter++)
			{
				double[] r0 = Residuals(x);
				double[,] jac = new double[r0.Length, n];
				for (int j = 0; j < n; j++)
				{
					double[] xh = (double[])x.Clone();
					double h = 1e-7;
					xh[active[j]] += h;
					double[] rh = Residuals(xh);
					for (int i = 0; i < r0.Length; i++)
						jac[i, j] = (rh[i] - r0[i]) / h;
				}
				double[,] a = new double[n, n];
				double[] g = new double[n];
				for (int j = 0; j < n; j++)
				{
					for (int k = 0; k < n; k++)
					{
						double s = 0;
						for (int i = 0; i < r0.Length; i++)
							s += jac[i, j] * jac[i, k];
						a[j, k] = s;
					}
					double t = 0;
					for (int i = 0; i < r0.Length; i++)
						t -= jac[i, j] * r0[i];
					g[j] = t;
				}
				for (int j = 0; j < n; j++)
				{
					a[j, j] += c_Tie * c_Tie;
					g[j] -= c_Tie * c_Tie * (x[active[j]] - _start[active[j]]);
				}
				double[] step = Solve(a, g);
				double norm = 0;
				for (int j = 0; j < n; j++)
				{
					x[active[j]] += step[j];
					norm += Math.Abs(step[j]);
				}
				if (norm < 1e-12)
					break;
			}
			return x;
		}

		/// <summary>
		/// Gaussian elimination with partial pivoting.
		/// </summary>
		private static double[] Solve(double[,] a, double[] b)
		{
			int n = b.Length;
			for (int c = 0; c < n; c++)
			{
				int p = c;
				for (int r = c + 1; r < n; r++)
					if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
						p = r;
				for (int k = 0; k < n; k++)
				{
					double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
				}
				double tb = b[c]; b[c] = b[p]; b[p] = tb;
				for (int r = c + 1; r < n; r++)
				{
					double f = a[r, c] / a[c, c];
					for (int k = c; k < n; k++)
						a[r, k] -= f * a[c, k];
					b[r] -= f * b[c];
				}
			}
			double[] x = new double[n];
			for (int r = n - 1; r >= 0; r--)
			{
				double s = b[r];
				for (int k = r + 1; k < n; k++)
					s -= a[r, k] * x[k];
				x[r] = s / a[r, r];
			}
			return x;
		}
	}
}
