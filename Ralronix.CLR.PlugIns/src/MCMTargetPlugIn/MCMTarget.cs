/*
 * Runs a two-face tooling-ball measurement over a list of azimuth/elevation/range points on a
 * worker thread, then evaluates the collected data and writes an updated compensation
 * configuration back to the controller. BeginExecute starts MeasureTbs. MeasureTbs sends each
 * controller command and blocks on _eventContinue until the matching reply handler releases it.
 * _nCurCmd carries both the pending transaction id and, after a failed reply, the error code.
 * CancelExecution and EndMeasTbs clear _bKeepExecuting, and the loop checks that flag between
 * steps. Measurements carry over between runs that start within 8 seconds of each other.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.Comm;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn;

namespace Ralronix.CLR.PlugIns.MCMTargetPlugIn
{
    /// <summary>
    /// Only one run can be in progress at a time. Settings and input geometry are locked while
    /// _bExecuting is true.
    /// </summary>
    public class MCMTarget : ITarget
    {
        /// <summary>
        /// Shared by every instance and created on first access to TargetDescriptor.
        /// </summary>
        private static MCMTargetDescriptor s_desc = null;

        /// <summary>
        /// Ball diameter in the units passed to the controller. Half of it is used as the radius,
        /// both for range offsets and for MeasureToolingBall.
        /// </summary>
        private double _rDiameter = 0.0127;

        /// <summary>
        /// Counts input points started since the last ResetMeasurements, not points that completed.
        /// It is compared with _dNbTargets to decide whether to evaluate.
        /// </summary>
        private int _nbAttempts;

        #region ITarget Members

        public ITargetDescriptor TargetDescriptor
        {
            get 
            {
                if (s_desc == null)
                    s_desc = new MCMTargetDescriptor();
                return s_desc; 
            }
        }

        private InputGeometryPointGroup _inputPoints;
        /// <summary>
        /// Set at construction and at the end of each run. The next run uses it to decide whether
        /// earlier measurements still count.
        /// </summary>
        private DateTime _dtLastMeasure = DateTime.Now;

        private ClrController _controller;

        /// <summary>
        /// Target count from the NumberOfTargets setting, 0 by default. With 0, the attempt check
        /// before evaluation passes as soon as the run ends.
        /// </summary>
        int _dNbTargets;

        bool _bExecuting;
        public bool IsExecuting
        {
            get 
            {
				return _bExecuting; 
            }
        }

        Thread _threadWorker;
        CalDriveFile _toolingBallData = new CalDriveFile();
        bool _bKeepExecuting = true; //start true so that the loop will be executed

        // Events that plug-in can raise to the controller.
        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;

        /// <summary>
        /// Released by OnClrStop so that CancelExecution can wait for the controller to confirm the
        /// stop.
        /// </summary>
        AutoResetEvent _eventStopped = new AutoResetEvent(false);

        /// <summary>
        /// Requires input geometry and no run in progress. Returns right after starting the worker
        /// thread, and results arrive through the events.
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
            _threadWorker = new Thread(new ThreadStart(MeasureTbs));
            _threadWorker.Start();
        }

        /// <summary>
        /// Holds the transaction id of the last command sent, and reply handlers ignore replies
        /// whose id differs. A negative value means a send or reply error code.
        /// </summary>
        int _nCurCmd;
        /// <summary>
        /// Null until the front-face reply for the current point arrives. OnMeasuredToolingBall
        /// uses it to label each measurement front or back.
        /// </summary>
        AzElRange _fronttbs;

        /// <summary>
        /// Tells OnConfiguration whether the pending reply answers a read, which is stored, or a
        /// write, which is not.
        /// </summary>
        bool _settingConfig;
        CfgCompensation _cfgCompensationParms;
                
        /// <summary>
        /// Stops the loop, asks the controller to stop the current command and waits up to 120 s
        /// for its stop event. It then reports UserCancelled whether or not the stop arrived.
        /// </summary>
        public void CancelExecution()
        {
            if (!_bExecuting) return;

            try
            {
                _bKeepExecuting = false;

                _controller.OnStop += new EventHandler<ClrEventArgs>(OnClrStop);
                _controller.Stop(_nCurCmd);
                // wait 2 min
                _eventStopped.WaitOne(TimeSpan.FromSeconds(120), true);

                EndMeasTbs((int)ClrError.UserCancelled, Localizer.GetLocalStr("UserCancelled"));
            }
            finally
            {
                // Removing a new delegate for the same instance method detaches the handler added
                // above, because delegates compare by target and method.
                _controller.OnStop -= new EventHandler<ClrEventArgs>(OnClrStop);
                _bExecuting = false;
            }
        }

        private void OnClrStop(object sender, ClrEventArgs e)
        {
            _eventStopped.Set();
        }

        /// <summary>
        /// Applies each descriptor default through SetSettingValue, so the same type and range
        /// checks run.
        /// </summary>
        public void Reset()
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

            foreach (SettingDescriptor sd in TargetDescriptor.Settings)
            {
                SetSettingValue(sd.Name, sd.DefaultValue);
            }
        }

        public TargetInputGeometry InputGeometry
        {
            get { return _inputPoints; }
            // Null clears the input, and BeginExecute then refuses to start. Any
            // InputGeometryPointGroup subclass is accepted.
            set 
            {
                if (_bExecuting)
                    throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting")); 

                if (value != null)
                {
                    if (!typeof(InputGeometryPointGroup).IsAssignableFrom(value.GetType()) )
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

            // The value must already be the exact boxed type. An int passed for Diameter fails the
            // double check and throws. Zero is allowed for both settings, and negatives throw.
            switch(strName)
            {
                case "Diameter":
                    if (!(value is double))
                        throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));

                    double rVal = (double)value;
                    if (rVal < 0)
                        throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
                    _rDiameter = rVal;
                    break;
                case "NumberOfTargets":
                    if (!(value is Int32))
                        throw new Exception(Localizer.GetLocalStr("NumberOfTargetsPropMustBeInteger"));

                    int nVal= (int)value;
                    if (nVal < 0)
                        throw new Exception(Localizer.GetLocalStr("NumberOfTargetsPropMustBeInteger"));
                    _dNbTargets = nVal;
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

                case "NumberOfTargets":
                    return _dNbTargets;
            }

            throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
        }
        #endregion

        public MCMTarget()
        {
            ResetMeasurements();
        }

        void SendStatus(string str)
        {
            if (OnTargetStatus != null)
                OnTargetStatus(this, new TargetStatusEventArgs(str));
        }

        /// <summary>
        /// Only the front-face result of each point is sent as progress, as a single-point
        /// geometry.
        /// </summary>
        void SendMeasurement(AzElRangeQuality ap)
        {
            if (OnTargetProgress != null)
            {
                PointOutputGeometry pts = new PointOutputGeometry();
                pts.Points.Add(ap);
                OnTargetProgress(this, pts);
            }
        }

        /// <summary>
        /// Also resets _nbAttempts so that the target count starts over with the data.
        /// </summary>
        private void ResetMeasurements()
        {
            _toolingBallData.Measurements.Clear();
            _nbAttempts = 0;
        }

        AsiPoint3D nomPoint;
        /// <summary>
        /// Worker thread body. Each point takes four round trips: move to front, measure, move to
        /// back, measure. Each send and each reply is checked for a negative code.
        /// </summary>
        void MeasureTbs()
        {
            try
            {
                // Subscribed for the length of this run only. The finally block detaches these
                // handlers.
                _controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredToolingBall);
                _controller.OnConfiguration += new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnConfiguration);
                
                double aElM, aElP;
                // Example: a run started 5 s after the last one ended keeps the earlier
                // measurements and attempt count. A run started 9 s later starts empty.
                TimeSpan ts = DateTime.Now - _dtLastMeasure;
                if (ts.TotalMilliseconds > 8000) // Reset measurements after 8 seconds
                    ResetMeasurements();

                foreach (AzElRange ap in _inputPoints.Points)
                {
                    // Incremented before the cancel check, so a point cut short still counts as an
                    // attempt.
                    _nbAttempts++;
                    if (!_bKeepExecuting) 
                        break;

                    #region Determine position of tooling ball

                    SendStatus(String.Format(Localizer.GetLocalStr("MovingToFrontTb"), 
                                             _nbAttempts,_dNbTargets));

                    nomPoint = ap.ToAsiPoint3D();
                    // Range is shortened by the ball radius. With the default 0.0127 diameter,
                    // 0.00635 is subtracted.
                    _nCurCmd = _controller.SetPosition(ap.Range - _rDiameter/2, ap.Az, ap.El);
                    // EndMeasTbs clears _bKeepExecuting, so the check that follows leaves the
                    // loop.
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    // Released by the handler whose reply carries _nCurCmd as its transaction id.
                    // On failure, that handler replaces _nCurCmd with the error code for the check
                    // below. A wait that times out ends the run through the catch below.
                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    SendStatus(String.Format(Localizer.GetLocalStr("MovedToFrontTb"),
                                                _nbAttempts,_dNbTargets));

                    // Cleared before the front measurement so that its reply is labelled as the
                    // front face.
                    _fronttbs = null;
                    SendStatus(String.Format(Localizer.GetLocalStr("MeasuringFrontTb"),
                                             _nbAttempts, _dNbTargets));
                    _nCurCmd = _controller.MeasureToolingBall(_rDiameter/2);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    SendStatus(String.Format(Localizer.GetLocalStr("MeasuredFrontTb"),
                                                _nbAttempts,_dNbTargets));

       
                    // Back-face pose: azimuth turns by π toward the opposite sign, and elevation
                    // becomes −π − El. Example: Az 0.5, El 0.2 gives −2.642 and −3.342. Az −0.5
                    // gives 2.642.
                    aElM = (ap.Az < 0) ? ap.Az + Math.PI : ap.Az - Math.PI;
                    aElP = -Math.PI - ap.El;
                    SendStatus(String.Format(Localizer.GetLocalStr("MovingToBackTb"),
                                                _nbAttempts,_dNbTargets));
                    _nCurCmd = _controller.SetPosition(ap.Range - _rDiameter/2, aElM, aElP);
                    if (_nCurCmd < 0) 
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    SendStatus(String.Format(Localizer.GetLocalStr("MovedToBackTb"),
                                                _nbAttempts,_dNbTargets));

                    SendStatus(String.Format(Localizer.GetLocalStr("MeasuringBackTb"),
                                                _nbAttempts,_dNbTargets));
                    _nCurCmd = _controller.MeasureToolingBall(_rDiameter/2);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        break;

                    SendStatus(String.Format(Localizer.GetLocalStr("MeasuredBackTb"),
                                                _nbAttempts,_dNbTargets));
                    #endregion
                }

                #region evaluate MCM
                // err 0 with errStr null is reported as success by EndMeasTbs.
                int err = 0;
                string errStr = null;
                // Evaluation needs the attempt target reached and more than 8 stored measurements.
                // Five points measured on both faces give 10, which passes.
                if (_nbAttempts >= _dNbTargets && _toolingBallData.Measurements.Count > 8)
                {
                    _settingConfig = false;
                    // _settingConfig is false here, so OnConfiguration stores the reply in
                    // _cfgCompensationParms before the wait returns.
                    _nCurCmd = _controller.GetConfig(ConfigType.Compensation, true);
                    _eventContinue.WaitOne(TimeSpan.FromSeconds(120), true);

                    // The mapper built from the current compensation is applied to every stored
                    // measurement before evaluation.
                    TMapper tmapper = new TMapper();
                    tmapper.FromCfgCompensation(_cfgCompensationParms);
                    foreach (CalDriveFileMeasurement meas in _toolingBallData.Measurements)
                        meas.Calibrate(false, tmapper);

                    List<CalDriveFile> driveFiles = new List<CalDriveFile>();
                    driveFiles.Add(_toolingBallData);
                    // One identity matrix pairs with the single data file in driveFiles.
                    List<AsiTransformationMatrix> iMatrix = new List<AsiTransformationMatrix>();
                    iMatrix.Add(new AsiTransformationMatrix());

                    List<CalibrationControlPt> proposedTB;
                    CalibrationParameters proposedCal;
                    double confidence;
                    
                    
                    // Returns whether the evaluation is accepted and reports the confidence either
                    // way. _cfgCompensationParms, passed in here, is the object sent to SetConfig
                    // below.
                    bool b = MCMCalibrationAction.EvaluateMCM(_controller.Session, tmapper,
                        driveFiles, iMatrix, _cfgCompensationParms, out proposedTB, out proposedCal, out confidence);

                    if (b)
                    {
                        _settingConfig = true;
                        _nCurCmd = _controller.SetConfig(_cfgCompensationParms, false);
                        // The first test catches a failed send and the last catches a failed
                        // reply. A timeout has no error code, so it is reported as UserCancelled.
                        if (_nCurCmd < 0 || !_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true) || _nCurCmd < 0)
                            err = _nCurCmd < 0 ? _nCurCmd : (int)ClrError.UserCancelled;
                        else
                            SendStatus(String.Format(Localizer.GetLocalStr("CompletedMeasurementMCM"), confidence));
                    }
                    else
                    {
                        // A rejected evaluation still discards the collected data below, so the
                        // next run starts over.
                        err = (int)ClrError.UserCancelled;
                        errStr = String.Format(Localizer.GetLocalStr("FailedMCMConfidence"), confidence);
                    }

                    // reset measurements 
                    ResetMeasurements();
                }
                else if (_nbAttempts >= _dNbTargets)
                {
                    // The target was reached with too few measurements. When the target is not yet
                    // reached, the run ends with success and keeps its data for a follow-up run
                    // within 8 s.
                    err = (int)ClrError.UserCancelled;
                    errStr = "Failed to measure enough tooling balls for MCM";
                }
                // Recorded before reporting, so the 8-second window counts from the end of this
                // run.
                _dtLastMeasure = DateTime.Now;
                EndMeasTbs(err, errStr);

                #endregion
            }
            catch (Exception ex)
            {
                // A reply wait that times out throws TimeoutException and ends here with its
                // message.
                EndMeasTbs((int)ClrError.UserCancelled, ex.Message);
            }
            finally //unregister from receiving events from the controller.
            {
                // Runs even on failure, so a later run does not get duplicate handler calls.
                _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredToolingBall);
                _controller.OnConfiguration -= new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnConfiguration);
            }
        }

        


        /// <summary>
        /// Raises OnTargetFinished when anyone subscribes. Code 0 maps to the success text, any
        /// other code maps to its own lookup, and a non-null str replaces the lookup text. The
        /// flags are cleared even with no subscriber.
        /// </summary>
        private void EndMeasTbs(int n, string str)
        {
            if (OnTargetFinished != null)
            {
                TargetOutputGeometry tog = new TargetOutputGeometry();
                tog.Error = (ClrError)n;

                if (str == null)
                {
                    tog.ErrorString = (n == 0) ? ClrController.ErrorLookup(ClrError.OperationCompletedSuccessfully) :
                                                 ClrController.ErrorLookup((ClrError)n);
                }
                else tog.ErrorString = str;

                OnTargetFinished(this, tog);
            }
            _bExecuting = false;
            _bKeepExecuting = false;
        }

        #region clr events

        /// <summary>
        /// Auto-reset: each Set releases one WaitOne in MeasureTbs and then closes again.
        /// </summary>
        AutoResetEvent _eventContinue = new AutoResetEvent(false);
        /// <summary>
        /// Reply to SetPosition. On failure the reply's error code replaces _nCurCmd for MeasureTbs
        /// to check.
        /// </summary>
        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            //verify that the error coming back was not from a command that was canceled
            if (_nCurCmd == e.TransID)
            {
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
                _eventContinue.Set();
            }
        }

        /// <summary>
        /// Reply to MeasureToolingBall. A successful reply is stored as a calibrated-drive
        /// measurement paired with the nominal point of the current input point.
        /// </summary>
        private void OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            //verify that the error coming back was not from a command that was canceled
            if (_nCurCmd != e.TransID)
                return;

            if (!e.Success)
                _nCurCmd = (int)e.Error.ErrorCode;
            else
            {
                CalDriveFileMeasurement measurement = new CalDriveFileMeasurement();
                measurement.AER = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1);
                measurement.Confidence = e.Txn.Quality;
                measurement.Point = measurement.AER.ToAsiPoint3D();
                measurement.PointNom = nomPoint.Clone() as AsiPoint3D;
                // Uses the head temperature from the most recent environment, or 24.0 when there
                // is none. Either way it goes through CelsiusToFahrenheit, so 24.0 becomes 75.2.
                measurement.Temperature = DisplayFormat.CelsiusToFahrenheit((_controller.Session.MostRecentEnvironment != null) ? _controller.Session.MostRecentEnvironment.TemperatureHead : 24.0);

                // The first successful reply after _fronttbs is cleared is the front face. The
                // next one is the back face.
                measurement.FrontSite = (_fronttbs == null);
                measurement.MeasurementComplete = true;
                _toolingBallData.Measurements.Add(measurement);

                if (_fronttbs == null)
                {
                    _fronttbs = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1);
                    SendMeasurement(new AzElRangeQuality(e.Txn.Range1, e.Txn.Az1, e.Txn.El1, e.Txn.Quality));
                }
            }

            _eventContinue.Set();
        }

        /// <summary>
        /// Wraps an angle into (−π, π]. Example: 4.0 becomes 4.0 − 2π ≈ −2.283, and −π becomes π.
        /// </summary>
        private double CorrectAngle(double rAng)
        {
            while (rAng > Math.PI)
                rAng -= 2 * Math.PI;

            while (rAng <= -Math.PI)
                rAng += 2 * Math.PI;

            return rAng;
        }

        private void OnConfiguration(object sender, ClrEventArgsTxn<TxnClrConfiguration> e)
        {
            //verify that the error coming back was not from a command that was canceled
            if (_nCurCmd == e.TransID)
            {
                // Only read replies are stored; a failed reply leaves its error code in _nCurCmd.
                if (e.Success && !_settingConfig)
                    _cfgCompensationParms = e.Txn.ConfigData as CfgCompensation;
                else if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
                _eventContinue.Set();
            }
        }

 
    
        #endregion
    }
}
