/*
 * Declares settable progress counters for a transfer: the current file name and number against a
 * file total, overall bytes against a total size, and the current file's bytes against its size.
 */
namespace Ralronix.CLR.FileTransfer
{
    public interface ILRFileTransferProgress
    {
        #region Properties

        string CurrentFileName { get; set; }

        // Overall transfer progress
        int CurrentFileNum { get; set; }

        int TotalFileNum { get; set; }

        int TotalSize { get; set; }

        int ProgressBytes { get; set; }

        // File transfer progress
        int CurrentFileSize { get; set; }

        int ProgressFileBytes { get; set; }

        #endregion
    }
}
