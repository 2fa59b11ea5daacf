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
                return default(Color);
			}
			set
			{
            }
		}

		public override object OriginalObject
		{
			get
			{
                return null;
            }
		}

		#endregion

		#region Public Creation Routines
		public static ClipPlane CreateObject(Device device, IPlaneObject planeObj)
		{
			return null;
		}
		#endregion

		#region Private Creation routines
		protected void Create(Device device, IPlaneObject objectData)
		{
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
		}

		/// <summary>
		/// transform the local points into the absolute space of the
		/// clip planes facing and position
		/// </summary>
		/// <returns></returns>
		protected void TransformPoints(IPlaneObject planeObj)
		{
		}

		#endregion

		#region Device Event Routines
		private void RestoreDeviceObjects(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Fills four vertices, matching _numPoints.
		/// </summary>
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
		/// Stream Accessor to allow the vertex buffer to be written to.
		/// </summary>
		/// <returns></returns>
		public VertexBuffer GetVertexBuffer()
		{
			return null;
		}

		/// <summary>
		/// Vertex buffers must be released when the device is lost and rebuilt on reset.
		/// </summary>
		protected override void device_DeviceLost(object sender, System.EventArgs e)
		{
		}

		protected override void device_DeviceReset(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rendering the object.
		/// </summary>
		/// <param name="device">the display device</param>
		public override void Render(Device device)
		{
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
            // Radius 0 at the origin, so this object does not widen the scene bounds.
            return 0f;
		}

		/// <summary>
		/// Determines if a ray intersects with this object
		/// </summary>
		/// <param name="rayPosition">position of the ray</param>
		/// <param name="rayDirection">direction of the ray</param>
		/// <returns></returns>
		protected override int CheckIntersect(Vector3 rayPosition, Vector3 rayDirection)
		{
            // Returns 0 for every ray.
            return 0;
		}
		#endregion

		#region Dispose Functions
		/// <summary>
		/// Method used to re-create the object.
		/// </summary>
		protected override void ReCreate()
		{
		}
		#endregion

		protected void _originalObject_PropertyChanged(IBindingSource source, string path, EventArgs args)
		{
		}

		public override void Dispose()
		{
		}
	}
}
