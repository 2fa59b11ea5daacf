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
		}
		#endregion 

		#region PositioningProperties
		
		public Vector3 EyePosition
		{
			get
			{
                return default(Vector3);
			}
			set
			{
            }
		}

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


		public Vector3 UpVector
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
		/// The view matrix depends on the eye, target and up vectors; setting it directly bypasses
		/// them.
		/// </summary>
		public Matrix ViewMatrix
		{
			get
			{
                return default(Matrix);
			}
			set
			{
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
                return 0f;
			}
		}

		/// <summary>
		/// Determine the Camera aspect ratio - width and height
		/// </summary>
		internal float AspectRatio
		{
			get
			{
                // Width over height; a zero height would divide by zero. Returns 0 here.
                return 0f;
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
                return default(System.Drawing.Size);
			}
			set
			{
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
                return 0f;
			}
			set
			{
            }
		}

		public float FarClipPlane
		{
			get
			{
                return 0f;
			}
			set
			{
            }
		}


		/// <summary>
		/// Derived from the FOV or ortho zoom, the aspect ratio and the clip planes.
		/// </summary>
		public Matrix ProjectionMatrix
		{
			get
			{
                return default(Matrix);
			}
			set
			{
            }
		}
        #endregion
        #region Interface Implementations
        public void MoveTo(Vector3 position)
        {
        }

        public void Move(Vector3 deltaPosition)
        {
        }

        public void Rotate(Quaternion quaternion)
        {
        }

        public void Rotate(Vector4 vec4)
        {
        }

        public void Rotate(Vector3 deltaOrientation)
        {
        }
        #endregion

        #region public implementation
        public float OrthoZoom
		{
			get
			{
                return 0f;
			}
			set
			{
            }
		}
		#endregion

		#region private implementation

		#region matrix routine
		protected virtual void BuildViewMatrix()
		{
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
        }

        public virtual void Dispose()
        {
        }


    }

}
