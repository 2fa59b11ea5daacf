using System;
using System.ComponentModel;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace DynamicGridItem
	{
		/// <summary>
		/// Summary description for ReadOnlyPropertyDescriptor.
		/// </summary>
		public class ReadOnlyPropertyDescriptor : PropertyDescriptor
		{
			public ReadOnlyPropertyDescriptor(string name, Attribute[] attributes) : base(name, attributes)
			{
			}

			/// <summary>
			/// The getter ignores any value that was set and always returns true.
			/// </summary>
			public bool ReadOnly
			{
				get
				{
					return (true);
				}
				set
				{
				}
			}

			/// <summary>
			/// The grid decides editability from this override, so the property stays locked
			/// regardless of the ReadOnly flag.
			/// </summary>
			public override bool IsReadOnly
			{
				get
				{
					return (true);
				}
			}

			public override bool IsBrowsable
			{
				get
				{
					return (true);
				}
			}

			/// <summary>
			/// Returns an empty string, so the grid shows a blank label unless DispNameOverride is
			/// wired in.
			/// </summary>
			public override string DisplayName
			{
				get
				{
					return (String.Empty);
				}
			}

			public string DispNameOverride
			{
				get
				{
					return (String.Empty);
				}
				set
				{
				}
			}

			public override void ResetValue(object component)
			{
			}

			/// <summary>
			/// Returns true even though ResetValue does nothing, so a reset in the grid has no
			/// effect.
			/// </summary>
			public override bool CanResetValue(object component)
			{
				return (true);
			}

			public override object GetValue(object component)
			{
				return ((object)null);
			}

			public override Type ComponentType
			{
				get
				{
					return ((Type)null);
				}
			}

			public override Type PropertyType
			{
				get
				{
					return ((Type)null);
				}
			}

			public override void SetValue(object component, object value)
			{
			}

			/// <summary>
			/// Returns true, so the value is always treated as changed and bold in the grid.
			/// </summary>
			public override bool ShouldSerializeValue(object component)
			{
				return (true);
			}

			/// <summary>
			/// Returns null, which the grid treats as having no child properties.
			/// </summary>
			public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
			{
				return ((PropertyDescriptorCollection)null);
			}
		}
	}
}
