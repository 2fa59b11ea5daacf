using System;
using Obratec.Application.LaserEdge.Synchronization;
using Obratec.Application.LaserEdge.ProjectedData;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.CoreLaser.Projection;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for ProjectionSynchronizer.
	/// </summary>
	public class ProjectionSynchronizer : SynchronizerBase
	{
		#region Constructors
		public ProjectionSynchronizer(IProjectedData modelList, IBindingList viewList)
			: base(modelList, viewList)
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Paired with EndDisplayUpdate; neither body does any work here, so the pairing has no
		/// effect on the display.
		/// </summary>
		public void BeginDisplayUpdate()
		{
		}

		public void EndDisplayUpdate()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Returns null; callers must not assume a projected-data list is present.
		/// </summary>
		public IProjectedData ModelList
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null, so any binding against this view list has to handle a null source.
		/// </summary>
		public IBindingList ViewList
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Virtual so subclasses can supply scaling; this version returns null rather than the
		/// source object.
		/// </summary>
		protected virtual IObject3D ScaleObject(IObject3D sourceObject)
		{
			return null;
		}

		protected override void Model_PropertyChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		protected override void Model_ListChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		#endregion

		#region Private Methods

		private void ResetList()
		{
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
		}
	}
}
