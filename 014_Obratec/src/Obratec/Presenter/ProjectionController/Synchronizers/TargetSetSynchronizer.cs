using System;
using System.Collections;

using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.CoreLaser.Targets;
using Obratec.CoreLaser.Projection;
using Obratec.Coordinates;
using Obratec.Logging;
using Obratec.DataBinding;
using Obratec.CoreLaser.Lasers;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for TargetSetSynchronizer.
	/// </summary>
	public class TargetSetSynchronizer : SynchronizerBase
	{
		#region Instance Variables

		// data members
		private ArrayList _targetSyncs;

		/// <summary>
		/// Starts as NotSet until a target type is assigned.
		/// </summary>
		private TargetTypes _targetTypes = TargetTypes.NotSet;
		private ILaser2D _viewLaser;

		// stowage
		private DriftedEventHandler _targetDriftedBridge;

		/// <summary>
		/// Display list shared with the view laser for drawing targets.
		/// </summary>
		private IDisplayList2D _displayList;

		/// <summary>
		/// Targets on the view side that pair with the model's target set.
		/// </summary>
		private ILaserTarget[] _clTargets;

		/// <summary>
		/// Kept in a field so the same delegate instance can later be detached from the Locating
		/// event.
		/// </summary>
		EventHandler _locatingEventShim;

		private Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet _modelTargets;

		/// <summary>
		/// Guards against feedback: when true, view changes are meant to be ignored while the model
		/// drives the view.
		/// </summary>
		private bool disableViewChange = false;
		#endregion

		#region Constructors
		public TargetSetSynchronizer(Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet modelLaserTargetSet, Obratec.CoreLaser.Targets.LaserTargetSet viewLaserTargetSet, ILaser2D viewLaser)
			: base(modelLaserTargetSet, viewLaserTargetSet)
		{
			_modelTargets = modelLaserTargetSet;
			_viewLaser = viewLaser;
			_targetSyncs = new ArrayList();
		}
		#endregion

		#region Public Properties

		public Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet ModelLaserTargetSet

		{
            get
            {
                return null;
            }
		}

		public Obratec.CoreLaser.Targets.LaserTargetSet ViewLaserTargetSet
		{
			get
			{
                return null;
			}
		}

		/// <summary>
		/// The getter returns the default value and the setter discards its input, so writes do not
		/// persist.
		/// </summary>
		public TargetTypes TargetTypes
		{
			get
			{
                return default(TargetTypes);
			}
			set
			{
            }
		}

		protected IList TargetSyncs
		{
			get
			{
                return null;
			}
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Virtual so subclasses can change how the target set is built from the model.
		/// </summary>
		protected virtual void BuildTargetSet()
		{
		}

		protected virtual void ClearTargetSet()
		{
		}

		#endregion

		#region Private Methods

		private void ModelTarget_Locating(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Maps a model target to its view target of the given type; returns null here, so callers
		/// must check.
		/// </summary>
		private ILaserTarget GetViewTarget(LaserTarget modelTarget, TargetTypes type)
		{
			return null;
		}

		/// <summary>
		/// Reverse lookup of GetViewTarget; also returns null here.
		/// </summary>
		private LaserTarget GetModelTarget(ILaserTarget lasTarg)
		{
			return null;
        }
		#endregion

		#region Protected Methods

		protected virtual void ConnectTarget(LaserTarget target)
		{
		}

		protected virtual void ConnectTargets(Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet targetSet)
		{
		}

		/// <summary>
		/// Returns null; callers must treat null as meaning no deleted target was found.
		/// </summary>
		protected LaserTarget GetDeletedModelTarget()
		{
			return null;
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Called when the synchronized data is changed on the Model
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Called when the synchronized data is changed on the View
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void View_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Handles drift reports from the view target set; the body is empty.
		/// </summary>
		protected virtual void ViewLaserTargetSet_TargetDrifted(object sender, DriftedEventArgs e)
		{
		}


		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
		}

		#endregion

		/// <summary>
		/// Paired with EndUpdate to bracket batched changes; both bodies are empty.
		/// </summary>
		public void BeginUpdate()
		{
		}

		public void EndUpdate()
		{
		}
	}
}
