using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Obratec.Connections.Multicast;
using Obratec.Resources;

namespace Obratec.Surveyor
{
	/// <summary>
	/// How far a frame transform can be trusted.
	/// </summary>
	public enum GPS_COHERENCY_TYPE
	{
		COHERENCY_DATA_VALID,
		COHERENCY_DATA_UNCERTAIN
	}

	/// <summary>
	/// Where a frame is (feet and radians in the world frame) and whether it is moving.
	/// </summary>
	public class FrameResourceContext : EventArgs
	{
		public double	Tx, Ty, Tz;
		public double	Rx, Ry, Rz;
		public bool		Moving;
	}

	/// <summary>
	/// A transmitter's ray to one of the frame's detectors: how far (feet) and whether it reaches.
	/// </summary>
	public class DetectorRayStatus
	{
		public string	Detector;
		public double	Distance;
		public string	Transmitter;
		public bool		Visible;
	}

	/// <summary>
	/// A tracked frame: whether the system fixes it, and the rays to its detectors.
	/// </summary>
	public class GPSFrameStatus
	{
		public string					Name;
		public bool						Tracked;
		public List<DetectorRayStatus>	DetectorRays = new List<DetectorRayStatus>();
	}

	/// <summary>
	/// Two transmitters and where their rays place a detector (feet), when both see it.
	/// </summary>
	public class GPSTransmitterPair
	{
		public string	First;
		public string	Second;
		public bool		Valid;
		public double	X, Y, Z;
	}

	public class GPSDetectorStatus
	{
		public string					Name;
		public List<GPSTransmitterPair>	TransmitterPairs = new List<GPSTransmitterPair>();
	}

	/// <summary>
	/// A monument (a detector at a known place) as a transmitter sees it.
	/// </summary>
	public class MonumentDetectorStatus
	{
		public string	Name;
		public double	Distance;
		public bool		Visible;
	}

	public class GPSTransmitterStatus
	{
		public string						Name;
		public int[]						GroupIDs	= new int[0];
		public List<MonumentDetectorStatus>	Monuments	= new List<MonumentDetectorStatus>();
	}

	/// <summary>
	/// The state of the positioning system's parts that a frame is measured with.
	/// </summary>
	public class MetrologyStatusData
	{
		public List<GPSFrameStatus>			Frames			= new List<GPSFrameStatus>();
		public List<GPSDetectorStatus>		Detectors		= new List<GPSDetectorStatus>();
		public List<GPSTransmitterStatus>	Transmitters	= new List<GPSTransmitterStatus>();
	}

	/// <summary>
	/// A leased frame of the positioning system; each new location is raised as "Location" with
	/// its FrameResourceContext.
	/// </summary>
	public class FrameResource : Resource
	{
		FrameResourceContext location = new FrameResourceContext();
		internal IPEndPoint Server;

		public FrameResource(string name) : base(name)
		{
		}

		public FrameResourceContext GetLocation()
		{
			return location;
		}

		/// <summary>
		/// Asks the system that announces the frame ("STATUS name") for its metrology tree, one
		/// line per item, each child after its parent: FRAME name tracked, RAY detector
		/// transmitter distance visible, DETECTOR name, PAIR first second valid x y z,
		/// TRANSMITTER name groups, MONUMENT name distance visible. Null when it does not answer
		/// within two seconds or does not know the frame.
		/// </summary>
		public MetrologyStatusData GetMetrologyStatusData()
		{
			string[] lines;
			using (UdpClient client = new UdpClient())
			{
				client.Client.ReceiveTimeout = 2000;
				byte[] request = Encoding.ASCII.GetBytes("STATUS " + Name);
				client.Send(request, request.Length, Server);
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					lines = Encoding.ASCII.GetString(client.Receive(ref from)).Split('\n');
				}
				catch (SocketException)
				{
					return null;
				}
			}
			if (lines[0] != "STATUS " + Name)
				return null;
			MetrologyStatusData status = new MetrologyStatusData();
			foreach (string line in lines)
			{
				string[] w = line.Split(' ');
				switch (w[0])
				{
					case "FRAME":
						GPSFrameStatus frame = new GPSFrameStatus();
						frame.Name		= w[1];
						frame.Tracked	= w[2] == "1";
						status.Frames.Add(frame);
						break;
					case "RAY":
						DetectorRayStatus ray = new DetectorRayStatus();
						ray.Detector	= w[1];
						ray.Transmitter	= w[2];
						ray.Distance	= Number(w[3]);
						ray.Visible		= w[4] == "1";
						status.Frames[status.Frames.Count - 1].DetectorRays.Add(ray);
						break;
					case "DETECTOR":
						GPSDetectorStatus detector = new GPSDetectorStatus();
						detector.Name	= w[1];
						status.Detectors.Add(detector);
						break;
					case "PAIR":
						GPSTransmitterPair pair = new GPSTransmitterPair();
						pair.First		= w[1];
						pair.Second		= w[2];
						pair.Valid		= w[3] == "1";
						pair.X			= Number(w[4]);
						pair.Y			= Number(w[5]);
						pair.Z			= Number(w[6]);
						status.Detectors[status.Detectors.Count - 1].TransmitterPairs.Add(pair);
						break;
					case "TRANSMITTER":
						GPSTransmitterStatus transmitter = new GPSTransmitterStatus();
						transmitter.Name	= w[1];
						string[] groups		= w[2].Split(',');
						transmitter.GroupIDs	= new int[groups.Length];
						for (int i = 0; i < groups.Length; i++)
							transmitter.GroupIDs[i] = Int32.Parse(groups[i], CultureInfo.InvariantCulture);
						status.Transmitters.Add(transmitter);
						break;
					case "MONUMENT":
						MonumentDetectorStatus monument = new MonumentDetectorStatus();
						monument.Name		= w[1];
						monument.Distance	= Number(w[2]);
						monument.Visible	= w[3] == "1";
						status.Transmitters[status.Transmitters.Count - 1].Monuments.Add(monument);
						break;
				}
			}
			return status;
		}

