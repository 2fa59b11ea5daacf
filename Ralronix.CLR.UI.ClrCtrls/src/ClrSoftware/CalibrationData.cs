using System;
using System.Collections.Generic;
using Ralronix.CLR.Core;
using Ralronix.CLR.UI.ClrCtrls;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// The data of one calibration, by section in the order the calibration goes through them.
    /// </summary>
    internal class CalibrationData
    {
        public CalSettingsData Settings;
        public CalData Linearization;
        public CalData Environment;
        public CalMeasurementsData Measurements;
        public CalData EndingEnvironment;
        public CalCalculationData Calculation;

        public CalibrationData()
        {
            Settings = new CalSettingsData(this);
            Linearization = new CalData(this);
            Environment = new CalData(this);
            Measurements = new CalMeasurementsData(this);
            EndingEnvironment = new CalData(this);
            Calculation = new CalCalculationData(this);
        }
    }

    /// <summary>Kind of calibration and the files it writes.</summary>
    internal class CalSettingsData : CalData
    {
        internal CalType CalibrationType = CalType.Quick;
        /// <summary>Comparison file of the computed parameters.</summary>
        public string ParametersFile = "";
        public string B89LogFile = "";
        /// <summary>Reference length of the B89 distance tests (m).</summary>
        public double B89ReferenceLength;

        public CalSettingsData(CalibrationData parentData)
            : base(parentData)
        {
        }
    }

    /// <summary>The measured views of the calibration and the compensation they correct.</summary>
    internal class CalMeasurementsData : CalData
    {
        public List<CalMeasView> InnerViews = new List<CalMeasView>();
        /// <summary>Flying ball bar views.</summary>
        public List<CalMeasView> FBBViews = new List<CalMeasView>();
        /// <summary>Near view, null when the calibration has none.</summary>
        public CalMeasViewOuter OuterView;
        /// <summary>The instrument's compensation configuration, updated by SetCfgValues.</summary>
        public CfgCompensation CompensationCfg = new CfgCompensation();

        public CalMeasurementsData(CalibrationData parentData)
            : base(parentData)
        {
        }

        public override void Reset()
        {
            base.Reset();
            InnerViews.Clear();
            FBBViews.Clear();
            OuterView = null;
        }
    }

    /// <summary>One view: the drive file of targets measured from one instrument station.</summary>
    internal class CalMeasView
    {
        /// <summary>B89 test the view's measurements make, if any.</summary>
        public enum B89TestType { None, B89Distance, B89TwoFace }

        public string Name = "";
        public CalDriveFile Targets = new CalDriveFile();
        public bool UnusedViewInCalibrationCalculation;
        public B89TestType B89Test = B89TestType.None;
    }

    /// <summary>The near view: after LockDownCount lock-down targets, chunks of four targets.</summary>
    internal class CalMeasViewOuter
    {
        public int LockDownCount;
        public CalDriveFile Targets = new CalDriveFile();
    }
}
