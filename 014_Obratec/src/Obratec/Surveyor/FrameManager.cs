using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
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

	public class DetectorRayStatus
	{
	}

	public class GPSFrameStatus
	{
		public List<DetectorRayStatus> DetectorRays = new List<DetectorRayStatus>();
	}

	public class GPSTransmitterPair
	{
	}

	public class GPSDetectorStatus
	{
		public List<GPSTransmitterPair> TransmitterPairs = new List<GPSTransmitterPair>();
	}

	public class MonumentDetectorStatus
	{
	}

	public class GPSTransmitterStatus
	{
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

		public FrameResource(string name) : base(name)
		{
		}

		public FrameResourceContext GetLocation()
		{
			return location;
		}

		public MetrologyStatusData GetMetrologyStatusData()
		{
			return new MetrologyStatusData();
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
	/// 0 or 1). A frame not heard for five seconds is no longer available.
	/// </summary>
	public class FrameManager : ResourceManager
	{
		Hashtable	locations	= new Hashtable();
		Hashtable	lastHeard	= new Hashtable();
		Hashtable	leased		= new Hashtable();
		ArrayList	listening	= new ArrayList();
		Timer		timer;

		public FrameManager()
		{
			timer = new Timer(new TimerCallback(Tick), null, 0, 1000);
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
					if ((DateTime.Now - (DateTime) entry.Value).TotalSeconds > 5)
						silent.Add(entry.Key);
				}
				foreach (string name in silent)
				{
					locations.Remove(name);
					lastHeard.Remove(name);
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
				frame = leased[words[1]] as FrameResource;
			}
			Resources.Add(words[1]);
			if (frame != null)
				frame.SetLocation(context);
		}

		protected override IResource CreateResource(string name)
		{
			FrameResource frame = new FrameResource(name);
			lock (locations)
			{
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
