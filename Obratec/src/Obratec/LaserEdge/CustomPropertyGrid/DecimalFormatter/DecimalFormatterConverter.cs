/*
 * A DoubleConverter whose conversion to string shows any IFormattable value in fixed-point with
 * the given number of decimal places; every other conversion falls back to DoubleConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Obratec.LaserEdge.CustomPropertyGrid.DecimalFormatter
{
	/// <summary>
	/// Shows a number with the decimal places of its DecimalFormatter attribute.
	/// </summary>
	public class DecimalFormatterConverter : DoubleConverter
	{
		#region Member Definitions
		private short places;
		#endregion

		#region Constructors
		public DecimalFormatterConverter(short places)
		{
			this.places = places;
		}
		#endregion

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// With places 2, 3.14159 is formatted with "F2" as 3.14 in the given culture.
			if (destinationType == typeof(string) && value is IFormattable)
				return ((IFormattable)value).ToString("F" + places, culture);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
