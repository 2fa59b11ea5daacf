/*
 * Contracts for the objects of the 3D scene. Small interfaces give colour and scale, and others
 * describe meshes, planes and texts as data. IViewObject combines colour, movement, rotation and
 * scale with a name, a label, visibility, selection and a Render call on a Direct3D device.
 * IObjectFamily is a view object that also lists its children.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Obratec.Coordinates;

namespace Obratec.SimpleGraphics3D
{
	#region Interfaces

	public interface IColorable
	{
		System.Drawing.Color ObjectColor
		{
			get;
			set;
		}
	}

	public interface IMeshObject
	{
		string Name
		{
			get;
			set;
		}
		MeshType Type
		{
			get;
			set;
		}
		ICoord3D Dimension
		{
			get;
			set;
		}
		string FileName
		{
			get;
			set;
		}
	}

	/// <summary>
	/// IViewObject already includes the other listed interfaces, so repeating them adds nothing
	/// beyond it.
	/// </summary>
	public interface IObjectFamily : IDisposable, IColorable, IMoveable, IRotatable, IScalable, IViewObject
	{

		IObjectFamily[] Children
		{
			get;
		}
	}

	public interface IPlaneObject
	{
		string Name
		{
			get;
			set;
		}

		ICoord3D Location
		{
			get;
			set;
		}
		ICoord3D Normal
		{
			get;
			set;
		}
		float SideSize
		{
			get;
			set;
		}
	}

	public interface IScalable
	{
		float Scale
		{
			get;
			set;
		}
	}

	public interface ITextObject
	{
		string Name
		{
			get;
			set;
		}
		string Text
		{
			get;
			set;
		}
		Font TextFont
		{
			get;
			set;
		}

	}

	public interface IViewObject : IDisposable, IColorable, IMoveable, IRotatable, IScalable
	{
		string Name
		{
			get;
			set;
		}
		LabelObject LabelObj
		{
			get;
		}
		bool Visible
		{
			get;
			set;
		}
		bool Selected
		{
			get;
			set;
		}
		object OriginalObject
		{
			get;
		}

		void Render(Device device);
	}

	#endregion
}
