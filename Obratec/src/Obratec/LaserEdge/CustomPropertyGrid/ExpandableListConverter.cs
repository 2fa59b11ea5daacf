using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace ExpandableList
	{
		/// <summary>
		/// Shows a list in the grid as an expandable item: one row per item (read-only when the
		/// list's ReadOnlyTest says so, labelled by the item's DisplayNameProperty), after the
		/// list's own properties that ShowListProperty names.
		/// </summary>
		public class ExpandableListConverter : ExpandableObjectConverter
		{
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				IList list = GetList(value);
				if (list == null)
					return base.GetProperties(context, value, attributes);

				ArrayList rows = new ArrayList();
				ShowListPropertyAttribute show = (ShowListPropertyAttribute)TypeDescriptor.GetAttributes(value)[typeof(ShowListPropertyAttribute)];
				if (show != null)
				{
					foreach (string name in show.Properties)
					{
						PropertyDescriptor pd = TypeDescriptor.GetProperties(value)[name];
						if (pd != null)
							rows.Add(pd);
					}
				}

				bool readOnly = DynamicGridItemConverter.IsReadOnlyObject(value);
				for (int i = 0; i < list.Count; i++)
				{
					ExpandableListPropertyDescriptor row = new ExpandableListPropertyDescriptor(list, i);
					row.Read_Only = readOnly;
					DisplayNamePropertyAttribute displayName = (DisplayNamePropertyAttribute)row.Attributes[typeof(DisplayNamePropertyAttribute)];
					if (displayName != null)
						row.DispNameOverride = DynamicGridItemConverter.GetDisplayName(displayName, list[i]);
					rows.Add(row);
				}
				return new PropertyDescriptorCollection((PropertyDescriptor[])rows.ToArray(typeof(PropertyDescriptor)));
			}

			/// <summary>
			/// The items to show; null when the value is no list.
			/// </summary>
			protected virtual IList GetList(object value)
			{
				return (value as IList);
			}
		}
	}

	/// <summary>
	/// Shows a clipping boundary as the list of its planes, each read through the boundary's own
	/// indexer (the application's editable plane rather than the core one).
	/// </summary>
	public class ClipListConverter : ExpandableList.ExpandableListConverter
	{
		protected override IList GetList(object value)
		{
			IList boundary = value as IList;
			if (boundary == null)
				return (null);
			PropertyInfo indexer = value.GetType().GetProperty("Item", new Type[] { typeof(int) });
			ArrayList planes = new ArrayList();
			for (int i = 0; i < boundary.Count; i++)
				planes.Add(indexer.GetValue(value, new object[] { i }));
			return (planes);
		}
	}
}
