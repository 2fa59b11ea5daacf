using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Obratec.DataBinding;
using Obratec.Logging;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for ClipPlane.
	/// </summary>
	[Serializable]
	public class ClipPlane : ViewableObject, IColorable
	{
		#region Private Instance Variables
		/// <summary>
		/// Static fields are never serialized anyway.
		/// </summary>
		[NonSerialized]
		private static Log vtkLog;	// don't serialize!!!

		/// <summary>
		/// Four corner points make the quad.
		/// </summary>
		private ushort _numPoints = 4;
		private IPlaneObject _originalObject;

		/// <summary>
		/// Held outside managed serialization; rebuilt after device reset.
		/// </summary>
		VertexBuffer _vertexBuffer = null;
		Material _material;
		Material _selMaterial;
		/// <summary>
		/// The corner points, in scene coordinates.
		/// </summary>
		Vector3[] _points;
		#endregion

		/// <summary>
		/// Log named after the declaring type, created once.
		/// </summary>
		static ClipPlane()
		{
			vtkLog = new Log( MethodInfo.GetCurrentMethod().DeclaringType.ToString() );
		}

		#region Public Properties
		
		public override Color ObjectColor
		{
			get
			{
                return _color;
			}
			set
			{
                _color = value;
                _material.Diffuse = _material.Ambient = value;
            }
		}

		public override object OriginalObject
		{
			get
			{
                return _originalObject;
            }
		}

		#endregion

		#region Public Creation Routines
		public static ClipPlane CreateObject(Device device, IPlaneObject planeObj)
		{
			ClipPlane clipPlane = new ClipPlane();
			clipPlane.Create(device, planeObj);
			return clipPlane;
		}
		#endregion

		#region Private Creation routines
		protected void Create(Device device, IPlaneObject objectData)
		{
			_device = device;
			_originalObject = objectData;
			_name = objectData.Name;
			ObjectColor = _color;
			_selMaterial.Diffuse = _selMaterial.Ambient = Color.Yellow;
			device.DeviceLost += new EventHandler(device_DeviceLost);
			device.DeviceReset += new EventHandler(device_DeviceReset);
			IBindingSource source = objectData as IBindingSource;
			if (source != null)
				source.PropertyChanged += new ChangedEventHandler(_originalObject_PropertyChanged);
			ReCreate();
		}
		#endregion

		#region Start Fill Routines

		/// <summary>
		/// Determines the corner points based on the aspect ratio of the object,
		/// then transforms those points to the position of the clip plane.
		/// </summary>
		/// <param name="objectData">the object being filled in.</param>
		private void CreateConorPoints(IPlaneObject objectData)
		{
			float half = objectData.SideSize / 2;
			_points = new Vector3[_numPoints];
			_points[0] = new Vector3(-half, -half, 0);
			_points[1] = new Vector3(half, -half, 0);
			_points[2] = new Vector3(half, half, 0);
			_points[3] = new Vector3(-half, half, 0);
			TransformPoints(objectData);
		}

		/// <summary>
		/// transform the local points into the absolute space of the
		/// clip planes facing and position
		/// </summary>
		/// <returns></returns>
		protected void TransformPoints(IPlaneObject planeObj)
		{
			// local Z turns onto the normal; local X, Y span the plane
			Vector3 normal = Vector3.Normalize(new Vector3((float)planeObj.Normal.X, (float)planeObj.Normal.Y, (float)planeObj.Normal.Z));
			Vector3 other = Math.Abs(normal.Z) < 0.9f ? new Vector3(0, 0, 1) : new Vector3(1, 0, 0);
			Vector3 xAxis = Vector3.Normalize(Vector3.Cross(other, normal));
			Vector3 yAxis = Vector3.Cross(normal, xAxis);
			Vector3 location = new Vector3((float)planeObj.Location.X, (float)planeObj.Location.Y, (float)planeObj.Location.Z);
			for (int i = 0; i < _points.Length; i++)
				_points[i] = location + xAxis * _points[i].X + yAxis * _points[i].Y;
		}

		#endregion

		#region Device Event Routines
		private void RestoreDeviceObjects(object sender, EventArgs e)
		{
			CreateVertexBuffer((Device)sender);
		}

		/// <summary>
		/// Fills four vertices, matching _numPoints.
		/// </summary>
		protected void CreateVertexBuffer(Device device)
		{
			if (_vertexBuffer != null)
				_vertexBuffer.Dispose();
			_vertexBuffer = new VertexBuffer(device, _numPoints);
			_vertexBuffer.SetData(_points, 0, LockFlags.None);
		}
		#endregion

		#region Virtual Implementation overrides

		/// <summary>
		/// CalculateCenterAndRadius -  used to recalculate the radius and center for this object.
		/// </summary>
		protected override void CalculateObjectCenterAndRadius()
		{
			_center = new Vector3();
			foreach (Vector3 point in _points)
				_center = _center + point * (1.0f / _points.Length);
			_radius = (_points[0] - _center).Length();
		}


		/// <summary>
		/// Stream Accessor to allow the vertex buffer to be written to.
		/// </summary>
		/// <returns></returns>
		public VertexBuffer GetVertexBuffer()
		{
			return _vertexBuffer;
		}

		/// <summary>
		/// Vertex buffers must be released when the device is lost and rebuilt on reset.
		/// </summary>
		protected override void device_DeviceLost(object sender, System.EventArgs e)
		{
			_vertexBuffer.Dispose();
			_vertexBuffer = null;
		}

		protected override void device_DeviceReset(object sender, EventArgs e)
		{
			RestoreDeviceObjects(sender, e);
		}

		/// <summary>
		/// Rendering the object.
		/// </summary>
		/// <param name="device">the display device</param>
		public override void Render(Device device)
		{
			if (!_visible || _vertexBuffer == null)
				return;
			device.World = Matrix.Translation(_position);
			device.Material = _selected ? _selMaterial : _material;
			device.SetStreamSource(0, _vertexBuffer, 0);
			device.DrawPrimitives(PrimitiveType.TriangleFan, 0, _numPoints - 2);
		}

		/// <summary>
		/// Accessor to get the bounding sphere of the object.
		/// </summary>
		/// <param name="center">center of the object</param>
		/// <param name="selectedOnly">true if should only return the radius of the selected elements</param>
		/// <returns>the radius of the bounding sphere</returns>
		public override float GetBoundingSphere(Device device, out Vector3 center, bool selectedOnly)
		{
            center = _center + _position;
            return (selectedOnly && !_selected) ? 0f : _radius;
		}

		/// <summary>
		/// Determines if a ray intersects with this object
		/// </summary>
		/// <param name="rayPosition">position of the ray</param>
		/// <param name="rayDirection">direction of the ray</param>
		/// <returns></returns>
		protected override int CheckIntersect(Vector3 rayPosition, Vector3 rayDirection)
		{
            return IntersectBoundingSphere(rayPosition, rayDirection);
		}
		#endregion

		#region Dispose Functions
		/// <summary>
		/// Method used to re-create the object.
		/// </summary>
		protected override void ReCreate()
		{
			CreateConorPoints(_originalObject);
			CreateVertexBuffer(_device);
			CalculateObjectCenterAndRadius();
		}
		#endregion

		protected void _originalObject_PropertyChanged(IBindingSource source, string path, EventArgs args)
		{
			ReCreate();
		}

		public override void Dispose()
		{
			if (_vertexBuffer != null)
				_vertexBuffer.Dispose();
			_vertexBuffer = null;
			_device.DeviceLost -= new EventHandler(device_DeviceLost);
			_device.DeviceReset -= new EventHandler(device_DeviceReset);
			IBindingSource source = _originalObject as IBindingSource;
			if (source != null)
				source.PropertyChanged -= new ChangedEventHandler(_originalObject_PropertyChanged);
		}
	}
}
