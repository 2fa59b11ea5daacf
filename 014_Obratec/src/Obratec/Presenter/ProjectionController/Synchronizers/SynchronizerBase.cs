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
		/// Takes the model and view binding sources the synchronizer pairs, but this body stores
		/// neither, so Model and View stay null.
		/// </summary>
		protected SynchronizerBase(IBindingSource model, IBindingSource view)
		{
		}

		#endregion

		#region Dispose Routines

		/// <summary>
		/// Public IDisposable entry; the virtual Dispose(bool) overload is the override point for
		/// subclasses.
		/// </summary>
		public void Dispose()
		{
		}

		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion

		#region Protected properties

		/// <summary>
		/// Returns null, so subclasses reading Model get no source back.
		/// </summary>
		protected IBindingSource Model
		{
			get
			{
				return null;
			}
		}

		protected IBindingSource View
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null instead of the list in _bindingSyncs.
		/// </summary>
		protected IList BindingSyncs
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Overload without a sync type; both overloads return null here, so callers must not
		/// dereference the result.
		/// </summary>
		protected BindingSync BindProperties(string modelPropertyName, string viewPropertyName, SyncDirection direction)
		{
			return null;
		}

		protected BindingSync BindProperties(string modelPropertyName, string viewPropertyName, SyncDirection direction, Type syncType)
		{
			return null;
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
