/*
 * Wraps a remote Frame so that local .NET and COM clients can use it. Calls are forwarded straight
 * to the remote frame, and events are fanned out through paired C# and COM events. Each event kind
 * keeps one subscriber count, shared by its C# and COM forms. The first subscriber opens the
 * upstream source and removing the last one tears it down. Position changes arrive over a TCP
 * connection that is read in an asynchronous receive loop. Button and digital I/O events come from
 * a shim handler subscribed to the remote frame.
 */
namespace Ralronix.Surveyor
{
    using System;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using Ralronix.Common.Communication;
    using Ralronix.Surveyor.Configuration;
    using Ralronix.Surveyor.ObjectModel;

    /// <summary>
    /// IFrameEvents is the COM source interface, so COM sinks bind to the public events whose names
    /// match its methods: PositionChangedEvent, ButtonPressedEvent and DigitalIoFiredEvent.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Ralronix.Surveyor.FrameProxy")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4854D849-CB91-4281-9C90-3B0F27817012")]
    [ComSourceInterfaces(typeof(IFrameEvents))]
    public class FrameProxy : Frame, IFrame
    {
        /// <summary>
        /// Delegate used for raising .NET events.
        /// </summary>
        private event EventHandler<FramePositionChangedEventArgs> CSharpPositionChangedEvent;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public delegate void PositionChangedEventHandler(IFramePositionChangedEventArgs args);

        public override event EventHandler<FramePositionChangedEventArgs> PositionChanged
        {
            add
            {
                // The count is raised before the handler is stored. If opening the socket throws,
                // the handler is never added. Removal runs in the reverse order.
                this.PositionChangedClientAdded();
                this.CSharpPositionChangedEvent += value;
            }
            remove
            {
                this.CSharpPositionChangedEvent -= value;
                this.PositionChangedClientRemoved();
            }
        }

        /// <summary>
        /// Delegate used for raising ActiveX events.
        /// </summary>
        private event PositionChangedEventHandler ComPositionChangedEvent;

