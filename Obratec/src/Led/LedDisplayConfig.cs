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
			_name = LedName;
			_address = Id;
			_host = host;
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
		private LedControls.LedDisplay.ConnectMode _connectionMode;

		/// <summary>
		/// Name, Address, CommSettings, NetSettings, ConnectionMode and Host make up the whole
		/// configuration of one display.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int Address
		{
			get { return _address; }
			set { _address = value; }
		}
		
		public SerialSettings CommSettings
		{
			get { return _commSettings; }
			set { _commSettings = value; }
		}

		public NetworkSettings NetSettings
		{
			get { return _networkSettings; }
			set { _networkSettings = value; }
		}

		/// <summary>
		/// How the display is linked: Serial through CommSettings, Network through NetSettings.
		/// </summary>
		public LedControls.LedDisplay.ConnectMode ConnectionMode
		{
			get { return _connectionMode; }
			set { _connectionMode = value; }
		}

		public string Host
		{
			get { return _host; }
			set { _host = value; }
		}
	}
}
