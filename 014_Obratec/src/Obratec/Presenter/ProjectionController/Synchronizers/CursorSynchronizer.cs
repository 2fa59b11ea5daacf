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
	/// Synchronizes the projected cursor representing the location of the model
	/// </summary>
	public class CursorSynchronizer : SynchronizerBase
	{
		#region Constructors
		public CursorSynchronizer(Obratec.Application.LaserEdge.LaserMount.ILaserCursor modelCursor, Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D controlCursor)
			: base(modelCursor, controlCursor)
		{
		}
		#endregion

		private EventHandler _droppedShim;
		/// <summary>
		/// Gets the model for this synchronizer
		/// </summary>
		public Obratec.Application.LaserEdge.LaserMount.ILaserCursor ModelCursor
		{
			get { return null; }
		}
        /// <summary>
        /// Gets the control that this synchronizer reflects changes in the model to.
        /// </summary>
        public Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D ControlCursor
        {
            get { return null; }
        
        }
	
		#region Property/Event Handling
		
		/// <summary>
		/// Handles the dropped event of the control cursor
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void ControlCursor_Dropped(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Picks up ListChange events from the model
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}
		#endregion
		#region Overriden Methods
		protected override void Dispose(bool disposing)
		{
			
		}
		#endregion
	}
}
