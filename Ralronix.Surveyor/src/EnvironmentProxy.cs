/*
 * Wraps a remote Environment reached over .NET remoting. It forwards property reads,
 * configuration, start/stop and monument calls straight to that object, and keeps FrameProxy
 * wrappers for its frames in a list and in a name-keyed dictionary. Remote events are relayed to
 * local subscribers with the proxy as sender. For most events the proxy holds a subscription on
 * the remote object only while at least one local handler is attached. The explicit IEnvironment
 * members expose the same operations to COM clients, and the DigitalIoRaisedEvent event serves as
 * the COM event source.
 */
using System;
using System.Collections.Generic;
using Ralronix.Common.Communication;
using Ralronix.Surveyor.ObjectModel;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Collections;
using System.Net;
using System.ComponentModel;
using System.Runtime.Remoting.Lifetime;
using Environment = Ralronix.Surveyor.ObjectModel.Environment;


namespace Ralronix.Surveyor
{
    [ComVisible(true)]
    [Guid("0B5C2B77-B839-4f93-9432-5404E6BCEFF7")]
    [ProgId("Ralronix.Surveyor.EnvironmentProxy")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IEnvironmentEvents))]  
    public class EnvironmentProxy : Environment, IEnvironment
    {
        /// <summary>
        /// Registered with the remote object's lifetime lease in the constructor, with a ten-second
        /// value passed to it.
        /// </summary>
        private CaoSponsor _sponsor;

        private Environment _remoteEnvironment;
        /// <summary>
        /// Holds the FrameProxy wrappers in the order they were created; Frames exposes this list
        /// read-only.
        /// </summary>
        private List<Frame> _frames;
        /// <summary>
        /// Keyed by frame name and holding the same instances as _frames; Dictionary.Add throws on
        /// a duplicate name.
        /// </summary>
        private Dictionary<String, FrameProxy> _frameDictionary;

        /// <summary>
        /// The C# and COM subscriber lists below are both fed from the single remote
        /// DigitalIoRaised subscription.
        /// </summary>
        private event EventHandler<DigitalIoEventArgs> CSharpDigitalIoRaisedEvent;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public delegate void DigitalIoRaisedEventHandler(Ralronix.Surveyor.ObjectModel.IDigitalIoEventArgs args);        
        private event DigitalIoRaisedEventHandler ComDigitalIoRaisedEvent;

        public override Boolean Running
        {
            get { return _remoteEnvironment.Running; }
        }

        public override Boolean TransmitterCalibrationLocked
        {
            get
            { return _remoteEnvironment.TransmitterCalibrationLocked; }
            set
            { _remoteEnvironment.TransmitterCalibrationLocked = value;  }
        }

        /// <summary>
        /// Counts local DigitalIo subscribers across both the C# and COM events; the remote
        /// subscription exists only while this is above zero.
        /// </summary>
        Int32 digitalIoRaisedClients = 0;

        private IPAddress _serverAddress;

        /// <summary>
        /// Local invocation lists; they are null when nobody is subscribed, which the remove
        /// accessors rely on.
        /// </summary>
        private EventHandler _started;
        private EventHandler _stopped;
        private EventHandler _stopping;
        private EventHandler _configChanged;
        private EventHandler _updated;

        /// <summary>
        /// Built once in the constructor so that the same delegate instance is passed to the remote
        /// += and -=; removal from an event only matches an equal delegate.
        /// </summary>
        private EventHandler _startedHandler;
        private EventHandler _stoppedHandler;
        private EventHandler _stoppingHandler;
        private EventHandler _configChangedHandler;
        private EventHandler _updatedHandler;

        public override event EventHandler Started
        {
            // Hooks the remote event only for the first local subscriber. For example, A
            // subscribing leaves one entry and hooks the remote event, while B subscribing makes
            // two entries and does nothing more.
            add
            {
                _started += value;
                if (_started != null && _started.GetInvocationList().Length == 1)
                    _remoteEnvironment.Started += _startedHandler;
            }
            remove
            {
                // Unhooks the remote event only when the last local handler is removed and the
                // list becomes null. Removing A keeps the hook for B.
                _started -= value;
                if (_started == null)
                    _remoteEnvironment.Started -= _startedHandler;
            }
        }
        public override event EventHandler Stopped
        {
            add
            {
                _stopped += value;
                if (_stopped != null && _stopped.GetInvocationList().Length == 1)
                    _remoteEnvironment.Stopped += _stoppedHandler;
            }
            remove
            {
                _stopped -= value;
                if (_stopped == null)
                    _remoteEnvironment.Stopped -= _stoppedHandler;
            }
        }
        public override event EventHandler Stopping
        {
            add
            {
                _stopping += value;
                if (_stopping != null && _stopping.GetInvocationList().Length == 1)
                    _remoteEnvironment.Stopping += _stoppingHandler;
            }
            remove
            {
                _stopping -= value;
                if (_stopping == null)
                    _remoteEnvironment.Stopping -= _stoppingHandler;
            }
        }
        public override event EventHandler ConfigurationChanged
        {
            add
            {
                _configChanged += value;
                if (_configChanged != null && _configChanged.GetInvocationList().Length == 1)
                    _remoteEnvironment.ConfigurationChanged += _configChangedHandler;
            }
            remove
            {
                _configChanged -= value;
                if (_configChanged == null)
                    _remoteEnvironment.ConfigurationChanged -= _configChangedHandler;
            }
        }
        public override event EventHandler Refreshed
        {
            add
            {
                _updated += value;
                if (_updated != null && _updated.GetInvocationList().Length == 1)
                    _remoteEnvironment.Refreshed += _updatedHandler;
            }
            remove
            {
                _updated -= value;
                if (_updated == null)
                    _remoteEnvironment.Refreshed -= _updatedHandler;
            }
        }

        /// <summary>
        /// A plain field-like event; its remote subscription is made unconditionally in the
        /// constructor, not on demand.
        /// </summary>
        public override event EventHandler TransmittersLockChanged;

        public override event EventHandler<DigitalIoEventArgs> DigitalIoRaised
        {
            add
            {
                // Every add counts as a client, even if the same handler is added twice, and every
                // remove decrements the count.
                DigitalIoRaisedClientAdded();
                CSharpDigitalIoRaisedEvent += value;
            }
            remove
            {
                CSharpDigitalIoRaisedEvent -= value;
                DigitalIoRaisedClientRemoved();
            }
        }

        /// <summary>
        /// COM-facing counterpart of DigitalIoRaised, using a delegate that takes
        /// IDigitalIoEventArgs. It is hidden from the editor and shares the client count with the
        /// C# event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event DigitalIoRaisedEventHandler DigitalIoRaisedEvent
        {
            add
            {
                DigitalIoRaisedClientAdded();
                ComDigitalIoRaisedEvent += value;
            }
            remove
            {
                DigitalIoRaisedClientRemoved();
                ComDigitalIoRaisedEvent -= value;
            }
        }

        private EventHandler<DigitalIoEventArgs> _digitalIoRaisedHandler;

        private void DigitalIoRaisedClientAdded()
        {
            // The `<= 0` test also treats a negative count as having no clients: it creates a
            // fresh shim, subscribes it remotely and resets the count to 1.
            if (digitalIoRaisedClients <= 0)
            {
                _digitalIoRaisedHandler = EventShim<DigitalIoEventArgs>.Create(remoteEnvironment_DigitalIoRaised, true);
                _remoteEnvironment.DigitalIoRaised += _digitalIoRaisedHandler;
                digitalIoRaisedClients = 1;
            }
            else
                digitalIoRaisedClients++; 
        }

        private void DigitalIoRaisedClientRemoved()
        {
            // When the count drops to zero or below, the remote handler is removed and the count
            // is clamped to 0, so the next add resubscribes.
            digitalIoRaisedClients--; 
            if (digitalIoRaisedClients <= 0)
            {
                _remoteEnvironment.DigitalIoRaised -= _digitalIoRaisedHandler;
                digitalIoRaisedClients = 0; 
            }
        }
        
        public override BundleManager BundleManager
        {
            get { return _remoteEnvironment.BundleManager; }
        }

        public override ReadOnlyCollection<Frame> Frames
        {
            get
            {
                // AsReadOnly wraps the live list rather than copying it, so frames added later by
                // AddFrame appear through an existing wrapper.
                return _frames.AsReadOnly();
            }
        }

        public EnvironmentProxy(Environment remoteEnvironment, IPAddress address)
        {
            // The lease is obtained from the remote object and this sponsor is registered with it
            // before any other set-up.
            _sponsor = new CaoSponsor(TimeSpan.FromSeconds(10));
            ILease remoteLifeTimeService = (ILease)remoteEnvironment.InitializeLifetimeService();
            remoteLifeTimeService.Register(_sponsor);                     
            _serverAddress = address;
            // Each shim is stored in a field so the matching event accessor can later add and
            // remove that exact delegate.
            _stoppedHandler = EventShim.Create(remoteEnvironment_Stopped);
            _stoppingHandler = EventShim.Create(remoteEnvironment_Stopping);
            _startedHandler = EventShim.Create(remoteEnvironment_Started);
            _configChangedHandler = EventShim.Create(remoteEnvironment_ConfigurationChanged);
            _updatedHandler = EventShim.Create(remoteEnvironment_Updated);
            remoteEnvironment.TransmittersLockChanged += EventShim.Create(remoteEnvironment_TransmitterCalibrationLockChanged); 
            _remoteEnvironment = remoteEnvironment;
            _frames = new List<Frame>();
            _frameDictionary = new Dictionary<string, FrameProxy>();
            // Wraps each frame the remote environment reports at construction time, keyed by the
            // name from its data.
            foreach (Frame frame in _remoteEnvironment.Frames)
            {
                FrameProxy frameProxy = new FrameProxy(frame, address);
                _frames.Add(frameProxy);
                _frameDictionary.Add(frame.GetData().Name, frameProxy);
            }
        }

        public override Configuration.SurveyorConfiguration GetConfiguration()
        {
            return _remoteEnvironment.GetConfiguration();
        }

        public override Frame GetFrame(String frameName)
        {
            // Unknown names give null here, while IEnvironment.GetFrame indexes the dictionary and
            // throws KeyNotFoundException.
            if (_frameDictionary.ContainsKey(frameName) )
                return _frameDictionary[frameName];
            return null;
        }

        public override EnvironmentSnapshot GetSnapshot()
        {
            return _remoteEnvironment.GetSnapshot();
        }

        public override void SetConfiguration(Configuration.SurveyorConfiguration config)
        {
            _remoteEnvironment.SetConfiguration(config);
        }

        public override void SetDetectorNoiseThreshold(Int32 threshold)
        {
            _remoteEnvironment.SetDetectorNoiseThreshold(threshold);
        }

        public override void SetDetectorNoiseFloor(Int32 noiseFloor)
        {
            _remoteEnvironment.SetDetectorNoiseFloor(noiseFloor);
        }

        public override void Start()
        {
            _remoteEnvironment.Start();
        }

        public override void Stop()
        {
            _remoteEnvironment.Stop();
        }

        public override void AddFrame(Configuration.FrameConfiguration frameConfig)
        {
            // The local caches are updated only after the remote call returns, so an exception
            // from the remote AddFrame leaves them unchanged. The new frame is then fetched by
            // name from the remote environment and wrapped.
            _remoteEnvironment.AddFrame(frameConfig);
            Frame frame = _remoteEnvironment.GetFrame( frameConfig.Name );
            FrameProxy fp = new FrameProxy(frame, _serverAddress);
            _frames.Add(fp);
            _frameDictionary.Add(frameConfig.Name, fp);
        }

        public override void EnableFrame(String framename, Boolean enable)
        {
            _remoteEnvironment.EnableFrame(framename, enable);
        }

        public override void ClearMonuments()
        {
            _remoteEnvironment.ClearMonuments();
        }

        public override void AddMonuments(IEnumerable<Configuration.MonumentConfiguration> monuments)
        {
            _remoteEnvironment.AddMonuments(monuments);
        }

        private void remoteEnvironment_Stopped(object sender, EventArgs e)
        {
            // Each relay raises the local list with this proxy as sender and EventArgs.Empty,
            // whatever the remote object sent.
            EventShim.RaiseEvent(ref _stopped, this, EventArgs.Empty, true );
        }

        private void remoteEnvironment_Started(object sender, EventArgs e)
        {
            EventShim.RaiseEvent(ref _started, this, EventArgs.Empty, true);
        }

        private void remoteEnvironment_ConfigurationChanged(object sender, EventArgs e)
        {
            EventShim.RaiseEvent(ref _configChanged, this, EventArgs.Empty, true);
        }

        private void remoteEnvironment_Stopping(object sender, EventArgs e)
        {
            EventShim.RaiseEvent(ref _stopping, this, EventArgs.Empty, true);
        }

        private void remoteEnvironment_Updated(object sender, EventArgs e)
        {
            EventShim.RaiseEvent(ref _updated, this, EventArgs.Empty, true);
        }

        private void remoteEnvironment_TransmitterCalibrationLockChanged(object sender, System.EventArgs e)
        {
            // Raises the field-like event directly.
            EventShim.RaiseEvent(ref TransmittersLockChanged, this, EventArgs.Empty );
        }

        private void remoteEnvironment_DigitalIoRaised(object sender, DigitalIoEventArgs e)
        {
            // C# subscribers receive the remote sender unchanged, unlike the other relays.
            EventShim<DigitalIoEventArgs>.RaiseEvent(ref CSharpDigitalIoRaisedEvent, sender, e, true);
            // Copied to a local before the null check, so a concurrent removal cannot null the
            // delegate between the check and the call.
            DigitalIoRaisedEventHandler comHandler = ComDigitalIoRaisedEvent;
            if (comHandler != null)
            {
                comHandler(e);
            }
        }

        #region IEnvironment Members

        ICollection IEnvironment.Frames
        {
            // Returns the read-only frame collection typed as a non-generic ICollection for COM
            // callers.
            get { return Frames; }
        }

        IFrame IEnvironment.GetFrame(string frameName)
        {
            return _frameDictionary[frameName];
        }

        Configuration.ISurveyorConfiguration IEnvironment.GetConfiguration()
        {
            return GetConfiguration();
        }

        void IEnvironment.SetConfiguration(Configuration.ISurveyorConfiguration config)
        {
            // The cast throws InvalidCastException for any ISurveyorConfiguration that is not a
            // SurveyorConfiguration.
            SetConfiguration( (Configuration.SurveyorConfiguration)config );
        }

        IEnvironmentSnapshot IEnvironment.GetSnapshot()
        {
            return GetSnapshot();
        }

        void IEnvironment.Start()
        {
            Start();
        }

        void IEnvironment.Stop()
        {
            Stop();
        }

        IBundleManager IEnvironment.GetBundleManager()
        {
            // `as` yields null if the remote BundleManager does not implement IBundleManager.
            return BundleManager as IBundleManager;
        }

        #endregion
    }
}
