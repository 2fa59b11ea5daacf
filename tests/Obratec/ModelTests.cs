/*
 * Exercises the LaserEdge model: tool target offsets and unique names, XmlRepository round trips
 * of a Tool and a ToolStation, rejection of a newer Version, LaserTargetSet lookups and forwarded
 * changes, saved galvo state, and ManualTargetLocator. The XML tests write with an XmlRepository
 * and read the same bytes or file back with that instance. The station test then writes the copy
 * again to show that reading keeps everything writing emits. The locator tests answer the
 * TargetPrompt event inside the handler, by setting Response and moving or dropping the cursor,
 * and then wait on WaitForComplete.
 */
using System;
using System.Collections;
using System.IO;
using Obratec.Application.LaserEdge;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.Tool;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.CoreLaser.Targets;
using LaserTargetSet = Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet;
using Obratec.Presenter.ProjectionController.TargetLocation;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Repository.XmlRepository;
using Xunit;

namespace Obratec.Tests.Framework
{
	public class ToolModelTests
	{
		private static ToolTarget Target(string name, double x, double y, double z)
		{
			ToolTarget target = new ToolTarget();
			target.Name = name;
			target.Location = new Coord3D(x, y, z);
			return target;
		}

		[Fact]
		public void TargetMovesWithOffsetAndKeepsNamesUnique()
		{
			Tool tool = new Tool();
			ToolTarget first = Target("T1", 1, 2, 3);
			ToolTarget second = Target("T2", 0, 0, 0);
			tool.Add(first);
			tool.Add(second);
			// Names are checked by tool.IsValidTarget. The delegate is set after both targets are
			// in the tool, so a rename is tested against the tool's current names.
			first.SetNameTestingDelegate(new Obratec.Application.LaserEdge.Methods.TestTargetNameValid(tool.IsValidTarget));
			second.SetNameTestingDelegate(new Obratec.Application.LaserEdge.Methods.TestTargetNameValid(tool.IsValidTarget));

			Coord3D offset = null;
			string listPath = null;
			first.PropertyChanged += new ChangedEventHandler(delegate(IBindingSource sender, string path, EventArgs e)
			{
				if (path == "Location")
					offset = ((Coord3DChangeEventArgs) e).Offset;
			});
			// The tool reports a member's change on ListChanged under the member's own path, here
			// Location.
			tool.ListChanged += new ChangedEventHandler(delegate(IBindingSource sender, string path, EventArgs e) { listPath = path; });

			first.Location = new Coord3D(4, 2, 3);
			Assert.Equal(new Coord3D(3, 0, 0), offset);
			Assert.Equal("Location", listPath);

			// Taking the name T1, which first already uses, and a blank name both throw
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => second.Name = "T1");
			Assert.Throws<ArgumentException>(() => second.Name = " ");
			second.Name = "T3";
			// The tool's string indexer finds the target under its new name.
			Assert.Same(second, tool["T3"]);
		}

		[Fact]
		public void ToolWithTargetsRoundTripsThroughXml()
		{
			Tool tool = new Tool();
			tool.Name = "Wing";
			tool.Units = Units.Inches;
			tool.Tolerance = 0.125;
			tool.Add(Target("T1", 1.5, -2.25, 3.1));
			tool.Add(Target("T2", 10, 20, 30));

			XmlRepository repository = new XmlRepository();
			MemoryStream stream = new MemoryStream();
			repository.CommonWriteXml(stream, "Tool", tool);

			object read = null;
			// The bytes are read from a new stream that starts at position 0. read comes back by
			// ref holding the object built from the XML.
			repository.CommonReadXml(new MemoryStream(stream.ToArray()), "Tool", ref read, null);
			Tool copy = (Tool) read;
			Assert.Equal("Wing", copy.Name);
			Assert.Equal(Units.Inches, copy.Units);
			Assert.Equal(0.125, copy.Tolerance);
			Assert.Equal(2, copy.Count);
			// Order is kept: index 1 is the second target added.
			Assert.Equal("T2", copy[1].Name);
			Assert.Equal(new Coord3D(1.5, -2.25, 3.1), copy["T1"].Location);
		}

