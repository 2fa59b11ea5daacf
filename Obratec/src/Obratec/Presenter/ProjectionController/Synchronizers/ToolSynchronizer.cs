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
			UpdateCoordinateSystem();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Overridable so subclasses can recompute the tool's coordinate system: the lasers take
		/// tool coordinates as right-handed, so a left-handed tool's Z axis is turned round.
		/// </summary>
		protected virtual void UpdateCoordinateSystem()
		{
			Obratec.Application.LaserEdge.Tool.Tool tool = Model as Obratec.Application.LaserEdge.Tool.Tool;
			System.Collections.IList lasers = View as System.Collections.IList;
			if (tool == null || lasers == null)
				return;
			double z = tool.CoordinateSystem == Obratec.Application.LaserEdge.Tool.CoordinateSystem.LeftHanded ? -1 : 1;
			Obratec.Coordinates.ICoord3D[] direction = new Obratec.Coordinates.ICoord3D[] {new Obratec.Coordinates.Coord3D(1, 0, 0), new Obratec.Coordinates.Coord3D(0, 1, 0), new Obratec.Coordinates.Coord3D(0, 0, z)};
			foreach (object laser in lasers)
			{
				if (laser is Obratec.CoreLaser.Projection.Projection3D.ILaser3D)
					((Obratec.CoreLaser.Projection.Projection3D.ILaser3D)laser).SetUserToolTransform(direction, new Obratec.Coordinates.Coord3D());
			}
		}
		#endregion

		#region Event Routines
		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath == "CoordinateSystem")
				UpdateCoordinateSystem();
		}

		/// <summary>
		/// Reacts to view list changes: lasers added to the view take the tool's coordinate
		/// system.
		/// </summary>
		protected override void View_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath == "")
				UpdateCoordinateSystem();
		}
		#endregion
	}
}
