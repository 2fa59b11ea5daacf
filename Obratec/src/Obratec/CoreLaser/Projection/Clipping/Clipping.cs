using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Projection.Projection3D;

namespace Obratec.CoreLaser.Projection.Clipping
{
	/// <summary>
	/// Decides which points may be drawn.
	/// </summary>
	public interface IClipper
	{
		bool Contains(ICoord3D point);
	}

	/// <summary>
	/// A plane through Origin; points on the side Normal points to are kept.
	/// </summary>
	[Serializable]
	public class ClippingPlane
	{
		Coord3D origin = new Coord3D();
		Coord3D normal = new Coord3D(0, 0, 1);

		public ClippingPlane()
		{
		}

		/// <summary>
		/// The plane through the first three points, facing the side from which they run
		/// counterclockwise.
		/// </summary>
		public ClippingPlane(Coord3D[] points)
		{
			origin = new Coord3D(points[0]);
			normal = (points[1] - points[0]) ^ (points[2] - points[0]);
			normal.Normalize();
		}

		public virtual Coord3D Origin
		{
			get { return origin; }
			set { origin = value; }
		}

		public virtual Coord3D Normal
		{
			get { return normal; }
			set { normal = value; }
		}

		public bool Contains(ICoord3D point)
		{
			Coord3D d = new Coord3D(point) - Origin;
			return d.X * Normal.X + d.Y * Normal.Y + d.Z * Normal.Z >= 0;
		}
	}

	/// <summary>
	/// Planes that together bound a region: a point is inside when every plane keeps it.
	/// </summary>
	[Serializable]
	public class ClippingBoundary : CollectionBase, ICloneable
	{
		public ClippingPlane this[int index]
		{
			get { return List[index] as ClippingPlane; }
		}

		public virtual int Add(ClippingPlane plane)
		{
			return List.Add(plane);
		}

		public virtual void Remove(ClippingPlane plane)
		{
			List.Remove(plane);
		}

		public bool Contains(ICoord3D point)
		{
			foreach (ClippingPlane plane in List)
			{
				if (!plane.Contains(point))
					return false;
			}
			return true;
		}

		public virtual object Clone()
		{
			ClippingBoundary copy = new ClippingBoundary();
			foreach (ClippingPlane plane in List)
				copy.Add(plane);
			return copy;
		}
	}

	/// <summary>
	/// A boundary the user set, in tool coordinates.
	/// </summary>
	[Serializable]
	public class ManualClipper : IClipper
	{
		ClippingBoundary	boundary;
		string				clipperID	= "Manual";

		public ManualClipper() : this(new ClippingBoundary())
		{
		}

		public ManualClipper(ClippingBoundary boundary)
		{
			this.boundary = boundary;
		}

		public ClippingBoundary Boundary
		{
			get { return boundary; }
		}

		public virtual string ClipperID
		{
			get { return clipperID; }
			set { clipperID = value; }
		}

		public bool Contains(ICoord3D point)
		{
			return boundary.Contains(point);
		}
	}

	/// <summary>
	/// The boundary of the frame a laser is mounted on.
	/// </summary>
	[Serializable]
	public class FrameClipper : IClipper
	{
		ClippingBoundary boundary = new ClippingBoundary();

		public ClippingBoundary Boundary
		{
			get { return boundary; }
		}

		public bool Contains(ICoord3D point)
		{
			return boundary.Contains(point);
		}
	}

	/// <summary>
	/// What a laser can reach: in front of it and inside its galvo travel. OuterCone is the same
	/// region as four planes through the laser, each with its origin at a corner of the travel
	/// 10 feet out.
	/// </summary>
	public class GalvoLimitClipper : IClipper
	{
		ILaser3D laser;

		public GalvoLimitClipper(ILaser3D laser)
		{
			this.laser = laser;
		}

		ILaserModel Model
		{
			get
			{
				Laser3D laser3D = laser as Laser3D;
				return laser3D != null ? laser3D.ProjectionModel : laser.Model;
			}
		}

		public bool Contains(ICoord3D point)
		{
			ILaserModel model	= Model;
			ILaser2D	laser2D	= laser.Laser2D;
			Coord2D		galvo	= model.ToolToGalvo(point);
			return model.ToolToLaser(point).Z > 0
				&& galvo.X >= laser2D.GalvoX.MinimumPosition && galvo.X <= laser2D.GalvoX.MaximumPosition
				&& galvo.Y >= laser2D.GalvoY.MinimumPosition && galvo.Y <= laser2D.GalvoY.MaximumPosition;
		}

		public ClippingBoundary OuterCone
		{
			get
			{
				ILaserModel model	= Model;
				ILaser2D	laser2D	= laser.Laser2D;
				Transform	pose	= new Transform(model.Location, model.Orientation);
				ICoord2D[]	corners	= new ICoord2D[] {
					new Coord2D(laser2D.GalvoX.MinimumPosition, laser2D.GalvoY.MinimumPosition),
					new Coord2D(laser2D.GalvoX.MaximumPosition, laser2D.GalvoY.MinimumPosition),
					new Coord2D(laser2D.GalvoX.MaximumPosition, laser2D.GalvoY.MaximumPosition),
					new Coord2D(laser2D.GalvoX.MinimumPosition, laser2D.GalvoY.MaximumPosition)};
				Coord3D[] points = new Coord3D[4];
				for (int i = 0; i < 4; i++)
					points[i] = pose.TransformPoint(LaserModel.GalvoToDirection(corners[i], model.LaserParameters) * 10.0);
				ClippingBoundary cone = new ClippingBoundary();
				for (int i = 0; i < 4; i++)
				{
					ClippingPlane plane = new ClippingPlane(new Coord3D[] {points[i], pose.Translation, points[(i + 1) % 4]});
					if (!plane.Contains(pose.TransformPoint(new Coord3D(0, 0, 10))))
						plane.Normal = plane.Normal * -1.0;
					plane.Origin = points[i];
					cone.Add(plane);
				}
				return cone;
			}
		}
	}

	/// <summary>
	/// All the clipping of one laser: its galvo limits, its frame's boundary when it has one and
	/// the manual boundaries. A point (user coordinates) is drawn when all of them keep it.
	/// </summary>
	[Serializable]
	public class ClipperSet : IClipper
	{
		[NonSerialized]
		ILaser3D		laser;
		FrameClipper	frameClipper;
		ArrayList		manualClippers	= new ArrayList();

		public ClipperSet()
		{
		}

		public ClipperSet(ILaser3D laser)
		{
			this.laser = laser;
		}

		public ILaser3D Laser
		{
			get { return laser; }
		}

		public FrameClipper FrameClipper
		{
			get { return frameClipper; }
			set { frameClipper = value; }
		}

		public void AddManualClippers(ManualClipper[] clippers, bool replace)
		{
			if (replace)
				manualClippers.Clear();
			manualClippers.AddRange(clippers);
		}

		public bool Contains(ICoord3D point)
		{
			if (laser == null)
				return true;
			Laser3D	laser3D	= laser as Laser3D;
			Coord3D	tool	= laser3D != null ? laser3D.UserToTool.TransformPoint(point) : new Coord3D(point);
			if (!new GalvoLimitClipper(laser).Contains(tool))
				return false;
			if (frameClipper != null && frameClipper.Boundary.Count > 0 && !frameClipper.Contains(tool))
				return false;
			foreach (ManualClipper clipper in manualClippers)
			{
				if (!clipper.Contains(tool))
					return false;
			}
			return true;
		}
	}
}
