using System;
using System.ComponentModel;
using System.Globalization;

namespace Obratec.Coordinates
{
	/// <summary>
	/// Shows a coordinate as "(x, y, z)" in a property grid and reads that form back.
	/// </summary>
	public class Coord3DTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(String);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(ICoord3D);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{
			Coord3D coord = new Coord3D();

			string stringRep = value as string;
			if (stringRep != null)
			{
				string[] stringValues = stringRep.TrimStart('(').TrimEnd(')').Split(',');
				if (stringValues.Length == 3)
				{
					coord.X = (double)Convert.ToSingle(stringValues[0]);
					coord.Y = (double)Convert.ToSingle(stringValues[1]);
					coord.Z = (double)Convert.ToSingle(stringValues[2]);
				}
			}

			return coord;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo info, object value, Type destType)
		{
			ICoord3D coord = (ICoord3D)value;
			return String.Format("({0:F5}, {1:F5}, {2:F5})", coord.X, coord.Y, coord.Z);
		}
	}
}
