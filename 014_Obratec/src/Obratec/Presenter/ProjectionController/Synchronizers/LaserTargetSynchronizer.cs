using System;
using Obratec.Logging;
using System.Collections;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.CoreLaser.Projection.FocusMonitoring;
using Obratec.CoreLaser.Projection.Display3D;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Targets;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Renderer.Geometry;
using Obratec.Renderer.Geometry.ProjectionGeometry;
using Obratec.Renderer.Geometry.FocusMonitoring;
using Obratec.Renderer.Geometry.Clipping;
using Obratec.Renderer.Geometry.Display3D;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.Application.LaserEdge.ToolPerspective;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Synchronizes INotificationSource (the Model) grid to the ControlGrid.  
	/// </summary>
	public class LaserTargetSynchronizer : SynchronizerBase
	{
		#region Constructors
		public LaserTargetSynchronizer(Obratec.Application.LaserEdge.ToolPerspective.LaserTarget modelLaserTarget, Obratec.CoreLaser.Targets.ILaserTarget viewLaserTarget)
			: base(modelLaserTarget, viewLaserTarget)
		{
			_locationOptionSyncs = new ArrayList();
		}
		#endregion

		private ArrayList _locationOptionSyncs;
		private EventHandler _locatingEventShim;
		private Obratec.Coordinates.IDisplayList2D _displayList = null;

		/// <summary>
		/// Gets the model for this synchronizer.
		/// The model is the reflection target.
		/// </summary>
		public Obratec.Application.LaserEdge.ToolPerspective.LaserTarget ModelLaserTarget
		{
			get { return null; }
		}

		/// <summary>
		/// Gets the control for this synchronizer
		/// The control is the reflection source
		/// </summary>
		public Obratec.CoreLaser.Targets.ILaserTarget ViewLaserTarget
		{
			get { return null; }
		}

		#region Methods
		protected virtual void BindLocationOptions()
		{
			
		}

		protected virtual void SyncPositionError()
		{
			
		}
		#endregion
		#region Property/change handlers
		private void ModelTarget_Locating(object sender, EventArgs e)
		{

		}

		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		protected override void View_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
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
