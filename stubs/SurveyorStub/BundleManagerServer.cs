// Stand-in for the Surveyor server's bundle adjustment: reference collection, profiles,
// transmitter pinning against the environment's monuments, and refine iterations.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Ralronix.Common.Communication;
using Ralronix.Surveyor.Configuration;
using Ralronix.Surveyor.ObjectModel;

namespace Ralronix.Surveyor.Stub
{
    /// <summary>
    /// A pin is compared with the monument of the same name: its distance from it is its
    /// residual, PinError is the RMS of the residuals and a residual above PinTolerance makes the
    /// pin an outlier. PinScaleFactor is the ratio of the pins' spread to the monuments' spread.
    /// Its lease is a real one, which clients sponsor.
    /// </summary>
    public class BundleManagerServer : BundleManager
    {
        public const double PinTolerance = 1.0;
        public const int IterationMilliseconds = 100;

        private EnvironmentServer _environment;
        private bool _enabled;
        private bool _collecting;
        private bool _calibrating;
        private List<BundleReference> _references = new List<BundleReference>();
        private Dictionary<string, List<BundleReference>> _profiles = new Dictionary<string, List<BundleReference>>();
        private List<BundlePinCoordinate> _pins = new List<BundlePinCoordinate>();
        private Collection<string> _excluded = new Collection<string>();
        private double _pinError;
        private double _pinScaleFactor = 1.0;
        private Timer _iterations;
        private int _iteration;

        public override event EventHandler BundleCalibrated;
        public override event EventHandler BundleCalibrating;
        public override event EventHandler BundleReferenceCollecting;
        public override event EventHandler BundleReferenceCollected;
        public override event EventHandler BundleCleared;
        public override event EventHandler BundleEnableChanged;
        public override event EventHandler<BundleReferenceRemovedEventArgs> BundleReferenceRemoved;
        public override event EventHandler<BundleIterationChangedEventArgs> BundleIterationChanged;

        public BundleManagerServer(EnvironmentServer environment)
        {
            _environment = environment;
        }

        internal void Close()
        {
            CancelBundleIterationMonitoring();
            System.Runtime.Remoting.RemotingServices.Disconnect(this);
        }

