using System;

using Obratec.Application.LaserEdge.ToolStation;
using Obratec.CoreLaser.Projection.Projection3D.Targets;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Obratec.SimpleGraphics3D;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for ToolSynchronizer.
	/// </summary>
	public class ToolSynchronizer : SynchronizerBase
	{
		#region Constructors
		public ToolSynchronizer(IBindingSource tool, IBindingSource view)
			: base(tool, view)
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Overridable so subclasses can recompute the tool's coordinate system.
		/// </summary>
		protected virtual void UpdateCoordinateSystem()
		{
		}
		#endregion

		#region Event Routines
		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Reacts to view list changes; the body is empty.
		/// </summary>
		protected override void View_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}
		#endregion
	}
}
