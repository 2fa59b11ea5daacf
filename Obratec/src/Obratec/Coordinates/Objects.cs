using System;
using System.Collections;
using Obratec.DataBinding;

namespace Obratec.Coordinates
{
	/// <summary>
	/// Something a laser can draw.
	/// </summary>
	public interface IDisplayable
	{
	}

	/// <summary>
	/// A closed or open run of 2-D points.
	/// </summary>
	public interface IPolygon2D
	{
	}

	/// <summary>
	/// A drawable 2-D object made of polygons.
	/// </summary>
	public interface IObject2D
	{
	}

	/// <summary>
	/// What one laser draws, in galvo coordinates.
	/// </summary>
	public interface IDisplayList2D : IDisposable
	{
		void Add(IObject2D item);
		void AddRange(IObject2D[] items);
	}

	/// <summary>
	/// A 3-D point with an optional surface normal.
	/// </summary>
	public interface INormalPoint3D
	{
	}

	/// <summary>
	/// A run of 3-D points.
	/// </summary>
	public interface IPolygon3D
	{
	}

	/// <summary>
	/// A drawable 3-D object: its polygons, in order.
	/// </summary>
	public interface IObject3D : IEnumerable
	{
		int Count{get;}
		IPolygon3D this[int index]{get;}
	}

	/// <summary>
	/// The 3-D objects to project, bound so that changes reach the lasers.
	/// </summary>
	public interface IDisplayList3D : IBindingList, IDisposable
	{
		void BeginUpdate();
		void EndUpdate();
		void AddRange(IObject3D[] items);
	}
}
