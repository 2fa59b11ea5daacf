using System;
using System.Windows.Forms;
using System.Collections;
using Obratec.Connections;
using Obratec.Resources;
using LedControls;
using LedConnections;

namespace LedInternal
{
	/// <summary>
	/// LineFrame for the Alpha protocol; it builds text frames and executes commands for one line.
	/// </summary>
	public class AlphaLineFrame : LineFrame
	{
		#region Construction.
		public AlphaLineFrame(LedDisplay sign) : base(sign)
		{
		}

		public override void ConnectLine(ref LedLine linecontrol)
		{
		}

		/// <summary>
		/// The line control is taken by ref, so the implementation may replace it.
		/// </summary>
		public override TextFrame CreateTextFrame(ref LedLine linecontrol)
		{
			return(TextFrame)null;
		}

		protected override void ClearMemory()
		{
		}
		#endregion

		#region Abstract Implementation

		/// <summary>
		/// Set-only; it takes any Enum, so it accepts the mode type this protocol uses.
		/// </summary>
		public override Enum DisplayMode
		{
			set 
			{
			}
		}

		private void Refresh(LedDisplay control)
		{
		}

		public override bool Speaker
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public override int FirmWare
		{
			get
			{
				return 0;
			}
		}

		public override DateTime ReleaseDate
		{
			get
			{
				return new DateTime();
			}
		}

		public bool ScanLed()
		{
			return (bool)true;
		}

		public override void ScanAsync()
		{
		}

		public override bool Scan()
		{
			return (bool)true;
		}

		#region CommandExecution
		/// <summary>
		/// Sends a single queued command to the display.
		/// </summary>
		protected override void ExecuteCommand(LedCommand ledCommand)
		{
		}
		#endregion

		#region Connection Implementation
		/// <summary>
		/// Handles connection state changes coming from the ILedConnection.
		/// </summary>
		public override void myConnection_ConnectionChanged(ILedConnection sender, LedConnEventArgs arguments)
		{
		}

		#endregion
		#endregion

		public override System.Collections.ArrayList SetCode
		{
			get
			{
				return null;
			}
		}

		public override System.Collections.ArrayList ReadCode
		{
			get
			{
				return null;
			}
		}

		public override System.Collections.ArrayList SetMemoryConfigCode
		{
			get
			{
				return (ArrayList)null;
			}
		}
	
		public override string DecodeAnswer(System.Collections.ArrayList b)
		{
			return (string)null;
		}

		public override System.Collections.ArrayList CallCode
		{
			get
			{
				return null;
			}
		}

	}
}
