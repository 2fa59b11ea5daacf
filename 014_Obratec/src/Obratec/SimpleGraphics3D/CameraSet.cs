using System;
using System.Drawing;
using System.Collections;
using Microsoft.DirectX;
using Obratec.DataBinding;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// A Manager for the Camera object.
	/// </summary>
	public class CameraSet: BindingSource
	{
		#region Private Instance Variables
		// used to determine the boundaries of the scene in the viewing volume.
		// data used only tocalculate clipping planes
		private float _objectsRadius;
		/// <summary>
		/// Chooses between the perspective and orthographic camera sets.
		/// </summary>
		private bool _perspectiveCamera;
		/// <summary>
		/// Cameras keyed by ViewType.
		/// </summary>
		private Hashtable _cameras = new Hashtable();
		private Camera _currentView = null;
		/// <summary>
		/// Isometric is the default view.
		/// </summary>
		private ViewType _curViewType = ViewType.Isometric;
		/// <summary>
		/// Length of the eye position vector, kept to place the clip planes around the scene.
		/// </summary>
		private float eyeDistance;		// magnitude of eye position vector
		#endregion

		#region Constructor
		public CameraSet()
		{
		}
		#endregion

		#region Setup Routine
        private void SetupSystem()
        {
        }

		#endregion

		#region Camera Initialization Routines
		private void CreatePerpespectiveCameras(Size size)
		{
		}

		private void CreateOrthogonalCameras(Size size)
		{
		}

		#endregion

		#region Viewer Manipulation routines

		/// <summary>
		/// Property to get the righthand
		/// </summary>
		internal Vector3 RightHand
		{
			get
			{
                return default(Vector3);
			}
			set
			{
            }
		}

		/// <summary>
		/// Property to allow the scene to be recentered
		/// </summary>
		public Vector3 TargetPoint
		{
			get
			{
                return default(Vector3);
			}
			set
			{
            }
		}

		public Camera this[ViewType type]
		{
			get
			{
                // Returns null for every view type.
                return null;
            }
		}

		public float ObjectsRadius
		{
			// Write-only: the scene radius is used only to set the clip planes.
			set
			{
            }
		}

		public Camera CurrentViewer
		{
			get
			{
                return null;
			}
		}

		public ViewType CurrentViewerType
		{
			get
			{
                return default(ViewType);
			}
		}

		/// <summary>
		/// Moves the target point by delta.
		/// </summary>
		public void ShiftTarget(Vector3 delta)
		{
		}

		/// <summary>
		/// Switches the current camera to the given view type.
		/// </summary>
		public void SetCurrentView(ViewType type)
		{
		}

		/// <summary>
		/// Sets near and far planes so a sphere of ObjectsRadius fits inside the view.
		/// </summary>
		private void SetViewClippingPlanes()
		{
		}

		internal Size ViewSize
		{
			get
			{
                return default(Size);
			}
			set
			{
            }
		}

		/// <summary>
		/// Called by route3D when an eye has changed.
		/// its only called when that eye is displayed.
		/// update the projection matrix and the view matrix. 
		/// </summary>
		public void SaveView()
		{
        }

        /// <summary>
        /// A factor above 1 or below 1 scales the view; zero or negative values have no meaningful
        /// zoom.
        /// </summary>
        public void Zoom(float factor)
        {
        }
		#endregion

		protected void _currentView_PropertyChanged(IBindingSource source, string path, EventArgs args)
		{
		}

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion
	}
}
