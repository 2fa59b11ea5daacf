using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for CoordObject.
	/// </summary>
	public class CoordObject : ViewableObject, IColorable
	{
		#region Private instance data

		private VertexBuffer _vertexBuffer = null;
		private Material _material;
		private Material _selMaterial;
		/// <summary>
		/// Number of vertices in the axis buffer.
		/// </summary>
		private int _totalPoints = 0;
		/// <summary>
		/// Length of each drawn axis in scene units.
		/// </summary>
		private float axisLength = 4.0f;

		/// <summary>
		/// One label per axis, placed at the axis ends.
		/// </summary>
		private LabelObject _xLabel;
		private LabelObject _yLabel;
		private LabelObject _zLabel;
		/// <summary>
		/// Start and end point of each axis.
		/// </summary>
		private Vector3[] _points;

		#endregion

		/// <summary>
		/// The X, Y and Z axes drawn on the device.
		/// </summary>
		public CoordObject(Device device)
		{
			Create(device);
		}

		#region Positioning Routines

		/// <summary>
		/// Fills the axis line points.
		/// </summary>
		private void CreateCoordPoints()
		{
			_totalPoints = 6;
			_points = new Vector3[_totalPoints];
			_points[1] = new Vector3(axisLength, 0, 0);
			_points[3] = new Vector3(0, axisLength, 0);
			_points[5] = new Vector3(0, 0, axisLength);
		}
		#endregion

		#region Creation Routines
		protected void Create(Device device)
		{
			_device = device;
			_name = "Axes";
			_material.Diffuse = _material.Ambient = _color;
			_selMaterial.Diffuse = _selMaterial.Ambient = System.Drawing.Color.Yellow;
			device.DeviceLost += new EventHandler(device_DeviceLost);
			device.DeviceReset += new EventHandler(device_DeviceReset);
			ReCreate();
		}

		protected void CreateLabels(Device device)
		{
			_xLabel = new LabelObject("X", _points[1]);
			_yLabel = new LabelObject("Y", _points[3]);
			_zLabel = new LabelObject("Z", _points[5]);
		}
		#endregion

		#region Device Event Routines
		private void RestoreDeviceObjects(object sender, EventArgs e)
		{
			CreateVertexBuffer((Device)sender);
		}

		protected void CreateVertexBuffer(Device device)
		{
			if (_vertexBuffer != null)
				_vertexBuffer.Dispose();
			_vertexBuffer = new VertexBuffer(device, _totalPoints);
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
			_radius = axisLength;
		}

		/// <summary>
		/// Device resources are released when the device is lost and rebuilt on reset.
		/// </summary>
		protected override void device_DeviceLost(object sender, System.EventArgs e)
		{
			_vertexBuffer.Dispose();
			_vertexBuffer = null;
		}

		protected override void device_DeviceReset(object sender, System.EventArgs e)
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
			device.World = WorldMatrix;
			device.Material = _selected ? _selMaterial : _material;
			device.SetStreamSource(0, _vertexBuffer, 0);
			device.DrawPrimitives(PrimitiveType.LineList, 0, _totalPoints / 2);
		}

		protected override void ReCreate()
		{
			CreateCoordPoints();
			CreateVertexBuffer(_device);
			CreateLabels(_device);
			CalculateObjectCenterAndRadius();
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

        public override object OriginalObject
        {
            get
            {
                return null;
            }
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
            return (selectedOnly && !_selected) ? 0f : _radius * _scale;
        }

        public override void Dispose()
        {
            if (_vertexBuffer != null)
                _vertexBuffer.Dispose();
            _vertexBuffer = null;
            _device.DeviceLost -= new EventHandler(device_DeviceLost);
            _device.DeviceReset -= new EventHandler(device_DeviceReset);
        }
        #endregion
    }

}
