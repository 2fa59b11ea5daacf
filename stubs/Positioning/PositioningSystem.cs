// Stand-in for the positioning system (transmitters sweeping the room, monuments at known places,
// detectors on each tracked frame) as Obratec.Surveyor.FrameManager hears it. Five times a second
// it sends, for each frame, "FRAME name tx ty tz rx ry rz moving" (feet, radians, 0 or 1) in a UDP
// datagram to the announce address (the frame manager's multicast group and port; here
// 127.0.0.1). On the socket it sends from (127.0.0.1) it answers "STATUS name" with that frame's
// metrology tree, worked out from where the frame's detectors, the transmitters and the monuments
// are. A moved frame travels to its new place in five steps and is announced moving meanwhile; a
// dropped frame is no longer announced.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;

namespace PositioningStandIn
{
	/// <summary>
	/// The positioning system: its scene and the socket it announces and answers on.
	/// </summary>
	public class PositioningSystem
	{
		/// <summary>
		/// The scene used when none is given: inches and degrees.
		/// </summary>
		public const string DefaultScene =
			"TRANSMITTER T1 1 0 0 120 480\n" +
			"TRANSMITTER T2 1,2 240 0 120 480\n" +
			"TRANSMITTER T3 2 0 240 120 480\n" +
			"MONUMENT M1 120 0 0\n" +
			"MONUMENT M2 0 120 0\n" +
			"MONUMENT M3 600 600 0\n" +
			"FRAME TOOL 120 120 0 0 0 30\n" +
			"DETECTOR TOOL D1 12 12 0\n" +
			"DETECTOR TOOL D2 -12 12 0\n" +
			"DETECTOR TOOL D3 -12 -12 0\n" +
			"DETECTOR TOOL D4 12 -12 0\n" +
			"FRAME LASER 60 180 48 0 0 90\n" +
			"DETECTOR LASER D5 6 0 6\n" +
			"DETECTOR LASER D6 -6 0 6\n" +
			"DETECTOR LASER D7 0 6 6\n";

		const int Steps = 5;

		class Transmitter
		{
			public string	Name;
			public string	Groups;
			public Coord3D	Location;
			public double	Range;
		}

		class Frame
		{
			public string		Name;
			public Transform	Pose;
			public Transform	From;
			public Transform	To;
			public int			StepsLeft;
			public bool			Moving;
			public ArrayList	Detectors		= new ArrayList();	// string name, Coord3D offset, ...
		}

		ArrayList	transmitters	= new ArrayList();
		ArrayList	monuments		= new ArrayList();		// string name, Coord3D location, ...
		ArrayList	frames			= new ArrayList();
		UdpClient	socket;
		IPEndPoint	announceTo;
		Timer		timer;
		Thread		answerer;
		bool		stopped;

		public PositioningSystem() : this(DefaultScene)
		{
		}

		/// <summary>
		/// Reads a scene: lines "TRANSMITTER name groups x y z range", "MONUMENT name x y z",
		/// "FRAME name x y z rx ry rz" and "DETECTOR frame name dx dy dz" (inches, degrees; groups
		/// as 1,2). Other lines are skipped.
		/// </summary>
		public PositioningSystem(string scene)
		{
			foreach (string line in scene.Split('\n'))
			{
				string[] w = line.Trim().Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 7 && w[0] == "TRANSMITTER")
				{
					Transmitter t = new Transmitter();
					t.Name		= w[1];
					t.Groups	= w[2];
					t.Location	= Inches(w, 3);
					t.Range		= Number(w[6]) / 12;
					transmitters.Add(t);
				}
				else if (w.Length == 5 && w[0] == "MONUMENT")
				{
					monuments.Add(w[1]);
					monuments.Add(Inches(w, 2));
				}
				else if (w.Length == 8 && w[0] == "FRAME")
				{
					Frame f = new Frame();
					f.Name	= w[1];
					f.Pose	= Pose(w, 2);
					frames.Add(f);
				}
				else if (w.Length == 6 && w[0] == "DETECTOR" && Find(w[1]) != null)
				{
					Find(w[1]).Detectors.Add(w[2]);
					Find(w[1]).Detectors.Add(Inches(w, 3));
				}
			}
		}

