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
			_selectedShim = new EventHandler(ControlMenu_Selected);
			controlMenu.Selected += _selectedShim;
			Model_ListChanged(modelMenu, "", EventArgs.Empty);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// The model-side menu.
		/// </summary>
		public IMenu2D ModelMenu
		{
			get
			{
				return (IMenu2D)Model;
			}
		}

		/// <summary>
		/// The menu the laser projects.
		/// </summary>
		public IMenu2D ControlMenu
		{
			get
			{
				return (IMenu2D)View;
			}
		}

		#endregion

		private EventHandler _selectedShim;

		/// <summary>
		/// An icon the laser saw picked is picked on the model menu too.
		/// </summary>
		private void ControlMenu_Selected(object sender, EventArgs e)
		{
			Menu2D model = ModelMenu as Menu2D;
			if (model != null)
				model.Select(ControlMenu.SelectedIconName);
		}

		protected override void Dispose(bool disposing)
		{
			ControlMenu.Selected -= _selectedShim;
			base.Dispose(disposing);
		}

		#region Protected Methods

		/// <summary>
		/// The control menu shows the model menu's place and the icons it does not show yet.
		/// </summary>
		protected override void Model_ListChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs e)
		{
			Menu2D model = ModelMenu as Menu2D;
			Menu2D control = ControlMenu as Menu2D;
			if (model == null || control == null)
				return;
			control.Origin = model.Origin;
			System.Collections.ArrayList added = new System.Collections.ArrayList();
			for (int i = control.Count; i < model.Count; i++)
				added.Add(model[i]);
			control.AddRange((Icon2D[])added.ToArray(typeof(Icon2D)));
		}

		#endregion
	}
}
