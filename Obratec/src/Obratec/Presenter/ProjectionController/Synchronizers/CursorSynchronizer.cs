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
			BindProperties("Location", "Location", SyncDirection.ModelToView);
			_droppedShim = new EventHandler(ControlCursor_Dropped);
			if (controlCursor is Obratec.CoreLaser.Projection.Controls.IProjectedCursor)
				((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)controlCursor).Dropped += _droppedShim;
		}
		#endregion

		private EventHandler _droppedShim;
		private int _iconsShown;
		/// <summary>
		/// Gets the model for this synchronizer
		/// </summary>
		public Obratec.Application.LaserEdge.LaserMount.ILaserCursor ModelCursor
		{
			get {
				return (Obratec.Application.LaserEdge.LaserMount.ILaserCursor)Model;
			}
		}
        /// <summary>
        /// Gets the control that this synchronizer reflects changes in the model to.
        /// </summary>
        public Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D ControlCursor
        {
            get {
                return (Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D)View;
            }
        
        }
	
		#region Property/Event Handling
		
		/// <summary>
		/// Handles the dropped event of the control cursor: the model cursor takes its place and
		/// is dropped there.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void ControlCursor_Dropped(object sender, EventArgs e)
		{
			ModelCursor.Location = ControlCursor.Location;
			ModelCursor.Drop();
		}

		/// <summary>
		/// Picks up ListChange events from the model: icons added to the model cursor are drawn
		/// by the control cursor.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			Obratec.CoreLaser.Projection.Projection2D.Controls.Cursor2D cursor = ControlCursor as Obratec.CoreLaser.Projection.Projection2D.Controls.Cursor2D;
			System.Collections.IList icons = ModelCursor as System.Collections.IList;
			if (cursor == null || icons == null)
				return;
			for (; _iconsShown < icons.Count; _iconsShown++)
			{
				Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D icon = icons[_iconsShown] as Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D;
				if (icon != null)
					cursor.Add(icon);
			}
		}
		#endregion
		#region Overriden Methods
		protected override void Dispose(bool disposing)
		{
			if (ControlCursor is Obratec.CoreLaser.Projection.Controls.IProjectedCursor)
				((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)ControlCursor).Dropped -= _droppedShim;
			base.Dispose(disposing);
		}
		#endregion
	}
}
