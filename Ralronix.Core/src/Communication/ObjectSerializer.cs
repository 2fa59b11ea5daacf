/*
 * Converts transforms, coordinates, strings, byte arrays and primitive values to and from flat
 * byte arrays. Each Serialize overload returns a new array. Each Deserialize method reads at an
 * index the caller holds and passes by ref, then moves that index past the bytes it used. Several
 * values are read back by calling the matching methods in the order they were written, sharing one
 * index. Primitives go through BitConverter and so use the machine's byte order; composite values
 * are their parts written one after another, and strings and byte arrays carry a 4-byte Int32
 * length prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralronix.Common.Mathematics;
using RigidBodyTransform = Ralronix.Common.Mathematics.Transform;

namespace Ralronix.Core.Communication
{
    public static class ObjectSerializer
    {
        #region Position3D

        /// <summary>
        /// Writes six doubles in the order Tx, Ty, Tz, Rx, Ry, Rz, 48 bytes in all; a null
        /// transform gives an empty array, not a marker.
        /// </summary>
        public static byte[] Serialize(RigidBodyTransform position)
        {
            if (position == null)
                return new byte[0];

            List<byte> data = new List<byte>();
            data.AddRange(Serialize(position.Tx));
            data.AddRange(Serialize(position.Ty));
            data.AddRange(Serialize(position.Tz));
            data.AddRange(Serialize(position.Rx));
            data.AddRange(Serialize(position.Ry));
            data.AddRange(Serialize(position.Rz));

            return data.ToArray();
        }

        public static RigidBodyTransform DeserializePosition3D(byte[] data, ref int index)
        {
            // Needs all 48 bytes (6 × 8) from index onward; with fewer it returns null and leaves
            // index unchanged. For example, a 50-byte buffer at index 4 has 46 bytes left, so
            // nothing is read.
            if (data.Length - index < 6 * 8)
                return null;
            RigidBodyTransform position = new RigidBodyTransform();
            // Fields are read in the order Serialize wrote them, and each call moves index forward
            // by 8.
            position.Tx = DeserializeDouble(data, ref index);
            position.Ty = DeserializeDouble(data, ref index);
            position.Tz = DeserializeDouble(data, ref index);
            position.Rx = DeserializeDouble(data, ref index);
            position.Ry = DeserializeDouble(data, ref index);
            position.Rz = DeserializeDouble(data, ref index);

            return position;
        }

        #endregion

        #region Coordinate

        /// <summary>
        /// Writes X, Y, Z as three doubles, 24 bytes; null gives an empty array.
        /// </summary>
        public static byte[] Serialize(Coordinate point)
        {
            if (point == null)
                return new byte[0];

            List<byte> data = new List<byte>();
            data.AddRange(Serialize(point.X));
            data.AddRange(Serialize(point.Y));
            data.AddRange(Serialize(point.Z));

            return data.ToArray();
        }

        public static Coordinate DeserializeCoord3D(byte[] data, ref int index)
        {
            // Same check as for the transform but for 24 bytes; on failure it returns null without
            // moving index.
            if (data.Length - index < 3 * 8)
                return null;
            Coordinate point = new Coordinate();
            point.X = DeserializeDouble(data, ref index);
            point.Y = DeserializeDouble(data, ref index);
            point.Z = DeserializeDouble(data, ref index);

            return point;
        }

        #endregion

        #region string

        /// <summary>
        /// Encodes as UTF-16 (Encoding.Unicode), so the prefix counts bytes, not characters: "ab"
        /// becomes 4 prefix bytes holding 4, then 4 data bytes, 8 bytes in all.
        /// </summary>
        public static byte[] Serialize(string value)
        {
            byte[] strData = Encoding.Unicode.GetBytes(value);
            List<byte> ret = new List<byte>(strData.Length + 4);
            ret.AddRange(Serialize(strData.Length));
            // An empty string writes only the 4-byte prefix holding 0.
            if (strData.Length > 0)
                ret.AddRange(strData);
            return ret.ToArray();
        }

        public static string DeserializeString(byte[] data, ref int index)
        {
            // Reading the prefix moves index by 4; a length of zero or below gives an empty string
            // and leaves index just after the prefix.
            int length = DeserializeInt32(data, ref index);
            string ret = string.Empty;
            if (length > 0)
            {
                // length is a byte count, matching what Serialize wrote.
                ret = Encoding.Unicode.GetString(data, index, length);
                index += length;
            }
            return ret;
        }

        #endregion

        #region char

        public static byte[] Serialize(char value)
        {
            return BitConverter.GetBytes(value);
        }

        public static char DeserializeChar(byte[] data, ref int index)
        {
            // A char is stored in 2 bytes, so index moves by 2.
            char ret = BitConverter.ToChar(data, index);
            index += 2;
            return ret;
        }

        #endregion

        #region bool

        public static byte[] Serialize(bool value)
        {
            return BitConverter.GetBytes(value);
        }

        public static bool DeserializeBoolean(byte[] data, ref int index)
        {
            // A bool takes one byte; BitConverter reads any nonzero byte as true.
            bool ret = BitConverter.ToBoolean(data, index);
            index += 1;
            return ret;
        }

        #endregion

        #region int16

        public static byte[] Serialize(short value)
        {
            return BitConverter.GetBytes(value);
        }

        public static short DeserializeInt16(byte[] data, ref int index)
        {
            short ret = BitConverter.ToInt16(data, index);
            index += 2;
            return ret;
        }

        #endregion

        #region int32

        public static byte[] Serialize(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static int DeserializeInt32(byte[] data, ref int index)
        {
            // Each fixed-size reader moves index by the size of its type: 1 for bool, 2 for 16-bit
            // values and char, 4 for 32-bit values and float, 8 for 64-bit values and double.
            int ret = BitConverter.ToInt32(data, index);
            index += 4;
            return ret;
        }

        #endregion

        #region int64

        public static byte[] Serialize(long value)
        {
            return BitConverter.GetBytes(value);
        }

        public static long DeserializeInt64(byte[] data, ref int index)
        {
            long ret = BitConverter.ToInt64(data, index);
            index += 8;
            return ret;
        }

        #endregion

        #region uint16

        public static byte[] Serialize(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        public static ushort DeserializeUInt16(byte[] data, ref int index)
        {
            ushort ret = BitConverter.ToUInt16(data, index);
            index += 2;
            return ret;
        }

        #endregion

        #region uint32

        public static byte[] Serialize(uint value)
        {
            return BitConverter.GetBytes(value);
        }

        public static uint DeserializeUInt32(byte[] data, ref int index)
        {
            uint ret = BitConverter.ToUInt32(data, index);
            index += 4;
            return ret;
        }

        #endregion

        #region uint64

        public static byte[] Serialize(ulong value)
        {
            return BitConverter.GetBytes(value);
        }

        public static ulong DeserializeUInt64(byte[] data, ref int index)
        {
            ulong ret = BitConverter.ToUInt64(data, index);
            index += 8;
            return ret;
        }

        #endregion

        #region double

        public static byte[] Serialize(double value)
        {
            return BitConverter.GetBytes(value);
        }

        public static double DeserializeDouble(byte[] data, ref int index)
        {
            double ret = BitConverter.ToDouble(data, index);
            index += 8;
            return ret;
        }

        #endregion

        #region float

        public static byte[] Serialize(float value)
        {
            return BitConverter.GetBytes(value);
        }

        public static float DeserializeSingle(byte[] data, ref int index)
        {
            float ret = BitConverter.ToSingle(data, index);
            index += 4;
            return ret;
        }

        #endregion
        #region byte[]

        /// <summary>
        /// Same layout as strings, an Int32 byte count and then the raw bytes; for example {7, 8}
        /// becomes 4 prefix bytes holding 2, followed by 7 and 8.
        /// </summary>
        public static byte[] Serialize(byte[] data)
        {
            byte[] byteLenBytes = BitConverter.GetBytes(data.Length);
            List<byte> ret = new List<byte>(byteLenBytes.Length + data.Length);
            ret.AddRange(byteLenBytes);
            ret.AddRange(data);
            return ret.ToArray();
        }

        public static byte[] DeserializeBytes(byte[] data, ref int index)
        {
            int byteLen = DeserializeInt32(data, ref index);
            // The length is checked against the bytes left after the prefix, so a negative or
            // too-large count throws instead of reading past the end; by then index has already
            // moved past the prefix.
            if (byteLen < 0 || byteLen > data.Length - index)
                throw new ArgumentOutOfRangeException("data", "Byte array length exceeds the available data.");
            byte[] ret = new byte[byteLen];
            for (int i = 0; i != byteLen; i++)
            {
                // Copies one byte at a time and leaves index just past the last byte copied.
                ret[i] = data[(index++)];
            }
            return ret;
        }

        #endregion
    }
}
