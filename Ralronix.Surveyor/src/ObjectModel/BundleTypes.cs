/*
 * Serializable data for bundle work: collected frame positions, transmitter pins with known
 * coordinates, pin results with outlier names and error, a snapshot combining references and pins,
 * and event arguments for a removed reference and for an iteration's error. The empty ComVisible
 * interfaces expose the pin, result and snapshot types to COM without adding members.
 */
namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IBundlePinCoordinate {
    }

    [ComVisible(true)]
    public interface IBundlePinResult {
    }

    [ComVisible(true)]
    public interface IBundleGridSnapshot {
    }

    /// <summary>
    /// One collected position of a frame, kept by the bundle manager.
    /// </summary>
    [Serializable]
    public class BundleReference {
        /// <summary>
        /// FrameName is a separate field from Data's own Name, and nothing here keeps the two
        /// equal.
        /// </summary>
        public string FrameName;
        public FrameData Data;
    }

    /// <summary>
    /// A known coordinate of a transmitter, pinning the bundle.
    /// </summary>
    [Serializable]
    public class BundlePinCoordinate : IBundlePinCoordinate {
        public string TransmitterName;
        public double X, Y, Z;
    }

    [Serializable]
    public class BundlePinResult : IBundlePinResult {
        public string[] Outliers;
        public double PinError;
    }

    [Serializable]
    public class BundleGridSnapshot : IBundleGridSnapshot {
        public BundleReference[] References;
        public BundlePinCoordinate[] Pins;
        public double PinError;
        public double PinScaleFactor;
    }

    [Serializable]
    public class BundleIterationResult {
        public int Iteration;
        public double Error;
    }

    [Serializable]
    public class BundleReferenceRemovedEventArgs : EventArgs {
        public string FrameName;
        public int Index;
    }

    [Serializable]
    public class BundleIterationChangedEventArgs : EventArgs {
        public BundleIterationResult Result;
    }
}
