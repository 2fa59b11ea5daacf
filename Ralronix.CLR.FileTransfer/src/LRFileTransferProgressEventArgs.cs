using System;

namespace Ralronix.CLR.FileTransfer
{
    /// <summary>
    /// Progress of one file transfer. A handler sets Cancel to stop the transfer.
    /// </summary>
    public class LRFileTransferProgressEventArgs : EventArgs
    {
        #region Constructors

        public LRFileTransferProgressEventArgs(string file, int progress, int size)
        {
            _currentFileName = file;
            _currentFileProgress = progress;
            _currentFileSize = size;
        }

        public LRFileTransferProgressEventArgs(LRFileTransferProgressEventArgs args) : this(args.CurrentFileName, args.CurrentFileProgress, args.CurrentFileSize)
        {
            _cancel = args.Cancel;
        }

        #endregion

        #region Fields

        private string _currentFileName;
        private int _currentFileProgress;
        private int _currentFileSize;
        private bool _cancel;

        #endregion

        #region Properties

        public string CurrentFileName
        {
            get { return _currentFileName; }
        }

        /// <summary>
        /// Bytes of the current file transferred so far.
        /// </summary>
        public int CurrentFileProgress
        {
            get { return _currentFileProgress; }
        }

        public int CurrentFileSize
        {
            get { return _currentFileSize; }
        }

        /// <summary>
        /// Set by a handler to stop the transfer; the transfer then throws MUserCancelledException.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        #endregion
    }
}
