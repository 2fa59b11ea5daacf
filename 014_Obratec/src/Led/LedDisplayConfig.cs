using LedConnections;

namespace Led
{
	/// <summary>
	/// Class information to store the basic connection information for a LED Display
	/// </summary>
	public class LedDisplayConfig
	{

		/// <summary>
		/// Leave this signature for serialization purposes
		/// </summary>
		/// <param name="LedName"></param>
		/// <param name="Id"></param>
		public LedDisplayConfig(string LedName, int Id, string host)
		{

		}


		/// <summary>
		/// Settings for your communication port
		/// </summary>
		private LedConnections.SerialSettings _commSettings;
		/// <summary>
		/// Settings for your network connection
		/// </summary>
		private LedConnections.NetworkSettings _networkSettings;
		/// <summary>
		/// Address of the LED Display to be able to address the same LED Display on several channels
		/// </summary>
		private int _address;
		/// <summary>
		/// Name that the User has given the LED Display
		/// </summary>
		private string _name;
		/// <summary>
		/// Hosting server
		/// </summary>
		private string _host;

		/// <summary>
		/// Name, Address, CommSettings, NetSettings, ConnectionMode and Host make up the whole
		/// configuration of one display.
		/// </summary>
		public string Name
		{
			get { return ""; }
			set { }
		}

		public int Address
		{
			get { return 0; }
			set { }
		}
		
		public SerialSettings CommSettings
		{
			get { return null; }
			set { }
		}

		public NetworkSettings NetSettings
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// A literal 0 converts implicitly to any enum type, so this yields the zero value of
		/// ConnectMode whether or not a member is named for it.
		/// </summary>
		public LedControls.LedDisplay.ConnectMode ConnectionMode
		{
			get { return 0; }
			set {  }
		}

		public string Host
		{
			get { return ""; }
			set { }
		}
	}
}
