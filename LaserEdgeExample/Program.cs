using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Led;
using LedConnections;
using LedControls;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.Tool;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Application.LaserEdge.ToolStation;
using Obratec.Connections.Multicast;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection;
using Obratec.License;
using Obratec.PersistedProjectors;
using Obratec.Presenter.ProjectionController.Synchronizers;
using Obratec.Presenter.ProjectionController.TargetLocation;
using Obratec.Repository.XmlRepository;
using Obratec.SimpleGraphics3D;
using Obratec.SimpleGraphics3D.Helper;

namespace LaserEdgeExample
{
	/// <summary>
	/// A component whose use needs the licence named after its type.
	/// </summary>
	[Obratec.License.License]
	public class LicensedReport : ContextBoundObject
	{
		public string Write(ToolStation station)
		{
			return "report of " + station.Name;
		}
	}

	/// <summary>
	/// The LaserEdge example, the part of the missing application controller that drives the
	/// model: it loads a tool station from XML, synchronizes it onto the projectors that announce
	/// themselves, locates the targets (and calibrates with them), moves a target, locates one
	/// by hand, calls a licensed component and saves the station.
	///
	///   LaserEdgeExample.exe station.xml [--announce 127.0.0.1:49490] [--move T x y z]
	///       [--manual T dx dy] [--save file.xml]
	///   LaserEdgeExample.exe station.xml --grid N
	///   LaserEdgeExample.exe --led host:port
	///
	/// Tool coordinates are feet. --manual prompts for target T and drops the cursor dx, dy counts
	/// from its known galvo position, as an operator steering it would. --grid shows the tool in a
	/// property grid for N seconds (0: until closed) with its viewer scene and cameras, and calls
	/// the licensed component, without projectors. --led writes to the LED sign at address 1 there.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			if (args[0] == "--led")
				return WriteLedSign(args[1]);
			int grid = -1;
			string announce = "127.0.0.1:49490", save = null, move = null, manual = null;
			Coord3D moveTo = null;
			Coord2D steer = null;
			for (int i = 1; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--announce":	announce = args[++i]; break;
					case "--save":		save = args[++i]; break;
					case "--move":		move = args[++i]; moveTo = new Coord3D(Number(args[++i]), Number(args[++i]), Number(args[++i])); break;
					case "--manual":	manual = args[++i]; steer = new Coord2D(Number(args[++i]), Number(args[++i])); break;
					case "--grid":		grid = Int32.Parse(args[++i]); break;
				}
			}

			XmlRepository repository = new XmlRepository();
			object read = null;
			repository.CommonReadXml(args[0], "ToolStation", ref read, null);
			ToolStation station = (ToolStation) read;
			Console.WriteLine("Station {0}: tool {1} with {2} targets", station.Name, station.Tool.Name, station.Tool.Count);
			if (grid >= 0)
				return ShowTool(station, grid);

			// Each laser gets a cursor to locate targets by hand with.
			ArrayList serials = new ArrayList();
			for (int i = 0; i < station.Count; i++)
			{
				if (station[i] == null)
					continue;
				Laser laser = station[i].LaserMount.ActiveLaser;
				laser.ProjectedCursor = new ManualLaserCursor(new Coord2D(16384, 16384));
				serials.Add(laser.SerialNumber);
			}

			string[] address = announce.Split(':');
			PersistedLaserManager manager = new PersistedLaserManager(".", address[0]);
			manager.MulticastConnections.Add(new MulticastConnection(address[0], address[0], Int32.Parse(address[1])));
			manager.BeginSearch(true);
			for (int wait = 0; wait < 100 && !AllAvailable(manager, serials); wait++)
				Thread.Sleep(100);
			Console.WriteLine("Projectors available: {0}", String.Join(" ", manager.Resources.Available));

			DisplayContext context = new DisplayContext();
			ToolStationSynchronizer sync = new ToolStationSynchronizer(station, context, manager);
			try
			{
				foreach (ToolPerspectiveSynchronizer perspectiveSync in sync.ToolPerspectiveSynchronizers)
				{
					ToolPerspective perspective = perspectiveSync.ToolPerspective;
					Console.WriteLine("Perspective {0}", perspectiveSync);
					foreach (LaserTarget target in perspective.Targets)
					{
						try
						{
							target.Locate();
							Console.WriteLine("  {0} {1} at {2}", target, target.State, target.GalvoLocation);
						}
						catch (InvalidOperationException e)
						{
							Console.WriteLine("  {0} {1}: {2}", target, target.State, e.Message);
						}
					}
					try
					{
						perspective.AutoCalibrate();
						Console.WriteLine("  calibrated: laser at {0}, turned {1}", perspectiveSync.Laser3D.Location, perspectiveSync.Laser3D.Orientation);
					}
					catch (Exception e)
					{
						Console.WriteLine("  not calibrated: " + e.Message);
					}
				}

				if (move != null)
				{
					station.Tool[move].Location = moveTo;
					Console.WriteLine("Moved {0} to {1}", move, moveTo);
					PrintTargets(sync, move);
				}

				if (manual != null)
				{
					ToolPerspective perspective = station[0];
					LaserTarget target = perspective.Targets[manual];
					ManualTargetLocator locator = new ManualTargetLocator(perspective.LaserMount.ActiveLaser, target);
					locator.ProjectTargetOptions = ProjectTargetOptions.Position;
					locator.TargetPrompt += delegate(object sender, TargetPromptEventArgs e)
					{
						Console.WriteLine("Locate {0} (last seen at {1})", e.TargetName, e.Position);
						e.Response = DialogResult.OK;
						ILaserCursor cursor = perspective.LaserMount.ActiveLaser.ProjectedCursor;
						cursor.Location = cursor.Location + steer;
						cursor.Drop();
					};
					locator.Start();
					Console.WriteLine("Manual location {0}: {1} at {2}", locator.WaitForComplete(5000) ? "complete" : "timed out", target.State, target.GalvoLocation);
					locator.Dispose();
				}

				CallLicensed(station);

				if (save != null)
				{
					repository.CommonWriteXml(save, "ToolStation", station);
					Console.WriteLine("Saved to " + save);
				}
			}
			finally
			{
				sync.Dispose();
				context.Dispose();
				manager.Dispose();
			}
			return 0;
		}

		static void CallLicensed(ToolStation station)
		{
			using (HaspHandler dongle = new HaspHandler("LaserEdge"))
			{
				new Obratec.License.LicenseManager(dongle);
				try
				{
					Console.WriteLine(new LicensedReport().Write(station));
				}
				catch (LicenseException e)
				{
					Console.WriteLine("Licensed call refused: " + e.Message);
				}
			}
		}

		/// <summary>
		/// The tool in a property grid, and the viewer's scene of it: a sphere at each target, the
		/// cameras turned to the top view, centred on the tool and zoomed in.
		/// </summary>
		static int ShowTool(ToolStation station, int seconds)
		{
			// The first target shows read-only, as a target the operator may not edit would.
			station.Tool[0].ReadOnlyObject = true;
			Device device = new Device();
			Vector3 centre = new Vector3();
			foreach (ToolTarget target in station.Tool)
			{
				AutoMesh mesh = AutoMesh.CreateObject(device, new MeshHelper(MeshType.Sphere, new Coord3D(0.1, 0, 0)));
				Vector3 at = new Vector3((float) target.Location.X, (float) target.Location.Y, (float) target.Location.Z);
				mesh.MoveTo(at);
				mesh.Render(device);
				centre = centre + at * (1f / station.Tool.Count);
				Console.WriteLine("  {0}: {1} at {2}", target.Name, device.Drawn[device.Drawn.Count - 1], at);
			}
			Console.WriteLine("Scene: {0} meshes", device.Drawn.Count);
			CameraSet cameras = new CameraSet();
			Console.WriteLine("View {0}: eye {1}, looking at {2}", cameras.CurrentViewerType, cameras.CurrentViewer.EyePosition, cameras.CurrentViewer.TargetPoint);
			cameras.SetCurrentView(ViewType.Top);
			cameras.TargetPoint = centre;
			cameras.Zoom(2);
			Console.WriteLine("View {0}: eye {1}, looking at {2}, zoom {3}", cameras.CurrentViewerType, cameras.CurrentViewer.EyePosition, cameras.CurrentViewer.TargetPoint, cameras.CurrentViewer.OrthoZoom);
			CallLicensed(station);

			LaserTarget first = station[0].Targets[0];
			foreach (object item in new object[] { first, first.ToolTarget })
			{
				Console.Write("Grid rows of {0} {1}:", item.GetType().Name, item);
				foreach (PropertyDescriptor row in TypeDescriptor.GetConverter(item).GetProperties(item))
					Console.Write(" " + row.Name + (row.IsReadOnly ? " (read-only)" : ""));
				Console.WriteLine();
			}

			Form form = new Form();
			form.Text = "Tool " + station.Tool.Name;
			form.Size = new System.Drawing.Size(640, 900);
			PropertyGrid propertyGrid = new PropertyGrid();
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.SelectedObject = station.Tool;
			form.Controls.Add(propertyGrid);
			propertyGrid.ExpandAllGridItems();
			if (seconds > 0)
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = seconds * 1000;
				timer.Tick += delegate { form.Close(); };
				timer.Start();
			}
			System.Windows.Forms.Application.Run(form);
			return 0;
		}

		/// <summary>
		/// Creates the sign on the network connection, writes two lines (a text; a blank, a text
		/// and the time) and a tone, reads the sign's state and removes it.
		/// </summary>
		static int WriteLedSign(string hostPort)
		{
			string[] address = hostPort.Split(':');
			LedManager leds = new LedManager();
			leds.Create("Hall", 1, "localhost", new LedNetworkConnection(address[0], Int32.Parse(address[1])));
			Console.WriteLine("Lease of Nowhere: {0}", leds.Lease("Nowhere") == null ? "refused" : "given");
			LedDisplay sign = leds.Lease("Hall");
			sign.GetLine(0).Add(new LedString("Station 4"));
			sign.GetLine(1).Add(new LedBlank(2));
			sign.GetLine(1).Add(new LedString("Drill 12 mm"));
			LedTime time = new LedTime();
			time.Hour = 14;
			time.Minutes = 30;
			time.Format = LedTimeFormat.Hours24;
			sign.GetLine(1).Add(time);
			LedSpeakerTone tone = new LedSpeakerTone();
			tone.Tone = LedTones.Programmable;
			tone.Frecuency = 0x40;
			tone.Duration = 3;
			tone.Repetitions = 2;
			sign.GetLine(0).Add(tone);
			Console.WriteLine("Sign Hall: connected {0}, firmware {1}, released {2:yyyy-MM-dd}, found {3}", sign.ConnectedToHardware, sign.FirmWare, sign.ReleaseDate, sign.Scan());
			leds.Remove("Hall");
			return 0;
		}

		static bool AllAvailable(PersistedLaserManager manager, ArrayList serials)
		{
			foreach (string serial in serials)
			{
				if (Array.IndexOf(manager.Resources.Available, serial) < 0)
					return false;
			}
			return true;
		}

		static void PrintTargets(ToolStationSynchronizer sync, string name)
		{
			foreach (ToolPerspectiveSynchronizer perspectiveSync in sync.ToolPerspectiveSynchronizers)
			{
				LaserTarget target = perspectiveSync.ToolPerspective.Targets[name];
				Console.WriteLine("  {0}: {1} {2} at {3}", perspectiveSync, name, target.State, target.GalvoLocation);
			}
		}

		static double Number(string text)
		{
			return Double.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
