using System;
using Obratec.Logging;

namespace Obratec.LaserEdge.CustomPropertyGrid.DecimalFormatter
{
    /// <summary>
	/// Attribute for properties that have a fixed number of decimal places.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DecimalFormatterAttribute : System.Attribute
	{
		#region Member Definitions
		private short places;
		#endregion
		#region Constructors
		public DecimalFormatterAttribute(string sPlaces)	
		{
			places = Convert.ToInt16(sPlaces);
		}

		#endregion
		#region Properties
		public short DecimalPlaces
		{
			get{return places;}
		}
		#endregion
	}
}
