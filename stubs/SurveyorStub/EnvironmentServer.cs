// Stand-in for the Surveyor server's environment: its configuration, frames, monuments and
// bundle manager, with the events a real environment raises.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Ralronix.Common.Communication;
using Ralronix.Surveyor.Configuration;
using Ralronix.Surveyor.ObjectModel;
using Environment = Ralronix.Surveyor.ObjectModel.Environment;

namespace Ralronix.Surveyor.Stub
{
    /// <summary>
    /// While running, every 200 ms each enabled frame computes its position and pushes it to its
    /// event port, and every second the environment raises Refreshed. Its lease is a real one,
    /// which clients sponsor.
    /// </summary>
    public class EnvironmentServer : Environment
    {
        public const int TickMilliseconds = 200;

        private SurveyorConfiguration _configuration = new SurveyorConfiguration();
        private List<FrameServer> _frames = new List<FrameServer>();
        private BundleManagerServer _bundleManager;
        private Timer _timer;
        private int _ticks;
        private bool _running;
        private bool _locked;

        public override event EventHandler Started;
        public override event EventHandler Stopped;
        public override event EventHandler Stopping;
        public override event EventHandler ConfigurationChanged;
        public override event EventHandler Refreshed;
        public override event EventHandler TransmittersLockChanged;
        public override event EventHandler<DigitalIoEventArgs> DigitalIoRaised;

        public EnvironmentServer()
        {
            _bundleManager = new BundleManagerServer(this);
        }

        internal void Open()
        {
            _timer = new Timer(Tick, null, TickMilliseconds, TickMilliseconds);
        }

        internal void Close()
        {
            _timer.Dispose();
            lock (_frames)
            {
                foreach (FrameServer frame in _frames)
                    frame.Close();
            }
            _bundleManager.Close();
            System.Runtime.Remoting.RemotingServices.Disconnect(this);
        }

        private void Tick(object state)
        {
            if (!_running)
                return;
            foreach (Frame frame in Frames)
                ((FrameServer)frame).CalculatePosition();
            if (++_ticks % (1000 / TickMilliseconds) == 0)
                EventShim.RaiseEvent(ref Refreshed, this, EventArgs.Empty);
        }

        /// <summary>
        /// A simulated digital input of the environment.
        /// </summary>
        public void RaiseDigitalIo(int channel, bool on)
        {
            DigitalIoEventArgs e = new DigitalIoEventArgs();
            e.Channel = channel;
            e.On = on;
            EventShim<DigitalIoEventArgs>.RaiseEvent(ref DigitalIoRaised, this, e, false);
        }

        public override bool Running
        {
            get { return _running; }
        }

        public override bool TransmitterCalibrationLocked
        {
            get { return _locked; }
            set
            {
                if (_locked == value)
                    return;
                _locked = value;
                EventShim.RaiseEvent(ref TransmittersLockChanged, this, EventArgs.Empty);
            }
        }

        public override BundleManager BundleManager
        {
            get { return _bundleManager; }
        }

        public override ReadOnlyCollection<Frame> Frames
        {
            get
            {
                lock (_frames)
                    return new List<Frame>(_frames.ToArray()).AsReadOnly();
            }
        }

        internal SurveyorConfiguration Configuration
        {
            get { return _configuration; }
        }

        public override SurveyorConfiguration GetConfiguration()
        {
            return _configuration;
        }

        /// <summary>
        /// Frames follow the new configuration: those it names keep running with their new
        /// settings, new names get a frame, and frames it no longer names are closed.
        /// </summary>
        public override void SetConfiguration(SurveyorConfiguration config)
        {
            lock (_frames)
            {
                foreach (FrameServer frame in _frames.ToArray())
                {
                    FrameConfiguration frameConfig = config.Frames.Find(f => f.Name == frame.Name);
                    if (frameConfig == null)
                    {
                        frame.Close();
                        _frames.Remove(frame);
                    }
                    else
                        frame.Configuration = frameConfig;
                }
                foreach (FrameConfiguration frameConfig in config.Frames)
                {
                    if (GetFrame(frameConfig.Name) == null)
                        _frames.Add(new FrameServer(this, frameConfig, _frames.Count));
                }
                _configuration = config;
            }
            EventShim.RaiseEvent(ref ConfigurationChanged, this, EventArgs.Empty);
        }

        public override Frame GetFrame(string frameName)
        {
            lock (_frames)
                return _frames.Find(f => f.Name == frameName);
        }

        public override EnvironmentSnapshot GetSnapshot()
        {
            EnvironmentSnapshot snapshot = new EnvironmentSnapshot();
            snapshot.Running = _running;
            snapshot.Time = DateTime.Now;
            List<FrameData> data = new List<FrameData>();
            foreach (Frame frame in Frames)
                data.Add(frame.GetData());
            snapshot.Frames = data.ToArray();
            return snapshot;
        }

        public override void SetDetectorNoiseThreshold(int threshold)
        {
            _configuration.DetectorNoiseThreshold = threshold;
        }

        public override void SetDetectorNoiseFloor(int noiseFloor)
        {
            _configuration.DetectorNoiseFloor = noiseFloor;
        }

        public override void Start()
        {
            if (_running)
                return;
            _running = true;
            EventShim.RaiseEvent(ref Started, this, EventArgs.Empty);
        }

        public override void Stop()
        {
            if (!_running)
                return;
            EventShim.RaiseEvent(ref Stopping, this, EventArgs.Empty);
            _running = false;
            EventShim.RaiseEvent(ref Stopped, this, EventArgs.Empty);
        }

        public override void AddFrame(FrameConfiguration frameConfig)
        {
            lock (_frames)
            {
                if (GetFrame(frameConfig.Name) != null)
                    throw new ArgumentException("A frame named " + frameConfig.Name + " already exists.");
                _configuration.Frames.Add(frameConfig);
                _frames.Add(new FrameServer(this, frameConfig, _frames.Count));
            }
        }

        public override void EnableFrame(string frameName, bool enable)
        {
            FrameServer frame = (FrameServer)GetFrame(frameName);
            if (frame == null)
                throw new ArgumentException("No frame named " + frameName);
            frame.Configuration.Enabled = enable;
        }

        public override void ClearMonuments()
        {
            _configuration.Monuments.Clear();
        }

        public override void AddMonuments(IEnumerable<MonumentConfiguration> monuments)
        {
            _configuration.Monuments.AddRange(monuments);
        }
    }
}
