using System;
using Obratec.Resources;
using Obratec.Connections;
using LedInternal;
using LedConnections;

namespace LedControls
{
	/// <summary>
	/// LedControls LedDisplay
	/// </summary>
	public partial class LedDisplay : Resource
	{
		#region Protokoll Variablen
		/// <summary>
		/// Raised when a scan of the display hardware produces a result.
		/// </summary>
		public event LedScanningHandler Scanned;
		public event ConnectedHandler Connected;
		#endregion

		private static readonly string[] Protocols = new string[] { "Alpha", "Beta" };
		private LedDisplayMode myDisplayMode;
		private bool mySpeaker = true;
		private int myAddress;
		private int myDisplayTime;
		private int myLinesNumber = 2;
		private int myLineLength = 20;
		private System.Collections.ArrayList myLines;
		private LineFrame myLineFrame;
		private int myMaxUsers = 1;
		private int myUserCount;
		private bool myConnectedToHardware;
		private ConnectMode myConnectionMode;

		/// <summary>
		/// A display of two lines of 20 characters at that address, speaking the Alpha protocol
		/// over the connection, which it opens.
		/// </summary>
		public LedDisplay(string name, int address, ILedConnection connection) : base(name)
		{
			myAddress = address;
			myUserCount = 1;
			LedConnection = connection;
			myConnectionMode = connection != null && connection.NetworkConnectionSettings != null ? ConnectMode.Network : ConnectMode.Serial;
			InitLed();
			if (connection != null)
				connection.Open();
		}

		/// <summary>
		/// Builds the lines and the line frame that writes them to the display. A former frame
		/// stops following the display and its link, and sends what it has queued.
		/// </summary>
		protected void InitLed()
		{
			if (myLineFrame != null)
			{
				PropertyChanged -= new Obratec.DataBinding.ChangedEventHandler(myLineFrame.Led_PropertyChanged);
				ConnectionChange -= new LedDisplayConnectionChangeHandler(myLineFrame.Led_ConnectionChange);
				if (LedConnection != null)
					LedConnection.ConnectionChanged -= new LedConnEventHandler(myLineFrame.myConnection_ConnectionChanged);
			}
			myLines = new System.Collections.ArrayList();
			myLineFrame = LedSinksFactory.CreateLineFrame(this);
			if (myLineFrame == null)
				throw new NotSupportedException("No line frame for protocol " + LedProtocol);
			for (int i = 0; i < myLinesNumber; i++)
			{
				LedLine line = new LedLine(i, myLineLength);
				myLines.Add(line);
				myLineFrame.ConnectLine(ref line);
			}
		}

		#region calledby LineFrame
		/// <summary>
		/// Invoked by a LineFrame when it finishes scanning, which is why it is internal.
		/// </summary>
		internal void LedScanned(LineFrame sender, IntScanEventArgs arg)
		{
			OnScanned(new ScanningEventArgs(arg.Found));
		}

		public void OnScanned(ScanningEventArgs arg)
		{
			if (Scanned != null)
				Scanned(arg);
		}

		/// <summary>
		/// Invoked by a LineFrame when its connection state changes; the value is true when the
		/// link is up.
		/// </summary>
		internal void OnLedConnected(LineFrame sender, ConnectEventArgs arg)
		{
			_Connected = (bool)arg.Value ? 0 : 1;
			if (ConnectionChange != null)
				ConnectionChange(this, new IntEventArgs(_Connected, sender));
			if (Connected != null)
				Connected(this, arg);
		}

		#endregion
		///<summary>
		///Protocol: "Alpha" or "Beta".
		///</summary>
		public string Protocol
		{
			get
			{
				return LedProtocol >= 0 && LedProtocol < Protocols.Length ? Protocols[LedProtocol] : null;
			}
			set
			{
				LedProtocol = Array.IndexOf(Protocols, value);
				InitLed();
				NotifyPropertyChanged("Protocol");
			}
		}
		///<summary>
		///DisplayMode
		///</summary>
		public LedDisplayMode DisplayMode
		{
			get
			{
				return myDisplayMode;
			}
			set
			{
				myDisplayMode = value;
				NotifyPropertyChanged("DisplayMode");
			}
		}

		public bool Speaker
		{
			get
			{
				return mySpeaker;
			}
			set
			{
				mySpeaker = value;
				NotifyPropertyChanged("Speaker");
			}
		}

		/// <summary>
		/// The display's address on its link; setting it moves the display to the new address.
		/// </summary>
		public int Address
		{
			get
			{
				return myAddress;
			}
			set
			{
				myAddress = value;
				NotifyPropertyChanged("Address");
			}
		}

