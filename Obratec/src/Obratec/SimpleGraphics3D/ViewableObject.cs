using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Moves an object to or by a position.
	/// </summary>
	public interface IMoveable
	{
		void MoveTo(Vector3 position);
		void Move(Vector3 offset);
	}

	/// <summary>
	/// Turns an object by a quaternion, an axis and angle (W), or Euler angles.
	/// </summary>
	public interface IRotatable
	{
		void Rotate(Quaternion quaternion);
		void Rotate(Vector4 axisAngle);
		void Rotate(Vector3 angles);
	}

	/// <summary>
	/// A text label drawn beside a view object.
	/// </summary>
	public class LabelObject
	{
		private string _text;
		private Vector3 _position;

		public LabelObject(string text, Vector3 position)
		{
			_text = text;
			_position = position;
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public Vector3 Position
		{
			get { return _position; }
			set { _position = value; }
		}
	}

	/// <summary>
	/// Base of the scene objects: holds name, colour, visibility, selection, placement and the
	/// bounding sphere its subclass computes; the subclass draws and hit-tests.
	/// </summary>
	[Serializable]
	public abstract class ViewableObject : IViewObject
	{
		protected string _name = "";
		protected Color _color = Color.White;
		protected bool _visible = true;
		protected bool _selected;
		protected float _scale = 1.0f;
		protected Vector3 _position;
		protected Vector3 _rotation;
		protected Vector3 _center;
		protected float _radius;
		protected LabelObject _labelObj;
		[NonSerialized]
		protected Device _device;

		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public virtual Color ObjectColor
		{
			get { return _color; }
			set { _color = value; }
		}

		public LabelObject LabelObj
		{
			get { return _labelObj; }
		}

		public virtual bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		public virtual bool Selected
		{
			get { return _selected; }
			set { _selected = value; }
		}

		public virtual float Scale
		{
			get { return _scale; }
			set { _scale = value; }
		}

		public abstract object OriginalObject
		{
			get;
		}

		public abstract void Render(Device device);

		/// <summary>
		/// Radius of the bounding sphere; center gets its centre.
		/// </summary>
		public abstract float GetBoundingSphere(Device device, out Vector3 center, bool selectedOnly);

		/// <summary>
		/// Number of hits of the ray on the object.
		/// </summary>
		protected abstract int CheckIntersect(Vector3 rayPosition, Vector3 rayDirection);

		protected abstract void CalculateObjectCenterAndRadius();

		/// <summary>
		/// 1 when the ray meets the object's bounding sphere, else 0.
		/// </summary>
		protected int IntersectBoundingSphere(Vector3 rayPosition, Vector3 rayDirection)
		{
			Vector3 toCenter = _center + _position - rayPosition;
			Vector3 direction = Vector3.Normalize(rayDirection);
			float along = Vector3.Dot(toCenter, direction);
			float radius = _radius * _scale;
			return (toCenter.Length() <= radius || (along >= 0 && (toCenter - direction * along).Length() <= radius)) ? 1 : 0;
		}

		/// <summary>
		/// The object's placement: scale, rotation (yaw Y, pitch X, roll Z), then position.
		/// </summary>
		protected Matrix WorldMatrix
		{
			get { return Matrix.Scaling(_scale, _scale, _scale) * Matrix.RotationYawPitchRoll(_rotation.Y, _rotation.X, _rotation.Z) * Matrix.Translation(_position); }
		}

		/// <summary>
		/// Builds the device objects again (after a reset or a change of the original object).
		/// </summary>
		protected abstract void ReCreate();

		protected virtual void device_DeviceLost(object sender, EventArgs e)
		{
		}

		protected virtual void device_DeviceReset(object sender, EventArgs e)
		{
			ReCreate();
		}

		public void MoveTo(Vector3 position)
		{
			_position = position;
		}

		public void Move(Vector3 offset)
		{
			_position = _position + offset;
		}

		public void Rotate(Quaternion quaternion)
		{
			// The Euler angles of the rotation by the unit quaternion.
			float x = quaternion.X, y = quaternion.Y, z = quaternion.Z, w = quaternion.W;
			Rotate(new Vector3(
				(float) Math.Atan2(2 * (w * x + y * z), 1 - 2 * (x * x + y * y)),
				(float) Math.Asin(Math.Max(-1, Math.Min(1, 2 * (w * y - z * x)))),
				(float) Math.Atan2(2 * (w * z + x * y), 1 - 2 * (y * y + z * z))));
		}

		public void Rotate(Vector4 axisAngle)
		{
			Vector3 axis = Vector3.Normalize(new Vector3(axisAngle.X, axisAngle.Y, axisAngle.Z));
			float half = axisAngle.W / 2;
			float s = (float) Math.Sin(half);
			Rotate(new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float) Math.Cos(half)));
		}

		public void Rotate(Vector3 angles)
		{
			_rotation = _rotation + angles;
		}

		public virtual void Dispose()
		{
		}
	}
}
