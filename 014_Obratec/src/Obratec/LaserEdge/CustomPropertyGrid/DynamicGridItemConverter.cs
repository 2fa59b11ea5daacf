using System;
using System.ComponentModel;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace DynamicGridItem
	{
		/// <summary>
		/// Shows an object in the grid as an expandable item, its properties ordered and hidden as
		/// its attributes say.
		/// </summary>
		public class DynamicGridItemConverter : PropertyOrderConverter
		{
		}
	}
}
