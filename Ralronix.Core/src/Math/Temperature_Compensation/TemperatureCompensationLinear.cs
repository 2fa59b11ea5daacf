/*
 * Scales X, Y and Z linearly with the temperature difference, value × (1 + (current − measured) ×
 * CET), and returns the angular I, J and K values unchanged. For example, x = 1000 with measured
 * 20, current 25 and CET 0.00001 gives 1000.05. With the constructor's zero parameters, every
 * value passes through unchanged.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Configuration;

namespace Ralronix.Core.Math.Temperature_Compensation
{
    public class TemperatureCompensationLinear : ITemperatureCompensation
    {
        double _measuredTemp;
        double _CET;
        double _currentTemp;

        public TemperatureCompensationLinear()
        {
            this._measuredTemp = 0.0;
            this._CET = 0.0;
            this._currentTemp = 0.0;
        }


        #region ITemperatureCompensation Members

        /// <summary>
        /// Reads measured temperature, CET and current temperature from the first three entries and
        /// ignores any extras. Fewer than three entries throws ArgumentException; otherwise it
        /// returns true.
        /// </summary>
        public bool SetParameters(List<double> parameters) 
        {
            if (parameters.Count < 3)
                throw new ArgumentException("not enough parameters");

            _measuredTemp = parameters[0];
            _CET = parameters[1];
            _currentTemp = parameters[2];

            return true;
        }

        public double XCompensate(double x)
        {
            return x + (x * (this._currentTemp - this._measuredTemp) * this._CET);
        }

        public double YCompensate(double y)
        {
            return y + (y * (this._currentTemp - this._measuredTemp) * this._CET);
        }

        public double ZCompensate(double z)
        {
            return z + (z * (this._currentTemp - this._measuredTemp) * this._CET);
        }

        public double ICompensate(double i)
        {
            return i; // do not compensate angular data
        }

        public double JCompensate(double j)
        {
            return j; // do not compensate angular data
        }

        public double KCompensate(double k)
        {
            return k; // do not compensate angular data
        }

        #endregion
    }
}
