/*
 * Read-only view of one entry's names, kind and size.
 */
using System.Runtime.InteropServices;

namespace Ralronix.CLR.FileTransfer
{
    public interface IFtpFileInfo
    {
        string Name { get; }
        string Path { get; }
        string FullName { get; }
        /// <summary>
        /// Unmanaged callers see a one-byte boolean.
        /// </summary>
        bool IsDirectory { [return: MarshalAs(UnmanagedType.U1)] get; }
        int Size { get; }
    }
}
