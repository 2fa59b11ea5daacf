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
			: this(modelLaserTarget, viewLaserTarget, true)
		{
		}

		/// <summary>
		/// With primary false the view target is neither located when the model target is nor
		/// drawn (another view of the same target does both).
		/// </summary>
		internal LaserTargetSynchronizer(Obratec.Application.LaserEdge.ToolPerspective.LaserTarget modelLaserTarget, Obratec.CoreLaser.Targets.ILaserTarget viewLaserTarget, bool primary)
			: base(modelLaserTarget, viewLaserTarget)
		{
			_locationOptionSyncs = new ArrayList();
			_locatingEventShim = new EventHandler(ModelTarget_Locating);
			BindLocationOptions();
			if (primary)
			{
				modelLaserTarget.Locating += _locatingEventShim;
				_displayList = viewLaserTarget.Laser.GetDisplayList();
				DrawIcon();
			}
		}
		#endregion

		private ArrayList _locationOptionSyncs;
		private EventHandler _locatingEventShim;
		private bool _synchronizing;
		private Obratec.Coordinates.IDisplayList2D _displayList = null;

		/// <summary>
		/// Gets the model for this synchronizer.
		/// The model is the reflection target.
		/// </summary>
		public Obratec.Application.LaserEdge.ToolPerspective.LaserTarget ModelLaserTarget
		{
			get {
				return (Obratec.Application.LaserEdge.ToolPerspective.LaserTarget)Model;
			}
		}

		/// <summary>
		/// Gets the control for this synchronizer
		/// The control is the reflection source
		/// </summary>
		public Obratec.CoreLaser.Targets.ILaserTarget ViewLaserTarget
		{
			get {
				return (Obratec.CoreLaser.Targets.ILaserTarget)View;
			}
		}

		#region Methods
		/// <summary>
		/// The search the view target makes follows the model's location options.
		/// </summary>
		protected virtual void BindLocationOptions()
		{
			ParallelProjectorTarget target = ViewLaserTarget as ParallelProjectorTarget;
			TargetLocationOptions options = ModelLaserTarget.LocationOptions;
			if (target == null || options == null)
				return;
			// An option left at 0 is not set, and the target's own search size stays.
			if (options.SearchSize > 0)
				target.Locator.Search.SearchSize = options.SearchSize;
			target.Locator.Search.SlowScan = options.FineSearch;
		}

		/// <summary>
		/// The model target takes the error the view target was found with.
		/// </summary>
		protected virtual void SyncPositionError()
		{
			ModelLaserTarget.PositionError = ViewLaserTarget.Error;
		}
		/// <summary>
		/// The laser draws the model target's icon at its galvo location while the target's
		/// DisplayLocation is set (a cross when it has no icon).
		/// </summary>
		protected virtual void DrawIcon()
		{
			IList drawn = _displayList as IList;
			if (drawn == null)
				return;
			drawn.Clear();
			Obratec.Application.LaserEdge.ToolPerspective.LaserTarget target = ModelLaserTarget;
			if (!target.DisplayLocation || target.GalvoLocation == null)
				return;
			if (target.Icon == null)
			{
				// Setting the icon raises "Icon", which draws it.
				target.SetFixedIcon();
				return;
			}
			target.Icon.Origin = new Coord2D(target.GalvoLocation);
			_displayList.Add(target.Icon);
		}
		#endregion
		#region Property/change handlers
		private void ModelTarget_Locating(object sender, EventArgs e)
		{
			ViewLaserTarget.Locate();
			SyncPositionError();
		}

		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (_synchronizing)
				return;
			_synchronizing = true;
			try
			{
				if (propertyPath.StartsWith("LocationOptions"))
					BindLocationOptions();
				else if (propertyPath == "GalvoLocation")
					ViewLaserTarget.GalvoLocation = ModelLaserTarget.GalvoLocation;
				else if (propertyPath == "State")
					ViewLaserTarget.State = ModelLaserTarget.State;
			}
			finally
			{
				_synchronizing = false;
			}
			if (propertyPath == "GalvoLocation" || propertyPath == "DisplayLocation" || propertyPath == "Icon")
				DrawIcon();
		}

		protected override void View_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (_synchronizing)
				return;
			_synchronizing = true;
			try
			{
				if (propertyPath == "GalvoLocation")
					ModelLaserTarget.GalvoLocation = ViewLaserTarget.GalvoLocation;
				else if (propertyPath == "State")
					ModelLaserTarget.State = ViewLaserTarget.State;
			}
			finally
			{
				_synchronizing = false;
			}
			if (propertyPath == "GalvoLocation")
				DrawIcon();
		}
		#endregion

		#region Overridden Methods
		protected override void Dispose(bool disposing)
		{
			ModelLaserTarget.Locating -= _locatingEventShim;
			if (_displayList != null)
				_displayList.Dispose();
			base.Dispose(disposing);
		}
		#endregion
	}
}
