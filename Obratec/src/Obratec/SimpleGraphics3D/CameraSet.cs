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
		private Vector3 _rightHand;
		#endregion

		#region Constructor
		public CameraSet()
		{
			SetupSystem();
		}
		#endregion

		#region Setup Routine
        /// <summary>
        /// Creates the cameras of the standard views around the origin and shows the isometric
        /// one.
        /// </summary>
        private void SetupSystem()
        {
			eyeDistance = 10.0f;
			_objectsRadius = eyeDistance / 2;
			Size size = new Size(1, 1);
			if (_perspectiveCamera)
				CreatePerpespectiveCameras(size);
			else
				CreateOrthogonalCameras(size);
			SetViewClippingPlanes();
			SetCurrentView(_curViewType);
        }

		/// <summary>
		/// The eye direction of each standard view (Z up): from above, below, the front (-Y), the
		/// back, the left (-X), the right, and the isometric corner (+X, -Y, +Z).
		/// </summary>
		private static Vector3 GetViewDirection(ViewType type)
		{
			switch (type)
			{
				case ViewType.Top:		return new Vector3(0, 0, 1);
				case ViewType.Bottom:	return new Vector3(0, 0, -1);
				case ViewType.Front:	return new Vector3(0, -1, 0);
				case ViewType.Back:		return new Vector3(0, 1, 0);
				case ViewType.Left:		return new Vector3(-1, 0, 0);
				case ViewType.Right:	return new Vector3(1, 0, 0);
				default:				return Vector3.Normalize(new Vector3(1, -1, 1));
			}
		}

		/// <summary>
		/// Y is up in the top and bottom views, Z in the others.
		/// </summary>
		private static Vector3 GetUpVector(ViewType type)
		{
			return (type == ViewType.Top || type == ViewType.Bottom) ? new Vector3(0, 1, 0) : new Vector3(0, 0, 1);
		}
		#endregion

		#region Camera Initialization Routines
		private void CreatePerpespectiveCameras(Size size)
		{
			foreach (ViewType type in Enum.GetValues(typeof(ViewType)))
			{
				Camera camera = new PerspectiveCamera(GetViewDirection(type) * eyeDistance, new Vector3(), GetUpVector(type), (float)Math.PI / 4);
				camera.ProjectionSize = size;
				_cameras[type] = camera;
			}
		}

		private void CreateOrthogonalCameras(Size size)
		{
			foreach (ViewType type in Enum.GetValues(typeof(ViewType)))
			{
				Camera camera = new OrthogonalCamera(GetViewDirection(type) * eyeDistance, new Vector3(), GetUpVector(type));
				camera.ProjectionSize = size;
				_cameras[type] = camera;
			}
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
                return _rightHand;
			}
			set
			{
                _rightHand = value;
            }
		}

		/// <summary>
		/// Property to allow the scene to be recentered
		/// </summary>
		/// <summary>
		/// Moves every camera so that it looks at the new target from where it did.
		/// </summary>
		public Vector3 TargetPoint
		{
			get
			{
                return _currentView.TargetPoint;
			}
			set
			{
                foreach (Camera camera in _cameras.Values)
                    camera.Move(value - camera.TargetPoint);
            }
		}

		public Camera this[ViewType type]
		{
			get
			{
                return (Camera)_cameras[type];
            }
		}

		public float ObjectsRadius
		{
			// Write-only: the scene radius is used only to set the clip planes.
			set
			{
                _objectsRadius = value;
                SetViewClippingPlanes();
            }
		}

		public Camera CurrentViewer
		{
			get
			{
                return _currentView;
			}
		}

		public ViewType CurrentViewerType
		{
			get
			{
                return _curViewType;
			}
		}

		/// <summary>
		/// Moves the target point of the current view by delta, the eye with it.
		/// </summary>
		public void ShiftTarget(Vector3 delta)
		{
			_currentView.Move(delta);
		}

		/// <summary>
		/// Switches the current camera to the given view type.
		/// </summary>
		public void SetCurrentView(ViewType type)
		{
			if (_currentView != null)
				_currentView.PropertyChanged -= new ChangedEventHandler(_currentView_PropertyChanged);
			_currentView = this[type];
			_curViewType = type;
			_currentView.PropertyChanged += new ChangedEventHandler(_currentView_PropertyChanged);
			SaveView();
			NotifyPropertyChanged("CurrentViewer");
		}

		/// <summary>
		/// Sets near and far planes so a sphere of ObjectsRadius fits inside the view.
		/// </summary>
		private void SetViewClippingPlanes()
		{
			foreach (Camera camera in _cameras.Values)
			{
				float distance = (camera.EyePosition - camera.TargetPoint).Length();
				camera.NearClipPlane = distance - _objectsRadius;
				camera.FarClipPlane = distance + _objectsRadius;
			}
		}

		internal Size ViewSize
		{
			get
			{
                return _currentView.ProjectionSize;
			}
			set
			{
                foreach (Camera camera in _cameras.Values)
                    camera.ProjectionSize = value;
            }
		}

		/// <summary>
		/// Called by route3D when an eye has changed.
		/// its only called when that eye is displayed.
		/// update the projection matrix and the view matrix. 
		/// </summary>
		public void SaveView()
		{
			eyeDistance = (_currentView.EyePosition - _currentView.TargetPoint).Length();
			_currentView.NearClipPlane = eyeDistance - _objectsRadius;
			_currentView.FarClipPlane = eyeDistance + _objectsRadius;
			_rightHand = Vector3.Normalize(Vector3.Cross(_currentView.UpVector, _currentView.TargetPoint - _currentView.EyePosition));
        }

        /// <summary>
        /// A factor above 1 enlarges the view, below 1 shrinks it: the orthographic zoom is
        /// multiplied by it, a perspective eye comes that many times closer to the target.
        /// </summary>
        public void Zoom(float factor)
        {
			if (_currentView is OrthogonalCamera)
				_currentView.OrthoZoom = _currentView.OrthoZoom * factor;
			else
				_currentView.EyePosition = _currentView.TargetPoint + (_currentView.EyePosition - _currentView.TargetPoint) * (1 / factor);
			SaveView();
        }
		#endregion

		/// <summary>
		/// Passes a change of the current camera on as a change of CurrentViewer.
		/// </summary>
		protected void _currentView_PropertyChanged(IBindingSource source, string path, EventArgs args)
		{
			NotifyPropertyChanged("CurrentViewer." + path);
		}

		#region IDisposable Members

		public void Dispose()
		{
			_currentView.PropertyChanged -= new ChangedEventHandler(_currentView_PropertyChanged);
			foreach (Camera camera in _cameras.Values)
				camera.Dispose();
			_cameras.Clear();
		}

		#endregion
	}
}
