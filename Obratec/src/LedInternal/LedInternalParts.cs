using System;
using System.Collections;
using LedControls;
using LedConnections;

namespace LedInternal
{
	/// <summary>
	/// Runs one queued sign command.
	/// </summary>
	public delegate void ExecutionMethod(LedCommand command);

	/// <summary>
	/// Announces the result of a line frame's scan for its sign.
	/// </summary>
	public delegate void IntScanningHandler(IntScanEventArgs arguments);

	/// <summary>
	/// Announces that a sign's link went up or down.
	/// </summary>
	public delegate void LedDisplayConnectionChangeHandler(LedDisplay sender, IntEventArgs arguments);

	public partial class MessageQueue
	{
		/// <summary>
		/// Marks the queue stopped after a command failed.
		/// </summary>
		public void Stop()
		{
			_stopped = true;
		}
	}

	/// <summary>
	/// Line frame of protocol 1; it speaks as the Alpha frame does.
	/// </summary>
	public class BetaLineFrame : AlphaLineFrame
	{
		public BetaLineFrame(LedDisplay sign) : base(sign)
		{
		}
	}

	public partial class AlphaString
	{
		private LedString myControl;

		/// <summary>
		/// Takes a string file label from the protocol's pool (none, 0xFF, when all are taken).
		/// </summary>
		public AlphaString(ref ILedConnection connection, LedString stringcontrol, AlphaProtocol protocol)
			: base(ref connection, stringcontrol)
		{
			myProtocol = protocol;
			myControl = stringcontrol;
			myVisible = stringcontrol.Visible;
			myFileLabel = protocol.GetFreeLabel();
		}

		/// <summary>
		/// Takes the control's text, colour, size and visibility.
		/// </summary>
		internal void Take()
		{
			myText = myControl.Text;
			myColor = (byte)myControl.Color;
			mySize = myControl.Size;
			myVisible = myControl.Visible;
		}

		/// <summary>
		/// The field leaves its text frame: it gives its label back and stops following its
		/// control.
		/// </summary>
		internal void Detach()
		{
			myProtocol.FreeLabel(myFileLabel);
			myFileLabel = 0xFF;
			myControl.PropertyChanged -= new Obratec.DataBinding.ChangedEventHandler(stringcontrol_PropertyChanged);
		}
	}

	public partial class AlphaBlank
	{
		public AlphaBlank(ref ILedConnection connection, int size, AlphaProtocol protocol)
			: base(ref connection, size)
		{
			myProtocol = protocol;
		}
	}

	/// <summary>
	/// A text frame is one line of the sign's text; as a field, its codes are those of its fields.
	/// </summary>
	public partial class AlphaTextFrame : IintField
	{
		public AlphaTextFrame(ref LedLine linecontrol, ref ILedConnection connection, AlphaProtocol protocol)
			: base(ref linecontrol, ref connection)
		{
			myProtocol = protocol;
		}

		/// <summary>
		/// The fields leave with their labels when the frame is rebuilt.
		/// </summary>
		public override void Clear()
		{
			foreach(object field in this)
			{
				if(field is AlphaString)
					((AlphaString)field).Detach();
			}
			base.Clear();
		}

		/// <summary>
		/// The line's settings, and its fields', are taken, then announced as a change of this
		/// frame.
		/// </summary>
		public override void LineControl_PropertyChanged(Obratec.DataBinding.IBindingSource sender, string path, EventArgs args)
		{
			base.LineControl_PropertyChanged(sender, path, args);
			// A field's change can reach the line before the field itself.
			foreach(object field in this)
			{
				if(field is AlphaString)
					((AlphaString)field).Take();
			}
			NotifySubscribers(path, args);
		}

		/// <summary>
		/// The frame is written inside its line frame's text file; it has no label of its own.
		/// </summary>
		public byte FileLabel{get{return 0xFF;}}

		public void Set()
		{
			foreach(IintField field in this)field.Set();
		}

		public void SetSize(int size){mySize = size;}

		/// <summary>
		/// One list of set commands per field.
		/// </summary>
		public ArrayList SetCode
		{
			get
			{
				ArrayList codes = new ArrayList();
				foreach(IintField element in this)codes.Add(element.SetCode);
				return codes;
			}
		}

		/// <summary>
		/// One list of read commands per field.
		/// </summary>
		public ArrayList ReadCode
		{
			get
			{
				ArrayList codes = new ArrayList();
				foreach(IintField element in this)codes.Add(element.ReadCode);
				return codes;
			}
		}

		/// <summary>
		/// One list of memory commands per field.
		/// </summary>
		public ArrayList SetMemoryConfigCode
		{
			get
			{
				ArrayList codes = new ArrayList();
				foreach(IintField element in this)codes.Add(element.SetMemoryConfigCode);
				return codes;
			}
		}

		/// <summary>
		/// The line in the text: its colour, Position spaces, then the calls of its fields; empty
		/// when the line is hidden.
		/// </summary>
		public ArrayList CallCode
		{
			get
			{
				ArrayList code = new ArrayList();
				if(!myVisible)
					return code;
				code.Add(myProtocol.Code("Colour"));
				code.Add(myProtocol.Code((LedColor)myColor));
				code.AddRange(AlphaProtocol.Bytes(new string(' ', myPosition)));
				foreach(IintField element in this)code.AddRange(element.CallCode);
				return code;
			}
		}

		public string DecodeAnswer(ArrayList answer)
		{
			return myProtocol.Decode(answer);
		}
	}
}
