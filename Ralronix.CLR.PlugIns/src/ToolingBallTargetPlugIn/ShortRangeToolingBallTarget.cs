/*
 * Measures a list of tooling balls on a background thread, moving the controller to each input
 * point and then measuring the ball there. BeginExecute starts the MeasureTbs worker, which issues
 * one command at a time and blocks on _eventContinue. The controller's OnPosition and
 * OnMeasuredToolingBall handlers match the transaction ID held in _nCurCmd, write any failure code
 * into it and release the worker. Good measurements go out through OnTargetProgress, and a run
 * normally ends with an OnTargetFinished call from EndMeasTbs. CancelExecution stops the current
 * command, waits for the controller's stop event and for the worker, then reports the
 * cancellation.
 */
using System;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    public class ShortRangeToolingBallTarget : Ralronix.CLR.Controller.ITarget
    {
        #region constructors
        public ShortRangeToolingBallTarget()
        {
        }
        #endregion

        #region ITarget Members
        public event EventHandler<Controller.TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<Controller.TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<Controller.TargetOutputGeometry> OnTargetFinished;
        
        #region data
        /// <summary>
        /// One descriptor is created on first use and shared by all instances.
        /// </summary>
        private static ShortRangeToolingBallTargetDescriptor s_desc;
        private Controller.InputGeometryPointGroup _inputPoints;
        /// <summary>
        /// Half of this value is subtracted from each input range and is also passed to the
        /// controller as the measurement radius.
        /// </summary>
        private double _rDiameter = ShortRangeToolingBallTargetDescriptor.DEFAULT_TB_DIAMETER;
        #endregion

        public Controller.ITargetDescriptor TargetDescriptor
        {
            get
            {
                if (s_desc == null) s_desc = new ShortRangeToolingBallTargetDescriptor();
                return s_desc;
            }
        }

        /// <summary>
        /// _nCurCmd holds the transaction ID of the command in flight. The event handlers overwrite
        /// it with a negative error code or a low quality made negative to signal a failure to the worker.
        /// </summary>
        bool _bExecuting;
        Controller.ClrController _controller;
        System.Threading.Thread _threadWorker;
        /// <summary>
        /// Cleared by EndMeasTbs or CancelExecution. The worker checks it before and after each
        /// wait and returns when it is false.
        /// </summary>
        bool _bKeepExecuting = true;
        int _nCurCmd = 0;
        /// <summary>
        /// _eventStopped is set by OnClrStop when the controller reports a stop. _eventContinue is
        /// set by the two completion handlers to release the worker from its wait.
        /// </summary>
        System.Threading.AutoResetEvent _eventStopped = new System.Threading.AutoResetEvent(false);
        System.Threading.AutoResetEvent _eventContinue = new System.Threading.AutoResetEvent(false);

        public bool IsExecuting
        {
            get { return _bExecuting; }
        }

        public void BeginExecute(Controller.ClrController controller)
        {
            #region check if already executing
            if (_bExecuting) throw new Exception(Localizer.GetLocalStr("AlreadyExecuting"));
            #endregion
            #region check the input geometry
            if (_inputPoints == null) throw new Exception(Localizer.GetLocalStr("InvalidInput"));
            #endregion
            #region begin execution
            _controller = controller;
            _bExecuting = true;
            //start the worker thread and trust the worker will SendTriggerFinishedNotice
            _bKeepExecuting = true;
            // Clears a signal left over from a previous run, so the first wait cannot pass before
            // the new command completes.
            _eventContinue.Reset();
            // BeginExecute returns at once; progress, status and the finished notice arrive later
            // through events raised on the worker thread.
            _threadWorker = new System.Threading.Thread(new System.Threading.ThreadStart(MeasureTbs));
            _threadWorker.Start();
            #endregion
        }

        public void CancelExecution()
        {
            if (!_bExecuting) return;
            try
            {
                _bKeepExecuting = false;
                // Subscribed before Stop is sent, so a stop event raised immediately is not
                // missed.
                _controller.OnStop += new EventHandler<Controller.ClrEventArgs>(OnClrStop);
                _controller.Stop(_nCurCmd);
                // Returns after 120 seconds even when no stop event arrives, so cancellation does
                // not wait forever on the controller.
                _eventStopped.WaitOne(TimeSpan.FromSeconds(120), true);
                // Wakes the worker if it is still waiting and lets it return first.
                _eventContinue.Set();
                // Joining the current thread would never return. That case arises when
                // CancelExecution is called from a handler of an event the worker raised.
                if (_threadWorker != System.Threading.Thread.CurrentThread)
                    _threadWorker.Join();
                EndMeasTbs((int)Core.ClrError.TargetCancelled, Localizer.GetLocalStr("UserCancelled"));
            }
            finally
            {
                _controller.OnStop -= new EventHandler<Controller.ClrEventArgs>(OnClrStop);
                _bExecuting = false;
            }
        }
        private void OnClrStop(object sender, Controller.ClrEventArgs e)
        {
            _eventStopped.Set();
        }

        public void Reset()
        {
            if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            //reset all input properties
            foreach (Controller.SettingDescriptor desc in this.TargetDescriptor.Settings)
                this.SetSettingValue(desc.Name, desc.DefaultValue);
        }

        public Controller.TargetInputGeometry InputGeometry
        {
            get
            {
                return _inputPoints;
            }
            set
            {
                if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
                if (value != null)
                {
                    if (!typeof(Ralronix.CLR.Controller.InputGeometryPointGroup).IsAssignableFrom(value.GetType()))
                        throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryType"));
                    _inputPoints = value as Ralronix.CLR.Controller.InputGeometryPointGroup;
                }
                else _inputPoints = null;
            }
        }

        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            switch (strName)
            {
                case ("Diameter"):
                    // Only a boxed double of zero or more is accepted. A boxed int 1 fails the
                    // type test and -0.01 fails the range test, both with the same message.
                    if (!(value is double)) throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                    double d = (double)value;
                    if (d < 0.0) throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                    _rDiameter = d;
                    break;
                default:
                    throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        public object GetSettingValue(string strName)
        {
            switch (strName)
            {
                case ("Diameter"):
                    return _rDiameter;
                default:
                    throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }
        
        private void SendStatus(string str)
        {
            if (OnTargetStatus != null)
            {
                Controller.TargetStatusEventArgs e = new Ralronix.CLR.Controller.TargetStatusEventArgs(str);
                OnTargetStatus(this, e);
            }
        }
        private void SendMeasurement(Core.AzElRangeQuality ap)
        {
            if (OnTargetProgress != null)
            {
                Controller.PointOutputGeometry pog = new Controller.PointOutputGeometry();
                pog.Points.Add(ap);
                OnTargetProgress(this, pog);
            }
        }
        private void MeasureTbs()
        {
            try
            {
                // Register events
                _controller.OnPosition += new EventHandler<Controller.ClrEventArgsTxn<Comm.TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall += new EventHandler<Controller.ClrEventArgsTxn<Comm.TxnClrMeasure>>(OnMeasuredToolingBall);

                int n = 1;
                // n is the 1-based index that is passed with the point count to each status
                // string.
                foreach (MathLibCS.AzElRange ar in _inputPoints.Points)
                {
                    if (!_bKeepExecuting) return;
                    SendStatus(string.Format(Localizer.GetLocalStr("MovingToTb"), n, _inputPoints.Points.Count));
                    // Position ToolingBall
                    _nCurCmd = _controller.SetPosition(ar.Range - (_rDiameter / 2), ar.Az, ar.El);
                    // A negative ID means the command was refused. EndMeasTbs then clears
                    // _bKeepExecuting, and the check below returns.
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    // wait for success
                    if (!_bKeepExecuting) return;
                    // If no callback arrives within 120 s, the run ends through the catch below.
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();

                    // check for error
                    if (_nCurCmd < 0 && _bKeepExecuting)
                        EndMeasTbs(_nCurCmd, null);

                    // Success!
                    if (!_bKeepExecuting) return;
                    SendStatus(string.Format(Localizer.GetLocalStr("MovedToTb"), n, _inputPoints.Points.Count));
                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuringTb"), n, _inputPoints.Points.Count));

                    // Now issue the measurement
                    _nCurCmd = _controller.MeasureToolingBall(_rDiameter / 2);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);
                    if (!_bKeepExecuting) return;
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0 && _bKeepExecuting)
                        EndMeasTbs(_nCurCmd, null);
                    if (!_bKeepExecuting) return;
                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuredTb"), n, _inputPoints.Points.Count));

                    n++;
                }
                SendStatus(string.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Points.Count));

                // Success!
                EndMeasTbs(0, null);
            }
            catch (Exception xe)
            {
                // Any exception, including the 120-second TimeoutException, ends the run as
                // TargetCancelled, with the exception's message as the text.
                EndMeasTbs((int)Core.ClrError.TargetCancelled, xe.Message);
            }
            finally
            {
                // Unregister events
                _controller.OnPosition -= new EventHandler<Controller.ClrEventArgsTxn<Comm.TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall -= new EventHandler<Controller.ClrEventArgsTxn<Comm.TxnClrMeasure>>(OnMeasuredToolingBall);
            }
        }
        /// <summary>
        /// n is 0 on success, otherwise an error code or a low quality made negative, cast to ClrError. It
        /// also stops the worker loop by clearing _bKeepExecuting.
        /// </summary>
        private void EndMeasTbs(int n, string str)
        {
            #region trigger finished target or generate a finished trigger and raise
            if (OnTargetFinished != null)
            {
                Controller.TargetOutputGeometry e = new Controller.TargetOutputGeometry();
                e.Error = (Core.ClrError)n;
                // An explicit str, such as the cancel or exception text, takes priority. Otherwise
                // n = 0 reads as the ClrProgFinished message, and any other n is looked up as an
                // error.
                if (str == null)
                    e.ErrorString = n == 0 ? Controller.ClrController.ErrorLookup(Core.ClrError.ClrProgFinished) : Controller.ClrController.ErrorLookup((Core.ClrError)n);
                else e.ErrorString = str;
                OnTargetFinished(this, e);
            }
            #endregion
            _bExecuting = false;
            _bKeepExecuting = false;
        }

        private void OnPosition(object sender, Controller.ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrPosition> e)
        {
            // Events for other transactions are ignored. The failure code is written before the
            // signal, so the worker sees it when it wakes; the signal also fires on success.
            if (_nCurCmd == e.TransID)
            {
                // Indicate to measurement thread what happened
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
                _eventContinue.Set();
            }
        }
        /// <summary>
        /// A measurement with quality below 50 is not reported. The quality, made a negative
        /// code, replaces _nCurCmd, so the worker treats it as an error.
        /// </summary>
        private void OnMeasuredToolingBall(object sender, Controller.ClrEventArgsTxn<Comm.TxnClrMeasure> e)
        {
            if (_nCurCmd == e.TransID)
            {
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
                else if (e.Txn.Quality < 50)
                    _nCurCmd = -Math.Max(Math.Abs((int)e.Txn.Quality), 1);
                else SendMeasurement(new Ralronix.CLR.Core.AzElRangeQuality(
                    e.Txn.Range1,
                    e.Txn.Az1,
                    e.Txn.El1,
                    e.Txn.Quality));
                _eventContinue.Set();
            }
        }
        #endregion

    }
}
