/*
 * Contract for writing an object to text and reading one back from it.
 */
using System;

namespace Ralronix.Core.Configuration
{
    public interface ITextSerializable<T>
    {
        string Write();

        T Read(string data);
    }
}
