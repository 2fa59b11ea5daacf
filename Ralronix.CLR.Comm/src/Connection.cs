using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ralronix.CLR.Core;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// Result of BeginConnect: Error is null when the connection is up and initialized.
	/// </summary>
	public class ConnectionArgs : EventArgs
	{
		public ConnectionArgs(Exception error)
		{
			Error = error;
		}

		public readonly Exception Error;
	}

	/// <summary>
	/// The TCP connection to an instrument. Frames written with Send go out as they are;
	/// received bytes are fed to the Parser by a reader thread.
	/// </summary>
	public class Connection
	{
		#region Events
		/// <summary>Raised by InitializationComplete, once the session's startup batch is done.</summary>
		public event EventHandler OnConnect;
		/// <summary>Raised when an established connection is closed or lost.</summary>
		public event EventHandler OnDisconnect;
		/// <summary>Raised on the reader thread as soon as the socket is up.</summary>
		public event EventHandler OnInternalConnect;
		/// <summary>Raised once per BeginConnect: connected and initialized, failed or cancelled.</summary>
		public event EventHandler<ConnectionArgs> OnBeginConnectComplete;
		#endregion

		#region Properties
		public TransactionParser Parser
		{
			set { _parser = value; }
		}

		public bool Connected
		{
			get { return _bConnected; }
		}

		public bool Initialized
		{
			get { return _bInitialized; }
		}

		public IPEndPoint ConnectedEndPoint
		{
			get { return _endPoint; }
		}

		public string ConnectedHostName
		{
			get { return _strHostName; }
		}
		#endregion

		#region Connecting
		/// <summary>
		/// Connects on a background thread, retrying every half second until the timeout (ms)
		/// has passed (-1: until CancelConnection). Ends with OnBeginConnectComplete.
		/// </summary>
		public void BeginConnect(IPEndPoint ep, string name, int timeout)
		{
			lock (this)
			{
				if (_bConnecting || _bConnected)
				{
					throw new InvalidOperationException("Already connected or connecting");
				}
				_bConnecting = true;
				_bCancel = false;
			}

			Thread th = new Thread(delegate() { ConnectThread(ep, name, timeout); });
			th.IsBackground = true;
			th.Name = "Connection " + ep;
			th.Start();
		}

		/// <summary>
		/// Stops a connection attempt (or the startup batch); OnBeginConnectComplete follows.
		/// </summary>
		public void CancelConnection()
		{
			_bCancel = true;
			if (_bInitializing)
			{
				Disconnect();
			}
		}

		private void ConnectThread(IPEndPoint ep, string name, int timeout)
		{
			DateTime timeStart = DateTime.Now;
			Exception error = null;
			TcpClient client = null;
			while (true)
			{
				try
				{
					client = new TcpClient(ep.AddressFamily);
					client.NoDelay = true;
					client.Connect(ep);
					break;
				}
				catch (Exception ex)
				{
					if (client != null) client.Close();
					client = null;
					error = ex;
					log.InfoFormat("Connect to {0} failed: {1}", ep, ex.Message);
				}
				if (_bCancel || timeout >= 0 && (DateTime.Now - timeStart).TotalMilliseconds >= timeout)
				{
					break;
				}
				Thread.Sleep(500);
			}

			if (client == null || _bCancel)
			{
				if (client != null) client.Close();
				_bConnecting = false;
				FireBeginConnectComplete(_bCancel ? new OperationCanceledException() : error);
				return;
			}

			_client = client;
			_stream = client.GetStream();
			_endPoint = ep;
			_strHostName = String.IsNullOrEmpty(name) ? null : name;
			_parser.Stream = new EofStream(_stream);
			_bInitializing = true;
			_bConnected = true;
			// The session sends its startup batch from OnInternalConnect, before the connection
			// counts as complete.
			_bInitialized = true;
			log.InfoFormat("Connected to {0}", ep);
			if (OnInternalConnect != null)
			{
				OnInternalConnect(this, EventArgs.Empty);
			}
			ReadLoop(client);
		}

		/// <summary>
		/// Called when the startup batch is answered: raises OnConnect and completes BeginConnect.
		/// </summary>
		public void InitializationComplete()
		{
			_bInitializing = false;
			_bConnecting = false;
			if (OnConnect != null)
			{
				OnConnect(this, EventArgs.Empty);
			}
			FireBeginConnectComplete(null);
		}

		public void Disconnect()
		{
			TcpClient client;
			lock (this)
			{
				client = _client;
				_client = null;
				if (client == null)
				{
					return;
				}
				_bConnected = false;
				_bInitialized = false;
			}
			client.Close();
			log.InfoFormat("Disconnected from {0}", _endPoint);
			if (OnDisconnect != null)
			{
				OnDisconnect(this, EventArgs.Empty);
			}
			if (_bInitializing)
			{
				_bInitializing = false;
				_bConnecting = false;
				FireBeginConnectComplete(new IOException("Connection closed before initialization completed"));
			}
		}

		private void FireBeginConnectComplete(Exception error)
		{
			if (OnBeginConnectComplete != null)
			{
				OnBeginConnectComplete(this, new ConnectionArgs(error));
			}
		}
		#endregion

		#region Sending and receiving
		public ClrError Send(byte[] bytes)
		{
			NetworkStream stm = _stream;
			if (!_bConnected || stm == null)
			{
				return ClrError.NOT_CONNECTED;
			}
			try
			{
				lock (stm)
				{
					stm.Write(bytes, 0, bytes.Length);
				}
				return ClrError.SUCCESS;
			}
			catch (Exception ex)
			{
				log.InfoFormat("Send failed: {0}", ex.Message);
				return ClrError.NOT_CONNECTED;
			}
		}

		private void ReadLoop(TcpClient client)
		{
			try
			{
				while (_client == client)
				{
					_parser.DataAvailable();
				}
			}
			catch (Exception ex)
			{
				if (_client == client)
				{
					log.InfoFormat("Connection lost: {0}", ex.Message);
				}
			}
			if (_client == client)
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Makes a read of 0 bytes (the peer closed the socket) an exception, so that the
		/// reader stops instead of spinning.
		/// </summary>
		private class EofStream : Stream
		{
			public EofStream(Stream stm) { _stm = stm; }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = _stm.Read(buffer, offset, count);
				if (n == 0 && count > 0)
				{
					throw new EndOfStreamException("Connection closed by the instrument");
				}
				return n;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

			private Stream _stm;
		}
		#endregion

		#region Data
		private static readonly ILog log = LogManager.GetLogger();
		private TransactionParser _parser;
		private volatile TcpClient _client;
		private NetworkStream _stream;
		private IPEndPoint _endPoint;
		private string _strHostName;
		private volatile bool _bConnected;
		private volatile bool _bInitialized;
		private volatile bool _bInitializing;
		private volatile bool _bConnecting;
		private volatile bool _bCancel;
		#endregion
	}
}
