using System;
using Obratec.Application.LaserEdge;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Resources;
using Obratec.Core;

namespace Obratec.ApplicationComponent.ProjectionController.Synchronizers
{
	/// <summary>
	/// Keeps a target in step between model and view in both directions.
	/// </summary>
	class SimpleTargetSynch : SynchronizerBase
	{
		public SimpleTargetSynch(IBindingSource modelTarget, IBindingSource viewTarget)
			: base(modelTarget, viewTarget)
		{
		}

		/// <summary>
		/// Handles the Locating event of the model target.
		/// </summary>
		private void ModelTarget_Locating(object sender, EventArgs e)
		{
		}

		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		protected override void View_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Must unhook the model and view handlers so they do not keep the objects alive.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		}

	}
	
}
