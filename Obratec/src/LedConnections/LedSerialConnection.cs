using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

using Obratec.Xml;


namespace LedConnections
{
	/// <summary>
	/// Serial communications for the LED Displays.<br></br>
	/// You don't usually need to instanciate this class; it gets automatically instanciated whenever you use the correct properties of the LED Display class.<br></br>
	/// </summary>
	public class LedSerialConnection : CommConnection, ILedConnection
	{
		#region FIELDS

		/// <summary>
		/// Not serializable
		/// </summary>
		[NonSerialized]
		private Obratec.Logging.Log vtkLog;

		private byte[] RxBuffer;
		private uint RxBufferP;

		// Query
		protected System.Collections.ArrayList RxLine;
		/// <summary>
		/// A ManualResetEvent stays signalled until Reset is called, so it releases every waiting
		/// thread, not just the first.
		/// </summary>
		private ManualResetEvent TransFlag;
		protected uint TransTimeout;

		/// <summary>
		/// Settings for the communication
		/// </summary>
		private LedConnections.LedSerialConnection.SerialLineSettings mysettings;
		/// <summary>
		/// Set for the send multi-nested memssages
		/// </summary>
		private byte RxTerm; // Recieve terminator
		/// <summary>
		/// Set  for the send simple messages
		/// </summary>
		private byte[] TxTerm; // Transmit terminator
		
		/// <summary>
		/// Collection to save the most part of the errors if some comes along in the communication
		/// </summary>
		private string myError;
		/// <summary>
		/// Scanning mutex to avoid trying to connecto to a port that it is already used by somebody else
		/// </summary>
		static Mutex ScanFlag = new System.Threading.Mutex();
		#endregion





		#region LEDCONNECTIONS

		public LedSerialConnection()
		{
			vtkLog = new Obratec.Logging.Log("LedSerialConnection");
			mysettings = new SerialLineSettings();
			RxLine = new ArrayList();
			TransFlag = new ManualResetEvent(false);
			TransTimeout = 2000;
			myError = "";
			Setup();
		}
		#endregion
		#region EVENT HANDLERS

		/// <summary>
		/// The field backs the custom add and remove accessors of the ConnectionChanged event.
		/// </summary>
		private LedConnEventHandler _connectionChanged;

		/// <summary>
		/// Event handler delegate for announcing connection changes
		/// </summary>
		public event LedConnEventHandler ConnectionChanged
		{
			// Synchronized on an instance accessor locks on this object, so subscribing and
			// unsubscribing from several threads cannot corrupt the delegate chain.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _connectionChanged += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _connectionChanged -= value; }
		}

		#endregion

		#region PROPERTIES
		/// <summary>
		/// Opens the port named by LineSettings; false, with Error set, when it cannot be opened.
		/// </summary>
		public bool Open()
		{
			bool opened = false;
			ScanFlag.WaitOne();
			try
			{
				Setup();
				opened = OpenPort();
				myError = "";
			}
			catch (Exception e)
			{
				myError = e.Message;
				vtkLog.Write("Led serial connection " + mysettings.port + ": " + e.Message + " " + DateTime.Now.ToString(), vtkLog.LogFileName, 1);
			}
			finally
			{
				ScanFlag.ReleaseMutex();
			}
			LedConnEventHandler handler = _connectionChanged;
			if (handler != null)
				handler(this, new LedConnEventArgs(opened ? "Connected" : "Disconnected"));
			return opened;
		}
		/// <summary>
		/// Properties to send a message without expecting an answer
		/// </summary>
		/// <param Name="message">ArrayList with the bytes to send</param>
		public void Send( ArrayList message ) 
		{
			if (!IsOpen)
			{
				myError = "Port " + mysettings.port + " is not open";
				return;
			}
			ArrayList data = new ArrayList(message);
			data.AddRange(TxTerm);
			Transmit((byte[])data.ToArray(typeof(byte)));
		}

		/// <summary>
		/// Interaction methot to send / Receive comands for the LED Display
		/// </summary>
		/// <param Name="command">ArrayList with the bytes to send</param>
		/// <returns>ArrayList with the response</returns>
		public ArrayList Read( ArrayList command )
		{
			lock (TransFlag)
			{
				TransFlag.Reset();
				Send(command);
				if (!IsOpen)
					return new ArrayList();
				if (!TransFlag.WaitOne((int)TransTimeout, false))
				{
					myError = "No answer within " + TransTimeout + " ms";
					return new ArrayList();
				}
				return new ArrayList(RxLine);
			}
		}

