/*
 * Contract for messages that convert to bytes and back, tagged with a numeric type.
 */
using System;

namespace Ralronix.Core.Communication
{
    public interface ISerializableMessage
    {
        byte[] Serialize();

        void Deserialize(byte[] data, ref int index);

        UInt16 Type { get; }
    }
}
