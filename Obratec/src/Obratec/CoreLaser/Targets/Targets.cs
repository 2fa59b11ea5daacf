using System;
using System.Drawing;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Targets
{
	/// <summary>
	/// What a target is used for.
	/// </summary>
	[Flags]
	public enum TargetTypes
	{
		NotSet			= 0,
		Reference		= 1,
		ToolTarget		= 2,
		Drift			= 4,
		Certification	= 8
	}

	/// <summary>
	/// Where a target stands in locating. Report files write the first seven as codes 0 to 6.
	/// </summary>
	public enum TargetState
	{
		Aborted,
		Missing,
		Located,
		Predicted,
		Unknown,
		Clipped,
		Ignored,
		Valid,
		Unlocated
	}

	/// <summary>
	/// A named target point of the tool (feet, tool coordinates).
	/// </summary>
	public interface IToolTarget
	{
		string Name{get;}
		ICoord3D Location{get;}
	}

	/// <summary>
	/// A tool target as one laser sees it: where its galvos point at it and how far it got.
	/// </summary>
	public interface ITarget
	{
		TargetTypes TargetType{get;set;}
		IToolTarget ToolTarget{get;}
		ICoord2D GalvoLocation{get;set;}
		TargetState State{get;set;}
	}

	/// <summary>
	/// A picture of what the laser saw while locating a target.
	/// </summary>
	public interface ITargetImage
	{
		Image GetImage();
	}

	/// <summary>
	/// How far a located target lies from where the model puts it: in feet along the beam's
	/// miss (LaserError) and in galvo counts (GalvoError).
	/// </summary>
	[Serializable]
	public class TargetPositionError
	{
		Coord3D	laserError;
		Coord2D	galvoError;

		public TargetPositionError() : this(new Coord3D(), new Coord2D())
		{
		}

		public TargetPositionError(Coord3D laserError, Coord2D galvoError)
		{
			this.laserError	= laserError;
			this.galvoError	= galvoError;
		}

		public Coord3D LaserError
		{
			get { return laserError; }
		}

		public Coord2D GalvoError
		{
			get { return galvoError; }
		}
	}

	/// <summary>
	/// A target one laser can locate.
	/// </summary>
	public interface ILaserTarget : ITarget, IBindingSource
	{
		string Name{get;}
		ICoord3D ToolLocation{get;}
		ILaser2D Laser{get;}
		TargetPositionError Error{get;set;}
		ITargetImage Image{get;}
		void Locate();
	}

	public delegate void DriftedEventHandler(object sender, DriftedEventArgs e);

	/// <summary>
	/// The targets that moved in a drift check.
	/// </summary>
	public class DriftedEventArgs : EventArgs
	{
		ILaserTarget[] targets;

		public DriftedEventArgs(ILaserTarget[] targets)
		{
			this.targets = targets;
		}

		public ILaserTarget[] Targets
		{
			get { return targets; }
		}
	}
}
