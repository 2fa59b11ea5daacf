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
