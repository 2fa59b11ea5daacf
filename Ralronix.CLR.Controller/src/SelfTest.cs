/*
 * Runs a calibration self-test as a state machine on a background thread. Each step either sends a
 * request to the controller and records its transaction id, or changes session preferences
 * locally. The controller event handlers then advance _state and signal _eventProceed, which wakes
 * the worker to run the next step. A reference-arm measurement and NUM_MIRROR_MEASUREMENTS mirror
 * measurements decide whether the mirror offset constant is updated. The saved compensations and
 * position are then restored. Progress and results go to subscribers through OnStatus.
 */
using System;
using System.Threading;
using System.Text;
using System.Xml.XPath;
using Ralronix.CLR.Core;
using Ralronix.CLR.Comm;
using Ralronix.CLR.MathLibCS;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;

namespace Ralronix.CLR.Controller
{
    public class SelfTest
    {
        #region Variables

        /// <summary>
        /// Number of mirror samples to take. The state stays at MeasuringMirror until this many
        /// have arrived, and both PassedOverall and the per-test flags in FireStatus wait for this
        /// count.
        /// </summary>
        public const int NUM_MIRROR_MEASUREMENTS = 10;
        private ClrController _controller = null;
        private Thread _thread = null;
        /// <summary>
        /// Auto-reset event, so each Set releases exactly one WaitOne in the worker loop. It is set
        /// by the controller handlers for remote steps and by the local steps themselves.
        /// </summary>
        private AutoResetEvent _eventProceed = new AutoResetEvent(false);
        /// <summary>
        /// Transaction id of the request currently awaited. The handlers ignore events whose
        /// TransID differs. A negative value returned by a request call is a ClrError code, not an
        /// id.
        /// </summary>
        private int _nIDWaiting = -1;
        /// <summary>
        /// The enum's numeric value indexes the worker's method table. It is written both by the
        /// worker and by handlers running on controller event threads.
        /// </summary>
        private State _state = State.GettingSelfTestConstants;
        private CfgCompensation _cfgComp;
        private SelfTestConstants _constants;
        private Compensation _compensations = Compensation.AllOn;
        /// <summary>
        /// Set once the self-test compensations are applied. The worker checks it after its loop,
        /// so the user's compensations come back even after a timeout, cancel or error.
        /// </summary>
        private bool _bRestoreCompensations = false;
        /// <summary>
        /// Both stay NaN until the reference arm is measured, and a NaN quality keeps PassedOverall
        /// null.
        /// </summary>
        private double _rRefArmLength = Double.NaN;
        private double _rRefArmQuality = Double.NaN;
        private bool _bContinue = true;
        private bool _bTimedOut = false;
        /// <summary>
        /// Starts true, but the worker clears it before looping, so only a Stop during a run
        /// cancels.
        /// </summary>
        private bool _bUserCancel = true;
        private AzElRange _aer = null;
        private ClrError _err = ClrError.NoError;
        /// <summary>
        /// The mean of these ranges is the offset delta: it is checked against OffsetDeltaThreshold
        /// and added to MirrorOffset on a pass.
        /// </summary>
        private AsiMedianStat _statMirrorRange = new AsiMedianStat();
        private AsiMedianStat _statMirrorQuality = new AsiMedianStat();
        private ResourceManager _resources = new ResourceManager("Ralronix.CLR.Controller.Properties.Resources", typeof(SelfTest).Assembly);

        #endregion

        #region Properties

        /// <summary>
        /// True from Run until the worker finishes, because the worker clears _thread as its last
        /// step.
        /// </summary>
        public bool Running
        {
            get { return _thread != null; }
        }

        /// <summary>
        /// Null until the reference quality, the constants and all mirror samples exist.
        /// EndSelfTest maps null to the aborted message.
        /// </summary>
        private bool? PassedOverall
        {
            get
            {
                if (Double.IsNaN(_rRefArmQuality) || _constants == null ||
                        _statMirrorQuality.Count < NUM_MIRROR_MEASUREMENTS)
                    return null;
                // All four limits must hold. For example, a quality of 50 against a threshold of
                // 40 and a mean range of -0.02 against a delta limit of 0.05 pass the first two
                // checks, since the absolute value of the mean is used.
                return
                    _rRefArmQuality >= _constants.RefArmQualityThreshold &&
                    Math.Abs(_statMirrorRange.Mean) < _constants.OffsetDeltaThreshold &&
                    _statMirrorRange.StandardDeviation < _constants.OffsetStdDevThreshold &&
                    _statMirrorQuality.Mean >= _constants.MeanQualityThreshold;
            }
        }

