/*
 * Calibrates a laser model by searching for the pose that best maps the tool coordinates of
 * located targets onto their measured galvo positions. Calibrate builds a list of starting poses
 * and refines each one with Fit, which calls Residuals and SolveLinear repeatedly. It scores each
 * result with Cost and keeps the cheapest. It then writes each target's error onto the target, and
 * stores the pose and sets Valid only if the fit passes the tolerance check.
 */
using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Calibration
{
	/// <summary>
	/// Fits a laser model to located targets.
	/// </summary>
	public interface ICalibrator
	{
		/// <summary>
		/// Time allowed for locating the targets, in milliseconds.
		/// </summary>
		int TimeOut{get;set;}
		int MinimumTargetCount{get;set;}
		void Calibrate(ILaserModel model, LaserTargetSet targets);
	}

	/// <summary>
	/// Fits the laser position and orientation (6 degrees of freedom) to the galvo positions of
	/// the located targets by damped least squares, from several starting poses around the
	/// targets, and keeps the best fit. The model becomes valid when the worst target misses by
	/// no more than ErrorTolerance (feet), or always with ForceCalibrate.
	/// </summary>
	[Serializable]
	public class NormalCalibrator : BindingSource, ICalibrator
	{
		/// <summary>
		/// The defaults are 120000 ms, which is two minutes, four targets, and a tolerance of 0.01
		/// ft, which is 0.12 in.
		/// </summary>
		int		timeOut				= 120000;
		int		minimumTargetCount	= 4;
		bool	forceCalibrate;
		double	errorTolerance		= 0.01;

		public int TimeOut
		{
			get { return timeOut; }
			set { timeOut = value; }
		}

		public int MinimumTargetCount
		{
			get { return minimumTargetCount; }
			set { minimumTargetCount = value; }
		}

		public bool ForceCalibrate
		{
			get { return forceCalibrate; }
			set { forceCalibrate = value; }
		}

		public double ErrorTolerance
		{
			get { return errorTolerance; }
			set { errorTolerance = value; }
		}

		public void Calibrate(ILaserModel model, LaserTargetSet targets)
		{
			ArrayList used = new ArrayList();
			foreach (ILaserTarget target in targets)
			{
				if (target.State == TargetState.Located)
					used.Add(target);
			}
			if (used.Count < MinimumTargetCount)
				throw new InvalidOperationException(String.Format("Only {0} of {1} targets located, {2} needed", used.Count, targets.Count, MinimumTargetCount));

			ICoord3D[]	tool	= new ICoord3D[used.Count];
			ICoord2D[]	galvo	= new ICoord2D[used.Count];
			Coord3D		centre	= new Coord3D();
			for (int i = 0; i < used.Count; i++)
			{
				tool[i]		= ((ILaserTarget) used[i]).ToolLocation;
				galvo[i]	= ((ILaserTarget) used[i]).GalvoLocation;
				centre		= centre + tool[i];
			}
			// This is the mean tool location, the point every generated starting pose looks at;
			// targets at (0, 0, 0) and (2, 0, 0) give (1, 0, 0).
			centre = centre / used.Count;

			LaserParameterSet	parameters	= model.LaserParameters;
			double[]			best		= null;
			double				bestCost	= double.MaxValue;

			// Start from the current pose when there is one, then from poses around the targets
			// looking at their centre.
			ArrayList starts = new ArrayList();
			// When the pose is locked it is the only start and is used as given. A valid unlocked
			// pose is refined alongside the generated starts.
			if (model.Valid || model.PositionParametersLocked)
				starts.Add(new double[] {model.Location.X, model.Location.Y, model.Location.Z, model.Orientation.X, model.Orientation.Y, model.Orientation.Z});
			if (!model.PositionParametersLocked)
			{
				foreach (double distance in new double[] {5.0, 15.0})
				{
					for (int ix = -1; ix <= 1; ix++)
						for (int iy = -1; iy <= 1; iy++)
							for (int iz = -1; iz <= 1; iz++)
							{
								// The 3x3x3 grid of directions without its centre gives 26
								// directions, and at distances 5 and 15 these make 52 starts. A
								// corner direction at distance 5 lies about 2.887 out from the
								// centre on each axis.
								if (ix == 0 && iy == 0 && iz == 0)
									continue;
								Coord3D direction = new Coord3D(ix, iy, iz);
								direction.Normalize();
								starts.Add(LookAt(centre + direction * distance, centre));
							}
				}
			}

			foreach (double[] start in starts)
			{
				// When the pose is locked, no fitting happens; only its cost is measured, and that
				// still drives the error report and the tolerance check.
				double[] pose = model.PositionParametersLocked ? start : Fit(start, tool, galvo, parameters);
				double cost = Cost(pose, tool, galvo, parameters);
				if (cost < bestCost)
				{
					bestCost	= cost;
					best		= pose;
				}
			}

			Transform	fitted		= new Transform(new Coord3D(best[0], best[1], best[2]), new Coord3D(best[3], best[4], best[5]));
			double		worst		= 0.0;
			for (int i = 0; i < used.Count; i++)
			{
				ILaserTarget target	= (ILaserTarget) used[i];
				Coord3D error		= LaserModel.RayError(fitted, parameters, tool[i], galvo[i]);
				// The stored galvo error is measured minus predicted, which has the opposite sign
				// to the residuals used in fitting.
				Coord2D predicted	= LaserModel.LaserToGalvo((~fitted).TransformPoint(tool[i]), parameters);
				target.Error		= new TargetPositionError(error, new Coord2D(galvo[i].X - predicted.X, galvo[i].Y - predicted.Y));
				worst				= Math.Max(worst, error.Magnitude);
			}

			// A failed check leaves the model's pose untouched but clears Valid, so a model that
			// was valid before becomes invalid.
			if (!ForceCalibrate && worst > ErrorTolerance)
			{
				model.Valid = false;
				// Multiplying by 12 reports the values, which are in feet, in inches; a tolerance
				// of 0.01 shows as 0.1200.
				throw new InvalidOperationException(String.Format("Calibration failed: worst target error {0:F4} in exceeds {1:F4} in", worst * 12, ErrorTolerance * 12));
			}

			model.SetPose(fitted.Translation, fitted.Rotation);
			model.Valid = true;
		}

		static double[] LookAt(Coord3D from, Coord3D to)
		{
			Coord3D z = to - from;
			z.Normalize();
			// When the viewing direction is nearly vertical, a Z up axis would be almost parallel
			// to it and their cross product near zero, so Y is used as up instead.
			Coord3D up = Math.Abs(z.Z) > 0.9 ? new Coord3D(0, 1, 0) : new Coord3D(0, 0, 1);
			Coord3D x = up ^ z;
			x.Normalize();
			Coord3D y = z ^ x;
			Coord3D rotation = new Transform(x, y, z, from).Rotation;
			return new double[] {from.X, from.Y, from.Z, rotation.X, rotation.Y, rotation.Z};
		}

		static double[] Residuals(double[] pose, ICoord3D[] tool, ICoord2D[] galvo, LaserParameterSet parameters)
		{
			Transform toLaser = ~new Transform(new Coord3D(pose[0], pose[1], pose[2]), new Coord3D(pose[3], pose[4], pose[5]));
			double[] residuals = new double[tool.Length * 2];
			for (int i = 0; i < tool.Length; i++)
			{
				Coord3D laser = toLaser.TransformPoint(tool[i]);
				Coord2D predicted = LaserModel.LaserToGalvo(laser, parameters);
				// A target behind the laser counts as far off.
				double penalty = laser.Z > 0 ? 0.0 : 1e5;
				residuals[2 * i]		= predicted.X - galvo[i].X + penalty;
				residuals[2 * i + 1]	= predicted.Y - galvo[i].Y + penalty;
			}
			return residuals;
		}

		static double Cost(double[] pose, ICoord3D[] tool, ICoord2D[] galvo, LaserParameterSet parameters)
		{
			double sum = 0.0;
			foreach (double r in Residuals(pose, tool, galvo, parameters))
				sum += r * r;
			return sum;
		}

		/// <summary>
		/// Levenberg-Marquardt on the six pose values with a numeric Jacobian.
		/// </summary>
		static double[] Fit(double[] start, ICoord3D[] tool, ICoord2D[] galvo, LaserParameterSet parameters)
		{
			double[]	pose	= (double[]) start.Clone();
			double		lambda	= 1e-3;
			double		cost	= Cost(pose, tool, galvo, parameters);

			for (int iteration = 0; iteration < 200 && cost > 1e-10; iteration++)
			{
				double[]	r	= Residuals(pose, tool, galvo, parameters);
				double[,]	j	= new double[r.Length, 6];
				for (int k = 0; k < 6; k++)
				{
					// Forward differences with a step of 1e-6 give one Jacobian column per pose
					// value, at a cost of six extra Residuals calls per round.
					double[] moved = (double[]) pose.Clone();
					moved[k] += 1e-6;
					double[] rk = Residuals(moved, tool, galvo, parameters);
					for (int i = 0; i < r.Length; i++)
						j[i, k] = (rk[i] - r[i]) / 1e-6;
				}

				// This builds the normal equations a = J^T J and g = -J^T r, so that solving a *
				// step = g gives the Gauss-Newton step.
				double[,]	a	= new double[6, 6];
				double[]	g	= new double[6];
				for (int p = 0; p < 6; p++)
				{
					for (int i = 0; i < r.Length; i++)
						g[p] -= j[i, p] * r[i];
					for (int q = 0; q < 6; q++)
						for (int i = 0; i < r.Length; i++)
							a[p, q] += j[i, p] * j[i, q];
				}

				bool improved = false;
				while (!improved && lambda < 1e12)
				{
					double[,] damped = (double[,]) a.Clone();
					for (int p = 0; p < 6; p++)
						damped[p, p] += lambda * (a[p, p] + 1e-9);
					double[] step = SolveLinear(damped, g);
					double[] trial = new double[6];
					for (int p = 0; p < 6; p++)
						trial[p] = pose[p] + step[p];
					double trialCost = Cost(trial, tool, galvo, parameters);
					if (trialCost < cost)
					{
						improved	= true;
						pose		= trial;
						lambda		= Math.Max(lambda / 10, 1e-12);
						// A relative gain under 1e-12 counts as convergence: the loop's increment
						// then makes iteration int.MaxValue, which ends the for loop after this
						// round.
						if (cost - trialCost < 1e-12 * cost)
							iteration = int.MaxValue - 1;
						cost		= trialCost;
					}
					else
					{
						// A failed trial multiplies lambda by ten and retries from the same pose;
						// once lambda passes 1e12, the round gives up and Fit returns the current
						// pose.
						lambda *= 10;
					}
				}
				if (!improved)
					break;
			}
			return pose;
		}

		/// <summary>
		/// Performs Gaussian elimination with partial pivoting on copies, so the caller's a and b
		/// stay unchanged.
		/// </summary>
		static double[] SolveLinear(double[,] a, double[] b)
		{
			int			n	= b.Length;
			double[,]	m	= (double[,]) a.Clone();
			double[]	x	= (double[]) b.Clone();
			for (int c = 0; c < n; c++)
			{
				int pivot = c;
				for (int r = c + 1; r < n; r++)
					if (Math.Abs(m[r, c]) > Math.Abs(m[pivot, c]))
						pivot = r;
				for (int k = 0; k < n; k++)
				{
					double t = m[c, k]; m[c, k] = m[pivot, k]; m[pivot, k] = t;
				}
				double tb = x[c]; x[c] = x[pivot]; x[pivot] = tb;
				// A column with no usable pivot is skipped, and back substitution then sets its
				// unknown to zero instead of dividing by it.
				if (Math.Abs(m[c, c]) < 1e-300)
					continue;
				for (int r = c + 1; r < n; r++)
				{
					double f = m[r, c] / m[c, c];
					for (int k = c; k < n; k++)
						m[r, k] -= f * m[c, k];
					x[r] -= f * x[c];
				}
			}
			for (int c = n - 1; c >= 0; c--)
			{
				for (int k = c + 1; k < n; k++)
					x[c] -= m[c, k] * x[k];
				x[c] = Math.Abs(m[c, c]) < 1e-300 ? 0.0 : x[c] / m[c, c];
			}
			return x;
		}
	}
}
