using System;
using System.Collections.Generic;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// The MCM calibration's evaluation: compensation parameters from tooling balls read from the
	/// front and from the back.
	/// </summary>
	public class MCMCalibrationAction
	{
		/// <summary>
		/// Solves the error model from the (uncompensated) readings, whose nominal points each
		/// transformation takes into the instrument frame, starting from tmOriginal. When the
		/// front and back readings agree with a confidence above the session's calibration quality,
		/// the solution is written into finalCompensation and true returned.
		/// </summary>
		public static bool EvaluateMCM(Session session, TMapper tmOriginal, List<CalDriveFile> unCompMeasurements,
			List<AsiTransformationMatrix> transforms, CfgCompensation finalCompensation,
			out List<CalibrationControlPt> controlPts, out CalibrationParameters proposed, out double confidence)
		{
			List<CalDriveFile> driveFiles = new List<CalDriveFile>();
			for (int i = 0; i < unCompMeasurements.Count; i++)
			{
				CalDriveFile df = new CalDriveFile();
				foreach (CalDriveFileMeasurement m in unCompMeasurements[i].Measurements)
				{
					CalDriveFileMeasurement t = new CalDriveFileMeasurement(m);
					if (i < transforms.Count)
						t.PointNom = transforms[i].Multiply(m.PointNom);
					df.Measurements.Add(t);
				}
				driveFiles.Add(df);
			}

			CalibrationSolverRelativeMCM solver = new CalibrationSolverRelativeMCM(driveFiles);
			CalibrationRelativeMCMParameters parameters = new CalibrationRelativeMCMParameters(tmOriginal, driveFiles);
			double start;
			bool solved = solver.Solve(parameters, new List<SolvingParameter>(), new List<double>(), out start);

			proposed = new CalibrationParameters();
			solver.GetSolution(parameters, proposed.Mapper);
			controlPts = new List<CalibrationControlPt>();
			AsiPoint3DCollection front = new AsiPoint3DCollection();
			AsiPoint3DCollection back = new AsiPoint3DCollection();
			foreach (CalibrationRelativeMCMControlPt cp in solver.ControlPts)
			{
				CalibrationControlPt pt = new CalibrationControlPt();
				pt.UnComp = cp.UnComp;
				pt.Partner = cp.Partner;
				pt.Point = proposed.Mapper.Compensate(cp.UnComp.AER).ToAsiPoint3D();
				controlPts.Add(pt);
				if (cp.UnComp.FrontSite && cp.Partner != null)
				{
					front.Add(pt.Point);
					back.Add(proposed.Mapper.Compensate(cp.Partner.AER).ToAsiPoint3D());
				}
			}
			confidence = solved ? CalibrationSolverRelativeMCM.ComputeConfidenceFSBS(front, back) : 0.0;
			proposed.Rms = 0.0;
			for (int i = 0; i < front.Count; i++)
				proposed.Rms += front[i].Distance(back[i]) * front[i].Distance(back[i]) / front.Count;
			proposed.Rms = Math.Sqrt(proposed.Rms);

			if (solved && confidence > session.Prefs.RelativeMCMCalibrationQuality)
			{
				proposed.Mapper.ToCfgCompensation(finalCompensation);
				return true;
			}
			return false;
		}
	}
}