        /// <summary>
        /// .NET converts the C# event to this .NET Event when using COM
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event PositionChangedEventHandler PositionChangedEvent
        {
            // COM twin of PositionChanged that shares positionChangedClients with it. The
            // connection opened for a COM sink stays up while any C# handler remains, and the
            // reverse also holds.
            add
            {
                this.PositionChangedClientAdded();
                this.ComPositionChangedEvent += value;
            }
            remove
            {
                this.ComPositionChangedEvent -= value;
                this.PositionChangedClientRemoved();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public delegate void ButtonPressedEventHandler(IProbeButtonEventArgs args);

        /// <summary>
        /// .NET converts the C# event to this .NET Event when using COM
        /// </summary>
        private event ButtonPressedEventHandler ComButtonPressedEvent;
        private event EventHandler<ProbeButtonEventArgs> CSharpButtonPressedEvent;

        /// <summary>
        /// .NET converts the C# event to this .NET Event when using COM
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ButtonPressedEventHandler ButtonPressedEvent
        {
            add
            {
                this.ButtonPressedClientAdded();
                this.ComButtonPressedEvent += value;
            }
            remove
            {
                this.ComButtonPressedEvent -= value;
                this.ButtonPressedClientRemoved();
            }
        }
        public override event  EventHandler<ProbeButtonEventArgs> ButtonPressed
        {
            add
            {
                this.ButtonPressedClientAdded();
                this.CSharpButtonPressedEvent += value;
            }
            remove
            {
                this.CSharpButtonPressedEvent -= value;
                this.ButtonPressedClientRemoved();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public delegate void DigitalIoFiredEventHandler(IDigitalIoEventArgs args);

        /// <summary>
        /// Delegate used for raising ActiveX events.
        /// </summary>
        private event DigitalIoFiredEventHandler ComDigitalIoFiredEvent;
        private event EventHandler<DigitalIoEventArgs> CSharpDigitalIoFiredEvent;

        /// <summary>
        /// Delegate used for raising ActiveX events.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event DigitalIoFiredEventHandler DigitalIoFiredEvent
        {
            add
            {
                this.DigitalIoFiredClientAdded();
                this.ComDigitalIoFiredEvent += value;
            }
            remove
            {
                this.ComDigitalIoFiredEvent -= value;
                this.DigitalIoFiredClientRemoved();
            }
        }
        public override event EventHandler<DigitalIoEventArgs> DigitalIoFired
        {
            add
            {
                this.DigitalIoFiredClientAdded();
                this.CSharpDigitalIoFiredEvent += value;
            }
            remove
            {
                this.CSharpDigitalIoFiredEvent -= value;
                this.DigitalIoFiredClientRemoved();
            }
        }
        /// <summary>
        /// All pass-through calls go to this frame, and it is the source of button and digital I/O
        /// events. For position events only its event port is read.
        /// </summary>
        private Frame _remoteFrame;

        /// <summary>
        /// How many position-changed event subscribers the proxy has
        /// </summary>
        private int positionChangedClients = 0;

        /// <summary>
        /// These count live subscribers across the C# and COM forms of each event. Zero means the
        /// hook on the remote side is not installed.
        /// </summary>
        private int buttonPressedClients = 0;
        private int digitalIoFiredClients = 0;

        //surveyor Server i.p
        private IPAddress _serverAddress;

        /// <summary>
        /// The first position subscriber creates this event connection. Each read lands in _buffer,
        /// and _formatter turns the bytes read into event objects.
        /// </summary>
        private Socket _socket;
        private byte[] _buffer;
        private ObjectFormatter _formatter;

        /// <summary>
        /// Shim handlers installed on the remote frame, kept so the same instances can be detached
        /// when the last subscriber leaves.
        /// </summary>
        private EventHandler<ProbeButtonEventArgs> _buttonPressedHandler;
        private EventHandler<DigitalIoEventArgs> _digitalIoFiredHandler;

        #region PositionChanged

        private void PositionChangedClientAdded()
        {
            // On the first subscriber, a new formatter and socket are created. The socket connects
            // to the stored server address on the port the remote frame reports, and the first
            // asynchronous read starts.
            if (this.positionChangedClients <= 0)
            {            
                _formatter = new ObjectFormatter();
                try
                {

                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    _socket.Connect(_serverAddress, GetEventPort());
                    _socket.BeginReceive(_buffer,0,_buffer.Length,SocketFlags.None,OnSocketDataReceived, null); 

                }
                catch (Exception)
                {
                    // On any failure the partly opened socket is closed and the exception is
                    // rethrown. The count is not raised, so the next subscriber tries to connect
                    // again.
                    if (_socket != null)
                        _socket.Close();
                    throw;
                }
                this.positionChangedClients = 1;
            }
            else
            {
                this.positionChangedClients++;
            }
        }

        /// <summary>
        /// Completion callback of the receive loop. Each call handles one read and then starts the
        /// next read into the same buffer, unless the connection has ended.
        /// </summary>
        private void OnSocketDataReceived(IAsyncResult result)
        {
            int dataSize = 0;
            try
            {
                // If EndReceive throws, or returns 0 bytes because the server closed the
                // connection, the socket is closed and the loop ends without restarting.
                dataSize=_socket.EndReceive(result);
            }
            catch
            {
                _socket.Close();
                return;
            }
            if (dataSize == 0)
            {
                _socket.Close();
                return;
            }
            // Only the bytes this read filled are copied, so stale data further on in the
            // 1024-byte buffer is not deserialized. For example, a 300-byte read yields a 300-byte
            // array.
            byte[] eventBytes = new byte[dataSize];
            Array.Copy(_buffer, eventBytes, dataSize);


            object[] events=_formatter.Deserialize(eventBytes);
            // Objects of any other type in the batch are ignored. Each position update is raised
            // with this proxy as the sender.
            foreach(object eventObj in events)
            {
                if (eventObj is FramePositionChangedEventArgs)
                {
                    remoteFrame_PositionChanged(this, eventObj as FramePositionChangedEventArgs);
                }
            }

            try
            {
                // The next read is posted only after the handlers have run on this callback.
                _socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, OnSocketDataReceived, null);
            }
            catch (Exception)
            {
                _socket.Close();
            }
        }


        private void PositionChangedClientRemoved()
        {

            // The socket is closed once the count drops to zero or below. The count is then
            // clamped to zero, so a later add takes the first-subscriber path again.
            this.positionChangedClients--;
            if (this.positionChangedClients <= 0)
            {
                _socket.Close();
                this.positionChangedClients = 0;
            }
        }

        #endregion

        #region ButtonPressed

        private void ButtonPressedClientAdded()
        {
            if (this.buttonPressedClients <= 0)
            {
                // Only the first subscriber installs a handler on the remote frame; later ones
                // only raise the count. The remote frame therefore sees one subscription however
                // many local clients there are.
                this._buttonPressedHandler = EventShim<ProbeButtonEventArgs>.Create(this.remoteFrame_ButtonPressed,true);
                this._remoteFrame.ButtonPressed += this._buttonPressedHandler;
                this.buttonPressedClients = 1;
            }
            else
            {
                this.buttonPressedClients++;
            }
        }

        private void ButtonPressedClientRemoved()
        {
            this.buttonPressedClients--;
            if (this.buttonPressedClients <= 0)
            {
                // Detaches the instance that was stored when the handler was installed.
                this._remoteFrame.ButtonPressed -= this._buttonPressedHandler;
                this.buttonPressedClients = 0;
            }
        }

        #endregion

        #region DigitalIoFired

        private void DigitalIoFiredClientAdded()
        {
            if (this.digitalIoFiredClients <= 0)
            {
                this._digitalIoFiredHandler = EventShim<DigitalIoEventArgs>.Create(this.remoteFrame_DigitalIoFired, true);
                this._remoteFrame.DigitalIoFired += this._digitalIoFiredHandler;
                this.digitalIoFiredClients = 1;
            }
            else
            {
                this.digitalIoFiredClients++;
            }
        }

        private void DigitalIoFiredClientRemoved()
        {
            this.digitalIoFiredClients--;
            if (this.digitalIoFiredClients <= 0)
            {
                this._remoteFrame.DigitalIoFired -= this._digitalIoFiredHandler;
                this.digitalIoFiredClients = 0;
            }
        }

        #endregion

        #region Pass-through methods

        public override System.Collections.ObjectModel.ReadOnlyCollection<DatumPoint> DatumPoints
        {
            get { return this._remoteFrame.DatumPoints; }
        }

        public override FrameCalibrator Calibrator
        {
            get { return this._remoteFrame.Calibrator; }
        }

        public override ProbeTip ProbeTip 
        {
            get { return this._remoteFrame.ProbeTip; }
            set { this._remoteFrame.ProbeTip = value; }

        }

        public override void AddProbeTip(ProbeTip probeTip)
        {
            this._remoteFrame.AddProbeTip(probeTip);
        }

        #endregion

        #region Construction

        /// <summary>
        /// create a new frameproxy- sort of like the old frame class
        /// This doesnt do anything- it simply creates a client to connect to a surveyor
        /// </summary>
        /// <param name="remoteFrame">The remote frame to proxy</param>
        /// <param name="address">The address of the surveyor server</param>
        public FrameProxy(Frame remoteFrame, IPAddress address)
        {
            // Nothing is connected here. The first position subscriber opens the socket later.
            this._serverAddress = address;

            this._remoteFrame = remoteFrame;
            // A single read can deliver at most 1024 bytes to OnSocketDataReceived.
            _buffer= new byte[1024];
        }
        #endregion

       
        #region Pass to base

        public override void ResetFrameTipFilter()
        {
            this._remoteFrame.ResetFrameTipFilter();
        }

        public override void CalculatePosition()
        {
            this._remoteFrame.CalculatePosition();
        }

        public override FrameConfiguration GetConfiguration()
        {
            return this._remoteFrame.GetConfiguration();
        }

        public override FrameData GetData()
        {
            return this._remoteFrame.GetData();
        }

        [Obsolete]
        public override string GetRawData()
        {
            return this._remoteFrame.GetRawData();
        }

        public override DatumPoint GetDatumPoint(string datumName)
        {
            return this._remoteFrame.GetDatumPoint(datumName);
        }

        /// <summary>
        /// The first position subscriber reads this to choose the server port for the event stream.
        /// </summary>
        public override int GetEventPort()
        {
            return this._remoteFrame.GetEventPort();
        }

        public override void ResetDetectorRays(string detectorName)
        {
            this._remoteFrame.ResetDetectorRays(detectorName);
        }

        public override void SetDatumPoint(DatumPoint datum)
        {
            this._remoteFrame.SetDatumPoint(datum);
        }
        #endregion

        /// <summary>
        /// Raises the C# event through EventShim, then the COM event. The COM delegate is copied to
        /// a local first, so a sink removed between the null check and the call cannot cause a null
        /// invocation.
        /// </summary>
        private void remoteFrame_PositionChanged(object sender, FramePositionChangedEventArgs e)
        {
            EventShim<FramePositionChangedEventArgs>.RaiseEvent(ref CSharpPositionChangedEvent, sender, e, true);

            PositionChangedEventHandler dele = this.ComPositionChangedEvent;
            if (dele != null)
                dele(e);
        }

        private void remoteFrame_ButtonPressed(object sender, ProbeButtonEventArgs e)
        {

            EventShim<ProbeButtonEventArgs>.RaiseEvent(ref this.CSharpButtonPressedEvent, sender, e, true);

            ButtonPressedEventHandler dele = this.ComButtonPressedEvent;
            if (dele != null)
                dele(e);
        }

        private void remoteFrame_DigitalIoFired(object sender, DigitalIoEventArgs e)
        {
            // Only events whose On flag is false reach local subscribers. Events with On set are
            // dropped here.
            if (e.On)
                return;
            
            EventShim<DigitalIoEventArgs>.RaiseEvent(ref this.CSharpDigitalIoFiredEvent, sender, e, true);

            DigitalIoFiredEventHandler dele = this.ComDigitalIoFiredEvent;
            if (dele != null)
                dele(e);
        }

        /// <summary>
        /// The explicit IFrame members adapt the COM interface to the overrides above. For example,
        /// GetData returns the remote FrameData as IFrameData.
        /// </summary>
        IFrameData IFrame.GetData()
        {
            return this.GetData();
        }

        public override void SetProbeLed(bool on)
        {

            this._remoteFrame.SetProbeLed(on);
        }

        void IFrame.SetProbeTip(string name)
        {
            // The name is looked up among this frame's configured probe tips. An unknown name
            // throws ArgumentException and leaves the current tip unchanged. Otherwise the tip is
            // set through the ProbeTip property, which passes it on to the remote frame.
            var config = this.GetConfiguration();
            ProbeTip tip = config.ProbeTips.Get(name);
            if (tip == null)
                throw new ArgumentException("probe tip: " + name + " does not exist in configuration");
            this.ProbeTip = tip;
        }

        IDatumPoint IFrame.GetDatumPoint(string name)
        {
            return this.GetDatumPoint(name);
        }

        void IFrame.SetDatumPoint(IDatumPoint datum)
        {
            // An IDatumPoint that is not a DatumPoint becomes null through the as cast, and that
            // null is what reaches the remote frame.
            this.SetDatumPoint(datum as DatumPoint);
        }
    }
}
