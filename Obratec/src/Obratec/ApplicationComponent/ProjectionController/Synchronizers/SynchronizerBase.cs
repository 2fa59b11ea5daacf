using Obratec.DataBinding;

namespace Obratec.ApplicationComponent.ProjectionController.Synchronizers
{
	/// <summary>
	/// The synchronizer base under this namespace's name.
	/// </summary>
	public abstract class SynchronizerBase : Obratec.Presenter.ProjectionController.Synchronizers.SynchronizerBase
	{
		protected SynchronizerBase(IBindingSource model, IBindingSource view) : base(model, view)
		{
		}
	}
}
