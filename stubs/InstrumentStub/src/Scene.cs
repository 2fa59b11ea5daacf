// Stand-in for the laser radar instrument (see InstrumentServer.cs): the simulated scene the
// beam measures, in the instrument frame (metres; az = el = 0 looks along +z, x = -r·cos(el)·sin(az),
// y = r·sin(el), z = r·cos(el)·cos(az), the convention of AzElRange).
using System;
using System.Collections.Generic;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.Stubs.Instrument
{
	/// <summary>
	/// A small vector type for the ray casting.
	/// </summary>
	public struct V3
	{
		public double X, Y, Z;

		public V3(double x, double y, double z) { X = x; Y = y; Z = z; }

		public static V3 operator +(V3 a, V3 b) { return new V3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static V3 operator -(V3 a, V3 b) { return new V3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static V3 operator *(V3 a, double d) { return new V3(a.X * d, a.Y * d, a.Z * d); }
		public double Dot(V3 b) { return X * b.X + Y * b.Y + Z * b.Z; }
		public double Length { get { return Math.Sqrt(Dot(this)); } }
		public V3 Unit { get { return this * (1.0 / Length); } }

		public static V3 Dir(double az, double el)
		{
			return new V3(-Math.Cos(el) * Math.Sin(az), Math.Sin(el), Math.Cos(el) * Math.Cos(az));
		}

		public static V3 From(AzElRange aer)
		{
			AsiPoint3D p = aer.ToAsiPoint3D();
			return new V3(p.X, p.Y, p.Z);
		}

		/// <summary>
		/// The point as az/el/range as the beam at elevation sightEl sees it: in back sight (head
		/// flipped) beyond +-90 degrees, below -90 as the targets move there (el -pi - e), above
		/// +90 as AzElRange.Flip gives it (pi - e).
		/// </summary>
		public AzElRange ToAer(double sightEl)
		{
			AzElRange aer = new AzElRange(new AsiPoint3D(X, Y, Z));
			if (Math.Abs(sightEl) <= Math.PI / 2) return aer;
			aer = aer.Flip();
			if (sightEl < 0) aer.El -= 2 * Math.PI;
			return aer;
		}
	}

	/// <summary>
	/// Where a ray meets the scene.
	/// </summary>
	public class Hit
	{
		public V3 Point;
		public V3 Normal;
		public double Distance;
		public object Surface;
	}

	public class Sphere
	{
		public V3 Center;
		public double Radius;
	}

	/// <summary>
	/// A plate: its front face is a square of half size HalfSize around Point, facing Normal,
	/// and it is Thickness deep. Its holes (centre on the front face) are bored through it along
	/// the normal.
	/// </summary>
	public class Wall
	{
		public V3 Point;
		public V3 Normal;
		public double HalfSize;
		public double Thickness;
		public List<Sphere> Holes = new List<Sphere>();
	}

	/// <summary>
	/// A three-plane corner target: its corner and the angles of its frame.
	/// </summary>
	public class Trihedral
	{
		public V3 Corner;
		public double Alpha, Beta, Gamma;
	}

	/// <summary>
	/// The scene: a 10 mm plate 5 m ahead with a 30 mm hole bored through it, seen 17 degrees
	/// off its normal so that the bore wall shows, and nothing behind it; five tooling balls and a
	/// trihedral in front of it.
	/// </summary>
	public class Scene
	{
		public List<Wall> Walls = new List<Wall>();
		public List<Sphere> Balls = new List<Sphere>();
		public List<Trihedral> Trihedrals = new List<Trihedral>();

		public static Scene CreateDefault()
		{
			Scene s = new Scene();
			Wall front = new Wall { Point = new V3(0, 0, 5.0), Normal = new V3(0, 0, -1), HalfSize = 3.0, Thickness = 0.01 };
			front.Holes.Add(new Sphere { Center = new V3(1.5, -0.1, 5.0), Radius = 0.015 });
			s.Walls.Add(front);
			s.Balls.Add(new Sphere { Center = new V3(-0.4, 0.1, 4.0), Radius = 0.0127 });
			s.Balls.Add(new Sphere { Center = new V3(0.3, 0.3, 4.2), Radius = 0.0127 });
			s.Balls.Add(new Sphere { Center = new V3(-0.1, -0.4, 4.4), Radius = 0.0127 });
			// The MCM target needs more than 8 front and back readings: five balls.
			s.Balls.Add(new Sphere { Center = new V3(0.5, -0.3, 4.3), Radius = 0.0127 });
			s.Balls.Add(new Sphere { Center = new V3(-0.6, -0.2, 4.5), Radius = 0.0127 });
			s.Trihedrals.Add(new Trihedral { Corner = new V3(0.0, 0.5, 4.6), Alpha = 0.1, Beta = -0.05, Gamma = 0.2 });
			return s;
		}

		/// <summary>
		/// The nearest surface along the ray from origin in direction dir (a unit vector).
		/// </summary>
		public Hit Cast(V3 origin, V3 dir)
		{
			Hit best = null;
			foreach (Sphere b in Balls)
			{
				V3 oc = origin - b.Center;
				double p = oc.Dot(dir);
				double disc = p * p - (oc.Dot(oc) - b.Radius * b.Radius);
				if (disc < 0) continue;
				double t = -p - Math.Sqrt(disc);
				if (t > 1e-9 && (best == null || t < best.Distance))
				{
					V3 pt = origin + dir * t;
					best = new Hit { Point = pt, Normal = (pt - b.Center).Unit, Distance = t, Surface = b };
				}
			}
			foreach (Wall w in Walls)
			{
				double den = dir.Dot(w.Normal);
				if (Math.Abs(den) < 1e-12) continue;
				double t = (w.Point - origin).Dot(w.Normal) / den;
				if (t <= 1e-9 || (best != null && t >= best.Distance)) continue;
				V3 pt = origin + dir * t;
				V3 d = pt - w.Point;
				if (Math.Abs(d.X) > w.HalfSize || Math.Abs(d.Y) > w.HalfSize) continue;
				Sphere hole = w.Holes.Find(h => (pt - h.Center).Length < h.Radius);
				if (hole == null)
				{
					best = new Hit { Point = pt, Normal = w.Normal, Distance = t, Surface = w };
					continue;
				}
				Hit bore = CastBore(origin, dir, w, hole);
				if (bore != null && (best == null || bore.Distance < best.Distance)) best = bore;
			}
			return best;
		}

		/// <summary>
		/// A ray that entered a hole: where it meets the bore wall before the back face, or null
		/// when it passes through.
		/// </summary>
		private static Hit CastBore(V3 origin, V3 dir, Wall w, Sphere hole)
		{
			V3 oc = origin - hole.Center;
			V3 op = oc - w.Normal * oc.Dot(w.Normal);
			V3 dp = dir - w.Normal * dir.Dot(w.Normal);
			double a = dp.Dot(dp), b = op.Dot(dp), c = op.Dot(op) - hole.Radius * hole.Radius;
			if (a < 1e-18 || b * b - a * c < 0) return null;
			double t = (-b + Math.Sqrt(b * b - a * c)) / a;
			V3 pt = origin + dir * t;
			double depth = -(pt - hole.Center).Dot(w.Normal);
			if (depth <= 0 || depth > w.Thickness) return null;
			V3 axis = hole.Center - w.Normal * depth;
			return new Hit { Point = pt, Normal = (axis - pt).Unit, Distance = t, Surface = hole };
		}

		/// <summary>
		/// Return quality (0..100) of a hit seen along dir: falls with the incidence angle.
		/// </summary>
		public static double Quality(Hit hit, V3 dir)
		{
			return hit == null ? 0.0 : 95.0 * Math.Sqrt(Math.Abs(hit.Normal.Dot(dir)));
		}

		/// <summary>
		/// Angle between the ray direction and the direction to a point.
		/// </summary>
		public static double AngleTo(V3 dir, V3 pt)
		{
			return Math.Acos(Math.Max(-1.0, Math.Min(1.0, dir.Dot(pt.Unit))));
		}
	}
}
