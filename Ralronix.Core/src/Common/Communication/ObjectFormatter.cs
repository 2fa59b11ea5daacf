using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Ralronix.Common.Communication
{
    /// <summary>
    /// Turns [serializable] objects into records for a byte stream and back: each record is a
    /// 4-byte length followed by the object in binary serialization. One instance reads one
    /// stream: a record split over several chunks is kept until its last byte arrives.
    /// </summary>
    public class ObjectFormatter
    {
        private BinaryFormatter _formatter = new BinaryFormatter();
        private List<byte> _pending = new List<byte>();

        public byte[] Serialize(object value)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(new byte[4], 0, 4);
            _formatter.Serialize(stream, value);
            byte[] record = stream.ToArray();
            BitConverter.GetBytes(record.Length - 4).CopyTo(record, 0);
            return record;
        }

        /// <summary>
        /// Returns the objects of every record completed by this chunk. Never throws: a record
        /// that cannot be read is skipped, and a length that cannot be right drops what is pending.
        /// </summary>
        public object[] Deserialize(byte[] chunk)
        {
            List<object> objects = new List<object>();
            _pending.AddRange(chunk);
            while (_pending.Count >= 4)
            {
                int length = BitConverter.ToInt32(_pending.GetRange(0, 4).ToArray(), 0);
                if (length <= 0)
                {
                    _pending.Clear();
                    break;
                }
                if (_pending.Count - 4 < length)
                    break;
                byte[] record = _pending.GetRange(4, length).ToArray();
                _pending.RemoveRange(0, 4 + length);
                try
                {
                    objects.Add(_formatter.Deserialize(new MemoryStream(record)));
                }
                catch
                {
                }
            }
            return objects.ToArray();
        }
    }
}
