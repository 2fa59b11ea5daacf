/*
 * Describes one element of an IList for a property grid. It reads and writes that element in place
 * through the list and index it holds, so edits land in the list itself. GetValue and SetValue
 * ignore the component argument, and the type, attributes and description all come from whatever
 * item sits at that index now.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Obratec.ComponentModel.TypeConverters;
using Obratec.DataBinding.PropertyPath;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace ExpandableList
	{
		/// <summary>
		/// One item of a list shown in the grid as a row of the list: "[index]", or the name
		/// DispNameOverride gives.
		/// </summary>
		public class ExpandableListPropertyDescriptor : PropertyDescriptor
		{
			private IList _list;
			private int _index;
			private bool _readOnly;
			private string _dispNameOverride = String.Empty;

			/// <summary>
			/// Leaves the list unset, so members that read the item need the list constructor.
			/// </summary>
			public ExpandableListPropertyDescriptor(string name, Attribute[] attributes) : base(name, attributes)
			{
			}

			/// <summary>
			/// The row of the item at index of list.
			/// </summary>
			public ExpandableListPropertyDescriptor(IList list, int index) : base("[" + index + "]", null)
			{
				_list = list;
				_index = index;
			}

			/// <summary>
			/// This is the only way to change IsReadOnly, which is false by default.
			/// </summary>
			public bool Read_Only 
			{
				get
				{
					return (_readOnly);
				}
				set
				{
					_readOnly = value;
				}
			}

			/// <summary>
			/// The attributes of the item's class (its converter, its grid attributes).
			/// </summary>
			public override AttributeCollection Attributes
			{
				get
				{
					return (TypeDescriptor.GetAttributes(PropertyType));
				}
			}
			
			public override bool CanResetValue(object component)
			{
				return (false);
			}

			public override Type ComponentType
			{
				get
				{
					return (_list.GetType());
				}
			}
	
			public override string ToString()
			{
				return (DisplayName);
			}

			public override string Description
			{
				get
				{
					// Convert.ToString gives the item's text, or an empty string for a null item.
					return (Convert.ToString(_list[_index]));
				}
			}

			public override object GetValue(object component)
			{
				return (_list[_index]);
			}

			public override void SetValue(object component, object value)
			{
				_list[_index] = value;
			}

			public override bool IsReadOnly
			{
				get
				{
					return (_readOnly);
				}
			}

			public string DispNameOverride
			{
				get
				{
					return (_dispNameOverride);
				}
				set
				{
					// Null is stored as empty, so DisplayName can test Length without a null
					// check.
					_dispNameOverride = (value == null ? String.Empty : value);
				}
			}

			public override string Name
			{
				get
				{
					return (base.Name);
				}
			}

			public override string DisplayName
			{
				get
				{
					// For index 2 and no override, this gives "[2]".
					return (_dispNameOverride.Length > 0 ? _dispNameOverride : Name);
				}
			}

			public override Type PropertyType
			{
				get
				{
					// The type follows the item stored now, so rows of a mixed list can differ; a
					// null item falls back to object.
					object item = _list[_index];
					return (item == null ? typeof(object) : item.GetType());
				}
			}

			/// <summary>
			/// These values are never reset or serialized; changes live only in the list.
			/// </summary>
			public override bool ShouldSerializeValue(object component)
			{
				return (false);
			}

			public override void ResetValue(object component)
			{
				return;
			}
		}
	}
}