		/// <summary>
		/// The port it announces from and answers on (127.0.0.1).
		/// </summary>
		public int Port
		{
			get { return ((IPEndPoint) socket.Client.LocalEndPoint).Port; }
		}

		public string[] FrameNames
		{
			get
			{
				lock (frames)
				{
					string[] names = new string[frames.Count];
					for (int i = 0; i < names.Length; i++)
						names[i] = ((Frame) frames[i]).Name;
					return names;
				}
			}
		}

		public void Start(IPEndPoint announceAddress)
		{
			announceTo	= announceAddress;
			socket		= new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			answerer	= new Thread(new ThreadStart(Answer));
			answerer.IsBackground = true;
			answerer.Start();
			timer		= new Timer(new TimerCallback(Announce), null, 0, 200);
		}

		public void Stop()
		{
			stopped = true;
			timer.Dispose();
			socket.Close();
		}

		/// <summary>
		/// Sends the frame to a new place (inches, degrees); it is announced moving on the way.
		/// </summary>
		public void Move(string name, double x, double y, double z, double rx, double ry, double rz)
		{
			lock (frames)
			{
				Frame f = Find(name);
				if (f == null)
					throw new ArgumentException("No frame " + name);
				f.From		= f.Pose;
				f.To		= Pose(x, y, z, rx, ry, rz);
				f.StepsLeft	= Steps;
			}
		}

		/// <summary>
		/// The frame leaves the system: it is announced no more.
		/// </summary>
		public void Drop(string name)
		{
			lock (frames)
				frames.Remove(Find(name));
		}

		Frame Find(string name)
		{
			foreach (Frame f in frames)
			{
				if (f.Name == name)
					return f;
			}
			return null;
		}

		void Announce(object state)
		{
			ArrayList messages = new ArrayList();
			lock (frames)
			{
				foreach (Frame f in frames)
				{
					f.Moving = f.StepsLeft > 0;
					if (f.Moving)
					{
						f.StepsLeft--;
						double k = 1.0 - (double) f.StepsLeft / Steps;
						f.Pose = new Transform(f.From.Translation + (f.To.Translation - f.From.Translation) * k, f.From.Rotation + (f.To.Rotation - f.From.Rotation) * k);
					}
					Coord3D t = f.Pose.Translation, r = f.Pose.Rotation;
					messages.Add(String.Format(CultureInfo.InvariantCulture, "FRAME {0} {1:R} {2:R} {3:R} {4:R} {5:R} {6:R} {7}", f.Name, t.X, t.Y, t.Z, r.X, r.Y, r.Z, f.Moving ? 1 : 0));
				}
			}
			foreach (string message in messages)
				Send(message, announceTo);
		}

		void Send(string message, IPEndPoint to)
		{
			byte[] data = Encoding.ASCII.GetBytes(message);
			try
			{
				socket.Send(data, data.Length, to);
			}
			catch (Exception)
			{
				// Nobody listening, or stopped.
			}
		}

		void Answer()
		{
			while (!stopped)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				string[] words;
				try
				{
					words = Encoding.ASCII.GetString(socket.Receive(ref from)).Trim().Split(' ');
				}
				catch (SocketException)
				{
					// A reply that could not be delivered, or the socket is closed.
					continue;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				if (words.Length == 2 && words[0] == "STATUS")
					Send(Status(words[1]), from);
			}
		}

