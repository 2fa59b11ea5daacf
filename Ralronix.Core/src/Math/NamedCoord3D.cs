/*
 * Stores a 3D point with a name and a Use flag. Every constructor and Clone build a fresh
 * Coordinate from the components, so copies never share coordinate storage. The vector operators
 * return new points that take the left operand's name and Use flag, while LinearScale scales this
 * instance in place. Text conversion goes through ToString and Parse, which Write and Read reuse,
 * and byte conversion through Serialize and Deserialize.
 */
using System;
using System.Collections.Generic;
using Ralronix.Core.Configuration;
using Ralronix.Core.Communication;
using System.Globalization;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    [Serializable]
    public class NamedCoord3D : IEquatable<NamedCoord3D>, ICloneable, ITextSerializable<NamedCoord3D>
    {
        /// <summary>
        /// Shared by all instances and publicly settable. At double.Epsilon only a difference of
        /// exactly zero is smaller, so Equals demands exact equality of the components.
        /// </summary>
        public static double Tolerance = double.Epsilon;

        #region Private Data

        private string _Name;
        private Coordinate _Data;
        private bool _Use;

        #endregion

        #region Constructors
        public NamedCoord3D()
        {
            _Data = new Ralronix.Common.Mathematics.Coordinate();
            _Name = string.Empty;
            _Use = true;
        }

        public NamedCoord3D(NamedCoord3D inCoord)
        {
            this._Name = inCoord.Name;
            this._Use = inCoord.Use;
            this._Data = new Coordinate(inCoord.X, inCoord.Y, inCoord.Z);
        }

        public NamedCoord3D(double x, double y, double z, string ptName, bool Use)
        {
            this._Name = ptName;
            this._Data = new Coordinate(x, y, z);
            this._Use = Use;
        }

        public NamedCoord3D(Coordinate coord, string ptName, bool Use)
        {
            this._Name = ptName;
            this._Use = Use;
            this._Data = new Coordinate(coord.X, coord.Y, coord.Z);
        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new NamedCoord3D(_Data, _Name, _Use);
        }

        #endregion

        #region Public Properties
        public double X
        {
            get { return _Data.X; }
            set { _Data.X = value; }
        }

        public double Y
        {
            get { return _Data.Y; }
            set { _Data.Y = value; }
        }

        public double Z
        {
            get { return _Data.Z; }
            set { _Data.Z = value; }
        }

        public double Magnitude
        {
            get { return _Data.Magnitude; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }

        }

        public bool Use
        {
            get { return _Use; }
            set { _Use = value; }
        }
        #endregion

        #region Public Functions

        public void Normalize()
        {
            _Data.Normalize();
        }
        #endregion

        #region Operators
        public static NamedCoord3D operator +(NamedCoord3D l, NamedCoord3D r)
        {
            return new NamedCoord3D(l.X + r.X, l.Y + r.Y, l.Z + r.Z, l._Name, l._Use);
        }

        public static NamedCoord3D operator -(NamedCoord3D l, NamedCoord3D r)
        {
            return new NamedCoord3D(l.X - r.X, l.Y - r.Y, l.Z - r.Z, l._Name, l._Use);
        }

        /// <summary>
        /// The dot product returns a plain double, unlike the scalar overload below.
        /// </summary>
        public static double operator *(NamedCoord3D l, NamedCoord3D r)
        {
            return l.X * r.X + l.Y * r.Y + l.Z * r.Z;
        }

        /// <summary>
        /// Cross product l × r; for example, (1,0,0) ^ (0,1,0) = (0,0,1).
        /// </summary>
        public static NamedCoord3D operator ^(NamedCoord3D l, NamedCoord3D r)
        {
            return new NamedCoord3D(
                l.Y * r.Z - l.Z * r.Y,
                l.Z * r.X - l.X * r.Z,
                l.X * r.Y - l.Y * r.X, l._Name, l._Use);
        }

        public static NamedCoord3D operator *(NamedCoord3D coord, double scaleFactor)
        {
            return new NamedCoord3D(coord.X * scaleFactor, coord.Y * scaleFactor, coord.Z * scaleFactor, coord._Name, coord._Use);
        }

        public void LinearScale(double scaleFactor)
        {
            this._Data.X *= scaleFactor;
            this._Data.Y *= scaleFactor;
            this._Data.Z *= scaleFactor;
        }

        public override string ToString()
        {
            // Parse expects five comma-separated fields after removing parentheses, so this text
            // reads back only if the coordinate part is three comma-separated numbers.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", _Name, _Data.ToString(), _Use.ToString());
        }
        #endregion

        #region IEquatable<NamedCoord3D> Members

        /// <summary>
        /// other must not be null; the name is compared with ordinal string equality.
        /// </summary>
        public bool Equals(NamedCoord3D other)
        {
            return System.Math.Abs(X - other.X) < Tolerance &&
                   System.Math.Abs(Y - other.Y) < Tolerance &&
                   System.Math.Abs(Z - other.Z) < Tolerance &&
                   Name == other.Name &&
                   Use == other.Use;
        }

        #endregion

        #region Static Methods
        /// <summary>
        /// Removes every parenthesis, including any in the name, and splits on commas. An empty
        /// string, or any field count other than five (as with a comma inside the name), returns
        /// the default point: empty name, origin, Use true. Numbers use the invariant culture, and
        /// malformed values throw FormatException. For example, "(P1,1.5,2,3,True)" gives P1 at
        /// (1.5,2,3) with Use true.
        /// </summary>
        public static NamedCoord3D Parse(string value)
        {
            NamedCoord3D obj = new NamedCoord3D();

            // Replace "(" and ")" in string
            value = value.Replace("(", "");
            value = value.Replace(")", "");
            if (value.Length > 0)
            {
                string[] num = value.Split(new char[] { ',' });
                if (num.Length == 5)
                {
                    obj.Name = num[0];
                    obj.X = double.Parse(num[1], CultureInfo.InvariantCulture);
                    obj.Y = double.Parse(num[2], CultureInfo.InvariantCulture);
                    obj.Z = double.Parse(num[3], CultureInfo.InvariantCulture);
                    obj.Use = bool.Parse(num[4]);
                }
            }
            return obj;
        }
        #endregion

        #region ITextSerializable<NamedCoord3D> Members

        public byte[] Serialize()
        {
            // Writes name, coordinate and Use in that order; Deserialize reads the same order and
            // advances index past them.
            List<byte> b = new List<byte>();
            b.AddRange(ObjectSerializer.Serialize(this._Name));
            b.AddRange(ObjectSerializer.Serialize(this._Data));
            b.AddRange(ObjectSerializer.Serialize(this._Use));

            return b.ToArray();
        }

        public void Deserialize(byte[] data, ref int index)
        {
            this._Name = ObjectSerializer.DeserializeString(data, ref index);
            this._Data = ObjectSerializer.DeserializeCoord3D(data, ref index);
            this._Use = ObjectSerializer.DeserializeBoolean(data, ref index);
        }

        public string Write()
        {
            return ToString();
        }

        public NamedCoord3D Read(string data)
        {
            // Returns a new point and leaves this instance unchanged.
            return Parse(data);
        }


        #endregion
    }
}