		/// <summary>
		/// The connection has an error...
		/// </summary>
		public string Error
		{
			get{ return myError; }
		}
		/// <summary>
		/// The Network connection is not in used; Null object
		/// </summary>
		public NetworkSettings NetworkConnectionSettings
		{
			get { return null; }
		}
		/// <summary>
		/// You can handler the comm ports for many LED Displays...
		/// </summary>
		public SerialSettings SerialPortSettings
		{
			get { return mysettings; }
		}
		/// <summary>
		/// The name by which you know this connection is being set
		/// </summary>
		public override string Name
		{
			// Name overrides the CommConnection member, so code that holds a CommConnection
			// reference gets this value.
			get { return mysettings.port; }
		}
		/// <summary>
		/// The LEd Display has some other settings...
		/// </summary>
		public LedConnections.LedSerialConnection.SerialLineSettings LineSettings
		{
			get { return mysettings; }
		}
		#endregion

		#region METHODS

		/// <summary>
		/// SerialLineSettings derives from SerialSettings, so it can be passed wherever plain
		/// serial settings are expected. It also adds the receive buffer size, terminators and
		/// filter.
		/// </summary>
		public class SerialLineSettings : SerialSettings
		{
			/// <summary>
			/// Buffer size
			/// </summary>
			public int rxStringBufferSize;
			/// <summary>
			/// Terminator byte for the messages
			/// </summary>
			public byte rxTerminator;
			/// <summary>
			/// Collection of bytes to filter on the messages
			/// </summary>
			public byte[] rxFilter;
			/// <summary>
			/// Terminator byte for the messages
			/// </summary>
			public byte[] txTerminator;

			/// <summary>
			/// Constructor
			/// </summary>
			public SerialLineSettings()
			{
				rxStringBufferSize = 1024;
				rxTerminator = 0x04;
				rxFilter = new byte[0];
				txTerminator = new byte[0];
			}
		
			/// <summary>
			/// Reads settings written by an XmlSerializer of this class.
			/// </summary>
			public static LedSerialConnection.SerialLineSettings LoadFromXML(Stream s)
			{
				return (SerialLineSettings)new XmlSerializer(typeof(SerialLineSettings)).Deserialize(s);
			}
		}

		/// <summary>
		/// This derived class specializes exceptions  within the CommConection classes.
		/// </summary>
		public class CommPortException : System.ApplicationException
		{
		}

		/// <summary>
		/// Setup de buffer
		/// </summary>
		protected void Setup()
		{
			RxBuffer = new byte[mysettings.rxStringBufferSize];
			RxBufferP = 0;
			RxTerm = mysettings.rxTerminator;
			TxTerm = mysettings.txTerminator;
		}
		#endregion

		#region INTERRUPTION PROCS
		/// <summary>
		/// SendNested is kept separate from Send because nested messages use the single-byte RxTerm
		/// rather than the TxTerm byte array.
		/// </summary>
		public void SendNested( ArrayList message ) 
		{
			ArrayList data = new ArrayList(message);
			data.Add(RxTerm);
			Transmit((byte[])data.ToArray(typeof(byte)));
		}

		/// <summary>
		/// OnRxChar overrides the CommConnection hook and is handed one received byte per call.
		/// Filtered bytes are dropped; the bytes up to RxTerm make one answer line (RxLine), which
		/// ends the wait of Read. Bytes beyond the buffer size are lost.
		/// </summary>
		protected override void OnRxChar(Byte ch)
		{
			if (Array.IndexOf(mysettings.rxFilter, ch) >= 0)
				return;
			if (RxBufferP < RxBuffer.Length)
				RxBuffer[RxBufferP++] = ch;
			if (ch == RxTerm)
			{
				RxLine = new ArrayList();
				for (int i = 0; i < RxBufferP; i++)
					RxLine.Add(RxBuffer[i]);
				RxBufferP = 0;
				TransFlag.Set();
			}
		}
		#endregion

		/// <summary>
		/// Serial settings of this connection
		/// </summary>
		public override SerialSettings CommSettings() 
		{
			// CommSettings is a method here, not a property, because it overrides the
			// CommConnection member of that shape.
			return mysettings;
		}
	}
}
