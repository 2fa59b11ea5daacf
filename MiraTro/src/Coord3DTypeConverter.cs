/*
 * Converts between text like "(1, 2, 3)" and a coordinate. ConvertFrom strips the parentheses,
 * splits on commas and parses three numbers, while ConvertTo writes each axis back with five
 * decimals.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MiraTro
{
	/// <summary>
	/// Summary description for Coord3DTypeConverter.
	/// </summary>
	public class Coord3DTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(String);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(Obratec.Coordinates.ICoord3D);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{
			// get an return var
			Obratec.Coordinates.Coord3D coord = new Obratec.Coordinates.Coord3D();

			// parse input
			string stringRep = value as string;
			if (stringRep != null)
			{
				// tear it apart
				stringRep = stringRep.TrimStart('(');
				stringRep = stringRep.TrimEnd(')');
				string[] stringValues = stringRep.Split(',');
				// Non-string input, or any part count other than three such as "(1, 2)", returns
				// the coordinate with its default values.
				if (stringValues.Length == 3)
				{
					// in source order
					coord.X = (double)Convert.ToSingle(stringValues[0]);
					// Each part is parsed as a single-precision number and then widened, so digits
					// beyond float precision are lost.
					coord.Y = (double)Convert.ToSingle(stringValues[1]);
					coord.Z = (double)Convert.ToSingle(stringValues[2]);
				};
			}

			return coord;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo info, object value, Type destType)
		{
			// smart format for display
			string displayString = "";

			// unbox the parameter
			Obratec.Coordinates.ICoord3D coord = (Obratec.Coordinates.ICoord3D)value;

			// format for user
			displayString = String.Format("({0:F5}, {1:F5}, {2:F5})" ,
				coord.X,
				coord.Y,
				coord.Z);

			// For example, X = 1.5, Y = 2, Z = 3 gives "(1.50000, 2.00000, 3.00000)".
			return displayString;
		}
	}
}
