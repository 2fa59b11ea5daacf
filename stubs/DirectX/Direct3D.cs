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

	public enum PrimitiveType
	{
		PointList = 1,
		LineList = 2,
		LineStrip = 3,
		TriangleList = 4,
		TriangleStrip = 5,
		TriangleFan = 6
	}

	public enum LockFlags
	{
		None = 0
	}

	public enum MeshFlags
	{
		Managed = 0x220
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
		public Material Material;
		private VertexBuffer _stream;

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

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
			_stream = streamData;
		}

		/// <summary>
		/// Keeps the vertex buffer set as stream source.
		/// </summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
			Draw(_stream);
		}

		public void Dispose()
		{
			_drawn.Clear();
		}
	}

	/// <summary>
	/// A mesh holds no vertices here: it keeps its device and what it was made from.
	/// </summary>
	public class Mesh : IDisposable
	{
		private Device _device;
		private string _source;

		private Mesh(Device device, string source)
		{
			_device = device;
			_source = source;
		}

		public static Mesh Box(Device device, float width, float height, float depth)
		{
			return new Mesh(device, String.Format("Box {0} {1} {2}", width, height, depth));
		}

		public static Mesh Sphere(Device device, float radius, int slices, int stacks)
		{
			return new Mesh(device, String.Format("Sphere {0}", radius));
		}

		public static Mesh Cylinder(Device device, float radius1, float radius2, float length, int slices, int stacks)
		{
			return new Mesh(device, String.Format("Cylinder {0} {1} {2}", radius1, radius2, length));
		}

		public static Mesh FromFile(string filename, MeshFlags options, Device device)
		{
			return new Mesh(device, filename);
		}

		public void DrawSubset(int attributeID)
		{
			_device.Draw(this);
		}

		public override string ToString()
		{
			return _source;
		}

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

	/// <summary>
	/// Keeps the vertices written to it.
	/// </summary>
	public class VertexBuffer : IDisposable
	{
		private object _data;
		private bool _disposed;

		public VertexBuffer(Device device, int numberVertices)
		{
		}

		public object Data
		{
			get { return _data; }
		}

		public bool Disposed
		{
			get { return _disposed; }
		}

		public void SetData(object data, int lockAtOffset, LockFlags flags)
		{
			_data = data;
		}

		public void Dispose()
		{
			_disposed = true;
		}
	}

	/// <summary>
	/// The graphics adapters: none here.
	/// </summary>
	public class AdapterListCollection : ReadOnlyCollectionBase
	{
	}

	public class Caps
	{
	}

	/// <summary>
	/// The graphics adapters of the machine: none here.
	/// </summary>
	public sealed class Manager
	{
		private Manager()
		{
		}

		public static AdapterListCollection Adapters
		{
			get { return new AdapterListCollection(); }
		}

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			throw new ArgumentOutOfRangeException("adapter", adapter, "No graphics adapter");
		}
	}
}

namespace Microsoft.DirectX.Diagnostics
{
	/// <summary>
	/// A node of the diagnostics tree: named properties and child containers. Empty here.
	/// </summary>
	public class Container
	{
		private string _name = "";
		private Hashtable _properties = new Hashtable();
		private ArrayList _children = new ArrayList();

		public Container()
		{
		}

		/// <summary>
		/// The root of the tree; whql would add the driver signing data.
		/// </summary>
		public Container(bool whql)
		{
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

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