		static double Number(string text)
		{
			return Double.Parse(text, CultureInfo.InvariantCulture);
		}

		internal void SetLocation(FrameResourceContext context)
		{
			location = context;
			RaiseChangedEvent("Location", context);
		}
	}

	/// <summary>
	/// Leases the frames the positioning system announces on the multicast connections, one
	/// datagram per frame and measurement: "FRAME name tx ty tz rx ry rz moving" (feet, radians,
	/// 0 or 1). A frame not heard for two seconds is no longer available. A leased frame asks the
	/// system it was last heard from for its metrology status.
	/// </summary>
	public class FrameManager : ResourceManager
	{
		Hashtable	locations	= new Hashtable();
		Hashtable	lastHeard	= new Hashtable();
		Hashtable	leased		= new Hashtable();
		Hashtable	servers		= new Hashtable();
		ArrayList	listening	= new ArrayList();
		Timer		timer;

		public FrameManager()
		{
			timer = new Timer(new TimerCallback(Tick), null, 0, 500);
		}

		/// <summary>
		/// Listens on connections added since the last tick and drops silent frames.
		/// </summary>
		void Tick(object state)
		{
			foreach (MulticastConnection connection in new ArrayList(MulticastConnections))
			{
				if (!listening.Contains(connection))
				{
					listening.Add(connection);
					connection.Received += new MulticastReceivedHandler(Connection_Received);
				}
			}
			ArrayList silent = new ArrayList();
			lock (locations)
			{
				foreach (DictionaryEntry entry in lastHeard)
				{
					if ((DateTime.Now - (DateTime) entry.Value).TotalSeconds > 2)
						silent.Add(entry.Key);
				}
				foreach (string name in silent)
				{
					locations.Remove(name);
					lastHeard.Remove(name);
					leased.Remove(name);
				}
			}
			foreach (string name in silent)
				Resources.Remove(name);
		}

		void Connection_Received(MulticastConnection sender, byte[] data, IPEndPoint from)
		{
			string[] words = Encoding.ASCII.GetString(data).Trim().Split(' ');
			if (words.Length != 9 || words[0] != "FRAME")
				return;
			FrameResourceContext context = new FrameResourceContext();
			double[] v = new double[6];
			for (int i = 0; i < 6; i++)
				v[i] = Double.Parse(words[2 + i], CultureInfo.InvariantCulture);
			context.Tx = v[0]; context.Ty = v[1]; context.Tz = v[2];
			context.Rx = v[3]; context.Ry = v[4]; context.Rz = v[5];
			context.Moving = words[8] == "1";
			FrameResource frame;
			lock (locations)
			{
				locations[words[1]] = context;
				lastHeard[words[1]] = DateTime.Now;
				servers[words[1]] = from;
				frame = leased[words[1]] as FrameResource;
			}
			Resources.Add(words[1]);
			if (frame != null)
			{
				frame.Server = from;
				frame.SetLocation(context);
			}
		}

		protected override IResource CreateResource(string name)
		{
			FrameResource frame = new FrameResource(name);
			lock (locations)
			{
				frame.Server = servers[name] as IPEndPoint;
				if (locations[name] != null)
					frame.SetLocation(locations[name] as FrameResourceContext);
				leased[name] = frame;
			}
			return frame;
		}

		public override void Dispose()
		{
			timer.Dispose();
			base.Dispose();
		}
	}
}
