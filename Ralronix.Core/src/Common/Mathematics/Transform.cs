using System;
using System.Globalization;

namespace Ralronix.Common.Mathematics
{
    /// <summary>
    /// A rigid body position: translation Tx, Ty, Tz and rotation Rx, Ry, Rz. Its text form is
    /// "tx,ty,tz,rx,ry,rz" in the invariant culture, which FromString reads back.
    /// </summary>
    [Serializable]
    public class Transform
    {
        public double Tx { get; set; }
        public double Ty { get; set; }
        public double Tz { get; set; }
        public double Rx { get; set; }
        public double Ry { get; set; }
        public double Rz { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}", Tx, Ty, Tz, Rx, Ry, Rz);
        }

        /// <summary>
        /// Reads the "tx,ty,tz,rx,ry,rz" form of ToString.
        /// </summary>
        public static Transform FromString(string value)
        {
            string[] parts = value.Split(',');
            if (parts.Length != 6)
                throw new FormatException("Transform expects tx,ty,tz,rx,ry,rz: " + value);
            double[] v = new double[6];
            for (int i = 0; i < 6; i++)
                v[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            return new Transform { Tx = v[0], Ty = v[1], Tz = v[2], Rx = v[3], Ry = v[4], Rz = v[5] };
        }
    }
}
