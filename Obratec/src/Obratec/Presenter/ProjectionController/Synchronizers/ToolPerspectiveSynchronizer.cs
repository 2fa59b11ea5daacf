using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Application.LaserEdge.Synchronization;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Graphics;
using Obratec.SimpleGraphics3D;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;
using Obratec.Logging;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Projection3D.Targets;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for ToolPerspectiveSynchronizer.
	/// </summary>
	public class ToolPerspectiveSynchronizer : SynchronizerBase
	{
		#region Private Instance Variables
		/// <summary>
		/// NonSerialized keeps the log out of any serialized form of this object.
		/// </summary>
		[NonSerialized]
		private Log vtkLog;

		/// <summary>
		/// Handlers kept in fields so the same delegate can be removed on dispose.
		/// </summary>
		private EventHandler _calibrateShim;
		private EventHandler _evaluateShim;

		private ArrayList _targetSetSyncs;

		private LaserSynchronizer _laserSync;
		private CalibratorSynchronizer _calibratorSync;

		/// <summary>
		/// Separate target set used only for certification evaluation.
		/// </summary>
		private Obratec.CoreLaser.Targets.LaserTargetSet _certificationTargets;
		/// <summary>
		/// The model's targets and the tool location each had when last seen.
		/// </summary>
		private Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet _targets;
		private Hashtable _toolLocations = new Hashtable();
		#endregion

		#region Constructors
		public ToolPerspectiveSynchronizer(ToolPerspective toolPerspective, ILaser3D laser3D)
			: base(toolPerspective, laser3D)
		{
			_targetSetSyncs = new ArrayList();
			_calibrateShim = new EventHandler(ToolPerspective_AutoCalibrate);
			toolPerspective.AutoCalibrating += _calibrateShim;
			_evaluateShim = new EventHandler(ToolPerspective_EvaluatingCertificationTargets);
			toolPerspective.EvaluatingCertificationTargets += _evaluateShim;
			if (toolPerspective.Calibrator != null && laser3D.Calibrator is Obratec.CoreLaser.Calibration.NormalCalibrator)
			{
				_calibratorSync = new CalibratorSynchronizer(toolPerspective.Calibrator, (Obratec.CoreLaser.Calibration.NormalCalibrator)laser3D.Calibrator);
				_calibratorSync.PropertyChanged += new ChangedEventHandler(CalibratorSync_PropertyChanged);
			}
			ConnectLaser();
			ConnectTargets();
			SynchronizeClippers();
		}
		#endregion

		#region Public Properties

		public ToolPerspective ToolPerspective
		{
			get
			{
				return (ToolPerspective)Model;
			}
		}

		public ILaser3D Laser3D
		{
			get
			{
				return (ILaser3D)View;
			}
		}

		protected IList TargetSetSyncs
		{
			get
			{
				return _targetSetSyncs;
			}
		}

		protected LaserSynchronizer LaserSync
		{
			get
			{
				return _laserSync;
			}
		}	
 
		#endregion

		#region Public Methods

		/// <summary>
		/// Paired with EndDisplayUpdate: the laser's display list redraws once, at the end.
		/// </summary>
		public void BeginDisplayUpdate()
		{
			Laser3D.GetDisplayList().BeginUpdate();
		}

		public void EndDisplayUpdate()
		{
			Laser3D.GetDisplayList().EndUpdate();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Raised by the perspective to request auto-calibration; subclasses can override. The
		/// laser calibrates on its targets and the perspective takes the position found.
		/// </summary>
		protected virtual void ToolPerspective_AutoCalibrate(object sender, EventArgs e)
		{
			Laser3D.AutoCalibrate();
			LaserPosition position = ToolPerspective.LaserPosition;
			if (position != null)
			{
				position.Origin = Laser3D.Location;
				position.Orientation = Laser3D.Orientation;
				position.Valid = Laser3D.Model.Valid;
			}
		}

		/// <summary>
		/// The laser clips with the perspective's manual clippers, or none when clip zones are
		/// ignored.
		/// </summary>
		protected virtual void SynchronizeClippers()
		{
			ArrayList clippers = new ArrayList();
			if (!ToolPerspective.IgnoreClipZones && ToolPerspective.ManualClippers != null)
				clippers.AddRange(ToolPerspective.ManualClippers);
			Laser3D.AddManualClippers((Obratec.CoreLaser.Projection.Clipping.ManualClipper[])clippers.ToArray(typeof(Obratec.CoreLaser.Projection.Clipping.ManualClipper)), true);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The perspective's mount and the laser's serial number.
		/// </summary>
		public override string ToString()
		{
			return (ToolPerspective.LaserMount == null ? "" : ToolPerspective.LaserMount.Name) + " - " + Laser3D.Laser2D.SerialNumber;
		}
		#endregion

		#region Dispose Routines
		protected override void Dispose(bool disposing)
		{
			ToolPerspective.AutoCalibrating -= _calibrateShim;
			ToolPerspective.EvaluatingCertificationTargets -= _evaluateShim;
			_targets.ListChanged -= new ChangedEventHandler(Targets_ListChanged);
			if (_calibratorSync != null)
				_calibratorSync.Dispose();
			if (_laserSync != null)
				_laserSync.Dispose();
			foreach (TargetSetSynchronizer sync in _targetSetSyncs)
				sync.Dispose();
			_targetSetSyncs.Clear();
			base.Dispose(disposing);
		}
		#endregion

		#region Connections
		/// <summary>
		/// The mount's active laser is kept in step with the laser itself.
		/// </summary>
		private void ConnectLaser()
		{
			if (_laserSync != null)
				_laserSync.Dispose();
			_laserSync = null;
			Laser laser = ToolPerspective.LaserMount == null ? null : ToolPerspective.LaserMount.ActiveLaser;
			if (laser != null)
				_laserSync = new LaserSynchronizer(laser, Laser3D.Laser2D);
		}

		/// <summary>
		/// The perspective's targets go to the laser's targets, its drift targets to the laser's
		/// drift targets and its certification targets to a set of their own.
		/// </summary>
		private void ConnectTargets()
		{
			foreach (TargetSetSynchronizer sync in _targetSetSyncs)
				sync.Dispose();
			_targetSetSyncs.Clear();
			if (_targets != null)
				_targets.ListChanged -= new ChangedEventHandler(Targets_ListChanged);
			_targets = ToolPerspective.Targets;
			_targets.ListChanged += new ChangedEventHandler(Targets_ListChanged);
			_toolLocations.Clear();
			foreach (LaserTarget target in _targets)
				_toolLocations[target] = target.ToolTarget.Location;
			_certificationTargets = new Obratec.CoreLaser.Targets.LaserTargetSet();
			_targetSetSyncs.Add(new TargetSetSynchronizer(ToolPerspective.Targets, Laser3D.Targets, Laser3D.Laser2D));
			_targetSetSyncs.Add(new TargetSetSynchronizer(ToolPerspective.Targets, Laser3D.DriftTargets, Laser3D.Laser2D));
			_targetSetSyncs.Add(new TargetSetSynchronizer(ToolPerspective.Targets, _certificationTargets, Laser3D.Laser2D));
			((TargetSetSynchronizer)_targetSetSyncs[0]).TargetTypes = TargetTypes.NotSet;
			((TargetSetSynchronizer)_targetSetSyncs[1]).TargetTypes = TargetTypes.Drift;
			((TargetSetSynchronizer)_targetSetSyncs[2]).TargetTypes = TargetTypes.Certification;
		}

		/// <summary>
		/// A target whose tool location changed is put where the laser's model predicts it, while
		/// the model is valid.
		/// </summary>
		private void Targets_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath != "ToolTarget.Location" && propertyPath != "")
				return;
			foreach (LaserTarget target in _targets)
			{
				ICoord3D location = target.ToolTarget.Location;
				if (location == null || location.Equals(_toolLocations[target]))
					continue;
				_toolLocations[target] = new Coord3D(location);
				if (Laser3D.Model.Valid && propertyPath != "")
				{
					target.GalvoLocation = Laser3D.Model.ToolToGalvo(location);
					target.State = TargetState.Predicted;
				}
			}
		}

		/// <summary>
		/// The calibrator synchronizer passes on the model's request to calibrate.
		/// </summary>
		private void CalibratorSync_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath == "Calibrate")
				ToolPerspective_AutoCalibrate(sender, e);
		}
		#endregion

		#region Event Routines
		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			switch (propertyPath)
			{
				case "Clippers":
				case "IgnoreClipZones":
					SynchronizeClippers();
					break;
				case "LaserMount":
					ConnectLaser();
					break;
				case "Targets":
					ConnectTargets();
					break;
			}
		}

		/// <summary>
		/// Handles the certification-evaluation request from the perspective: the laser checks
		/// each certification target against the calibration's error tolerance.
		/// </summary>
		private void ToolPerspective_EvaluatingCertificationTargets(object sender, EventArgs e)
		{
			double tolerance = ToolPerspective.Calibrator == null ? 0 : ToolPerspective.Calibrator.ErrorTolerance;
			foreach (ILaserTarget target in _certificationTargets)
				Laser3D.ManualTargetCheck(target, tolerance);
		}
		#endregion
	}
}