		[Fact]
		public void StationWithPerspectiveRoundTripsThroughXml()
		{
			Tool tool = new Tool();
			tool.Name = "Wing";
			tool.Add(Target("T1", 1, 2, 3));
			tool.Add(Target("T2", 4, 5, 6));
			ToolPerspective measure = new ToolPerspective();
			measure.LaserMount.Name = "Mount 1";
			measure.LaserMount.ActiveLaser = new Laser("left");
			measure.LaserMount.ActiveLaser.SerialNumber = "LP1";
			// LaserTarget wraps the tool's own T2 object. After reading, the test expects that
			// link to point at the copied tool's T2.
			LaserTarget laserTarget = new LaserTarget(tool["T2"]);
			laserTarget.GalvoLocation = new Coord2D(1000.5, -2000);
			laserTarget.State = TargetState.Located;
			laserTarget.DriftTarget = true;
			measure.Targets.Add(laserTarget);
			tool.Measure = measure;
			Obratec.Application.LaserEdge.ToolStation.ToolStation station = new Obratec.Application.LaserEdge.ToolStation.ToolStation();
			station.Name = "Station A";
			station.Tool = tool;

			// The file overloads of the repository are used here. The finally block removes the
			// temp file even when an assertion fails.
			string file = Path.GetTempFileName();
			try
			{
				XmlRepository repository = new XmlRepository();
				repository.CommonWriteXml(file, "ToolStation", station);
				object read = null;
				repository.CommonReadXml(file, "ToolStation", ref read, null);
				Obratec.Application.LaserEdge.ToolStation.ToolStation copy = (Obratec.Application.LaserEdge.ToolStation.ToolStation) read;

				Assert.Equal("Station A", copy.Name);
				Assert.Equal(2, copy.Tool.Count);
				// copy[0] is expected to be the perspective set as tool.Measure, and copy[1] to be
				// null.
				ToolPerspective perspective = copy[0];
				Assert.Equal("Mount 1", perspective.LaserMount.Name);
				Assert.Equal("LP1", perspective.LaserMount.ActiveLaser.SerialNumber);
				LaserTarget target = perspective.Targets["T2"];
				Assert.Equal(new Coord2D(1000.5, -2000), target.GalvoLocation);
				Assert.Equal(TargetState.Located, target.State);
				Assert.True(target.DriftTarget);
				// The perspective's target is the tool's own target again, so moving one moves both.
				Assert.Same(copy.Tool["T2"], target.ToolTarget);
				Assert.Null(copy[1]);

				// Saving the copy gives the same file.
				string again = Path.GetTempFileName();
				repository.CommonWriteXml(again, "ToolStation", copy);
				// The second file must match the first text for text, so the read dropped or
				// reordered nothing that the write emits.
				Assert.Equal(File.ReadAllText(file), File.ReadAllText(again));
				File.Delete(again);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void NewerVersionIsRefused()
		{
			ToolTarget target = Target("T1", 1, 2, 3);
			XmlRepository repository = new XmlRepository();
			MemoryStream stream = new MemoryStream();
			repository.CommonWriteXml(stream, "ToolTarget", target);
			string xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
			// Bumps the written Version by one. NotEqual checks that Replace matched, because
			// otherwise the read would see an unchanged file.
			string newer = xml.Replace("<Version>" + target.Version + "</Version>", "<Version>" + (target.Version + 1) + "</Version>");
			Assert.NotEqual(xml, newer);

			object read = null;
			// A Version above the reader's own is rejected with XmlRepositoryException instead of
			// being read.
			Assert.Throws<XmlRepositoryException>(() => repository.CommonReadXml(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(newer)), "ToolTarget", ref read, null));
		}
	}

	public class LaserTargetTests
	{
		private static LaserTarget Target(string name)
		{
			ToolTarget toolTarget = new ToolTarget();
			toolTarget.Name = name;
			toolTarget.Location = new Coord3D(1, 2, 3);
			// Every target built here sits at (1,2,3) under the given name.
			return new LaserTarget(toolTarget);
		}

