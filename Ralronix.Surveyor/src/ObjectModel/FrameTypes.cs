namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IFrameData {
    }

    [ComVisible(true)]
    public interface IDatumPoint {
    }

    [ComVisible(true)]
    public interface IFramePositionChangedEventArgs {
    }

    [ComVisible(true)]
    public interface IProbeButtonEventArgs {
    }

    [ComVisible(true)]
    public interface IDigitalIoEventArgs {
    }

    /// <summary>
    /// A frame's state: where its probe tip is, in environment coordinates, and how it is tracked.
    /// </summary>
    [Serializable]
    public class FrameData : IFrameData {
        public string Name;
        public bool Enabled;
        public bool Tracking;
        public bool ProbeLed;
        public string ProbeTipName;
        public double X, Y, Z;
        /// <summary>Orientation in degrees.</summary>
        public double Rx, Ry, Rz;
        /// <summary>How many samples the tip filter has averaged since its last reset.</summary>
        public int Samples;
        public DateTime Time;
    }

    [Serializable]
    public class DatumPoint : IDatumPoint {
        public string Name;
        public double X, Y, Z;
    }

    /// <summary>
    /// A probe tip: its offset from the frame origin, in frame coordinates.
    /// </summary>
    [Serializable]
    public class ProbeTip {
        public string Name;
        public double X, Y, Z;
    }

    [Serializable]
    public class FrameCalibrator {
        public string FrameName;
        public DateTime Calibrated;
    }

    [Serializable]
    public class FramePositionChangedEventArgs : EventArgs, IFramePositionChangedEventArgs {
        public FrameData Data;
    }

    [Serializable]
    public class ProbeButtonEventArgs : EventArgs, IProbeButtonEventArgs {
        public int Button;
    }

    [Serializable]
    public class DigitalIoEventArgs : EventArgs, IDigitalIoEventArgs {
        public int Channel;
        public bool On;
    }

    [ComVisible(true)]
    public interface IEnvironmentSnapshot {
    }

    [Serializable]
    public class EnvironmentSnapshot : IEnvironmentSnapshot {
        public bool Running;
        public FrameData[] Frames;
        public DateTime Time;
    }
}
