/*
 * What a mouse action in the 3D view works on: object, viewer or zooming.
 */
using System;

namespace Obratec.SimpleGraphics3D.Helper
{
	public enum MouseAction
	{
		Object,
		Viewer,
		Zooming
	}
}
