/*
 * Drives a ToolPerspectiveSynchronizer against a local Projector, reached over loopback UDP
 * through a ParallelProjector and its Laser3D. It checks that binding copies the serial number and
 * targets to the laser and that Locate finds the reflector near its model position. It also checks
 * that the projector draws the icon there, that a placed laser predicts a moved target, and that
 * removing the target clears the laser's lists.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.Tool;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Targets;
using Obratec.Presenter.ProjectionController.Synchronizers;
using ProjectorStandIn;
using Xunit;
using LaserTargetSet = Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet;

namespace Obratec.Tests.Framework
{
	public class SynchronizerTests
	{
		/// <summary>
		/// Whether the projector draws a polyline point within a few counts of the galvo position
		/// (the fixed icon is a cross through it), waiting briefly for the drawing to arrive.
		/// </summary>
		private static bool Draws(Projector projector, ICoord2D galvo)
		{
			// Each line is a flat array of X and Y pairs, so i steps by 2, and i + 1 < Length
			// ignores an odd last value. 50 tries of 20 ms limit the wait to about one second.
			for (int attempt = 0; attempt < 50; attempt++)
			{
				foreach (double[] line in projector.Drawing)
				{
					for (int i = 0; i + 1 < line.Length; i += 2)
					{
						if (Math.Abs(line[i] - galvo.X) < 2 && Math.Abs(line[i + 1] - galvo.Y) < 2)
							return true;
					}
				}
				System.Threading.Thread.Sleep(20);
			}
			return false;
		}

		[Fact]
		public void PerspectiveTargetsAreLocatedThroughTheProjector()
		{
			Projector projector = new Projector();
			projector.SerialNumber = "LPSYNC1";
			Coord3D reflector = new Coord3D(0.5, -0.25, 10);
			projector.Reflectors.Add(reflector);
			// Port 0 asks the OS for a free loopback port. The client's endpoint is passed to
			// Start, and the client is closed in finally.
			UdpClient nobody = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			projector.Start((IPEndPoint) nobody.Client.LocalEndPoint);
			ParallelProjector laser2D = new ParallelProjector("LPSYNC1", new IPEndPoint(IPAddress.Loopback, projector.Port));
			try
			{
				Laser3D laser3D = (Laser3D) laser2D.CreateLocalObject(typeof(Laser3D), laser2D);
				ToolPerspective perspective = new ToolPerspective();
				Laser laser = new Laser("left");
				perspective.LaserMount.ActiveLaser = laser;

				ToolTarget toolTarget = new ToolTarget();
				toolTarget.Name = "T1";
				toolTarget.Location = reflector;
				LaserTarget target = new LaserTarget(toolTarget);
				Coord2D expected = LaserModel.LaserToGalvo(reflector, projector.Parameters);
				// The seed lies 40 and -30 counts off the model position, a distance of 50, so a
				// Locate that changed nothing would fail the 5-count check.
				target.GalvoLocation = expected + new Coord2D(40, -30);
				target.DriftTarget = true;
				perspective.Targets.Add(target);

				// Building the synchronizer copies the laser's serial number into the Laser and
				// the target into Targets. Because DriftTarget is set, the target also goes into
				// DriftTargets.
				ToolPerspectiveSynchronizer sync = new ToolPerspectiveSynchronizer(perspective, laser3D);
				Assert.Equal("LPSYNC1", laser.SerialNumber);
				Assert.Equal(1, laser3D.Targets.Count);
				Assert.Equal("T1", laser3D.Targets[0].Name);
				Assert.Equal(1, laser3D.DriftTargets.Count);

				target.Locate();
				Assert.Equal(TargetState.Located, target.State);
				Assert.True((new Coord2D(target.GalvoLocation) - expected).Magnitude < 5, "found at " + target.GalvoLocation + ", expected " + expected);

				// The laser draws the target's icon where the target is found.
				Assert.True(Draws(projector, target.GalvoLocation), "no icon at " + target.GalvoLocation);

				// With the laser placed, a moved tool target is predicted where the laser sees it,
				// and its icon follows.
				laser3D.Location = new Coord3D();
				laser3D.Orientation = new Coord3D();
				// A laser at the origin with zero orientation and a valid model makes its
				// prediction match LaserToGalvo for the moved point.
				laser3D.Model.Valid = true;
				Coord3D moved = new Coord3D(-0.5, 0.75, 9);
				toolTarget.Location = moved;
				Coord2D predicted = LaserModel.LaserToGalvo(moved, projector.Parameters);
				// Moving the tool target makes the target Predicted, at the computed galvo
				// position within 1e-6.
				Assert.Equal(TargetState.Predicted, target.State);
				Assert.True((new Coord2D(target.GalvoLocation) - predicted).Magnitude < 1e-6);
				Assert.True(Draws(projector, predicted), "icon did not follow to " + predicted);

				// Removing the target from the perspective removes it from both of the laser's
				// lists.
				perspective.Targets.Remove(target);
				Assert.Equal(0, laser3D.Targets.Count);
				Assert.Equal(0, laser3D.DriftTargets.Count);
				sync.Dispose();
			}
			finally
			{
				// Cleanup runs in reverse order of setup, even when an assertion fails.
				laser2D.Dispose();
				projector.Stop();
				nobody.Close();
			}
		}
	}
}
