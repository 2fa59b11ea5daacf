using System;
using System.ComponentModel;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Shows an angle (radians inside) in the user's angular units and reads it back.
	/// </summary>
	public class AngleConverter : TypeConverter
	{
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if ( sourceType == typeof( string ) )
			{
				return true;
			}
			return base.CanConvertFrom( context, sourceType );
		}

		public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType )
		{
			if ( destinationType == typeof( string ) && value is double )
			{
				DisplayFormat inst = DisplayFormat.TheInstance;
				return inst.FormatAngleToString( inst.AngularUnitsToUserUnits( (double) value ) );
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
		{
			if ( value is string )
			{
				try
				{
					double val = double.Parse( (string) value, ( culture ?? System.Globalization.CultureInfo.CurrentCulture ).NumberFormat );
					return DisplayFormat.TheInstance.UserUnitsToAngularUnits( val );
				}
				catch
				{
					throw new ArgumentException( "Can not convert '" + (string) value + "' to type double" );
				}
			}
			return base.ConvertFrom( context, culture, value );
		}
	}

	/// <summary>
	/// Shows a length (metres inside) in the user's linear units and reads it back.
	/// </summary>
	public class LinearConverter : TypeConverter
	{
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if ( sourceType == typeof( string ) )
			{
				return true;
			}
			return base.CanConvertFrom( context, sourceType );
		}

		public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType )
		{
			if ( destinationType == typeof( string ) && value is double )
			{
				DisplayFormat inst = DisplayFormat.TheInstance;
				return inst.FormatLinearToString( inst.LinearUnitsToUserUnits( (double) value ) );
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
		{
			if ( value is string )
			{
				try
				{
					double val = double.Parse( (string) value, ( culture ?? System.Globalization.CultureInfo.CurrentCulture ).NumberFormat );
					return DisplayFormat.TheInstance.UserUnitsToLinearUnits( val );
				}
				catch
				{
					throw new ArgumentException( "Can not convert '" + (string) value + "' to type double" );
				}
			}
			return base.ConvertFrom( context, culture, value );
		}
	}

	/// <summary>
	/// True/false in a property grid, as a drop-down of the two values.
	/// </summary>
	public class BooleanConverter : System.ComponentModel.BooleanConverter
	{
	}
}
