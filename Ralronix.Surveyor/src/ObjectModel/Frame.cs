/*
 * Declares the frame contract in two forms. IFrame and IFrameEvents serve COM clients, and the
 * abstract Frame class is the base FrameProxy derives from. Frame derives from MarshalByRefObject,
 * so remoting hands callers a reference instead of a copy. Its events carry position, button and
 * digital I/O updates, and GetEventPort names the server port that streams position events.
 */
namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("4DE13161-0CEC-4e17-AF34-704E71A31193")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFrame {
        IFrameData GetData();

        void SetProbeLed(bool on);

        /// <summary>
        /// FrameProxy throws ArgumentException when the frame configuration has no probe tip with
        /// this name.
        /// </summary>
        void SetProbeTip(string name);

        IDatumPoint GetDatumPoint(string name);

        void SetDatumPoint(IDatumPoint datum);
    }

    /// <summary>
    /// DispIds 1 to 3 fix the COM dispatch identity of each event method. Sinks bind to these ids,
    /// so they must stay stable when methods are added or reordered.
    /// </summary>
    [ComVisible(true)]
    [Guid("14FCC06D-4BF0-49ef-B18B-DD3F7CC89A1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFrameEvents {
        [DispId(1)]
        void PositionChangedEvent(IFramePositionChangedEventArgs data);

        [DispId(2)]
        void ButtonPressedEvent(IProbeButtonEventArgs args);

        [DispId(3)]
        void DigitalIoFiredEvent(IDigitalIoEventArgs args);
    }
}

namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Collections.ObjectModel;
    using Ralronix.Surveyor.Configuration;

    /// <summary>
    /// A tracked frame (probe or camera apparatus) of the environment.
    /// </summary>
    public abstract class Frame : MarshalByRefObject {
        /// <summary>
        /// FrameProxy overrides these three events with custom accessors that count subscribers.
        /// The first subscriber opens the upstream source and the last one removed closes it.
        /// </summary>
        public abstract event EventHandler<FramePositionChangedEventArgs> PositionChanged;
        public abstract event EventHandler<ProbeButtonEventArgs> ButtonPressed;
        public abstract event EventHandler<DigitalIoEventArgs> DigitalIoFired;

        public abstract ReadOnlyCollection<DatumPoint> DatumPoints {
            get;
        }

        public abstract FrameCalibrator Calibrator {
            get;
        }

        public abstract ProbeTip ProbeTip {
            get;
            set;
        }

        public abstract void AddProbeTip(ProbeTip probeTip);

        public abstract void ResetFrameTipFilter();

        public abstract void CalculatePosition();

        public abstract FrameConfiguration GetConfiguration();

        public abstract FrameData GetData();

        [Obsolete]
        public abstract string GetRawData();

        public abstract DatumPoint GetDatumPoint(string datumName);

        /// <summary>
        /// The TCP port on the server that streams this frame's position events.
        /// </summary>
        public abstract int GetEventPort();

        public abstract void ResetDetectorRays(string detectorName);

        public abstract void SetDatumPoint(DatumPoint datum);

        public abstract void SetProbeLed(bool on);
    }
}
