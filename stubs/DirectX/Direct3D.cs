// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D, Microsoft.DirectX.Diagnostics): a
// device that draws nothing and keeps what it is given, and the resource types the 3D viewer of
// 014 declares. No graphics adapter is reported.
using System;
using System.Collections;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType
	{
		Hardware = 1,
		Reference = 2,
		Software = 3
	}

	public struct Material
	{
		public Color Diffuse;
		public Color Ambient;
		public Color Specular;
		public Color Emissive;
	}

	/// <summary>
	/// Draws nothing: it keeps its transforms and the objects it was asked to draw.
	/// </summary>
	public class Device : IDisposable
	{
		private ArrayList _drawn = new ArrayList();

		public event EventHandler DeviceLost;
		public event EventHandler DeviceReset;

		public Matrix View = Matrix.Identity;
		public Matrix Projection = Matrix.Identity;
		public Matrix World = Matrix.Identity;

		/// <summary>
		/// What was drawn since the last Clear.
		/// </summary>
		public IList Drawn
		{
			get { return _drawn; }
		}

		public void Clear()
		{
			_drawn.Clear();
		}

		public void Draw(object item)
		{
			_drawn.Add(item);
		}

		public void Dispose()
		{
			_drawn.Clear();
		}
	}

	public class Mesh : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class Texture : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class VertexBuffer : IDisposable
	{
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The graphics adapters: none here.
	/// </summary>
	public class AdapterListCollection : ReadOnlyCollectionBase
	{
	}
}

namespace Microsoft.DirectX.Diagnostics
{
	/// <summary>
	/// A node of the diagnostics tree: named properties and child containers. Empty here.
	/// </summary>
	public class Container
	{
		private Hashtable _properties = new Hashtable();
		private ArrayList _children = new ArrayList();

		public IDictionary Properties
		{
			get { return _properties; }
		}

		public IList Children
		{
			get { return _children; }
		}
	}
}
