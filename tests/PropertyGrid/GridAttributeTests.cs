/*
 * Checks the custom PropertyGrid attributes by the rows that converters return: order, hiding,
 * read-only state, display names, list rows, nested plane rows and decimal formatting. The first
 * tests use LaserEdge model classes. The region at the end declares Annotated and AnnotatedList
 * for attributes those classes do not apply. GridRows asks again on each call, so a flag changed
 * between calls, such as ReadOnlyObject or Advanced, shows in the next set of rows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Obratec.Application.LaserEdge.Tool;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Coordinates;
using Obratec.LaserEdge.CustomPropertyGrid.DecimalFormatter;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.ExpandableList;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;
using Xunit;

namespace Obratec.Tests.PropertyGrid
{
	/// <summary>
	/// The grid attributes of the LaserEdge model, read the way a PropertyGrid reads them: through
	/// the converter of the object's class, asking for browsable properties.
	/// </summary>
	public class GridAttributeTests
	{
		private static PropertyDescriptorCollection GridRows(object value)
		{
			// GetConverter finds the converter named by the object's TypeConverter attribute.
			// BrowsableAttribute.Yes filters out rows marked as not browsable.
			return TypeDescriptor.GetConverter(value).GetProperties(null, value, new Attribute[] { BrowsableAttribute.Yes });
		}

		private static string[] Names(PropertyDescriptorCollection rows)
		{
			// Keeps the converter's row order, so the order assertions compare exactly.
			return rows.Cast<PropertyDescriptor>().Select(row => row.Name).ToArray();
		}

		[Fact]
		public void ToolTargetRowsAreOrderedAndLockedByItsAttributes()
		{
			ToolTarget target = new ToolTarget();
			target.Name = "T1";
			target.Location = new Coord3D(1, 2, 3);

			PropertyDescriptorCollection rows = GridRows(target);
			// Name comes first, and Location is shown instead as a read-only TargetLocation row.
			Assert.Equal("Name", rows[0].Name);
			Assert.DoesNotContain("Location", Names(rows));
			Assert.Contains("TargetLocation", Names(rows));
			Assert.False(rows["Name"].IsReadOnly);
			Assert.True(rows["TargetLocation"].IsReadOnly);

			// ReadOnlyObject also locks rows that were editable.
			target.ReadOnlyObject = true;
			rows = GridRows(target);
			Assert.True(rows["Name"].IsReadOnly);
		}

		[Fact]
		public void ManualClipperHidesNameAndShowsClipperNameThenBoundary()
		{
			ManualClipper clipper = new ManualClipper();
			clipper.ClipperName = "Door";

			string[] names = Names(GridRows(clipper));
			// ClipperName and Boundary lead. Name is hidden, and every row has a name.
			Assert.Equal(new string[] { "ClipperName", "Boundary" }, names.Take(2).ToArray());
			Assert.DoesNotContain("Name", names);
			Assert.DoesNotContain(null, names);
		}

		[Fact]
		public void PropertyOfAClassWithDisplayNamePropertyIsLabelledByThatProperty()
		{
			ToolTarget toolTarget = new ToolTarget();
			toolTarget.Name = "Hole 7";
			LaserTarget target = new LaserTarget(toolTarget);

			PropertyDescriptor row = GridRows(target)["ToolTarget"];
			// The row is labelled with the wrapped target's Name, Hole 7, while its value stays
			// the ToolTarget object.
			Assert.Equal("Hole 7", row.DisplayName);
			Assert.Same(toolTarget, row.GetValue(target));
		}

		[Fact]
		public void TargetSetShowsOneEditableRowPerTargetUntilReadOnly()
		{
			LaserTargetSet targets = new LaserTargetSet();
			targets.Add(new LaserTarget(new ToolTarget()));
			targets.Add(new LaserTarget(new ToolTarget()));

			PropertyDescriptorCollection rows = GridRows(targets);
			// One row per item, named by its index in brackets.
			Assert.Equal(new string[] { "[0]", "[1]" }, Names(rows));
			Assert.Same(targets[1], rows[1].GetValue(targets));
			Assert.IsType<DynamicGridItemConverter>(rows[1].Converter);
			Assert.False(rows[0].IsReadOnly);

			// ReadOnlyObject on the set makes its item rows read-only.
			targets.ReadOnlyObject = true;
			Assert.True(GridRows(targets)[0].IsReadOnly);
		}

		[Fact]
		public void ClipperBoundaryRowsAreTheEditablePlanesWithOriginFirst()
		{
			Obratec.CoreLaser.Projection.Clipping.ClippingPlane plane = new Obratec.CoreLaser.Projection.Clipping.ClippingPlane();
			plane.Origin = new Coord3D(1, 2, 3);
			plane.Normal = new Coord3D(0, 0, 1);
			ClippingBoundary boundary = new ClippingBoundary();
			boundary.Add(plane);
			ManualClipper clipper = new ManualClipper(boundary);

			PropertyDescriptor boundaryRow = GridRows(clipper)["Boundary"];
			PropertyDescriptorCollection planeRows = boundaryRow.Converter.GetProperties(null, boundaryRow.GetValue(clipper), new Attribute[] { BrowsableAttribute.Yes });
			// The boundary row's converter lists the planes. GetValue works with a null component,
			// and it returns the grid's ClippingPlane, a different type from the CoreLaser plane
			// that was added.
			object shown = planeRows[0].GetValue(null);
			Assert.IsType<ClippingPlane>(shown);
			Assert.Equal(new string[] { "Origin", "Normal" }, Names(GridRows(shown)).Take(2).ToArray());
			// Each coordinate is shown with five decimals, inside parentheses.
			Assert.Equal("(1.00000, 2.00000, 3.00000)", GridRows(shown)["Origin"].Converter.ConvertToString(((ClippingPlane)shown).Origin));
		}

		[Fact]
		public void CoordinateConverterReadsBackWhatItShows()
		{
			PropertyDescriptor origin = GridRows(new ClippingPlane())["Origin"];
			// The converter parses the parenthesised form even with fewer decimals, and it refuses
			// int as a source type.
			ICoord3D coord = (ICoord3D)origin.Converter.ConvertFromString("(1.5, -2, 3.25)");
			Assert.Equal(new double[] { 1.5, -2, 3.25 }, new double[] { coord.X, coord.Y, coord.Z });
			Assert.False(origin.Converter.CanConvertFrom(typeof(int)));
		}

		#region Attributes the model classes do not use yet
		/// <summary>
		/// PropertyOrder puts Third and then First ahead of the rest. The other rows keep
		/// declaration order, as the expected names show.
		/// </summary>
		[TypeConverter(typeof(DynamicGridItemConverter))]
		[PropertyOrder("Third", "First")]
		private class Annotated
		{
			private bool _advanced;

			public bool Advanced { get { return _advanced; } set { _advanced = value; } }

			public int First { get { return 1; } set { } }

			[ShowIf("Advanced")]
			public int Second { get { return 2; } set { } }

			[VisibleTest("Advanced")]
			public int Third { get { return 3; } set { } }

			/// <summary>
			/// The attribute calls the private IsLocked. Fourth passes its own name and is locked,
			/// while Fifth passes Other and stays editable.
			/// </summary>
			[ReadOnlyFunctionTest("IsLocked", "Fourth")]
			public int Fourth { get { return 4; } set { } }

			[ReadOnlyFunctionTest("IsLocked", "Other")]
			public int Fifth { get { return 5; } set { } }

			/// <summary>
			/// The argument 2 gives two decimals, so 1/3 shows as 0.33.
			/// </summary>
			[DecimalFormatter("2")]
			public double Length { get { return 1.0 / 3; } set { } }

			private bool IsLocked(string name)
			{
				return name == "Fourth";
			}
		}

		/// <summary>
		/// The list's Count row comes before the item rows.
		/// </summary>
		[ShowListProperty("Count")]
		[TypeConverter(typeof(ExpandableListConverter))]
		private class AnnotatedList : ArrayList
		{
		}

		[Fact]
		public void ShowIfAndVisibleTestHideRowsUntilTheirPropertyIsTrue()
		{
			Annotated value = new Annotated();
			// With Advanced false, ShowIf hides Second and VisibleTest hides Third.
			Assert.Equal(new string[] { "First", "Advanced", "Fourth", "Fifth", "Length" }, Names(GridRows(value)));

			value.Advanced = true;
			// With Advanced true both rows appear. Third moves to the front by PropertyOrder, and
			// Second keeps its declared place.
			Assert.Equal(new string[] { "Third", "First", "Advanced", "Second", "Fourth", "Fifth", "Length" }, Names(GridRows(value)));
		}

		[Fact]
		public void ReadOnlyFunctionTestAndDecimalFormatterTakeEffect()
		{
			PropertyDescriptorCollection rows = GridRows(new Annotated());
			Assert.True(rows["Fourth"].IsReadOnly);
			Assert.False(rows["Fifth"].IsReadOnly);
			Assert.Equal("0.33", rows["Length"].Converter.ConvertToString(null, CultureInfo.InvariantCulture, 1.0 / 3));
		}

		[Fact]
		public void ShowListPropertyAddsTheListsOwnPropertiesBeforeTheItems()
		{
			AnnotatedList list = new AnnotatedList();
			list.Add("a");
			Assert.Equal(new string[] { "Count", "[0]" }, Names(GridRows(list)));
		}
		#endregion
	}
}
