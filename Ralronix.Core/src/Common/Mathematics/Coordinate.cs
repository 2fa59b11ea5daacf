/*
 * Stores a three-component double value with length, normalisation, dot and scalar products,
 * addition and subtraction. Its comma-separated text form is read back by FromString. The
 * operators return new instances, while Normalize changes this one in place.
 */
using System;
using System.Globalization;

namespace Ralronix.Common.Mathematics
{
    /// <summary>
    /// A point or vector in 3D. Its text form is "x,y,z" in the invariant culture, which
    /// FromString reads back.
    /// </summary>
    [Serializable]
    public class Coordinate
    {
        private double m_X;
        private double m_Y;
        private double m_Z;

        public Coordinate()
        {
        }

        public Coordinate(double x, double y, double z)
        {
            m_X = x;
            m_Y = y;
            m_Z = z;
        }

        public double X
        {
            get { return m_X; }
            set { m_X = value; }
        }

        public double Y
        {
            get { return m_Y; }
            set { m_Y = value; }
        }

        public double Z
        {
            get { return m_Z; }
            set { m_Z = value; }
        }

        public double Magnitude
        {
            get { return System.Math.Sqrt(m_X * m_X + m_Y * m_Y + m_Z * m_Z); }
        }

        /// <summary>
        /// Scales to unit length. A zero coordinate is left as it is.
        /// </summary>
        public void Normalize()
        {
            // Magnitude is read once before the divisions, so each component is divided by the
            // original length. For (3,0,4) the length is 5 and the result is (0.6,0,0.8).
            double mag = Magnitude;
            if (mag > 0.0)
            {
                m_X /= mag;
                m_Y /= mag;
                m_Z /= mag;
            }
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator *(Coordinate a, Coordinate b)
        {
            // Coordinate * Coordinate gives this scalar, while Coordinate * double scales. A null
            // operand throws NullReferenceException.
            return a.m_X * b.m_X + a.m_Y * b.m_Y + a.m_Z * b.m_Z;
        }

        /// <summary>
        /// Only this order is defined: the scalar must be on the right.
        /// </summary>
        public static Coordinate operator *(Coordinate a, double s)
        {
            return new Coordinate(a.m_X * s, a.m_Y * s, a.m_Z * s);
        }

        public static Coordinate operator +(Coordinate a, Coordinate b)
        {
            return new Coordinate(a.m_X + b.m_X, a.m_Y + b.m_Y, a.m_Z + b.m_Z);
        }

        public static Coordinate operator -(Coordinate a, Coordinate b)
        {
            return new Coordinate(a.m_X - b.m_X, a.m_Y - b.m_Y, a.m_Z - b.m_Z);
        }

        public override string ToString()
        {
            // The invariant culture writes "." as the decimal point, so commas here separate
            // components only. Under a culture with a decimal comma, 1.5 would split into two
            // parts.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_X, m_Y, m_Z);
        }

        /// <summary>
        /// Reads the "x,y,z" form of ToString.
        /// </summary>
        public static Coordinate FromString(string value)
        {
            string[] parts = value.Split(',');
            // "1,2,3" gives (1,2,3), while "1,2" or "1,2,3,4" throws FormatException. A part that
            // is not a number makes double.Parse throw.
            if (parts.Length != 3)
                throw new FormatException("Coordinate expects x,y,z: " + value);
            return new Coordinate(double.Parse(parts[0], CultureInfo.InvariantCulture),
                                  double.Parse(parts[1], CultureInfo.InvariantCulture),
                                  double.Parse(parts[2], CultureInfo.InvariantCulture));
        }
    }
}
