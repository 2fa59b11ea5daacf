using System;
using System.ComponentModel;
using Obratec.LaserEdge.CustomPropertyGrid.DecimalFormatter;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace DynamicGridItem
	{
		/// <summary>
		/// Shows a property of an object in the grid, read-only when its ReadOnly flag is set and
		/// labelled with DispNameOverride when one is given.
		/// </summary>
		public class ReadOnlyPropertyDescriptor : PropertyDescriptor
		{
			private PropertyDescriptor _descriptor;
			private bool _readOnly;
			private string _dispNameOverride = String.Empty;

			public ReadOnlyPropertyDescriptor(string name, Attribute[] attributes) : base(name, attributes)
			{
			}

			/// <summary>
			/// Wraps the property descriptor the grid would show.
			/// </summary>
			public ReadOnlyPropertyDescriptor(PropertyDescriptor descriptor) : base(descriptor)
			{
				_descriptor = descriptor;
			}

			public bool ReadOnly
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
			/// The grid decides editability from this override: the ReadOnly flag, or the property
			/// itself having no setter.
			/// </summary>
			public override bool IsReadOnly
			{
				get
				{
					return (_readOnly || _descriptor.IsReadOnly);
				}
			}

			public override bool IsBrowsable
			{
				get
				{
					return (_descriptor.IsBrowsable);
				}
			}

			/// <summary>
			/// DispNameOverride when one is set, otherwise the property's own display name.
			/// </summary>
			public override string DisplayName
			{
				get
				{
					return (_dispNameOverride.Length > 0 ? _dispNameOverride : _descriptor.DisplayName);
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
					_dispNameOverride = (value == null ? String.Empty : value);
				}
			}

			public override void ResetValue(object component)
			{
				_descriptor.ResetValue(component);
			}

			public override bool CanResetValue(object component)
			{
				return (!IsReadOnly && _descriptor.CanResetValue(component));
			}

			public override object GetValue(object component)
			{
				return (_descriptor.GetValue(component));
			}

			public override Type ComponentType
			{
				get
				{
					return (_descriptor.ComponentType);
				}
			}

			public override Type PropertyType
			{
				get
				{
					return (_descriptor.PropertyType);
				}
			}

			public override void SetValue(object component, object value)
			{
				_descriptor.SetValue(component, value);
			}

			public override bool ShouldSerializeValue(object component)
			{
				return (_descriptor.ShouldSerializeValue(component));
			}

			/// <summary>
			/// A property with a DecimalFormatter attribute shows its number with that many
			/// decimal places.
			/// </summary>
			public override TypeConverter Converter
			{
				get
				{
					DecimalFormatterAttribute places = (DecimalFormatterAttribute)Attributes[typeof(DecimalFormatterAttribute)];
					return (places == null ? _descriptor.Converter : new DecimalFormatterConverter(places.DecimalPlaces));
				}
			}

			public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
			{
				return (_descriptor.GetChildProperties(instance, filter));
			}
		}
	}
}
