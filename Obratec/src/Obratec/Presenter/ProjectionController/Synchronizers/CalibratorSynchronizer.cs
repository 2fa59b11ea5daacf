using System;
using Obratec.DataBinding;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.CoreLaser.Calibration;
using Obratec.Renderer.Geometry.ProjectionGeometry;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.FocusMonitoring;
using Obratec.Renderer.Geometry.FocusMonitoring;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.Renderer.Geometry.Clipping;
using Obratec.CoreLaser.Projection.Display3D;
using Obratec.Renderer.Geometry.Display3D;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.CoreLaser.Targets;
using Obratec.Renderer.Geometry;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for CalibratorSynchronizer.
	/// </summary>
    public class CalibratorSynchronizer : SynchronizerBase
	{
		#region Constructors
		public CalibratorSynchronizer(Obratec.Application.LaserEdge.LaserMount.Calibrator modelCalibrator, NormalCalibrator controlCalibrator)
			: base(modelCalibrator, controlCalibrator)
		{
			_calibrateShim = new EventHandler(ModelCalibrator_Calibrate);
			modelCalibrator.Calibrating += _calibrateShim;
			CopySettings();
		}
		#endregion

		private EventHandler _calibrateShim;
		/// <summary>
		/// Gets the model for this synchronizer
		/// </summary>
		public Obratec.Application.LaserEdge.LaserMount.Calibrator ModelCalibrator
		{
			get {
				return (Obratec.Application.LaserEdge.LaserMount.Calibrator)Model;
			}
		}
	
		/// <summary>
		/// Gets the control that this synchronizer reflects changes in the model to.
		/// </summary>
		public NormalCalibrator ControlCalibrator
		{
			get {
				return (NormalCalibrator)View;
			}
		}
		#region Property/Event Handling
		/// <summary>
		/// The model asks for a calibration: the control takes the model's settings and
		/// "Calibrate" is raised, for the perspective synchronizer to calibrate its laser.
		/// </summary>
		protected virtual void ModelCalibrator_Calibrate(object sender, System.EventArgs e)
		{
			CopySettings();
			NotifyPropertyChanged("Calibrate");
		}

		/// <summary>
		/// The calibration settings of the model go to the control (the model's setters raise no
		/// change events).
		/// </summary>
		private void CopySettings()
		{
			ControlCalibrator.MinimumTargetCount = ModelCalibrator.MinimumTargetCount;
			ControlCalibrator.ForceCalibrate = ModelCalibrator.ForceCalibrate;
			ControlCalibrator.ErrorTolerance = ModelCalibrator.ErrorTolerance;
			ControlCalibrator.TimeOut = ModelCalibrator.Timeout;
		}
		/// <summary>
		/// Do nothing but eat the call
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		
		}
		#endregion


		#region Overridden Methods
		protected override void Dispose(bool disposing)
		{
			ModelCalibrator.Calibrating -= _calibrateShim;
			base.Dispose(disposing);
		}

		#endregion
	}
}
