/*
 * Tests that drive a ClrController against an InstrumentServer on the loopback address, covering
 * actions, targets, blocking calls, parameter parsing and error codes. The Instrument helper
 * starts the server, connects the controller to the port the server reports and blocks until the
 * connection is up. Run then sets an action's parameters, runs it and waits for its completion
 * event. Each test holds an Instrument in a using block, so the connection is dropped and the
 * server stopped when the test ends. All classes share the xUnit "Controller" collection, so their
 * tests run one after another and not in parallel.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.Stubs.Instrument;
using Xunit;
using Action = Ralronix.CLR.Controller.Action;

namespace Ralronix.Tests.Controller
{
	/// <summary>
	/// A ClrController connected to its own instrument stand-in on 127.0.0.1.
	/// </summary>
	public sealed class Instrument : IDisposable
	{
		/// <summary>
		/// Built with 0; the connect call uses Server.Port, read after Start, not this argument.
		/// </summary>
		public readonly InstrumentServer Server = new InstrumentServer(0);
		public readonly ClrController Controller = new ClrController();
		/// <summary>
		/// Blocks until BeginConnect completes and fails the test after 10 s, so every test starts
		/// connected.
		/// </summary>
		public Instrument()
		{
			Server.EnvironmentPushInterval = 0;
			Server.Start();
			ManualResetEvent done = new ManualResetEvent(false);
			// Subscribed before BeginConnect so that a completion raised quickly is not missed.
			Controller.Session.Connection.OnBeginConnectComplete += delegate { done.Set(); };
			Controller.Session.Connection.BeginConnect(new IPEndPoint(IPAddress.Loopback, Server.Port), "stand-in", 5000);
			Assert.True(done.WaitOne(10000), "connect");
			// Completion is signalled whether or not the attempt worked, so Connected is checked
			// on its own.
			Assert.True(Controller.Session.Connection.Connected, "connected");
		}

		/// <summary>
		/// Sets the action up from its words, runs it and returns its result.
		/// </summary>
		public ActionData Run(Action action, params string[] words)
		{
			// A false result stops the test here, before anything is sent to the server.
			Assert.True(action.SetParameters(words), "SetParameters");
			ActionData result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			// Attached before Execute because an action may complete inside Execute; the
			// NOT_CONNECTED test reads its result right after Execute without waiting.
			action.OnActionComplete += delegate(object s, ActionDataEventArgs e) { result = e.Data; done.Set(); };
			action.Execute(Controller);
			// On a timeout the message lists the session's active transaction IDs, showing which
			// replies were still awaited.
			Assert.True(done.WaitOne(20000), action.GetType().Name + " did not complete, waiting for "
				+ String.Join(",", Array.ConvertAll(Controller.Session.ActiveTransIDs, delegate(int i) { return i.ToString(); })));
			return result;
		}

		public void Dispose()
		{
			// Disconnects the client first, then stops the server it was talking to.
			Controller.Session.Connection.Disconnect();
			Server.Stop();
		}
	}

	[Collection("Controller")]
	public class ControllerJobTests
	{
		/// <summary>
		/// Radians to degree text in round-trip "R" format, so parsing the text gives back the same
		/// double; Math.PI / 2 gives "90".
		/// </summary>
		private static string Deg(double rad) { return (rad * 180.0 / Math.PI).ToString("R"); }
		/// <summary>
		/// Metres to millimetre text, e.g. 4.0 gives "4000".
		/// </summary>
		private static string Mm(double m) { return (m * 1000.0).ToString("R"); }

		/// <summary>Words az, el, range (degrees, mm) of a scene point given in metres.</summary>
		private static string[] Aer(double x, double y, double z)
		{
			// Goes through AzElRange, so the words name exactly the az, el and range that the
			// action converts back to this point.
			AzElRange aer = new AzElRange(new AsiPoint3D(x, y, z));
			return new string[] { Deg(aer.Az), Deg(aer.El), Mm(aer.Range) };
		}

		[Fact]
		public void MovePosition_PointsTheBeam()
		{
			using (Instrument ins = new Instrument())
			{
				// Words are key, azimuth and elevation in degrees and range in mm; the result
				// comes back in radians and metres, so 10 reads as 0.1745 rad and 4000 as 4.0 m.
				MovePositionActionData d = (MovePositionActionData)ins.Run(new MovePositionAction(), "MovePosition", "10", "-5", "4000");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				Assert.Equal(10.0 * Math.PI / 180, d.Azimuth, 9);
				Assert.Equal(-5.0 * Math.PI / 180, d.Elevation, 9);
				Assert.Equal(4.0, d.Range, 9);
				// Reading the server's beam range shows that the move reached the instrument, not
				// only the returned data.
				Assert.Equal(4.0, ins.Server.Instrument.Beam.Range, 9);
			}
		}

		[Fact]
		public void ToolingBall_GivesTheBallCentreAndRadius()
		{
			using (Instrument ins = new Instrument())
			{
				// Points the beam in mm at (-0.4, 0.1, 3.99) m, 10 mm short of the ball centre the
				// next action must report.
				ins.Run(new MovePositionXYZAction(), "MovePositionXYZ", "-400", "100", "3990");
				// The 12.7 word is in mm and returns as radius 0.0127 m.
				SphereActionData d = (SphereActionData)ins.Run(new ToolingBallAction(), "ToolingBall", "tb1", "12.7");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				Assert.Equal(-0.4, d.ActionData.ToAsiPoint3D().X, 4);
				Assert.Equal(0.1, d.ActionData.ToAsiPoint3D().Y, 4);
				Assert.Equal(4.0, d.ActionData.ToAsiPoint3D().Z, 4);
				Assert.Equal(0.0127, d.Radius, 9);
			}
		}

		[Fact]
		public void Hole_GivesTheHoleCentreAndAxis()
		{
			using (Instrument ins = new Instrument())
			{
				// c is the hole centre and a a point 10 mm nearer the instrument along z; the
				// words give the centre, then a, then the centre again.
				string[] c = Aer(1.5, -0.1, 5.0), a = Aer(1.5, -0.1, 4.99);
				LineActionData d = (LineActionData)ins.Run(new HoleAction(), "Hole", "h1",
					c[0], c[1], c[2], a[0], a[1], a[2], c[0], c[1], c[2], "15", "false");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				AsiPoint3D centre = d.ActionData.ToAsiPoint3D();
				Assert.Equal(1.5, centre.X, 4);
				Assert.Equal(-0.1, centre.Y, 4);
				Assert.Equal(5.0, centre.Z, 4);
				// Z2 below the centre's z means the axis runs from the hole toward the origin.
				Assert.True(d.Z2 < centre.Z, "axis points to the instrument");
			}
		}

		[Fact]
		public void CircleScan_FitsTheEdgeOfTheBoredHole()
		{
			using (Instrument ins = new Instrument())
			{
				// Centre and normal (mm), radius 15, 10 lines, cosine 0.5, 5 mm around, spacing 0.03
				// degrees, stacking 1, decimation 96, doppler, quality 30, no hole search.
				CircleScanAction action = new CircleScanAction();
				CircleScanActionData d = (CircleScanActionData)ins.Run(action, "CircleScan", "c1",
					"1500", "-100", "5000", "0", "0", "-1", "15", "10", "0.5", "5", "0.03", "1", "96", "true", "30", "false");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				Assert.Equal(1.5, d.X, 4);
				Assert.Equal(-0.1, d.Y, 4);
				Assert.Equal(5.0, d.Z, 4);
				Assert.Equal(0.015, d.Radius, 4);
				// AngleCompare keeps the cosine word as given, 0.5.
				Assert.Equal(0.5, action.AngleCompare);

				// At 0.01 degrees each line takes three passes; with quality 100 none keeps a point.
				d = (CircleScanActionData)ins.Run(new CircleScanAction(), "CircleScan", "c2",
					"1500", "-100", "5000", "0", "0", "-1", "15", "10", "0.5", "5", "0.01", "1", "96", "true", "100", "false");
				// The second run differs only in spacing 0.01 and quality 100, and must fail with
				// the circle-fit error.
				Assert.Equal(ClrError.ERR_ACT_ERROR_CIRCLESCAN_CIRCLEFIT, d.ErrorCode);
			}
			// The action writes its points to Hole-<time>.txt and HoleFit-<time>.txt here.
			foreach (string file in Directory.GetFiles(".", "Hole*-*.txt"))
				File.Delete(file);
		}

		[Fact]
		public void HoleTarget_FindsTheHoleByRobustHole()
		{
			string log;
			using (Instrument ins = new Instrument())
			{
				// Created before the run so the same path can be used for cleanup; file names are
				// joined to it by plain concatenation.
				log = ins.Controller.Session.GenerateLogDirectory(true, DateTime.Now);
				ITarget target = Array.Find(ins.Controller.TargetCatalog.LoadedTargets,
					delegate(ITargetDescriptor t) { return t.Name == "Hole"; }).CreateNewTargetInstance();
				// 0.03 m diameter, hence the expected radius of 0.015 m.
				target.SetSettingValue("Diameter", 0.03);
				// 0.2 mm spacing, which sets the 0.4 mm step back named below.
				target.SetSettingValue("PointSpacing", 0.0002);
				target.InputGeometry = new InputGeometryPoint(new AzElRange(new AsiPoint3D(1.5, -0.1, 5.0)));
				CircleOutputGeometry circle = null;
				TargetOutputGeometry end = null;
				ManualResetEvent done = new ManualResetEvent(false);
				// Keeps only the last progress geometry; a progress event that is not a circle
				// would set it to null.
				target.OnTargetProgress += delegate(object s, TargetOutputGeometry e) { circle = e as CircleOutputGeometry; };
				target.OnTargetFinished += delegate(object s, TargetOutputGeometry e) { end = e; done.Set(); };
				target.BeginExecute(ins.Controller);
				Assert.True(done.WaitOne(20000), "hole target finished");
				// Error 0 means success; ErrorString becomes the failure message.
				Assert.True((int)end.Error == 0, end.ErrorString);
				// The centre is checked to 1 mm, coarser than the action tests, as the target
				// finds the hole itself.
				AsiPoint3D centre = circle.Vector.Point.ToAsiPoint3D();
				Assert.Equal(1.5, centre.X, 3);
				Assert.Equal(-0.1, centre.Y, 3);
				Assert.Equal(5.0, centre.Z, 3);
				// The fit steps back two points (2 x 0.2 mm) from each edge it finds.
				Assert.InRange(circle.Radius, 0.015, 0.0156);
			}
			// RobustHole writes these to the day's log folder, here a relative folder C:\CLR\Log\<date>.
			File.Delete(log + "RobustHole.txt");
			// Only an empty folder is removed, so other files logged that day are kept.
			File.Delete(log + "HolePlane2.txt");
			if (Directory.GetFileSystemEntries(log).Length == 0)
				Directory.Delete(log);
		}

		[Fact]
		public void LineScan_CompletesWithThePointsOfTheWall()
		{
			using (Instrument ins = new Instrument())
			{
				// Start (-200, 0, 5000) and end (200, 0, 5000) in mm with normal (0, 0, -1): a
				// line across the wall at z = 5 m.
				ScanActionData d = (ScanActionData)ins.Run(new LineScanAction(), "LineScan", "scan1",
					"-200", "0", "5000", "200", "0", "5000", "0", "0", "-1", "2", "50", "0.05", "1", "1", "false", "30");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				Assert.True(d.ScanData.Count > 10, "points: " + d.ScanData.Count);
				foreach (AzElRangeQuality p in d.ScanData)
				{
					// Every returned point must lie on that wall to 1 mm.
					Assert.Equal(5.0, p.ToAsiPoint3D().Z, 3);
				}
			}
		}

		[Fact]
		public void UserScan_TakesTheScanLinesAfterTheMetrologyFlag()
		{
			using (Instrument ins = new Instrument())
			{
				// The last word is one comma-separated scan line; more than ten points show that
				// it was parsed and scanned.
				ScanActionData d = (ScanActionData)ins.Run(new UserScanAction(false), "UserScan", "u1", "30", "false",
					"SCAN LINE,-2,0,5000,2,0,5000,0.05,1,1,false");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				Assert.True(d.ScanData.Count > 10, "points: " + d.ScanData.Count);
			}
		}

		[Fact]
		public void RelativeMCM_CalibratesFromFrontAndBackReadings()
		{
			using (Instrument ins = new Instrument())
			{
				// Each pass turns the head over and swings round between the balls in back sight.
				ins.Server.Instrument.SlewRate = 3600.0;
				// TruthPoints gets one view of three ball positions; the action reads each ball
				// from the front and the back.
				RelativeMCMCalibrationAction mcm = new RelativeMCMCalibrationAction();
				MList<AzElRange> view = new MList<AzElRange>();
				view.Add(new AzElRange(new AsiPoint3D(-0.4, 0.1, 4.0)));
				view.Add(new AzElRange(new AsiPoint3D(0.3, 0.3, 4.2)));
				view.Add(new AzElRange(new AsiPoint3D(-0.1, -0.4, 4.4)));
				mcm.TruthPoints.Add(view);
				RelativeMCMCalibrationActionData d = (RelativeMCMCalibrationActionData)ins.Run(mcm, "MCM", "rmcm", "12.7");
				Assert.Equal(ClrError.NoError, d.ErrorCode);
				// Confidence must beat the session's RelativeMCMCalibrationQuality preference.
				Assert.True(d.Confidence > ins.Controller.Session.Prefs.RelativeMCMCalibrationQuality, "confidence " + d.Confidence);
				// One front-sight point per truth point, the first at the first ball.
				Assert.Equal(3, d.FsPoints[0].Count);
				Assert.Equal(-0.4, d.FsPoints[0][0].ToAsiPoint3D().X, 4);
			}
			// The action writes its parameter files under the relative name C:\CLR\log\RMCM...
			foreach (string file in Directory.GetFiles(".", @"C:\CLR\log\RMCMC-*"))
				File.Delete(file);
			// Directories matching the pattern are removed with their contents.
			foreach (string dir in Directory.GetDirectories(".", @"C:\CLR\log\RMCMC-*"))
				Directory.Delete(dir, true);
		}

		[Fact]
		public void SelfTest_RunsToItsEndAndCalibratesTheMirror()
		{
			using (Instrument ins = new Instrument())
			{
				// Run returning true only shows the test started; the status handler reports when
				// it finishes.
				SelfTest test = new SelfTest(ins.Controller);
				SelfTestStatusEventArgs last = null;
				ManualResetEvent done = new ManualResetEvent(false);
				test.OnStatus += delegate(object s, SelfTestStatusEventArgs e)
				{
					last = e;
					// Only the Finished state releases the wait, so last holds the final status.
					if (e.State == SelfTest.State.Finished) done.Set();
				};
				Assert.True(test.Run());
				Assert.True(done.WaitOne(20000), "self test finished");
				Assert.True(last.PassedOverall == true, last.ToString());
				// The first run calibrates the instrument's mirror offset to
				// SimulatedInstrument.TrueMirrorOffset.
				Assert.Equal(SimulatedInstrument.TrueMirrorOffset, ins.Server.Instrument.MirrorOffset, 5);

				// A mirror reading far below the stored offset fails the test and leaves the offset.
				CfgCompensation comp = (CfgCompensation)ins.Controller.SynchronousCallWrapper.GetConfig(ConfigType.Compensation);
				SelfTestConstants k = comp.SelfTestConstants;
				k.MirrorOffset = 0.001;
				comp.SelfTestConstants = k;
				ins.Controller.SynchronousCallWrapper.SetConfig(comp);
				// Run is called only once the first test has stopped, and done is reset so the
				// earlier Finished cannot end the wait.
				while (test.Running)
					Thread.Sleep(10);
				done.Reset();
				Assert.True(test.Run());
				Assert.True(done.WaitOne(20000), "second self test finished");
				Assert.True(last.PassedOverall == false, last.ToString());
				// The failing run leaves 0.001, the value SetConfig wrote, in place.
				Assert.Equal(0.001, ins.Server.Instrument.MirrorOffset, 9);
			}
		}

		[Fact]
		public void BlockingCalls_ReturnWhatTheInstrumentHolds()
		{
			using (Instrument ins = new Instrument())
			{
				SynchronousCallWrapper sync = ins.Controller.SynchronousCallWrapper;
				sync.SetPosition(new AzElRange(0.1, 0.05, 4.5));
				AzElRange pos = sync.GetPosition();
				Assert.Equal(0.1, pos.Az, 9);
				Assert.Equal(0.05, pos.El, 9);
				Assert.Equal(4.5, pos.Range, 9);
				// 1.0 and 60.0 are the focus limits the server holds when it starts.
				Assert.Equal(new double[] { 1.0, 60.0 }, sync.GetFocusLimits());
			}
		}
	}

	/// <summary>
	/// Rules the jobs rest on.
	/// </summary>
	[Collection("Controller")]
	public class ControllerRuleTests
	{
		[Fact]
		public void BlockingCall_TimesOutWhenTheInstrumentStaysBusy_AndStopsIt()
		{
			using (Instrument ins = new Instrument())
			{
				ClrController c = ins.Controller;
				SynchronousCallWrapper sync = c.SynchronousCallWrapper;
				// Set while idle; the busy check further down shows the same setter then throws.
				sync.Timeout = 300;
				bool stopped = false;
				c.OnStop += delegate { stopped = true; };
				// In a group the request goes out behind a slow move, which the stand-in works on
				// first, so no reply comes within the timeout.
				Assert.True(c.StartGroup() > 0);
				// Both calls return a positive value when the request is queued.
				Assert.True(c.MoveTo(1.0, 0.0, 1.0) > 0);
				Exception busy = Assert.ThrowsAny<Exception>(delegate { sync.Timeout = 100; });
				Assert.Contains("CannotChangeTimeoutWhileBusy", busy.Message);
				DateTime start = DateTime.Now;
				Exception ex = Assert.ThrowsAny<Exception>(delegate { sync.GetPosition(); });
				Assert.Contains("Timeout", ex.Message);
				// At least 250 ms shows the call waited for its 300 ms timeout rather than failing
				// at once.
				Assert.InRange((DateTime.Now - start).TotalMilliseconds, 250, 5000);
				// Leaves time for the stop after the timeout to raise OnStop and halt the beam.
				Thread.Sleep(500);
				Assert.True(stopped, "StopAll raised OnStop");
				// The move aimed at az 1.0 rad, so a beam below 0.5 rad shows it was stopped
				// partway.
				Assert.True(ins.Server.Instrument.Beam.Az < 0.5, "the move was stopped");
			}
		}

		[Fact]
		public void ErrorReply_EndsItsRequest_SoTheNextGoesOut()
		{
			using (Instrument ins = new Instrument())
			{
				SynchronousCallWrapper sync = ins.Controller.SynchronousCallWrapper;
				// Minimum above maximum draws an error reply, which the wrapper throws as
				// TxnError.
				Exception ex = Assert.ThrowsAny<Exception>(delegate { sync.SetFocusLimits(2.0, 1.0); });
				Assert.Contains("TxnError", ex.Message);
				Assert.False(ins.Controller.Session.IsBusy, "busy after the error reply");
				// The refused call left the limits unchanged, and the next request gets its reply.
				Assert.Equal(new double[] { 1.0, 60.0 }, sync.GetFocusLimits());
			}
		}

		[Fact]
		public void ErrorReply_EndsTheEdgeActionsWithItsError()
		{
			using (Instrument ins = new Instrument())
			{
				// Without a scene the stand-in answers a measurement with an error reply.
				ins.Server.Instrument.Scene = null;
				PointActionData d = (PointActionData)ins.Run(new EdgeAction(), "Edge", "e1", "0", "0", "0", "5000", "1", "0", "5000");
				// The measurement's error reply becomes GeneralSWErrorException in the action's
				// data.
				Assert.Equal(ClrError.GeneralSWErrorException, d.ErrorCode);
				d = (PointActionData)ins.Run(new EdgeSearchAction(), "EdgeSearch", "e2", "0", "0", "5000", "1", "0", "5000", "1", "1", "1", "5", "false");
				Assert.Equal(ClrError.GeneralSWErrorException, d.ErrorCode);
			}
		}

		[Fact]
		public void Request_WithoutConnection_ReturnsNotConnected()
		{
			// Never connected, so every request path must report that.
			ClrController c = new ClrController();
			Assert.Equal((int)ClrError.NOT_CONNECTED, c.MeasureSurface());
			ActionData edge = null;
			EdgeSearchAction search = new EdgeSearchAction();
			search.OnActionComplete += delegate(object s, ActionDataEventArgs e) { edge = e.Data; };
			search.Execute(c);
			// Read without waiting: the action completes inside Execute with NOT_CONNECTED.
			Assert.Equal(ClrError.NOT_CONNECTED, edge.ErrorCode);
			Exception ex = Assert.ThrowsAny<Exception>(delegate { c.SynchronousCallWrapper.GetPosition(); });
			// The blocking wrapper throws instead of returning a code.
			Assert.Contains("GetPositionCallFailed", ex.Message);
		}

		[Theory]
		[InlineData(typeof(SurfaceAction), 2)]
		[InlineData(typeof(ToolingBallAction), 3)]
		[InlineData(typeof(RelativeMCMCalibrationAction), 3)]
		[InlineData(typeof(MovePositionAction), 4)]
		[InlineData(typeof(SurfacePointEnhancedAction), 8)]
		[InlineData(typeof(HoleAction), 13)]
		[InlineData(typeof(LineScanAction), 18)]
		[InlineData(typeof(SectionCutAction), 21)]
		[InlineData(typeof(TrackTapeAction), 23)]
		public void SetParameters_RefusesTooFewWords(Type type, int count)
		{
			// count words of "1", with the key first and boolean or mode words where "1" would not
			// parse.
			string[] words = new string[count];
			for (int i = 0; i < count; i++)
				words[i] = "1";
			words[0] = "KEY";
			if (type == typeof(HoleAction)) words[12] = "false";
			if (type == typeof(LineScanAction)) words[16] = "false";
			if (type == typeof(SectionCutAction)) words[16] = "AllOn";
			Action a = (Action)Activator.CreateInstance(type);
			// The short array holds count - 1 nulls, so it is refused for its length or content
			// alike.
			Assert.False(a.SetParameters(new string[count - 1]), "one word short");
			Assert.True(((Action)Activator.CreateInstance(type)).SetParameters(words), "enough words");
		}

		[Fact]
		public void UserUnits_ConvertToRadiansAndMetres()
		{
			MovePositionAction a = new MovePositionAction();
			// 90 and -45 degrees become π/2 and -π/4 rad, and 2500 mm becomes 2.5 m.
			Assert.True(a.SetParameters(new string[] { "MovePosition", "90", "-45", "2500" }));
			Assert.Equal(Math.PI / 2, a.Azimuth, 12);
			Assert.Equal(-Math.PI / 4, a.Elevation, 12);
			Assert.Equal(2.5, a.Range, 12);
			// A word that is not a number makes SetParameters return false.
			Assert.False(new MovePositionAction().SetParameters(new string[] { "MovePosition", "x", "0", "0" }));

			System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
			// The converters read mm and degrees into metres and radians: 25.4 gives 0.0254, 180
			// gives π.
			Assert.Equal(0.0254, (double)new LinearConverter().ConvertFrom(null, inv, "25.4"), 12);
			Assert.Equal(Math.PI, (double)new AngleConverter().ConvertFrom(null, inv, "180"), 12);
			Assert.Equal(DisplayFormat.TheInstance.FormatAngleToString(90.0),
				new AngleConverter().ConvertTo(null, inv, Math.PI / 2, typeof(string)));
		}

		[Fact]
		public void EvaluateMCM_ReadingsWithOnlyNoise_MoveNoBall()
		{
			// Five balls read from both sides with 5 µm noise: the front and back readings cannot
			// tell where the head points, so the compensation written must not turn it.
			double[][] balls = { new[] { -0.4, 0.1, 4.0 }, new[] { 0.3, 0.3, 4.2 }, new[] { -0.1, -0.4, 4.4 }, new[] { 0.5, -0.3, 4.3 }, new[] { -0.6, -0.2, 4.5 } };
			// A fixed seed makes the noise, ±5e-6 m per axis, the same on every run.
			Random rand = new Random(7);
			for (int trial = 0; trial < 8; trial++)
			{
				CalDriveFile df = new CalDriveFile();
				foreach (double[] b in balls)
				{
					for (int side = 0; side < 2; side++)
					{
						AzElRange aer = new AzElRange(new AsiPoint3D(b[0] + (rand.NextDouble() - 0.5) * 1e-5,
							b[1] + (rand.NextDouble() - 0.5) * 1e-5, b[2] + (rand.NextDouble() - 0.5) * 1e-5));
						// The back reading of the same ball is made by flipping the front reading
						// and taking 2π off its elevation.
						if (side == 1)
						{
							aer = aer.Flip();
							aer.El -= 2 * Math.PI;
						}
						CalDriveFileMeasurement m = new CalDriveFileMeasurement();
						m.AER = aer;
						m.PointNom = new AsiPoint3D(b[0], b[1], b[2]);
						m.FrontSite = side == 0;
						m.Confidence = 95;
						df.Measurements.Add(m);
					}
				}
				CfgCompensation comp = new CfgCompensation();
				System.Collections.Generic.List<CalibrationControlPt> pts;
				CalibrationParameters proposed;
				double confidence;
				// Evaluated on a fresh, unconnected session; a false result or low confidence
				// fails the trial.
				Assert.True(MCMCalibrationAction.EvaluateMCM(new ClrController().Session, new TMapper(),
					new System.Collections.Generic.List<CalDriveFile> { df }, new System.Collections.Generic.List<AsiTransformationMatrix> { new AsiTransformationMatrix() },
					comp, out pts, out proposed, out confidence), "confidence " + confidence);
				// Rebuilds a mapper from the compensation just written, as the instrument would
				// apply it.
				TMapper written = new TMapper();
				written.FromCfgCompensation(comp);
				foreach (double[] b in balls)
				{
					AsiPoint3D p = new AsiPoint3D(b[0], b[1], b[2]);
					// Each nominal ball must map back within 0.05 mm of itself, so noise alone
					// moves no ball.
					Assert.True(written.Compensate(new AzElRange(p)).ToAsiPoint3D().Distance(p) < 0.00005, "trial " + trial);
				}
			}
		}

		[Fact]
		public void ErrorLookup_SuccessReadsNone_ForBothSuccessCodes()
		{
			// Both code 0 and NoError read "None".
			Assert.Equal("None", ClrController.ErrorLookup((ClrError)0));
			Assert.Equal("None", ClrController.ErrorLookup(ClrError.NoError));
			Assert.Equal("Client is not connected to the server.", ClrController.ErrorLookup(ClrError.NOT_CONNECTED));
			// InvalidRequest's text carries its numeric code.
			Assert.Contains("-10021", ClrController.ErrorLookup(ClrError.InvalidRequest));
		}
	}
}
