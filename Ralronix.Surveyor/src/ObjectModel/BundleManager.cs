using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Ralronix.Surveyor.ObjectModel
{
    /// <summary>
    /// Defines methods and properties for implementing a bundle adjustment procedure.
    /// </summary>
    [ComVisible(true)]
    [Guid("5223AAB7-9083-4aae-924D-10C17A29BE03")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBundleManager
    {
        /// <summary>
        /// Gets or sets a value indicating whether the bundle adjustment should be used to compute target locations.
        /// </summary>
        /// <value><c>true</c> if the bundle adjustment is enabled; otherwise, <c>false</c>.</value>
        bool BundleEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether the bundle manager is currently collecting data for a bundle reference.
        /// </summary>
        /// <value>
        /// <c>true</c> if is collecting data; otherwise, <c>false</c>.
        /// </value>
        bool CollectingBundleReference { get; }

        /// <summary>
        /// Gets a value indicating whether the bundle is currently calibrating.
        /// </summary>
        /// <value><c>true</c> if the bundle is currently calibrating; otherwise, <c>false</c>.</value>
        bool CalibratingBundle { get; }

        /// <summary>
        /// Gets the list of excluded transmitters.
        /// </summary>
        /// <value>The <see cref="System.Collections.ICollection"/> of excluded transmitters.</value>
        ICollection BundleExcludedTransmitters { get; }

        double PinError { get; }

        /// <summary>
        /// Clears this instance of any collected references.
        /// </summary>
        void ClearBundleReferenceCollection();

        /// <summary>
        /// Begins collecting a bundle reference.
        /// </summary>
        void StartBundleReferenceCollection();

        /// <summary>
        /// Ends collecting a bundle reference.
        /// </summary>
        void StopBundleReferenceCollection();

        /// <summary>
        /// Performs a bundle adjustment for a set of references.
        /// </summary>
        void BeginBundleCalibration();

        /// <summary>
        /// Removes the bundle reference.
        /// </summary>
        /// <param name="frameName">Name of the frame to remove.</param>
        /// <param name="index">Index of the bundle frame data to remove.</param>
        void RemoveBundleReference(string frameName, int index);

        /// <summary>
        /// Loads a saved set of bundle references with their associated target locations and frame data.
        /// </summary>
        /// <param name="profileName">The name of the bundle profile to load.</param>
        void Load(string profileName);

        /// <summary>
        /// Saves the set of bundle references with their associated target locations and frame data.
        /// </summary>
        /// <param name="profileName">Name of the bundle profile to save to.</param>
        void Save(string profileName);

        void ClearTransmitterPinning();

        ICollection GetBundleReferences();

        ICollection GetBundleProfiles();

        /// <summary>
        /// set the pin coordinate - if there is outliers we will return a BundlePinResult if not it will return null.
        /// </summary>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        IBundlePinResult SetPinCoordinate(IBundlePinCoordinate coordinate);

        /// <summary>
        /// Begins monitoring bundle iterations. 
        /// </summary>
        /// <returns></returns>
        bool StartBundleRefineIterations();

        /// <summary>
        /// Cancels monitoring bundle iterations.
        /// </summary>
        void CancelBundleIterationMonitoring();

        IBundleGridSnapshot GetBundleGrid();
    }

    [ComVisible(true)]
    [Guid("20F513CC-A0DB-4ef8-966D-009D7A372FD9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBundleManagerEvents
    {
        /// <summary>
        /// Occurs when a the bundle calibrates.
        /// </summary>
        [DispId(1)]
        void BundleCalibrated(object sender, EventArgs e);

        /// <summary>
        /// Occurs after the maximum number of bundle iterations are performed
        /// and the bundle successfully calibrates.
        /// </summary>
        [DispId(2)]
        void BundleCalibrating(object sender, EventArgs e);

        /// <summary>
        /// Occurs when a reference position and orientation of the camera
        /// apparatus is started.
        /// </summary>
        [DispId(3)]
        void BundleReferenceCollecting(object sender, EventArgs e);

        /// <summary>
        /// Occurs when a the reference position and orientation of the camera
        /// apparatus is completed.
        /// </summary>
        [DispId(4)]
        void BundleReferenceCollected(object sender, EventArgs e);

        /// <summary>
        /// Occurs when the bundle references is cleared.
        /// </summary>
        [DispId(5)]
        void BundleCleared(object sender, EventArgs e);

        /// <summary>
        /// Occurs when the bundle adjustment procedure is switched on or off.
        /// </summary>
        [DispId(6)]
        void BundleEnableChanged(object sender, EventArgs e);

        /// <summary>
        /// Occurs when a bundle reference is removed.
        /// </summary>
        [DispId(7)]
        void BundleReferenceRemoved(int referenceRemoved);

        /// <summary>
        /// Relays the bundle iteration results to its listeners.
        /// </summary>
        [DispId(8)]
        void BundleIterationChanged(BundleIterationResult result);
    }
}

namespace Ralronix.Surveyor.ObjectModel
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The bundle adjustment of the environment, as the server serves it and the client proxies it.
    /// </summary>
    public abstract class BundleManager : MarshalByRefObject
    {
        public abstract event EventHandler BundleCalibrated;
        public abstract event EventHandler BundleCalibrating;
        public abstract event EventHandler BundleReferenceCollecting;
        public abstract event EventHandler BundleReferenceCollected;
        public abstract event EventHandler BundleCleared;
        public abstract event EventHandler BundleEnableChanged;
        public abstract event EventHandler<BundleReferenceRemovedEventArgs> BundleReferenceRemoved;
        public abstract event EventHandler<BundleIterationChangedEventArgs> BundleIterationChanged;

        public abstract bool BundleEnabled { get; set; }

        public abstract bool CollectingBundleReference { get; }

        public abstract bool CalibratingBundle { get; }

        public abstract double PinError { get; }

        public abstract double PinScaleFactor { get; }

        public abstract Collection<string> BundleExcludedTransmitters { get; set; }

        public abstract void ClearBundleReferenceCollection();

        public abstract void StartBundleReferenceCollection();

        public abstract void StopBundleReferenceCollection();

        public abstract void BeginBundleCalibration();

        public abstract void RemoveBundleReference(string frameName, int index);

        public abstract void Load(string profileName);

        public abstract void Save(string profileName);

        public abstract void ClearTransmitterPinning();

        public abstract Collection<BundleReference> GetBundleReferences();

        public abstract Collection<string> GetBundleProfiles();

        /// <summary>
        /// Returns a result naming the outliers, or null when there are none.
        /// </summary>
        public abstract BundlePinResult SetPinCoordinate(BundlePinCoordinate coordinate);

        public abstract bool StartBundleRefineIterations();

        public abstract void CancelBundleIterationMonitoring();

        public abstract BundleGridSnapshot GetBundleGrid();
    }
}
