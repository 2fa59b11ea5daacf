using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    public static class Format
    {
        /// <summary>
        /// The three fields must stay consistent with each other; only the Digits setter rebuilds
        /// both format strings.
        /// </summary>
        private static int digits = 5;
        private static string doubleFormat = "{0:F5}";
        private static string coord3dFormat = "({0:F5},{1:F5},{2:F5})";

        /// <summary>
        /// Gets or sets the digits.
        /// </summary>
        /// <value>
        /// The digits.
        /// </value>
        public static int Digits
        {
            get
            {
                return digits;
            }
            set
            {
                // The format strings are rebuilt only on a change. A negative value produces an
                // invalid format string, and String then throws FormatException.
                if (digits != value)
                {
                    digits = value;
                    doubleFormat = "{0:F" + digits.ToString() + "}";
                    coord3dFormat = "({0:F" + digits.ToString() + "},{1:F" + digits.ToString() + "},{2:F" + digits.ToString() + "})";
                }
            }
        }

        /// <summary>
        /// Strings the specified v.
        /// </summary>
        /// <param name="v">The v.</param>
        public static string String(double v)
        {
            return string.Format(doubleFormat, v);
        }

        /// <summary>
        /// Strings the specified v.
        /// </summary>
        /// <param name="v">The v.</param>
        public static string String(Coordinate v)
        {
            return string.Format(coord3dFormat, v.X, v.Y, v.Z);
        }
    }
}
