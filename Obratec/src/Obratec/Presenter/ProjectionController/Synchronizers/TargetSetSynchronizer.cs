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
			_locatingEventShim = new EventHandler(ModelTarget_Locating);
			if (viewLaserTargetSet is DriftTargetSet)
			{
				_targetDriftedBridge = new DriftedEventHandler(ViewLaserTargetSet_TargetDrifted);
				((DriftTargetSet)viewLaserTargetSet).TargetDrifted += _targetDriftedBridge;
			}
		}
		#endregion

		#region Public Properties

		public Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet ModelLaserTargetSet

		{
            get
            {
                return _modelTargets;
            }
		}

		public Obratec.CoreLaser.Targets.LaserTargetSet ViewLaserTargetSet
		{
			get
			{
				return (Obratec.CoreLaser.Targets.LaserTargetSet)View;
			}
		}

		/// <summary>
		/// The kinds of target the view set takes (NotSet: all); setting it builds the set again.
		/// </summary>
		public TargetTypes TargetTypes
		{
			get
			{
				return _targetTypes;
			}
			set
			{
				_targetTypes = value;
				BuildTargetSet();
			}
		}

		protected IList TargetSyncs
		{
			get
			{
				return _targetSyncs;
			}
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Virtual so subclasses can change how the target set is built from the model: the view
		/// set gets a target of the view laser for each model target of the set's kinds.
		/// </summary>
		protected virtual void BuildTargetSet()
		{
			ClearTargetSet();
			ConnectTargets(_modelTargets);
		}

		protected virtual void ClearTargetSet()
		{
			foreach (LaserTargetSynchronizer sync in _targetSyncs)
			{
				sync.ModelLaserTarget.Locating -= _locatingEventShim;
				sync.Dispose();
			}
			_targetSyncs.Clear();
			disableViewChange = true;
			try
			{
				ViewLaserTargetSet.Clear();
			}
			finally
			{
				disableViewChange = false;
			}
		}

		#endregion

		#region Private Methods

		private void ModelTarget_Locating(object sender, EventArgs e)
		{
			// The view set reports what the locate changed once it is done.
			NotifyPropertyChanged("Locating");
		}

		/// <summary>
		/// Maps a model target to its view target; null when it has none or is not of the given
		/// type.
		/// </summary>
		private ILaserTarget GetViewTarget(LaserTarget modelTarget, TargetTypes type)
		{
			if (type != TargetTypes.NotSet && (modelTarget.TargetTypes & type) == 0)
				return null;
			foreach (LaserTargetSynchronizer sync in _targetSyncs)
			{
				if (sync.ModelLaserTarget == modelTarget)
					return sync.ViewLaserTarget;
			}
			return null;
		}

		/// <summary>
		/// Reverse lookup of GetViewTarget; null when the view target has no model target.
		/// </summary>
		private LaserTarget GetModelTarget(ILaserTarget lasTarg)
		{
			foreach (LaserTargetSynchronizer sync in _targetSyncs)
			{
				if (sync.ViewLaserTarget == lasTarg)
					return sync.ModelLaserTarget;
			}
			return null;
		}
		#endregion

		#region Protected Methods

		protected virtual void ConnectTarget(LaserTarget target)
		{
			if (GetViewTarget(target, TargetTypes.NotSet) != null || (_targetTypes != TargetTypes.NotSet && (target.TargetTypes & _targetTypes) == 0))
				return;
			ILaserTarget viewTarget = _viewLaser.CreateLaserTarget(new ITarget[] {target.Data})[0];
			disableViewChange = true;
			try
			{
				ViewLaserTargetSet.Add(viewTarget);
			}
			finally
			{
				disableViewChange = false;
			}
			// Only the set of all targets locates and draws them; the drift and certification sets share them.
			_targetSyncs.Add(new LaserTargetSynchronizer(target, viewTarget, _targetTypes == TargetTypes.NotSet));
			target.Locating += _locatingEventShim;
		}

		protected virtual void ConnectTargets(Obratec.Application.LaserEdge.ToolPerspective.LaserTargetSet targetSet)
		{
			ViewLaserTargetSet.BeginUpdate();
			try
			{
				foreach (LaserTarget target in targetSet)
					ConnectTarget(target);
			}
			finally
			{
				ViewLaserTargetSet.EndUpdate();
			}
		}

		/// <summary>
		/// A model target that has a view target but is no longer in the model set, or
		/// is no longer of the set's kinds; null when there is none.
		/// </summary>
		protected LaserTarget GetDeletedModelTarget()
		{
			foreach (LaserTargetSynchronizer sync in _targetSyncs)
			{
				LaserTarget target = sync.ModelLaserTarget;
				if (!_modelTargets.Contains(target) || (_targetTypes != TargetTypes.NotSet && (target.TargetTypes & _targetTypes) == 0))
					return target;
			}
			return null;
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Called when the synchronized data is changed on the Model: targets added to it (or made
		/// of the set's kinds) get view targets, removed ones lose theirs.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath != "" && propertyPath != "TargetTypes")
				return;
			LaserTarget deleted;
			while ((deleted = GetDeletedModelTarget()) != null)
			{
				foreach (LaserTargetSynchronizer sync in _targetSyncs)
				{
					if (sync.ModelLaserTarget != deleted)
						continue;
					deleted.Locating -= _locatingEventShim;
					disableViewChange = true;
					try
					{
						ViewLaserTargetSet.Remove(sync.ViewLaserTarget);
					}
					finally
					{
						disableViewChange = false;
					}
					sync.Dispose();
					_targetSyncs.Remove(sync);
					break;
				}
			}
			ConnectTargets(_modelTargets);
		}

		/// <summary>
		/// Called when the synchronized data is changed on the View: a view target taken out of
		/// the view set is no longer kept in step.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void View_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (disableViewChange || propertyPath != "")
				return;
			for (int i = _targetSyncs.Count - 1; i >= 0; i--)
			{
				LaserTargetSynchronizer sync = (LaserTargetSynchronizer)_targetSyncs[i];
				if (!ViewLaserTargetSet.Contains(sync.ViewLaserTarget))
				{
					sync.ModelLaserTarget.Locating -= _locatingEventShim;
					sync.Dispose();
					_targetSyncs.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Handles drift reports from the view target set: the model set reports them too.
		/// </summary>
		protected virtual void ViewLaserTargetSet_TargetDrifted(object sender, DriftedEventArgs e)
		{
			#pragma warning disable 618
			_modelTargets.RaiseDriftedEvent(e);
			#pragma warning restore 618
		}


		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			foreach (LaserTargetSynchronizer sync in _targetSyncs)
			{
				sync.ModelLaserTarget.Locating -= _locatingEventShim;
				sync.Dispose();
			}
			_targetSyncs.Clear();
			if (_targetDriftedBridge != null)
				((DriftTargetSet)ViewLaserTargetSet).TargetDrifted -= _targetDriftedBridge;
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Paired with EndUpdate to bracket batched changes: the view set reports them once.
		/// </summary>
		public void BeginUpdate()
		{
			ViewLaserTargetSet.BeginUpdate();
		}

		public void EndUpdate()
		{
			ViewLaserTargetSet.EndUpdate();
		}
	}
}
