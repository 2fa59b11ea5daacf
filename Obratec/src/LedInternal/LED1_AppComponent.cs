/*
 * Turns sign content into command frames for LED signs and sends them. A LineFrame holds
 * TextFrames, and each TextFrame holds string and blank fields built from the bound controls. When
 * the controls change, the frames rebuild themselves. They ask each field for its memory-layout,
 * set and call codes as LedCommand lists, and queue them on a MessageQueue. The queue's own worker
 * thread hands each command to the protocol-specific ExecuteCommand. AlphaProtocol builds the byte
 * frames for the Alpha family, looks up its command and option bytes by name and hands out file
 * labels from a small pool.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using LedConnections;
using LedControls;
using LedSinks;
using OptimEntitiesLib;
using Obratec.Coordinates;
using Obratec.Logging;
using Obratec.Projection;

namespace LedInternal
{
	#region ILedProtocol
	/// <summary>
	/// Contract for one element a sign can hold (line frame, text frame, string or blank field).
	/// SetCode, ReadCode and SetMemoryConfigCode return lists of LedCommand objects for the
	/// command queue (a text frame's: one such list per field); CallCode returns the bytes that
	/// place the element in the sign's text.
	/// </summary>
	public interface IintField
	{
		void SetConnection(ref LedConnections.ILedConnection connection);
		/// <summary>
		/// In the shown fields 0xFF means the field has no file label; the Alpha fields then build
		/// no set, read, layout or call code.
		/// </summary>
		byte FileLabel{get;}
		void Set();
		void SetSize(int size);
		System.Collections.ArrayList SetCode{get;}
		System.Collections.ArrayList ReadCode{get;}
		string DecodeAnswer(System.Collections.ArrayList answer);
		System.Collections.ArrayList SetMemoryConfigCode{get;}
		System.Collections.ArrayList CallCode{get;}
		int Size{get;set;}
		bool Visible{get;set;}
	}

	/// <summary>
	/// Code looks a byte up by its table name or by an enum value spelled "EnumType.Member".
	/// GetFreeLabel and FreeLabel take labels from the protocol's pool and give them back.
	/// </summary>
	public interface ILedProtocol
	{
		int Address{get;set;}
		string Name{get;}
		byte Code(System.Enum enumoption);
		byte Code(string codename);
		System.Collections.ArrayList Header{get;}
		byte End();
		byte GetFreeLabel();
		void FreeLabel(byte flabel);
	}
	#endregion

	/// <summary>
	/// Carries a value together with the object it came from, as in the sign's connection-change
	/// event.
	/// </summary>
	[Serializable()]
	public class IntEventArgs:EventArgs
	{
		private object _value;
		private object _sender;
		public IntEventArgs(object value,object sender)
		{
			this._value = value;
			this._sender = sender;
		}
		public object Value{get{return _value;}}
		public object Sender{get{return _sender;}}
	}

	/// <summary>
	/// Result of a scan, raised through LineFrame.OnScanned; Found is true when the scan succeeded.
	/// </summary>
	public class IntScanEventArgs:EventArgs
	{
		private bool myScanningResult;
		public IntScanEventArgs(bool result){myScanningResult = result;}
		public bool Found{get{return myScanningResult;}}
	}

	/// <summary>
	/// One queued unit of work: Command is "Set" or "Read" in the shown builders, Sender is the
	/// field that built it and Argument is its byte frame as an ArrayList.
	/// </summary>
	public class LedCommand
	{
		private string _command;
		private object _sender;
		private object _args;
		public LedCommand(string command,object sender,object args)
		{
			this._command = command;
			this._sender = sender;
			this._args = args;
		}
		public string Command{get{return _command;}}
		public object Sender{get{return _sender;}}
		public object Argument{get{return _args;}}
	}
	public partial class MessageQueue : System.IDisposable
	{
		/// <summary>
		/// _messages is both the pending list, with its head run first, and the lock object for
		/// every change Add, AddFirst and Execute make to it.
		/// </summary>
		protected System.Collections.ArrayList _messages;
		protected System.Threading.Thread _executionThread;
		protected ExecutionMethod _exeFunction;
		protected System.Threading.ManualResetEvent _execEvent;
		/// <summary>
		/// _executing is true from the moment Add or AddFirst starts a worker until that worker
		/// finds the list empty.
		/// </summary>
		protected bool _executing, _stopped;

		/// <summary>
		/// The thread made here is never started; Add and AddFirst create and start a new one on
		/// the first enqueue.
		/// </summary>
		public MessageQueue(ExecutionMethod execMethod)
		{
			_messages = new ArrayList();
			_executionThread = new Thread(new ThreadStart(Execute));
			this._exeFunction = execMethod;
			_execEvent = new ManualResetEvent(false);
			_executing = false;
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Only the queued commands are dropped; a running Execute loop finishes its command and
		/// then finds the list empty.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if(disposing)
			{
				_messages.Clear();
			}
		}
		public bool Stopped{get{return _stopped;} set{_stopped = value;}}
		/// <summary>
		/// The lock is taken once per command, not around the whole loop. Add and AddFirst can
		/// therefore enqueue between commands, and an AddFirst lands ahead of the next pending
		/// command. The worker ends, clearing _executing, under the lock it finds the list empty in.
		/// </summary>
		protected void Execute()
		{
			while (true)
			{
				lock(_messages)
				{
					if (_messages.Count == 0)
					{
						_executing = false;
						return;
					}
					try
					{
						// The head command runs while the lock is held, so Add and AddFirst from
						// other threads wait until it returns.
						_exeFunction((LedCommand)(_messages[0]));
					}
					catch
					{
						Stop();
					}
					finally
					{
						// The head is removed even when its command threw, so a failing command is
						// dropped and not retried.
						RemoveFirst();
					}
				}
			}
		}
		public void Add(LedCommand command)
		{
			lock(_messages)
			{
				_messages.Add(command);
				// A thread that has finished cannot be restarted, so a fresh one is made whenever
				// no worker is executing. The check and the start share the lock with the worker's
				// end, so one worker runs at a time, also while it waits on the sign.
				if(!_executing)
				{
					_executing = true;
					_executionThread = new Thread(new ThreadStart(Execute));
					_executionThread.Start();
				}
			}
		}
		/// <summary>
		/// Same as Add, but the command goes to the head of the list and so runs before everything
		/// already waiting.
		/// </summary>
		public void AddFirst(LedCommand command)
		{
			lock(_messages)
			{
				this._messages.Insert(0,command);
				if(!_executing)
				{
					_executing = true;
					_executionThread = new Thread(new ThreadStart(Execute));
					_executionThread.Start();
				}
			}
		}
		public int Count { get { return this._messages.Count; } }
		protected void RemoveFirst()
		{
			if(_messages.Count>0)_messages.RemoveAt(0);
		}
		public void Clear()
		{
			_messages.Clear();
		}
	}
	public class PictureMemory
	{
		public PictureMemory(){}
	}
	
	[Serializable()]
	public abstract class IntString: Obratec.DataBinding.BindingSource, IintField
	{
		/// <summary>
		/// Fields shared by every string field; the constructors take them from the bound control
		/// or use defaults.
		/// </summary>
		protected LedConnections.ILedConnection myConnection;
		protected byte myFileLabel;
		protected byte myColor;
		protected int mySize;
		protected string myText;
		protected bool myVisible;

		/// <summary>
		/// Subscribing here makes every change on the control reach the subclass's
		/// stringcontrol_PropertyChanged.
		/// </summary>
		public IntString(ref LedConnections.ILedConnection connection, LedControls.LedString stringcontrol)
		{
			myText = stringcontrol.Text;
			myColor = (byte)stringcontrol.Color;
			mySize = stringcontrol.Size;
			myConnection = connection;
			// Starts without a file label (0xFF), so the Alpha subclass builds no commands until a
			// label is set.
			myFileLabel = 0xFF;
			stringcontrol.PropertyChanged+= new Obratec.DataBinding.ChangedEventHandler(stringcontrol_PropertyChanged);
		}

		/// <summary>
		/// This overload has no control, so no change notifications arrive. The colour defaults to
		/// Amber, and a size of -1 stands for "not yet sized".
		/// </summary>
		public IntString(ref LedConnections.ILedConnection connection, string s)
			: base()
		{
			myText = s;
			myColor = (byte)LedColor.Amber;
			mySize = -1;
			myConnection = connection;
			myFileLabel = 0xFF;
		}

		public void SetConnection(ref LedConnections.ILedConnection connection){myConnection = connection;}
		public abstract void stringcontrol_PropertyChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args);

		public string Text{get{return myText;}set{myText = value;}}
		public byte Color{get{return myColor;}set{myColor = value;}}
		public int Size{get{return mySize;}set{mySize = value;}}
		public virtual void SetSize(int size){mySize = size;}
		public bool Visible
		{
			get{return myVisible;}
			set{myVisible = value;}
		}
		public  byte FileLabel{get{return myFileLabel;}}

		/// <summary>
		/// Sends the field's set commands straight over its connection.
		/// </summary>
		public virtual void Set()
		{
			// Bypasses the line frame's queue: each set frame is written on the calling thread.
			foreach(LedCommand command in SetCode)myConnection.Send((System.Collections.ArrayList)command.Argument);
		}
		public abstract System.Collections.ArrayList SetCode{get;}
		public abstract System.Collections.ArrayList ReadCode{get;}
		public abstract System.Collections.ArrayList SetMemoryConfigCode{get;}
		public abstract System.Collections.ArrayList CallCode{get;}
		public abstract string DecodeAnswer(System.Collections.ArrayList answer);
	}
	public class LedSinksFactory
	{
		public LedSinksFactory(){}
		/// <summary>
		/// Picks the protocol family from the sign's LedProtocol: 0 is Alpha, 1 is Beta, and any
		/// other value returns null, which callers must check.
		/// </summary>
		public static LineFrame CreateLineFrame(LedDisplay sign)
		{
			switch(sign.LedProtocol)
			{
				case 0:
				{
					return new AlphaLineFrame(sign);
				}
				case 1:
				{
					return new BetaLineFrame(sign);
				}
				default:
				{
					return null;
				}
			}
		}
	}
	/// <summary>
	/// One line of a sign: it owns the text frames, lays out sign memory for them and queues all
	/// their commands on its own MessageQueue.
	/// </summary>
	public abstract class LineFrame: IintField, System.Collections.ICollection, System.Collections.IList, System.IDisposable
	{
		[NonSerialized]
		private Log vtkLog;
		public event IntScanningHandler Scanned;

		protected int myAddress;
		protected LedConnections.ILedConnection myConnection;
		protected bool connected;
		protected byte myDisplayMode;
		protected int myDisplayTime;
		protected System.Enum myFont;
		protected int mySize;
		protected byte myPosition;
		protected byte myFileLabel;
		/// <summary>
		/// Sizes start at 10 and grow in Set and in TextFrame.SubItem_Changed.
		/// </summary>
		protected int myClearMemCount = 0;
		protected System.Collections.ArrayList myTextFrames;
		protected string myError;
		/// <summary>
		/// Every command is queued here and runs on the queue's worker through ExecuteCommand.
		/// </summary>
		protected MessageQueue myCommanList;
		protected System.Threading.AutoResetEvent mySyncEvent;
		protected object mySyncResult;
		protected System.Threading.Mutex _syncMutex;
		public LineFrame(LedControls.LedDisplay sign)
		{
			// The sign's properties are read and its events subscribed while holding the sign's
			// monitor, so others locking the sign see a consistent start.
			System.Threading.Monitor.Enter(sign);
			try
			{	
				myAddress = sign.LedAddress;
				myDisplayMode = (byte)sign.DisplayMode;
				myDisplayTime = sign.DisplayTime;
				myTextFrames = new System.Collections.ArrayList();
				mySize = 10;
				myPosition = 10;
				myConnection = sign.LedConnection;
				connected = false;
				myError = "";
				sign.PropertyChanged+=new Obratec.DataBinding.ChangedEventHandler(Led_PropertyChanged);
				sign.ConnectionChange+=new LedDisplayConnectionChangeHandler(Led_ConnectionChange);
				myCommanList = new MessageQueue(new ExecutionMethod(ExecuteCommand));
				vtkLog = new Log("LineFrame"+this.myAddress.ToString());
				mySyncEvent = new AutoResetEvent(false);
			}
			finally
			{
				System.Threading.Monitor.Exit(sign);
			}
			// A named mutex is one operating-system object shared by every LineFrame and process
			// that opens this name; it is created without being owned.
			_syncMutex = new Mutex(false, "WaitingForSynReply");
		}
		public abstract void ConnectLine(ref LedControls.LedLine linecontrol);
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// After disposal the text frame list and the queue are null, so Set, ReconfigureMemory and
		/// the collection members must not be called again.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if(disposing)
			{
				myTextFrames.Clear();
				myTextFrames = null;
				myCommanList.Dispose();
				myCommanList = null;
			}
		}

		public bool Connected{get{return connected;}}
		public int DisplayTime{get{return myDisplayTime;} set{myDisplayTime = value;}}
		protected abstract void ClearMemory();
		public abstract System.Enum DisplayMode{set;}

		public virtual void myConnection_ConnectionChanged(LedConnections.ILedConnection sender, LedConnections.LedConnEventArgs arguments){}
		public void SetConnection(ref LedConnections.ILedConnection connection)
		{
			myConnection = connection;
		}
		public abstract TextFrame CreateTextFrame(ref LedControls.LedLine linecontrol);
		/// <summary>
		/// A text frame's fields or settings changed: the sign memory is laid out anew and
		/// everything is written again.
		/// </summary>
		public virtual void txtframes_ListChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args)
		{
			ReconfigureMemory();
			Set();
		}
		public virtual void txtframes_PropertyChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args)
		{
			ReconfigureMemory();
			Set();
		}
		public void OnScanned(IntScanEventArgs arg)
		{
			if(Scanned != null)Scanned(arg);
		}
		public abstract bool Scan();
		public abstract void ScanAsync();
		/// <summary>
		/// ClearMemory runs first, then each visible string field adds its memory layout. Blanks
		/// and hidden strings are given no file.
		/// </summary>
		public virtual void ReconfigureMemory()
		{
			ClearMemory();
			foreach(TextFrame intstr in myTextFrames)
			{
				foreach(IintField stringfield in intstr)
				{
					if(stringfield is IntString && ((IntString)stringfield).Visible)
					{
						foreach(LedCommand c in stringfield.SetMemoryConfigCode)this.myCommanList.Add(c);
					}
				}
			}
		}
		protected abstract void ExecuteCommand(LedCommand ledCommand);
		public abstract int FirmWare{get;}
		public virtual void Led_PropertyChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args)
		{
			// Any property change on the sign only refreshes the connected flag from
			// ConnectedToHardware.
			connected = ((LedControls.LedDisplay)sender).ConnectedToHardware;
		}
		/// <summary>
		/// _Connected == 0 is read as connected, for this frame and for the control.
		/// </summary>
		public virtual void Led_ConnectionChange(LedControls.LedDisplay sender, IntEventArgs args)
		{
			connected = 0==( (LedControls.LedDisplay)sender)._Connected ;
			((LedControls.LedDisplay)sender).ConnectedToHardware =(0==( (LedControls.LedDisplay)sender)._Connected); 
		}
 		public abstract bool Speaker {get; set;}
 		public abstract System.DateTime ReleaseDate {get;}
		public byte FileLabel{get{return myFileLabel;}}
		/// <summary>
		/// Only queues the commands; they reach the sign later on the queue's worker thread, in the
		/// order they were added.
		/// </summary>
		public void Set()
		{
			// The line must reach one past its position. For example, position 10 and size 10 give
			// size 11, and a text frame of size 15 then raises it to 15.
			if(mySize<myPosition+1)
				mySize = myPosition+1;
			foreach(TextFrame frame in myTextFrames)
        		if(frame.Size > mySize)
            		mySize = frame.Size;

			myError = "";
			// The line's own set commands are queued ahead of any text frame's.
			foreach(LedCommand intelem in this.SetCode)myCommanList.Add(intelem);
			myError = "";
			foreach(IintField intelem in this.myTextFrames)
			{
				myError = "";
				// A text frame's SetCode is a list of command lists, one per field, so it is
				// flattened into the queue in field order.
				foreach(System.Collections.ArrayList code in intelem.SetCode)
				{
					foreach(LedCommand ledcom in code)myCommanList.Add(ledcom);
				}
				// Writes one log line per text frame once its commands are queued.
				this.vtkLog.Write("Led "+this.myAddress.ToString()+": EXIT FROM CommandList STACK : Code{"+this.DecodeAnswer(this.ReadCode)+"}  " + myError + " "+ DateTime.Now.ToString(),this.vtkLog.LogFileName,1);
			}
		}
        public abstract System.Collections.ArrayList SetCode { get; }
        public abstract System.Collections.ArrayList ReadCode { get; }
		public abstract System.Collections.ArrayList SetMemoryConfigCode{get;}
		public abstract System.Collections.ArrayList CallCode{get;}
		public abstract string DecodeAnswer(System.Collections.ArrayList b); 
		public int Size { get { return mySize; } set { mySize = value; } }
		public void SetSize(int size) { mySize = size; }
		/// <summary>
		/// A line frame always reports itself visible and ignores any value set.
		/// </summary>
		public bool Visible { get { return true; } set { } }
		#region ICollection Members
		/// <summary>
		/// The frame's Index is its position at the end of the list, taken before it is appended.
		/// </summary>
		public int Add(object item)
		{
			((TextFrame)item).Index = this.myTextFrames.Count;
			return this.myTextFrames.Add(item);
		}
		public void Clear()
		{
			myTextFrames.Clear();
		}
		public void Remove(object item)
		{
			myTextFrames.Remove(item);
		}
		public void RemoveAt(int index)
		{
			myTextFrames.RemoveAt(index);
		}
		public object this[int index]
		{
			get{return myTextFrames[index];}
			set{myTextFrames[index] = value;}
		}
		public int IndexOf(object item)
		{
			return myTextFrames.IndexOf(item);
		}
		public void Insert(int index, object item)
		{
			myTextFrames.Insert(index,item);
		}
		public bool Contains(object item)
		{
			return myTextFrames.Contains(item);
		}
		public bool IsFixedSize
		{
			get
			{
				return true;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}
		public void CopyTo(System.Array array, int index)
		{
			myTextFrames.CopyTo(array, index);
		}
        /// <summary>
        /// The frame itself is the object to lock on for synchronized access to the list.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
		public int Count{get{return myTextFrames.Count;}}
        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
		#endregion

		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
				return myTextFrames.GetEnumerator();
		}
		#endregion
	}

	/// <summary>
	/// One text element of a line, holding its string and blank fields in order. It mirrors the
	/// line control's position, colour, visibility and size.
	/// </summary>
	public abstract class TextFrame:Obratec.DataBinding.BindingList
	{
		protected LedConnections.ILedConnection myConnection;
		protected byte myPosition;
		protected byte myColor;
		protected bool myVisible;
		protected int mySize;

		/// <summary>
		/// The control's values are copied once here; later changes arrive through the two
		/// subscribed handlers.
		/// </summary>
		public TextFrame(ref LedControls.LedLine linecontrol, ref LedConnections.ILedConnection connection)
		{
			myPosition = (byte)linecontrol.Position;
			myColor = (byte)linecontrol.Color;
			myVisible = linecontrol.Visible;
			this.mySize = linecontrol.Size;
			myConnection = connection;
			linecontrol.ListChanged+=new Obratec.DataBinding.ChangedEventHandler(LineControl_ListChanged);
			linecontrol.PropertyChanged+=new Obratec.DataBinding.ChangedEventHandler(LineControl_PropertyChanged);
		}
		public abstract IntString CreateStringField(LedControls.LedString stringcontrol, ref LedConnections.ILedConnection connection);
		public abstract IntBlank CreateBlankField(int size, ref LedConnections.ILedConnection connection);
		/// <summary>
		/// Set by LineFrame.Add to the frame's place in the line.
		/// </summary>
		private int myIndex = 0;
		public int Index{get{return myIndex;} set{myIndex = value;}}
		public void SetConnection(ref LedConnections.ILedConnection connection){myConnection = connection;}

		/// <summary>
		/// The frame is rebuilt from scratch on every list change. Entries that are neither string
		/// nor blank are skipped.
		/// </summary>
		public virtual void LineControl_ListChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args)
		{
			this.Clear();
			foreach(object item in (System.Collections.IList)sender)
			{
				if(item is LedControls.LedString)
				{
					this.Add(CreateStringField((LedControls.LedString)item,ref this.myConnection));
				}
				else if(item is LedControls.LedBlank)
				{
					this.Add(CreateBlankField(((LedControls.LedBlank)item).Size,ref this.myConnection));
				}
			}
		}
		/// <summary>
		/// Only the mirrored values are refreshed; no commands are built or sent from here.
		/// </summary>
		public virtual void LineControl_PropertyChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args)
		{
			LedControls.LedLine linecontrol = (LedControls.LedLine)sender;
			myPosition = (byte)linecontrol.Position;
			myColor = (byte)linecontrol.Color;
			myVisible = linecontrol.Visible;
			mySize = linecontrol.Size;
		}
		/// <summary>
		/// A field changed: every field resends its set code directly, and the frame's size becomes
		/// the largest field size. For example, position 3 with fields of 5 and 8 gives 3 + 8 = 11,
		/// and the owning line grows to 11 if it is smaller. It never shrinks here.
		/// </summary>
		protected override void SubItem_Changed(Obratec.DataBinding.IBindingSource sender, string path, System.EventArgs arguments)
		{
			if(mySize>0)mySize=0;
			foreach(IintField intfield in this)
			{
				intfield.Set();
				if(intfield.Size > mySize)mySize = intfield.Size;
			}
			int myitemsize = this.myPosition + this.mySize;
			// Subject is cast to LineFrame, so this frame must belong to a line frame when a field
			// changes.
			LineFrame mylinesink =((LineFrame)this.Subject);
			if(mylinesink.Size < myitemsize) mylinesink.Size = myitemsize ;
		}
		public int Size { get { return mySize; } set { mySize = value; } }
		public byte Color{get{return myColor;}set{myColor = value;}}
		public byte Position{get{return myPosition;}set{myPosition = value;}}
		public bool Visible{get{return myVisible;}set{myVisible = value;}}
	}
	public class AlphaAddress:IintField
	{
		ILedProtocol myProtocol;
		LedConnections.ILedConnection myConnection;
		int myAddress;
		/// <summary>
		/// The sign's address field; it starts at the protocol's address. Setting Address and
		/// sending SetCode gives the sign a new address.
		/// </summary>
		public AlphaAddress(ref AlphaProtocol protocol, ref LedConnections.ILedConnection connection)
		{
			myProtocol = protocol;
			myConnection = connection;
			myAddress = protocol.Address;
		}
		public void SetConnection(ref LedConnections.ILedConnection connection){myConnection = connection;}
		public int Address{get{return myAddress;}set{myAddress = value;}}
		/// <summary>
		/// A fixed label outside the pool F6 to F9 that AlphaProtocol hands out to fields.
		/// </summary>
		public byte FileLabel{get{return 0xF4;}}
		public void Set()
		{
			foreach(LedCommand command in SetCode)myConnection.Send((System.Collections.ArrayList)command.Argument);
		}
		public void SetSize(int Size){}
		public System.Collections.ArrayList SetCode
		{
			get
			{
				AlphaProtocol protocol = (AlphaProtocol)myProtocol;
				// The address goes as two hex digits. For example, address 10 is sent as "0A", the
				// bytes 0x30 0x41.
				return LedCommands("Set", protocol.Frame("WriteSpecial", protocol.Code("Address"), AlphaProtocol.Bytes(myAddress.ToString("X2"))));
			}
		}
		public System.Collections.ArrayList ReadCode
		{
			get
			{
				AlphaProtocol protocol = (AlphaProtocol)myProtocol;
				// A read request carries no data bytes.
				return LedCommands("Read", protocol.Frame("ReadSpecial", protocol.Code("Address"), new System.Collections.ArrayList()));
			}
		}
		private System.Collections.ArrayList LedCommands(string command, System.Collections.ArrayList frame)
		{
			System.Collections.ArrayList commands = new System.Collections.ArrayList();
			commands.Add(new LedCommand(command, this, frame));
			return commands;
		}
		public string DecodeAnswer(System.Collections.ArrayList answer)
		{
			return ((AlphaProtocol)myProtocol).Decode(answer);
		}
		/// <summary>
		/// The address takes no memory and is not shown: no commands.
		/// </summary>
		public System.Collections.ArrayList SetMemoryConfigCode
		{
			get{return new System.Collections.ArrayList();}
		}
		public System.Collections.ArrayList CallCode
		{
			get
			{
				return new System.Collections.ArrayList();
			}
		}
		public int Size
		{
			get{return 0;}
			set{;}
		}
		public bool Visible
		{
			get{return true;}
			set{;}
		}
	}
	public partial class AlphaBlank:IntBlank
	{
		AlphaProtocol myProtocol;
		/// <summary>
		/// A blank has no file on the sign: it has nothing to set, read or lay out in memory.
		/// </summary>
		public override System.Collections.ArrayList SetCode
		{
			get
			{
				return new System.Collections.ArrayList();
			}
		}
		public override System.Collections.ArrayList ReadCode
		{
			get
			{
				return new System.Collections.ArrayList();
			}
		}
		public override System.Collections.ArrayList SetMemoryConfigCode
		{
			get{return new System.Collections.ArrayList();}
		}
		/// <summary>
		/// Size spaces in the text.
		/// </summary>
		public override System.Collections.ArrayList CallCode
		{
			get
			{
				// For example, size 3 gives three bytes of 0x20 in the sign's text.
				return AlphaProtocol.Bytes(new string(' ', mySize));
			}
		}
		public override string DecodeAnswer(System.Collections.ArrayList answer)
		{
			return myProtocol.Decode(answer);
		}

	}
	/// <summary>
	/// Alpha framing and code tables for one sign address. Commands are looked up by name, and
	/// options are looked up as "EnumType.Member".
	/// </summary>
	public class AlphaProtocol : ILedProtocol
	{
		string myName;
		System.Collections.Hashtable myProtocolTable;
		int mySignAddress;
		int myFreePointer;
		System.Collections.ArrayList myHeader;
		byte[] myFileLabels;
		bool[] myFreeLabels;
		/// <summary>
		/// Every frame is Header (five NULs, SOH, type 'Z', the address in two hex digits, STX),
		/// a command code, a file label, the data and End (EOT).
		/// </summary>
		public AlphaProtocol(int Ledaddress)
		{
			myName = "Alpha";
			// The pool of string-file labels, with a parallel array of free flags at the same
			// index.
			myFileLabels= new byte[4]{0xF6,0xF7,0xF8,0xF9};
			myFreeLabels = new bool[4]{true,true,true,true};
			myProtocolTable = new System.Collections.Hashtable();
			// Commands
			myProtocolTable["WriteText"] = (byte)'A';
			myProtocolTable["ReadText"] = (byte)'B';
			myProtocolTable["WriteSpecial"] = (byte)'E';
			myProtocolTable["ReadSpecial"] = (byte)'F';
			myProtocolTable["WriteString"] = (byte)'G';
			myProtocolTable["ReadString"] = (byte)'H';
			// Special functions (their label)
			myProtocolTable["SetTime"] = (byte)0x20;
			myProtocolTable["Speaker"] = (byte)0x21;
			myProtocolTable["MemoryConfig"] = (byte)0x24;
			myProtocolTable["TimeFormat"] = (byte)0x27;
			myProtocolTable["Tone"] = (byte)0x28;
			myProtocolTable["FirmWare"] = (byte)0x2A;
			myProtocolTable["Address"] = (byte)0x2B;
			myProtocolTable["ReleaseDate"] = (byte)0x2E;
			// Codes inside a text
			myProtocolTable["Mode"] = (byte)0x1B;
			myProtocolTable["Colour"] = (byte)0x1C;
			myProtocolTable["CallString"] = (byte)0x10;
			myProtocolTable["NewLine"] = (byte)0x0D;
			// Options
			AddCodes(typeof(LedDisplayMode), 'a');
			AddCodes(typeof(LedColor), '1');
			myProtocolTable["LedTimeFormat.Hours12"] = (byte)'S';
			myProtocolTable["LedTimeFormat.Hours24"] = (byte)'M';
			myProtocolTable["LedTones.On"] = (byte)'A';
			myProtocolTable["LedTones.Off"] = (byte)'B';
			myProtocolTable["LedTones.Beep"] = (byte)'0';
			myProtocolTable["LedTones.Programmable"] = (byte)'2';
			myProtocolTable["LedFileType.Text"] = (byte)'A';
			myProtocolTable["LedFileType.String"] = (byte)'B';
			Address = Ledaddress;
		}

		/// <summary>
		/// Codes the members of the enum in order, from the first code on.
		/// </summary>
		private void AddCodes(System.Type options, char first)
		{
			// The code is first plus the member's value. For example, a member with value 2 under
			// '1' gets '3' (0x33).
			foreach(System.Enum option in System.Enum.GetValues(options))
				myProtocolTable[options.Name+"."+option.ToString()] = (byte)(first + System.Convert.ToInt32(option));
		}

		public int Address
		{
			get{return mySignAddress;}
			set
			{
				mySignAddress = value;
				// Rebuilt whenever the address changes. For example, address 10 appends "0A",
				// giving 5 NULs, SOH, 'Z', 0x30, 0x41 and STX, ten bytes in all.
				myHeader = new System.Collections.ArrayList(new byte[]{0x00,0x00,0x00,0x00,0x00,0x01,(byte)'Z'});
				myHeader.AddRange(Bytes(value.ToString("X2")));
				myHeader.Add((byte)0x02);
			}
		}
		public string Name{get{return myName;}}

		public byte Code(System.Enum enumoption)
		{
			return Code(enumoption.GetType().Name+"."+enumoption.ToString());
		}
		public byte Code(string codename)
		{
			// Unknown names throw instead of sending a wrong byte.
			if(!myProtocolTable.ContainsKey(codename))
				throw new System.ArgumentException("No "+myName+" code for "+codename, "codename");
			return (byte)myProtocolTable[codename];
		}
		public System.Collections.ArrayList Header
		{
			get{return myHeader;}
		}

		public byte End()
		{
			return 0x04;
		}
		/// <summary>
		/// The first free label of the pool, now taken; 0xFF when all are taken.
		/// </summary>
		public byte GetFreeLabel()
		{
			lock(myFreeLabels)
			{
				// The shared myFreePointer field serves as the loop counter; the first free flag
				// wins, so labels go out in pool order.
				for(myFreePointer = 0; myFreePointer < myFileLabels.Length; myFreePointer++)
				{
					if(myFreeLabels[myFreePointer])
					{
						myFreeLabels[myFreePointer] = false;
						return myFileLabels[myFreePointer];
					}
				}
			}
			return 0xFF;
		}
		public void FreeLabel(byte flabel)
		{
			// Labels outside the pool, 0xFF among them, are ignored.
			int index = System.Array.IndexOf(myFileLabels, flabel);
			if(index >= 0)
				myFreeLabels[index] = true;
		}

		/// <summary>
		/// One frame: header, command code, label, data, end.
		/// </summary>
		public System.Collections.ArrayList Frame(string command, byte label, System.Collections.ArrayList data)
		{
			// A new list is started from the header, so the shared header stays unchanged. With no
			// data a frame is 13 bytes: ten header bytes, command, label and EOT.
			System.Collections.ArrayList frame = new System.Collections.ArrayList(myHeader);
			frame.Add(Code(command));
			frame.Add(label);
			frame.AddRange(data);
			frame.Add(End());
			return frame;
		}

		/// <summary>
		/// The data of an answer frame (after STX, command and label, up to ETX or End); "" when
		/// the answer holds no frame.
		/// </summary>
		public string Decode(System.Collections.ArrayList answer)
		{
			// A null answer, or one without STX, returns "".
			int start = answer == null ? -1 : answer.IndexOf((byte)0x02);
			System.Text.StringBuilder data = new System.Text.StringBuilder();
			if(start < 0)
				return "";
			// Skips STX, command and label. For example, 02 'H' F6 'A' 'B' 04 decodes to "AB".
			for(int i = start + 3; i < answer.Count && (byte)answer[i] != End() && (byte)answer[i] != 0x03; i++)
				data.Append((char)(byte)answer[i]);
			return data.ToString();
		}

		public static System.Collections.ArrayList Bytes(string text)
		{
			// Encoded as ASCII, so characters outside ASCII become '?' bytes.
			return new System.Collections.ArrayList(System.Text.Encoding.ASCII.GetBytes(text));
		}
	}
	public partial class AlphaString : IntString
	{
		/// <summary>
		/// The Alpha string field; its frames go to its own string file under myFileLabel.
		/// </summary>
		AlphaProtocol myProtocol;

		/// <summary>
		/// Takes the control's text, colour, size and visibility and passes the change on to the
		/// text frame that holds this field.
		/// </summary>
		public override void stringcontrol_PropertyChanged(Obratec.DataBinding.IBindingSource sender,string path, System.EventArgs args)
		{
			Take();
			NotifySubscribers(path, args);
		}
		public override void SetSize(int size)
		{
			mySize = size;
			// Unlike the base SetSize, this one notifies "Size" so subscribers hear of the new
			// size.
			NotifyPropertyChanged("Size");
		}
		/// <summary>
		/// Writes the text to the field's string file; nothing without a file label.
		/// </summary>
		public override System.Collections.ArrayList SetCode
		{
			get
			{
				return Commands("Set", "WriteString", AlphaProtocol.Bytes(myText));
			}
		}
		public override System.Collections.ArrayList ReadCode
		{
			get
			{
				return Commands("Read", "ReadString", new System.Collections.ArrayList());
			}
		}
		/// <summary>
		/// Lays out a string file of Size characters under the field's label.
		/// </summary>
		public override System.Collections.ArrayList SetMemoryConfigCode
		{
			get
			{
				System.Collections.ArrayList data = new System.Collections.ArrayList();
				data.Add(myFileLabel);
				data.Add(myProtocol.Code(LedFileType.String));
				// The size is four hex digits. For example, 20 characters give "0014".
				data.AddRange(AlphaProtocol.Bytes(mySize.ToString("X4")));
				System.Collections.ArrayList commands = new System.Collections.ArrayList();
				// The layout goes as a WriteSpecial frame whose label byte is the MemoryConfig
				// code.
				if(myFileLabel != 0xFF)
					commands.Add(new LedCommand("Set", this, myProtocol.Frame("WriteSpecial", myProtocol.Code("MemoryConfig"), data)));
				return commands;
			}
		}
		/// <summary>
		/// Colour and call of the string file, for the text; nothing when hidden or without label.
		/// </summary>
		public override System.Collections.ArrayList CallCode
		{
			get
			{
				System.Collections.ArrayList code = new System.Collections.ArrayList();
				// For example, label 0xF6 in a colour coded '2' gives 1C 32 10 F6.
				if(myVisible && myFileLabel != 0xFF)
					code.AddRange(new byte[]{myProtocol.Code("Colour"), myProtocol.Code((LedColor)myColor), myProtocol.Code("CallString"), myFileLabel});
				return code;
			}
		}
		public override string DecodeAnswer(System.Collections.ArrayList answer)
		{
			return myProtocol.Decode(answer);
		}
		private System.Collections.ArrayList Commands(string command, string code, System.Collections.ArrayList data)
		{
			System.Collections.ArrayList commands = new System.Collections.ArrayList();
			// With no file label the list is empty, so callers queue nothing.
			if(myFileLabel != 0xFF)
				commands.Add(new LedCommand(command, this, myProtocol.Frame(code, myFileLabel, data)));
			return commands;
		}
	}

	public partial class AlphaTextFrame:TextFrame
	{
		AlphaProtocol myProtocol;
		/// <summary>
		/// Handed to the string and blank fields this frame creates, so they all share one code
		/// table and label pool.
		/// </summary>
		public AlphaProtocol Protocol{get{return myProtocol;}}
		public override IntString CreateStringField(LedControls.LedString stringcontrol, ref LedConnections.ILedConnection connection)
		{
			return new AlphaString(ref connection, stringcontrol, myProtocol);
		}
		public override IntBlank CreateBlankField(int size, ref LedConnections.ILedConnection connection)
		{
			return new AlphaBlank(ref connection, size, myProtocol);
		}
	}
	/// <summary>
	/// A gap of Size characters in a text frame; it has no file label of its own (0xFF from the
	/// constructor).
	/// </summary>
	public abstract class IntBlank : IintField
	{
		protected string myText;
		protected int mySize;
		protected bool myVisible;
		protected byte myFileLabel;
		protected LedConnections.ILedConnection myConnection;

		public IntBlank(ref LedConnections.ILedConnection connection, int size)
		{
			mySize = size;
			myConnection = connection;
			myFileLabel = 0xFF;
		}
		public void SetConnection(ref LedConnections.ILedConnection connection){myConnection = connection;}
		public byte FileLabel{get{return myFileLabel;}}

		public virtual void Set()
		{
			foreach(LedCommand command in SetCode)myConnection.Send((System.Collections.ArrayList)command.Argument);
		}
		public abstract System.Collections.ArrayList SetCode
		{
			get;
		}
		public abstract System.Collections.ArrayList ReadCode
		{
			get;
		}
		public abstract System.Collections.ArrayList SetMemoryConfigCode{get;}
		public abstract System.Collections.ArrayList CallCode{get;}
		public abstract string DecodeAnswer(System.Collections.ArrayList answer);
		public void SetSize(int size){mySize = size;}
		public int Size {get{return mySize;}set{mySize = value;}}
		public bool Visible{get{return myVisible;}set{myVisible = value;}}
	}
}
