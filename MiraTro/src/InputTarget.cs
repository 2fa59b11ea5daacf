/*
 * Defines a transform record and a target that builds its own tool target from a name and
 * location, while the caller sets its galvo position and state later.
 */
using System;
using Obratec.Coordinates;
using Obratec.CoreLaser.Targets;

namespace MiraTro
{
	public class vtTransform
	{
		public string name;
		public int status;
		public string parent;

		public Coord3D rotation;
		public Coord3D translation;

		public vtTransform()
		{
			name = "";
			// Status -1 and empty strings rather than null are the defaults until callers assign
			// these public fields.
			status = -1;
			parent = "";
			translation = new Coord3D();
			rotation = new Coord3D();
		}

		public vtTransform(string name, int status, string parent, ICoord3D translation, ICoord3D rotation)
		{
			this.name = name;
			this.status = status;
			this.parent = parent;
			// Incoming ICoord3D values are wrapped in new Coord3D objects to match the field type.
			this.translation = new Coord3D(translation);
			this.rotation = new Coord3D(rotation);
		}
	}

	[Serializable()]
	public class InputTarget:MarshalByRefObject, ITarget
	{
		private TargetTypes targetType;
		private IToolTarget toolTarget;
		private Coord2D galvoLocation;
		TargetState state;

		public InputTarget(string name, ICoord3D location)
		{
			toolTarget = new ToolTarget(name,location);
			targetType = TargetTypes.ToolTarget;
		}

		public TargetTypes TargetType
		{
			get { return targetType; }
			set { targetType = value; }
		}

		public IToolTarget ToolTarget
		{
			get
			{
				return toolTarget;
			}
		}

		public ICoord2D GalvoLocation
		{
			get
			{
				// Returns null until the setter runs, since the constructor never assigns it.
				return galvoLocation;
			}
			set
			{
				// Keeps a new Coord2D built from value, not the caller's object.
				galvoLocation = new Coord2D(value);
			}
		}

		public TargetState State
		{
			get { return state; }
			set { state = value; }
		}
	}
}