		/// <summary>
		/// The metrology tree of the frame (feet): the frame with a ray from each transmitter to each
		/// of its detectors; each detector with each pair of transmitters, which places it where
		/// their rays cross when both see it; each transmitter with the monuments it sees.
		/// </summary>
		public string Status(string name)
		{
			StringBuilder rays = new StringBuilder(), detectors = new StringBuilder(), answer = new StringBuilder();
			int located = 0;
			lock (frames)
			{
				Frame f = Find(name);
				if (f == null)
					return "UNKNOWN " + name;
				for (int d = 0; d < f.Detectors.Count; d += 2)
				{
					string detector = (string) f.Detectors[d];
					Coord3D p = f.Pose.TransformPoint((Coord3D) f.Detectors[d + 1]);
					foreach (Transmitter t in transmitters)
					{
						double distance = (p - t.Location).Magnitude;
						rays.AppendFormat(CultureInfo.InvariantCulture, "RAY {0} {1} {2:R} {3}\n", detector, t.Name, distance, distance <= t.Range ? 1 : 0);
					}
					detectors.AppendFormat("DETECTOR {0}\n", detector);
					bool placed = false;
					for (int i = 0; i < transmitters.Count; i++)
					{
						for (int j = i + 1; j < transmitters.Count; j++)
						{
							Transmitter a = (Transmitter) transmitters[i], b = (Transmitter) transmitters[j];
							bool valid = (p - a.Location).Magnitude <= a.Range && (p - b.Location).Magnitude <= b.Range;
							Coord3D at = valid ? Cross(a.Location, Ray(a, p), b.Location, Ray(b, p)) : new Coord3D();
							detectors.AppendFormat(CultureInfo.InvariantCulture, "PAIR {0} {1} {2} {3:R} {4:R} {5:R}\n", a.Name, b.Name, valid ? 1 : 0, at.X, at.Y, at.Z);
							placed |= valid;
						}
					}
					if (placed)
						located++;
				}
			}
			// Three placed detectors fix the frame.
			answer.AppendFormat("STATUS {0}\nFRAME {0} {1}\n", name, located >= 3 ? 1 : 0).Append(rays).Append(detectors);
			foreach (Transmitter t in transmitters)
			{
				answer.AppendFormat("TRANSMITTER {0} {1}\n", t.Name, t.Groups);
				for (int m = 0; m < monuments.Count; m += 2)
				{
					double distance = ((Coord3D) monuments[m + 1] - t.Location).Magnitude;
					answer.AppendFormat(CultureInfo.InvariantCulture, "MONUMENT {0} {1:R} {2}\n", monuments[m], distance, distance <= t.Range ? 1 : 0);
				}
			}
			return answer.ToString();
		}

		/// <summary>
		/// The direction in which the transmitter sees the point, as its azimuth and elevation
		/// measure it (to 1e-5 radians).
		/// </summary>
		static Coord3D Ray(Transmitter t, Coord3D p)
		{
			Coord3D d = p - t.Location;
			double az = Math.Round(Math.Atan2(d.Y, d.X), 5);
			double el = Math.Round(Math.Atan2(d.Z, Math.Sqrt(d.X * d.X + d.Y * d.Y)), 5);
			return new Coord3D(Math.Cos(el) * Math.Cos(az), Math.Cos(el) * Math.Sin(az), Math.Sin(el));
		}

		/// <summary>
		/// The midpoint of the closest approach of two rays.
		/// </summary>
		static Coord3D Cross(Coord3D p1, Coord3D u, Coord3D p2, Coord3D v)
		{
			Coord3D w = p1 - p2;
			double b = Dot(u, v), d = Dot(u, w), e = Dot(v, w);
			double denominator = 1 - b * b;
			if (denominator < 1e-12)
				return (p1 + p2) / 2;
			double s = (b * e - d) / denominator, t = (e - b * d) / denominator;
			return (p1 + u * s + p2 + v * t) / 2;
		}

		static double Dot(Coord3D a, Coord3D b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		static double Number(string text)
		{
			return Double.Parse(text, CultureInfo.InvariantCulture);
		}

		static Coord3D Inches(string[] w, int at)
		{
			return new Coord3D(Number(w[at]), Number(w[at + 1]), Number(w[at + 2])) / 12;
		}

		static Transform Pose(string[] w, int at)
		{
			return Pose(Number(w[at]), Number(w[at + 1]), Number(w[at + 2]), Number(w[at + 3]), Number(w[at + 4]), Number(w[at + 5]));
		}

		static Transform Pose(double x, double y, double z, double rx, double ry, double rz)
		{
			return new Transform(new Coord3D(x, y, z) / 12, new Coord3D(rx, ry, rz) * Math.PI / 180);
		}
	}
}
