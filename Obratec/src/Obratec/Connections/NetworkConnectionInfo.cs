/*
 * Lists the IPv4 addresses of this machine's network interfaces, grouped by interface name.
 * GetInfo walks each interface once and collects its addresses, setting a loopback interface aside
 * so that loopback appears in the result only when no other interface qualifies.
 */
using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Obratec.Connections
{
	/// <summary>
	/// A network interface of this machine and its IPv4 addresses.
	/// </summary>
	public class NetworkConnectionInfo
	{
		private string _name;
		private string[] _ipAddresses;

		public NetworkConnectionInfo(string name, string[] ipAddresses)
		{
			_name = name;
			_ipAddresses = ipAddresses;
		}

		public string Name
		{
			get { return _name; }
		}

		public string[] IPAddresses
		{
			get { return _ipAddresses; }
		}

		/// <summary>
		/// The interfaces that are up and have an IPv4 address; the loopback interface when no
		/// other is.
		/// </summary>
		public static NetworkConnectionInfo[] GetInfo()
		{
			ArrayList result = new ArrayList();
			NetworkConnectionInfo loopback = null;
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				// An interface is skipped only when it is both not up and not loopback, so a
				// loopback interface passes whatever its status.
				if (networkInterface.OperationalStatus != OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					continue;
				ArrayList addresses = new ArrayList();
				foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
				{
					if (address.Address.AddressFamily == AddressFamily.InterNetwork)
						addresses.Add(address.Address.ToString());
				}
				// An interface that has only IPv6 addresses is dropped entirely.
				if (addresses.Count == 0)
					continue;
				NetworkConnectionInfo info = new NetworkConnectionInfo(networkInterface.Name, (string[]) addresses.ToArray(typeof(string)));
				if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					loopback = info;
				else
					result.Add(info);
			}
			// This guarantees at least one entry: the loopback interface if one was seen,
			// otherwise an entry named lo holding 127.0.0.1.
			if (result.Count == 0)
				result.Add(loopback != null ? loopback : new NetworkConnectionInfo("lo", new string[] { "127.0.0.1" }));
			return (NetworkConnectionInfo[]) result.ToArray(typeof(NetworkConnectionInfo));
		}
	}
}
