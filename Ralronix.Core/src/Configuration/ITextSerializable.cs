using System;

namespace Ralronix.Core.Configuration
{
    /// <summary>
    /// Type here is the generic parameter, not System.Type.
    /// </summary>
    public interface ITextSerializable<Type>
    {
        string Write();

        /// <summary>
        /// Returns the object rebuilt from text produced by Write.
        /// </summary>
        Type Read(string data);
    }
}
