using System;

namespace Ralronix.Core.Util
{
    /// <summary>
    /// Class used for unit convertion.
    /// Class saves static variables for default Unit. If one wants to display a value with a unit different
    /// to the default unit, the Unit manager is the right way to get this done.
    /// First one have to set the Target Unit, and then call the method UnitConvert(valueIn);
    /// 
    /// Take an example: A value in [m] as default Unit is avaiable. Now the value has to be displayed in [in]
    /// the settings are:
    /// DefaultUnit=Unit.meter;
    /// TargetUnit=Unit.inch;
    /// Now call in order to convert:valueInInch=UnitManager.UnitConvert(valueIn) 
    /// </summary>
    public class UnitManager
    {
        public enum Unit { meter, milimeter, feet, inch };
        public enum UnitAng { radians, degree };
        public enum UnitTemp { Celsius, Fahrenheit };

        /// <summary>
        /// All settings are static and shared by the whole process.
        /// </summary>
        static private Unit _defaultUnit = Unit.feet;
        static private Unit _TargetUnit = Unit.feet;      // if no TargetUnit is used, TargetUnit and default Unit are identical

        static private UnitAng _defaultUnitAng = UnitAng.radians;
        static private UnitAng _TargetUnitAng = UnitAng.radians;      // if no TargetUnit is used, TargetUnit and default Unit are identical

        static private UnitTemp _defaultUnitTemp = UnitTemp.Celsius;
        static private UnitTemp _TargetUnitTemp = UnitTemp.Celsius;      // if no TargetUnit is used, TargetUnit and default Unit are identical

        /// <summary>
        /// Length multiplier from the default unit to the target unit. It is computed only in the
        /// TargetUnit setter.
        /// </summary>
        static private double _Coff = 1.0;                        // Convertion correction factor, if  TargetUnit =Default unit _Coff=1
        static private double _CoffAng = 1.0;                        // Convertion correction factor, if  TargetUnit =Default unit _Coff=1

        //This delegate takes one temperature and returns the converted temperature
        public delegate double TempConvert(double v);
        /// <summary>
        /// Chosen only in the TargetUnitTemp setter, from the default temperature unit at that
        /// moment.
        /// </summary>
        static private TempConvert _CoffTemp = new TempConvert(C2C);

