using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using MiraTro;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.Tests.Projectors;
using Xunit;

namespace MiraTro.Tests.Calibration
{
	/// <summary>
	/// The jobs, run inside a JobDomain on the projector scene (the last two reflectors drift
	/// targets), leased into context "1" with their parameter files loaded.
	/// </summary>
	public class CalibrationJobs : ProjectorScene
	{
		const string A = "CLP1001";
		const string B = "CLP1002";

		public CalibrationJobs() : base(new string[] {A, B})
		{
		}

		/// <summary>
		/// A calibrates by point sets from a persisted transform an inch and a half degree off,
		/// B by the same point sets through the 4-point pass; both recover the poses their
		/// stand-ins were started with. Then one point list for the whole context recalibrates both.
		/// </summary>
		public void CalibrateByPointSets()
		{
			Lease(new string[0]);
			ProjectorCal[] cals = new ProjectorCal[1];
			Check(pi.CalibrateProjectorsUsingPts(Both, 2, "1", new string[] {A}, 1, new vtTransform[] {Guess(0)}, Sets(Points(0)), Sizes(6), new string[] {""}, ref cals), "A by points: " + (cals[0] == null ? "" : cals[0].calStatus));
			Check(cals[0].calSucceeded, "A's calibration result");
			ProjectorCal[] ils = new ProjectorCal[1];
			Check(pi.CalibrateProjectorsUsingILSPtSets(false, Both, 2, "1", new string[] {B}, 1, Sets(Points(200)), Sizes(6), new vtTransform[] {Guess(1)}, ref ils), "B by ILS point sets: " + ils[0].calStatus);
			CheckPoses();

			ArrayList all = new ArrayList(Points(0));
			all.AddRange(Points(200));
			Check(pi.CalibrateProjectorsUsingPts(Both, 2, "1", all.ToArray(typeof(vtCalPt)) as vtCalPt[], all.Count), "both by one point list");
			CheckPoses();
		}

		/// <summary>
		/// Calibration from the target files (rough galvo positions) recovers both poses.
		/// </summary>
		public void CalibrateByCalFiles()
		{
			CalibratedFromFiles(new string[0], true);
			CheckPoses();
		}

