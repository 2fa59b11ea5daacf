using System;
using System.Collections;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.CoreLaser.Projection.Projection3D.Controls;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Projection.Projection3D
{
	/// <summary>
	/// Something placed by locating targets: a laser, or the frame a laser is mounted on. Location
	/// (feet) and Orientation (radians) place it in tool coordinates.
	/// </summary>
	public interface ITargetsBasedSystem : IBindingSource
	{
		ILaser2D Laser2D{get;}
		ILaserModel Model{get;}
		LaserTargetSet Targets{get;}
		DriftTargetSet DriftTargets{get;}
		ICalibrator Calibrator{get;}
		ICoord3D Location{get;set;}
		ICoord3D Orientation{get;set;}
		/// <summary>
		/// Whether targets without galvo positions are searched for where a valid model puts them.
		/// </summary>
		bool EnablePrediction{get;set;}
		/// <summary>
		/// Whether calibration starts from the laser's own parameters.
		/// </summary>
		bool ResetParameters{get;set;}
		void AutoCalibrate();
		void AutoCalibrate(bool async);
	}

	/// <summary>
	/// A laser that projects 3-D display lists through its model.
	/// </summary>
	public interface ILaser3D : ITargetsBasedSystem
	{
		bool Paused{get;set;}
		ClipperSet Clippers{get;}
		IDisplayList3D GetDisplayList();
		object GetProjectedMenu();
		void ManualTargetCheck(ILaserTarget target, double tolerance);
		void SetUserToolTransform(ICoord3D[] direction, ICoord3D translation);
		void AddManualClippers(ManualClipper[] clippers, bool replace);
	}

	/// <summary>
	/// The frame a laser is mounted on, placed by its own targets. Model changes are raised as
	/// "FrameModel" (its validity and each calibration).
	/// </summary>
	public interface ILaserFrame : ITargetsBasedSystem
	{
		object DriftChecker{get;}
	}

	/// <summary>
	/// Model, targets and calibration shared by lasers and frames.
	/// </summary>
	public abstract class TargetsBasedSystem : BindingSource, ITargetsBasedSystem, IDisposable
	{
		protected ILaser2D			laser2D;
		LaserModel					model			= new LaserModel();
		LaserTargetSet				targets			= new LaserTargetSet();
		DriftTargetSet				driftTargets	= new DriftTargetSet();
		NormalCalibrator			calibrator		= new NormalCalibrator();
		bool						enablePrediction;
		bool						resetParameters;

		protected TargetsBasedSystem(ILaser2D laser2D)
		{
			this.laser2D					= laser2D;
			model.LaserParameters			= laser2D.Parameters.Clone() as LaserParameterSet;
			AttachChildProperty("Model");
			driftTargets.TargetDrifted		+= new DriftedEventHandler(DriftTargets_TargetDrifted);
		}

		public ILaser2D Laser2D
		{
			get { return laser2D; }
		}

		public ILaserModel Model
		{
			get { return model; }
		}

		public LaserTargetSet Targets
		{
			get { return targets; }
		}

		public DriftTargetSet DriftTargets
		{
			get { return driftTargets; }
		}

		public ICalibrator Calibrator
		{
			get { return calibrator; }
		}

		/// <summary>
		/// Placing the system by hand (a known transform) gives it a valid model.
		/// </summary>
		public ICoord3D Location
		{
			get { return model.Location; }
			set
			{
				model.Valid = true;
				model.SetPose(value, model.Orientation);
				RaiseChangedEvent("Location", EventArgs.Empty);
			}
		}

		public ICoord3D Orientation
		{
			get { return model.Orientation; }
			set
			{
				model.Valid = true;
				model.SetPose(model.Location, value);
				RaiseChangedEvent("Orientation", EventArgs.Empty);
			}
		}

		public bool EnablePrediction
		{
			get { return enablePrediction; }
			set { enablePrediction = value; }
		}

		public bool ResetParameters
		{
			get { return resetParameters; }
			set { resetParameters = value; }
		}

		public void AutoCalibrate()
		{
			AutoCalibrate(false);
		}

		/// <summary>
		/// Locates the targets (searching where a valid model predicts them when EnablePrediction
		/// is set) and fits the model to those found. Throws when the fit fails; with async the
		/// work runs on a pool thread and a failure leaves the model invalid.
		/// </summary>
		public void AutoCalibrate(bool async)
		{
			if (async)
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(CalibrateInBackground));
				return;
			}
			if (resetParameters)
				model.LaserParameters = laser2D.Parameters.Clone() as LaserParameterSet;
			foreach (ILaserTarget target in targets)
			{
				if (target.State == TargetState.Ignored)
					continue;
				if (enablePrediction && model.Valid && (target.GalvoLocation == null || target.State != TargetState.Located))
					target.GalvoLocation = model.ToolToGalvo(target.ToolLocation);
				if (target.GalvoLocation == null)
				{
					target.State = TargetState.Missing;
					continue;
				}
				try
				{
					target.Locate();
				}
				catch (Exception)
				{
					// Missing now; the calibrator counts the targets located.
				}
			}
			calibrator.Calibrate(model, targets);
			RaiseChangedEvent("Calibrator.Model", EventArgs.Empty);
		}

		void CalibrateInBackground(object state)
		{
			try
			{
				AutoCalibrate(false);
			}
			catch
			{
				model.Valid = false;
			}
		}

		/// <summary>
		/// A drift target moved: calibrate again, which leaves the model invalid when it fails.
		/// </summary>
		void DriftTargets_TargetDrifted(object sender, DriftedEventArgs e)
		{
			CalibrateInBackground(null);
		}

		public virtual void Dispose()
		{
			DetachChildProperty("Model");
			driftTargets.TargetDrifted -= new DriftedEventHandler(DriftTargets_TargetDrifted);
		}
	}

	/// <summary>
	/// The frame of a framed laser, with a drift checker of its own.
	/// </summary>
	public class LaserFrame : TargetsBasedSystem, ILaserFrame
	{
		DriftChecker driftChecker = new DriftChecker();

		public LaserFrame(ILaser2D laser2D) : base(laser2D)
		{
			driftChecker.Add(DriftTargets);
		}

		public object DriftChecker
		{
			get { return driftChecker; }
		}

		protected override void RaiseChangedEvent(string propertyPath, EventArgs arguments)
		{
			base.RaiseChangedEvent(propertyPath == "Model.Valid" || propertyPath == "Calibrator.Model" ? "FrameModel" : propertyPath, arguments);
		}

		public override void Dispose()
		{
			driftChecker.Dispose();
			base.Dispose();
		}
	}

	/// <summary>
	/// A laser projecting in tool coordinates: its display lists go through the user-to-tool
	/// transform and the model (the frame's, when the laser has one) to galvo counts, which its
	/// 2-D laser draws. Nothing is drawn while paused or without a valid model.
	/// </summary>
	public class Laser3D : TargetsBasedSystem, ILaser3D
	{
		bool					paused;
		ClipperSet				clippers;
		Transform				userToTool		= new Transform();
		DisplayListBuilder3D	displayListBuilder;

		public Laser3D(ILaser2D laser2D) : base(laser2D)
		{
			clippers			= new ClipperSet(this);
			displayListBuilder	= new DisplayListBuilder3D(this);
			PropertyChanged		+= new ChangedEventHandler(Laser3D_PropertyChanged);
		}

		public DisplayListBuilder3D DisplayListBuilder
		{
			get { return displayListBuilder; }
		}

		/// <summary>
		/// The model the display goes through: the frame's when the laser is framed.
		/// </summary>
		public ILaserModel ProjectionModel
		{
			get { return laser2D.ProjectorFrame != null ? laser2D.ProjectorFrame.Model : Model; }
		}

		public Transform UserToTool
		{
			get { return userToTool; }
		}

		public bool Paused
		{
			get { return paused; }
			set
			{
				if (paused != value)
				{
					paused = value;
					RaiseChangedEvent("Paused", EventArgs.Empty);
				}
			}
		}

		public ClipperSet Clippers
		{
			get { return clippers; }
		}

		public IDisplayList3D GetDisplayList()
		{
			return displayListBuilder.CreateDisplayList();
		}

		public object GetProjectedMenu()
		{
			return new Menu3D(GetDisplayList());
		}

		/// <summary>
		/// Locates the target where the model puts it and sets its error; the target is Valid
		/// when it lies within tolerance (feet) of the prediction, else Missing. Throws when the
		/// target is not found.
		/// </summary>
		public void ManualTargetCheck(ILaserTarget target, double tolerance)
		{
			ILaserModel model = ProjectionModel;
			target.GalvoLocation = model.ToolToGalvo(target.ToolLocation);
			target.Locate();
			if (target.State != TargetState.Located)
				return;
			Transform pose = new Transform(model.Location, model.Orientation);
			Coord3D error = LaserModel.RayError(pose, model.LaserParameters, target.ToolLocation, target.GalvoLocation);
			target.Error = new TargetPositionError(error, new Coord2D(target.GalvoLocation) - model.ToolToGalvo(target.ToolLocation));
			target.State = error.Magnitude <= tolerance ? TargetState.Valid : TargetState.Missing;
		}

		public void SetUserToolTransform(ICoord3D[] direction, ICoord3D translation)
		{
			userToTool = new Transform(direction[0], direction[1], direction[2], translation);
			RaiseChangedEvent("UserToolTransform", EventArgs.Empty);
		}

		public void AddManualClippers(ManualClipper[] manualClippers, bool replace)
		{
			clippers.AddManualClippers(manualClippers, replace);
			RaiseChangedEvent("Clippers", EventArgs.Empty);
		}

		void Laser3D_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			if (propertyPath != "DisplayList")
				displayListBuilder.Build();
		}

		/// <summary>
		/// Stops drawing and gives the leased laser back.
		/// </summary>
		public override void Dispose()
		{
			PropertyChanged -= new ChangedEventHandler(Laser3D_PropertyChanged);
			displayListBuilder.Dispose();
			base.Dispose();
			if (laser2D is IDisposable)
				((IDisposable) laser2D).Dispose();
		}
	}
}
