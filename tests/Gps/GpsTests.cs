/*
 * Tests GPSInteractor through the GpsDomain class fixture: each test passes a job name to the
 * fixture's Run. GpsJobs.Run finds the public method of that name by reflection and calls it. It
 * returns null on success or the failure's text, and in a finally block it disposes the interactor
 * and stops the positioning system. Every job calls Start first, which brings up a
 * PositioningSystem on the configured port and an interactor, and waits until both frames are
 * leased. WaitFor polls while pumping window messages. The form jobs run Windows Forms on an STA
 * thread and use timers to read and drive the open form, reaching private controls through Field.
 */
using System;
using System.Collections;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.Surveyor;
using Obratec.Tests.Projectors;
using PositioningStandIn;
using ProjectorStandIn;
using Xunit;

namespace MiraTro.Tests.Gps
{
	/// <summary>
	/// A domain whose configuration file points the positioning connection (gpsMulticastIP,
	/// gpsMulticastPort) at 127.0.0.1 and a free port, as a user's configuration file does.
	/// </summary>
	public class GpsDomain : JobDomain<GpsJobs>
	{
		public GpsDomain() : base("gpsMulticast")
		{
		}
	}

	/// <summary>
	/// GPSInteractor against the positioning stand-in (default scene: frames TOOL at
	/// 120,120,0 in turned 30 deg about Z and LASER at 60,180,48 in turned 90 deg, three
	/// transmitters, three monuments).
	/// </summary>
	public class GpsTests : IClassFixture<GpsDomain>
	{
		/// <summary>
		/// IClassFixture gives all tests in the class one shared GpsDomain instance.
		/// </summary>
		private readonly GpsDomain _domain;

		public GpsTests(GpsDomain domain)
		{
			_domain = domain;
		}

		[Fact]
		public void LeasesAnnouncedFramesWithTheirTransforms()
		{
			_domain.Run("Lease");
		}

		[Fact]
		public void MovingFrameIsUncertainUntilItSettles()
		{
			_domain.Run("Moving");
		}

		[Fact]
		public void VanishedFrameIsReportedOnceAsUncertain()
		{
			_domain.Run("Vanish");
		}

		[Fact]
		public void MetrologyStatusGivesTheFramesDiagnosticTree()
		{
			_domain.Run("Metrology");
		}

		[Fact]
		public void DiagnosticFormListsTheFrames()
		{
			_domain.Run("DiagnosticForm");
		}

		[Fact]
		public void FrameSetUpJoinsFramesToAProjector()
		{
			_domain.Run("FrameSetUp");
		}
	}

	public class GpsJobs : Jobs
	{
		private PositioningSystem _system;
		private GPSInteractor _gps;
		/// <summary>
		/// Changed with Interlocked from event handlers, which may run on a thread other than the
		/// job's.
		/// </summary>
		private int _ready;
		private int _statusChanges;

		public override string Run(string job, int port, string dir)
		{
			try
			{
				// GetMethod with only a name finds public methods only, so private helpers such as
				// Start cannot be run as jobs. An unknown name makes GetMethod return null, and
				// the NullReferenceException that follows is not caught here.
				GetType().GetMethod(job).Invoke(this, null);
				return null;
			}
			catch (TargetInvocationException e)
			{
				// Failures inside a job arrive wrapped in TargetInvocationException. The inner
				// exception's text is returned rather than thrown.
				return e.InnerException.ToString();
			}
			finally
			{
				// Cleanup runs whether the job passed or failed. A job that has already stopped
				// the system sets _system to null to skip this step.
				if (_gps != null)
					_gps.Dispose();
				if (_system != null)
					_system.Stop();
			}
		}

		/// <summary>
		/// Starts the stand-in at the configured port and an interactor, and waits for both frames.
		/// </summary>
		private void Start()
		{
			_system = new PositioningSystem();
			// The system announces on loopback at the port in the gpsMulticastPort setting, the
			// connection the interactor is configured for.
			_system.Start(new IPEndPoint(IPAddress.Loopback, int.Parse(System.Configuration.ConfigurationManager.AppSettings["gpsMulticastPort"])));
			_gps = new GPSInteractor();
			// Only ready notifications are counted; Lease expects exactly one.
			_gps.GPSReadyEvent += ready => { if (ready) Interlocked.Increment(ref _ready); };
			_gps.OnFrameStatusChange += count => Interlocked.Increment(ref _statusChanges);
			// Two transforms means TOOL and LASER are both leased.
			Assert.True(WaitFor(() => _gps.GetNumberofAvailableTransforms() == 2, 5000), "frames not leased");
		}

