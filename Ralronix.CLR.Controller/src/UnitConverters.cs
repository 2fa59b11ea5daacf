using System;
using System.ComponentModel;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Shows a value kept in device units in the user's units and reads it back; the two
	/// conversions come from the subclass.
	/// </summary>
	public abstract class UserUnitConverter : TypeConverter
	{
		protected abstract string ToUserString( DisplayFormat fmt, double value );

		protected abstract double FromUserUnits( DisplayFormat fmt, double value );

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
				return ToUserString( DisplayFormat.TheInstance, (double) value );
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
					return FromUserUnits( DisplayFormat.TheInstance, val );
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
	/// Shows an angle (radians inside) in the user's angular units and reads it back.
	/// </summary>
	public class AngleConverter : UserUnitConverter
	{
		protected override string ToUserString( DisplayFormat fmt, double value )
		{
			return fmt.FormatAngleToString( fmt.AngularUnitsToUserUnits( value ) );
		}

		protected override double FromUserUnits( DisplayFormat fmt, double value )
		{
			return fmt.UserUnitsToAngularUnits( value );
		}
	}

	/// <summary>
	/// Shows a length (metres inside) in the user's linear units and reads it back.
	/// </summary>
	public class LinearConverter : UserUnitConverter
	{
		protected override string ToUserString( DisplayFormat fmt, double value )
		{
			return fmt.FormatLinearToString( fmt.LinearUnitsToUserUnits( value ) );
		}

		protected override double FromUserUnits( DisplayFormat fmt, double value )
		{
			return fmt.UserUnitsToLinearUnits( value );
		}
	}

	/// <summary>
	/// True/false in a property grid, as a drop-down of the two values.
	/// </summary>
	public class BooleanConverter : System.ComponentModel.BooleanConverter
	{
	}
}
