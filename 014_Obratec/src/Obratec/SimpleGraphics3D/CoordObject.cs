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

		#endregion

		#region Positioning Routines

		/// <summary>
		/// Fills the axis line points.
		/// </summary>
		private void CreateCoordPoints()
		{
		}
		#endregion

		#region Creation Routines
		protected void Create(Device device)
		{
		}

		protected void CreateLabels(Device device)
		{
		}
		#endregion

		#region Device Event Routines
		private void RestoreDeviceObjects(object sender, EventArgs e)
		{
		}

		protected void CreateVertexBuffer(Device device)
		{
		}
		
		#endregion

		#region Virtual Implementation overrides

		/// <summary>
		/// CalculateCenterAndRadius -  used to recalculate the radius and center for this object.
		/// </summary>
		protected override void CalculateObjectCenterAndRadius()
		{
		}

		/// <summary>
		/// Device resources are released when the device is lost and rebuilt on reset.
		/// </summary>
		protected override void device_DeviceLost(object sender, System.EventArgs e)
		{
		}

		protected override void device_DeviceReset(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Rendering the object.
		/// </summary>
		/// <param name="device">the display device</param>
		public override void Render(Device device)
		{
		}

		protected override void ReCreate()
		{
		}

		/// <summary>
		/// Determines if a ray intersects with this object
		/// </summary>
		/// <param name="rayPosition">position of the ray</param>
		/// <param name="rayDirection">direction of the ray</param>
		/// <returns></returns>
		protected override int CheckIntersect(Vector3 rayPosition, Vector3 rayDirection)
		{
            return 0;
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
            center = new Vector3();
            // Radius 0, so the axes do not affect scene bounds.
            return 0f;
        }

        public override void Dispose()
        {
        }
        #endregion
    }

}
