using System;
using System.ComponentModel;

namespace Obratec.LaserEdge.CustomPropertyGrid
{
	namespace ExpandableList
	{
		/// <summary>
		/// Shows a list in the grid as an expandable item.
		/// </summary>
		public class ExpandableListConverter : ExpandableObjectConverter
		{
		}
	}

	/// <summary>
	/// Shows a clipping boundary as the list of its planes.
	/// </summary>
	public class ClipListConverter : ExpandableList.ExpandableListConverter
	{
	}
}
