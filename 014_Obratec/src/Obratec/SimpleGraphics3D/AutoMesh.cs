using System;
using System.Drawing;
using System.Reflection;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Obratec.Logging;
using Obratec.DataBinding;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for AutoMesh.
	/// </summary>
	public class AutoMesh : ViewableObject
	{
		/// <summary>
		/// NonSerialized, and static fields are never serialized anyway.
		/// </summary>
		[NonSerialized]
		private static Log vtkLog;		// don't serialize plz
		#region Private instance data
		private Mesh _mesh = null;
		private Material[] _meshMaterials = null;
		private Texture[] _meshTextures = null;
		private Material _selMaterial;
		private IMeshObject _originalObject = null;
		#endregion

		/// <summary>
		/// Log named after the declaring type, created once per AppDomain.
		/// </summary>
		static AutoMesh()
		{
			vtkLog = new Log( MethodBase.GetCurrentMethod().DeclaringType.ToString() );
		}

		#region Public Methods
		/// <summary>
		/// Factory that returns null here; callers must check before rendering.
		/// </summary>
		public static AutoMesh CreateObject(Device device, IMeshObject meshObj)
		{
			return null;
		}
		#endregion

		#region Public Properties
        /// <summary>
        /// Property to get/set the color - used mostly for TargetingHelper
        /// </summary>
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

		#region Private Methods
		/// <summary>
		/// Builds the mesh on the given device from the mesh description.
		/// </summary>
		public void Create(Device device, IMeshObject meshObj)
		{
		}

		/// <summary>
		/// Box mesh sized from the vector d.
		/// </summary>
		private Mesh CreateBoxMesh(Device device, Vector3 d)
		{
			return null;
		}

		/// <summary>
		/// Per MeshHelper, only X is used, as the radius.
		/// </summary>
		private Mesh CreateSphereMesh(Device device, Vector3 d)
		{
			return null;
		}

		/// <summary>
		/// Per MeshHelper, X is the diameter and Z the height.
		/// </summary>
		private Mesh CreateCylinderMesh(Device device, Vector3 d)
		{
			return null;
        }

		#endregion

		#region Object base implementation
		protected override void CalculateObjectCenterAndRadius()
		{
		}

		/// <summary>
		/// Render geometry
		/// </summary>
		/// <param name="device"></param>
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
            // Radius 0 with the center at the origin, so this object adds nothing to the scene
            // bounds.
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

		#region Dispose Routines
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		public override void Dispose()
		{
		}

		/// <summary>
		/// Method used to re-create the object.
		/// </summary>
		protected override void ReCreate()
		{
		}

		/// <summary>
		/// Rebuilds when the source mesh description changes.
		/// </summary>
		protected void _originalObject_PropertyChanged(IBindingSource source, string path, EventArgs args)
		{
		}

		#endregion
	}
}
