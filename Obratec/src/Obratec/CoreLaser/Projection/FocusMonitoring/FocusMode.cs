using System;

namespace Obratec.CoreLaser.Projection.FocusMonitoring
{
	/// <summary>
	/// How the beam focus distance is given: relative to the projected object, or as a fixed
	/// distance from the laser.
	/// </summary>
	public enum FocusMode
	{
		relative,
		absolute
	}
}
