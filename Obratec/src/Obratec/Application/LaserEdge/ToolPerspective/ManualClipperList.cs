using System;
using System.ComponentModel;
using Obratec.DataBinding;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
	/// <summary>
	/// The manual clippers of a tool perspective.
	/// </summary>
	[Serializable]
	public class ManualClipperList : BindingList
	{
	}

	/// <summary>
	/// Edits the number of targets used for alignment; the grid offers 4 to 12.
	/// </summary>
	public class MinimumTargetConverter : Int32Converter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			int[] values = new int[9];
			for (int i = 0; i < values.Length; i++)
				values[i] = 4 + i;
			return new StandardValuesCollection(values);
		}
	}
}
