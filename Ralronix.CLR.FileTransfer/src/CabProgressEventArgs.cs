using System;

namespace Ralronix.CLR.FileTransfer
{
    /// <summary>
    /// Marks whether a progress event is a real transfer update or one of the two fixed markers
    /// sent around a transfer.
    /// </summary>
    public enum LRCabProgressEventState
    {
        /// <summary>
        /// Marker events built for this state report zero for every count and size.
        /// </summary>
        StartOfTransfer = 0,
        TransferProgress = 1,
        /// <summary>
        /// Marker events built for this state report -1 for every count and size, so a handler can
        /// tell them apart from a real update.
        /// </summary>
        EndOfTransfer = 2,
        Starting = StartOfTransfer,
        Done = EndOfTransfer
    }

    public class LRCabProgressEventArgs : LRFileTransferProgressEventArgs
    {
        #region Constructors

        /// <summary>
        /// Only used to provide a constructor for StartOfTransfer and EndOfTransfer
        /// </summary>
        /// <param name="state">An enum with a static description of the state</param>
        public LRCabProgressEventArgs(LRCabProgressEventState state) : base("", (state == LRCabProgressEventState.StartOfTransfer) ? 0 : -1, (state == LRCabProgressEventState.StartOfTransfer) ? 0 : -1)
        {
            // TransferProgress has no fixed values, so it must be built with one of the
            // constructors that take counts and sizes.
            if (state == LRCabProgressEventState.TransferProgress) Common.MError.Throw("InvalidParameter", "state", state);
            _state = state;
            // All four overall counters share one value: 0 for StartOfTransfer, -1 for
            // EndOfTransfer.
            _curFileNum =
            _totalFileCount =
            _cabProgress =
            _cabSize = (state == LRCabProgressEventState.StartOfTransfer) ? 0 : -1;
        }

        /// <summary>
        /// Every event built here has the TransferProgress state, because the field keeps its
        /// initial value.
        /// </summary>
        public LRCabProgressEventArgs(int curFileNum, int totalFileCount, int cabProgress, int cabSize, string file, int fileProgress, int fileSize) : base(file, fileProgress, fileSize)
        {
            _curFileNum = curFileNum;
            _totalFileCount = totalFileCount;
            _cabProgress = cabProgress;
            _cabSize = cabSize;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The current file being backed up. 1-based
        /// </summary>
        private int _curFileNum;

        /// <summary>
        /// Progress of the current (cabinet) backup operation. This is for overall progress. 'Progress for the transfer of a specific file is accessed through CurrentFileProgress.
        /// </summary>
        private int _cabProgress;

        /// <summary>
        /// Total number of files that will be backed up. This is for overall progress.
        /// </summary>
        private int _totalFileCount;

        /// <summary>
        /// Total size of all the files that are to be backed up. This is for overall progress.
        /// </summary>
        private int _cabSize;

        /// <summary>
        /// Only the state-only constructor changes this, so TransferProgress is the default for all
        /// other constructors.
        /// </summary>
        private LRCabProgressEventState _state = LRCabProgressEventState.TransferProgress;

        #endregion

        #region String Constructor Methods

        public override string ToString()
        {
            // State is placed last in the argument list but shown first in the output, which is
            // why its index is 8.
            return string.Format("State:{8};Files:{0}/{1};TotalProgress:{2}/{3};CurFileProgress:{4}/{5};CurFile:{6};Cancel:{7}",
                                 _curFileNum,
                                 _totalFileCount,
                                 _cabProgress,
                                 _cabSize,
                                 CurrentFileProgress,
                                 CurrentFileSize,
                                 CurrentFileName,
                                 Cancel,
                                 State.ToString()
                );
        }

        #endregion

        #region Internal Constructor

        /// <summary>
        /// Used for a single file backup: overall progress is the same as the file's progress, and
        /// the count is 1 of 1.
        /// </summary>
        internal LRCabProgressEventArgs(LRFileTransferProgressEventArgs args) : base(args)
        {
            //This will always be one file
            _curFileNum =
            _totalFileCount = 1;
            _cabProgress = args.CurrentFileProgress;
            _cabSize = args.CurrentFileSize;
        }

        /// <summary>
        /// Used when one file is part of a larger operation; the caller works out the overall
        /// totals.
        /// </summary>
        internal LRCabProgressEventArgs(LRFileTransferProgressEventArgs args, int curFileNum, int totalFileCount, int cabProgress, int cabSize) : base(args)
        {
            _curFileNum = curFileNum;
            _totalFileCount = totalFileCount;
            _cabProgress = cabProgress;
            _cabSize = cabSize;
        }

        #endregion

        #region Properties

        /// <summary>
        /// State of the transfer. Indicates that this event is a special event.
        /// </summary>
        public LRCabProgressEventState State
        {
            get { return _state; }
        }


        /// <summary>
        /// The current file being backed up.
        /// The number of files total backed up is TotalFileCount.
        /// </summary>
        public int CurrentFileNum
        {
            get { return _curFileNum; }
        }

        /// <summary>
        /// Progress of the current (cabinet) backup operation. This is for overall progress. 'Progress for the transfer of a specific file is accessed through CurrentFileProgress.
        /// The total number of bytes backing up is CabSize.
        /// </summary>
        public int CabProgress
        {
            get { return _cabProgress; }
        }

        /// <summary>
        /// Total number of files that will be backed up. This is for overall progress.
        /// The current file being backed up is CurrentFileNum.
        /// </summary>
        public int TotalFileCount
        {
            get { return _totalFileCount; }
        }

        /// <summary>
        /// Total size of all the files that are to be backed up. This is for overall progress.
        /// The progress so far is specified by CabProgress.
        /// </summary>
        public int CabSize
        {
            get { return _cabSize; }
        }

        #endregion
    }
}
