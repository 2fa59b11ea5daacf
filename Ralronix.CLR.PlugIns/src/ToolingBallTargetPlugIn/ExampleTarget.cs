/*
 * Implements a point-to-point example target for the controller's plug-in interface. The caller
 * assigns an InputGeometryPointToPoint through InputGeometry, may read or write eight named
 * example settings, and then calls BeginExecute. BeginExecute turns each point pair into one
 * quality-tagged vector, raises a status event per pair, and raises a single finished event
 * carrying all the vectors. A static descriptor shared by every instance supplies the settings
 * list that Reset uses to restore defaults. The _bExecuting flag blocks changes to the input and
 * settings while a run is in progress.
 */
using System;
using System.Linq;
using Ralronix.CLR.Controller;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    public class ExampleTarget : ITarget
    {
        /// <summary>
        /// Backing values for the eight example settings. Their initial values equal the defaults
        /// declared in ExampleTargetDescriptor, so a new instance and one after Reset hold the same
        /// state. Only GetSettingValue and SetSettingValue touch them.
        /// </summary>
        double _rVal = 1.0;
        double _rLen = 2.0;
        double _rAng = 3.0;
        double _rTemp = 4.0;
        double _rPressure = 5.0;
        bool _bBool = true;
        int _nInt = 123;
        string _strStr = "Blah";

        /// <summary>
        /// Created lazily by TargetDescriptor and shared by every instance of this class, including
        /// its Settings array.
        /// </summary>
        static ExampleTargetDescriptor s_desc;
        InputGeometryPointToPoint _inputPoints;
        /// <summary>
        /// True only while BeginExecute runs; Reset, SetSettingValue and the InputGeometry setter
        /// check it.
        /// </summary>
        bool _bExecuting;

        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;


        #region ITarget Members
        public ITargetDescriptor TargetDescriptor { get { if (s_desc == null) s_desc = new ExampleTargetDescriptor(); return s_desc; } }

        /// <summary>
        /// Runs to completion on the caller's thread, so every event fires before it returns. Any
        /// exception propagates to the caller, including the InvalidInput one raised when no
        /// geometry was assigned, and the finally block still clears _bExecuting.
        /// </summary>
        public void BeginExecute(ClrController controller)
        {
            try
            {
                _bExecuting = true;

                if (_inputPoints == null) throw new Exception(Localizer.GetLocalStr("InvalidInput"));

                // nCount is the 1-based index of the current pair. It is passed with the total
                // pair count as the two format arguments of ExecExampleN, so with three pairs the
                // status calls get (1,3), (2,3) and (3,3).
                int nCount = 1;
                VectorOutputGeometry vod = new VectorOutputGeometry();
                foreach (AzElRange[] aerp in _inputPoints.PointPairs)
                {
                    SendStatus(String.Format(Localizer.GetLocalStr("ExecExampleN"), nCount, _inputPoints.PointPairs.Count));
                    // Only the first two entries of each pair array are read, as the vector's
                    // start and end, so each array must hold at least two entries; the quality is
                    // fixed at 100.
                    vod.Vectors.Add(new AzElRangeVectorQuality(aerp[0], aerp[1], 100));
                    nCount++;
                }

                // Sends one finished event for the whole run, with the vectors in input order. An
                // empty pair list still yields a finished event, with no vectors and no status
                // messages.
                SendFinished(vod);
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
        /// Rewrites every setting with the descriptor's DefaultValue through SetSettingValue. Each
        /// default must therefore unbox to the exact type that setter casts to; a boxed int for a
        /// double setting would throw InvalidCastException. Throws while executing.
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
                // A runtime type check accepts InputGeometryPointToPoint or any subclass. Any
                // other geometry type throws and leaves the current input unchanged, while null
                // clears the input so that BeginExecute later throws.
                if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

                if (value != null)
                {
                    if (!typeof(InputGeometryPointToPoint).IsAssignableFrom(value.GetType())) throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryTypeGeneral"));
                    _inputPoints = value as InputGeometryPointToPoint;
                    return;
                }

                _inputPoints = null;
            }
        }
        #endregion

        /// <summary>
        /// Settings are matched by exact, case-sensitive name, and an unknown name throws. Each
        /// value is unboxed with a direct cast, so it must be of the exact declared type. A null
        /// value throws for the value-type settings and is stored as is for StringSetting.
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
        /// Returns the current value boxed as object. Unlike SetSettingValue it is allowed during
        /// execution; unknown names throw.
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

        /// <summary>
        /// Raises OnTargetStatus only when it has a subscriber, so a target with no listeners runs
        /// silently.
        /// </summary>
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
	
    }

    /// <summary>
    /// Describes ExampleTarget: its fixed identifier, localized name and description, accepted
    /// input and produced output geometry types, and the eight setting definitions whose defaults
    /// Reset applies.
    /// </summary>
    internal class ExampleTargetDescriptor : ITargetDescriptor
    {
        private SettingDescriptor[] _settings = new SettingDescriptor[8];


        /// <summary>
        /// Lists the settings in the same order and with the same defaults as ExampleTarget's field
        /// initializers. A setting added here also needs a matching case in both SetSettingValue
        /// and GetSettingValue, or Reset will throw UnknownProperty.
        /// </summary>
        public ExampleTargetDescriptor()
        {
            _settings[0] = new SettingDescriptor("DoubleSetting","A Double Setting","Some example setting that is a double","Parameters",false,typeof(double),SettingDescriptor.SettingUnitType.Double,1.0);
            _settings[1] = new SettingDescriptor("LengthSetting","A Length Setting","Some example setting that is a length","Parameters",false,typeof(double),SettingDescriptor.SettingUnitType.Length,2.0);
            _settings[2] = new SettingDescriptor("AngleSetting","An Angle Setting","Some example setting that is an angle","Parameters",false,typeof(double),SettingDescriptor.SettingUnitType.Angle,3.0);
            _settings[3] = new SettingDescriptor("TemperatureSetting","A Temperature Setting","Some example setting that is a temperature","Parameters",false,typeof(double),SettingDescriptor.SettingUnitType.Temperature,4.0);
            _settings[4] = new SettingDescriptor("PressureSetting","A Pressure Setting","Some example setting that is a pressure","Parameters",false,typeof(double),SettingDescriptor.SettingUnitType.Pressure,5.0);
            _settings[5] = new SettingDescriptor("BooleanSetting","A Boolean Setting","Some example setting that is a boolean","Parameters",false,typeof(bool),SettingDescriptor.SettingUnitType.Double,true);
            _settings[6] = new SettingDescriptor("IntegerSetting","An Integer Setting","Some example setting that is an integer","Parameters",false,typeof(int),SettingDescriptor.SettingUnitType.Double,123);
            _settings[7] = new SettingDescriptor("StringSetting","A String Setting","Some example setting that is a string","Parameters",false,typeof(String),SettingDescriptor.SettingUnitType.Double,"Blah");
        }
        #region ITargetDescriptor Members

        /// <summary>
        /// Fixed, non-localized identifier, distinct from LocalizedName, which comes from the
        /// resource table.
        /// </summary>
        public string Name { get { return "ExampleP2P"; } }


        public string LocalizedName { get { return Localizer.GetLocalStr("ExampleTargetNameP2P"); } }

        public string Description { get { return Localizer.GetLocalStr("ExampleTargetDescription"); } }

        /// <summary>
        /// Returns a new array on each call, so a caller cannot alter the version another caller
        /// sees.
        /// </summary>
        public int[] Version {  get {return new int[] {1,0,0,1};} }

        public Type TargetType{get{return typeof(ExampleTarget);}}
        public Type [] InputGeometryType
        {
            get
            {
                Type[] input = {typeof(InputGeometryPointToPoint)};
                return input;
            }
        }
        public Type [] OutputGeometryType
        {
            get
            {
                Type[] input = {typeof(VectorOutputGeometry)};
                return input;
            }
        }
        public SettingDescriptor[] Settings { get { return _settings; } }

        /// <summary>
        /// Each call gives an independent target with its own settings and input; only the
        /// descriptor is shared.
        /// </summary>
        public ITarget CreateNewTargetInstance()
        {
            return new ExampleTarget();
        }
 
        
        public System.Drawing.Icon TargetIcon{

            get { return null; }
        }

        #endregion
    }
}
