using System;
using Obratec.Application.LaserEdge;

namespace Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes
{
	/// <summary>
	/// Scale factors of the units shown in the grid.
	/// </summary>
	public sealed class UnitsHelper
	{
		private UnitsHelper()
		{
		}

		/// <summary>
		/// Units per foot: 12 for inches, 304.8 for millimetres.
		/// </summary>
		public static double GetUnitsScale(Units units)
		{
			return UnitConverter.FromFeet(1.0, units);
		}
	}
}
