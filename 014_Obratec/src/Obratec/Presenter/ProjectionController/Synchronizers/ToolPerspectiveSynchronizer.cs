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
		#endregion

		#region Constructors
		public ToolPerspectiveSynchronizer(ToolPerspective toolPerspective, ILaser3D laser3D)
			: base(toolPerspective, laser3D)
		{
			_targetSetSyncs = new ArrayList();
		}
		#endregion

		#region Public Properties

		public ToolPerspective ToolPerspective
		{
			get
			{
                return null;
			}
		}

		public ILaser3D Laser3D
		{
			get
			{
                return null;
			}
		}

		protected IList TargetSetSyncs
		{
			get
			{
                return null;
			}
		}

		protected LaserSynchronizer LaserSync
		{
			get
			{
                return null;
			}
		}	
 
		#endregion

		#region Public Methods

		/// <summary>
		/// Paired with EndDisplayUpdate; neither does any work here.
		/// </summary>
		public void BeginDisplayUpdate()
		{
		}

		public void EndDisplayUpdate()
		{
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Raised by the perspective to request auto-calibration; subclasses can override.
		/// </summary>
		protected virtual void ToolPerspective_AutoCalibrate(object sender, EventArgs e)
		{
		}

		protected virtual void SynchronizeClippers()
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns an empty string, so this object shows as blank in lists and logs.
		/// </summary>
		public override string ToString()
		{
			return "";
        }
		#endregion

		#region Dispose Routines
		protected override void Dispose(bool disposing)
		{
		}
		#endregion

		#region Event Routines
		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Handles the certification-evaluation request from the perspective; the body is empty.
		/// </summary>
		private void ToolPerspective_EvaluatingCertificationTargets(object sender, EventArgs e)
		{
		}
		#endregion
	}
}
