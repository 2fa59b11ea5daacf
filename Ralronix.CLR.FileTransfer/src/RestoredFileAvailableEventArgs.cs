/*
 * Carries one restored cabinet entry's stored name and the local temporary file it was extracted
 * to, passed to subscribers before upload.
 */
using System;

namespace Ralronix.CLR.FileTransfer
{
    public class RestoredFileAvailableEventArgs : EventArgs
    {
        public string StoredName;
        public string TempRestoredFileName;
        public RestoredFileAvailableEventArgs(string storedName, string tempRestoredName)
        {
            StoredName = storedName;
            TempRestoredFileName = tempRestoredName;
        }
    }
}
