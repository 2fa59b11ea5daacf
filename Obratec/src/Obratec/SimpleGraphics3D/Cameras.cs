using System;
using Microsoft.DirectX;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// A camera with a perspective projection from its field of view.
	/// </summary>
	public class PerspectiveCamera : Camera
	{
		public PerspectiveCamera(Vector3 eyePosition, Vector3 targetPoint, Vector3 upVector, float fov)
			: base(eyePosition, targetPoint, upVector)
		{
			_fov = fov;
		}

		protected override void BuildProjectionMatrix()
		{
			ProjectionMatrix = Matrix.PerspectiveFovLH(_fov, AspectRatio, _nearClipPlane, _farClipPlane);
		}

		public override object Clone()
		{
			PerspectiveCamera camera = new PerspectiveCamera(_eyePosition, _targetPoint, _upVector, _fov);
			CloneTo(camera);
			return camera;
		}
	}

	/// <summary>
	/// A camera with an orthographic projection: OrthoZoom pixels per scene unit.
	/// </summary>
	public class OrthogonalCamera : Camera
	{
		public OrthogonalCamera(Vector3 eyePosition, Vector3 targetPoint, Vector3 upVector)
			: base(eyePosition, targetPoint, upVector)
		{
			_orthoZoom = 1.0f;
		}

		protected override void BuildProjectionMatrix()
		{
			ProjectionMatrix = Matrix.OrthoLH(_projectionWidth / _orthoZoom, _projectionHeight / _orthoZoom, _nearClipPlane, _farClipPlane);
		}

		public override object Clone()
		{
			OrthogonalCamera camera = new OrthogonalCamera(_eyePosition, _targetPoint, _upVector);
			CloneTo(camera);
			return camera;
		}
	}
}
