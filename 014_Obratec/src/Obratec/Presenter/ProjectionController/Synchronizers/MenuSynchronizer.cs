using System;
using Obratec.CoreLaser.Projection.Projection2D.Controls;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for MenuSynchronizer.
	/// </summary>
	public class MenuSynchronizer : SynchronizerBase
	{
		#region Constructors
		public MenuSynchronizer(IMenu2D modelMenu, IMenu2D controlMenu)
			: base(modelMenu, controlMenu)
		{
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Returns null, so callers must check for null before using the model-side menu.
		/// </summary>
		public IMenu2D ModelMenu
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null, like ModelMenu; callers must handle a null control-side menu.
		/// </summary>
		public IMenu2D ControlMenu
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Overrides the base list-change hook with an empty body, so model list changes cause no
		/// menu update here.
		/// </summary>
		protected override void Model_ListChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		#endregion
	}
}
