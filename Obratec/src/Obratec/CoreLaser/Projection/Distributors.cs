using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Projection3D.Controls;

namespace Obratec.CoreLaser.Projection
{
	/// <summary>
	/// Shares a display list out among lasers. The result maps each laser's serial number to the
	/// objects it draws (IObject3D[]); objects no laser can draw go under the empty key.
	/// </summary>
	public interface IDisplayDistributor
	{
		IDictionary Distribute(IDisplayList3D displayList, IClipper[] clippers);
	}

	/// <summary>
	/// Every laser draws the part of each object that lies in its reach.
	/// </summary>
	[Serializable]
	public class NormalDisplayDistributor : IDisplayDistributor
	{
		public IDictionary Distribute(IDisplayList3D displayList, IClipper[] clippers)
		{
			Hashtable lists = NewLists(clippers);
			foreach (IObject3D item in displayList)
			{
				bool drawn = false;
				foreach (IClipper clipper in clippers)
					drawn |= AddClipped(lists, clipper, item);
				if (!drawn)
					((ArrayList) lists[""]).Add(item);
			}
			return ToArrays(lists);
		}

		internal static Hashtable NewLists(IClipper[] clippers)
		{
			Hashtable lists = new Hashtable();
			lists[""] = new ArrayList();
			foreach (IClipper clipper in clippers)
				lists[Serial(clipper)] = new ArrayList();
			return lists;
		}

		internal static string Serial(IClipper clipper)
		{
			return ((ClipperSet) clipper).Laser.Laser2D.SerialNumber;
		}

		internal static IDictionary ToArrays(Hashtable lists)
		{
			Hashtable result = new Hashtable();
			foreach (DictionaryEntry entry in lists)
				result[entry.Key] = ((ArrayList) entry.Value).ToArray(typeof(IObject3D));
			return result;
		}

		internal static bool ContainsAll(IClipper clipper, IObject3D item)
		{
			foreach (IPolygon3D polygon in item)
				foreach (ICoord3D point in ((Polygon3D) polygon).Points)
					if (!clipper.Contains(point))
						return false;
			return true;
		}

		/// <summary>
		/// Where the edge from a point the clipper keeps to one it drops crosses its boundary.
		/// </summary>
		static Coord3D Crossing(IClipper clipper, Coord3D inside, Coord3D outside)
		{
			for (int i = 0; i < 40; i++)
			{
				Coord3D middle = (inside + outside) / 2;
				if (clipper.Contains(middle))
					inside = middle;
				else
					outside = middle;
			}
			return inside;
		}

		/// <summary>
		/// Adds the object, or the runs of its polygons the clipper keeps, cut where their edges
		/// cross the clipper's boundary, to the clipper's laser.
		/// </summary>
		internal static bool AddClipped(Hashtable lists, IClipper clipper, IObject3D item)
		{
			if (ContainsAll(clipper, item))
			{
				((ArrayList) lists[Serial(clipper)]).Add(item);
				return item.Count > 0;
			}
			ArrayList runs = new ArrayList();
			foreach (IPolygon3D polygon in item)
			{
				ArrayList run = new ArrayList();
				Coord3D[] points = ((Polygon3D) polygon).Points;
				for (int i = 0; i < points.Length; i++)
				{
					bool inside = clipper.Contains(points[i]);
					if (i > 0 && inside != clipper.Contains(points[i - 1]))
						run.Add(new Point3D(inside ? Crossing(clipper, points[i], points[i - 1]) : Crossing(clipper, points[i - 1], points[i])));
					if (inside)
					{
						run.Add(new Point3D(points[i]));
						continue;
					}
					if (run.Count > 1)
						runs.Add(new Polygon3D(run.ToArray(typeof(Point3D)) as Point3D[]));
					run = new ArrayList();
				}
				if (run.Count > 1)
					runs.Add(new Polygon3D(run.ToArray(typeof(Point3D)) as Point3D[]));
			}
			if (runs.Count == 0)
				return false;
			Object3D part = new Object3D(runs.ToArray(typeof(IPolygon3D)) as IPolygon3D[]);
			Object3D whole = item as Object3D;
			if (whole != null)
				part.ErrorTolerance = whole.ErrorTolerance;
			((ArrayList) lists[Serial(clipper)]).Add(part);
			return true;
		}
	}

	/// <summary>
	/// For lasers whose reach overlaps: each object is drawn whole by one laser, the first that
	/// reaches all of it (text, with DistributeTextByClosestLaser, by the nearest such laser).
	/// Objects no single laser reaches are shared out as by NormalDisplayDistributor.
	/// </summary>
	[Serializable]
	public class OverlappedDisplayDistributor : IDisplayDistributor
	{
		bool distributeTextByClosestLaser;

		public bool DistributeTextByClosestLaser
		{
			get { return distributeTextByClosestLaser; }
			set { distributeTextByClosestLaser = value; }
		}

		public IDictionary Distribute(IDisplayList3D displayList, IClipper[] clippers)
		{
			Hashtable lists = NormalDisplayDistributor.NewLists(clippers);
			foreach (IObject3D item in displayList)
			{
				IClipper chosen = null;
				double nearest = double.MaxValue;
				foreach (IClipper clipper in clippers)
				{
					if (!NormalDisplayDistributor.ContainsAll(clipper, item))
						continue;
					if (!(distributeTextByClosestLaser && item is TextIcon3D && item.Count > 0))
					{
						chosen = clipper;
						break;
					}
					double distance = (((Polygon3D) item[0]).Points[0] - ((ClipperSet) clipper).Laser.Model.Location).Magnitude;
					if (distance < nearest)
					{
						nearest = distance;
						chosen = clipper;
					}
				}
				if (chosen != null)
				{
					((ArrayList) lists[NormalDisplayDistributor.Serial(chosen)]).Add(item);
					continue;
				}
				bool drawn = false;
				foreach (IClipper clipper in clippers)
					drawn |= NormalDisplayDistributor.AddClipped(lists, clipper, item);
				if (!drawn)
					((ArrayList) lists[""]).Add(item);
			}
			return NormalDisplayDistributor.ToArrays(lists);
		}
	}
}
