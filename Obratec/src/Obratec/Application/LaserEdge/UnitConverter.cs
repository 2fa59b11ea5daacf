/*
 * Converts lengths between feet and other units. ToFeet divides by the number of that unit in one
 * foot and FromFeet multiplies by it; metre conversions go through feet, and the instance methods
 * use the units given to the constructor. GetScaleFactor and GetUnits match a scale against the
 * known per-foot factors within a tolerance.
 */
using System;

namespace Obratec.Application.LaserEdge
{
	/// <summary>
	/// Performs unit conversion
	/// </summary>
	[Serializable()]
	public sealed class UnitConverter
	{
		#region Constructors

		public UnitConverter(Units units)
		{
			_units = units;
		}
		#endregion
		#region Constants
		public const double InchesPerFoot = 12.0;
		/// <summary>
		/// Rounded value. The static conversions use 1.0 / 3.0 instead; the two differ by about
		/// 3.3e-10, far inside scaleTolerance.
		/// </summary>
		public const double YardsPerFoot = 0.333333333;
		public const double MillimetersPerFoot = 304.8;
		public const double CentimetersPerFoot = 30.48;
		public const double MetersPerFoot = 0.3048;
		/// <summary>
		/// Two scales match when they differ by less than this, e.g. 12.0004 matches InchesPerFoot.
		/// </summary>
		private const double scaleTolerance = 0.0005;
		#endregion

		#region Member Definitions
		private Units _units;
		#endregion

		#region Properties
		public Units Units
		{
			get{return this._units;}
		}
		#endregion

		#region Methods
		public double ToFeet(double value)
		{
			return ToFeet(value, _units);
		}

		public double FromFeet(double value)
		{
			return FromFeet(value, _units);
		}
		#endregion
		
		#region Static Methods
		/// <summary>
		/// Example: 36 inches gives 36 / 12 = 3 feet. A unit not listed returns -1.
		/// </summary>
		public static double ToFeet(double value, Units _units)
		{
			double inches = 12;
			double yards =  1.0 / 3.0;
			double mm = 304.8;
			double cm = 30.48;
			double meters = 0.3048;

			//note, feet return the value as is
			switch(_units)
			{
				case Units.Feet:
					return value;
				case Units.Inches:
					return value / inches;
				case Units.Yards:
					return value / yards;
				case Units.Meters:
					return value / meters;
				case Units.Centimeters:
					return value / cm;
				case Units.Millimeters:
					return value / mm;
				default:
					return -1;			
			}
		}
		
		/// <summary>
		/// Example: 2 feet to millimetres gives 2 * 304.8 = 609.6. A unit not listed returns -1.
		/// </summary>
		public static double FromFeet(double value,  Units _units )
		{
			double inches = 12;
			double yards = 1.0 / 3.0;
			double mm =  304.8;
            double cm = 30.48;
			double meters = 0.3048;

			//note return a scalar of this value
			switch(_units)
			{
				case Units.Feet:
					return value;		//unit scaleFactor
				case Units.Inches:
					return value * inches;	//multiply by this factor
				case Units.Yards:
					return value * yards;		//multiply by this factor
				case Units.Meters:
					return value * meters;	//multiply by this factor
				case Units.Centimeters:
					return value * cm;		//multiply by this factor
				case Units.Millimeters:
					return value * mm;		//multiply by this factor
				default:
					return -1;
			}		
		}

        /// <summary>
        /// Example: 100 cm gives 100 / 30.48 = 3.2808 feet, then 3.2808 * 0.3048 = 1.0 m.
        /// </summary>
        public static double ToMeters(double value, Units _units)
        {
            return FromFeet(ToFeet(value, _units), Units.Meters);
        }

        /// <summary>
        /// Example: 1 m gives 1 / 0.3048 = 3.2808 feet, then 3.2808 * 12 = 39.37 inches.
        /// </summary>
        public static double FromMeters(double value, Units _units)
        {
            return FromFeet(ToFeet(value, Units.Meters), _units);
        }

		/// <summary>
		/// IsMetric and IsImperial cover disjoint sets. A unit in neither set gives false from
		/// both.
		/// </summary>
		public static bool IsMetric( Units unit )
		{
			return (unit == Units.Centimeters ||
				unit == Units.Millimeters ||
				unit == Units.Meters );
		}

		public static bool IsImperial( Units unit )
		{
			return (unit == Units.Feet ||
				unit == Units.Inches ||
				unit == Units.Yards  );
		}

		/// <summary>
		/// Gets the predetermined scale factor of a standard units
		/// in project coordinate units
		/// 
		/// returns -1, if scaleType is not recognized
		/// </summary>
		/// <param name="units"></param>
		/// <returns></returns>
		public static double GetScaleFactor(Units units)
		{
			//handles float/double equality for units scale or unknown?
			double d = Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes.UnitsHelper.GetUnitsScale(units);
			// The known factors are far apart compared with the tolerance, so at most one test can
			// match. An unmatched scale returns -1.
			if (IsScale(d, InchesPerFoot))
				return InchesPerFoot;
			else if (IsScale(d, 1.0 /3.0))
				return 1.0 / 3.0;

			else if (IsScale(d, 1.0))
				return 1.0;
			else if (IsScale(d, MillimetersPerFoot))
                return MillimetersPerFoot;

			else if (IsScale(d, CentimetersPerFoot))
				return CentimetersPerFoot;

			else if (IsScale(d, MetersPerFoot))
				return MetersPerFoot;

			else
				return -1;
		}

		/// <summary>
		/// Same matching as GetScaleFactor, but an unmatched scale throws ArithmeticException
		/// instead of returning -1.
		/// </summary>
		public static Units GetUnits(double scaleFactor)
		{
			if (IsScale(scaleFactor, InchesPerFoot))
				return Units.Inches;
			if (IsScale(scaleFactor, 1.0 / 3.0))
				return Units.Yards;
			if (IsScale(scaleFactor, 1.0))
				return Units.Feet;
            if (IsScale(scaleFactor, MillimetersPerFoot))
                return Units.Millimeters;
            if (IsScale(scaleFactor, CentimetersPerFoot))
                return Units.Centimeters;
            if (IsScale(scaleFactor, MetersPerFoot))
                return Units.Meters;
            else
	            throw new ArithmeticException("Scale factor  not recognized");
		}

		/// <summary>
		/// Strict comparison: a difference of exactly scaleTolerance does not match.
		/// </summary>
		private static bool IsScale(double scaleFactor, double scaleTest)
		{
			return (Math.Abs(scaleFactor - scaleTest) < scaleTolerance);
		}
		#endregion
	}
}
