using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Projection.Projection2D;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Projection.Projection3D
{
	public delegate void FocusedEventHandler(object sender, FocusedEventArgs e);

	/// <summary>
	/// The beam focus went onto drawn objects (FocusOn) or off them; Objects holds the tool
	/// points (feet) focused on.
	/// </summary>
	public class FocusedEventArgs : EventArgs
	{
		bool		focusOn;
		object[]	objects;

		public FocusedEventArgs(bool focusOn, object[] objects)
		{
			this.focusOn	= focusOn;
			this.objects	= objects;
		}

		public bool FocusOn
		{
			get { return focusOn; }
		}

		public object[] Objects
		{
			get { return objects; }
		}
	}

	/// <summary>
	/// Turns the 3-D display lists of a laser into the galvo polylines its 2-D laser draws. Points
	/// outside the galvo travel or behind the laser break a polyline. When the laser has beam
	/// autofocus, each build that draws something raises Focused with the drawn points.
	/// </summary>
	public class DisplayListBuilder3D : IDisposable
	{
		Laser3D			laser;
		ArrayList		lists	= new ArrayList();
		DisplayList2D	output;

		public event FocusedEventHandler Focused;

		public DisplayListBuilder3D(Laser3D laser)
		{
			this.laser	= laser;
			output		= laser.Laser2D.GetDisplayList() as DisplayList2D;
		}

		public IDisplayList3D CreateDisplayList()
		{
			DisplayList3D list = new DisplayList3D();
			list.ListChanged	+= new ChangedEventHandler(List_Changed);
			list.Disposed		+= new EventHandler(List_Disposed);
			lock (lists)
				lists.Add(list);
			return list;
		}

		void List_Changed(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			Build();
		}

		void List_Disposed(object sender, EventArgs e)
		{
			DisplayList3D list = (DisplayList3D) sender;
			list.ListChanged	-= new ChangedEventHandler(List_Changed);
			list.Disposed		-= new EventHandler(List_Disposed);
			lock (lists)
				lists.Remove(list);
			Build();
		}

		public void Build()
		{
			ArrayList	drawn	= new ArrayList();
			ArrayList	focused	= new ArrayList();
			ILaserModel	model	= laser.ProjectionModel;
			if (!laser.Paused && model.Valid)
			{
				object[] current;
				lock (lists)
					current = lists.ToArray();
				foreach (DisplayList3D list in current)
				{
					foreach (IObject3D item in new ArrayList(list))
					{
						ArrayList polygons = new ArrayList();
						foreach (IPolygon3D polygon in item)
							AddPolylines(polygons, (Polygon3D) polygon, model, focused);
						if (polygons.Count > 0)
							drawn.Add(new Object2D(polygons.ToArray(typeof(IPolygon2D)) as IPolygon2D[]));
					}
				}
			}
			output.Replace(drawn);
			if (Focused != null && focused.Count > 0 && laser.Laser2D.BeamAutoFocuser.HasBeamAutoFocus)
				Focused(this, new FocusedEventArgs(true, focused.ToArray()));
		}

		void AddPolylines(ArrayList polygons, Polygon3D polygon, ILaserModel model, ArrayList focused)
		{
			ArrayList run = new ArrayList();
			foreach (Coord3D point in polygon.Points)
			{
				Coord3D tool = laser.UserToTool.TransformPoint(point);
				Coord2D galvo = model.ToolToGalvo(tool);
				if (model.ToolToLaser(tool).Z > 0 && Inside(galvo))
				{
					run.Add(galvo);
					focused.Add(tool);
				}
				else
				{
					EndRun(polygons, run);
					run = new ArrayList();
				}
			}
			EndRun(polygons, run);
		}

		static void EndRun(ArrayList polygons, ArrayList run)
		{
			if (run.Count > 0)
				polygons.Add(new Polygon2D(run.ToArray(typeof(ICoord2D)) as ICoord2D[]));
		}

		/// <summary>
		/// Within the galvo travel, to half a count.
		/// </summary>
		bool Inside(ICoord2D galvo)
		{
			return galvo.X > laser.Laser2D.GalvoX.MinimumPosition - 0.5 && galvo.X < laser.Laser2D.GalvoX.MaximumPosition + 0.5
				&& galvo.Y > laser.Laser2D.GalvoY.MinimumPosition - 0.5 && galvo.Y < laser.Laser2D.GalvoY.MaximumPosition + 0.5;
		}

		public void Dispose()
		{
			output.Dispose();
		}
	}
}