		/// <summary>
		/// Guided manual calibration from a target file. The user picks the tracking cursor
		/// and presses ">>" for each of the first four targets; the projector drops its cursor on
		/// the reflector, and the user answers the projected Yes/No/Retry menu with Yes. The
		/// calibration that follows recovers A's pose. The first drop misses the reflector: the
		/// No/Retry menu comes up and Retry tracks again.
		/// </summary>
		public void GuidedManualCalibration()
		{
			Lease(new string[0]);
			string file = Path.Combine(dir, A + ".cal");
			File.WriteAllLines(file, CalLines(standIns[0], Reflectors(0), new string[] {"6"}, true));
			bool calibrated = false;
			ArrayList menus = new ArrayList();
			Thread ui = new Thread(delegate()
			{
				int phase = 0;
				Coord2D missed = null;
				System.Windows.Forms.Timer user = new System.Windows.Forms.Timer();
				user.Interval = 100;
				user.Tick += delegate
				{
					foreach (System.Windows.Forms.Form form in new ArrayList(System.Windows.Forms.Application.OpenForms))
					{
						if (form is Projected2DMenuForm)
						{
							System.Windows.Forms.ListView list = (System.Windows.Forms.ListView)Find(form, typeof(System.Windows.Forms.ListView), null);
							string choices = "";
							foreach (System.Windows.Forms.ListViewItem item in list.Items)
								choices += "/" + item.Tag;
							string choice = choices.Contains("Yes") ? "Yes" : "Retry Tracking";
							foreach (System.Windows.Forms.ListViewItem item in list.Items)
								item.Selected = (string)item.Tag == choice;
							menus.Add(Find(form, typeof(System.Windows.Forms.Label), null).Text + " " + choices);
							((System.Windows.Forms.Button)Find(form, typeof(System.Windows.Forms.Button), "Select And Close")).PerformClick();
							// Retry puts the tracking cursor back out.
							phase = choice == "Yes" ? 0 : 1;
							return;
						}
					}
					foreach (System.Windows.Forms.Form form in new ArrayList(System.Windows.Forms.Application.OpenForms))
					{
						if (!(form is GuideUserManualCal))
							continue;
						if (phase == 0)
						{
							((System.Windows.Forms.RadioButton)Find(form, typeof(System.Windows.Forms.RadioButton), "Tracking")).Checked = true;
							((System.Windows.Forms.Button)Find(form, typeof(System.Windows.Forms.Button), ">>")).PerformClick();
							phase = 1;
						}
						else if (phase == 1)
						{
							// The reflector is held still under the tracking cursor: the projector drops it.
							phase = 2;
							Obratec.CoreLaser.Projection.Projection2D.Controls.Cursor2D cursor = (Obratec.CoreLaser.Projection.Projection2D.Controls.Cursor2D)typeof(GuideUserManualCal).GetField("tkCursor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
							if (menus.Count == 0)
							{
								// First held well away from the reflector, then over it.
								missed = cursor.Location;
								cursor.Location = missed + new Coord2D(3000, 0);
							}
							else if (menus.Count == 1)
								cursor.Location = missed;
							form.BeginInvoke(new System.Windows.Forms.MethodInvoker(cursor.Drop));
						}
					}
				};
				user.Start();
				calibrated = pi.CalibrateProjectorsUsingObratecCalFiles(Both, 2, "1", new string[] {A}, 1, new string[] {file}, true);
				user.Stop();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Check(ui.Join(30000), "guided calibration ended");
			Check(calibrated, "calibrated");
			Check(menus.Count == 5 && (string)menus[0] == A + "  R1 Failed /No/Retry Tracking" && (string)menus[1] == A + "  R1 Found /Yes/No/Retry Tracking"
				&& (string)menus[4] == A + "  R4 Found /Yes/No/Retry Tracking", "menus: " + String.Join(", ", (string[])menus.ToArray(typeof(string))));
			CheckPose(0);
		}

		/// <summary>
		/// In the context set-up dialog the user selects A, presses "Calibrate" and opens its
		/// target file; A is calibrated (4-point pass, then all targets), its row is checked, and
		/// the user closes the dialog with OK.
		/// </summary>
		public void SetupDialogCalibrates()
		{
			Lease(new string[0]);
			string file = Path.Combine(dir, A + ".cal");
			File.WriteAllLines(file, CalLines(standIns[0], Reflectors(0), new string[] {"6"}, true));
			bool ready = false;
			Thread ui = new Thread(delegate()
			{
				int phase = 0;
				System.Windows.Forms.Timer user = new System.Windows.Forms.Timer();
				user.Interval = 200;
				user.Tick += delegate
				{
					foreach (System.Windows.Forms.Form form in new ArrayList(System.Windows.Forms.Application.OpenForms))
					{
						System.Windows.Forms.ListView list = (System.Windows.Forms.ListView)Find(form, typeof(System.Windows.Forms.ListView), null);
						if (form is ContextSetUp && phase == 0)
						{
							list.Items[0].Selected = true;
							phase = 1;
							form.BeginInvoke(new System.Windows.Forms.MethodInvoker(((System.Windows.Forms.Button)Find(form, typeof(System.Windows.Forms.Button), "Calibrate")).PerformClick));
						}
						else if (form is ContextSetUp && phase == 2 && list.Items[0].Checked)
							((System.Windows.Forms.Button)Find(form, typeof(System.Windows.Forms.Button), "OK")).PerformClick();
						else if (!(form is ContextSetUp) && phase == 1)
						{
							// The file dialog: the file name typed over the one offered, then Open.
							Find(form, typeof(System.Windows.Forms.ComboBox), A + ".cal").Text = file;
							phase = 2;
							form.BeginInvoke(new System.Windows.Forms.MethodInvoker(((System.Windows.Forms.Button)Find(form, typeof(System.Windows.Forms.Button), "Open")).PerformClick));
						}
					}
				};
				user.Start();
				ready = pi.SetupDisplayContext(0);
				user.Stop();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Check(ui.Join(30000), "set-up dialog closed");
			Check(ready, "set up");
			CheckPose(0);
		}

		static System.Windows.Forms.Control Find(System.Windows.Forms.Control parent, Type type, string text)
		{
			foreach (System.Windows.Forms.Control child in parent.Controls)
			{
				if (type.IsInstanceOfType(child) && (text == null || child.Text == text))
					return child;
				System.Windows.Forms.Control found = Find(child, type, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Drift checking of framed projector A. Knocked an inch aside, its drift targets
		/// drift past the tolerance and it is calibrated where it now stands; knocked two feet
		/// away, its targets are lost, its model goes invalid and the client is told.
		/// </summary>
		public void DriftCheckFlagsMovedProjector()
		{
			ArrayList driftFailures = ArrayList.Synchronized(new ArrayList());
			pi.OnProjectorDriftCalFailed += new ProjectorDriftCalFailedHandler(delegate(string context, string projector) { driftFailures.Add(context + " " + projector); });
			Lease(new string[] {A});
			ProjectorCal[] cals = new ProjectorCal[1];
			Check(pi.CalibrateProjectorsUsingPts(Both, 2, "1", new string[] {A}, 1, new vtTransform[] {Guess(0)}, Sets(Points(0)), Sizes(6), new string[] {""}, ref cals), "A by points: " + cals[0].calStatus);
			pi.SetContextIgnoreFailedAutoCal(Both, 2, "1", true);
			Check(pi.SetContextDriftAndCalTolerances(Both, 2, "1", 0.03, 0.12), "tolerances");
			Check(pi.SetContextDriftIntervals(Both, 2, "1", -1, 100), "intervals");

			standIns[0].Pose = new Transform(new Coord3D(1, 0, 100) / 12, new Coord3D(Math.PI, 0, 0));
			vtTransform[] xforms = null;
			DateTime end = DateTime.Now.AddSeconds(10);
			do
			{
				Thread.Sleep(100);
				pi.GetTransforms(Both, 2, "1", ref xforms, false);
			}
			while (Math.Abs(xforms[0].translation.X - 1) > 0.05 && DateTime.Now < end);
			Check(xforms[0].status == 2 && Math.Abs(xforms[0].translation.X - 1) < 0.05, "recalibrated an inch aside: " + xforms[0].translation);
			Check(driftFailures.Count == 0, "no failure reported");

			standIns[0].Pose = new Transform(new Coord3D(24, 0, 100) / 12, new Coord3D(Math.PI, 0, 0));
			end = DateTime.Now.AddSeconds(10);
			while (driftFailures.Count == 0 && DateTime.Now < end)
				Thread.Sleep(100);
			Check(driftFailures.Count > 0 && (string)driftFailures[0] == "1 " + A, "drift failure reported: " + String.Join(", ", (string[])driftFailures.ToArray(typeof(string))));
			bool valid = true;
			Check(pi.GetProjectorModelState(Both, 2, "1", A, ref valid) && !valid, "model invalid");
		}

		/// <summary>
		/// After calibration the projector and calibration reports hold the projector's data
		/// and every target's error; the target check writes each check's deviation and, per
		/// target, the mean, minimum, maximum, sigma and Cpk of those deviations.
		/// </summary>
		public void StatusAndReports()
		{
			CalibratedFromFiles(new string[0], true);
			string status = "", made = "", galvoX = "", galvoY = "", tempC = "", tempF = "", hours = "";
			Check(pi.GetProjectorReportInfo(Both, 2, "1", A, ref status, ref made, ref galvoX, ref galvoY, ref tempC, ref tempF, ref hours), "report info");
			Check(status == "Yes" && galvoX == A + "-X" && galvoY == A + "-Y" && tempC == "24.5" && tempF == "76.1" && hours == "1234.5", "report info values");

			vtCalReportPt[] points = null;
			vtTransform transform = null;
			vtProjectorParams paramSet = new vtProjectorParams();
			Check(pi.GetCalibrationReportInfo(Both, 2, "1", A, ref points, ref transform, ref paramSet), "calibration report");
			Check(points.Length == 6 && points[0].name == "R1" && points[0].state == "Located" && points[4].type == "Drift", "report points");
			foreach (vtCalReportPt p in points)
				Check(p.locationError.Magnitude < 0.01, p.name + " error " + p.locationError.Magnitude);
			Check(transform.status == 2 && paramSet.gainY == 25.1, "report transform and parameters");

			// Four reflectors and a spot with none.
			vtCalPt[] check = new vtCalPt[5];
			Array.Copy(Points(0), check, 4);
			check[4] = new vtCalPt("NONE", new Coord3D(10, 10, 0), false, false, false, false);
			string report = Path.Combine(dir, "check.txt");
			double sigma = 0, max = 0, cpk = 0;
			string worst = "";
			Check(pi.TargetCheck(Both, 2, "1", new string[] {A}, 1, Sets(check), Sizes(5), 5, 0.05, report, ref sigma, ref max, ref cpk, ref worst), "target check");
			string[] lines = File.ReadAllLines(report);
			Check(Array.IndexOf(lines, "Projector Serial Number: " + A) >= 0, "serial in report");
			double worstSigma = -1, worstMax = 0;
			string worstName = "";
			for (int t = 0; t < 4; t++)
			{
				string name = check[t].name;
				ArrayList samples = new ArrayList();
				double[] stats = null;
				foreach (string line in lines)
				{
					string[] f = line.Split('\t');
					if (f[0] == name && f.Length == 7 && f[2] == "")
						samples.Add(Number(f[6]));
					else if (f[0] == name && f.Length == 6)
						stats = new double[] {Number(f[1]), Number(f[2]), Number(f[3]), Number(f[4]), Number(f[5])};
				}
				Check(samples.Count == 5 && stats != null, name + ": five checks and a summary");
				double mean = 0, min = double.MaxValue, top = 0, ss = 0;
				foreach (double s in samples)
				{
					mean += s / 5;
					min = Math.Min(min, s);
					top = Math.Max(top, s);
				}
				foreach (double s in samples)
					ss += (s - mean) * (s - mean);
				double sd = Math.Sqrt(ss / 4);
				Check(Near(stats[0], mean) && Near(stats[1], min) && Near(stats[2], top) && Near(stats[3], sd) && Math.Abs(stats[4] - (0.05 - mean) / (3 * sd)) < 0.01 * Math.Abs(stats[4]) + 1e-3, name + " statistics");
				if (sd > worstSigma)
				{
					worstSigma = sd;
					worstMax = top;
					worstName = name;
				}
			}
			Check(worst == worstName && Near(sigma, worstSigma) && Near(max, worstMax), "the target with the largest sigma returned: " + worst);
			Check(Regex.Matches(String.Join("\n", lines), "NONE\t\\d\t\tTarget Check Failed").Count == 5, "the spot without a reflector fails every check");
		}

		/// <summary>
		/// A transform set with status 2 (inches, degrees) comes back from GetTransforms as
		/// set, with its parent frame; one set without it resets the model.
		/// </summary>
		public void TransformsRoundTrip()
		{
			Lease(new string[0]);
			vtTransform set = new vtTransform(A, 2, "TABLE", new Coord3D(3, -4, 98), new Coord3D(179, 1.5, -2));
			Check(pi.SetTransforms(Both, 2, "1", new string[] {A}, 1, new vtTransform[] {set}, false), "set");
			vtTransform[] xforms = null;
			Check(pi.GetTransforms(Both, 2, "1", ref xforms, false), "get");
			Check(xforms[0].name == A + " 1" && xforms[0].status == 2 && xforms[0].parent == "TABLE", "status and parent " + xforms[0].status);
			Check((xforms[0].translation - set.translation).Magnitude < 1e-9 && (xforms[0].rotation - set.rotation).Magnitude < 1e-9, "pose " + xforms[0].translation + " " + xforms[0].rotation);
			Check(xforms[1].status == 1, "B not placed");

			set.status = 0;
			Check(pi.SetTransforms(Both, 2, "1", new string[] {A}, 1, new vtTransform[] {set}, false), "unset");
			pi.GetTransforms(Both, 2, "1", ref xforms, false);
			Check(xforms[0].status == 1, "reset");
		}

		/// <summary>
		/// Target files: a line's first word T is followed by the name, a D before the numbers
		/// makes a drift target, inches become feet, a state code 6 ignores the target; comment
		/// lines before the count are skipped.
		/// </summary>
		public void CalFileRules()
		{
			Lease(new string[0]);
			string file = Path.Combine(dir, "rules.cal");
			File.WriteAllLines(file, CalLines(standIns[0], Reflectors(0), new string[] {"# targets", "", "6"}, true));
			string[] lines = File.ReadAllLines(file);
			lines[8] = lines[8] + " 6";
			File.WriteAllLines(file, lines);
			Check(pi.CalibrateProjectorsUsingObratecCalFiles(Both, 2, "1", new string[] {A}, 1, new string[] {file}, false), "calibration");
			vtCalPt[] points = null;
			vtTransform xform = null;
			Check(pi.GetProjectorCalPtsAndModel(Both, 2, "1", A, ref points, ref xform), "points");
			Check(points.Length == 6 && points[0].name == "R1" && (new Coord3D(points[0].location) - Reflectors(0)[0]).Magnitude < 1e-9, "name and inches");
			Check(!points[0].driftPt && points[4].driftPt && points[5].driftPt, "drift markers");
			Check(!points[4].ignore && points[5].ignore, "ignored by state code");
			Check(xform.status == 2, "model valid");
		}

		/// <summary>
		/// With parameters a few percent off, the fit misses the targets by more than the
		/// calibration tolerance and the calibration fails with the worst error; ignoring the poor
		/// position reference accepts it.
		/// </summary>
		public void PoorFitFailsUnlessIgnored()
		{
			Lease(new string[0]);
			ProjectorCal[] cals = new ProjectorCal[1];
			// No one to ask whether to locate the targets by hand.
			pi.SetContextIgnoreFailedAutoCal(Both, 2, "1", true);
			Check(pi.SetContextDriftAndCalTolerances(Both, 2, "1", 0.03, 0.05), "tolerances");
			// The gain ratio 4 % off: no pose makes up for it.
			pi.LoadLaserParameters(A, ParameterFile(A, new double[] {25.1, 1.002 * 1.04, 16390, 0.5, 0.001}));
			Check(!pi.CalibrateProjectorsUsingILSPtSets(false, Both, 2, "1", new string[] {A}, 1, Sets(Points(0)), Sizes(6), new vtTransform[] {Guess(0)}, ref cals), "fails");
			Check(cals[0].calStatus.Contains("worst target error"), cals[0].calStatus);

			Check(pi.SetProjectorIgnorePoorPositionReference(Both, 2, "1", A, true), "ignore poor reference");
			Check(pi.CalibrateProjectorsUsingILSPtSets(false, Both, 2, "1", new string[] {A}, 1, Sets(Points(0)), Sizes(6), new vtTransform[] {Guess(0)}, ref cals), "accepted: " + cals[0].calStatus);
		}

		#region Scene
		/// <summary>
		/// The reflectors as calibration points (inches), the last two drift points.
		/// </summary>
		static vtCalPt[] Points(double x)
		{
			Coord3D[] r = Reflectors(x);
			vtCalPt[] points = new vtCalPt[r.Length];
			for (int i = 0; i < r.Length; i++)
				points[i] = new vtCalPt("R" + (i + 1), r[i], i >= 4, false, false, false);
			return points;
		}

		/// <summary>
		/// The stand-in's true pose an inch and half a degree off, as a persisted transform.
		/// </summary>
		vtTransform Guess(int i)
		{
			return new vtTransform(Both[i], 2, "WORLD", new Coord3D(i * 200 + 1, -1, 101), new Coord3D(180.5, 0.5, -0.5));
		}

		static ArrayList Sets(vtCalPt[] points)
		{
			ArrayList sets = new ArrayList();
			sets.Add(points);
			return sets;
		}

		static ArrayList Sizes(int size)
		{
			ArrayList sizes = new ArrayList();
			sizes.Add(size);
			return sizes;
		}

		/// <summary>
		/// Calibrated to within 0.05 inch and 0.02 degree of the stand-ins' poses.
		/// </summary>
		void CheckPoses()
		{
			CheckPose(0);
			CheckPose(1);
		}

		void CheckPose(int i)
		{
			vtTransform[] xforms = null;
			Check(pi.GetTransforms(Both, 2, "1", ref xforms, false), "transforms");
			{
				Coord3D at = standIns[i].Pose.Translation * 12;
				Coord3D turned = standIns[i].Pose.Rotation * 180 / Math.PI;
				Coord3D off = xforms[i].rotation - turned;
				// Angles a turn apart are the same.
				off = new Coord3D(Math.IEEERemainder(off.X, 360), Math.IEEERemainder(off.Y, 360), Math.IEEERemainder(off.Z, 360));
				Check(xforms[i].status == 2 && (xforms[i].translation - at).Magnitude < 0.05 && off.Magnitude < 0.02,
					String.Format("{0} at {1} turned {2}, stands at {3} turned {4}", Both[i], xforms[i].translation, xforms[i].rotation, at, turned));
			}
		}
		#endregion

		static double Number(string text)
		{
			return Double.Parse(text, CultureInfo.InvariantCulture);
		}

		static bool Near(double a, double b)
		{
			return Math.Abs(a - b) < 2e-6;
		}
	}

	public class CalibrationTests
	{
		[Fact]
		public void PointSetsCalibrateProjectorsToThePosesTheyStandAt()
		{
			JobDomain<CalibrationJobs>.RunAlone("CalibrateByPointSets");
		}

		[Fact]
		public void TargetFilesCalibrateProjectorsToThePosesTheyStandAt()
		{
			JobDomain<CalibrationJobs>.RunAlone("CalibrateByCalFiles");
		}

		[Fact]
		public void GuidedManualCalibrationRetriesAMissedTargetThenCalibratesFromFourTracked()
		{
			JobDomain<CalibrationJobs>.RunAlone("GuidedManualCalibration");
		}

		[Fact]
		public void SetupDialogCalibratesTheSelectedProjectorFromItsTargetFile()
		{
			JobDomain<CalibrationJobs>.RunAlone("SetupDialogCalibrates");
		}

		[Fact]
		public void DriftCheckRecalibratesAKnockedProjectorAndReportsALostOne()
		{
			JobDomain<CalibrationJobs>.RunAlone("DriftCheckFlagsMovedProjector");
		}

		[Fact]
		public void ReportsAndTargetCheckFileHoldTheValues()
		{
			JobDomain<CalibrationJobs>.RunAlone("StatusAndReports");
		}

		[Fact]
		public void TransformsComeBackAsSetAndAnUnsetOneResetsTheModel()
		{
			JobDomain<CalibrationJobs>.RunAlone("TransformsRoundTrip");
		}

		[Fact]
		public void TargetFileNamesDriftMarkersUnitsAndStatesAreRead()
		{
			JobDomain<CalibrationJobs>.RunAlone("CalFileRules");
		}

		[Fact]
		public void APoorFitFailsUnlessThePoorReferenceIsIgnored()
		{
			JobDomain<CalibrationJobs>.RunAlone("PoorFitFailsUnlessIgnored");
		}
	}
}
