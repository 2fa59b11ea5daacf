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
			// What the laser reports about itself, with its calibration parameters, goes to the
			// model; the model's dynamic timing goes to the laser.
			modelLaser.SerialNumber = controlLaser.SerialNumber;
			modelLaser.Temperature = controlLaser.Temperature;
			modelLaser.ManufactureDate = controlLaser.ManufactureDate;
			modelLaser.Parameters = controlLaser.Parameters;
			if (modelLaser.UseDynamicTiming && modelLaser.DynamicTimingData != null)
				controlLaser.DynTiming = modelLaser.DynamicTimingData;
			if (modelLaser.GalvoX != null && controlLaser.GalvoX is LaserGalvo)
				_galvoSyncs.Add(new GalvoSynchronizer(modelLaser.GalvoX, (LaserGalvo)controlLaser.GalvoX));
			if (modelLaser.GalvoY != null && controlLaser.GalvoY is LaserGalvo)
				_galvoSyncs.Add(new GalvoSynchronizer(modelLaser.GalvoY, (LaserGalvo)controlLaser.GalvoY));
			_displayList = controlLaser.GetDisplayList();
			_controlMenu = controlLaser.GetProjectedMenu() as Obratec.CoreLaser.Projection.Projection2D.Controls.IMenu2D;
			if (modelLaser.ProjectedMenu != null && _controlMenu != null)
				_menuSync = new MenuSynchronizer(modelLaser.ProjectedMenu, _controlMenu);
			SetCursor();
			BeginUpdate();
			EndUpdate();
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
		private Obratec.Coordinates.IObject2D _centerObject;
		private Obratec.Coordinates.IObject2D _areaObject;

		/// <summary>
		/// Gets the model for this synchronizer.  Models are very much binding targets.
		/// </summary>
		public Obratec.Application.LaserEdge.LaserMount.Laser ModelLaser
		{
			get {
				return (Obratec.Application.LaserEdge.LaserMount.Laser)Model;
			}
		}

		/// <summary>
		/// Gets the control for this synchronizer.  Controls are very much binding sources.
		/// </summary>
		public Obratec.CoreLaser.Lasers.ILaser2D ControlLaser
		{
			get {
				return (Obratec.CoreLaser.Lasers.ILaser2D)View;
			}
		}

		/// <summary>
		/// Gets the galvo synchronization collection.  Used by the synchronizer classes.
		/// </summary>
		protected ICollection GalvoSyncs
		{
			get {
				return _galvoSyncs;
			}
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
			switch (propertyPath)
			{
				case "ProjectedCursor":
					SetCursor();
					break;
				case "Parameters":
					ControlLaser.Parameters = ModelLaser.Parameters;
					break;
				case "ShowCenter":
				case "ShowArea":
					BeginUpdate();
					EndUpdate();
					break;
			}
		}
		
		/// <summary>
		/// Gets the center object: a cross at the middle of the galvos' travel.
		/// </summary>
		/// <returns></returns>
		private Obratec.Coordinates.IObject2D GetCenterObject()
		{
			double x = ControlLaser.GalvoX.CenterPosition;
			double y = ControlLaser.GalvoY.CenterPosition;
			const double size = 200;
			return new Obratec.CoreLaser.Projection.Projection2D.Object2D(new Obratec.Coordinates.IPolygon2D[] {
				new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(new Obratec.Coordinates.ICoord2D[] {new Coord2D(x - size, y), new Coord2D(x + size, y)}),
				new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(new Obratec.Coordinates.ICoord2D[] {new Coord2D(x, y - size), new Coord2D(x, y + size)})});
		}

		/// <summary>
		/// Gets the area obejct: the rectangle the galvos can reach
		/// </summary>
		/// <returns></returns>
		private Obratec.Coordinates.IObject2D GetAreaObject()
		{
			ILaserGalvo x = ControlLaser.GalvoX;
			ILaserGalvo y = ControlLaser.GalvoY;
			return new Obratec.CoreLaser.Projection.Projection2D.Object2D(new Obratec.Coordinates.IPolygon2D[] {new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(new Obratec.Coordinates.ICoord2D[] {
				new Coord2D(x.MinimumPosition, y.MinimumPosition), new Coord2D(x.MaximumPosition, y.MinimumPosition),
				new Coord2D(x.MaximumPosition, y.MaximumPosition), new Coord2D(x.MinimumPosition, y.MaximumPosition),
				new Coord2D(x.MinimumPosition, y.MinimumPosition)})});
		}

		#region Methods
		/// <summary>
		/// The model's projected cursor is kept in step with the laser's cursor.
		/// </summary>
		private void SetCursor()
		{
			if (_cursorSync != null)
				_cursorSync.Dispose();
			_cursorSync = null;
			_controlCursor = ControlLaser.GetCursor();
			if (ModelLaser.ProjectedCursor != null && _controlCursor != null)
				_cursorSync = new CursorSynchronizer(ModelLaser.ProjectedCursor, _controlCursor);
		}
        /// <summary>
        /// Begins the update: the center and area objects are taken off the laser's list.
        /// </summary>
        public void BeginUpdate()
        {
            IList list = _displayList as IList;
            if (list == null)
                return;
            if (_centerObject != null)
                list.Remove(_centerObject);
            if (_areaObject != null)
                list.Remove(_areaObject);
            _centerObject = null;
            _areaObject = null;
        } 
        /// <summary>
        /// Ends the update: the center and area objects are drawn as the model asks.
        /// </summary>
        public void EndUpdate()
        {
            if (_displayList == null)
                return;
            if (ModelLaser.ShowCenter)
            {
                _centerObject = GetCenterObject();
                _displayList.Add(_centerObject);
            }
            if (ModelLaser.ShowArea)
            {
                _areaObject = GetAreaObject();
                _displayList.Add(_areaObject);
            }
        }
		#endregion
		#region Overridden Methods
		/// <summary>
		/// Performs clean-up of the contained resources and removes DisplayList associations.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			BeginUpdate();
			if (_cursorSync != null)
				_cursorSync.Dispose();
			if (_menuSync != null)
				_menuSync.Dispose();
			foreach (GalvoSynchronizer sync in _galvoSyncs)
				sync.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
