using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace DynamicGridItem
	{
		/// <summary>
		/// Shows an object in the grid as an expandable item, its properties ordered and hidden as
		/// its attributes say: ShowIf and VisibleTest hide a row, ReadOnlyTest and
		/// ReadOnlyFunctionTest lock it, DisplayNameProperty labels it.
		/// </summary>
		public class DynamicGridItemConverter : PropertyOrderConverter
		{
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				bool readOnly = IsReadOnlyObject(value);
				ArrayList shown = new ArrayList();
				foreach (PropertyDescriptor pd in base.GetProperties(context, value, attributes))
				{
					ShowIfAttribute showIf = (ShowIfAttribute)pd.Attributes[typeof(ShowIfAttribute)];
					VisibleTestAttribute visibleTest = (VisibleTestAttribute)pd.Attributes[typeof(VisibleTestAttribute)];
					if ((showIf != null && !Test(value, pd, showIf.PropertyToTest)) ||
						(visibleTest != null && !Test(value, pd, visibleTest.PropertyToTest)))
						continue;

					ReadOnlyTestAttribute readOnlyTest = (ReadOnlyTestAttribute)pd.Attributes[typeof(ReadOnlyTestAttribute)];
					ReadOnlyFunctionTestAttribute functionTest = (ReadOnlyFunctionTestAttribute)pd.Attributes[typeof(ReadOnlyFunctionTestAttribute)];
					ReadOnlyPropertyDescriptor descriptor = new ReadOnlyPropertyDescriptor(pd);
					descriptor.ReadOnly = readOnly
						|| (readOnlyTest != null && Test(value, pd, readOnlyTest.PropertyToTest))
						|| (functionTest != null && Convert.ToBoolean(value.GetType().InvokeMember(functionTest.FunctionName,
							BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
							null, value, functionTest.FunctionParameters)));
					DisplayNamePropertyAttribute displayName = (DisplayNamePropertyAttribute)pd.Attributes[typeof(DisplayNamePropertyAttribute)];
					if (displayName != null)
						descriptor.DispNameOverride = GetDisplayName(displayName, pd.GetValue(value));
					shown.Add(descriptor);
				}
				return new PropertyDescriptorCollection((PropertyDescriptor[])shown.ToArray(typeof(PropertyDescriptor)));
			}

			/// <summary>
			/// True when the object's class ReadOnlyTest names a property that is true.
			/// </summary>
			internal static bool IsReadOnlyObject(object value)
			{
				ReadOnlyTestAttribute test = (ReadOnlyTestAttribute)TypeDescriptor.GetAttributes(value)[typeof(ReadOnlyTestAttribute)];
				return (test != null && Convert.ToBoolean(TypeDescriptor.GetProperties(value)[test.PropertyToTest].GetValue(value)));
			}

			/// <summary>
			/// The named boolean property of the component, or, when the component has none of
			/// that name, of the property's value.
			/// </summary>
			private static bool Test(object component, PropertyDescriptor property, string propertyToTest)
			{
				PropertyDescriptor test = TypeDescriptor.GetProperties(component)[propertyToTest];
				if (test != null)
					return (Convert.ToBoolean(test.GetValue(component)));
				object value = property.GetValue(component);
				test = (value == null ? null : TypeDescriptor.GetProperties(value)[propertyToTest]);
				return (test != null && Convert.ToBoolean(test.GetValue(value)));
			}

			/// <summary>
			/// The text of the value's property that DisplayNameProperty names.
			/// </summary>
			internal static string GetDisplayName(DisplayNamePropertyAttribute displayName, object value)
			{
				PropertyDescriptor name = (value == null ? null : TypeDescriptor.GetProperties(value)[displayName.Property]);
				return (name == null ? null : Convert.ToString(name.GetValue(value)));
			}
		}
	}
}
