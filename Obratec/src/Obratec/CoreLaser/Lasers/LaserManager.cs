using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using Obratec.Connections.Multicast;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.Resources;

namespace Obratec.CoreLaser.Lasers
{
	/// <summary>
	/// Leases projectors. Networked projectors announce themselves on the multicast connections
	/// about once a second with "PROJECTOR serial port" (the TCP port they serve on, at the
	/// announcing address) and "BYE serial" when they go; one not heard for AnnounceTimeOut
	/// milliseconds is no longer available. The laser drivers add the projectors they find.
	/// </summary>
	public class LaserManager : ResourceManager
	{
		public const int AnnounceTimeOut = 5000;

		ArrayList	laserDrivers	= new ArrayList();
		Hashtable	announced		= new Hashtable();
		Hashtable	lastHeard		= new Hashtable();
		Timer		expiryTimer;

		public IList LaserDrivers
		{
			get { return laserDrivers; }
		}

		/// <summary>
		/// Starts listening for projectors; with continuous, vanished ones are dropped as they go.
		/// </summary>
		public void BeginSearch(bool continuous)
		{
			foreach (MulticastConnection connection in MulticastConnections)
				connection.Received += new MulticastReceivedHandler(Connection_Received);
			foreach (ILaserDriver driver in laserDrivers)
			{
				foreach (string serial in driver.Search())
					Resources.Add(serial);
			}
			if (continuous)
				expiryTimer = new Timer(new TimerCallback(DropSilent), null, 1000, 1000);
		}

		void Connection_Received(MulticastConnection sender, byte[] data, IPEndPoint from)
		{
			string[] words = Encoding.ASCII.GetString(data).Trim().Split(' ');
			if (words.Length == 3 && words[0] == "PROJECTOR")
			{
				lock (announced)
				{
					announced[words[1]] = new IPEndPoint(from.Address, Int32.Parse(words[2]));
					lastHeard[words[1]] = DateTime.Now;
				}
				Resources.Add(words[1]);
			}
			else if (words.Length == 2 && words[0] == "BYE")
			{
				Forget(words[1]);
			}
		}

		void DropSilent(object state)
		{
			ArrayList silent = new ArrayList();
			lock (announced)
			{
				foreach (DictionaryEntry entry in lastHeard)
				{
					if ((DateTime.Now - (DateTime) entry.Value).TotalMilliseconds > AnnounceTimeOut)
						silent.Add(entry.Key);
				}
			}
			foreach (string serial in silent)
				Forget(serial);
		}

		void Forget(string serial)
		{
			lock (announced)
			{
				announced.Remove(serial);
				lastHeard.Remove(serial);
			}
			Resources.Remove(serial);
		}

		protected override IResource CreateResource(string name)
		{
			IPEndPoint address;
			lock (announced)
				address = announced[name] as IPEndPoint;
			if (address != null)
				return new ParallelProjector(name, address);
			foreach (ILaserDriver driver in laserDrivers)
			{
				IResource resource = driver.Create(name) as IResource;
				if (resource != null)
					return resource;
			}
			return null;
		}

		public override void Dispose()
		{
			if (expiryTimer != null)
				expiryTimer.Dispose();
			base.Dispose();
		}
	}
}
