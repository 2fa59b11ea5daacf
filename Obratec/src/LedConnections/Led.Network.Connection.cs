using System;
using System.IO;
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
			vtkLog = new Obratec.Logging.Log("LedNetworkConnection");
			mySettings = new NetworkSettings();
			BufferSize = 1024;
			myError = "";
			_syncMutex = new Mutex();
			pingSender = new Ping();
			options = new PingOptions();
			options.DontFragment = true;
			ConnectionChanged += new LedConnEventHandler(LedNetworkConnection_ConnectionChanged);
		}

		/// <summary>
		/// Constructor with specific addresses
		/// </summary>
		/// <param name="address"></param>
		/// <param name="port"></param>
		public LedNetworkConnection( string address, int port ) : this()
		{
			mySettings.IPAddress = address;
			mySettings.PortNumber = port;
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
			add { _connectionChanged += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _connectionChanged -= value; }
		}


		/// <summary>
		/// Event reciever method of a network connection: the moment when this object announce it's status for some changes (ill, well now ;))
		/// </summary>
		protected void LedNetworkConnection_ConnectionChanged( ILedConnection sender, LedConnEventArgs arguments ) 
		{
			vtkLog.Write("Led connection " + mySettings.IPAddress + ":" + mySettings.PortNumber + ": " + arguments.EventType + " " + myError + " " + DateTime.Now.ToString(), vtkLog.LogFileName, 1);
		}


		/// <summary>
		/// True while the recovery thread tries to reconnect a lost link.
		/// </summary>
		public bool Recovering
		{
			get { return _recovering; }
		}

		/// <summary>
		/// Size of the receive buffer, in bytes.
		/// </summary>
		public int BufferSize
		{
			get { return myBufferSize; }
			set
			{
				myBufferSize = value;
				myBuffer = new byte[value];
			}
		}
	
		/// <summary>
		/// Open, Send, Read, Close, Error and the two settings properties are the members this
		/// class supplies as an ILedConnection.
		/// </summary>
		public bool Open()
		{
			try
			{
				myTcpClient = new TcpClient();
				myTcpClient.Connect(mySettings.IPAddress, mySettings.PortNumber);
				myTcpClient.ReceiveTimeout = mySettings.ReadingTimeOut;
				myNetworkStream = myTcpClient.GetStream();
				_online = true;
				myError = "";
				RaiseConnectionEvent(new LedConnEventArgs(_recovering ? "Recovered" : "Connected"));
			}
			catch (Exception e)
			{
				myError = e.Message;
				_online = false;
			}
			return _online;
		}

		/// <summary>
		/// Recurrent procedure to reconnect
		/// </summary>
		protected void Recovery()
		{
			while (_recovering)
			{
				Thread.Sleep(mySettings.ReadingTimeOut);
				if (_recovering && PingConnection() && Open())
					_recovering = false;
			}
		}

		protected void RaiseConnectionEvent( LedConnEventArgs arguments )
		{
			LedConnEventHandler handler = _connectionChanged;
			if (handler != null)
				handler(this, arguments);
		}

		/// <summary>
		/// The link broke: announces it once and starts the recovery thread.
		/// </summary>
		private void ConnectionLost(Exception e)
		{
			myError = e.Message;
			if (_online)
			{
				_online = false;
				RaiseConnectionEvent(new LedConnEventArgs("Lost"));
			}
			if (!_recovering)
			{
				_recovering = true;
				myRecoverThread = new Thread(new ThreadStart(Recovery));
				myRecoverThread.IsBackground = true;
				myRecoverThread.Start();
			}
		}

		public void Send( ArrayList message ) 
		{
			_syncMutex.WaitOne();
			try
			{
				Write(message);
			}
			catch (IOException e)
			{
				ConnectionLost(e);
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Writes the bytes of the message; false when the link is not open.
		/// </summary>
		private bool Write(ArrayList message)
		{
			if (!_online)
			{
				myError = "Not connected to " + mySettings.IPAddress + ":" + mySettings.PortNumber;
				return false;
			}
			byte[] data = (byte[])message.ToArray(typeof(byte));
			myNetworkStream.Write(data, 0, data.Length);
			return true;
		}

		//adding new PingConnection method to ping address to see if connection is still making it
		private bool PingConnection()
		{
			try
			{
				PingReply reply = pingSender.Send(mySettings.IPAddress, mySettings.ReadingTimeOut, new byte[32], options);
				return reply.Status == IPStatus.Success;
			}
			catch (PingException)
			{
				return false;
			}
		}

		/// <summary>
		/// Sends the command and returns the answer: the bytes received up to one equal to the
		/// command's last byte (answers end as commands do). Empty, with Error set, when the display
		/// does not answer within ReadingTimeOut.
		/// </summary>
		public ArrayList Read(ArrayList command) 
		{
			ArrayList answer = new ArrayList();
			_syncMutex.WaitOne();
			try
			{
				if (!Write(command))
					return answer;
				object end = command[command.Count - 1];
				do
				{
					int count = myNetworkStream.Read(myBuffer, 0, myBuffer.Length);
					if (count == 0)
						throw new IOException("The display closed the connection");
					for (int i = 0; i < count; i++)
						answer.Add(myBuffer[i]);
				}
				while (!answer[answer.Count - 1].Equals(end));
			}
			catch (IOException e)
			{
				SocketException socketError = e.InnerException as SocketException;
				if (socketError != null && (socketError.SocketErrorCode == SocketError.TimedOut || socketError.SocketErrorCode == SocketError.WouldBlock))
					myError = "No answer within " + mySettings.ReadingTimeOut + " ms";
				else
					ConnectionLost(e);
				answer.Clear();
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
			return answer;
		}

		public void Close() 
		{
			_recovering = false;
			bool wasOnline = _online;
			_online = false;
			if (myNetworkStream != null)
				myNetworkStream.Close();
			if (myTcpClient != null)
				myTcpClient.Close();
			if (wasOnline)
				RaiseConnectionEvent(new LedConnEventArgs("Disconnected"));
		}

		/// <summary>
		/// Error checker
		/// </summary>
		public string Error
		{
			get{ return myError; }
		}

		/// <summary>
		/// A network link has no serial settings: null.
		/// </summary>
		public SerialSettings SerialPortSettings
		{
			get { return null; }
		}

		/// <summary>
		/// Address, port and reading time-out of the display.
		/// </summary>
		public NetworkSettings NetworkConnectionSettings
		{
			get { return mySettings; }
		}
	}
}
