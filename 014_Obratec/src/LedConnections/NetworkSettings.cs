using System.Net;

using Obratec.DataBinding;
using Obratec.Xml;
namespace  LedConnections
{
	/// <summary>
	/// Network Settings
	/// </summary>
	public class NetworkSettings : BindingSource
	{	
		private string myIPAddress;
		private int myPortNumber;
		private int myReadingTimeOut;

		public NetworkSettings ()
		{
		}

		public string IPAddress
		{
			get { return ""; }
			set { }
		}

		/// <summary>
		/// A TCP port fits in 0 to 65535; an int can hold values outside that range.
		/// </summary>
		public int PortNumber
		{
			get { return 0; }
			set { }
		}

		/// <summary>
		/// No unit is stated for ReadingTimeOut, so check the caller before changing the value.
		/// </summary>
		public int ReadingTimeOut
		{
			get { return 0; }
			set { }
		}
	}
}
