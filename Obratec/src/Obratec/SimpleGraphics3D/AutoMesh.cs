using System;
using System.Drawing;
using System.Reflection;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Obratec.Logging;
using Obratec.DataBinding;
using Obratec.Coordinates;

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
		/// A view object showing the mesh described by meshObj.
		/// </summary>
		public static AutoMesh CreateObject(Device device, IMeshObject meshObj)
		{
			AutoMesh autoMesh = new AutoMesh();
			autoMesh.Create(device, meshObj);
			return autoMesh;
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
                return _color;
			}
			set
			{
                _color = value;
                if (_meshMaterials != null && _meshMaterials.Length > 0)
                    _meshMaterials[0].Diffuse = _meshMaterials[0].Ambient = value;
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

		#region Private Methods
		/// <summary>
		/// Builds the mesh on the given device from the mesh description.
		/// </summary>
		public void Create(Device device, IMeshObject meshObj)
		{
			_device = device;
			_originalObject = meshObj;
			_name = meshObj.Name;
			device.DeviceLost -= new EventHandler(device_DeviceLost);
			device.DeviceLost += new EventHandler(device_DeviceLost);
			device.DeviceReset -= new EventHandler(device_DeviceReset);
			device.DeviceReset += new EventHandler(device_DeviceReset);
			IBindingSource source = meshObj as IBindingSource;
			if (source != null)
			{
				source.PropertyChanged -= new ChangedEventHandler(_originalObject_PropertyChanged);
				source.PropertyChanged += new ChangedEventHandler(_originalObject_PropertyChanged);
			}

			Vector3 d = new Vector3();
			if (meshObj.Dimension != null)
				d = new Vector3((float)meshObj.Dimension.X, (float)meshObj.Dimension.Y, (float)meshObj.Dimension.Z);
			switch (meshObj.Type)
			{
				case MeshType.Box:
					_mesh = CreateBoxMesh(device, d);
					break;
				case MeshType.Sphere:
					_mesh = CreateSphereMesh(device, d);
					break;
				case MeshType.Cylinder:
					_mesh = CreateCylinderMesh(device, d);
					break;
				case MeshType.Tool:
					string fileName, path;
					FileLocator.SeperatePath(meshObj.FileName, out fileName, out path);
					string found = FileLocator.FindMediaFile(path, fileName);
					_mesh = Mesh.FromFile(found.Length > 0 ? found : meshObj.FileName, MeshFlags.Managed, device);
					break;
			}

			_meshMaterials = new Material[1];
			_meshMaterials[0].Diffuse = _meshMaterials[0].Ambient = _color;
			_meshTextures = new Texture[1];
			_selMaterial.Diffuse = _selMaterial.Ambient = Color.Yellow;
			CalculateObjectCenterAndRadius();
			vtkLog.Debug("Created " + meshObj.Type + " mesh " + _name);
		}

		/// <summary>
		/// Box mesh sized from the vector d.
		/// </summary>
		private Mesh CreateBoxMesh(Device device, Vector3 d)
		{
			return Mesh.Box(device, d.X, d.Y, d.Z);
		}

		/// <summary>
		/// Per MeshHelper, only X is used, as the radius.
		/// </summary>
		private Mesh CreateSphereMesh(Device device, Vector3 d)
		{
			return Mesh.Sphere(device, d.X, 16, 16);
		}

		/// <summary>
		/// Per MeshHelper, X is the diameter and Z the height.
		/// </summary>
		private Mesh CreateCylinderMesh(Device device, Vector3 d)
		{
			return Mesh.Cylinder(device, d.X / 2, d.X / 2, d.Z, 16, 1);
        }

		#endregion

		#region Object base implementation
		/// <summary>
		/// The primitives are centred on the origin; a tool model from a file has no size known
		/// here.
		/// </summary>
		protected override void CalculateObjectCenterAndRadius()
		{
			_center = new Vector3();
			ICoord3D d = _originalObject.Dimension;
			switch (_originalObject.Type)
			{
				case MeshType.Box:
					_radius = (float)Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z) / 2;
					break;
				case MeshType.Sphere:
					_radius = (float)d.X;
					break;
				case MeshType.Cylinder:
					_radius = (float)Math.Sqrt(d.X * d.X + d.Z * d.Z) / 2;
					break;
				default:
					_radius = 0;
					break;
			}
		}

		/// <summary>
		/// Render geometry
		/// </summary>
		/// <param name="device"></param>
		public override void Render(Device device)
		{
			if (!_visible || _mesh == null)
				return;
			device.World = WorldMatrix;
			for (int i = 0; i < _meshMaterials.Length; i++)
			{
				device.Material = _selected ? _selMaterial : _meshMaterials[i];
				_mesh.DrawSubset(i);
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

		#region Dispose Routines
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		public override void Dispose()
		{
			if (_mesh != null)
				_mesh.Dispose();
			_mesh = null;
			_device.DeviceLost -= new EventHandler(device_DeviceLost);
			_device.DeviceReset -= new EventHandler(device_DeviceReset);
			IBindingSource source = _originalObject as IBindingSource;
			if (source != null)
				source.PropertyChanged -= new ChangedEventHandler(_originalObject_PropertyChanged);
		}

		/// <summary>
		/// Method used to re-create the object.
		/// </summary>
		protected override void ReCreate()
		{
			if (_mesh != null)
				_mesh.Dispose();
			Create(_device, _originalObject);
		}

		/// <summary>
		/// Rebuilds when the source mesh description changes.
		/// </summary>
		protected void _originalObject_PropertyChanged(IBindingSource source, string path, EventArgs args)
		{
			ReCreate();
		}

		#endregion
	}
}
