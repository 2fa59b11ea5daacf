using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Projection.Projection2D
{
	/// <summary>
	/// A point of a 2-D polygon, in galvo counts.
	/// </summary>
	[Serializable]
	public class Point2D : Coord2D
	{
		public Point2D(ICoord2D point) : base(point)
		{
		}
	}

	/// <summary>
	/// A polyline the beam follows, in galvo counts.
	/// </summary>
	[Serializable]
	public class Polygon2D : IPolygon2D
	{
		Coord2D[] points;

		public Polygon2D(ICoord2D[] points)
		{
			this.points = new Coord2D[points.Length];
			for (int i = 0; i < points.Length; i++)
				this.points[i] = new Coord2D(points[i]);
		}

		public Polygon2D(Point2D[] points) : this((ICoord2D[]) points)
		{
		}

		public Coord2D[] Points
		{
			get { return points; }
		}

		/// <summary>
		/// This polygon moved by an offset.
		/// </summary>
		public Polygon2D Offset(ICoord2D offset)
		{
			ICoord2D[] moved = new ICoord2D[points.Length];
			for (int i = 0; i < points.Length; i++)
				moved[i] = points[i] + offset;
			return new Polygon2D(moved);
		}
	}

	/// <summary>
	/// Polygons drawn together. With MonitorFocus the beam focus follows the object; ErrorTolerance
	/// is how far (counts) the drawing may depart from the polygons.
	/// </summary>
	[Serializable]
	public class Object2D : IObject2D, IEnumerable
	{
		protected ArrayList	polygons;
		bool				monitorFocus	= true;
		double				errorTolerance;

		public Object2D(IPolygon2D[] polygons)
		{
			this.polygons = new ArrayList(polygons);
		}

		public bool MonitorFocus
		{
			get { return monitorFocus; }
			set { monitorFocus = value; }
		}

		public double ErrorTolerance
		{
			get { return errorTolerance; }
			set { errorTolerance = value; }
		}

		public int Count
		{
			get { return polygons.Count; }
		}

		public virtual IEnumerator GetEnumerator()
		{
			return polygons.GetEnumerator();
		}
	}

	/// <summary>
	/// A 2-D display list of one laser: the laser draws its objects until the list is disposed.
	/// </summary>
	public class DisplayList2D : BindingList, IDisplayList2D, IDisposable
	{
		/// <summary>
		/// Raised by Dispose; the laser stops drawing the list.
		/// </summary>
		public event EventHandler Disposed;

		public void Add(IObject2D item)
		{
			base.Add(item);
		}

		public void AddRange(IObject2D[] items)
		{
			base.AddRange(items);
		}

		/// <summary>
		/// Puts the objects in place of the current ones, reported as one change.
		/// </summary>
		public void Replace(ICollection items)
		{
			InnerList.Clear();
			base.AddRange(items);
		}

		public void Dispose()
		{
			if (Disposed != null)
				Disposed(this, EventArgs.Empty);
		}
	}
}
