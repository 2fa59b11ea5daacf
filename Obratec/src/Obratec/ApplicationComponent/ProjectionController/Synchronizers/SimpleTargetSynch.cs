/*
 * Keeps a model laser target and its view target in step. A GalvoLocation or State change on
 * either side is copied to the other. A Locating event from a model that is a LaserTarget makes
 * the view target locate. The base class receives both targets and routes their property changes
 * to the two overrides. The constructor subscribes the Locating handler, and Dispose removes it
 * through the same stored delegate.
 */
using System;
using Obratec.Application.LaserEdge;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Resources;
using Obratec.Core;

namespace Obratec.ApplicationComponent.ProjectionController.Synchronizers
{
	class SimpleTargetSynch : SynchronizerBase
	{
		public SimpleTargetSynch(IBindingSource modelTarget, IBindingSource viewTarget)
			: base(modelTarget, viewTarget)
		{
			// The delegate is kept in a field so Dispose can unsubscribe the very same handler.
			_locatingShim = new EventHandler(ModelTarget_Locating);
			if (modelTarget is Obratec.Application.LaserEdge.ToolPerspective.LaserTarget)
				((Obratec.Application.LaserEdge.ToolPerspective.LaserTarget)modelTarget).Locating += _locatingShim;
		}

		private EventHandler _locatingShim;
		private bool _synchronizing;

		/// <summary>
		/// Handles the Locating event of the model target: the view target is located.
		/// </summary>
		private void ModelTarget_Locating(object sender, EventArgs e)
		{
			((Obratec.CoreLaser.Targets.ILaserTarget)View).Locate();
		}

		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			Copy(Model, View, propertyPath);
		}

		protected override void View_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			Copy(View, Model, propertyPath);
		}

		/// <summary>
		/// A galvo location or state changed on one side is set on the other.
		/// </summary>
		private void Copy(IBindingSource from, IBindingSource to, string propertyPath)
		{
			// The flag stops an echo: if setting the other side raises a change that comes back
			// here during the copy, it is dropped. For example, a model GalvoLocation change sets
			// the view's, and the view's notice returns without copying back.
			if (_synchronizing || (propertyPath != "GalvoLocation" && propertyPath != "State"))
				return;
			_synchronizing = true;
			try
			{
				to[propertyPath] = from[propertyPath];
			}
			finally
			{
				// Cleared in finally, so a setter that throws does not block later copies.
				_synchronizing = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (Model is Obratec.Application.LaserEdge.ToolPerspective.LaserTarget)
				((Obratec.Application.LaserEdge.ToolPerspective.LaserTarget)Model).Locating -= _locatingShim;
			base.Dispose(disposing);
		}

	}
	
}
