/*
 * Builds and reassembles length-prefixed binary messages. The first six bytes are a four-byte
 * total size, which counts the header itself, and a two-byte type, both in BitConverter's machine
 * byte order; the payload follows. A message is either built whole from a type and payload, or
 * started empty and fed stream chunks through Append. Append reads the size once four bytes are in
 * and the type once six are, and takes no bytes past the declared size. Its return value tells the
 * caller how much of the chunk was consumed, so the rest can start the next message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Ralronix.Core.Communication
{
    public class StreamMessage : IEquatable<StreamMessage>
    {
        /// <summary>
        /// Shared counter handed out as Id; each constructor takes its current value and then
        /// increments it.
        /// </summary>
        private static uint uniqueId;

        private List<byte> buffer;
        /// <summary>
        /// uint.MaxValue means the size prefix has not arrived yet; Missing, Total, Completed and
        /// Append all test for it.
        /// </summary>
        private uint size;
        /// <summary>
        /// ushort.MaxValue means the type bytes have not been read yet; Append reads them once six
        /// bytes are buffered.
        /// </summary>
        private ushort type;
        private uint id;

        public StreamMessage()
        {
            this.id = uniqueId;
            uniqueId++;
            this.type = UInt16.MaxValue;
            this.size = UInt32.MaxValue;
            this.buffer = new List<byte>();
        }

        public StreamMessage(ushort type, byte[] data)
        {
            this.id = uniqueId;
            uniqueId++;
            this.buffer = new List<byte>(data.Length + 6);
            // Size counts the six header bytes plus the payload, so a 10-byte payload gives 16.
            this.size = (uint) (6 + data.Length);
            this.type = type;
            this.buffer.AddRange(BitConverter.GetBytes(this.size));
            this.buffer.AddRange(BitConverter.GetBytes(type));
            this.buffer.AddRange(data);
        }

        public uint Id
        {
            get { return id; }
        }

        public ReadOnlyCollection<byte> Buffer
        {
            get { return buffer.AsReadOnly(); }
        }

        public ReadOnlyCollection<byte> DataBuffer
        {
            // Skips the six header bytes; GetRange throws when fewer than six bytes have been
            // received.
            get { return buffer.GetRange(6, buffer.Count - 6).AsReadOnly(); }
        }

        public byte[] BufferAsArray()
        {
            return buffer.ToArray();
        }

        public byte[] DataAsArray()
        {
            return buffer.GetRange(6, buffer.Count - 6).ToArray();
        }

        public byte this[int index]
        {
            get { return buffer[index]; }
        }

        public uint Missing
        {
            get
            {
                if (size == uint.MaxValue)
                {
                    return uint.MaxValue;
                }

                return size - (uint) buffer.Count;
            }
        }

        public uint Total
        {
            get
            {
                if (size == uint.MaxValue)
                {
                    return uint.MaxValue;
                }

                return size;
            }
        }

        public uint Received
        {
            get { return (uint) buffer.Count; }
        }

        public bool Completed
        {
            // While size is still uint.MaxValue the cast gives -1, which no count matches, so a
            // message still waiting for its size prefix is never complete.
            get { return (int) size == buffer.Count; }
        }

        public ushort Type
        {
            get { return type; }
        }

        public int Append(byte[] data)
        {
            return Append(data, data.Length);
        }

        /// <summary>
        /// Returns how many of the first bytesToAppend bytes of data were taken. Example: one byte
        /// is buffered and the declared size is 8, and 10 bytes are appended. Three bytes finish
        /// the prefix, then min(7, Missing 4) = 4 more are taken. The call returns 7 and leaves 3
        /// bytes for the next message.
        /// </summary>
        public int Append(byte[] data, int bytesToAppend)
        {
            if (Completed)
            {
                return 0;
            }

            int i = 0;

            if (size == UInt32.MaxValue)
            {
                if (buffer.Count + bytesToAppend >= 4)
                {
                    byte[] c = new byte[4];

                    if (buffer.Count > 0)
                    {
                        buffer.CopyTo(0, c, 0, buffer.Count > 4? 4 : buffer.Count);
                    }

                    // Fills the rest of the four-byte prefix from the start of data; i then
                    // records how many of those bytes were consumed, so the payload copy starts
                    // after them.
                    Array.Copy(data, 0, c, buffer.Count, 4 - buffer.Count);

                    uint declaredSize = BitConverter.ToUInt32(c, 0);
                    if (declaredSize < 6)
                    {
                        throw new InvalidDataException("Message size " + declaredSize + " is smaller than the message header.");
                    }

                    i = 4 - buffer.Count;
                    // The buffer is replaced by exactly the four prefix bytes before size is set,
                    // so Missing is measured from four.
                    buffer.Clear();
                    buffer.AddRange(c);

                    size = declaredSize;
                }
                else
                {
                    // Fewer than four bytes in total: everything is buffered, the size stays
                    // unknown and the whole count is reported as taken.
                    if (bytesToAppend != data.Length)
                    {
                        byte[] a = new byte[bytesToAppend];
                        Array.Copy(data, 0, a, 0, bytesToAppend);
                        buffer.AddRange(a);
                    }
                    else
                    {
                        buffer.AddRange(data);
                    }

                    return bytesToAppend;
                }
            }

            // Takes no more than Missing, so bytes of a following message are left in data for the
            // caller.
            int length = bytesToAppend - i > (long) Missing ? (int) Missing : bytesToAppend - i;

            if (length > 0)
            {
                byte[] a = new byte[length];
                Array.Copy(data, i, a, 0, length);
                buffer.AddRange(a);
            }

            // Type is read from bytes 4 and 5 as soon as the header is complete.
            if (type == UInt16.MaxValue && Received >= 6)
            {
                byte[] b = new byte[2];
                buffer.CopyTo(4, b, 0, 2);
                type = BitConverter.ToUInt16(b, 0);
            }

            return length + i;
        }

        public bool Equals(StreamMessage other)
        {
            // Id is not compared, so separately received messages with the same bytes are equal.
            if (Type != other.Type || Total != other.Total || Completed != other.Completed)
            {
                return false;
            }

            for (int i = 0; i < buffer.Count; i++)
            {
                if (buffer[i] != other.buffer[i])
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            StreamMessage sm = obj as StreamMessage;

            if (sm == null)
            {
                return false;
            }

            return Equals(sm);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses only Total, Type and Completed, all of which Equals compares, so equal
                // messages hash alike.
                return (int) (Total ^ ((uint) Type << 16)) ^ (Completed ? 1 : 0);
            }
        }
    }
}
