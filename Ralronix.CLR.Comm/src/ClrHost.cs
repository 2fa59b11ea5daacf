/*
 * Holds an instrument's endpoint, name and host type, which are fixed at construction.
 */
using System.Net;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// An instrument host: address, port, name and state.
	/// </summary>
	public class ClrHost
	{
		public ClrHost(IPAddress ip, int port, string hostName, HostType type)
		{
			_ip = ip;
			_nPort = port;
			_strHostName = hostName;
			_type = type;
		}

		public IPAddress IPAddr
		{
			get { return _ip; }
		}

		public int Port
		{
			get { return _nPort; }
		}

		public string HostName
		{
			get { return _strHostName; }
		}

		public HostType Type
		{
			get { return _type; }
		}

		public override string ToString()
		{
			// For example, port 7000 with the name LR1 gives "<ip>:7000,LR1"; a null name drops
			// the comma part.
			return string.Format("{0}:{1}{2}", _ip, _nPort, _strHostName != null ? "," + _strHostName : "");
		}

		private IPAddress _ip;
		private int _nPort;
		private string _strHostName;
		private HostType _type;
	}
}
