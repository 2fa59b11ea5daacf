using System;
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Calibration
{
	/// <summary>
	/// Where a laser stands (its pose in tool coordinates, feet and radians) and how its galvos
	/// turn a direction into galvo counts.
	/// </summary>
	public interface ILaserModel : IBindingSource
	{
		bool Valid{get;set;}
		bool PositionParametersLocked{get;set;}
		int RefineLevel{get;set;}
		LaserParameterSet LaserParameters{get;set;}
		ICoord3D LaserLocation{get;}
		ICoord3D Location{get;}
		ICoord3D Orientation{get;}
		void SetPose(ICoord3D location, ICoord3D orientation);
		Coord2D ToolToGalvo(ICoord3D toolPoint);
		Coord2D LaserToGalvo(ICoord3D laserPoint);
		ICoord3D ToolToLaser(ICoord3D toolPoint);
		void Reset();
	}

	/// <summary>
	/// The galvo model. In laser coordinates the beam leaves along +Z; the X mirror turns it by
	/// atan(x/z), the Y mirror by the elevation above the XZ plane. Galvo counts are the gain
	/// (counts per milliradian) times the angle, around the mid positions (16384 for Y).
	/// </summary>
	[Serializable]
	public class LaserModel : BindingSource, ILaserModel
	{
		public const double GalvoCenter = 16384.0;

		bool				valid;
		bool				positionParametersLocked;
		int					refineLevel		= 3;
		LaserParameterSet	laserParameters	= new LaserParameterSet();
		Transform			pose			= new Transform();

		public bool Valid
		{
			get { return valid; }
			set
			{
				if (valid != value)
				{
					valid = value;
					RaiseChangedEvent("Valid", EventArgs.Empty);
				}
			}
		}

		public bool PositionParametersLocked
		{
			get { return positionParametersLocked; }
			set { positionParametersLocked = value; }
		}

		public int RefineLevel
		{
			get { return refineLevel; }
			set { refineLevel = value; }
		}

		public LaserParameterSet LaserParameters
		{
			get { return laserParameters; }
			set
			{
				laserParameters = value;
				RaiseChangedEvent("LaserParameters", EventArgs.Empty);
			}
		}

		public ICoord3D LaserLocation
		{
			get { return pose.Translation; }
		}

		public ICoord3D Location
		{
			get { return pose.Translation; }
		}

		public ICoord3D Orientation
		{
			get { return pose.Rotation; }
		}

		public void SetPose(ICoord3D location, ICoord3D orientation)
		{
			pose = new Transform(location, orientation);
			RaiseChangedEvent("Pose", EventArgs.Empty);
		}

		public ICoord3D ToolToLaser(ICoord3D toolPoint)
		{
			return (~pose).TransformPoint(toolPoint);
		}

		public Coord2D ToolToGalvo(ICoord3D toolPoint)
		{
			return LaserToGalvo(ToolToLaser(toolPoint));
		}

		public Coord2D LaserToGalvo(ICoord3D laserPoint)
		{
			return LaserToGalvo(laserPoint, laserParameters);
		}

		/// <summary>
		/// Galvo counts that aim the beam at a point given in laser coordinates.
		/// </summary>
		public static Coord2D LaserToGalvo(ICoord3D p, LaserParameterSet parameters)
		{
			double gainY	= parameters["Galvo Gain Y"].Value;
			double gainX	= gainY * parameters["Galvo Gain Ratio"].Value;
			double ax		= Math.Atan2(p.X, p.Z) * 1000.0;
			double ay		= Math.Atan2(p.Y, Math.Sqrt(p.X * p.X + p.Z * p.Z)) * 1000.0;
			return new Coord2D(parameters["Galvo Mid X"].Value + gainX * (ax + parameters["Galvo Axis Skew"].Value * ay),
							   GalvoCenter + gainY * (ay + parameters["Galvo ThetaEY"].Value));
		}

		/// <summary>
		/// Unit beam direction, in laser coordinates, for galvo counts (the inverse of LaserToGalvo).
		/// </summary>
		public static Coord3D GalvoToDirection(ICoord2D galvo, LaserParameterSet parameters)
		{
			double gainY	= parameters["Galvo Gain Y"].Value;
			double gainX	= gainY * parameters["Galvo Gain Ratio"].Value;
			double ay		= ((galvo.Y - GalvoCenter) / gainY - parameters["Galvo ThetaEY"].Value) / 1000.0;
			double ax		= ((galvo.X - parameters["Galvo Mid X"].Value) / gainX - parameters["Galvo Axis Skew"].Value * ay * 1000.0) / 1000.0;
			return new Coord3D(Math.Sin(ax) * Math.Cos(ay), Math.Sin(ay), Math.Cos(ax) * Math.Cos(ay));
		}

		/// <summary>
		/// How far (feet, tool coordinates) the beam at the given galvo counts passes from a
		/// target at the same range: the beam point minus the target.
		/// </summary>
		public static Coord3D RayError(Transform pose, LaserParameterSet parameters, ICoord3D tool, ICoord2D galvo)
		{
			double range	= (new Coord3D(tool) - pose.Translation).Magnitude;
			Coord3D beam	= pose.TransformPoint(GalvoToDirection(galvo, parameters) * range);
			return beam - tool;
		}

		public void Reset()
		{
			laserParameters.Reset();
			pose = new Transform();
			Valid = false;
		}
	}
}
