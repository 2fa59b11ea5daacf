using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;


namespace LedConnections
{
	/// <summary>
	/// Network communications for the LED Displays (work with 3200 and LedExpress technology).<br></br>
	/// You don't usually need to instanciate this class; it gets automatically instanciated whenever you use the correct properties of the LED Display class.<br></br>
	/// This class does the majority of the repeated work for establishing and keeping the communications between the library and the communication port.<br></br>
	/// </summary>
	public class LedNetworkConnection : ILedConnection
	{
		/// <summary>
		/// NonSerialized keeps the log out of any field-based serialization of this connection.
		/// </summary>
		[NonSerialized]
		private Obratec.Logging.Log vtkLog;

		private NetworkSettings mySettings;
		private TcpClient myTcpClient;
		private NetworkStream myNetworkStream;
		private int myBufferSize;
		private byte[] myBuffer;

		private bool _online;
		private string myError;

		/// <summary>
		/// A Mutex is owned by the thread that acquired it and must be released by that same
		/// thread; releasing it from another thread throws.
		/// </summary>
		private System.Threading.Mutex _syncMutex;

		private bool _recovering;
		/// <summary>
		/// The recovery work runs on its own thread, apart from the callers of Send and Read.
		/// </summary>
		private Thread myRecoverThread;

		/// <summary>
		/// Pinging
		/// </summary>
		private Ping pingSender;
		private PingOptions options;

		/// <summary>
		/// Constructor
		/// </summary>
		public LedNetworkConnection() 
		{
		}

		/// <summary>
		/// Constructor with specific addresses
		/// </summary>
		/// <param name="address"></param>
		/// <param name="port"></param>
		public LedNetworkConnection( string address, int port ) 
		{
		}

		/// <summary>
		/// Event handler delegate for announcing connection changes
		/// </summary>
		private LedConnEventHandler _connectionChanged;
		public event LedConnEventHandler ConnectionChanged
		{
			// Synchronized on an instance accessor locks on this object, so add and remove never
			// interleave and they contend with any lock(this) elsewhere.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { }
		}


		/// <summary>
		/// Event reciever method of a network connection: the moment when this object announce it's status for some changes (ill, well now ;))
		/// </summary>
		protected void LedNetworkConnection_ConnectionChanged( ILedConnection sender, LedConnEventArgs arguments ) 
		{
		}


		public bool Recovering
		{
			get { return true; }
		}

		public int BufferSize
		{
			get { return 0; }
			set { }
		}
	
		/// <summary>
		/// Open, Send, Read, Close, Error and the two settings properties are the members this
		/// class supplies as an ILedConnection.
		/// </summary>
		public bool Open()
		{
			return true;
		}

		/// <summary>
		/// Recurrent procedure to reconnect
		/// </summary>
		protected void Recovery()
		{
		
		}

		protected void RaiseConnectionEvent( LedConnEventArgs arguments )
		{

		}

		public void Send( ArrayList message ) 
		{
	
		}

		//adding new PingConnection method to ping address to see if connection is still making it
		private bool PingConnection()
		{
			return (true);
		}

		public ArrayList Read(ArrayList command) 
		{
			return null;
		}

		public void Close() 
		{
			
		}

		/// <summary>
		/// Error checker
		/// </summary>
		public string Error
		{
			get{ return ""; }
		}

		public SerialSettings SerialPortSettings
		{
			get { return null; }
		}

		/// <summary>
		/// Both settings properties are present on every ILedConnection, whichever kind of link is
		/// in use.
		/// </summary>
		public NetworkSettings NetworkConnectionSettings
		{
			get { return null; }
		}
	}
}
