// Stand-in for a frame of the Surveyor server: a simulated probe moving on a circle, whose tip
// position is computed from the probe tip the client sets, pushed to a TCP event port.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using Ralronix.Common.Communication;
using Ralronix.Surveyor.Configuration;
using Ralronix.Surveyor.ObjectModel;

namespace Ralronix.Surveyor.Stub
{
    /// <summary>
    /// The frame origin circles (radius 100, 36 degrees a second, turning about Z) around
    /// (1000 * index, 0, 0); the tip position is the origin plus the tip offset turned with it.
    /// The event port (127.0.0.1) sends each connection one ObjectFormatter record per position.
    /// </summary>
    public class FrameServer : Frame
    {
        private EnvironmentServer _environment;
        private int _index;
        private DateTime _created = DateTime.Now;
        private ProbeTip _probeTip;
        private List<DatumPoint> _datums = new List<DatumPoint>();
        private bool _probeLed;
        private int _samples;
        private TcpListener _listener;
        private List<Socket> _clients = new List<Socket>();
        private ObjectFormatter _formatter = new ObjectFormatter();

        public override event EventHandler<FramePositionChangedEventArgs> PositionChanged;
        public override event EventHandler<ProbeButtonEventArgs> ButtonPressed;
        public override event EventHandler<DigitalIoEventArgs> DigitalIoFired;

        internal FrameConfiguration Configuration;

        public string Name
        {
            get { return Configuration.Name; }
        }

        public FrameServer(EnvironmentServer environment, FrameConfiguration configuration, int index)
        {
            _environment = environment;
            Configuration = configuration;
            _index = index;
            if (configuration.ProbeTips.Count > 0)
                _probeTip = configuration.ProbeTips[0];
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            _listener.BeginAcceptSocket(OnAccept, null);
        }

        private void OnAccept(IAsyncResult result)
        {
            try
            {
                Socket client = _listener.EndAcceptSocket(result);
                lock (_clients)
                    _clients.Add(client);
                _listener.BeginAcceptSocket(OnAccept, null);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }

        internal void Close()
        {
            _listener.Stop();
            lock (_clients)
            {
                foreach (Socket client in _clients)
                    client.Close();
                _clients.Clear();
            }
            System.Runtime.Remoting.RemotingServices.Disconnect(this);
        }

        /// <summary>
        /// Frames live as long as the server; it disconnects them when it stops.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Simulated probe button press.
        /// </summary>
        public void PressButton(int button)
        {
            ProbeButtonEventArgs e = new ProbeButtonEventArgs();
            e.Button = button;
            EventShim<ProbeButtonEventArgs>.RaiseEvent(ref ButtonPressed, this, e, false);
        }

        /// <summary>
        /// Simulated digital input of the frame.
        /// </summary>
        public void FireDigitalIo(int channel, bool on)
        {
            DigitalIoEventArgs e = new DigitalIoEventArgs();
            e.Channel = channel;
            e.On = on;
            EventShim<DigitalIoEventArgs>.RaiseEvent(ref DigitalIoFired, this, e, false);
        }

        private double Angle
        {
            get { return (DateTime.Now - _created).TotalSeconds * 36.0 * Math.PI / 180.0; }
        }

        public override FrameData GetData()
        {
            double angle = Angle;
            ProbeTip tip = _probeTip ?? new ProbeTip();
            FrameData data = new FrameData();
            data.Name = Name;
            data.Enabled = Configuration.Enabled;
            data.Tracking = _environment.Running && Configuration.Enabled;
            data.ProbeLed = _probeLed;
            data.ProbeTipName = tip.Name;
            data.X = 1000.0 * _index + 100.0 * Math.Cos(angle) + tip.X * Math.Cos(angle) - tip.Y * Math.Sin(angle);
            data.Y = 100.0 * Math.Sin(angle) + tip.X * Math.Sin(angle) + tip.Y * Math.Cos(angle);
            data.Z = tip.Z;
            data.Rz = angle * 180.0 / Math.PI % 360.0;
            data.Samples = _samples;
            data.Time = DateTime.Now;
            return data;
        }

        /// <summary>
        /// Computes the position now and sends it to every event connection (and to remote
        /// subscribers of PositionChanged); while tracked it is one more sample of the tip filter.
        /// </summary>
        public override void CalculatePosition()
        {
            FrameData data = GetData();
            if (data.Tracking)
                data.Samples = ++_samples;
            FramePositionChangedEventArgs e = new FramePositionChangedEventArgs();
            e.Data = data;
            EventShim<FramePositionChangedEventArgs>.RaiseEvent(ref PositionChanged, this, e, false);
            byte[] record = _formatter.Serialize(e);
            lock (_clients)
            {
                foreach (Socket client in _clients.ToArray())
                {
                    try
                    {
                        client.Send(record);
                    }
                    catch (SocketException)
                    {
                        client.Close();
                        _clients.Remove(client);
                    }
                }
            }
        }

        public override ReadOnlyCollection<DatumPoint> DatumPoints
        {
            get { return _datums.AsReadOnly(); }
        }

        public override FrameCalibrator Calibrator
        {
            get
            {
                FrameCalibrator calibrator = new FrameCalibrator();
                calibrator.FrameName = Name;
                calibrator.Calibrated = _created;
                return calibrator;
            }
        }

        public override ProbeTip ProbeTip
        {
            get { return _probeTip; }
            set { _probeTip = value; }
        }

        /// <summary>
        /// A tip of the same name is replaced.
        /// </summary>
        public override void AddProbeTip(ProbeTip probeTip)
        {
            ProbeTip existing = Configuration.ProbeTips.Get(probeTip.Name);
            if (existing != null)
                Configuration.ProbeTips.Remove(existing);
            Configuration.ProbeTips.Add(probeTip);
        }

        public override void ResetFrameTipFilter()
        {
            _samples = 0;
        }

        public override void ResetDetectorRays(string detectorName)
        {
            _samples = 0;
        }

        public override FrameConfiguration GetConfiguration()
        {
            return Configuration;
        }

        [Obsolete]
        public override string GetRawData()
        {
            FrameData data = GetData();
            return String.Format("{0} {1:F3} {2:F3} {3:F3} {4:F3}", Name, data.X, data.Y, data.Z, data.Rz);
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public override DatumPoint GetDatumPoint(string datumName)
        {
            return _datums.Find(d => d.Name == datumName);
        }

        public override int GetEventPort()
        {
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// A datum of the same name is replaced.
        /// </summary>
        public override void SetDatumPoint(DatumPoint datum)
        {
            _datums.RemoveAll(d => d.Name == datum.Name);
            _datums.Add(datum);
        }

        public override void SetProbeLed(bool on)
        {
            _probeLed = on;
        }
    }
}
