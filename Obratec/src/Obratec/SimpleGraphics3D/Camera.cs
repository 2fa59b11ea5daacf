using System;
using Microsoft.DirectX;
using Obratec.DataBinding;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for Camera.
	/// </summary>
	public abstract class Camera : BindingSource, IMoveable, IRotatable
	{
		#region Private Instance Variables
		
		/// <summary>
		/// Zoom used for orthographic projection.
		/// </summary>
		protected float _orthoZoom;

        /// <summary>
        /// Field of view, used by perspective projection.
        /// </summary>
        protected float _fov;
		protected float _nearClipPlane;
		protected float _farClipPlane;
		protected float _projectionWidth;
		protected float _projectionHeight;
		protected Vector3 _eyePosition;
		protected Vector3 _targetPoint;
		protected Vector3 _upVector;
		protected Matrix _viewMatrix = Matrix.Identity;
		protected Matrix _projectionMatrix = Matrix.Identity;
		#endregion

		#region Constructors
		public Camera()
		{
		}

		/// <summary>
		/// The up vector must not be parallel to the eye-to-target direction, or the view matrix is
		/// degenerate.
		/// </summary>
		public Camera(Vector3 eyePosition, Vector3 targetPoint, Vector3 upVector)
		{
			_eyePosition = eyePosition;
			_targetPoint = targetPoint;
			_upVector = upVector;
			BuildViewMatrix();
		}
		#endregion 

		#region PositioningProperties
		
		public Vector3 EyePosition
		{
			get
			{
                return _eyePosition;
			}
			set
			{
                _eyePosition = value;
                BuildViewMatrix();
            }
		}

		public Vector3 TargetPoint
		{
			get
			{
                return _targetPoint;
			}
			set
			{
                _targetPoint = value;
                BuildViewMatrix();
            }
		}


		public Vector3 UpVector
		{
			get
			{
                return _upVector;
			}
			set
			{
                _upVector = value;
                BuildViewMatrix();
            }
		}

		/// <summary>
		/// The view matrix depends on the eye, target and up vectors; setting it directly bypasses
		/// them.
		/// </summary>
		public Matrix ViewMatrix
		{
			get
			{
                return _viewMatrix;
			}
			set
			{
                _viewMatrix = value;
                NotifyPropertyChanged("ViewMatrix");
            }
		}
		#endregion
		#region Object Properties
		/// <summary>
		/// Public FOV getter
		/// </summary>
		public float FOV
		{
			get
			{
                return _fov;
			}
		}

		/// <summary>
		/// Determine the Camera aspect ratio - width and height
		/// </summary>
		internal float AspectRatio
		{
			get
			{
                // Width over height.
                return _projectionWidth / _projectionHeight;
			}
		}

		/// <summary>
		/// Used to set the projection and Aspect Ratio size dynamically
		/// if the size changes.
		/// </summary>
		internal System.Drawing.Size ProjectionSize
		{
			get
			{
                return new System.Drawing.Size((int)_projectionWidth, (int)_projectionHeight);
			}
			set
			{
                _projectionWidth = value.Width;
                _projectionHeight = value.Height;
                BuildProjectionMatrix();
            }
		}


		/// <summary>
		/// public method to allow the update of nearClip and FarClip planes
		/// used as a clean interface between the CameraSet and the Camera.
		/// </summary>
		public float NearClipPlane
		{
			// The near plane must stay above 0 and below the far plane for a valid projection.
			get
			{
                return _nearClipPlane;
			}
			set
			{
                _nearClipPlane = value;
                BuildProjectionMatrix();
            }
		}

		public float FarClipPlane
		{
			get
			{
                return _farClipPlane;
			}
			set
			{
                _farClipPlane = value;
                BuildProjectionMatrix();
            }
		}


		/// <summary>
		/// Derived from the FOV or ortho zoom, the aspect ratio and the clip planes.
		/// </summary>
		public Matrix ProjectionMatrix
		{
			get
			{
                return _projectionMatrix;
			}
			set
			{
                _projectionMatrix = value;
                NotifyPropertyChanged("ProjectionMatrix");
            }
		}
        #endregion
        #region Interface Implementations
        /// <summary>
        /// Moves the eye to position, the target with it.
        /// </summary>
        public void MoveTo(Vector3 position)
        {
            Move(position - _eyePosition);
        }

        public void Move(Vector3 deltaPosition)
        {
            _eyePosition = _eyePosition + deltaPosition;
            _targetPoint = _targetPoint + deltaPosition;
            BuildViewMatrix();
        }

        /// <summary>
        /// Turns the eye and the up vector about the target point.
        /// </summary>
        public void Rotate(Quaternion quaternion)
        {
            Matrix rotation = Matrix.RotationQuaternion(quaternion);
            _eyePosition = _targetPoint + Vector3.TransformCoordinate(_eyePosition - _targetPoint, rotation);
            _upVector = Vector3.TransformCoordinate(_upVector, rotation);
            BuildViewMatrix();
        }

        /// <summary>
        /// Turns by the angle W about the axis X, Y, Z.
        /// </summary>
        public void Rotate(Vector4 vec4)
        {
            Rotate(Quaternion.RotationAxis(new Vector3(vec4.X, vec4.Y, vec4.Z), vec4.W));
        }

        /// <summary>
        /// Turns by the yaw (Y), pitch (X) and roll (Z) angles.
        /// </summary>
        public void Rotate(Vector3 deltaOrientation)
        {
            Rotate(Quaternion.RotationYawPitchRoll(deltaOrientation.Y, deltaOrientation.X, deltaOrientation.Z));
        }
        #endregion

        #region public implementation
        public float OrthoZoom
		{
			get
			{
                return _orthoZoom;
			}
			set
			{
                _orthoZoom = value;
                BuildProjectionMatrix();
            }
		}
		#endregion

		#region private implementation

		#region matrix routine
		protected virtual void BuildViewMatrix()
		{
			ViewMatrix = Matrix.LookAtLH(_eyePosition, _targetPoint, _upVector);
		}

        /// <summary>
        /// Each subclass builds a perspective or orthographic projection.
        /// </summary>
        protected abstract void BuildProjectionMatrix();
        #endregion

        public abstract object Clone();
        #endregion

        /// <summary>
        /// Copies this camera's settings into obj, which must be a Camera.
        /// </summary>
        public virtual void CloneTo(object obj)
        {
            Camera camera = (Camera)obj;
            camera._orthoZoom = _orthoZoom;
            camera._fov = _fov;
            camera._nearClipPlane = _nearClipPlane;
            camera._farClipPlane = _farClipPlane;
            camera._projectionWidth = _projectionWidth;
            camera._projectionHeight = _projectionHeight;
            camera._eyePosition = _eyePosition;
            camera._targetPoint = _targetPoint;
            camera._upVector = _upVector;
            camera.BuildViewMatrix();
            camera.BuildProjectionMatrix();
        }

        public virtual void Dispose()
        {
        }


    }

}
