/*
 * Choices for the 3D graphics: how objects are drawn, which basic mesh shape, and which standard
 * view.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Obratec.SimpleGraphics3D
{
	public enum DrawMode
	{
		Solid,
		WireFrame,
		Point
	}

	public enum MeshType
	{
		NotSet,
		Box,
		Sphere,
		Cylinder,
		Tool
	}

	public enum ViewType
	{
		Default,
		Top,
		Bottom,
		Front,
		Back,
		Left,
		Right,
		Isometric
	}
}