        public override bool BundleEnabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                EventShim.RaiseEvent(ref BundleEnableChanged, this, EventArgs.Empty);
            }
        }

        public override bool CollectingBundleReference
        {
            get { return _collecting; }
        }

        public override bool CalibratingBundle
        {
            get { return _calibrating; }
        }

        public override double PinError
        {
            get { return _pinError; }
        }

        public override double PinScaleFactor
        {
            get { return _pinScaleFactor; }
        }

        public override Collection<string> BundleExcludedTransmitters
        {
            get { return _excluded; }
            set { _excluded = value ?? new Collection<string>(); }
        }

        public override void ClearBundleReferenceCollection()
        {
            lock (_references)
                _references.Clear();
            EventShim.RaiseEvent(ref BundleCleared, this, EventArgs.Empty);
        }

        public override void StartBundleReferenceCollection()
        {
            _collecting = true;
            EventShim.RaiseEvent(ref BundleReferenceCollecting, this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes one reference of every tracked frame.
        /// </summary>
        public override void StopBundleReferenceCollection()
        {
            if (!_collecting)
                return;
            _collecting = false;
            foreach (Frame frame in _environment.Frames)
            {
                FrameData data = frame.GetData();
                if (!data.Tracking)
                    continue;
                BundleReference reference = new BundleReference();
                reference.FrameName = data.Name;
                reference.Data = data;
                lock (_references)
                    _references.Add(reference);
            }
            EventShim.RaiseEvent(ref BundleReferenceCollected, this, EventArgs.Empty);
        }

        public override void BeginBundleCalibration()
        {
            if (_references.Count == 0)
                throw new InvalidOperationException("No bundle references have been collected.");
            _calibrating = true;
            EventShim.RaiseEvent(ref BundleCalibrating, this, EventArgs.Empty);
            ComputePinning();
            _calibrating = false;
            EventShim.RaiseEvent(ref BundleCalibrated, this, EventArgs.Empty);
        }

        /// <summary>
        /// index counts the references of that frame only.
        /// </summary>
        public override void RemoveBundleReference(string frameName, int index)
        {
            lock (_references)
            {
                List<BundleReference> ofFrame = _references.FindAll(r => r.FrameName == frameName);
                if (index < 0 || index >= ofFrame.Count)
                    throw new ArgumentOutOfRangeException("index");
                _references.Remove(ofFrame[index]);
            }
            BundleReferenceRemovedEventArgs e = new BundleReferenceRemovedEventArgs();
            e.FrameName = frameName;
            e.Index = index;
            EventShim<BundleReferenceRemovedEventArgs>.RaiseEvent(ref BundleReferenceRemoved, this, e, false);
        }

        public override void Load(string profileName)
        {
            lock (_references)
            {
                if (!_profiles.ContainsKey(profileName))
                    throw new ArgumentException("No bundle profile named " + profileName);
                _references = new List<BundleReference>(_profiles[profileName]);
            }
        }

        public override void Save(string profileName)
        {
            lock (_references)
                _profiles[profileName] = new List<BundleReference>(_references);
        }

        public override void ClearTransmitterPinning()
        {
            _pins.Clear();
            ComputePinning();
        }

        public override Collection<BundleReference> GetBundleReferences()
        {
            lock (_references)
                return new Collection<BundleReference>(_references.ToArray());
        }

        public override Collection<string> GetBundleProfiles()
        {
            return new Collection<string>(new List<string>(_profiles.Keys));
        }

        public override BundlePinResult SetPinCoordinate(BundlePinCoordinate coordinate)
        {
            _pins.RemoveAll(p => p.TransmitterName == coordinate.TransmitterName);
            _pins.Add(coordinate);
            List<string> outliers = ComputePinning();
            if (outliers.Count == 0)
                return null;
            BundlePinResult result = new BundlePinResult();
            result.Outliers = outliers.ToArray();
            result.PinError = _pinError;
            return result;
        }

        /// <summary>
        /// Recomputes PinError and PinScaleFactor from the pins that have a monument; returns the
        /// names of the outliers.
        /// </summary>
        private List<string> ComputePinning()
        {
            List<string> outliers = new List<string>();
            List<BundlePinCoordinate> pins = new List<BundlePinCoordinate>();
            List<MonumentConfiguration> monuments = new List<MonumentConfiguration>();
            double sum = 0.0;
            foreach (BundlePinCoordinate pin in _pins)
            {
                MonumentConfiguration monument = _environment.Configuration.Monuments.Find(m => m.Name == pin.TransmitterName);
                if (monument == null)
                    continue;
                double residual = Distance(pin.X - monument.X, pin.Y - monument.Y, pin.Z - monument.Z);
                if (residual > PinTolerance)
                    outliers.Add(pin.TransmitterName);
                sum += residual * residual;
                pins.Add(pin);
                monuments.Add(monument);
            }
            _pinError = pins.Count == 0 ? 0.0 : Math.Sqrt(sum / pins.Count);

            double pinSpread = 0.0, monumentSpread = 0.0;
            for (int i = 0; i < pins.Count; i++)
            {
                for (int j = i + 1; j < pins.Count; j++)
                {
                    pinSpread += Distance(pins[i].X - pins[j].X, pins[i].Y - pins[j].Y, pins[i].Z - pins[j].Z);
                    monumentSpread += Distance(monuments[i].X - monuments[j].X, monuments[i].Y - monuments[j].Y, monuments[i].Z - monuments[j].Z);
                }
            }
            _pinScaleFactor = monumentSpread > 0.0 ? pinSpread / monumentSpread : 1.0;
            return outliers;
        }

        private static double Distance(double dx, double dy, double dz)
        {
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Returns false when there is nothing to refine. Otherwise raises BundleIterationChanged
        /// every 100 ms, the error halving each time, until cancelled.
        /// </summary>
        public override bool StartBundleRefineIterations()
        {
            if (_references.Count == 0)
                return false;
            CancelBundleIterationMonitoring();
            _iteration = 0;
            _iterations = new Timer(Iterate, null, IterationMilliseconds, IterationMilliseconds);
            return true;
        }

        private void Iterate(object state)
        {
            BundleIterationChangedEventArgs e = new BundleIterationChangedEventArgs();
            e.Result = new BundleIterationResult();
            e.Result.Iteration = Interlocked.Increment(ref _iteration);
            e.Result.Error = (_pinError + 1.0) / Math.Pow(2.0, e.Result.Iteration);
            EventShim<BundleIterationChangedEventArgs>.RaiseEvent(ref BundleIterationChanged, this, e, false);
        }

        public override void CancelBundleIterationMonitoring()
        {
            if (_iterations != null)
                _iterations.Dispose();
            _iterations = null;
        }

        public override BundleGridSnapshot GetBundleGrid()
        {
            BundleGridSnapshot grid = new BundleGridSnapshot();
            lock (_references)
                grid.References = _references.ToArray();
            grid.Pins = _pins.ToArray();
            grid.PinError = _pinError;
            grid.PinScaleFactor = _pinScaleFactor;
            return grid;
        }
    }
}
