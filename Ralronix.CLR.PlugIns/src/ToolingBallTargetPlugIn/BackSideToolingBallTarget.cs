/*=============================================================================
** DESCRIPTION: 
** This plugin is an example of how to guide the measurement of a Back Side tooling
** ball using InputGeometryPointGroup.
*=============================================================================
*/
using System;

using System.Threading;

using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    /// <summary>
    /// This target guides the user in measuring a back side tooling ball, or current tooling ball on CMMs that do not support Feedback
    /// This target takes a InputGeometryPointGroup containing the location of tooling balls.
    /// The target will move the CMM probe into contact with the back of the location specified by this point and then measure the tooling ball
    /// </summary>
    public class BackSideToolingBallTarget : ITarget
    {
        #region Private fields

        /// <summary>
        /// Static descriptor contains the basic metadata and unchanging information about the guided measurement
        /// </summary>
        static private BackSideToolingBallTargetDescriptor s_desc;

        /// <summary>
        /// Diameter of the tooling ball.
        /// </summary>
        private double _rDiameter = BackSideToolingBallTargetDescriptor.DEFAULT_TB_DIAMETER;

        /// <summary>
        /// List of points that we're going to measure.
        /// </summary>
        private InputGeometryPointGroup _inputPoints = null;

        /// <summary>
        /// The traveler that we are going to send our commands through
        /// </summary>
        private ClrController _controller;

        /// <summary>
        /// Whether this instance is currently executing
        /// </summary>
        private bool _bExecuting;

        /// <summary>
        /// Thread doing the actual measurement work
        /// </summary>
        private Thread _threadWorker;

        /// <summary>
        /// Transaction id of the current command, or an error code
        /// </summary>
        private int _nCurCmd;
        #endregion

        #region Public event members
        /// <summary>
        /// This is the event that the user should subscribe to for receiving command status events from this target.
        /// </summary>
        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;

        /// <summary>
        /// This is the event that the user should subscribe to for receiving progress event from this target.
        /// </summary>
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;

        /// <summary>
        /// This is the event that the user should subscribe to for receiving a completion event from this target.
        /// </summary>
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;
        #endregion

        #region public properties

        public ITargetDescriptor TargetDescriptor
        {
            get
            {
                // The descriptor is created lazily and shared by all instances. It is not locked,
                // so two threads that first read it together may each create one.
                if (s_desc == null)
                {
                    s_desc = new BackSideToolingBallTargetDescriptor();
                }
                return s_desc;
            }
        }

        /// <summary>
        /// This property states whether or not this instance of the target is currently executing
        /// </summary>
        public bool IsExecuting
        {
            get
            {
                return _bExecuting;
            }
        }

        /// <summary>
        /// This method is kicks off the execution of the target. This is an asynchronous function, listen for events to get progress and status.
        /// If any desired settings or geometry have not been applied, an exception should be thrown.
        /// </summary>
        /// <param name="controller">Controller instance that can be used to guide the measurement</param>
        public void BeginExecute(ClrController controller)
        {
            // Only one run per instance can be active at a time.
            if (_bExecuting)
            {
                throw new Exception(Localizer.GetLocalStr("AlreadyExecuting"));
            }

            // Input must be set before a run starts, so the worker can always read _inputPoints.
            if (_inputPoints == null)
            {
                throw new Exception(Localizer.GetLocalStr("InvalidInput"));
            }

            _controller = controller;
            _nFinished = 0;
            _eventContinue.Reset();
            _bExecuting = true;
            // This flag is reset here because a cancelled or finished run leaves it cleared.
            _bKeepExecuting = true;

            // Create a thread to do the actual work
            _threadWorker = new Thread(new ThreadStart(MeasureTbs));
            _threadWorker.Start();
        }

        /// <summary>
        /// This method can be used to cancel a currently executing transaction. Events will still be sent out. 
        /// If the execution is not currently in progress, this method call will not throw an exception and will be a no-op.
        /// </summary>
        public void CancelExecution()
        {
            if (!_bExecuting)
            {
                return;
            }

            try
            {
                // Clearing this first makes the worker return at its next check rather than issue
                // a new command.
                _bKeepExecuting = false;
                // The handler is attached before Stop is called so that a stop event arriving at
                // once is not missed.
                _controller.OnStop += OnClrStop;
                _controller.Stop(_nCurCmd);

                // The wait is limited to 120 seconds. After that, cancellation goes on whether or
                // not the stop was confirmed.
                _eventStopped.WaitOne(TimeSpan.FromSeconds(120), true);

                // Wake the worker from any wait and let it exit before another run can start.
                _eventContinue.Set();
                if (_threadWorker != Thread.CurrentThread)
                {
                    _threadWorker.Join();
                }

                // If the worker has not sent its own finish event, this call sends the single
                // user-abort result.
                EndMeasTbs((int)ClrError.E_USERABORT, Localizer.GetLocalStr("UserCancelled"));
            }
            finally
            {
                // The handler is detached and the flag is cleared even if Stop or the finish
                // handlers throw.
                _controller.OnStop -= OnClrStop;
                _bExecuting = false;
            }
        }

        private void OnClrStop(object sender, ClrEventArgs e)
        {
            _eventStopped.Set();
        }

        /// <summary>
        /// This function resets the target options back to default values.
        /// </summary>
        public void Reset()
        {
            if (_bExecuting)
            {
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            }

            // Settings are reset through SetSettingValue, so the defaults go through the same
            // checks as values set by users.
            foreach (SettingDescriptor desc in TargetDescriptor.Settings)
            {
                SetSettingValue(desc.Name, desc.DefaultValue);
            }
        }

        /// <summary>
        /// This function sets the input geometry to be used to the new geometry. If input is null, clear the input geometry.
        /// </summary>
        public TargetInputGeometry InputGeometry
        {
            set
            {
                if (_bExecuting)
                {
                    throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
                }

                if (value != null)
                {
                    // Check the type. This target can only work with InputGeometryPointGroup.
                    if (!(typeof(InputGeometryPointGroup).IsAssignableFrom(value.GetType())))
                    {
                        throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryType"));
                    }

                    _inputPoints = value as InputGeometryPointGroup;
                }
                else
                {
                    _inputPoints = null;
                }
            }
            get
            {
                return _inputPoints;
            }
        }


        /// <summary>
        /// This function sets the setting labeled strName to the value object.
        /// If the value or the setting cannot be understood by the target, an exception should be thrown. 
        /// Valid setting can be found from the target descriptor.
        /// </summary>
        /// <param name="strName">Name of the setting as in the descriptor.</param>
        /// <param name="value">The value to set this setting to.</param>
        public void SetSettingValue(String strName, object value)
        {
            if (_bExecuting)
            {
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            }

            switch (strName)
            {
                case "Diameter":
                    {
                        // The value must be a boxed double, so an int such as 1 is rejected.
                        if (!(value is double))
                        {
                            throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                        }
                        double dval = (double)value;
                        // Zero is allowed, and it gives a radius of zero when measuring.
                        if (dval < 0)
                        {
                            throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                        }
                        _rDiameter = dval;
                        break;
                    }
                default:
                    {
                        throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
                    }
            }
        }

        /// <summary>
        /// This function returns the value of the setting labeled strName in the underlying format that was used for
        /// the SetTargetOption. That is, an int target option will return an Int32, a double target option will return
        /// a double, a string target option will return a string. If an error occurs, an exception should be thrown.
        /// Valid setting can be found from the target descriptor.
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public object GetSettingValue(String strName)
        {
            switch (strName)
            {
                case "Diameter":
                    {
                        return _rDiameter;
                    }
                default:
                    {
                        throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
                    }
            }
        }
        #endregion

        #region private methods


        private void SendStatus(String str)
        {
            // Events are raised on the worker thread, so subscribers run on that thread.
            if (OnTargetStatus != null)
            {
                OnTargetStatus(this, new TargetStatusEventArgs(str));
            }
        }

        private void SendMeasurement(AzElRangeQuality ap)
        {
            if (OnTargetProgress != null)
            {
                // A new geometry object holding a single point is sent for each measured sphere.
                PointOutputGeometry point = new PointOutputGeometry();
                point.Points.Add(ap);
                OnTargetProgress(this, point);
            }
        }

        /// <summary>
        /// This is the internal method that does the actual guided measurement. Generally, this will not be the main thread
        /// of execution so it is ok for this method to be blocking. For simplicity, this event is using callback events to notify
        /// the thread; however this blocks, which is not a good idea.
        /// </summary>
        private void MeasureTbs()
        {
            try
            {
                _controller.OnPosition += OnPosition;
                _controller.OnMeasuredToolingBall += OnMeasuredToolingBall;
                
                int i = 1;

                // Iterate through each point and measure
                foreach (Ralronix.CLR.MathLibCS.AzElRange azr in _inputPoints.Points)
                {
                    if (!_bKeepExecuting)
                    {
                        return;
                    }

                    // Move CMM to within probing distance on back side
                    SendStatus(String.Format(Localizer.GetLocalStr("MovingToTb"), i, _inputPoints.Points.Count));

                    // Reverse angles from toolingball distance and center
                    var sphereAz = azr.Az;
                    var sphereEl = azr.El;

                    // Turns the sphere direction around to approach from its far side. The azimuth
                    // is shifted by pi toward zero, so 0.5 becomes 0.5 - pi and -0.5 becomes -0.5
                    // + pi. The elevation becomes -pi - El, so 0.2 becomes -pi - 0.2.
                    double az = sphereAz < 0 ? sphereAz + Math.PI : sphereAz - Math.PI;
                    double el = - Math.PI - sphereEl;

                    // The range is passed through unchanged, so the target point has the same
                    // distance as the sphere centre. A negative return value is an error code, not
                    // a transaction id.
                    _nCurCmd = _controller.SetPosition(azr.Range, az, el);

                    // EndMeasTbs clears _bKeepExecuting, so the check just below returns instead
                    // of waiting on a command that never started.
                    if (_nCurCmd < 0)
                    {
                        EndMeasTbs(_nCurCmd, null);
                    }

                    // Wait for "At Position" event
                    if (!_bKeepExecuting)
                    {
                        return;
                    }
                    // OnPosition sets this event only when the reply's TransID matches _nCurCmd.
                    // If the wait times out after 120 seconds, the run ends with an exception.
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                    {
                        throw new TimeoutException();
                    }
                    // The handler may have replaced the transaction id with a negative error code
                    // while this thread was waiting.
                    if (_nCurCmd < 0)
                    {
                        EndMeasTbs(_nCurCmd, null);
                    }

                    if (!_bKeepExecuting)
                    {
                        return;
                    }
                    SendStatus(String.Format(Localizer.GetLocalStr("MovedToTb"), i, _inputPoints.Points.Count));

                    // Measure. _rDiameter is defined by user
                    SendStatus(String.Format(Localizer.GetLocalStr("MeasuringTb"), i, _inputPoints.Points.Count));
                    // The controller takes a radius, so the diameter setting is halved. For
                    // example, the default of 0.0127 becomes 0.00635.
                    _nCurCmd = _controller.MeasureToolingBall((_rDiameter / 2));

                    if (_nCurCmd < 0)
                    {
                        EndMeasTbs(_nCurCmd, null);
                    }

                    if (!_bKeepExecuting)
                    {
                        return;
                    }

                    // Wait for "Measured TB" event
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                    {
                        throw new TimeoutException();
                    }
                    if (_nCurCmd < 0)
                    {
                        EndMeasTbs(_nCurCmd, null);
                    }

                    if (!_bKeepExecuting)
                    {
                        return;
                    }
                    SendStatus(String.Format(Localizer.GetLocalStr("MeasuredTb"), i, _inputPoints.Points.Count));

                    i++;

                    // End for each
                }

                // Successful measurement
                SendStatus(String.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Points.Count));
                // A code of 0 makes EndMeasTbs report the no-error string.
                EndMeasTbs(0, null);
            }
            catch (Exception e)
            {
                // Any exception ends the job with the user-abort code, and the exception message
                // is used as the error string.
                EndMeasTbs((int)ClrError.E_USERABORT, e.Message);
            }
            finally
            {
                // The handlers are detached on every exit path, including the early returns, so a
                // later run does not subscribe twice.
                _controller.OnPosition -= OnPosition;
                _controller.OnMeasuredToolingBall -= OnMeasuredToolingBall;
            }


        }

        private void EndMeasTbs(int n, string str)
        {
            // The result object is built only when someone is subscribed. The executing flags are
            // cleared either way.
            if (Interlocked.Exchange(ref _nFinished, 1) != 0)
            {
                return;
            }
            if (OnTargetFinished != null)
            {
                TargetOutputGeometry geom = new TargetOutputGeometry();
                geom.Error = (ClrError)n;
                if (str == null)
                {
                    // A zero code is looked up as E_NOERROR_CLR. Any other code is looked up as
                    // itself.
                    geom.ErrorString = (n == 0) ? ClrController.ErrorLookup(ClrError.E_NOERROR_CLR) : ClrController.ErrorLookup((ClrError)n);
                }
                else
                {
                    geom.ErrorString = str;
                }

                OnTargetFinished(this, geom);
            }

            // Clearing both flags stops the worker loop at its next check, and it lets settings be
            // changed again.
            _bExecuting = false;
            _bKeepExecuting = false;
        }

        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            // Replies for other transactions are ignored. That includes replies that arrive after
            // _nCurCmd has been replaced by an error code.
            if (_nCurCmd == e.TransID)
            {
                if (!e.Success)
                {
                    // Storing the error in _nCurCmd makes it negative, and the worker thread picks
                    // it up after its wait.
                    _nCurCmd = (int)e.Error.ErrorCode;
                }

                _eventContinue.Set();
            }
        }

        private void OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            if (_nCurCmd == e.TransID)
            {
                if (!e.Success)
                {
                    // If transaction is not successful, set return value to error
                    _nCurCmd = (int)e.Error.ErrorCode;
                }
                else
                {
                    // Special case here when quality is between 0-50, the measurement(s) failed but the traveler is still responding.
                    // Send back error double values as point quality - check CLR documentation for full list.
                    if (e.Txn.Quality < 50)
                    {
                        // Convert double into a negative integer code for setting return value
                        _nCurCmd = -Math.Max(Math.Abs((int)e.Txn.Quality), 1);
                    }
                    else
                    {
                        // Only measurements with a quality of 50 or more are sent as progress
                        // points.
                        SendMeasurement(new AzElRangeQuality(e.Txn.Range1, e.Txn.Az1,
                            e.Txn.El1, e.Txn.Quality));
                    }
                }

                _eventContinue.Set();
            }
        }
        #endregion
        #region private members

        /// <summary>
        /// This flag controls whether or not we should keep using the CLR. This is used to break out of the meas loop early
        /// </summary>
        bool _bKeepExecuting = true;

        // set when the device is stopped.
        private AutoResetEvent _eventStopped = new AutoResetEvent(false);

        // set when the event from CLR comes in
        private AutoResetEvent _eventContinue = new AutoResetEvent(false);

        // set to 1 once the finished event of the current run has been sent.
        private int _nFinished;
        #endregion

    }
}