		public int DisplayTime
		{
			get
			{
				return myDisplayTime;
			}
			set
			{
				myDisplayTime = value;
				NotifyPropertyChanged("DisplayTime");
			}
		}

		/// <summary>
		/// Read-only because the firmware number comes from the device and cannot be set.
		/// </summary>
		public int FirmWare
		{
			get
			{
				return myLineFrame.FirmWare;
			}
		}

		/// <summary>
		/// Read from the device; default(DateTime) when it does not answer.
		/// </summary>
		public DateTime ReleaseDate
		{
			get
			{
				return myLineFrame.ReleaseDate;
			}
		}

		/// <summary>
		/// Number of lines; setting it builds the lines anew, empty.
		/// </summary>
		public int LinesNumber
		{
			get
			{
				return myLinesNumber;
			}
			set
			{
				myLinesNumber = value;
				InitLed();
				NotifyPropertyChanged("LinesNumber");
			}
		}

		/// <summary>
		/// Character places of each line.
		/// </summary>
		public int LineLength
		{
			get
			{
				return myLineLength;
			}
			set
			{
				myLineLength = value;
				foreach (LedLine line in myLines)
					line.Size = value;
				NotifyPropertyChanged("LineLength");
			}
		}

		public LedLine GetLine(int lnumber)
		{
			return (LedLine)myLines[lnumber];
		}

		/// <summary>
		/// Clears the display's memory, lays it out anew and writes every line.
		/// </summary>
		public void SoftReset()
		{
			myLineFrame.ReconfigureMemory();
			myLineFrame.Set();
		}

		/// <summary>
		/// Writes every line to the display again.
		/// </summary>
		public void Refresh()
		{
			myLineFrame.Set();
		}

		/// <summary>
		/// Moves the display to another address.
		/// </summary>
		internal void Update(int address)
		{
			Address = address;
		}

		/// <summary>
		/// Takes the first available line for a user and returns its index; -1 when every line is
		/// taken.
		/// </summary>
		internal int GetFreeCopyIndex()
		{
			foreach (LedLine line in myLines)
			{
				if (line.Available)
				{
					line.Available = false;
					return line.Index;
				}
			}
			return -1;
		}
		#region Managing Functions
		/// <summary>
		/// Gives back this caller's lease to the resource manager; the last user's release disposes
		/// the display.
		/// </summary>
		public void Release()
		{
			if (--myUserCount <= 0)
				Dispose();
		}

		/// <summary>
		/// How many users may lease the display at once.
		/// </summary>
		public int MaxUsers
		{
			get
			{ 
				return myMaxUsers;
			}
			set
			{
				myMaxUsers = value;
				NotifyPropertyChanged("MaxUsers");
			}
		}

		/// <summary>
		/// Asks the display whether it is there; raises Scanned with the result.
		/// </summary>
		public bool Scan()
		{
			return myLineFrame.Scan();
		}

		public void ScanAsync()
		{
			myLineFrame.ScanAsync();
		}

		public bool ConnectedToHardware
		{
			get
			{
				return myConnectedToHardware;
			}
			set
			{
				myConnectedToHardware = value;
				NotifyPropertyChanged("ConnectedToHardware");
			}
		}

		public ConnectMode ConnectionMode
		{
			get
			{
				return myConnectionMode;
			}
			set
			{
				myConnectionMode = value;
				NotifyPropertyChanged("ConnectionMode");
			}
		}

		public SerialSettings CommSettings
		{
			get
			{
				return LedConnection == null ? null : LedConnection.SerialPortSettings;
			}
		}

		public NetworkSettings NetSettings
		{
			get
			{
				return LedConnection == null ? null : LedConnection.NetworkConnectionSettings;
			}
		}
			
		/// <summary>
		/// Sharing is allowed while fewer than MaxUsers hold the display.
		/// </summary>
		public override bool AllowSharing
		{
			get
			{
				return myUserCount < myMaxUsers;
			}
		}

		/// <summary>
		/// Hands the display to one more user.
		/// </summary>
		public override IResource ShareResource()
		{
			IResource shared = base.ShareResource();
			myUserCount++;
			return shared;
		}

		public int UserCount
		{
			get
			{
				return myUserCount;
			}
		}

		/// <summary>
		/// Closes the link and gives the display back to its manager. Commands still queued fail
		/// on the closed link.
		/// </summary>
		public override void Dispose()
		{
			myUserCount = 0;
			if (LedConnection != null)
				LedConnection.Close();
			base.Dispose();
		}
		#endregion
	}
}
