using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Projection.Projection3D
{
	/// <summary>
	/// A 3-D point (feet) of a polygon.
	/// </summary>
	[Serializable]
	public class Point3D : Coord3D
	{
		public Point3D(ICoord3D point) : base(point)
		{
		}

		public Point3D(NormalPoint3D point) : base(point)
		{
		}
	}

	/// <summary>
	/// A 3-D point with the normal of the surface it lies on.
	/// </summary>
	[Serializable]
	public class NormalPoint3D : Coord3D, INormalPoint3D
	{
		Coord3D normal;

		public NormalPoint3D(ICoord3D point) : this(point, new Coord3D(0, 0, 1))
		{
		}

		public NormalPoint3D(ICoord3D point, ICoord3D normal) : base(point)
		{
			this.normal = new Coord3D(normal);
		}

		public Coord3D Normal
		{
			get { return normal; }
		}
	}

	/// <summary>
	/// A 3-D polyline the beam follows.
	/// </summary>
	[Serializable]
	public class Polygon3D : IPolygon3D, IEnumerable
	{
		Coord3D[] points;

		public Polygon3D(INormalPoint3D[] points)
		{
			this.points = new Coord3D[points.Length];
			for (int i = 0; i < points.Length; i++)
				this.points[i] = new Coord3D((ICoord3D) points[i]);
		}

		public Polygon3D(Point3D[] points)
		{
			this.points = new Coord3D[points.Length];
			for (int i = 0; i < points.Length; i++)
				this.points[i] = new Coord3D(points[i]);
		}

		public Coord3D[] Points
		{
			get { return points; }
		}

		public IEnumerator GetEnumerator()
		{
			return points.GetEnumerator();
		}
	}

	/// <summary>
	/// Polygons projected together; ErrorTolerance (feet) is how far the drawing may depart from
	/// them.
	/// </summary>
	[Serializable]
	public class Object3D : IObject3D
	{
		ArrayList	polygons;
		double		errorTolerance;

		public Object3D(IPolygon3D[] polygons)
		{
			this.polygons = new ArrayList(polygons);
		}

		/// <summary>
		/// The polygons drawn now.
		/// </summary>
		protected virtual IList Polygons
		{
			get { return polygons; }
		}

		public int Count
		{
			get { return Polygons.Count; }
		}

		public IPolygon3D this[int index]
		{
			get { return Polygons[index] as IPolygon3D; }
		}

		public double ErrorTolerance
		{
			get { return errorTolerance; }
			set { errorTolerance = value; }
		}

		public IEnumerator GetEnumerator()
		{
			return Polygons.GetEnumerator();
		}
	}

	/// <summary>
	/// 3-D objects to project. Changes between BeginUpdate and EndUpdate are reported once, at
	/// the last EndUpdate. Dispose raises Disposed, so the laser drawing the list drops it.
	/// </summary>
	public class DisplayList3D : BindingList, IDisplayList3D
	{
		int		updateCount;
		bool	changed;

		public event EventHandler Disposed;

		public void BeginUpdate()
		{
			lock (SyncRoot)
				updateCount++;
		}

		public void EndUpdate()
		{
			bool raise;
			lock (SyncRoot)
			{
				if (updateCount > 0)
					updateCount--;
				raise = updateCount == 0 && changed;
				if (raise)
					changed = false;
			}
			if (raise)
				base.RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
		}

		public void AddRange(IObject3D[] items)
		{
			base.AddRange(items);
		}

		protected override void RaiseListChangedEvent(EventArgs arguments)
		{
			lock (SyncRoot)
			{
				if (updateCount > 0)
				{
					changed = true;
					return;
				}
			}
			base.RaiseListChangedEvent(arguments);
		}

		public void Dispose()
		{
			if (Disposed != null)
				Disposed(this, EventArgs.Empty);
		}
	}
}
