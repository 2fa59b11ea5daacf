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
			ResetList();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Paired with EndDisplayUpdate: the view list redraws once, at the end.
		/// </summary>
		public void BeginDisplayUpdate()
		{
			if (ViewList is IDisplayList3D)
				((IDisplayList3D)ViewList).BeginUpdate();
		}

		public void EndDisplayUpdate()
		{
			if (ViewList is IDisplayList3D)
				((IDisplayList3D)ViewList).EndUpdate();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The projected data of the model, in its units.
		/// </summary>
		public IProjectedData ModelList
		{
			get
			{
				return (IProjectedData)Model;
			}
		}

		/// <summary>
		/// The list the lasers project, in feet.
		/// </summary>
		public IBindingList ViewList
		{
			get
			{
				return (IBindingList)View;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Virtual so subclasses can supply scaling; this version gives the object in feet, the
		/// view's unit, from the model's units.
		/// </summary>
		protected virtual IObject3D ScaleObject(IObject3D sourceObject)
		{
			double scale = Obratec.Application.LaserEdge.UnitConverter.ToFeet(1.0, ModelList.Units);
			if (scale == 1.0)
				return sourceObject;
			IPolygon3D[] polygons = new IPolygon3D[sourceObject.Count];
			for (int i = 0; i < polygons.Length; i++)
			{
				System.Collections.ArrayList points = new System.Collections.ArrayList();
				foreach (ICoord3D point in (System.Collections.IEnumerable)sourceObject[i])
					points.Add(new Obratec.CoreLaser.Projection.Projection3D.Point3D(new Coord3D(point) * scale));
				polygons[i] = new Obratec.CoreLaser.Projection.Projection3D.Polygon3D((Obratec.CoreLaser.Projection.Projection3D.Point3D[])points.ToArray(typeof(Obratec.CoreLaser.Projection.Projection3D.Point3D)));
			}
			Obratec.CoreLaser.Projection.Projection3D.Object3D scaled = new Obratec.CoreLaser.Projection.Projection3D.Object3D(polygons);
			if (sourceObject is Obratec.CoreLaser.Projection.Projection3D.Object3D)
				scaled.ErrorTolerance = ((Obratec.CoreLaser.Projection.Projection3D.Object3D)sourceObject).ErrorTolerance * scale;
			return scaled;
		}

		protected override void Model_PropertyChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath == "Units")
				ResetList();
		}

		protected override void Model_ListChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath == "")
				ResetList();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The view list takes every model object again, scaled.
		/// </summary>
		private void ResetList()
		{
			BeginDisplayUpdate();
			try
			{
				ViewList.Clear();
				foreach (IObject3D item in ModelList)
					ViewList.Add(ScaleObject(item));
			}
			finally
			{
				EndDisplayUpdate();
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