        #region "Temperature"
        private static double F2C(double datain)
        {
            // Example: 212 F gives 100 C.
            return 5.0 / 9.0 * (datain - 32.0);
        }
        private static double C2F(double datain)
        {
            // Example: 100 C gives 212 F.
            return 1.8 * datain + 32.0;
        }
        private static double F2F(double datain)
        {
            return datain;
        }
        private static double C2C(double datain)
        {
            return datain;
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Set the default unit
        /// </summary>
        static public Unit DefaultUnit
        {
            get { return UnitManager._defaultUnit; }
            // Does not recompute _Coff. Set DefaultUnit before TargetUnit, or the old factor stays
            // in use.
            set { _defaultUnit = value; }
        }

        /// <summary>
        /// Set the default unit angular
        /// </summary>
        static public UnitAng DefaultUnitAng
        {
            get { return UnitManager._defaultUnitAng; }
            // Does not recompute _CoffAng. Set the default before TargetUnitAng.
            set { _defaultUnitAng = value; }
        }

        /// <summary>
        /// Set the default unit
        /// </summary>
        static public UnitTemp DefaultUnitTemp
        {
            get { return UnitManager._defaultUnitTemp; }
            // Does not change _CoffTemp. Set the default before TargetUnitTemp.
            set { _defaultUnitTemp = value; }
        }

        /// <summary>
        /// Set the TargetUnit Temperature
        /// </summary>
        static public UnitTemp TargetUnitTemp
        {
            set
            {
                _TargetUnitTemp = value;
                // The converter depends on both units, so it is picked here from the default in
                // effect right now.
                if (UnitManager._defaultUnitTemp == UnitTemp.Celsius) // default unit is celsius
                {
                    if (_TargetUnitTemp == UnitTemp.Celsius)
                        _CoffTemp = new TempConvert(C2C);
                    else
                        _CoffTemp = new TempConvert(C2F); // default unit:celsius Target:Fahrenheit
                }
                else if (UnitManager._defaultUnitTemp == UnitTemp.Fahrenheit)
                {
                    if (_TargetUnitTemp == UnitTemp.Celsius)
                    {
                        _CoffTemp = new TempConvert(F2C);
                    }
                    else _CoffTemp = new TempConvert(F2F);
                }
            }
        }

        /// <summary>
        /// Sets the Target Unit Angular
        /// </summary>
        static public UnitAng TargetUnitAng
        {
            set
            {
                _TargetUnitAng = value;
                // Example: with radians as the default and degree as the target, PI converts to
                // 180.
                if (UnitManager._defaultUnitAng == UnitAng.degree)
                {
                    if (_TargetUnitAng == UnitAng.degree)
                        UnitManager._CoffAng = 1.0;
                    else
                        UnitManager._CoffAng = (System.Math.PI) / 180;
                }
                else if (UnitManager._defaultUnitAng == UnitAng.radians)
                {
                    if (_TargetUnitAng == UnitAng.radians)
                        _CoffAng = 1.0;
                    else
                        _CoffAng = 180.0 / System.Math.PI;
                }
            }

        }

        /// <summary>
        /// Set the TargetUnit
        /// </summary>
        static public Unit TargetUnit
        {
            get { return UnitManager._TargetUnit; }
            set
            {
                _TargetUnit = value;

                // Every default/target pair has its own factor. Example: feet to mm is 304.8, so 2
                // ft becomes 609.6 mm.
                if (UnitManager._defaultUnit == Unit.feet)
                {
                    if (_TargetUnit == Unit.feet)
                        UnitManager._Coff = 1; // kein umrechnen nötig
                    else if (_TargetUnit == Unit.inch)
                        UnitManager._Coff = 12.0;
                    else if (_TargetUnit == Unit.meter)
                        UnitManager._Coff = 0.3048;
                    else  // _TargetUnit==Unit.milimeter
                        UnitManager._Coff = 304.8;
                }
                else if (UnitManager._defaultUnit == Unit.inch)
                {
                    if (_TargetUnit == Unit.feet)
                        UnitManager._Coff = 1.0 / 12.0;
                    else if (_TargetUnit == Unit.inch)
                        UnitManager._Coff = 1.0;
                    else if (_TargetUnit == Unit.meter)
                        UnitManager._Coff = 0.0254;
                    else  // _TargetUnit==Unit.milimeter
                        UnitManager._Coff = 25.4;
                }
                else if (UnitManager._defaultUnit == UnitManager.Unit.meter)
                {
                    // These factors are rounded reciprocals of 0.3048 and 0.0254. A round trip
                    // through another unit may therefore differ in the last digits.
                    if (_TargetUnit == Unit.feet)
                        UnitManager._Coff = 3.2808399;
                    else if (_TargetUnit == Unit.inch)
                        UnitManager._Coff = 39.3700787;
                    else if (_TargetUnit == Unit.meter)
                        UnitManager._Coff = 1.0;
                    else  // _TargetUnit==Unit.milimeter
                        UnitManager._Coff = 1000;
                }
                else
                {
                    if (_TargetUnit == Unit.feet)
                        UnitManager._Coff = 0.0032808399;
                    else if (_TargetUnit == Unit.inch)
                        UnitManager._Coff = 0.0393700787;
                    else if (_TargetUnit == Unit.meter)
                        UnitManager._Coff = 0.001;
                    else  // _TargetUnit==Unit.milimeter
                        UnitManager._Coff = 1.0;
                }
            }
        }
        #endregion

        #region "Units"

        /// <summary>
        /// Do the unit convertion
        /// </summary>
        /// <param name="valueIn"></param>
        /// <returns></returns>
        static public double UnitConvert(double valueIn)
        {
            return (valueIn * _Coff);
        }

        static public string UnitConvertString(double valueIn)
        {
            // ToString uses the current culture, so the decimal separator depends on the user's
            // settings.
            return (valueIn * _Coff).ToString();
        }
        static public double UnitUnConvert(double valueIn)
        {
            // The inverse of UnitConvert: it turns a target-unit value back into the default unit.
            return (valueIn / _Coff);
        }
        static public string UnitUnConvertString(double valueIn)
        {
            return (valueIn / _Coff).ToString();
        }


        /// <summary>
        /// Do the unit convertion
        /// </summary>
        /// <param name="valueIn"></param>
        /// <returns></returns>
        static public double UnitConvertAng(double valueIn)
        {
            return UnitManager._CoffAng * valueIn;
        }
        static public string UnitConvertStringAng(double valueIn)
        {
            return (valueIn * _CoffAng).ToString();
        }
        static public double UnitUnConvertAng(double valueIn)
        {
            // The inverse of UnitConvertAng: it turns a target-unit angle back into the default
            // unit.
            return (valueIn / _CoffAng);
        }
        static public string UnitUnConvertStringAng(double valueIn)
        {
            return (valueIn / _CoffAng).ToString();
        }

        /// <summary>
        /// gets the target unit in string e.g. [in]
        /// </summary>
        /// <returns></returns>
        static public string GetTargetUnit()
        {
            // show the chosen unit
            if (_TargetUnit == Unit.feet) return "[ft]";
            if (_TargetUnit == Unit.inch) return "[in]";
            if (_TargetUnit == Unit.meter) return "[m]";
            if (_TargetUnit == Unit.milimeter) return "[mm]";
            // Reached only for a Unit value that is not one of the four named members.
            return "[n/a]";
        }

        /// <summary>
        /// gets the target unit in string e.g. [in]
        /// </summary>
        /// <returns></returns>
        static public string GetTargetUnitAng()
        {
            // show the chosen unit
            if (_TargetUnitAng == UnitAng.degree) return "[°]";
            if (_TargetUnitAng == UnitAng.radians) return "[rad]";
            return "[n/a]";
        }

        #endregion

    }
}
