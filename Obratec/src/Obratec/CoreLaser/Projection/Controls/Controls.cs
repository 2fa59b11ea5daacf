using System;

namespace Obratec.CoreLaser.Projection.Controls
{
	/// <summary>
	/// When a text icon shows its text: always (NormalDisplay), or only when ShowText is set,
	/// as for drift error messages (DriftErrorShowGraphicAndText).
	/// </summary>
	public enum TextIconMode
	{
		NormalDisplay,
		DriftErrorShowGraphicAndText
	}

	/// <summary>
	/// A cursor the laser projects, which the user moves onto a spot and drops there.
	/// </summary>
	public interface IProjectedCursor
	{
		string Name{get;set;}
		/// <summary>
		/// Milliseconds after which a displayed cursor drops by itself.
		/// </summary>
		int TimeOut{get;set;}
		event EventHandler Dropped;
	}
}
