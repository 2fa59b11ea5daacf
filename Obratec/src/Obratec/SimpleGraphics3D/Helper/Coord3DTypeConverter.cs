/*
 * Converter that MeshHelper's Dimension property names through its TypeConverter attribute; it
 * answers yes to every CanConvertFrom and CanConvertTo query, whatever the types involved.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.DirectX;
using Obratec.DataBinding;
using Obratec.Logging;
using Obratec.Coordinates;

namespace Obratec.SimpleGraphics3D.Helper
{
	/// <summary>
	/// Summary description for Coord3DTypeConverter.
	/// </summary>
	public class Coord3DTypeConverter: TypeConverter
	{
		public Coord3DTypeConverter()
		{
		}

		#region TypeConvert implementations

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}

		/// <summary>
		/// Null comes back for any value and culture, so a caller gets no coordinate from it.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{
			return null;
		}

		/// <summary>
		/// Null is returned whatever destType is asked for.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo info, object value, Type destType)
		{
			return null;
		}
		#endregion
	}
}
