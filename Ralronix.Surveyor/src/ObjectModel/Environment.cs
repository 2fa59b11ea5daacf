namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using Ralronix.Surveyor.Configuration;

    /// <summary>
    /// Interface representing the surveying environment: cameras, targets, and
    /// static objects comprising the surveying configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("20C27B7B-3328-4740-B160-4E08FC29736E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEnvironment {
        ICollection Frames {
            get;
        }

        /// <summary>
        /// return the frame represented by this name
        /// </summary>
        /// <param name="frameName">the name of the frame to return</param>
        /// <returns>return the frame represented by this name</returns>
        IFrame GetFrame(String frameName);

        /// <summary>
        /// return the snap shot for the environment represented by each frame in the environment
        /// </summary>
        /// <returns>the enviroment snapshot</returns>
        IEnvironmentSnapshot GetSnapshot();

        /// <summary>
        /// gets the configuration for the environment
        /// </summary>
        ISurveyorConfiguration GetConfiguration();

        /// <summary>
        /// Sets the configuration for the environment
        /// </summary>
        /// <param name="config"></param>
        void SetConfiguration(ISurveyorConfiguration config);

        /// <summary>
        /// Start the environment;
        /// </summary>
        void Start();

        void Stop();

        IBundleManager GetBundleManager();
    }

    [ComVisible(true)]
    [Guid("A1DB6085-06C7-412f-B9CC-FD22A15E015B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEnvironmentEvents {
        [DispId(100)]
        void DigitalIoRaisedEvent(IDigitalIoEventArgs data);
    }
}

namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Ralronix.Surveyor.Configuration;

    /// <summary>
    /// The surveying environment as the server serves it and the client proxies it.
    /// </summary>
    public abstract class Environment : MarshalByRefObject {
        public abstract event EventHandler Started;
        public abstract event EventHandler Stopped;
        public abstract event EventHandler Stopping;
        public abstract event EventHandler ConfigurationChanged;
        public abstract event EventHandler Refreshed;
        public abstract event EventHandler TransmittersLockChanged;
        public abstract event EventHandler<DigitalIoEventArgs> DigitalIoRaised;

        public abstract bool Running {
            get;
        }

        public abstract bool TransmitterCalibrationLocked {
            get;
            set;
        }

        public abstract BundleManager BundleManager {
            get;
        }

        public abstract ReadOnlyCollection<Frame> Frames {
            get;
        }

        public abstract SurveyorConfiguration GetConfiguration();

        public abstract void SetConfiguration(SurveyorConfiguration config);

        /// <summary>
        /// Returns null when no frame has this name.
        /// </summary>
        public abstract Frame GetFrame(String frameName);

        public abstract EnvironmentSnapshot GetSnapshot();

        public abstract void SetDetectorNoiseThreshold(int threshold);

        public abstract void SetDetectorNoiseFloor(int noiseFloor);

        public abstract void Start();

        public abstract void Stop();

        public abstract void AddFrame(FrameConfiguration frameConfig);

        public abstract void EnableFrame(String frameName, bool enable);

        public abstract void ClearMonuments();

        public abstract void AddMonuments(IEnumerable<MonumentConfiguration> monuments);
    }
}