		[Fact]
		public void SetFindsTargetsAndFollowsTheirToolTargets()
		{
			LaserTargetSet set = new LaserTargetSet();
			LaserTarget first = Target("A");
			set.Add(first);
			set.Add(Target("B"));
			Assert.Same(first, set["A"]);
			Assert.Null(set["C"]);
			// Add accepts an object, so the set checks its type at run time and throws
			// ArgumentException for a string.
			Assert.Throws<ArgumentException>(() => { set.Add("not a target"); });

			ArrayList paths = new ArrayList();
			set.ListChanged += new ChangedEventHandler(delegate(IBindingSource sender, string path, EventArgs e) { paths.Add(path); });
			// Moving the wrapped tool target updates Data.ToolLocation and reaches the set's
			// ListChanged as ToolTarget.Location.
			first.ToolTarget.Location = new Coord3D(5, 5, 5);
			Assert.Equal(new Coord3D(5, 5, 5), first.Data.ToolLocation);
			Assert.Contains("ToolTarget.Location", paths.ToArray());

			// DriftTarget sets and clears the Drift flag. No other type is set, so clearing it
			// gives NotSet.
			first.DriftTarget = true;
			Assert.Equal(TargetTypes.Drift, first.TargetTypes);
			first.DriftTarget = false;
			Assert.Equal(TargetTypes.NotSet, first.TargetTypes);
		}

		[Fact]
		public void SavedGalvoStateComesBack()
		{
			LaserTarget target = Target("A");
			target.GalvoLocation = new Coord2D(10, 20);
			target.State = TargetState.Located;
			// SaveTargetData keeps both the galvo location and the state, and RestoreTargetData
			// brings both back after they are overwritten.
			target.SaveTargetData();
			target.GalvoLocation = new Coord2D(0, 0);
			target.State = TargetState.Missing;
			target.RestoreTargetData();
			Assert.Equal(new Coord2D(10, 20), target.GalvoLocation);
			Assert.Equal(TargetState.Located, target.State);
		}
	}

	public class ManualTargetLocatorTests
	{
		/// <summary>
		/// The cursor starts at the origin and is bounded to ±1000 on both axes. The target T1
		/// starts Missing, with no galvo location.
		/// </summary>
		private static ManualTargetLocator Locator(out LaserTarget target, out ManualLaserCursor cursor)
		{
			Laser laser = new Laser("L1");
			cursor = new ManualLaserCursor(new Coord2D(0, 0));
			cursor.SetBounds(-1000, 1000, -1000, 1000);
			laser.ProjectedCursor = cursor;
			ToolTarget toolTarget = new ToolTarget();
			toolTarget.Name = "T1";
			target = new LaserTarget(toolTarget);
			target.State = TargetState.Missing;
			return new ManualTargetLocator(laser, target);
		}

		[Fact]
		public void DroppedCursorLocatesTheTarget()
		{
			LaserTarget target;
			ManualLaserCursor cursor;
			ManualTargetLocator locator = Locator(out target, out cursor);
			string prompted = null;
			locator.TargetPrompt += new TargetPromptHandler(delegate(object sender, TargetPromptEventArgs e)
			{
				prompted = e.TargetName;
				// OK together with a drop gives the locator a position.
				e.Response = System.Windows.Forms.DialogResult.OK;
				// The operator steers the cursor (beyond the galvo bounds) and drops it.
				cursor.Location = new Coord2D(250, 1500);
				cursor.Drop();
			});
			locator.Start();
			Assert.True(locator.WaitForComplete(5000));
			Assert.Equal("T1", prompted);
			// The dropped Y of 1500 is held to the 1000 bound, so the target is located at (250,
			// 1000).
			Assert.Equal(new Coord2D(250, 1000), target.GalvoLocation);
			Assert.Equal(TargetState.Located, target.State);
		}

		[Fact]
		public void CancelledPromptCompletesWithoutPosition()
		{
			LaserTarget target;
			ManualLaserCursor cursor;
			ManualTargetLocator locator = Locator(out target, out cursor);
			locator.TargetPrompt += new TargetPromptHandler(delegate(object sender, TargetPromptEventArgs e)
			{
				// Cancel without a drop still completes the locator, but the target keeps Missing
				// and no galvo location.
				e.Response = System.Windows.Forms.DialogResult.Cancel;
			});
			locator.Start();
			Assert.True(locator.WaitForComplete(5000));
			Assert.Equal(TargetState.Missing, target.State);
			Assert.Null(target.GalvoLocation);
		}
	}
}
