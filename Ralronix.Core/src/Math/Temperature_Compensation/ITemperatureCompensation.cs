/*
 * Contract for correcting six coordinate values one by one, after SetParameters accepts a
 * parameter list and reports success as a bool.
 */
using System;
using System.Collections.Generic;

namespace Ralronix.Core.Math.Temperature_Compensation
{
    public interface ITemperatureCompensation
    {
        bool SetParameters(List<double> parameters);

        double XCompensate(double x);
        double YCompensate(double y);
        double ZCompensate(double z);

        double ICompensate(double i);
        double JCompensate(double j);
        double KCompensate(double k);
    }
}
