/*
 * Lets a property grid show and edit single components of a vector, point or rotation in the
 * user's display units. Each converter takes the whole value from the edited object through
 * IVectorConverter, IPointConverter or IRotationConverter, converts it with the shared
 * DisplayFormat.TheInstance, and picks the component by the grid property's name (I/J/K, X/Y/Z or
 * Rx/Ry/Rz). On edit it parses the text and sets that component in display terms. It then converts
 * the whole value back and writes it to the object, so the object holds stored units.
 * PropertyGridPoint and PropertyGridVector are holders that expose the components and the combined
 * value.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller 
{ 
    /// <summary>
    /// Formats and parses one I, J or K component. The displayed number comes from the whole vector
    /// converted with VectorUnitsToUserUnits, not from the value passed in, so all three components
    /// go through the same conversion.
    /// </summary>
    class Vector3DConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
			return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
			if ( destinationType == typeof( string ) && value is double )
			{
				Double val = (double) value;
				IVectorConverter iVector = context.Instance as IVectorConverter;
				AsiVector3D vec = iVector.ConverterVector;
				DisplayFormat inst = DisplayFormat.TheInstance;
				vec = inst.VectorUnitsToUserUnits( vec );

				// When the property name is none of I, J or K, the incoming value is formatted as
				// given, without unit conversion.
				if ( context.PropertyDescriptor.Name == "I" )
					val = vec.I;
				else if ( context.PropertyDescriptor.Name == "J" )
					val = vec.J;
				else if ( context.PropertyDescriptor.Name == "K" )
					val = vec.K;
				return inst.FormatVectorToString( val );
			}
			return base.ConvertTo( context, culture, value, destinationType );
        }
        
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
			return base.CanConvertFrom( context, sourceType );
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
			if ( value is string )
			{
				try
				{
					string s = (string) value;
					// Parsing uses the number format of the culture passed by the caller, so with
					// a comma-decimal culture "1,5" reads as 1.5.
					double val = double.Parse( s, culture.NumberFormat );
					IVectorConverter iVector = context.Instance as IVectorConverter;
					AsiVector3D vec = iVector.ConverterVector;
					DisplayFormat inst = DisplayFormat.TheInstance;
					vec = inst.VectorUnitsToUserUnits( vec );

					if ( context.PropertyDescriptor.Name == "I" )
					{
						vec.I = val;
						// The edited vector is converted back to stored units and written to the
						// instance, and the stored-unit component is returned. For example, if
						// user units were 1000 times the stored ones, typing 500 would store and
						// return 0.5.
						vec = inst.UserUnitsToVectorUnits( vec );
						iVector.ConverterVector = vec;
						return vec.I;
					}
					else if ( context.PropertyDescriptor.Name == "J" )
					{
						vec.J = val;
						vec = inst.UserUnitsToVectorUnits( vec );
						iVector.ConverterVector = vec;
						return vec.J;
					}
					else if ( context.PropertyDescriptor.Name == "K" )
					{
						vec.K = val;
						vec = inst.UserUnitsToVectorUnits( vec );
						iVector.ConverterVector = vec;
						return vec.K;
					}
				}
				catch
				{
					// Any failure in the block becomes this ArgumentException naming the input.
					// That includes bad text, and an instance that does not implement
					// IVectorConverter, where the as-cast yields null.
					throw new ArgumentException( "Can not convert '" + (string) value + "' to type double" );
				}
			}
			// Non-string input goes to the base converter. So does a string for a property other
			// than I, J or K, which leaves the try block without returning.
			return base.ConvertFrom( context, culture, value );
        }
    }

    /// <summary>
    /// Same scheme as Vector3DConverter for X, Y and Z, using the point unit conversions and
    /// FormatLinearToString.
    /// </summary>
    class Point3DConverter : TypeConverter
    {
		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
			return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
			if ( destinationType == typeof( string ) && value is double )
			{
				Double val = (double) value;
				IPointConverter iPoint = context.Instance as IPointConverter;
				AsiPoint3D point = iPoint.ConverterPoint;
				DisplayFormat inst = DisplayFormat.TheInstance;
				point = inst.PointUnitsToUserUnits( point );

				if ( context.PropertyDescriptor.Name == "X" )
					val = point.X;
				else if ( context.PropertyDescriptor.Name == "Y" )
					val = point.Y;
				else if ( context.PropertyDescriptor.Name == "Z" )
					val = point.Z;
				return inst.FormatLinearToString( val );
			}
			return base.ConvertTo( context, culture, value, destinationType );
        }
        
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
			return base.CanConvertFrom( context, sourceType );
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
			if ( value is string )
			{
				try
				{
					string s = (string) value;
					double val = double.Parse( s, culture.NumberFormat );
					IPointConverter iPoint = context.Instance as IPointConverter;
					AsiPoint3D point = iPoint.ConverterPoint;
					DisplayFormat inst = DisplayFormat.TheInstance;
					point = inst.PointUnitsToUserUnits( point );

					if ( context.PropertyDescriptor.Name == "X" )
					{
						point.X = val;
						point = inst.UserUnitsToPointUnits( point );
						iPoint.ConverterPoint = point;
						return point.X;
					}
					else if ( context.PropertyDescriptor.Name == "Y" )
					{
						point.Y = val;
						point = inst.UserUnitsToPointUnits( point );
						iPoint.ConverterPoint = point;
						return point.Y;
					}
					else if ( context.PropertyDescriptor.Name == "Z" )
					{
						point.Z = val;
						point = inst.UserUnitsToPointUnits( point );
						iPoint.ConverterPoint = point;
						return point.Z;
					}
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
    /// Implemented by objects edited through Point3DConverter, which reads and writes the whole
    /// point through ConverterPoint.
    /// </summary>
    internal interface IPointConverter
    {
		AsiPoint3D ConverterPoint { get; set; }
    }

    /// <summary>
    /// Holder whose X, Y and Z are the grid-visible components; ConverterPoint gets or sets all
    /// three at once as an AsiPoint3D.
    /// </summary>
    public class PropertyGridPoint : IPointConverter
	{
		double _rX, _rY, _rZ;

		public double X
		{
			get { return _rX; }
			set { _rX = value; }
		}
		public double Y
		{
			get { return _rY; }
			set { _rY = value; }
		}
		public double Z
		{
			get { return _rZ; }
			set { _rZ = value; }
		}

		/// <summary>
		/// Returns an empty string, so any text built from ToString for this holder is blank.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		[Browsable( false )]
		public AsiPoint3D ConverterPoint
		{
			// Each get builds a new AsiPoint3D from the fields, so changes to it reach the holder
			// only when assigned back, as the converters do.
			get { return new AsiPoint3D( X, Y, Z ); }
			set
			{
				X = value.X;
				Y = value.Y;
				Z = value.Z;
			}
		}
	}

	public class PropertyGridVector : IVectorConverter
	{
		double _rI, _rJ, _rK;

		public double I
		{
			get { return _rI; }
			set { _rI = value; }
		}
		public double J
		{
			get { return _rJ; }
			set { _rJ = value; }
		}
		public double K
		{
			get { return _rK; }
			set { _rK = value; }
		}

		public override string ToString()
		{
			return "";
		}

		[Browsable( false )]
		public AsiVector3D ConverterVector
		{
			get { return new AsiVector3D( I, J, K ); }
			set
			{
				I = value.I;
				J = value.J;
				K = value.K;
			}
		}
	}

	internal interface IVectorConverter
    {
		AsiVector3D ConverterVector { get; set; }
    }

	/// <summary>
	/// Handles Rx, Ry and Rz of a rotation. Unlike the point and vector converters, it converts
	/// each angle after picking it, and the frame change is a matrix product rather than a unit
	/// call.
	/// </summary>
	class RotationConverter : TypeConverter
	{
		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
			return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
			if ( destinationType == typeof( string ) && value is double )
			{
				Double val = (double) value;
				IRotationConverter iRotation = context.Instance as IRotationConverter;
				AsiRotationMatrix rm = iRotation.ConverterMatrix;
				DisplayFormat inst = DisplayFormat.TheInstance;
				// Multiplying by the transpose of the display frame's matrix expresses the stored
				// rotation relative to that frame; ConvertFrom undoes this by multiplying by the
				// matrix itself.
				rm = inst.CoordinateSystem.Matrix.Transpose().Multiply( rm );

				if ( context.PropertyDescriptor.Name == "Rx" )
					val = inst.AngularUnitsToUserUnits( rm.Rx );
				else if ( context.PropertyDescriptor.Name == "Ry" )
					val = inst.AngularUnitsToUserUnits( rm.Ry );
				else if ( context.PropertyDescriptor.Name == "Rz" )
					val = inst.AngularUnitsToUserUnits( rm.Rz );
				return inst.FormatAngleToString( val );
			}
			return base.ConvertTo( context, culture, value, destinationType );
        }
        
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
			return base.CanConvertFrom( context, sourceType );
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
			if ( value is string )
			{
				try
				{
					string s = (string) value;
					double val = double.Parse( s, culture.NumberFormat );
					IRotationConverter iRotation = context.Instance as IRotationConverter;
					AsiRotationMatrix rm = iRotation.ConverterMatrix;
					DisplayFormat inst = DisplayFormat.TheInstance;
					// The same frame change as in ConvertTo is applied first, so the entered angle
					// replaces the value the grid showed.
					rm = inst.CoordinateSystem.Matrix.Transpose().Multiply( rm );

					if ( context.PropertyDescriptor.Name == "Rx" )
					{
						// The entered value goes through UserUnitsToAngularUnits before it is
						// stored, reversing the call ConvertTo uses for display.
						val = inst.UserUnitsToAngularUnits( val );
						rm.Rx = val;
						// Multiplying by the display frame's matrix takes the rotation out of
						// display-frame terms before the matrix is written back.
						rm = inst.CoordinateSystem.Matrix.Multiply( rm );
						iRotation.ConverterMatrix = rm;
						// The returned angle is read after the matrix is taken back out of the
						// display frame, so it is in stored terms, not the value as entered.
						return rm.Rx;
					}
					else if ( context.PropertyDescriptor.Name == "Ry" )
					{
						val = inst.UserUnitsToAngularUnits( val );
						rm.Ry = val;
						rm = inst.CoordinateSystem.Matrix.Multiply( rm );
						iRotation.ConverterMatrix = rm;
						return rm.Ry;
					}
                    else if (context.PropertyDescriptor.Name == "Rz")
					{
						val = inst.UserUnitsToAngularUnits( val );
						rm.Rz = val;
						rm = inst.CoordinateSystem.Matrix.Multiply( rm );
						iRotation.ConverterMatrix = rm;
						return rm.Rz;
					}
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
    /// Implemented by the object a RotationConverter edits; the getter and setter carry the whole
    /// rotation matrix.
    /// </summary>
    internal interface IRotationConverter
    { 
        AsiRotationMatrix ConverterMatrix { get;set; }
    }
}
