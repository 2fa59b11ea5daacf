/*
 * Declares an internal double-to-double conversion delegate and serializable enums that select
 * linear or angular units.
 */
using System;

namespace Ralronix.Core.Util
{
    internal delegate double TempConvert(double datain);

    [Serializable]
    public enum UnitsLinear
    {
        Meters,
        Millimeters,
        Feet,
        Inches
    }

    [Serializable]
    public enum UnitsAngular
    {
        Degrees,
        Radians
    }
}
