using System;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Application.LaserEdge.Tool;
using Obratec.CoreLaser.Lasers;
using Obratec.DataBinding;
using Obratec.Logging;
using Obratec.Util;
using Obratec.Coordinates;

namespace Obratec.Application.LaserEdge.LaserMount
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Holds the settings used when calibrating a laser.
	/// </summary>
	//---------------------------------------------------------------------
	public class Calibrator: BindingSource
	{

#region class variables

		private int _minimumTargetCount;
		private double _refinementTolerance;
		private double _errorTolerance;
		private int _timeout;
		private Units _toolUnits;
		private int _refineLevel;
		private bool _forceCalibrate;
#endregion

//---------------------------------------------------------------------
/// <summary>
/// Creates an instance of this class.
/// </summary>
//---------------------------------------------------------------------
public Calibrator()
{
}

#region Persistance

	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets the number of targets to use when calibrating.
	/// </summary>
	//---------------------------------------------------------------------
	public virtual int MinimumTargetCount
	{
		get
		{
			return _minimumTargetCount;
		}
		set
		{
            AssertIsNotLocked();
			_minimumTargetCount = value;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// The number of targets to use when aligning (the same as MinimumTargetCount).
	/// </summary>
	//---------------------------------------------------------------------
	public int MinimumTargetsForAlignment
	{
		get
		{
			return MinimumTargetCount;
		}
		set
		{
			MinimumTargetCount = value;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets whether or not to force the calibration settings.
	/// </summary>
	//---------------------------------------------------------------------
	public bool ForceCalibrate
	{
		get
		{
			return _forceCalibrate;
		}
		set
		{
            AssertIsNotLocked();
			_forceCalibrate = value;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets the refinement level for calibrating.
	/// </summary>
	//---------------------------------------------------------------------
	public int RefinementLevel
	{
		get
		{
			return _refineLevel;
		}
		set
		{
            AssertIsNotLocked();
			_refineLevel = value;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets how close to the correct value the calibration algorithm 
	/// should get.
	/// </summary>
	//---------------------------------------------------------------------
	public double RefinementTolerance
	{
		get
		{
			return _refinementTolerance;
		}
		set
		{
            AssertIsNotLocked();
			_refinementTolerance = value;
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets the units to use when calibrating.
	/// </summary>
	//---------------------------------------------------------------------
	public virtual Units Units
	{
		get
		{
			return _toolUnits;
		}
		set
		{
            AssertIsNotLocked();
			_toolUnits = value;
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets the error tolerance to use when calibrating.
	/// </summary>
	//---------------------------------------------------------------------
	public double ErrorTolerance
	{
		get
		{
			return _errorTolerance;
		}
		set
		{
            AssertIsNotLocked();
			_errorTolerance = value;
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Gets/sets the timeout (in milliseconds) to use when calibrating.
	/// </summary>
	//---------------------------------------------------------------------
	public int Timeout
	{
		get
		{
			return _timeout;
		}
		set
		{
            AssertIsNotLocked();
			_timeout = value;
		}
	}

#endregion

#region Events
	//---------------------------------------------------------------------
	/// <summary>
	/// Begins the calibration process.
	/// </summary>
	//---------------------------------------------------------------------
	public void Calibrate()
	{
		if (Calibrating != null)
			Calibrating(this, EventArgs.Empty);
	}

	public event EventHandler Calibrating;

#endregion

}
}
