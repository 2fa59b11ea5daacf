/*
 * Runs one session with a remote CLR unit over a Connection. It gives outgoing transactions IDs,
 * tracks which ones still await a response, and raises busy, available, sent and received events.
 * On an internal connect it sends a GROUP…END_GROUP batch of state queries, and the END_GROUP
 * reply triggers a firmware version check that either completes initialization or disconnects.
 * OnParsedTransaction receives each parsed transaction: it caches version, linearity and
 * environment readings, starts a log download on USB_FULL, writes text-log messages to disk and
 * clears the response's ID. Per-host times and temperatures persist in the current user's
 * registry, keyed by IP and port, and a timer feeds an environment log.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Text;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Configuration;
using System.Windows.Forms;

using Ralronix.CLR.Core;
using Ralronix.CLR.Common;
using Ralronix.CLR.FileTransfer;

namespace Ralronix.CLR.Comm
{
    // This class is a wrapper that combines the capabilities of the Connection,
    // TransIdFactory, and TransactionParser classes.
    public class Session
    {
        #region Private data members.
        private Connection _connection = new Connection();
        private TransIdFactory _idGen = new TransIdFactory();
        /// <summary>
        /// The parser is handed to the connection in the constructor; its version is updated later
        /// through SetVersionInfo once a VERSION reply arrives.
        /// </summary>
        private TransactionParser _parser = new TransactionParser(5, 1, 5);
        private Preferences _prefs = new Preferences();
        /// <summary>
        /// IDs of sent transactions still waiting for a response. A non-empty list is what IsBusy
        /// reports, and SendTxn refuses most new transactions while it is non-empty. SENSOR_STATUS,
        /// STOP and LD_CAL are never added.
        /// </summary>
        private List<int> _listActiveTransIDs = new List<int>();
        /// <summary>
        /// Set when a GROUP is sent and cleared after END_GROUP is sent or received; while set,
        /// SendTxn lets transactions through even though earlier ones are still open.
        /// </summary>
        private bool _bInGroup = false;

        /// <summary>
        /// True from the internal connect until the END_GROUP reply of the startup batch, which is
        /// when the version check runs.
        /// </summary>
        private bool _bInitialzingStateVariables = false;
        private TxnVersion _txnVersion = new TxnVersion(0, 0, 0, TxnVersion.VersionType.Release);
        private UserLevel _userLevel;
        
        private double _rMostRecentLinearity = Double.NaN;
        private DateTime _timeMostRecentLinearity = DateTime.Now;

        private TxnClrEnvironment _envMostRecentEnvironment;
        private DateTime _timeMostRecentEnvironment = DateTime.Now;
        private TxnClrExtProbes _envMostRecentExtProbes;
        private DateTime _timeMostRecentExtProbes = DateTime.Now;
        private string _strLRLogFileDirectory;

        private DateTime _timeLastFlipTest = DateTime.MinValue;
        private DateTime _timeLastSelfTest = DateTime.MinValue;
        private DateTime _timeLastLOSepAdjustment = DateTime.MinValue;

        /// <summary>
        /// ID that SendTxnBlock is waiting for, or -1 when no blocking call is in progress.
        /// </summary>
        private int _nTxnIdWaiting = -1;

        private bool _autoLogTransferInProgress = false;

        private EnvironmentLog _envLog;
        private System.Threading.Timer _envTimer;
        #endregion
        #region Public events

        /// <summary>
        /// Raised from OnParsedTransaction after the caches and the active-ID list have been
        /// updated, so handlers already see the new state.
        /// </summary>
        public event EventHandler<TxnEventArgs> OnReceivedTransaction;

        public event EventHandler<TxnEventArgs> OnSentTransaction;

        /// <summary>
        /// Raised only when the active-ID list goes from empty to non-empty.
        /// </summary>
        public event EventHandler OnBusy;

        /// <summary>
        /// Raised when the active-ID list becomes empty again, and on every connect.
        /// </summary>
        public event EventHandler OnAvailable;

        /// <summary>
        /// Raised from a thread-pool thread during an automatic log download; a handler can set
        /// Cancel on the Starting event to skip the copy.
        /// </summary>
        public event EventHandler<LRCabProgressEventArgs> OnAutomaticLogDownloadProgress;

        #endregion
        #region Private static logger stuff.

        private static ILog log = LogManager.GetLogger();

        #endregion
        #region Private methods.

        /// <summary>
        /// Wires the parser into the connection and subscribes to its events. Connect and
        /// disconnect share the OnConnect handler, which tells them apart by reading
        /// Connection.Connected.
        /// </summary>
        public Session()
        {
            _connection.Parser = _parser;
            _parser.OnParsedTransaction += OnParsedTransaction;
            _connection.OnConnect += OnConnect;
            _connection.OnDisconnect += OnConnect;
            _connection.OnInternalConnect += _connection_OnInternalConnect;
        }

        /// <summary>
        /// Runs when the connection reports an internal connect. It queries the unit's state inside
        /// a GROUP…END_GROUP bracket so each request passes SendTxn's busy check even though the
        /// earlier ones are still open. The reply to END_GROUP later runs the version check in
        /// OnParsedTransaction. Clearing _txnVersion first means a failed version reply leaves the
        /// check with no version. The environment log is then rebuilt, and its timer is started if
        /// one is not already running.
        /// </summary>
        void _connection_OnInternalConnect(object sender, EventArgs e)
        {
            log.DebugFormat("_connection_OnInternalConnect {0}", _connection.Connected);
            if (_connection.Connected)
            {
                // Send request for Firmware Major/Minor version 
                _txnVersion = null;
                _bInitialzingStateVariables = true;

                ClrTransaction<TxnUnknown> txnGrp = new ClrTransaction<TxnUnknown>(ClrCode.GROUP);
                SendTxn(txnGrp);

                ClrTransaction<TxnVersion> txnVersion = new ClrTransaction<TxnVersion>(ClrCode.VERSION);
                SendTxn(txnVersion);

                ClrTransaction<TxnClrPosition> txnPosition = new ClrTransaction<TxnClrPosition>(ClrCode.POSITION);
                txnPosition.Transaction.Init();
                // The position request carries the compensation settings from the preferences.
                txnPosition.Transaction.Compensation = Prefs.Compensations;

                SendTxn(txnPosition);

                ClrTransaction<TxnLaserIntensity> txnIntensity = new ClrTransaction<TxnLaserIntensity>(ClrCode.INTENSITY);
                SendTxn(txnIntensity);

                ClrTransaction<TxnUnknown> txnFlipTestEnv = new ClrTransaction<TxnUnknown>(ClrCode.FLIP_TEST_ENVIRONMENT);
                SendTxn(txnFlipTestEnv);

                ClrTransaction<TxnUnknown> txnFlipTestExtProbes = new ClrTransaction<TxnUnknown>(ClrCode.FLIP_TEST_EXT_PROBES);
                SendTxn(txnFlipTestExtProbes);

                ClrTransaction<TxnClrConfiguration> txnConfig = new ClrTransaction<TxnClrConfiguration>(ClrCode.CONFIG);
                // Requesting the linearization configuration file seeds MostRecentLinearity
                // through CheckForLinearizationMsg once the reply arrives.
                txnConfig.Transaction.Type = ConfigType.LINEARIZATION;
                txnConfig.Transaction.File = true;
                SendTxn(txnConfig);

                ClrTransaction<TxnUnknown> txnEndGrp = new ClrTransaction<TxnUnknown>(ClrCode.END_GROUP);
                SendTxn(txnEndGrp);

                _envLog = new EnvironmentLog(this);
                _envLog.Initialize();
                StartEnvLogTimer();
            }
        }

        public Connection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Busy means at least one tracked transaction has been sent and no response with its ID
        /// has yet been parsed.
        /// </summary>
        public bool IsBusy { get { return _listActiveTransIDs.Count > 0; } }

        /// <summary>
        /// Returns a snapshot array, so callers can iterate it while the live list changes.
        /// </summary>
        public int[] ActiveTransIDs { get { return _listActiveTransIDs.ToArray(); } }

        public bool InGroup { get { return _bInGroup; } }

        public Preferences Prefs
        {
            get { return _prefs; }
        }

        public double MostRecentLinearity
        {
            get { return _rMostRecentLinearity; }
        }

        public DateTime TimeMostRecentLinearity
        {
            get { return _timeMostRecentLinearity; }
        }

        public TxnClrEnvironment MostRecentEnvironment
        {
            get { return _envMostRecentEnvironment; }
        }

        public DateTime TimeMostRecentEnvironment 
        { 
            get { return _timeMostRecentEnvironment; } 
        }

        public TxnClrExtProbes MostRecentExtProbes
        {
            get { return _envMostRecentExtProbes; }
        }

        public DateTime TimeMostRecentExtProbes
        {
            get { return _timeMostRecentExtProbes; }
        }

        /// <summary>
        /// Read from the registry for the connected host; returns DateTime.MinValue when not
        /// connected or when nothing has been stored. The setter ignores the assigned value and
        /// records DateTime.Now.
        /// </summary>
        public DateTime LastConnectTime
        {
            get { return RegCLRGetTime("LastConnectTime"); }
            set { RegCLRStoreTime("LastConnectTime", DateTime.Now); }
        }

        /// <summary>
        /// The setter records the current time and also stores the most recent air temperature, or
        /// 0.0 if no environment reading has been received yet. The matching temperature getter
        /// returns NaN when nothing parseable is stored.
        /// </summary>
        public DateTime LastFlipTestTime
        {
            get { return RegCLRGetTime("LastFlipTestTime"); }
            set 
            { 
                RegCLRStoreTime("LastFlipTestTime", DateTime.Now);
                double rTemp;
                if (MostRecentEnvironment != null)
                {
                    rTemp = MostRecentEnvironment.TemperatureAir;
                }
                else
                {
                    rTemp = 0.0;
                }
                RegCLRStoreDouble("LastFlipTestTemp", rTemp);
            }
        }

        public double LastFlipTestTemp
        {
            get { return RegCLRGetDouble("LastFlipTestTemp"); }
        }

        /// <summary>
        /// Same pattern as LastFlipTestTime: the current time plus the air temperature at that
        /// moment are stored under the calibration keys.
        /// </summary>
        public DateTime LastCalibrationTime
        {
            get { return RegCLRGetTime("LastCalibrationTime"); }
            set 
            { 
                RegCLRStoreTime("LastCalibrationTime", DateTime.Now);
                double rTemp;
                if (MostRecentEnvironment != null)
                {
                    rTemp = MostRecentEnvironment.TemperatureAir;
                }
                else
                {
                    rTemp = 0.0;
                }
                RegCLRStoreDouble("LastCalibrationTemp", rTemp);
            }
        }

        public double LastCalibrationTemp
        {
            get { return RegCLRGetDouble("LastCalibrationTemp"); }
        }

        /// <summary>
        /// Same pattern as LastFlipTestTime, stored under the self-test keys.
        /// </summary>
        public DateTime LastSelfTestTime 
        {
            get { return RegCLRGetTime("LastSelfTestTime"); }
            set
            {
                RegCLRStoreTime("LastSelfTestTime", DateTime.Now);
                double rTemp;
                if (MostRecentEnvironment != null)
                {
                    rTemp = MostRecentEnvironment.TemperatureAir;
                }
                else
                {
                    rTemp = 0.0;
                }
                RegCLRStoreDouble("LastSelfTestTemp", rTemp);
            }
         }

        public double LastSelfTestTemp
        {
            get { return RegCLRGetDouble("LastSelfTestTemp"); }
        }

        /// <summary>
        /// Same pattern as LastFlipTestTime, stored under the LO separation adjustment keys.
        /// </summary>
        public DateTime LastLOSepAdjustmentTime 
        {  
            get { return RegCLRGetTime("LastLOSepAdjTime"); }
            set
            {
                RegCLRStoreTime("LastLOSepAdjTime", DateTime.Now);
                double rTemp;
                if (MostRecentEnvironment != null)
                {
                    rTemp = MostRecentEnvironment.TemperatureAir;
                }
                else
                {
                    rTemp = 0.0;
                }
                RegCLRStoreDouble("LastLOSepAdjTemp", rTemp);
            }
        }

        public double LastLOSepAdjustmentTemp
        {
            get { return RegCLRGetDouble("LastLOSepAdjTemp"); }
        }


        #endregion

        // Returns the current connection as a Host.
        public ClrHost Host
        {
            // Builds a new ClrHost from the connected endpoint on every call; returns null when
            // disconnected. The registry helpers depend on this null to skip storage.
            get
            {
                if (this.Connection.Connected) 
                { 
                    return new ClrHost(this.Connection.ConnectedEndPoint.Address, 
                                       this.Connection.ConnectedEndPoint.Port,
                                       this.Connection.ConnectedHostName,
                                       HostType.Available);
                }
                else
                { 
                    return null; 
                }
            }
        }

        public TxnVersion Version
        {
            // Returns a clone of the stored version, or null until a VERSION reply has been parsed
            // since the last connect.
            get { return (_txnVersion != null ? (TxnVersion)_txnVersion.Clone() : null); }
        }

        /// <summary>
        /// Builds the log directory by plain string concatenation onto Prefs.LogDirectory,
        /// optionally followed by a YYYY-MM-DD folder and a separator. If the directory cannot be
        /// created, it returns an empty string, so callers end up with a file name relative to the
        /// current directory.
        /// </summary>
        public string GenerateLogDirectory(bool bInDateDir, DateTime dt)
        {
            string strDir = Prefs.LogDirectory;
            string strDateOnly = String.Format(@"{0:D4}-{1:D2}-{2:D2}", dt.Year, dt.Month, dt.Day);
            if (bInDateDir)
            {
                strDir += strDateOnly + Path.DirectorySeparatorChar;
            }

            if (!Directory.Exists(strDir))
            {
                try
                {
                    Directory.CreateDirectory(strDir);
                }
                catch (Exception)
                {
                    strDir = "";
                }
            }

            return strDir;
        }

        /// <summary>
        /// Builds a name of the form name_YYYY-MM-DD&lt;letters&gt;_host_suffix and returns the
        /// first one that does not already exist. Host is the host name, else the IP address, else
        /// empty when disconnected.
        /// </summary>
        public string GenerateLogFileName(string name, string suffix, bool bInDateDir)
        {
            DateTime dt = DateTime.Now;
            string strDir = GenerateLogDirectory(bInDateDir, dt);
            string strDateOnly = String.Format(@"{0:D4}-{1:D2}-{2:D2}", dt.Year, dt.Month, dt.Day);
            const int c_MaxIterations = 1000;

            string strFileOnly = "";
            string strHostString;
            ClrHost host = Host;
            if (host != null)
            {
                strHostString = host.HostName != null ? host.HostName : host.IPAddr.ToString();
            }
            else
            {
                strHostString = "";
            }

            // The letter suffix runs a…z, then doubles: i=0 gives "a", i=25 gives "z", i=26 gives
            // nLoops=1 and "aa", i=27 gives "bb", i=52 gives "aaa". If all 1000 names exist, the
            // last candidate is returned anyway: i=999 gives 38 loops and nChar 11, so 39 copies
            // of "l".
            for (int i = 0; i < c_MaxIterations; i++)
            {
                int nLoops = i / 26;
                int nChar = i % 26;
                string strSuffix = String.Format("{0}", (char)('a' + nChar));
                while (nLoops-- > 0)
                { 
                    strSuffix += strSuffix.Substring(0, 1); 
                }

                strFileOnly = String.Format(@"{0}_{1}{2}_{3}_{4}", name, strDateOnly, strSuffix, strHostString, suffix);
                if (!File.Exists(strDir + strFileOnly)) 
                { 
                    break; 
                }
            }

            return strDir + strFileOnly;
        }

        public int NextTxnId
        {
            get { return _idGen.Next; }
        }

        /// <summary>
        /// Sends a STOP for each active ID. STOP is asynchronous, so SendTxn neither rejects it as
        /// busy nor adds it to the list, and the list being enumerated is therefore not changed.
        /// Returns the first negative result at once; otherwise it returns the last STOP's
        /// transaction ID, or 0 when nothing was active.
        /// </summary>
        public int StopAll()
        {
            int nRC = 0;
            lock (this)
            {
                foreach (int nID in _listActiveTransIDs)
                {
                    nRC = SendTxn(
                        new ClrTransaction<TxnStop>(
                            ClrCode.STOP,
                            new TxnStop(nID)));
                    if (nRC < 0)
                    {
                        return nRC;
                    }
                }
            }

            return nRC;
        }

        // Helper function
        // return true if command is an ASYNC command
        // ie STOP or LD_CAL
        private bool IsTxnAsync( ClrCode code )
        {
            return code == ClrCode.STOP || 
                   code == ClrCode.LD_CAL;
        }

        /// <summary>
        /// Returns the transaction ID on success or a ClrError code cast to int. Everything runs
        /// under the session lock, so checking the busy state, assigning the ID and recording it
        /// happen together. A GROUP sets _bInGroup only after the busy check, so a GROUP sent while
        /// busy is itself refused.
        /// </summary>
        public int SendTxn(ClrTransaction txn)
        {
            lock (this)
            {
                // Make sure we're connected to a CLR before proceeding.
                if (!_connection.Connected) 
                {
                    return (int)ClrError.NOT_CONNECTED;
                }
                else if ( !_connection.Initialized )
                {
                    LogBusyState(txn);
                    return (int)ClrError.SEND_REQUEST_NOT_READY;
                }
                else if (IsBusy && !InGroup && !IsTxnAsync(txn.ClrCode))
                {
                    LogBusyState(txn);
                    return (int)ClrError.SEND_REQUEST_NOT_READY;
                }

                if (txn.ClrCode == ClrCode.GROUP)
                {
                    _bInGroup = true;
                }

                // A caller-assigned ID, as SendTxnBlock uses, is kept; 0 means draw the next one
                // from the ID factory.
                if (txn.TransID == 0)
                {
                    txn.TransID = NextTxnId;
                }

                // Only tracked transactions make the session busy; a response carrying the same ID
                // later removes it in OnParsedTransaction.
                if ((txn.ClrCode != ClrCode.SENSOR_STATUS) && (!IsTxnAsync(txn.ClrCode)))
                {
                    AddToListOfIds(txn.TransID);
                }

                ClrError nRC = _connection.Send(txn.ToBytes());
                if (nRC != ClrError.SUCCESS)
                {
                    return (int)nRC;
                }

                if (OnSentTransaction != null)
                {
                    OnSentTransaction(this, new TxnEventArgs(txn));
                }

                // The group flag is cleared only after END_GROUP has gone out, so END_GROUP itself
                // still bypasses the busy check.
                if (txn.ClrCode == ClrCode.END_GROUP)
                {
                    _bInGroup = false;
                }

                return txn.TransID;
            }
        }

        // Do a compatible version check.  
        // The current level is Macro Group command support.  Implementing this introduced "flags" protocol extension in every transaction
        private bool DoCompatibleVersionCheck()
        {
            // Minimum firmware version that the session accepts without asking the user.
            TxnVersion txnCompatible = new TxnVersion(5, 1, 4, TxnVersion.VersionType.Beta);

            // When the version is still unknown, the check falls through to the dialog. The message
            // there then shows an empty version.
            if (_txnVersion != null && _txnVersion.CompareTo(txnCompatible) >= 0)
            {
                return true;
            }

            // Retry only shows the same dialog again, since nothing in the loop reads the version
            // anew. The modal box blocks the thread running the parse handler until the user
            // answers: Abort makes the caller disconnect, Ignore accepts the unit.
            while (true)
            {
                switch (MessageBox.Show(
                            String.Format((string)Localizer.GetLocalStr("VersionCheckWarning"),
                                txnCompatible.ToStringShort(), 
                                (_txnVersion != null ? _txnVersion.ToString() : String.Empty)), 
                            (string)Localizer.GetLocalStr("VersionIncompatibility"), 
                            MessageBoxButtons.AbortRetryIgnore, 
                            MessageBoxIcon.Error, 
                            MessageBoxDefaultButton.Button1))
                {
                    case DialogResult.Abort:
                        return false;
                    case DialogResult.Retry:
                        break;
                    case DialogResult.Ignore:
                        return true;
                }
            }
        }

        // Parsed transaction event handler
        // See if we can find this amongst our sent list, and then raise the event.
        private void OnParsedTransaction(object sender, TxnEventArgs e)
        {
            // END_GROUP clears the group flag on receipt as well as on send, so a reply ends the
            // group state too.
            if (e.Txn.ClrCode == ClrCode.END_GROUP)
            {
                _bInGroup = false;

                if (_bInitialzingStateVariables)
                {
                    _bInitialzingStateVariables = false;

                    // There is an issue with the messages not propagating during this scope, 
                    // so instead, we're going to require a connection event, then capture the state variables.
                    // Done?  Good.  Then complete connection and propagate connection events.
                    if (DoCompatibleVersionCheck())
                    {
                        _connection.InitializationComplete();
                    }
                    else
                    {
                        // On Abort the connection is dropped and the END_GROUP reply is neither
                        // removed from the active list nor raised to listeners.
                        _connection.Disconnect();
                        return;
                    }
                   
                }
            }

            // The parser is told the firmware version so that later replies are decoded for that
            // version.
            if (e.Txn.ClrCode == ClrCode.VERSION)
            {
                _txnVersion = ((ClrTransaction<TxnVersion>)e.Txn).Transaction;
                _parser.SetVersionInfo(_txnVersion.MajorVersion, _txnVersion.MinorVersion, _txnVersion.Revision);
            }

            // These checks cast by ClrCode, so they rely on the parser building the matching
            // generic transaction type for each code; a mismatch would throw an
            // InvalidCastException.
            CheckForLinearizationMsg(e.Txn);
            CheckForEnvironmentMsg(e.Txn);
            CheckForDiskFullMsg(e.Txn);
            CheckForTextLogMsg(e.Txn);

            // Remove this transaction from our active list if indeed it is a response transaction
            if ((e.Txn.ClrCode & ClrCode.RESPONSE_FLAG) != 0)
            {
                RemoveFromListOfIds(e.Txn.TransID);
            }

            // Raise the event.
            if (OnReceivedTransaction != null)
            {
                OnReceivedTransaction(this, e);
            }
        }

        /// <summary>
        /// Two sources update the cached linearity: a LINEARIZATION message supplies CurDeviation,
        /// and a CONFIG reply of type LINEARIZATION supplies CurrentError. Both stamp the time of
        /// arrival.
        /// </summary>
        private void CheckForLinearizationMsg(ClrTransaction txn)
        {
            // A bit of a hack to store the current linearity reading for
            // other components.
            if (txn.ClrCode == ClrCode.LINEARIZATION)
            {
                ClrTransaction<TxnClrLinearization> txnLinear = (ClrTransaction<TxnClrLinearization>)txn;
                _rMostRecentLinearity = txnLinear.Transaction.CurDeviation;
                _timeMostRecentLinearity = DateTime.Now;
            }

            // Another place where linearization is returned
            if (txn.ClrCode == ClrCode.CONFIG)
            { 
                ClrTransaction<TxnClrConfiguration> txnCfgWrapper = (ClrTransaction<TxnClrConfiguration>)txn;

                if (txnCfgWrapper.Transaction.Type == ConfigType.LINEARIZATION)
                {
                    // ConfigData is checked with "as", so a CONFIG reply whose payload is not a
                    // CfgLinearization leaves the cache unchanged.
                    CfgLinearization cfgLinear = txnCfgWrapper.Transaction.ConfigData as CfgLinearization;
                    if (cfgLinear != null)
                    {
                        _rMostRecentLinearity = cfgLinear.CurrentError;
                        _timeMostRecentLinearity = DateTime.Now;
                    }
                }
            }
        }
        
        /// <summary>
        /// The flip-test variants carry the same payload types as the regular readings, so the
        /// startup requests for them fill these caches right after connecting.
        /// </summary>
        private void CheckForEnvironmentMsg(ClrTransaction txn)
        {
            if (txn.ClrCode == ClrCode.ENVIRONMENT || txn.ClrCode == ClrCode.FLIP_TEST_ENVIRONMENT)
            {
                ClrTransaction<TxnClrEnvironment> txnEnv = (ClrTransaction<TxnClrEnvironment>)txn;
                _envMostRecentEnvironment = txnEnv.Transaction;
                _timeMostRecentEnvironment = DateTime.Now;
            }
            else if (txn.ClrCode == ClrCode.EXT_PROBES || txn.ClrCode == ClrCode.FLIP_TEST_EXT_PROBES)
            {
                ClrTransaction<TxnClrExtProbes> txnEnv = (ClrTransaction<TxnClrExtProbes>)txn;
                _envMostRecentExtProbes = txnEnv.Transaction;
                _timeMostRecentExtProbes = DateTime.Now;
            }
        }

        /// <summary>
        /// Starts at most one automatic download of the unit's log files when it reports that its
        /// USB storage is full. The in-progress flag is set before the work is queued and cleared
        /// either in DoAutoLogFileTransfer's finally block or here if queuing throws. A USB_FULL
        /// message that arrives during a transfer is ignored.
        /// </summary>
        private void CheckForDiskFullMsg(ClrTransaction txn)
        {
            if (txn.ClrCode == ClrCode.USB_FULL && Prefs.AutoTransferEnabled && !_autoLogTransferInProgress) 
            {
                try
                {
                    _autoLogTransferInProgress = true;

                    log.InfoFormat("Initiating Auto-transfer of log files from LR to local dir");
                    
                    // If we're here we need to transfer the LR log files.
                    LRFileUtility util = new LRFileUtility();
                    util.LRAddress = Host.IPAddr;
                    util.FtpUsername = Prefs.FTPDefaultUser;
                    util.FtpPassword = Prefs.FTPDefaultPwd;
                    util.FtpPort = Prefs.FTPPort;
                    // Progress reported by the file utility is routed through
                    // OnAutoTransferProgress, which logs it and forwards it to
                    // OnAutomaticLogDownloadProgress.
                    util.TransferProgress += OnAutoTransferProgress;

                    // The element order must match the unpacking in DoAutoLogFileTransfer:
                    // utility, remote directory, local directory, delete flag.
                    object[] arguments = new object[] 
                    { 
                        util, 
                        Prefs.AutoTransferRemoteDirectory,
                        Prefs.AutoTransferLocalDirectory,
                        Prefs.DeleteRemoteFilesDuringAutoTransfer
                    };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DoAutoLogFileTransfer), arguments);
                }
                catch (Exception e)
                {
                    _autoLogTransferInProgress = false;
                    MError.Dismiss("Unable to spawn thread to start auto transfer of log files", e);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A Starting event is raised first, and if a handler sets
        /// Cancel the copy is skipped. The early return still runs the finally block, so Done is
        /// raised and the in-progress flag is cleared in every case, including after an exception.
        /// </summary>
        private void DoAutoLogFileTransfer(Object state)
        {
            LRCabProgressEventArgs e;
            
            try
            {
                e = new LRCabProgressEventArgs(LRCabProgressEventState.Starting);
                OnAutoTransferProgress(this, e);
                if (e.Cancel) { log.InfoFormat("Auto-transfer of log files canceled."); return; }

                // Copy the files.  Then signal done.
                object[] arguments = (object[])state;
                LRFileUtility util = (LRFileUtility)arguments[0];
                string strRemoteDirectory = (string)arguments[1];
                string strLocalDirectory = (string)arguments[2];
                bool bDeleteRemoteFiles = (bool)arguments[3];

                log.InfoFormat("Starting to copying log files from {0} to {1} (delete={2})", 
                    strRemoteDirectory, strLocalDirectory, bDeleteRemoteFiles);

                util.CopyDirectory(strRemoteDirectory, strLocalDirectory, bDeleteRemoteFiles);
            }
            catch (Exception ex)
            {
                MError.Dismiss("Auto transfer failed.", ex);
            }
            finally
            {
                LRCabProgressEventArgs eDone = new LRCabProgressEventArgs(LRCabProgressEventState.Done);
                OnAutoTransferProgress(this, eDone);

                _autoLogTransferInProgress = false;
            }
        }

        /// <summary>
        /// Logs each progress event and, when there are subscribers, forwards it. Cancel is only
        /// logged here; the Starting event's Cancel is acted on by DoAutoLogFileTransfer.
        /// </summary>
        private void OnAutoTransferProgress(object sender, LRCabProgressEventArgs e)
        {
            log.InfoFormat("Auto-transfer of log files progress: {0}", e.ToString());

            if (OnAutomaticLogDownloadProgress != null)
            {
                OnAutomaticLogDownloadProgress(this, e);

                if (e.Cancel) { log.InfoFormat("Auto-transfer of log files canceled."); }
            }

        }

        /// <summary>
        /// A text message that cannot be cast or written is reported through MError.Dismiss instead
        /// of propagating into the parse handler.
        /// </summary>
        private void CheckForTextLogMsg(ClrTransaction txn)
        {
            if (txn.ClrCode == ClrCode.CLR_TEXT)
            {
                try
                {
                    TxnClrText txnLrText = ((ClrTransaction<TxnClrText>)txn).Transaction;
                    LogTextFromLR(txnLrText);
                }
                catch (Exception ex)
                {
                    MError.Dismiss("Unable to log text data sent from the LR", ex);
                }
            }
        }

        /// <summary>
        /// Writes text sent by the unit to a file under the LocalLRLogDir app setting, or under the
        /// current directory when the setting is empty or names a missing directory. Text with a
        /// null TextData is dropped.
        /// </summary>
        private void LogTextFromLR(TxnClrText txn)
        {
            if (txn.TextData == null) { return; }

            // This branch only logs; it does not return, so the text still goes on to the file
            // handling below.
            if (txn.Action == TxnClrText.LogAction.LogToWindow)
            {
                log.InfoFormat("Log Text arrived from LR meant for Window. Not implemented. {0} bytes discarded.",
                    txn.TextData.Length);
            }

            _strLRLogFileDirectory = ConfigurationManager.AppSettings["LocalLRLogDir"];
            if (_strLRLogFileDirectory != null && _strLRLogFileDirectory.Length > 0 && Directory.Exists(_strLRLogFileDirectory))
            {
                ; // We already set it.
            }
            else
            {
                _strLRLogFileDirectory = ".\\";
            }

            // Any action other than AppendToFile overwrites the file.
            bool bIsAppend = (txn.Action == TxnClrText.LogAction.AppendToFile);

            // The base directory gets a trailing separator so that a sibling such as C:\logs2\
            // does not count as inside C:\logs\.
            string strBaseDir = Path.GetFullPath(_strLRLogFileDirectory);
            if (!strBaseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                strBaseDir += Path.DirectorySeparatorChar;
            }

            // Path.Combine returns an absolute file name unchanged, and GetFullPath resolves "..",
            // so both ways out are caught by the prefix test. With base C:\logs\, "..\x.txt"
            // becomes C:\x.txt and is discarded, while "sub\x.txt" becomes C:\logs\sub\x.txt and
            // is written.
            string strFilePath = Path.GetFullPath(Path.Combine(_strLRLogFileDirectory, txn.Filename));
            if (!strFilePath.StartsWith(strBaseDir, StringComparison.OrdinalIgnoreCase))
            {
                log.InfoFormat("Log Text arrived from LR with a file name outside the log directory: {0}. {1} bytes discarded.",
                    txn.Filename, txn.TextData.Length);
                return;
            }

            // The file is written from txn.Text, while the null check and the byte counts in the
            // log messages use TextData.
            using (StreamWriter sw = new StreamWriter(strFilePath, bIsAppend))
            {
                sw.Write(txn.Text);
            }
        }
        
        /// <summary>
        /// Handles both connect and disconnect. Either way, IDs still open from before no longer
        /// apply and are dropped. On connect it stamps LastConnectTime, which needs Host and so
        /// works only while connected, and announces availability. On disconnect it forgets the
        /// version and resets the environment log.
        /// </summary>
        private void OnConnect(object sender, EventArgs e)
        {
            lock (this)
            {
                _listActiveTransIDs.Clear();
                if (this.Connection.Connected)
                {
                    LastConnectTime = DateTime.Now;
                    if (OnAvailable != null)
                    {
                        OnAvailable(this, EventArgs.Empty);
                    }
                }
                else
                {
                    _txnVersion = null;
                    if (_envLog != null)
                    {
                        _envLog.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Called only from SendTxn, which already holds the session lock. OnBusy fires on the
        /// empty to non-empty transition only. The list keeps duplicate IDs.
        /// </summary>
        private void AddToListOfIds(int nId)
        {
            bool bWasBusy = (IsBusy == true);
            _listActiveTransIDs.Add(nId);
            if (!bWasBusy)
            {
                if (OnBusy != null)
                {
                    OnBusy(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Removes the first matching ID; an unknown ID changes nothing and raises nothing.
        /// OnAvailable fires only when this removal empties a list that was non-empty, and it fires
        /// while the lock is held.
        /// </summary>
        private void RemoveFromListOfIds(int nId)
        {
            bool bWasBusy;
            lock (this)
            {
                bWasBusy = IsBusy;
                _listActiveTransIDs.Remove(nId);
                if (IsBusy == false)
                {
                    if (bWasBusy)
                    {
                        if (OnAvailable != null)
                        {
                            OnAvailable(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        //
        // The following methods provide general storage capability between program.
        // In .NET, this is OK.
        //

        private void RegCLRStoreDouble(string strKey, double d)
        {
            // "R" with the invariant culture writes a string that parses back to the same double
            // whatever the user's locale.
            RegCLRStoreStr(strKey, d.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns NaN when the value is missing, when not connected, or when the text is
        /// unparseable, because an empty string fails TryParse.
        /// </summary>
        private double RegCLRGetDouble(string strKey)
        {
            string strVal = RegCLRGetStr(strKey);
            double d;
            if (Double.TryParse(strVal, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            else
            {
                return Double.NaN;
            }
        }

        /// <summary>
        /// Stored as raw ticks of the local time. Reading it back with new DateTime(ticks) gives
        /// the same wall-clock time with an unspecified Kind.
        /// </summary>
        private void RegCLRStoreTime(string strKey, DateTime tm)
        {
            RegCLRStoreStr(strKey, tm.Ticks.ToString());
        }

        private DateTime RegCLRGetTime(string strKey)
        {
            string strVal = RegCLRGetStr(strKey);
            DateTime tm = DateTime.MinValue;
            long nTicks;
            if (Int64.TryParse(strVal, out nTicks))
            {
                tm = new DateTime(nTicks);
            }

            return tm;
        }

        /// <summary>
        /// Silently does nothing while disconnected, because the key is built from the connected IP
        /// and port.
        /// </summary>
        private void RegCLRStoreStr(string strKey, string strVal)
        {
            ClrHost host = Host;
            if (host == null)
            {
                return;
            }

            RegistryKey regKey = Registry.CurrentUser.CreateSubKey("Software\\Ralronix\\CLR\\" + host.IPAddr.ToString() + ":" + host.Port.ToString());
            if (regKey != null)
            {
                regKey.SetValue(strKey, strVal);
                regKey.Close();
            }
        }

        private string RegCLRGetStr(string strKey)
        {
            ClrHost host = Host;
            string strVal = "";

            if (host != null)
            {
                // CreateSubKey is used even for reading, so a lookup creates the host's key if it
                // does not exist yet.
                RegistryKey regKey = Registry.CurrentUser.CreateSubKey("Software\\Ralronix\\CLR\\" + host.IPAddr.ToString() + ":" + host.Port.ToString());
                if (regKey != null)
                {
                    object o = regKey.GetValue(strKey);
                    if (o != null && o is string)
                    {
                        strVal = (string)o;
                    }

                    regKey.Close();
                }
            }

            return strVal;
        }

        public UserLevel CurrentUserLevel
        {
            get {  return _userLevel; }
        }

        /// <summary>
        /// The user level changes only when the password check succeeds; until then
        /// CurrentUserLevel holds the enum's default value.
        /// </summary>
        public bool ChangeUserLevel(UserLevel lvlDesired, string strPassword)
        {
            if (Ralronix.CLR.Core.ChangeUserLevel.CheckChangeUserLevel(lvlDesired, strPassword))
            {
                _userLevel = lvlDesired;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing if a timer already exists or environment logging is disabled. The settings
        /// come from a fresh Preferences instance rather than _prefs. A delay outside 1–299 seconds
        /// is reset to 60 and saved. The timer's first tick and its period both equal the delay: 30
        /// gives 30000 ms, and 0 becomes 60000 ms.
        /// </summary>
        public void StartEnvLogTimer()
        {
            if (_envTimer != null) { return; }

            Preferences prefs = new Preferences();
            if (!prefs.EnvironmentLogEnabled)
            {
                return;
            }

            int nInterval = prefs.EnvironmentLogDelay;
            if (nInterval <= 0 || nInterval >= 300)
            {
                prefs.EnvironmentLogDelay = 60;
                prefs.SaveToReg();
            }
            _envTimer = new System.Threading.Timer(new TimerCallback(OnEnvTimerTick));

            int nDueTime = prefs.EnvironmentLogDelay * 1000;
            _envTimer.Change(nDueTime, nDueTime);
        }

        /// <summary>
        /// Disposing and nulling the timer lets a later StartEnvLogTimer create a new one.
        /// </summary>
        public void StopEnvLogTimer()
        {
            if (_envTimer != null)
            {
                _envTimer.Dispose();
                _envLog.Reset();
                _envTimer = null;
            }
        }

        /// <summary>
        /// Uses the EnvironmentLog created on the last internal connect.
        /// </summary>
        public void InitializeEnvironmentLog()
        {
            _envLog.Initialize();
        }

        /// <summary>
        /// Runs on a thread-pool thread at each timer period; ticks are skipped while disconnected.
        /// </summary>
        private void OnEnvTimerTick(Object obj)
        {
            if (Connection.Connected == false) { return; }

            if (_envLog != null)
            {
                _envLog.LogEnvironmentData();
            }
        }

        /// <summary>
        /// Logs why SendTxn refused a transaction, including the open IDs quoted and
        /// space-separated; IDs 3 and 7 give "' 3 7'".
        /// </summary>
        private void LogBusyState(ClrTransaction txn)
        {
            log.InfoFormat("Device is in busy state when trying to execute a {0}", txn.ClrCode.ToString());

            if (_connection.Initialized == false)
            {
                log.Info("Device is in busy state because connection is still initializing");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("'");
            foreach (int id in _listActiveTransIDs)
            {
                sb.Append(" ");
                sb.Append(id.ToString());
            }
            sb.Append("'");

            log.InfoFormat("Debice is in busy state because the following transactions are open: {0}",
                sb.ToString());
        }

        // These calls are meant to be used for small transactions (such as getting 
        // environment information, etc.) where the incrementality of the Ralronix.CLR is
        // far outweighed by the complexity of sending and processing the 
        // response over an incremental interface.  The function does
        // not return until a response is received or a set timeout has expired.
        // the function is only safe to use if no other transactions are in progress and
        // you control all mechanisms that submit transactions (i.e. you're not
        // running a prediag or anything else.  The timeout is in units of
        // milliseconds.  -1 means infinite timeout.  The return value will
        // be null if the transaction times out. 
        public ClrTransaction SendTxnBlock(ClrTransaction txn)
        {
            return SendTxnBlock(txn, _prefs.GeneralTimeout);
        }

        /// <summary>
        /// Subscribes to the received event before sending, so a reply that arrives before SendTxn
        /// returns is still caught. The caller's TransID is overwritten with a fresh ID. The loop
        /// polls every 10 ms until the reply arrives or the timeout elapses; a negative timeout
        /// waits forever. For example, a 5000 ms timeout gives about 500 polls before the call
        /// returns null. Unsubscribing with a new delegate works because delegates to the same
        /// method on the same instance compare equal.
        /// </summary>
        public ClrTransaction SendTxnBlock(ClrTransaction txn, int nTimeout)
        {
            if (_nTxnIdWaiting != -1 || _txnBlockedReply != null)
            {
                throw new Exception("Already blocking on a transaction");
            }

            this.OnReceivedTransaction += new EventHandler<TxnEventArgs>(OnReceivedTransactionForBlockedCall);

            DateTime timeStart = DateTime.Now;
            _nTxnIdWaiting = txn.TransID = NextTxnId;
            // A refused or failed send skips the wait, so the call returns null at once.
            bool bSent = (SendTxn(txn) == txn.TransID);

            while (bSent && _txnBlockedReply == null)
            {
                TimeSpan timeSpan = DateTime.Now - timeStart;
                if (nTimeout >= 0 && (int)timeSpan.TotalMilliseconds > nTimeout)
                {
                    break;
                }
                
                Thread.Sleep(10);
            }

            this.OnReceivedTransaction -= new EventHandler<TxnEventArgs>(OnReceivedTransactionForBlockedCall);
            _nTxnIdWaiting = -1;
            ClrTransaction txnReturn = _txnBlockedReply;
            _txnBlockedReply = null;

            return txnReturn;
        }

        /// <summary>
        /// Set by OnReceivedTransactionForBlockedCall and cleared by SendTxnBlock before it
        /// returns; non-null means a reply is waiting to be collected.
        /// </summary>
        private ClrTransaction _txnBlockedReply;

        /// <summary>
        /// Matches on TransID alone, so any received transaction carrying the awaited ID ends the
        /// wait, not only those with RESPONSE_FLAG.
        /// </summary>
        private void OnReceivedTransactionForBlockedCall(object sender, TxnEventArgs e)
        {
            if (e.Txn.TransID == _nTxnIdWaiting)
            {
                _txnBlockedReply = e.Txn;
            }
        }
    }
}
