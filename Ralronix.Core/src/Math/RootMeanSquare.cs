/*
 * Returns the square root of the mean of the squared arguments; with no arguments the division 0/0
 * gives NaN.
 */
using System;

namespace Ralronix.Core.Math
{
    public static class RootMeanSquare
    {
        public static double Compute(params double[] list)
        {
            double sum = 0.0;
            foreach (double i in list)
            {
                sum += i * i;
            }
            return System.Math.Sqrt(sum / list.Length);
        }
    }
}
