using Obratec.Resources;
using LedControls;
using LedInternal;
using Obratec.Connections;
using Obratec.Connections.Multicast;

namespace Led
{
	/// <summary>
	/// Summary description for manager.
	/// </summary>
	public class LedManager : ResourceManager
	{
		/// <summary>
		/// Raised for exceptions that occur on a connection asynchronously, outside any caller's
		/// stack.
		/// </summary>
		public event AsyncExceptionHandler CommunicationException;

		private System.Collections.Hashtable myConfigs = new System.Collections.Hashtable();
		private System.Collections.Hashtable myConnections = new System.Collections.Hashtable();
		private System.Collections.Hashtable myDisplays = new System.Collections.Hashtable();
		[System.NonSerialized]
		private Obratec.Logging.Log vtkLog = new Obratec.Logging.Log("LedManager");

		public void AddMulticastConnection(MulticastConnection connection)
		{
			MulticastConnections.Add(connection);
			connection.CausedException += new AsyncExceptionHandler(connection_CausedException);
		}

		/// <summary>
		/// Registers a display at address 0 on a serial link of this machine.
		/// </summary>
		public void Create(string name)
		{
			Create(name, 0, "localhost", new LedConnections.LedSerialConnection());
		}

		/// <summary>
		/// Registers a display: its name, its address on the link, the host that serves the link
		/// and the link. Lease then builds it.
		/// </summary>
		public void Create(string LedName, int Id, string host, LedConnections.ILedConnection connection)
		{		
			LedDisplayConfig config = new LedDisplayConfig(LedName, Id, host);
			config.CommSettings = connection.SerialPortSettings;
			config.NetSettings = connection.NetworkConnectionSettings;
			config.ConnectionMode = config.NetSettings != null ? LedDisplay.ConnectMode.Network : LedDisplay.ConnectMode.Serial;
			lock (myConfigs)
			{
				myConfigs[LedName] = config;
				myConnections[LedName] = connection;
			}
			Resources.Add(LedName);
		}

		/// <summary>
		/// Unregisters the display; a leased one is disposed, which closes its link.
		/// </summary>
		public void Remove(string name)
		{
			LedDisplay display;
			lock (myConfigs)
			{
				display = (LedDisplay)myDisplays[name];
				myDisplays.Remove(name);
				myConfigs.Remove(name);
				myConnections.Remove(name);
			}
			Resources.Remove(name);
			if (display != null)
				display.Dispose();
		}

		private void connection_CausedException(object sender, AsyncExceptionEventArgs args)
		{
			vtkLog.Write("LedManager: " + args.Exception.Message + " " + System.DateTime.Now.ToString(), vtkLog.LogFileName, 1);
			if (CommunicationException != null)
				CommunicationException(sender, args);
		}

		/// <summary>
		/// Builds the registered display of that name on its link; null for a name not registered.
		/// </summary>
		protected override IResource CreateResource (string name)
		{
			lock (myConfigs)
			{
				LedDisplayConfig config = (LedDisplayConfig)myConfigs[name];
				if (config == null)
					return null;
				LedDisplay display = new LedDisplay(name, config.Address, (LedConnections.ILedConnection)myConnections[name]);
				display.ConnectionMode = config.ConnectionMode;
				myDisplays[name] = display;
				return display;
			}
		}

		/// <summary>
		/// Returns the display for the given resource name; null when no display of that name is
		/// registered, or it is leased and cannot be shared.
		/// </summary>
		public LedDisplay Lease(string resourcename)
		{	
			return (LedDisplay)base.Lease(resourcename);
		}
	
		/// <summary>
		/// Whether a display of that name is registered.
		/// </summary>
		public bool IsAvailable(string name)
		{
			return Resources.Contains(name);
		}

		/// <summary>
		/// The names of the registered displays; an empty array when there are none.
		/// </summary>
		public string[] AvailableResources()
		{
			return Resources.Available;
		}
	}
}
