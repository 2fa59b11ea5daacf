/*
 * Implements a vector-group example target: the caller assigns an InputGeometryVectorGroup,
 * optionally sets eight example settings, and calls BeginExecute. For each input vector the run
 * raises a status event and a progress event carrying one quality-tagged vector. While
 * BooleanSetting is true it also raises a second progress event with a 10 by 10 grid of points
 * around the vector's start point, and both progress outputs carry the vector's input index. The
 * finished event then carries an empty output geometry, so consumers must collect results from the
 * progress events. _bExecuting blocks input and setting changes during a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;


namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    public class ExampleTargetVG : ITarget
    {
        double _rVal = 1.0;
        double _rLen = 2.0;
        double _rAng = 3.0;
        double _rTemp = 4.0;
        double _rPressure = 5.0;
        bool _bBool = true;
        int _nInt = 123;
        string _strStr = "Blah";

        /// <summary>
        /// Created lazily by TargetDescriptor and shared by all instances, including its Settings
        /// array.
        /// </summary>
        static ExampleTargetDescriptorVG s_desc;
        /// <summary>
        /// Current input, which stays null until assigned; BeginExecute throws InvalidInput when it
        /// is null.
        /// </summary>
        InputGeometryVectorGroup _inputPoints;
        bool _bExecuting;

        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;


        #region ITarget Members
        public ITargetDescriptor TargetDescriptor { get { if (s_desc == null) s_desc = new ExampleTargetDescriptorVG(); return s_desc; } }

        /// <summary>
        /// Runs synchronously on the caller's thread, so every event is raised before it returns.
        /// Exceptions propagate, and the finally block clears _bExecuting on every exit.
        /// </summary>
        public void BeginExecute(ClrController controller)
        {
            try
            {
                _bExecuting = true;

                if (_inputPoints == null) throw new Exception(Localizer.GetLocalStr("InvalidInput"));

                int nCount = 1;

                // One iteration per input vector. A new VectorOutputGeometry is built each time,
                // so every vector progress event carries exactly one vector.
                foreach (AzElRangeVector aerp in _inputPoints.Vectors)
                {
                    VectorOutputGeometry vod = new VectorOutputGeometry();
                    // The format arguments are the 1-based position and the total count, for
                    // example (2, 5) for the second of five vectors.
                    SendStatus(String.Format(Localizer.GetLocalStr("ExecExampleN"), nCount, _inputPoints.Vectors.Count));
                    // The output vector runs from Point to Point2 with a fixed quality of 100.
                    vod.Vectors.Add(new AzElRangeVectorQuality(aerp.Point, aerp.Point2, 100));
                    nCount++;

                    // InputIndex lets a listener match each output back to its input vector. The
                    // same index is copied onto the point grid below.
                    vod.InputIndex = _inputPoints.Vectors.IndexOf(aerp);

                    SendProgressData(vod);

                    List<AzElRangeQuality> targetPoints = new List<AzElRangeQuality>();
                    // ijkA comes from IJK.PerpendicularVector() and ijkB from IJK.Cross(ijkA).
                    // Both are unitized afterwards, which changes only their lengths, so each grid
                    // step below is 1/1000 along each direction.
                    AsiVector3D ijkA = aerp.IJK.PerpendicularVector();
                    AsiVector3D ijkB = aerp.IJK.Cross(ijkA);
                    ijkA.UnitizeThis();
                    ijkB.UnitizeThis();

                    // Shifts the grid origin by -0.005 along both ijkA and ijkB from the vector's
                    // start point, so the grid surrounds that point.
                    AsiPoint3D basePoint = aerp.Point.ToAsiPoint3D() + (ijkA * (-0.005)) + (ijkB * (-0.005));

                    // i and j each run from 0 to 9, giving 100 points at basePoint plus i/1000
                    // along ijkA and j/1000 along ijkB, each with quality 100. Relative to Point
                    // the offsets span -0.005 to +0.004 on each axis; for example, i=5, j=5 lands
                    // exactly on Point.
                    for (int i = 0; i < 10; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            targetPoints.Add(new AzElRangeQuality(new AzElRange(basePoint + (ijkA * (double)i / 1000.0) + (ijkB * (double)j / 1000.0)), 100.0));
                        }
                    }


                    PointOutputGeometry pd = new PointOutputGeometry(targetPoints);
                    pd.InputIndex = vod.InputIndex;

                    // BooleanSetting, which defaults to true, gates only the point grid; the
                    // vector progress event above is sent regardless.
                    if (_bBool)
                        SendProgressData(pd);
                }

                // The finished event carries a plain, empty TargetOutputGeometry rather than the
                // collected results. It is raised only when subscribed, and also when the input
                // group has no vectors.
                if (OnTargetFinished != null)
                {
                    TargetOutputGeometry tog = new TargetOutputGeometry();

                    OnTargetFinished(this, tog);
                }
            }
            finally
            {
                _bExecuting = false;
            }
        }

        public bool IsExecuting { get { return _bExecuting; } }

        public void CancelExecution()
        {

        }

        /// <summary>
        /// Restores each setting from the descriptor defaults through SetSettingValue, which casts
        /// each default to its exact type. Throws while executing.
        /// </summary>
        public void Reset()
        {
            if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

            foreach (SettingDescriptor sd in TargetDescriptor.Settings)
            {
                SetSettingValue(sd.Name, sd.DefaultValue);
            }
        }

        public TargetInputGeometry InputGeometry
        {
            get { return _inputPoints; }
            set
            {
                if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

                if (value != null)
                {
                    // Accepts only InputGeometryVectorGroup or a subclass. Other types throw and
                    // leave the previous input in place, while null clears it.
                    if (!typeof(InputGeometryVectorGroup).IsAssignableFrom(value.GetType())) throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryTypeGeneral"));
                    _inputPoints = value as InputGeometryVectorGroup;
                    return;
                }

                _inputPoints = null;
            }
        }
        #endregion

        /// <summary>
        /// Names are exact and case-sensitive. Values are unboxed with direct casts, so a boxed int
        /// for a double setting throws InvalidCastException, and null throws for every setting
        /// except StringSetting.
        /// </summary>
        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

            switch (strName)
            {
                case "DoubleSetting":
                    _rVal = (double)value;
                    break;
                case "LengthSetting":
                    _rLen = (double)value;
                    break;
                case "AngleSetting":
                    _rAng = (double)value;
                    break;
                case "TemperatureSetting":
                    _rTemp = (double)value;
                    break;
                case "PressureSetting":
                    _rPressure = (double)value;
                    break;
                case "BooleanSetting":
                    _bBool = (bool)value;
                    break;
                case "IntegerSetting":
                    _nInt = (int)value;
                    break;
                case "StringSetting":
                    _strStr = (String)value;
                    break;
                default:
                    throw new Exception(Localizer.GetLocalStr("UnknownProperty"));

            }
        }

        /// <summary>
        /// Readable at any time, including during a run; unknown names throw.
        /// </summary>
        public object GetSettingValue(string strName)
        {
            switch (strName)
            {
                case "DoubleSetting":
                    return _rVal;
                case "LengthSetting":
                    return _rLen;
                case "AngleSetting":
                    return _rAng;
                case "TemperatureSetting":
                    return _rTemp;
                case "PressureSetting":
                    return _rPressure;
                case "BooleanSetting":
                    return _bBool;
                case "IntegerSetting":
                    return _nInt;
                case "StringSetting":
                    return _strStr;
                default:
                    throw new Exception(Localizer.GetLocalStr("UnknownProperty"));

            }
        }

        private void SendStatus(string str)
        {
            if (OnTargetStatus != null)
                OnTargetStatus(this, new TargetStatusEventArgs(str));
        }

        private void SendFinished(VectorOutputGeometry vod)
        {
            if (OnTargetFinished != null)
                OnTargetFinished(this, vod);
        }

        /// <summary>
        /// Null-checked, so progress output is dropped when no one listens to OnTargetProgress.
        /// </summary>
        private void SendProgressData(TargetOutputGeometry tog)
        {
            if (OnTargetProgress != null)
                OnTargetProgress(this, tog);
        }

    }

    /// <summary>
    /// Describes ExampleTargetVG: its identifier, its InputGeometryVectorGroup input, both output
    /// geometry types the run emits as progress, and the same eight settings as the point-to-point
    /// example.
    /// </summary>
    internal class ExampleTargetDescriptorVG : ITargetDescriptor
    {
        private SettingDescriptor[] _settings = new SettingDescriptor[8];


        /// <summary>
        /// Defaults here must stay equal to ExampleTargetVG's field initializers, and each name
        /// needs a case in its setting switches, because Reset applies these defaults by name.
        /// </summary>
        public ExampleTargetDescriptorVG()
        {
            _settings[0] = new SettingDescriptor("DoubleSetting", "A Double Setting", "Some example setting that is a double", "Parameters", false, typeof(double), SettingDescriptor.SettingUnitType.Double, 1.0);
            _settings[1] = new SettingDescriptor("LengthSetting", "A Length Setting", "Some example setting that is a length", "Parameters", false, typeof(double), SettingDescriptor.SettingUnitType.Length, 2.0);
            _settings[2] = new SettingDescriptor("AngleSetting", "An Angle Setting", "Some example setting that is an angle", "Parameters", false, typeof(double), SettingDescriptor.SettingUnitType.Angle, 3.0);
            _settings[3] = new SettingDescriptor("TemperatureSetting", "A Temperature Setting", "Some example setting that is a temperature", "Parameters", false, typeof(double), SettingDescriptor.SettingUnitType.Temperature, 4.0);
            _settings[4] = new SettingDescriptor("PressureSetting", "A Pressure Setting", "Some example setting that is a pressure", "Parameters", false, typeof(double), SettingDescriptor.SettingUnitType.Pressure, 5.0);
            _settings[5] = new SettingDescriptor("BooleanSetting", "A Boolean Setting", "Some example setting that is a boolean", "Parameters", false, typeof(bool), SettingDescriptor.SettingUnitType.Double, true);
            _settings[6] = new SettingDescriptor("IntegerSetting", "An Integer Setting", "Some example setting that is an integer", "Parameters", false, typeof(int), SettingDescriptor.SettingUnitType.Double, 123);
            _settings[7] = new SettingDescriptor("StringSetting", "A String Setting", "Some example setting that is a string", "Parameters", false, typeof(String), SettingDescriptor.SettingUnitType.Double, "Blah");
        }

        #region ITargetDescriptor Members

        public string Name { get { return "ExampleVG"; } }


        public string LocalizedName { get { return Localizer.GetLocalStr("ExampleTargetNameVG"); } }

        public string Description { get { return Localizer.GetLocalStr("ExampleTargetDescription"); } }

        public int[] Version { get { return new int[] { 1, 0, 2, 1 }; } }

        public Type TargetType { get { return typeof(ExampleTargetVG); } }
        public Type[] InputGeometryType
        {
            get
            {
                Type[] input = { typeof(InputGeometryVectorGroup) };
                return input;
            }
        }
        public Type[] OutputGeometryType
        {
            get
            {
                // Lists both VectorOutputGeometry and PointOutputGeometry because BeginExecute
                // emits both kinds as progress data.
                Type[] input = { typeof(VectorOutputGeometry), typeof(PointOutputGeometry) };
                return input;
            }
        }
        public SettingDescriptor[] Settings { get { return _settings; } }

        public ITarget CreateNewTargetInstance()
        {
            return new ExampleTargetVG();
        }


        public System.Drawing.Icon TargetIcon
        {

            get { return null; }
        }

        #endregion
    }
    
}
