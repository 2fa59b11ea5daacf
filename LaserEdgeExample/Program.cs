using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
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
	///
	/// Tool coordinates are feet. --manual prompts for target T and drops the cursor dx, dy counts
	/// from its known galvo position, as an operator steering it would.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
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
				}
			}

			XmlRepository repository = new XmlRepository();
			object read = null;
			repository.CommonReadXml(args[0], "ToolStation", ref read, null);
			ToolStation station = (ToolStation) read;
			Console.WriteLine("Station {0}: tool {1} with {2} targets", station.Name, station.Tool.Name, station.Tool.Count);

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
						target.Locate();
						Console.WriteLine("  {0} {1} at {2}", target, target.State, target.GalvoLocation);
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
