#region Module Description
//-----------------------------------------------------------------------------
//
//  Module: ToolingBallTarget.cs  
//
//  Description:
//    This module contains code to implement the tooling ball target PlugIn.
//    
//-----------------------------------------------------------------------------
#endregion
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;

using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    // Simple tooling ball target. The measured tooling ball data
    // may need tweaking to take tooling ball diameter into account
    public class ToolingBallTarget : ITarget
    {
        /// <summary>
        /// Lazily created by TargetDescriptor and static, so every ToolingBallTarget instance
        /// returns the same descriptor object.
        /// </summary>
        private static ToolingBallTargetDescriptor s_desc = null;
        /// <summary>
        /// Set only through the InputGeometry setter; BeginExecute refuses to start while this is
        /// null, and MeasureTbs reads Points from it on the worker thread.
        /// </summary>
        private InputGeometryPointGroup _inputPoints = null; // input points
        private ClrController _controller = null; // clr controller

        // properties
        private double _rDiameter = 0.0127; // m - diameter of tooling ball

        // Execution Control Variables
        private bool _bExecuting = false;
        /// <summary>
        /// Cleared by CancelExecution and EndMeasTbs; the worker checks it after each controller
        /// call and wait, and returns early once it is false.
        /// </summary>
        private bool _bKeepExecuting = true;
        /// <summary>
        /// Runs MeasureTbs; CancelExecution joins it unless the cancel call is itself made on this
        /// thread.
        /// </summary>
        private Thread _threadWorker = null;
        /// <summary>
        /// Signalled only by OnClrStop, so CancelExecution can wait for the controller to confirm
        /// that the current command stopped.
        /// </summary>
        private AutoResetEvent _eventStopped = new AutoResetEvent(false); // for stop
        /// <summary>
        /// Auto-reset, so each Set releases exactly one wait in MeasureTbs. A move or measure
        /// result and a cancel all wake the worker through this one event.
        /// </summary>
        private AutoResetEvent _eventContinue = new AutoResetEvent(false); // for movement, tbs
        /// <summary>
        /// Holds the transaction id returned by the last SetPosition or MeasureToolingBall call, so
        /// the handlers can ignore events for other transactions. The handlers overwrite it with an
        /// error code or a negative quality; the worker treats any negative value as a failure.
        /// </summary>
        private int _nCurCmd = 0; // cur command txn id

        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;
        
        public ITargetDescriptor TargetDescriptor
        {
            get
            {
                // Not locked: two threads reading this at once could each build a descriptor, but
                // they are built the same way.
                if (s_desc == null)
                    s_desc = new ToolingBallTargetDescriptor();
                return s_desc;
            }
        }
        public bool IsExecuting
        {
            get
            {
                return _bExecuting;
            }
        }
        /// <summary>
        /// Starts the measurement on a new worker thread and returns at once; the result arrives
        /// later through OnTargetFinished.
        /// </summary>
        public void BeginExecute(ClrController controller)
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("AlreadyExecuting"));

            if (_inputPoints == null)
                throw new Exception(Localizer.GetLocalStr("InvalidInput"));

            _controller = controller;

            _bExecuting = true;
            _bKeepExecuting = true;
            // Clears any signal left over from an earlier run, for example the Set in
            // CancelExecution. Without this, the first wait in the new run could return before the
            // move has finished.
            _eventContinue.Reset();

            _threadWorker = new Thread(MeasureTbs);
            _threadWorker.Start();
        }
        public void CancelExecution()
        {
            if (!_bExecuting)
                return;

            try
            {
                _bKeepExecuting = false;

                // Subscribed just before Stop is sent and removed in the finally block, so only
                // stops requested here signal _eventStopped.
                _controller.OnStop += new EventHandler<ClrEventArgs>(OnClrStop);
                _controller.Stop(_nCurCmd);
                // Waits at most 120 s for the controller to confirm the stop. The finish event is
                // raised once either way.
                _eventStopped.WaitOne(TimeSpan.FromSeconds(120), true);

                // Wakes the worker if it is still waiting and lets it return before finishing.
                _eventContinue.Set();
                if (Thread.CurrentThread != _threadWorker)
                    _threadWorker.Join();

                // The worker may already have finished, and EndMeasTbs clears this flag. In that
                // case no second finish event is raised.
                if (_bExecuting)
                    EndMeasTbs((int)ClrError.UserAbort, Localizer.GetLocalStr("UserCancelled"));
            }
            finally
            {
                _controller.OnStop -= OnClrStop;
                _bExecuting = false;
            }
        }

        private void OnClrStop(object sender, ClrEventArgs e)
        {
            _eventStopped.Set();
        }

        /// <summary>
        /// Sends each setting's default through SetSettingValue, so Diameter goes back to 0.0127 m,
        /// and the same validation applies.
        /// </summary>
        public void Reset()
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

            foreach (SettingDescriptor sDesc in TargetDescriptor.Settings)
                SetSettingValue(sDesc.Name, sDesc.DefaultValue);
        }
        public TargetInputGeometry InputGeometry
        {
            get
            {
                return _inputPoints;
            }
            set
            {
                if (_bExecuting)
                    throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

                // Null clears the input. That is accepted here, but BeginExecute then throws
                // InvalidInput.
                if (value != null)
                {
                    // Accepts InputGeometryPointGroup or any type derived from it; any other
                    // geometry type throws.
                    if (!typeof(InputGeometryPointGroup).IsAssignableFrom(value.GetType()))
                        throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryType"));

                    _inputPoints = value as InputGeometryPointGroup;
                }
                else
                    _inputPoints = null;
            }
        }

        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

            switch (strName)
            {

                case "Diameter":
                    if (!(value is double))
                        throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                    double rDiameter = (double)value;
                    // Zero is allowed, but a negative diameter is rejected with the same message
                    // as a non-double value.
                    if (rDiameter < 0)
                        throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                    _rDiameter = rDiameter;
                    break;
                default:
                    throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        public object GetSettingValue(string strName)
        {
            switch (strName)
            {
                case "Diameter":
                    return _rDiameter;
                default:
                    throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        private void SendStatus(string str)
        {
            if (OnTargetStatus != null)
                OnTargetStatus(this, new TargetStatusEventArgs(str));
        }

        /// <summary>
        /// Wraps a single measured point in a new PointOutputGeometry, so each progress event
        /// carries one point. Nothing is built when no one has subscribed.
        /// </summary>
        private void SendMeasurement(AzElRangeQuality m)
        {
            if (OnTargetProgress != null)
            {
                PointOutputGeometry outputPoints = new PointOutputGeometry();
                outputPoints.Points.Add(m);
                OnTargetProgress(this, outputPoints);
            }
        }

        // ALGORITHM: for each position in point group, move there then measure, until all measured
        // Send progress status along the way.
        // handles events in its own thread, continuing along the list of points when necessary
        private void MeasureTbs()
        {
            try
            {
                // Handlers are attached on the worker thread and removed in the finally block, so
                // they stay live only for this run, including runs that throw.
                _controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredToolingBall);

                // One-based count used only in the status messages, for example "2 of 5".
                int nIndex = 1;
                foreach (AzElRange a in _inputPoints.Points)
                {
                    // check for abort
                    if (!_bKeepExecuting)
                        return;

                    // move to point
                    SendStatus(string.Format(Localizer.GetLocalStr("MovingToTb"), nIndex, _inputPoints.Points.Count));
                    // A negative return means the controller rejected the command. EndMeasTbs then
                    // clears _bKeepExecuting, and the next check returns.
                    _nCurCmd = _controller.SetPosition(a.Range, a.Az, a.El);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);
                    if (!_bKeepExecuting)
                        return;
                    // Blocks until the matching OnPosition handler sets the event, or for at most
                    // 120 s. A timeout ends the job through the exception handler below.
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    // OnPosition may have replaced the transaction id with the move's error code
                    // while the worker waited.
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);
                    if (!_bKeepExecuting)
                        return;
                    SendStatus(string.Format(Localizer.GetLocalStr("MovedToTb"), nIndex, _inputPoints.Points.Count));

                    // measure
                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuringTb"), nIndex, _inputPoints.Points.Count));
                    // The controller is given the radius, half the configured diameter: 0.0127 m
                    // becomes 0.00635 m.
                    _nCurCmd = _controller.MeasureToolingBall(_rDiameter / 2.0);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);
                    if (!_bKeepExecuting)
                        return;
                    // Same wait as for the move, released here by OnMeasuredToolingBall.
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);
                    if (!_bKeepExecuting)
                        return;
                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuredTb"), nIndex, _inputPoints.Points.Count));

                    nIndex++;
                }

                SendStatus(string.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Points.Count));
                // A result of 0 makes EndMeasTbs report the Success text.
                EndMeasTbs(0, null);
            }
            catch (Exception e)
            {
                // Any exception, including the wait timeout, finishes the job as UserAbort, with
                // the exception's message as the error string.
                EndMeasTbs((int)ClrError.UserAbort, e.Message);
            }
            finally
            {
                _controller.OnPosition -= OnPosition;
                _controller.OnMeasuredToolingBall -= OnMeasuredToolingBall;
            }
        }

        /// <summary>
        /// Raises OnTargetFinished once per call and then clears both flags. While subscribers run,
        /// IsExecuting still reads true.
        /// </summary>
        private void EndMeasTbs(int nRes, string strError)
        {
            // fire off event
            if (OnTargetFinished != null)
            {
                TargetOutputGeometry fire = new TargetOutputGeometry();
                fire.Error = (ClrError)nRes;
                // An explicit message wins. Otherwise the text comes from ErrorLookup: Success for
                // 0, or the code's own entry for anything else.
                fire.ErrorString = strError != null ? strError :
                    nRes == 0 ? ClrController.ErrorLookup(ClrError.Success) : ClrController.ErrorLookup((ClrError)nRes);
                OnTargetFinished(this, fire);
            }

            _bExecuting = false;
            _bKeepExecuting = false;
        }

        /// <summary>
        /// Runs on a controller thread. It only records the outcome in _nCurCmd and wakes the
        /// worker; the worker does all further work.
        /// </summary>
        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            // Events for other transaction ids are ignored, so a stale or unrelated position reply
            // cannot release the worker.
            if (_nCurCmd == e.TransID)
            {
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
            
                _eventContinue.Set();
            }
        }
        /// <summary>
        /// A reply for the current transaction ends in one of three ways: an error code, a
        /// rejection for low quality, or a progress event. In each case the worker is then
        /// released.
        /// </summary>
        private void OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            // Like OnPosition, it acts only on the transaction the worker is waiting for.
            if (_nCurCmd == e.TransID)
            {
                // Quality below 50 becomes a negative code that the worker then reports. Quality
                // 30 gives -30; quality 0 gives -1, because Math.Max keeps the value at 1 or more,
                // so the result stays negative.
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
                else if (e.Txn.Quality < 50)
                    _nCurCmd = -Math.Max(Math.Abs((int)e.Txn.Quality), 1);
                else
                    SendMeasurement(new AzElRangeQuality(e.Txn.Range1, e.Txn.Az1, e.Txn.El1, e.Txn.Quality));

                _eventContinue.Set();
            }
        }
    }

    /// <summary>
    /// Describes the tooling ball target to the host: its names, version, geometry types and
    /// settings. It also creates new target instances.
    /// </summary>
    internal class ToolingBallTargetDescriptor : ITargetDescriptor
    {
        /// <summary>
        /// Default diameter in metres, the same value as _rDiameter's initial value.
        /// </summary>
        internal const double DEFAULT_TB_DIAMETER = 0.0127; // m
        /// <summary>
        /// Holds a single entry, Diameter. Reset and SetSettingValue depend on these names matching
        /// the cases in the target's switch.
        /// </summary>
        private SettingDescriptor[] _settings = new SettingDescriptor[1];

        public ToolingBallTargetDescriptor()
            : base()
        {
            // The last argument, DEFAULT_TB_DIAMETER, is the value Reset restores through
            // SetSettingValue.
            _settings[0] = new SettingDescriptor("Diameter", Localizer.GetLocalStr("Diameter"),
                Localizer.GetLocalStr("DiameterDescription"), "Parameters", false, typeof(double),
                SettingDescriptor.SettingUnitType.Distance, DEFAULT_TB_DIAMETER);
        }

        public string Name
        {
            get
            {
                return "ToolingBall";
            }
        }
        public string LocalizedName
        {
            get
            {
                return Localizer.GetLocalStr("ToolingBallTargetName");
            }
        }
        public string Description
        {
            get
            {
                return Localizer.GetLocalStr("ToolingBallTargetDescription");
            }
        }
        public int[] Version
        {
            get
            {
                // A new array is returned on each read, so callers cannot change the version seen
                // by others.
                return new int[] { 0, 1, 0, 1 };
            }
        }
        public Type TargetType
        {
            get
            {
                return typeof(ToolingBallTarget);
            }
        }
        public Type[] InputGeometryType
        {
            get
            {
                // Matches the type check in the InputGeometry setter, which also accepts
                // subclasses.
                return new Type[] { typeof(InputGeometryPointGroup) };
            }
        }
        public Type[] OutputGeometryType
        {
            get
            {
                return new Type[] { typeof(PointOutputGeometry) };
            }
        }
        public SettingDescriptor[] Settings
        {
            get
            {
                // Returns the same array instance each time, not a copy.
                return _settings;
            }
        }
        public ITarget CreateNewTargetInstance()
        {
            return new ToolingBallTarget();
        }
        public Icon TargetIcon
        {
            get
            {
                // No icon is provided; callers get null.
                return null;
            }
        }
    }
}
