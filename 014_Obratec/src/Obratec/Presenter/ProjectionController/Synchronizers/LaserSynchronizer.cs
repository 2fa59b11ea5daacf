using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.DataBinding;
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
using Obratec.Logging;
using Obratec.Renderer.Geometry;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Synchronizes the location mode for a Laser instance with a control.
	/// </summary>
	public class LaserSynchronizer : SynchronizerBase
	{        
		#region Constructors
		public LaserSynchronizer(Obratec.Application.LaserEdge.LaserMount.Laser modelLaser, Obratec.CoreLaser.Lasers.ILaser2D controlLaser)
			: base(modelLaser, controlLaser)
		{
			_galvoSyncs = new ArrayList();
		}
		#endregion

		[NonSerialized()]
		private Log vtkLog;
		private Obratec.Coordinates.IDisplayList2D _displayList;
		private Obratec.CoreLaser.Projection.Projection2D.Controls.IMenu2D _controlMenu;
		private Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D _controlCursor;
		private ArrayList _galvoSyncs;
		private MenuSynchronizer _menuSync;
		private CursorSynchronizer _cursorSync;

		/// <summary>
		/// Gets the model for this synchronizer.  Models are very much binding targets.
		/// </summary>
		public Obratec.Application.LaserEdge.LaserMount.Laser ModelLaser
		{
			get { return null; }
		}

		/// <summary>
		/// Gets the control for this synchronizer.  Controls are very much binding sources.
		/// </summary>
		public Obratec.CoreLaser.Lasers.ILaser2D ControlLaser
		{
			get { return null; }
		}

		/// <summary>
		/// Gets the galvo synchronization collection.  Used by the synchronizer classes.
		/// </summary>
		protected ICollection GalvoSyncs
		{
			get { return null; }
		}


		/// <summary>
		/// Coordinates changes in subobjects to make certain they are 
		/// publishd to any listening control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}
		
		/// <summary>
		/// Gets the center object from the given area display list.
		/// </summary>
		/// <returns></returns>
		private Obratec.Coordinates.IObject2D GetCenterObject()
		{
			return null;
		}

		/// <summary>
		/// Gets the area obejct
		/// </summary>
		/// <returns></returns>
		private Obratec.Coordinates.IObject2D GetAreaObject()
		{
			return null;
		}

		#region Methods
		private void SetCursor()
		{
		
		}
        /// <summary>
        /// Begins the update.
        /// </summary>
        public void BeginUpdate()
        {

        } 
        /// <summary>
        /// Ends the update.
        /// </summary>
        public void EndUpdate()
        {
          
        }
		#endregion
		#region Overridden Methods
		/// <summary>
		/// Performs clean-up of the contained resources and removes DisplayList associations.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
	
		}

		#endregion
	}
}
