/*
 * Checks the 3D viewer helpers. It covers the standard cameras of CameraSet and their view and
 * projection matrices, and the change notices raised by switching, zooming and shifting. It also
 * covers the AutoMesh and ClipPlane scene objects drawn into a Device that records what it drew,
 * and FileLocator's path splitting and file lookup in a temporary folder. Each fact builds its own
 * CameraSet, Device or folder, so no state is shared between facts.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.SimpleGraphics3D;
using Obratec.SimpleGraphics3D.Helper;
using Xunit;

namespace Obratec.Tests.PropertyGrid
{
	/// <summary>
	/// The 3D viewer over the DirectX stand-in: the standard cameras and the scene objects.
	/// </summary>
	public class ViewerTests
	{
		/// <summary>
		/// The whole difference vector must be shorter than 1e-4, not each component; float
		/// rounding in the matrix math makes exact equality fail.
		/// </summary>
		private static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-4, "expected " + expected + ", got " + actual);
		}

		/// <summary>
		/// Normalizing removes the eye's distance, so an eye at (0,0,10) aimed at the origin gives
		/// (0,0,-1) whatever that distance is.
		/// </summary>
		private static Vector3 LookDirection(Camera camera)
		{
			return Vector3.Normalize(camera.TargetPoint - camera.EyePosition);
		}

		[Fact]
		public void StandardViewsLookAtTheTargetFromTheirSide()
		{
			CameraSet cameras = new CameraSet();
			// A new set starts in the isometric view, and CurrentViewer must be the very instance
			// the indexer returns.
			Assert.Equal(ViewType.Isometric, cameras.CurrentViewerType);
			Assert.Same(cameras[ViewType.Isometric], cameras.CurrentViewer);

			// Opposite views give opposite directions; Top looks down -Z, so its eye sits on +Z
			// above the target.
			AssertNear(new Vector3(0, 0, -1), LookDirection(cameras[ViewType.Top]));
			AssertNear(new Vector3(0, 0, 1), LookDirection(cameras[ViewType.Bottom]));
			AssertNear(new Vector3(0, 1, 0), LookDirection(cameras[ViewType.Front]));
			AssertNear(new Vector3(0, -1, 0), LookDirection(cameras[ViewType.Back]));
			AssertNear(new Vector3(1, 0, 0), LookDirection(cameras[ViewType.Left]));
			AssertNear(new Vector3(-1, 0, 0), LookDirection(cameras[ViewType.Right]));
			// The isometric eye lies along (1,-1,1) from the target, so it looks along the
			// normalized (-1,1,-1).
			AssertNear(Vector3.Normalize(new Vector3(-1, 1, -1)), LookDirection(cameras[ViewType.Isometric]));

			// the view matrix puts the eye at the origin and the target straight ahead
			Camera front = cameras[ViewType.Front];
			// Front looks along +Y; in view space the eye maps to the origin and the target to
			// (0,0,10), so the eye stands 10 units off and view space looks along +Z.
			AssertNear(new Vector3(), Vector3.TransformCoordinate(front.EyePosition, front.ViewMatrix));
			AssertNear(new Vector3(0, 0, 10), Vector3.TransformCoordinate(front.TargetPoint, front.ViewMatrix));
			// A point 1 unit above the front eye in world Z lands on view +Y, so Front's up vector
			// is world +Z.
			AssertNear(new Vector3(0, 1, 0), Vector3.TransformCoordinate(new Vector3(0, -10, 1), front.ViewMatrix));
		}

		[Fact]
		public void SwitchingZoomingAndShiftingChangeTheCurrentView()
		{
			CameraSet cameras = new CameraSet();
			ArrayList changes = new ArrayList();
			cameras.PropertyChanged += delegate(IBindingSource sender, string path, EventArgs e) { changes.Add(path); };

			cameras.SetCurrentView(ViewType.Top);
			Assert.Same(cameras[ViewType.Top], cameras.CurrentViewer);
			Assert.Contains("CurrentViewer", changes.ToArray());

			// M11 is the projection's horizontal scale; Zoom(2) must double it, e.g. a scale s
			// becomes 2s, checked to four decimals.
			float scale = cameras.CurrentViewer.ProjectionMatrix.M11;
			cameras.Zoom(2);
			Assert.Equal(2 * scale, cameras.CurrentViewer.ProjectionMatrix.M11, 4);

			// Cleared so the NotEmpty check counts only the notices raised by the shift.
			changes.Clear();
			// The shift moves the Top camera's target and eye together: target (1,2,0), eye keeps
			// its 10-unit Z offset at (1,2,10), and the Front camera stays aimed at the origin.
			cameras.ShiftTarget(new Vector3(1, 2, 0));
			AssertNear(new Vector3(1, 2, 0), cameras.CurrentViewer.TargetPoint);
			AssertNear(new Vector3(1, 2, 10), cameras.CurrentViewer.EyePosition);
			Assert.NotEmpty(changes);
			AssertNear(new Vector3(), cameras[ViewType.Front].TargetPoint);
		}

		[Fact]
		public void ObjectsRadiusPutsTheClipPlanesAroundTheScene()
		{
			CameraSet cameras = new CameraSet();
			// With radius 3 and an eye distance of 10, the planes land at 10 - 3 = 7 and 10 + 3 =
			// 13, enclosing a sphere of radius 3 around the target.
			cameras.ObjectsRadius = 3;
			Camera right = cameras[ViewType.Right];
			Assert.Equal(7f, right.NearClipPlane, 4);
			Assert.Equal(13f, right.FarClipPlane, 4);
			// the target's depth lies between the planes
			float depth = Vector3.TransformCoordinate(right.TargetPoint, right.ViewMatrix * right.ProjectionMatrix).Z;
			Assert.InRange(depth, 0f, 1f);
		}

		[Fact]
		public void RotatingTheFrontCameraAQuarterTurnAboutZGivesTheRightView()
		{
			CameraSet cameras = new CameraSet();
			// Cloned so the rotation leaves the set's Front camera unchanged.
			Camera camera = (Camera)cameras[ViewType.Front].Clone();
			// X, Y and Z hold the axis and W the angle in radians: a quarter turn about Z.
			camera.Rotate(new Vector4(0, 0, 1, (float)Math.PI / 2));
			// The Front eye at (0,-10,0), turned +90 degrees about Z, goes to (10,0,0), where the
			// Right camera's eye stands.
			AssertNear(cameras[ViewType.Right].EyePosition, camera.EyePosition);
			AssertNear(cameras[ViewType.Right].UpVector, camera.UpVector);
		}

		[Fact]
		public void MeshOfAToolTargetIsDrawnAndFollowsItsDescription()
		{
			Device device = new Device();
			MeshHelper sphere = new MeshHelper(MeshType.Sphere, new Coord3D(0.5, 0, 0));
			Assert.Equal("Sphere", sphere.Name);
			AutoMesh mesh = AutoMesh.CreateObject(device, sphere);
			// After the move, the bounding sphere's centre is (1,2,3), and the world matrix
			// carries the Z offset 3 in M43, since Direct3D row-vector matrices keep translation
			// in the fourth row.
			mesh.MoveTo(new Vector3(1, 2, 3));

			Vector3 center;
			Assert.Equal(0.5f, mesh.GetBoundingSphere(device, out center, false), 4);
			AssertNear(new Vector3(1, 2, 3), center);
			Assert.Same(sphere, mesh.OriginalObject);

			mesh.Render(device);
			Assert.Equal(1, device.Drawn.Count);
			Assert.Equal(3f, device.World.M43);

			// The mesh follows its helper: the type change renames it, and dimension (6,0,8) gives
			// radius 5, half of the length 10.
			sphere.Type = MeshType.Cylinder;
			sphere.Dimension = new Coord3D(6, 0, 8);
			Assert.Equal("Cylinder", mesh.Name);
			Assert.Equal(5f, mesh.GetBoundingSphere(device, out center, false), 4);

			mesh.Visible = false;
			// Clearing drops the earlier draw, so the empty list shows the hidden mesh drew
			// nothing.
			device.Clear();
			mesh.Render(device);
			Assert.Empty(device.Drawn);
		}

		/// <summary>
		/// Each getter returns a fixed value and each setter ignores its value, so the plane cannot
		/// change during the test.
		/// </summary>
		private class Plane : BindingSource, IPlaneObject
		{
			public string Name { get { return "Clip"; } set { } }
			public ICoord3D Location { get { return new Coord3D(0, 0, 5); } set { } }
			public ICoord3D Normal { get { return new Coord3D(1, 0, 0); } set { } }
			public float SideSize { get { return 2; } set { } }
		}

		[Fact]
		public void ClipPlaneIsASquareThroughItsLocationFacingItsNormal()
		{
			Device device = new Device();
			ClipPlane plane = ClipPlane.CreateObject(device, new Plane());
			Vector3[] corners = (Vector3[])plane.GetVertexBuffer().Data;

			Assert.Equal(4, corners.Length);
			foreach (Vector3 corner in corners)
			{
				// Normal (1,0,0) puts the square in the plane X = 0 through (0,0,5); a side of 2
				// gives a half diagonal of sqrt(2), which is both the corner distance and the
				// bounding radius.
				Assert.Equal(0f, corner.X, 4);
				Assert.Equal((float)Math.Sqrt(2), (corner - new Vector3(0, 0, 5)).Length(), 4);
			}
			// Corners 0 and 1 must be adjacent, so they are one side length apart.
			Assert.Equal(2f, (corners[1] - corners[0]).Length(), 4);
			Vector3 center;
			Assert.Equal((float)Math.Sqrt(2), plane.GetBoundingSphere(device, out center, false), 4);
			AssertNear(new Vector3(0, 0, 5), center);

			plane.Render(device);
			// Rendering hands the plane's own vertex buffer object to the device.
			Assert.Same(plane.GetVertexBuffer(), device.Drawn[0]);
		}

		[Fact]
		public void MediaFileIsFoundInItsFolderOnly()
		{
			// A random folder name keeps runs apart; the finally block deletes it recursively even
			// when an assertion fails.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				string full = Path.Combine(folder, "tool.x");
				// A file must exist for FindMediaFile to find it.
				File.WriteAllText(full, "xof 0303txt 0032");
				string fileName, path;
				FileLocator.SeperatePath(full, out fileName, out path);
				Assert.Equal("tool.x", fileName);
				Assert.Equal(full, FileLocator.FindMediaFile(path, fileName));
				// A missing file gives an empty string rather than null.
				Assert.Equal("", FileLocator.FindMediaFile(path, "missing.x"));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
