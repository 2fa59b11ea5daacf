using System;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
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
		private LedDisplay mySign;
		private AlphaProtocol myProtocol;
		private bool mySpeaker;
		/// <summary>
		/// The time and tone fields of the lines whose changes are followed.
		/// </summary>
		private ArrayList myTimedFields = new ArrayList();
		/// <summary>
		/// How long a read waits for the queue and the sign, in milliseconds.
		/// </summary>
		private const int ReadTimeOut = 10000;

		#region Construction.
		/// <summary>
		/// The frame writes the sign's text file 'A' and follows the sign's link.
		/// </summary>
		public AlphaLineFrame(LedDisplay sign) : base(sign)
		{
			mySign = sign;
			myProtocol = new AlphaProtocol(myAddress);
			myFileLabel = (byte)'A';
			mySpeaker = sign.Speaker;
			if(myConnection != null)
				myConnection.ConnectionChanged += new LedConnEventHandler(myConnection_ConnectionChanged);
		}

		/// <summary>
		/// Adds a text frame for the line, and follows the line's time and tone fields.
		/// </summary>
		public override void ConnectLine(ref LedLine linecontrol)
		{
			TextFrame frame = CreateTextFrame(ref linecontrol);
			frame.Subject = this;
			frame.ListChanged += new Obratec.DataBinding.ChangedEventHandler(txtframes_ListChanged);
			frame.PropertyChanged += new Obratec.DataBinding.ChangedEventHandler(txtframes_PropertyChanged);
			Add(frame);
			linecontrol.ListChanged += new Obratec.DataBinding.ChangedEventHandler(linecontrol_ListChanged);
		}

		/// <summary>
		/// The line control is taken by ref, so the implementation may replace it.
		/// </summary>
		public override TextFrame CreateTextFrame(ref LedLine linecontrol)
		{
			return new AlphaTextFrame(ref linecontrol, ref myConnection, myProtocol);
		}

		/// <summary>
		/// Clears the sign's memory and lays out this frame's text file again.
		/// </summary>
		protected override void ClearMemory()
		{
			myClearMemCount++;
			myCommanList.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("MemoryConfig"), new ArrayList())));
			foreach(LedCommand command in SetMemoryConfigCode)myCommanList.Add(command);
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
				myDisplayMode = Convert.ToByte(value);
			}
		}

		/// <summary>
		/// Follows a changed sign: its address, display time, speaker and display mode.
		/// </summary>
		public override void Led_PropertyChanged(Obratec.DataBinding.IBindingSource sender, string path, EventArgs args)
		{
			base.Led_PropertyChanged(sender, path, args);
			if(myCommanList != null)
				Refresh((LedDisplay)sender);
		}

		private void Refresh(LedDisplay control)
		{
			if(control.Address != myProtocol.Address)
			{
				AlphaAddress address = new AlphaAddress(ref myProtocol, ref myConnection);
				address.Address = control.Address;
				foreach(LedCommand command in address.SetCode)myCommanList.Add(command);
				myProtocol.Address = control.Address;
				myAddress = control.Address;
			}
			DisplayTime = control.DisplayTime;
			Speaker = control.Speaker;
			if(myDisplayMode != (byte)control.DisplayMode)
			{
				DisplayMode = control.DisplayMode;
				Set();
			}
		}

		/// <summary>
		/// Switches the sign's speaker on or off.
		/// </summary>
		public override bool Speaker
		{
			get
			{
				return mySpeaker;
			}
			set
			{
				if(value == mySpeaker)
					return;
				mySpeaker = value;
				ArrayList data = new ArrayList();
				data.Add(myProtocol.Code(value ? LedTones.On : LedTones.Off));
				myCommanList.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("Speaker"), data)));
			}
		}

		/// <summary>
		/// Read from the sign; 0 when it does not answer.
		/// </summary>
		public override int FirmWare
		{
			get
			{
				string answer = ReadSpecial("FirmWare");
				return answer.Length == 0 ? 0 : int.Parse(answer);
			}
		}

		/// <summary>
		/// Read from the sign (yyyyMMdd); default(DateTime) when it does not answer.
		/// </summary>
		public override DateTime ReleaseDate
		{
			get
			{
				string answer = ReadSpecial("ReleaseDate");
				return answer.Length == 0 ? new DateTime() : DateTime.ParseExact(answer, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Whether the sign answers the read of its address.
		/// </summary>
		public bool ScanLed()
		{
			AlphaAddress address = new AlphaAddress(ref myProtocol, ref myConnection);
			return ReadSync(address.ReadCode).Length > 0;
		}

		public override void ScanAsync()
		{
			Thread scan = new Thread(new ThreadStart(delegate { Scan(); }));
			scan.IsBackground = true;
			scan.Start();
		}

		/// <summary>
		/// Scans for the sign and tells the sign control the result.
		/// </summary>
		public override bool Scan()
		{
			IntScanEventArgs result = new IntScanEventArgs(ScanLed());
			OnScanned(result);
			mySign.LedScanned(this, result);
			return result.Found;
		}

		/// <summary>
		/// Queues the read commands behind the commands waiting, and waits for the decoded answer
		/// of the last one; "" when none comes.
		/// </summary>
		private string ReadSync(ArrayList commands)
		{
			_syncMutex.WaitOne();
			try
			{
				mySyncResult = "";
				mySyncEvent.Reset();
				foreach(LedCommand command in commands)myCommanList.Add(command);
				if(!mySyncEvent.WaitOne(ReadTimeOut, false))
					return "";
				return (string)mySyncResult;
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
		}

		private string ReadSpecial(string code)
		{
			ArrayList commands = new ArrayList();
			commands.Add(new LedCommand("Read", this, myProtocol.Frame("ReadSpecial", myProtocol.Code(code), new ArrayList())));
			return ReadSync(commands);
		}

		#region Time and tone
		/// <summary>
		/// Starts following the time and tone fields new in the line, and sends each once.
		/// </summary>
		private void linecontrol_ListChanged(Obratec.DataBinding.IBindingSource sender, string path, EventArgs args)
		{
			foreach(object item in (LedLine)sender)
			{
				if((item is LedTime || item is LedSpeakerTone) && !myTimedFields.Contains(item))
				{
					myTimedFields.Add(item);
					((LedField)item).PropertyChanged += new Obratec.DataBinding.ChangedEventHandler(timedfield_PropertyChanged);
					timedfield_PropertyChanged((LedField)item, "", EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets the sign's clock and time format from a time field, or sounds a tone field.
		/// </summary>
		private void timedfield_PropertyChanged(Obratec.DataBinding.IBindingSource sender, string path, EventArgs args)
		{
			LedTime time = sender as LedTime;
			if(time != null)
			{
				myCommanList.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("SetTime"), AlphaProtocol.Bytes(time.Hour.ToString("00") + time.Minutes.ToString("00")))));
				ArrayList format = new ArrayList();
				format.Add(myProtocol.Code(time.Format));
				myCommanList.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("TimeFormat"), format)));
				return;
			}
			LedSpeakerTone tone = (LedSpeakerTone)sender;
			ArrayList data = new ArrayList();
			data.Add(myProtocol.Code(tone.Tone));
			data.AddRange(AlphaProtocol.Bytes(tone.Frecuency.ToString("X2") + tone.Duration.ToString("X1") + tone.Repetitions.ToString("X1")));
			myCommanList.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("Tone"), data)));
		}
		#endregion

		#region CommandExecution
		/// <summary>
		/// Sends a single queued command to the display. A read hands its decoded answer to the
		/// waiting ReadSync.
		/// </summary>
		protected override void ExecuteCommand(LedCommand ledCommand)
		{
			ArrayList frame = (ArrayList)ledCommand.Argument;
			if(ledCommand.Command == "Read")
			{
				ArrayList answer = myConnection.Read(frame);
				myError = myConnection.Error;
				mySyncResult = ((IintField)ledCommand.Sender).DecodeAnswer(answer);
				mySyncEvent.Set();
			}
			else
			{
				myConnection.Send(frame);
				myError = myConnection.Error;
			}
		}
		#endregion

		#region Connection Implementation
		/// <summary>
		/// Handles connection state changes coming from the ILedConnection: tells the sign control,
		/// and writes everything again to a sign whose link came back.
		/// </summary>
		public override void myConnection_ConnectionChanged(ILedConnection sender, LedConnEventArgs arguments)
		{
			bool up = arguments.EventType == "Connected" || arguments.EventType == "Recovered";
			mySign.OnLedConnected(this, new ConnectEventArgs(up));
			if(arguments.EventType == "Recovered" && myCommanList != null)
			{
				ReconfigureMemory();
				Set();
			}
		}

		#endregion
		#endregion

		/// <summary>
		/// Writes the text file: the display mode, then the lines, one text frame each.
		/// </summary>
		public override System.Collections.ArrayList SetCode
		{
			get
			{
				ArrayList commands = new ArrayList();
				commands.Add(new LedCommand("Set", this, myProtocol.Frame("WriteText", myFileLabel, Text())));
				return commands;
			}
		}

		private ArrayList Text()
		{
			ArrayList text = new ArrayList();
			text.Add(myProtocol.Code("Mode"));
			text.Add(myProtocol.Code((LedDisplayMode)myDisplayMode));
			for(int i = 0; i < myTextFrames.Count; i++)
			{
				if(i > 0)
					text.Add(myProtocol.Code("NewLine"));
				text.AddRange(((IintField)myTextFrames[i]).CallCode);
			}
			return text;
		}

		public override System.Collections.ArrayList ReadCode
		{
			get
			{
				ArrayList commands = new ArrayList();
				commands.Add(new LedCommand("Read", this, myProtocol.Frame("ReadText", myFileLabel, new ArrayList())));
				return commands;
			}
		}

		/// <summary>
		/// Lays out the text file, large enough for Size and for the text as it is now.
		/// </summary>
		public override System.Collections.ArrayList SetMemoryConfigCode
		{
			get
			{
				int size = Math.Max(mySize, Text().Count);
				ArrayList data = new ArrayList();
				data.Add(myFileLabel);
				data.Add(myProtocol.Code(LedFileType.Text));
				data.AddRange(AlphaProtocol.Bytes(size.ToString("X4")));
				ArrayList commands = new ArrayList();
				commands.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("MemoryConfig"), data)));
				return commands;
			}
		}
	
		public override string DecodeAnswer(System.Collections.ArrayList b)
		{
			return myProtocol.Decode(b);
		}

		/// <summary>
		/// The text file is shown by itself; nothing calls it.
		/// </summary>
		public override System.Collections.ArrayList CallCode
		{
			get
			{
				return new ArrayList();
			}
		}

	}
}
