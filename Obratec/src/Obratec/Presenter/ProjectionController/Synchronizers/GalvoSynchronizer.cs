using Obratec.Logging;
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
using Obratec.CoreLaser.Projection.ProjectionTarget;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Synchronizes INotificationSource (the Model) grid to the ControlGrid.  
	/// </summary>
	public class GalvoSynchronizer : SynchronizerBase
	{
		#region Constructors
		public GalvoSynchronizer(Obratec.CoreLaser.Lasers.LaserGalvo modelGalvo, Obratec.CoreLaser.Lasers.LaserGalvo viewGalvo)
			: base(modelGalvo, viewGalvo)
		{
		}
		#endregion

		/// <summary>
		/// Gets the model for this synchronizer.
		/// The model is the reflection target.
		/// </summary>
		public Obratec.CoreLaser.Lasers.LaserGalvo ModelGalvo
		{
			get {
				return (Obratec.CoreLaser.Lasers.LaserGalvo)Model;
			}
		}

		/// <summary>
		/// Gets the control for this synchronizer
		/// The control is the reflection source
		/// </summary>
		public Obratec.CoreLaser.Lasers.LaserGalvo ViewGalvo
		{
			get {
				return (Obratec.CoreLaser.Lasers.LaserGalvo)View;
			}
		}
	}
}
