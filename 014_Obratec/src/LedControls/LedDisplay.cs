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

		protected void InitLed()
		{
		}

		#region calledby LineFrame
		/// <summary>
		/// Invoked by a LineFrame when it finishes scanning, which is why it is internal.
		/// </summary>
		internal void LedScanned(LineFrame sender, IntScanEventArgs arg)
		{
		}

		public void OnScanned(ScanningEventArgs arg)
		{
		}

		/// <summary>
		/// Invoked by a LineFrame when its connection state changes.
		/// </summary>
		internal void OnLedConnected(LineFrame sender, ConnectEventArgs arg)
		{
		}

		#endregion
		///<summary>
		///Protocol
		///</summary>
		public string Protocol
		{
			get
			{
				return (String)null;
			}
			set
			{
			}
		}
		///<summary>
		///DisplayMode
		///</summary>
		public LedDisplayMode DisplayMode
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public bool Speaker
		{
			get
			{
				return (bool)true;
			}
			set
			{
			}
		}

		public int Address
		{
			get
			{
				return (int)0;
			}
			set
			{
			}
		}

		public int DisplayTime
		{
			get
			{
				return (int)0;
			}
			set
			{
			}
		}

		/// <summary>
		/// Read-only because the firmware number comes from the device and cannot be set.
		/// </summary>
		public int FirmWare
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns default(DateTime) here, so callers cannot tell a real date from an unset one.
		/// </summary>
		public DateTime ReleaseDate
		{
			get
			{
				return new DateTime();
			}
		}

		public int LinesNumber
		{
			get
			{
				return (int)0;
			}
			set
			{
			}
		}

		public int LineLength
		{
			get
			{
				return (int)0;
			}
			set
			{
			}
		}

		public LedLine GetLine(int lnumber)
		{
			return (LedLine)null;
		}

		public void SoftReset()
		{
		}

		public void Refresh()
		{
		}

		internal void Update(int address)
		{
		}

		/// <summary>
		/// Returns index 0 every time, so repeated calls hand out the same slot.
		/// </summary>
		internal int GetFreeCopyIndex()
		{
			return (int)0;
		}
		#region Managing Functions
		/// <summary>
		/// Gives back this caller's lease to the resource manager.
		/// </summary>
		public void Release()
		{
		}

		public int MaxUsers
		{
			get
			{ 
				return (int)0;
			}
			set
			{
			}
		}

		public bool Scan()
		{
			return (bool)true;
		}

		public void ScanAsync()
		{
		}

		public bool ConnectedToHardware
		{
			get
			{
				return (bool)true;
			}
			set
			{
			}
		}

		public ConnectMode ConnectionMode
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public SerialSettings CommSettings
		{
			get
			{
				return (SerialSettings)null;
			}
		}

		public NetworkSettings NetSettings
		{
			get
			{
				return (NetworkSettings)null;
			}
		}
			
		/// <summary>
		/// Sharing is always reported as allowed, so several users may lease the same display.
		/// </summary>
		public override bool AllowSharing
		{
			get
			{
				return (bool)true;
			}
		}

		/// <summary>
		/// Returns null, so callers must check the result before using the shared resource.
		/// </summary>
		public override IResource ShareResource()
		{
			return (IResource)null;
		}

		public int UserCount
		{
			get
			{
				return (int)0;
			}
		}
		public override void Dispose()
		{
		}
		#endregion
	}
}
