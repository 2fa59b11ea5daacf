using System;
using System.Collections;
using Obratec.DataBinding;
using Obratec.Coordinates;
using Obratec.Repository;
using Obratec.Logging;
using Obratec.Resources;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.ToolStation;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Application.LaserEdge.Synchronization;
using Obratec.SimpleGraphics3D;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Graphics;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for SynchronizerBase.
	/// </summary>
	public abstract class SynchronizerBase : BindingSource, IDisposable
	{
		#region Private instance Variables

		/// <summary>
		/// Holds four change-handler slots, one per overridable hook: model and view, property and
		/// list changes.
		/// </summary>
		private ChangedEventHandler[] _eventHandlerShims = new ChangedEventHandler[4];
		private IBindingSource _model;
		private IBindingSource _view;

		/// <summary>
		/// Starts empty and is exposed through BindingSyncs.
		/// </summary>
		private ArrayList _bindingSyncs = new ArrayList();

		#endregion

		#region Constructors

		/// <summary>
		/// Takes the model and view binding sources the synchronizer pairs and listens to their
		/// property and list changes through the overridable handlers.
		/// </summary>
		protected SynchronizerBase(IBindingSource model, IBindingSource view)
		{
			_model = model;
			_view = view;
			_eventHandlerShims[0] = new ChangedEventHandler(Model_PropertyChanged);
			_eventHandlerShims[1] = new ChangedEventHandler(View_PropertyChanged);
			_eventHandlerShims[2] = new ChangedEventHandler(Model_ListChanged);
			_eventHandlerShims[3] = new ChangedEventHandler(View_ListChanged);
			if (_model != null)
				_model.PropertyChanged += _eventHandlerShims[0];
			if (_view != null)
				_view.PropertyChanged += _eventHandlerShims[1];
			if (_model is IBindingList)
				((IBindingList) _model).ListChanged += _eventHandlerShims[2];
			if (_view is IBindingList)
				((IBindingList) _view).ListChanged += _eventHandlerShims[3];
		}

		#endregion

		#region Dispose Routines

		/// <summary>
		/// Public IDisposable entry; the virtual Dispose(bool) overload is the override point for
		/// subclasses.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Stops listening to model and view and disposes the property bindings.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_model != null)
				_model.PropertyChanged -= _eventHandlerShims[0];
			if (_view != null)
				_view.PropertyChanged -= _eventHandlerShims[1];
			if (_model is IBindingList)
				((IBindingList) _model).ListChanged -= _eventHandlerShims[2];
			if (_view is IBindingList)
				((IBindingList) _view).ListChanged -= _eventHandlerShims[3];
			foreach (BindingSync sync in _bindingSyncs)
				sync.Dispose();
			_bindingSyncs.Clear();
		}
		#endregion

		#region Protected properties

		protected IBindingSource Model
		{
			get
			{
				return _model;
			}
		}

		protected IBindingSource View
		{
			get
			{
				return _view;
			}
		}

		protected IList BindingSyncs
		{
			get
			{
				return _bindingSyncs;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Binds a model property to a view property, copying the value as it is.
		/// </summary>
		protected BindingSync BindProperties(string modelPropertyName, string viewPropertyName, SyncDirection direction)
		{
			return BindProperties(modelPropertyName, viewPropertyName, direction, typeof(ValueBindingSync));
		}

		/// <summary>
		/// Binds a model property to a view property through a sync of the given type (a
		/// BindingSync with a parameterless constructor); the view takes the model's value first.
		/// </summary>
		protected BindingSync BindProperties(string modelPropertyName, string viewPropertyName, SyncDirection direction, Type syncType)
		{
			BindingSync sync = (BindingSync) Activator.CreateInstance(syncType);
			sync.Bind(_model, modelPropertyName, _view, viewPropertyName,
				(direction & SyncDirection.ModelToView) != 0, (direction & SyncDirection.ViewToModel) != 0);
			_bindingSyncs.Add(sync);
			return sync;
		}
		#endregion

		#region Event Routines

		/// <summary>
		/// Subclasses should override this method to update the View when the Model
		/// has been updated.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected virtual void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Subclasses should override this method to update the Model when the View
		/// has been updated.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected virtual void View_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Empty by default; subclasses override it to react to list changes on the model.
		/// </summary>
		protected virtual void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Empty by default; the view-side counterpart of Model_ListChanged.
		/// </summary>
		protected virtual void View_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}
		#endregion

	}
}
