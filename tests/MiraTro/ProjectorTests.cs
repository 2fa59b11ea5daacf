using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;
using Obratec.CoreLaser.Projection.Projection3D;
using ProjectorStandIn;
using Xunit;

namespace Obratec.Tests.Projectors
{
	/// <summary>
	/// Jobs run inside a JobDomain: Run runs the named one and returns its failure, or null.
	/// </summary>
	public abstract class Jobs : MarshalByRefObject
	{
		public abstract string Run(string job, int port, string dir);
	}

	/// <summary>
	/// A domain whose configuration file points the announcements (prefix + "IP", prefix +
	/// "Port", e.g. multicastIP, multicastPort) at 127.0.0.1 and a free port, as the host's
	/// configuration file does.
	/// </summary>
	public class JobDomain<TJobs> : IDisposable where TJobs : Jobs
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), typeof(TJobs).Name + "-" + Guid.NewGuid().ToString("N"));
		private readonly AppDomain _domain;
		private readonly int _port;

		public JobDomain(string prefix)
		{
			using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				_port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
			Directory.CreateDirectory(_dir);
			string config = Path.Combine(_dir, "jobs.config");
			File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"" + prefix + "IP\" value=\"127.0.0.1\"/>"
				+ "<add key=\"" + prefix + "Port\" value=\"" + _port + "\"/></appSettings></configuration>");
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = config;
			_domain = AppDomain.CreateDomain(typeof(TJobs).Name, null, setup);
		}

		/// <summary>
		/// Runs the named job of TJobs in the domain and fails with its failure.
		/// </summary>
		public void Run(string job)
		{
			TJobs jobs = (TJobs)_domain.CreateInstanceAndUnwrap(typeof(TJobs).Assembly.FullName, typeof(TJobs).FullName);
			string failure = jobs.Run(job, _port, _dir);
			Assert.True(failure == null, failure);
		}

		/// <summary>
		/// Runs the named job of TJobs in a domain of its own, the announcements at multicastIP and multicastPort.
		/// </summary>
		public static void RunAlone(string job)
		{
			using (JobDomain<TJobs> domain = new JobDomain<TJobs>("multicast"))
				domain.Run(job);
		}

		public void Dispose()
		{
			AppDomain.Unload(_domain);
			Directory.Delete(_dir, true);
		}
	}

	/// <summary>
	/// The scene of the projector jobs: two projector stand-ins 200 inches apart, 100 inches
	/// above a table and looking down at it, each with six reflectors below it, and the
	/// ProjectionInteractor as the projector program drives it, with both projectors announced.
	/// </summary>
	public abstract class ProjectorScene : Jobs
	{
		protected static readonly double[][] parameters = {new double[] {25.1, 1.002, 16390, 0.5, 0.001}, new double[] {25.4, 0.998, 16378, -0.3, -0.002}};
		static readonly string[] names = {"Galvo Gain Y", "Galvo Gain Ratio", "Galvo Mid X", "Galvo ThetaEY", "Galvo Axis Skew"};

		protected readonly string[]		Both;
		protected Projector[]			standIns;
		protected MiraTro.ProjectionInteractor	pi;
		protected string				dir;

		protected ProjectorScene(string[] serials)
		{
			Both = serials;
		}

		public override string Run(string job, int port, string dir)
		{
			this.dir = dir;
			try
			{
				standIns = new Projector[] {StandIn(Both[0], 0, parameters[0]), StandIn(Both[1], 200, parameters[1])};
				foreach (Projector standIn in standIns)
					standIn.Start(new IPEndPoint(IPAddress.Loopback, port));
				pi = new MiraTro.ProjectionInteractor();
				Check(pi.ConnectAndInitialize(true), "connect");
				DateTime end = DateTime.Now.AddSeconds(10);
				while (pi.GetNumberofAvailableProjectors() < 2 && DateTime.Now < end)
					Thread.Sleep(50);
				Check(pi.GetNumberofAvailableProjectors() == 2, "two projectors announced");
				GetType().GetMethod(job).Invoke(this, null);
				return null;
			}
			catch (Exception e)
			{
				return (e.InnerException ?? e).ToString();
			}
			finally
			{
				if (pi != null)
					pi.ShutDown();
				if (standIns != null)
				{
					foreach (Projector standIn in standIns)
						standIn.Stop();
				}
				foreach (string serial in Both)
					File.Delete(serial + ".prm");
			}
		}

		static Projector StandIn(string serial, double x, double[] values)
		{
			Projector projector = new Projector();
			projector.SerialNumber	= serial;
			projector.Pose			= new Transform(new Coord3D(x, 0, 100) / 12, new Coord3D(Math.PI, 0, 0));
			for (int i = 0; i < names.Length; i++)
				projector.Parameters[names[i]].Value = values[i];
			foreach (Coord3D r in Reflectors(x))
				projector.Reflectors.Add(r / 12);
			return projector;
		}

		protected static Coord3D[] Reflectors(double x)
		{
			return new Coord3D[] {new Coord3D(x - 40, -40, 0), new Coord3D(x + 40, -40, 0), new Coord3D(x + 40, 40, 0), new Coord3D(x - 40, 40, 0), new Coord3D(x, 0, 6), new Coord3D(x - 20, 30, 3)};
		}

		protected string ParameterFile(string serial, double[] values)
		{
			string file = Path.Combine(dir, serial + ".par");
			File.WriteAllText(file, String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}\n{5}x.lin\n{5}y.lin\n", values[0], values[1], values[2], values[3], values[4], serial));
			foreach (string axis in new string[] {"x", "y"})
			{
				File.WriteAllText(Path.Combine(dir, serial + axis + ".lin"), "2 0 1\n-10000 -10003\n10000 10004\n");
				File.WriteAllText(Path.Combine(dir, serial + axis + ".tim"), "2 60\n0.5\n1.0\n");
			}
			string block = "1200 0.1 0.5 0.02\n0.98 40\n100 0.05 1\n1 100 0.1\n1 3 0.5 200 0.04 1\n1 200 0.3\n";
			File.WriteAllText(Path.Combine(dir, serial + ".dyn"), "VTK_DYNAMICS 4\n7\n" + block + block);
			return file;
		}

		/// <summary>
		/// Both projectors leased into context "1" (framed: the serials given), their parameter
		/// files loaded.
		/// </summary>
		protected void Lease(string[] framed)
		{
			Check(pi.AddDisplayContext(Both, "1", 2, false, framed, framed.Length, new string[framed.Length], framed.Length) == 0, "context");
			for (int i = 0; i < 2; i++)
				pi.LoadLaserParameters(Both[i], ParameterFile(Both[i], parameters[i]));
		}

		/// <summary>
		/// Leased and calibrated from target files whose galvo positions are a rough guess.
		/// </summary>
		protected void CalibratedFromFiles(string[] framed, bool drift)
		{
			Lease(framed);
			string[] files = new string[2];
			for (int i = 0; i < 2; i++)
			{
				files[i] = Path.Combine(dir, Both[i] + ".cal");
				File.WriteAllLines(files[i], CalLines(standIns[i], Reflectors(i * 200), new string[] {"6"}, drift));
			}
			Check(pi.CalibrateProjectorsUsingObratecCalFiles(Both, 2, "1", Both, 2, files, false), "calibration");
		}

		/// <summary>
		/// Target file lines after the given head: "T name [D] x y z galvoX galvoY" with galvo
		/// positions about 100 counts off where the reflectors are; with drift the last two are drift targets.
		/// </summary>
		protected static string[] CalLines(Projector projector, Coord3D[] reflectors, string[] head, bool drift)
		{
			ArrayList lines = new ArrayList(head);
			for (int i = 0; i < reflectors.Length; i++)
			{
				Coord2D galvo = LaserModel.LaserToGalvo((~projector.Pose).TransformPoint(reflectors[i] / 12), projector.Parameters);
				lines.Add(String.Format(CultureInfo.InvariantCulture, "T R{0} {1}{2} {3} {4} {5:F0} {6:F0}", i + 1, drift && i >= 4 ? "D " : "", reflectors[i].X, reflectors[i].Y, reflectors[i].Z, galvo.X + 80, galvo.Y - 60));
			}
			return lines.ToArray(typeof(string)) as string[];
		}

		protected static void Check(bool condition, string what)
		{
			if (!condition)
				throw new Exception("failed: " + what);
		}
	}

	/// <summary>
	/// The jobs, run inside a JobDomain, on the projector scene.
	/// </summary>
	public class ProjectorJobs : ProjectorScene
	{
		const string A = "TLP1001";
		const string B = "TLP1002";

		public ProjectorJobs() : base(new string[] {A, B})
		{
		}

		/// <summary>
		/// The announced projectors are available, an absent serial is not, both are leased
		/// into a context, and the parameter file of one is loaded into it and persisted.
		/// </summary>
		public void LeaseAndLoadParameters()
		{
			Check(pi.AreTheseProjectorsAvailable(new string[] {A, B}), "both available");
			Check(!pi.AreTheseProjectorsAvailable(new string[] {A, "TLP9999"}), "absent serial refused");

			int index = pi.AddDisplayContext(new string[] {A, B}, "1", 2, false, new string[0], 0, new string[0], 0);
			Check(index == 0, "context index " + index);
			Check(String.Join(" ", pi.GetProjectorNamesFromProjSet(0)) == A + " " + B, "projectors of the context");

			bool valid = true;
			double temperature = 0, worst = 0, onTime = 0;
			Check(pi.GetProjectorStatus(new string[] {A, B}, 2, "1", A, ref valid, ref temperature, ref worst, ref onTime), "status");
			Check(!valid && temperature == 24.5 && Math.Abs(onTime - 1234.5) < 1e-9, "status as the projector reports it");

			pi.LoadLaserParameters(A, ParameterFile(A, parameters[0]));
			MiraTro.vtProjectorParams[] sets = null;
			Check(pi.GetParameterSets(new string[] {A, B}, 2, "1", ref sets), "parameter sets");
			Check(sets[0].gainY == 25.1 && sets[0].gainRatio == 1.002 && sets[0].midX == 16390 && sets[0].thetaEY == 0.5 && sets[0].axisSkew == 0.001, "loaded parameters of A");
			Check(sets[1].gainY == 25.333 && sets[1].midX == 16384, "stock parameters of B");
			Check(File.ReadAllText(A + ".prm").Contains("Galvo Gain Y=25.1"), "parameters persisted");
		}

		/// <summary>
		/// After calibration from the target files each projector draws, in its own galvo
		/// counts, the polygon under it and (the first) the text; remove by id, pause, resume and
		/// clear change what they draw.
		/// </summary>
		public void ProjectRemovePauseClear()
		{
			Calibrated();
			string[] both = {A, B};

			int id1 = 0, id2 = 0, id3 = 0;
			Check(pi.AddPolygonsToDisplayList(both, 2, "1", Square(0), false, ref id1), "square under A");
			Check(pi.AddPolygonsToDisplayList(both, 2, "1", Square(200), false, ref id2), "square under B");
			Check(pi.AddTextToDisplayList(both, 2, "1", "AB", -30 / 12.0, 25 / 12.0, 60 / 12.0, 10 / 12.0, true, ref id3), "text under A");
			Check(id1 == 1 && id2 == 2 && id3 == 3, "ids");

			double[][] a = standIns[0].Drawing;
			double[][] b = standIns[1].Drawing;
			Check(b.Length == 1 && a.Length > 1, "A draws its square and the text, B its square");
			// The square's corner (-20, -20, 0) in A's own galvo counts, from A's true pose.
			Coord2D corner = LaserModel.LaserToGalvo((~standIns[0].Pose).TransformPoint(new Coord3D(-20, -20, 0) / 12), standIns[0].Parameters);
			Check(Math.Abs(a[0][0] - corner.X) < 2 && Math.Abs(a[0][1] - corner.Y) < 2, String.Format("corner at ({0}, {1}), drawn at ({2}, {3})", corner.X, corner.Y, a[0][0], a[0][1]));

			Check(pi.RemoveProjectedObjectFromDisplayList(both, 2, "1", id2), "remove B's square");
			Check(standIns[1].Drawing.Length == 0 && standIns[0].Drawing.Length == a.Length, "B draws nothing, A the same");

			Check(pi.PauseProjection(both, 2, "1", new string[] {A}, 1) && standIns[0].Drawing.Length == 0, "paused A draws nothing");
			Check(pi.ResumeProjection(both, 2, "1", new string[] {A}, 1) && standIns[0].Drawing.Length == a.Length, "resumed A draws again");

			// After id 2 went, ids 1 and 3 still name the square and the text.
			Check(pi.RemoveProjectedObjectFromDisplayList(both, 2, "1", id1) && standIns[0].Drawing.Length == a.Length - 1, "square removed, text stays");
			Check(pi.RemoveProjectedObjectFromDisplayList(both, 2, "1", id3) && standIns[0].Drawing.Length == 0, "text removed");

			Check(pi.AddPolygonsToDisplayList(both, 2, "1", Square(0), false, ref id1), "square again");
			pi.ClearDisplayList(both, 2, "1");
			Check(standIns[0].Drawing.Length == 0 && pi.GetProjectedPolygonsFromDisplayList(both, 2, "1").Length == 0, "cleared");
		}

		/// <summary>
		/// A line that runs under both projectors is cut at the edge of each one's reach; each
		/// draws its own part and the middle, out of both reaches, is not drawn.
		/// </summary>
		public void SplitAcrossProjectors()
		{
			Calibrated();
			ArrayList line = new ArrayList();
			line.Add(new Polygon3D(new Point3D[] {Point(-60, 0), Point(-20, 0), Point(20, 0), Point(100, 0), Point(180, 0), Point(220, 0), Point(260, 0)}));
			int id = 0;
			Check(pi.AddPolygonsToDisplayList(new string[] {A, B}, 2, "1", line, false, ref id), "line");
			double[][] a = standIns[0].Drawing;
			double[][] b = standIns[1].Drawing;
			Check(a.Length == 1 && a[0].Length == 8, "A draws the three points within its reach and the cut at its edge");
			Check(b.Length == 1 && b[0].Length == 8, "B draws the three points within its reach and the cut at its edge");
		}

		/// <summary>
		/// A square clipped by a plane through its middle (x = 0, keeping x >= 0) is drawn as
		/// its kept half, from the cut on one edge round to the cut on the other.
		/// </summary>
		public void ClipSquareThroughItsMiddle()
		{
			Calibrated();
			ArrayList sets = new ArrayList();
			sets.Add(new Coord3D[] {new Coord3D(0, 0, 0), new Coord3D(0, 10, 0) / 12, new Coord3D(0, 0, 10) / 12});
			ArrayList sizes = new ArrayList();
			sizes.Add(3);
			Check(pi.SetProjectorClippingPlanesWithPtSets(Both, 2, "1", A, sets, sizes), "clipping plane");
			int id = 0;
			Check(pi.AddPolygonsToDisplayList(Both, 2, "1", Square(0), false, ref id), "square");
			double[][] a = standIns[0].Drawing;
			Check(a.Length == 1 && a[0].Length == 8, "A draws one polyline of four points");
			double[,] half = {{0, -20}, {20, -20}, {20, 20}, {0, 20}};
			for (int i = 0; i < 4; i++)
			{
				Coord2D galvo = LaserModel.LaserToGalvo((~standIns[0].Pose).TransformPoint(new Coord3D(half[i, 0], half[i, 1], 0) / 12), standIns[0].Parameters);
				Check(Math.Abs(a[0][2 * i] - galvo.X) < 2 && Math.Abs(a[0][2 * i + 1] - galvo.Y) < 2, String.Format("point {0} at ({1}, {2}), drawn at ({3}, {4})", i, galvo.X, galvo.Y, a[0][2 * i], a[0][2 * i + 1]));
			}
		}

		#region Scene
		static Point3D Point(double x, double y)
		{
			return new Point3D(new Coord3D(x, y, 0) / 12);
		}

		static ArrayList Square(double x)
		{
			ArrayList polygons = new ArrayList();
			polygons.Add(new Polygon3D(new Point3D[] {Point(x - 20, -20), Point(x + 20, -20), Point(x + 20, 20), Point(x - 20, 20), Point(x - 20, -20)}));
			return polygons;
		}

		/// <summary>
		/// Both projectors leased into context "1", their parameters loaded and calibrated from
		/// target files whose galvo positions are a rough guess.
		/// </summary>
		void Calibrated()
		{
			CalibratedFromFiles(new string[0], false);
			foreach (string serial in Both)
			{
				bool valid = false;
				double temperature = 0, worst = 1, onTime = 0;
				pi.GetProjectorStatus(Both, 2, "1", serial, ref valid, ref temperature, ref worst, ref onTime);
				Check(valid && worst < 0.01, serial + " calibrated, worst error " + worst);
			}
		}
		#endregion
	}

	public class ProjectorTests
	{
		[Fact]
		public void ProjectorsAreLeasedIntoAContextAndTakeTheirParameterFile()
		{
			JobDomain<ProjectorJobs>.RunAlone("LeaseAndLoadParameters");
		}

		[Fact]
		public void CalibratedProjectorsDrawTheirPartAndRemovePauseAndClearActOnIt()
		{
			JobDomain<ProjectorJobs>.RunAlone("ProjectRemovePauseClear");
		}

		[Fact]
		public void ALineUnderBothProjectorsIsCutAtTheEdgeOfEachReach()
		{
			JobDomain<ProjectorJobs>.RunAlone("SplitAcrossProjectors");
		}

		[Fact]
		public void ASquareClippedThroughItsMiddleKeepsTheHalfWithTheTwoCuts()
		{
			JobDomain<ProjectorJobs>.RunAlone("ClipSquareThroughItsMiddle");
		}

		[Fact]
		public void TransformInverseProductAndEulerAnglesAgree()
		{
			Transform t = new Transform(new Coord3D(1, 2, 3), new Coord3D(0.3, -1.1, 2.0));
			Coord3D p = new Coord3D(0.5, -4, 7);
			Coord3D back = (~t).TransformPoint(t.TransformPoint(p));
			Assert.True((back - p).Magnitude < 1e-12);
			Transform identity = Transform.Multply(t, ~t);
			Assert.True(identity.Translation.Magnitude < 1e-12 && identity.Rotation.Magnitude < 1e-12);
			Assert.True((t.Rotation - new Coord3D(0.3, -1.1, 2.0)).Magnitude < 1e-12);
			// The second Euler solution gives the same rotation.
			Transform other = new Transform(new Coord3D(), t.GetRotation2()[1]);
			Assert.True((other.RotatePoint(p) - t.RotatePoint(p)).Magnitude < 1e-9);
		}

		[Fact]
		public void ADynamicTimingFileReadsAndWritesTheSameUnderACommaDecimalCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				string block = "1200 0.1 0.5 0.02\n0.98 40\n100 0.05 1\n1 100 0.1\n1 3 0.5 200 0.04 1\n1 200 0.3\n";
				DynTimingData data = MiraTro.DynamicTimingTable.Load(new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("VTK_DYNAMICS 4\n7\n" + block + block))));
				MemoryStream saved = new MemoryStream();
				using (StreamWriter writer = new StreamWriter(saved))
					MiraTro.DynamicTimingTable.Save(data, writer);
				data = MiraTro.DynamicTimingTable.Load(new StreamReader(new MemoryStream(saved.ToArray())));
				Assert.Equal(0.1, data.XGalvoData.Resonance.PeakOffset);
				Assert.Equal(0.3, data.YGalvoData.RampResponses[0].Time);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
