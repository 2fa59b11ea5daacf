using System;

namespace Ralronix.Core.Math
{
    /// <summary>
    /// The plane A·x + B·y + C·z + D = 0.
    /// </summary>
    public class Plane
    {
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }

        /// <summary>
        /// Scales the coefficients so that (A, B, C) is a unit normal and D the signed distance
        /// of the origin. A plane without a normal is left as it is.
        /// </summary>
        public void Normalize()
        {
            double len = System.Math.Sqrt(A * A + B * B + C * C);
            if (len > 0.0)
            {
                A /= len;
                B /= len;
                C /= len;
                D /= len;
            }
        }
    }
}