		private static bool WaitFor(Func<bool> done, int ms)
		{
			// The wall-clock deadline is checked only after a failed test of the condition, so a
			// slow condition can overrun it by one check.
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!done())
			{
				if (DateTime.Now > end)
					return false;
				// Runs pending window messages on this thread, so work posted to its message loop
				// can proceed while waiting.
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		private static vtTransform Find(vtTransform[] all, string name)
		{
			// Array.Find gives null when no name matches, which is turned into a failure that
			// names the missing frame.
			vtTransform found = Array.Find(all, t => t.name == name);
			Assert.True(found != null, name + " missing");
			return found;
		}

		private static void Near(double x, double y, double z, ICoord3D actual, double tolerance)
		{
			// Each axis is checked on its own against the tolerance; a tolerance of 0 demands
			// exact values.
			Assert.True(Math.Abs(actual.X - x) <= tolerance && Math.Abs(actual.Y - y) <= tolerance && Math.Abs(actual.Z - z) <= tolerance,
				string.Format("expected ({0}, {1}, {2}), got {3}", x, y, z, actual));
		}

		public void Lease()
		{
			Start();
			vtTransform[] all = _gps.GetAvailableTransforms();
			Assert.Equal(2, all.Length);
			vtTransform tool = Find(all, "TOOL");
			// Transforms are in inches: 120,120,0 here is the 10,10,0 ft the diagnostic form
			// shows.
			Near(120, 120, 0, tool.translation, 1e-9);
			// This rotation is in degrees, 30 about Z. UserToTool.Rotation in FrameSetUp is in
			// radians.
			Near(0, 0, 30, tool.rotation, 1e-9);
			Assert.Equal("WORLD", tool.parent);
			Assert.Equal((int)GPS_COHERENCY_TYPE.COHERENCY_DATA_VALID, tool.status);
			Near(60, 180, 48, Find(all, "LASER").translation, 1e-9);
			Assert.Equal(1, _ready);
			Assert.True(_statusChanges > 0);
		}

		public void Moving()
		{
			Start();
			// A refused status query must not leave the interactor deaf to frame changes.
			MetrologyStatusData none = null;
			// A frame that does not exist gives false and leaves the ref argument null.
			Assert.False(_gps.GetFrameMetrologyStatus("NONE", ref none));
			Assert.Null(none);
			// Moves LASER 12 in along X, from 60 to 72, with unchanged angles.
			_system.Move("LASER", 72, 180, 48, 0, 0, 90);
			// The moved frame must first report uncertain and then valid, while TOOL stays valid
			// throughout.
			Assert.True(WaitFor(() => Find(_gps.GetAvailableTransforms(), "LASER").status == (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_UNCERTAIN, 2000), "never uncertain");
			Assert.True(WaitFor(() => Find(_gps.GetAvailableTransforms(), "LASER").status == (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_VALID, 3000), "never settled");
			Near(72, 180, 48, Find(_gps.GetAvailableTransforms(), "LASER").translation, 1e-9);
			Assert.Equal((int)GPS_COHERENCY_TYPE.COHERENCY_DATA_VALID, Find(_gps.GetAvailableTransforms(), "TOOL").status);
		}

		public void Vanish()
		{
			Start();
			int lastCount = -1;
			// Added after Start, so it only sees changes from here on; lastCount keeps the count
			// from the latest one.
			_gps.OnFrameStatusChange += count => lastCount = count;
			_system.Drop("TOOL");
			// Once TOOL leaves Frames, the next list still holds it once, as uncertain with a zero
			// translation, and the list after that has only LASER.
			Assert.True(WaitFor(() => !_gps.Frames.ContainsKey("TOOL"), 4000), "TOOL never dropped");
			// The latest change reported one frame left.
			Assert.Equal(1, lastCount);
			Assert.Equal(2, _gps.GetNumberofAvailableTransforms());
			vtTransform[] all = _gps.GetAvailableTransforms();
			Assert.Equal(2, all.Length);
			vtTransform tool = Find(all, "TOOL");
			Assert.Equal((int)GPS_COHERENCY_TYPE.COHERENCY_DATA_UNCERTAIN, tool.status);
			Near(0, 0, 0, tool.translation, 0);
			Assert.Equal((int)GPS_COHERENCY_TYPE.COHERENCY_DATA_VALID, Find(all, "LASER").status);
			// Reported once only.
			all = _gps.GetAvailableTransforms();
			Assert.Single(all);
			Assert.Equal("LASER", all[0].name);
		}

		public void Metrology()
		{
			Start();
			MetrologyStatusData status = null;
			Assert.True(_gps.GetFrameMetrologyStatus("TOOL", ref status));
			GPSFrameStatus frame = Assert.Single(status.Frames);
			Assert.Equal("TOOL", frame.Name);
			Assert.True(frame.Tracked);
			Assert.Equal(12, frame.DetectorRays.Count);
			Assert.All(frame.DetectorRays, ray => Assert.True(ray.Visible));
			// D1 sits 12,12,0 in from the frame origin (10,10,0 ft, turned 30 deg): every pair of
			// transmitters places it there.
			Assert.Equal(new[] { "D1", "D2", "D3", "D4" }, status.Detectors.ConvertAll(d => d.Name).ToArray());
			// c and s are cos 30° and sin 30°. D1 is 1,1 ft in the frame, so turned by 30° and
			// moved to 10,10 it is at 10+c-s, 10+s+c, about 10.366, 11.366 ft.
			double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
			// Three transmitters give three pairs, and each pair must place D1 at the same point.
			Assert.Equal(3, status.Detectors[0].TransmitterPairs.Count);
			foreach (GPSTransmitterPair pair in status.Detectors[0].TransmitterPairs)
			{
				Assert.True(pair.Valid);
				Near(10 + c - s, 10 + s + c, 0, new Coord3D(pair.X, pair.Y, pair.Z), 1e-3);
			}
			GPSTransmitterStatus t2 = status.Transmitters[1];
			Assert.Equal("T2", t2.Name);
			// T2 belongs to groups 1 and 2.
			Assert.Equal(new[] { 1, 2 }, t2.GroupIDs);
			// M3 (50,50,0 ft) is beyond the 40 ft range of T2 at (20,0,10).
			Assert.Equal(new[] { true, true, false }, t2.Monuments.ConvertAll(m => m.Visible).ToArray());
			// T2 at (20,0,10) to M3 at (50,50,0) gives differences 30, 50 and 10, so the distance
			// is sqrt(3500), about 59.16 ft, compared to 9 decimal places.
			Assert.Equal(Math.Sqrt(30 * 30 + 50 * 50 + 10 * 10), t2.Monuments[2].Distance, 9);
			// A system that does not answer gives no status.
			_system.Stop();
			status = null;
			Assert.False(_gps.GetFrameMetrologyStatus("LASER", ref status));
			// Nulled because the system is already stopped, so the finally block in Run skips it.
			_system = null;
		}

		/// <summary>
		/// Runs the body on a UI thread, as the host does.
		/// </summary>
		private static void OnUiThread(ThreadStart body)
		{
			Exception failure = null;
			// Exceptions are caught on the new thread and rethrown, wrapped, on the calling
			// thread. Otherwise they would never reach the job's catch.
			Thread ui = new Thread(() => { try { body(); } catch (Exception e) { failure = e; } });
			// Windows Forms needs a single-threaded apartment for its forms and controls.
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			ui.Join();
			if (failure != null)
				throw new Exception("on the UI thread", failure);
		}

		private static T Field<T>(object owner, string name)
		{
			// Reads a private instance field by name. A wrong name makes GetField return null and
			// GetValue throw.
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public void DiagnosticForm()
		{
			Start();
			string[] rows = null;
			OnUiThread(() =>
			{
				// A Windows Forms timer ticks on this thread's message loop, so its tick only runs
				// while a form is pumping messages here.
				System.Windows.Forms.Timer look = new System.Windows.Forms.Timer();
				look.Interval = 500;
				look.Tick += delegate
				{
					// Stopped first so that the tick body runs once.
					look.Stop();
					// The form is found among the open forms by its name, GPSFrameForm.
					Form form = Application.OpenForms["GPSFrameForm"];
					ListView list = Field<ListView>(form, "frameList");
					rows = new string[list.Items.Count];
					for (int i = 0; i < rows.Length; i++)
					{
						ListViewItem item = list.Items[i];
						rows[i] = string.Join(" ", item.Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text);
					}
					// Prefixes each row with the window title, so the title is checked too.
					rows = Array.ConvertAll(rows, r => form.Text + ": " + r);
					form.Close();
				};
				look.Start();
				_gps.ShowDiagnosticForm();
			});
			// Sorted because the order of the list view is not part of what is checked.
			Array.Sort(rows);
			// The form shows feet: LASER's 60,180,48 in becomes 5, 15, 4.
			Assert.Equal(new[] {
				"Frame Status: LASER Stable (5.0000, 15.0000, 4.0000) (0.0000, 0.0000, 90.0000)",
				"Frame Status: TOOL Stable (10.0000, 10.0000, 0.0000) (0.0000, 0.0000, 30.0000)" }, rows);
		}

		public void FrameSetUp()
		{
			Start();
			Projector projector = new Projector();
			projector.Start(new IPEndPoint(IPAddress.Loopback, 9));
			Laser3D laser = new Laser3D(new ParallelProjector(projector.SerialNumber, new IPEndPoint(IPAddress.Loopback, projector.Port)));
			// A second system announcing a frame while the form is open.
			PositioningSystem extra = new PositioningSystem("FRAME EXTRA 0 0 0 0 0 0");
			try
			{
				ProjectionSet[] sets = { new ProjectionSet(laser) };
				string[] joined = null, listed = null;
				int ticks = 0;
				OnUiThread(() =>
				{
					GPSFrameForm form = new GPSFrameForm(_gps, ref sets);
					System.Windows.Forms.Timer click = new System.Windows.Forms.Timer();
					click.Interval = 300;
					click.Tick += delegate
					{
						ListView list = Field<ListView>(form, "frameList");
						if (ticks++ == 0)
							extra.Start(new IPEndPoint(IPAddress.Loopback, int.Parse(System.Configuration.ConfigurationManager.AppSettings["gpsMulticastPort"])));
						// Waits up to 20 ticks of 300 ms, about 6 s, for EXTRA to be listed, then
						// goes on so the assertions report what was seen.
						if (list.Items.Count < 3 && ticks < 20)
							return;
						click.Stop();
						listed = new string[list.Items.Count];
						for (int i = 0; i < listed.Length; i++)
							listed[i] = list.Items[i].Text;
						// Selecting one row and pressing a button joins that frame to the laser:
						// LASER as the laser frame, then TOOL as the tool frame.
						foreach (ListViewItem item in list.Items)
							item.Selected = item.Text == "LASER";
						Field<Button>(form, "buttonFrame").PerformClick();
						foreach (ListViewItem item in list.Items)
							item.Selected = item.Text == "TOOL";
						Field<Button>(form, "buttonTool").PerformClick();
						ListBox joins = Field<ListBox>(form, "listBoxLaser");
						joined = new string[joins.Items.Count];
						joins.Items.CopyTo(joined, 0);
						form.Close();
					};
					click.Start();
					form.ShowDialog();
				});
				Array.Sort(listed);
				Assert.Equal(new[] { "EXTRA", "LASER", "TOOL" }, listed);
				Assert.Equal(new[] { "Laser Frame:   LASER", "Tool Frame:   TOOL" }, joined);
				// The laser works in the tool frame seen from the laser frame: LASER (5,15,4 ft,
				// turned 90 deg) to TOOL (10,10,0 ft, turned 30 deg).
				Near(-5, -5, -4, laser.UserToTool.Translation, 1e-9);
				Near(0, 0, -Math.PI / 3, laser.UserToTool.Rotation, 1e-9);
				Assert.False(laser.Paused);
				// While the tool moves the laser pauses, and then follows it.
				_system.Move("TOOL", 120, 132, 0, 0, 0, 30);
				Assert.True(WaitFor(() => laser.Paused, 2000), "never paused");
				Assert.True(WaitFor(() => !laser.Paused, 3000), "never resumed");
				Near(-4, -5, -4, laser.UserToTool.Translation, 1e-9);
				// The projection set is disposed inside the try, while the laser, the projector
				// and the extra system are stopped in finally whatever happens.
				sets[0].Dispose();
			}
			finally
			{
				laser.Dispose();
				projector.Stop();
				extra.Stop();
			}
		}
	}
}
