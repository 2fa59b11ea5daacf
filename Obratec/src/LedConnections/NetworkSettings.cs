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
			myReadingTimeOut = 2000;
		}

		public string IPAddress
		{
			get { return myIPAddress; }
			set
			{
				myIPAddress = value;
				NotifyPropertyChanged("IPAddress");
			}
		}

		/// <summary>
		/// A TCP port fits in 0 to 65535; an int can hold values outside that range.
		/// </summary>
		public int PortNumber
		{
			get { return myPortNumber; }
			set
			{
				myPortNumber = value;
				NotifyPropertyChanged("PortNumber");
			}
		}

		/// <summary>
		/// How long a read waits for the display's answer, in milliseconds.
		/// </summary>
		public int ReadingTimeOut
		{
			get { return myReadingTimeOut; }
			set
			{
				myReadingTimeOut = value;
				NotifyPropertyChanged("ReadingTimeOut");
			}
		}
	}
}
