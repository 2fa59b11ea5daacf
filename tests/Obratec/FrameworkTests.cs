/*
 * Checks three framework pieces through what they do: Transform rotation, inversion and Euler
 * angles; BindingSource dotted paths and BindingSync two-way copying; and ResourceManager leasing.
 * Each test builds fresh objects, so nothing carries from one test to the next. The resource tests
 * subclass ResourceManager and override CreateResource, either to count how many objects Lease
 * builds or to return resources that allow sharing.
 */
using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.DataBinding;
using Obratec.Resources;
using Xunit;

namespace Obratec.Tests.Framework
{
	public class TransformTests
	{
		/// <summary>
		/// Compares the length of the difference vector against 1e-9 rather than checking each
		/// component, so trig rounding passes. expected is converted to a Coord3D so the minus
		/// operator can be used.
		/// </summary>
		private static void AssertNear(ICoord3D expected, ICoord3D actual)
		{
			Assert.True((new Coord3D(expected) - actual).Magnitude < 1e-9, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void RotationTranslationAndInverse()
		{
			// A quarter turn about Z then a shift: x goes to y, and the inverse brings it back.
			Transform transform = new Transform(new Coord3D(1, 2, 3), new Coord3D(0, 0, Math.PI / 2));
			// A Z angle of pi/2 has cos 0 and sin 1, so (1,0,0) becomes (0,1,0). The (1,2,3)
			// translation is not added, so RotatePoint applies rotation only.
			AssertNear(new Coord3D(0, 1, 0), transform.RotatePoint(new Coord3D(1, 0, 0)));

			// ~ gives the inverse. Multiplying it by the original must cancel both parts: the
			// translation becomes zero and (5,-4,7) maps to itself.
			Transform roundTrip = Transform.Multply(~transform, transform);
			AssertNear(new Coord3D(), roundTrip.Translation);
			AssertNear(new Coord3D(5, -4, 7), roundTrip.RotatePoint(new Coord3D(5, -4, 7)));

			// A frame placed at (4, 5, 6), stored as the rotated negative position (as GPSTransform
			// does), comes back as the translation of the inverse.
			Transform placed = new Transform(transform.RotatePoint(new Coord3D() - new Coord3D(4, 5, 6)), transform.Rotation);
			// The stored translation is the rotation of (0,0,0)-(4,5,6) = (-4,-5,-6), and
			// inverting must undo both the rotation and the sign.
			AssertNear(new Coord3D(4, 5, 6), (~placed).Translation);
		}

		[Fact]
		public void EulerAnglesComeBackFromTheMatrix()
		{
			// All three angles are non-zero and different, so a swapped order or a sign slip in
			// Rotation would show.
			Coord3D angles = new Coord3D(0.3, -0.7, 2.1);
			Transform transform = new Transform(new Coord3D(), angles);
			AssertNear(angles, transform.Rotation);

			// Both solutions give the same rotation.
			Coord3D[] solutions = transform.GetRotation2();
			// The two angle triples differ, so the test compares the rotated axes in Direction
			// rather than the angles.
			Transform other = new Transform(new Coord3D(), solutions[1]);
			for (int i = 0; i < 3; i++)
				AssertNear(transform.Direction[i], other.Direction[i]);

			// Axes given as directions come back as Direction, and through their Euler angles.
			ICoord3D[] axes = new ICoord3D[] { new Coord3D(0, 1, 0), new Coord3D(-1, 0, 0), new Coord3D(0, 0, 1) };
			// (0,1,0) crossed with (-1,0,0) gives (0,0,1), so these axes form a right-handed
			// quarter turn about Z with zero translation.
			Transform fromAxes = new Transform(axes[0], axes[1], axes[2], new Coord3D());
			Transform fromAngles = new Transform(new Coord3D(), fromAxes.Rotation);
			for (int i = 0; i < 3; i++)
			{
				AssertNear(axes[i], fromAxes.Direction[i]);
				AssertNear(axes[i], fromAngles.Direction[i]);
			}
		}
	}

	public class BindingTests
	{
		/// <summary>
		/// Size raises its own change. Setting Child goes through AttachChildProperty, which the
		/// test relies on to pass the child's changes to the parent under a dotted path.
		/// </summary>
		private class Part : BindingSource
		{
			private double _size;
			private Part _child;

			public double Size
			{
				get { return _size; }
				set { _size = value; NotifyPropertyChanged("Size"); }
			}

			public Part Child
			{
				get { return _child; }
				set { _child = value; AttachChildProperty("Child"); }
			}
		}

		/// <summary>
		/// Adds nothing, so Bind runs with ValueBindingSync's own behaviour.
		/// </summary>
		private class Copy : ValueBindingSync
		{
		}

		[Fact]
		public void DottedPathsAndForwardedChanges()
		{
			Part parent = new Part();
			parent.Child = new Part();
			ArrayList paths = new ArrayList();
			// The handler is subscribed after Child is set, so paths records only what the indexer
			// write raises.
			parent.PropertyChanged += new ChangedEventHandler(delegate(IBindingSource sender, string path, EventArgs e) { paths.Add(path); });

			// The indexer resolves Child on parent and then sets Size on that child. The child's
			// notification reaches the parent as Child.Size.
			parent["Child.Size"] = 2.5;
			Assert.Equal(2.5, parent.Child.Size);
			Assert.Equal(2.5, parent["Child.Size"]);
			Assert.Equal(new object[] { "Child.Size" }, paths.ToArray());
			// An unknown last segment throws on read instead of returning null.
			Assert.Throws<ArgumentException>(() => parent["Child.Nothing"]);
		}

		[Fact]
		public void SyncCarriesValuesBothWaysWithoutLooping()
		{
			Part model = new Part();
			Part view = new Part();
			model.Size = 1;
			BindingSync sync = new Copy();
			// With both flags true, the test expects an immediate copy from model to view and
			// later copies from view to model.
			sync.Bind(model, "Size", view, "Size", true, true);
			Assert.Equal(1.0, view.Size);
			// The copy to model raises a change on model that could copy back to view. The test
			// only returns if this does not repeat without end.
			view.Size = 4;
			Assert.Equal(4.0, model.Size);
			// After Dispose the binding no longer copies, so view keeps 4.
			sync.Dispose();
			model.Size = 9;
			Assert.Equal(4.0, view.Size);
		}
	}

	public class ResourceManagerTests
	{
		/// <summary>
		/// Counts CreateResource calls so the test can tell a newly built object from a reused one.
		/// </summary>
		private class Manager : ResourceManager
		{
			public int Created;

			protected override IResource CreateResource(string name)
			{
				Created++;
				return new Resource(name);
			}
		}

		private class SharedResource : Resource
		{
			public SharedResource(string name) : base(name)
			{
			}

			/// <summary>
			/// Returning true lets Lease hand out the same object again while it is still leased.
			/// </summary>
			public override bool AllowSharing
			{
				get { return true; }
			}
		}

		private class SharingManager : ResourceManager
		{
			protected override IResource CreateResource(string name)
			{
				return new SharedResource(name);
			}
		}

		[Fact]
		public void LeaseAnnouncedResourceOnceUntilDisposed()
		{
			Manager manager = new Manager();
			string[] announced = null;
			manager.PropertyChanged += new ChangedEventHandler(delegate(IBindingSource sender, string path, EventArgs e)
			{
				// The manager forwards the change of its Resources list under the path
				// Resources.Available, and the handler reads the names back through the sender's
				// indexer.
				if (path == "Resources.Available")
					announced = sender["Resources.Available"] as string[];
			});

			Assert.Null(manager.Lease("SN100"));
			manager.Resources.Add("SN100");
			Assert.Equal(new string[] { "SN100" }, announced);

			Resource leased = (Resource) manager.Lease("SN100");
			Assert.Equal("SN100", leased.Name);
			// A resource that does not allow sharing is refused while it is leased.
			Assert.Null(manager.Lease("SN100"));
			leased.Dispose();
			Assert.NotNull(manager.Lease("SN100"));
			// Two successful leases give a count of 2, so each one built a new object and the
			// refused calls built none.
			Assert.Equal(2, manager.Created);
		}

		[Fact]
		public void SharingResourceIsHandedOutAgain()
		{
			SharingManager manager = new SharingManager();
			manager.Resources.Add("sign");
			object first = manager.Lease("sign");
			// The first lease was never disposed, yet the same reference comes back.
			Assert.Same(first, manager.Lease("sign"));
		}
	}
}
