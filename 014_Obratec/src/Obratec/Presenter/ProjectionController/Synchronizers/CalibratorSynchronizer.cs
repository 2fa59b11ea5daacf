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
		}
		#endregion

		private EventHandler _calibrateShim;
		/// <summary>
		/// Gets the model for this synchronizer
		/// </summary>
		public Obratec.Application.LaserEdge.LaserMount.Calibrator ModelCalibrator
		{
			get { return null; }
		}
	
		/// <summary>
		/// Gets the control that this synchronizer reflects changes in the model to.
		/// </summary>
		public NormalCalibrator ControlCalibrator
		{
			get { return null; }
		}
		#region Property/Event Handling
		protected virtual void ModelCalibrator_Calibrate(object sender, System.EventArgs e)
		{
		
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
			
		}

		#endregion
	}
}
