using System;
using System.ComponentModel;
using Obratec.ComponentModel.TypeConverters;
using Obratec.DataBinding.PropertyPath;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace ExpandableList
	{
		/// <summary>
		/// Summary description for ExpandableListPropertyDescriptor.
		/// </summary>
		public class ExpandableListPropertyDescriptor : PropertyDescriptor
		{
			public ExpandableListPropertyDescriptor(string name, Attribute[] attributes) : base(name, attributes)
			{
			}

			public bool Read_Only 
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
			/// Returns null instead of an empty collection; code that reads Attributes must
			/// tolerate null.
			/// </summary>
			public override AttributeCollection Attributes
			{
				get
				{
					return ((AttributeCollection)null);
				}
			}
			
			public override bool CanResetValue(object component)
			{
				return (true);
			}

			public override Type ComponentType
			{
				get
				{
					return ((Type)null);
				}
			}
	
			/// <summary>
			/// Returns an empty string, so anything that displays the descriptor as text shows
			/// nothing.
			/// </summary>
			public override string ToString()
			{
				return (String.Empty);
			}

			public override string Description
			{
				get
				{
					return (String.Empty);
				}
			}

			public override object GetValue(object component)
			{
				return ((object)null);
			}

			/// <summary>
			/// Writes are ignored, which matches IsReadOnly returning true.
			/// </summary>
			public override void SetValue(object component, object value)
			{
				return;
			}

			public override bool IsReadOnly
			{
				get
				{
					return (true);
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

			/// <summary>
			/// Overrides the name passed to the constructor with an empty string, so lookups by
			/// name will not match it.
			/// </summary>
			public override string Name
			{
				get
				{
					return (String.Empty);
				}
			}

			public override string DisplayName
			{
				get
				{
					return (String.Empty);
				}
			}

			public override Type PropertyType
			{
				get
				{
					return ((Type)null);
				}
			}

			/// <summary>
			/// Returns true, so the grid always treats the value as modified.
			/// </summary>
			public override bool ShouldSerializeValue(object component)
			{
				return (true);
			}

			public override void ResetValue(object component)
			{
				return;
			}
		}
	}
}
