/*
 * A contract for a laser cursor: named, displayable, bindable and disposable, with a 2D location,
 * a Drop method and a Dropped event; also the serializable kinds of mount.
 */
using System;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Resources;

namespace Obratec.Application.LaserEdge.LaserMount
{
	public interface ILaserCursor : IDisposable, IDisplayable, IBindingSource
	{
		string Name {get; set;}
		Coord2D Location { get; set; }

		event EventHandler Dropped;

		void Drop();
	}

	[Serializable]
	public enum MountType
	{
		Fixed,
		Adjustable,
		GpsFixed,
		GpsCart,
		Motorized
	}

}