        #endregion


        #region Events

        /// <summary>
        /// Raised from the worker thread and from controller event threads alike.
        /// </summary>
        public event EventHandler<SelfTestStatusEventArgs> OnStatus;

        #endregion

        #region Public Methods

        /// <summary>
        /// The order matters: steps advance with _state++, and each value after Stopped is the
        /// index of its method in the worker's table.
        /// </summary>
        public enum State
        {
            Stopped = 0,
            GettingSelfTestConstants,
            GettingPosition,
            GettingCompensations,
            SettingCompensation,
            MeasuringRefArm,
            MeasuringMirror,
            ResettingConstants,
            ResettingCompensations,
            ResettingPosition,
            Finished
        }

        /// <summary>
        /// Handlers are attached once for the object's lifetime. They act only on transactions this
        /// instance is waiting for.
        /// </summary>
        public SelfTest(ClrController controller)
        {
            _controller = controller;

            _controller.OnConfiguration += new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnCompensationConfig);
            _controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
            _controller.OnMeasuredReferenceArm += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredReferenceArm);
            _controller.OnMeasuredMirror += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredMirror);
        }

        /// <summary>
        /// Returns false without starting anything if a run is already active.
        /// </summary>
        public bool Run()
        {
            if (_thread == null)
            {
                _thread = new Thread(SelfTestWorker);
                _thread.IsBackground = true;
                _thread.Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only sets a flag. The worker sees it after its current wait returns, which can take up
        /// to the general timeout.
        /// </summary>
        public bool Stop()
        {
            if (_thread != null)
            {
                _bUserCancel = true;
                return true;
            }
            return false;
        }

        #endregion

        #region Worker Thread Functions

        private void SelfTestWorker()
        {
            // Indexed by (int)_state. Finished has no entry because the loop exits before reaching
            // it.
            BoolFunc[] meths =
            {
                null,
                new BoolFunc(GetSelfTestConstants),
                new BoolFunc(GetPosition),
                new BoolFunc(GetCompensations),
                new BoolFunc(SetCompensations),
                new BoolFunc(MeasureReferenceArm),
                new BoolFunc(MeasureMirror),
                new BoolFunc(SetConstants),
                new BoolFunc(ResetCompensations),
                new BoolFunc(SetPosition)
            };

            // Every run starts from fresh results, so one instance can be run repeatedly.
            _state = State.GettingSelfTestConstants;
            _bContinue = true;
            _bTimedOut = false;
            _bUserCancel = false;
            _err = ClrError.NoError;
            _aer = null;
            _rRefArmLength = Double.NaN;
            _rRefArmQuality = Double.NaN;
            _statMirrorRange = new AsiMedianStat();
            _statMirrorQuality = new AsiMedianStat();
            _bRestoreCompensations = false;

            //
            // Loop through all the states yielding control until complete or error.
            //
            do
            {
                // A step returns false when its request could not be sent. A handler that receives
                // a failed reply sets _bContinue to false before signaling, which ends the loop
                // after the wait.
                _bContinue = meths[(int)_state]();
                // The wait is skipped only when the step failed immediately, so there is no reply
                // to wait for.
                if (_bContinue)
                    _bTimedOut = !_eventProceed.WaitOne(_controller.Session.Prefs.GeneralTimeout, true);
            } while (_bContinue && !_bTimedOut && !_bUserCancel && _state != State.Finished);

            //
            // Reset Compensations.
            //
            if (_bRestoreCompensations)
                _controller.Session.Prefs.Compensations = _compensations;

            //
            // Clean up.
            //
            EndSelfTest();
            // Cleared only after the final status has fired, so Running reports true until then.
            _thread = null;
        }

        private bool GetSelfTestConstants()
        {
            FireStatus(GetLocalStr("GettingSelfTestConstants"));
            _nIDWaiting = _controller.GetConfig(ConfigType.SELF_TEST_CONSTANTS, true);
            if (_nIDWaiting < 0)
            {
                _err = (ClrError)_nIDWaiting;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles both the read of the constants and the reply to the write in SetConstants,
        /// telling them apart by _state.
        /// </summary>
        private void OnCompensationConfig(object sender, ClrEventArgsTxn<TxnClrConfiguration> e)
        {
            if (_nIDWaiting == e.TransID && e.Txn.Type == ConfigType.SELF_TEST_CONSTANTS)
            {
                if (e.Success)
                {
                    // If the reply carries some other configuration type, the state is not
                    // advanced but the event is still set. The worker then re-sends the request.
                    if (_state == State.GettingSelfTestConstants && e.Txn.ConfigData is CfgCompensation)
                    {
                        _cfgComp = (CfgCompensation)e.Txn.ConfigData;
                        _constants = _cfgComp.SelfTestConstants;
                        _state++;
                        FireStatus(GetLocalStr("ReceivedSelfTestConstants"));
                    }
                    else if (_state == State.ResettingConstants)
                    {
                        _state++;
                        FireStatus(GetLocalStr("SetUpdatedConstants"));
                    }
                }
                else
                {
                    // A failed reply stops the loop, and the error is reported in the final
                    // status.
                    _err = e.Error.ErrorCode;
                    _bContinue = false;
                }
                _eventProceed.Set();
            }
        }

        private bool GetPosition()
        {
            FireStatus(GetLocalStr("GettingCurrentPosition"));
            _nIDWaiting = _controller.GetPosition();
            if (_nIDWaiting < 0)
            {
                _err = (ClrError)_nIDWaiting;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Serves both the initial position read and the restore in SetPosition. Only the read
        /// records _aer.
        /// </summary>
        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            if (_nIDWaiting == e.TransID)
            {
                if (e.Success)
                {
                    if (_state == State.GettingPosition)
                    {
                        _aer = new AzElRange(e.Txn.Az, e.Txn.El, e.Txn.Range);
                        _state++;
                        FireStatus(GetLocalStr("ReceivedCurrentPosition"));
                    }
                    else if (_state == State.ResettingPosition)
                    {
                        FireStatus(GetLocalStr("RestoredCLRPosition"));
                        _state++;
                    }
                }
                else
                {
                    _err = e.Error.ErrorCode;
                    _bContinue = false;
                }
                _eventProceed.Set();
            }
        }

        /// <summary>
        /// Local steps signal the event themselves, so the worker's wait returns at once.
        /// </summary>
        private bool GetCompensations()
        {
            _compensations = _controller.Session.Prefs.Compensations;
            _state++;
            _eventProceed.Set();
            return true;
        }

        private bool SetCompensations()
        {
            FireStatus(GetLocalStr("SettingSelfTestCompensations"));
            // Measurements are taken with only mirror compensation on. The user's setting was
            // saved in GetCompensations.
            _controller.Session.Prefs.Compensations = Compensation.MirrorOnly;
            _bRestoreCompensations = true;
            FireStatus(GetLocalStr("SetSelfTestCompensations"));
            _state++;
            _eventProceed.Set();
            return true;
        }

        private bool MeasureReferenceArm()
        {
            FireStatus(GetLocalStr("MeasuringReferenceArm"));
            _nIDWaiting = _controller.MeasureReferenceArm();
            if (_nIDWaiting < 0)
            {
                _err = (ClrError)_nIDWaiting;
                return false;
            }
            return true;
        }

        private void OnMeasuredReferenceArm(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            if (_nIDWaiting == e.TransID)
            {
                if (e.Success)
                {
                    _rRefArmLength = e.Txn.Range1;
                    _rRefArmQuality = e.Txn.Quality;
                    FireStatus(GetLocalStr("ReceivedReferenceArmLength"));
                    // A low reference-arm quality skips the mirror samples and the constant
                    // update. With no samples, PassedOverall stays null and the final status is
                    // the aborted message.
                    if (_rRefArmQuality < _constants.RefArmQualityThreshold)
                        _state = State.ResettingCompensations;
                    else
                        _state++;
                }
                else
                {
                    _err = e.Error.ErrorCode;
                    _bContinue = false;
                }
                _eventProceed.Set();
            }
        }

        /// <summary>
        /// Called once per sample, because the state does not change until the last sample arrives.
        /// The format receives the next sample number and the total.
        /// </summary>
        private bool MeasureMirror()
        {
            FireStatus(String.Format(GetLocalStr("MeasuringMirror"),
                    _statMirrorRange.Count + 1, NUM_MIRROR_MEASUREMENTS));
            _nIDWaiting = _controller.MeasureMirror();
            if (_nIDWaiting < 0)
            {
                _err = (ClrError)_nIDWaiting;
                return false;
            }
            return true;
        }

        private void OnMeasuredMirror(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            if (_nIDWaiting == e.TransID)
            {
                if (e.Success)
                {
                    _statMirrorRange.AddValue(e.Txn.Range1);
                    _statMirrorQuality.AddValue(e.Txn.Quality);
                    FireStatus(String.Format(GetLocalStr("ReceivedMirrorMeasurement"),
                            _statMirrorRange.Count, NUM_MIRROR_MEASUREMENTS));
                    // The tenth successful sample moves on to ResettingConstants. Earlier ones
                    // repeat MeasuringMirror.
                    if (_statMirrorRange.Count >= NUM_MIRROR_MEASUREMENTS)
                        _state++;
                }
                else
                {
                    _err = e.Error.ErrorCode;
                    _bContinue = false;
                }
                _eventProceed.Set();
            }
        }

        /// <summary>
        /// Sends the update only when every threshold passed. Its reply arrives in
        /// OnCompensationConfig, which advances the state.
        /// </summary>
        private bool SetConstants()
        {
            //
            // If either the reference arm measurement or mirror measurements was outside defined
            //  thresholds, skip setting the constants.
            //
            if (PassedOverall == true)
            {
                FireStatus(GetLocalStr("SettingsConstants"));
                // For example, a MirrorOffset of 1.50 and a mean measured range of -0.02 become
                // 1.48.
                _constants.MirrorOffset += _statMirrorRange.Mean;
                _cfgComp.SelfTestConstants = _constants;
                _nIDWaiting = _controller.SetConfig(_cfgComp, false);
                if (_nIDWaiting < 0)
                {
                    _err = (ClrError)_nIDWaiting;
                    return false;
                }
            }
            else
            {
                // With nothing to send, the state advances locally and the event is set so the
                // loop continues.
                _state++;
                _eventProceed.Set();
            }
            return true;
        }

        /// <summary>
        /// Restores during a normal run. The worker restores again after the loop, which writes the
        /// same saved value.
        /// </summary>
        private bool ResetCompensations()
        {
            FireStatus(GetLocalStr("RestoringCompensations"));
            if (_bRestoreCompensations)
                _controller.Session.Prefs.Compensations = _compensations;
            FireStatus(GetLocalStr("RestoredCompensations"));
            _state++;
            _eventProceed.Set();
            return true;
        }

        private bool SetPosition()
        {
            if (_aer != null)
            {
                FireStatus(GetLocalStr("RestoringPosition"));
                _nIDWaiting = _controller.SetPosition(_aer.Range, _aer.Az, _aer.El);
                if (_nIDWaiting < 0)
                {
                    // Keeps any error recorded earlier instead of replacing it with the position
                    // error.
                    if (_err == ClrError.NoError)
                        _err = (ClrError)_nIDWaiting;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets Finished first, so the final status carries that state.
        /// </summary>
        private void EndSelfTest()
        {
            _state = State.Finished;
            if (PassedOverall == true)
                FireStatus(GetLocalStr("FinishedSuccess"));
            else if (PassedOverall == false)
                FireStatus(GetLocalStr("FinishedFailed"));
            else
                FireStatus(GetLocalStr("FinishedAborted"));
        }

        #endregion

        #region Helpers

        private delegate bool BoolFunc();

        /// <summary>
        /// Snapshots all results into the event arguments. Each pass flag is filled only once its
        /// inputs exist, and otherwise keeps the argument type's default.
        /// </summary>
        private void FireStatus(string str)
        {
            if (OnStatus != null)
            {
                SelfTestStatusEventArgs e = new SelfTestStatusEventArgs(str, _state,
                    _bUserCancel, _bTimedOut, _err);
                e.Constants = _constants;
                e.RefArmLength = _rRefArmLength;
                e.RefArmQuality = _rRefArmQuality;
                e.MirrorRangeStat = _statMirrorRange;
                e.MirrorQualityStat = _statMirrorQuality;
                if (!Double.IsNaN(_rRefArmQuality) && _constants != null)
                    e.PassedRefArmQuality = _rRefArmQuality >= _constants.RefArmQualityThreshold;
                // Mirror samples are taken only after the constants arrive, so _constants is set
                // whenever this count is reached.
                if (_statMirrorRange.Count >= NUM_MIRROR_MEASUREMENTS)
                {
                    e.PassedMirrorOffsetDelta = Math.Abs(_statMirrorRange.Mean) < _constants.OffsetDeltaThreshold;
                    e.PassedMirrorOffsetStdDev = _statMirrorRange.StandardDeviation < _constants.OffsetStdDevThreshold;
                    e.PassedMirrorMeanQuality = _statMirrorQuality.Mean >= _constants.MeanQualityThreshold;
                }
                OnStatus(this, e);
            }
        }

        /// <summary>
        /// A missing resource entry yields placeholder text instead of null, so String.Format and
        /// status handlers always get a string.
        /// </summary>
        private string GetLocalStr(string strID)
        {
            string str = _resources.GetString(strID);
            if (str == null)
                return "<Missing String Table Entry>";
            return str;
        }

        #endregion
    }

}
