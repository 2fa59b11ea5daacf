/*
 * Runs a relative MCM calibration or validation on a background thread. In each pass it moves the
 * head to every nominal tooling-ball position from the front side and requests a ball measurement,
 * then does the same at the mirrored back-side position. Controller events go to handlers that act
 * only on the awaited transaction id; they file results into per-pass, per-view files and release
 * the worker through a shared auto-reset event. After all passes the worker fetches the current
 * compensation, recalibrates and merges the passes point by point, and passes them to
 * EvaluateRelativeMCM, which solves parameters, scores a confidence and writes log files.
 * Calibration then sends the solved compensation back with SetConfig, and both modes end by firing
 * one done event carrying front and back result grids or an error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;

using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
    // This action will execute an MCM Calibration
    public class RelativeMCMCalibrationAction : Action
    {
        /// <summary>
        /// Label stamped on every progress and done event this action fires, and set from the
        /// command arguments by SetParameters.
        /// </summary>
        private string _sLabel = "RelativeMCMCalibration";
        /// <summary>
        /// Tooling-ball radius in internal linear units; it is subtracted from the nominal range of
        /// every move, passed with every measure request, and doubled for the diameter shown in the
        /// first status line.
        /// </summary>
        private double _rRadius;

        /// <summary>
        /// Set by Execute before the worker starts; the worker and all event handlers read it.
        /// </summary>
        private ClrController _controller;

        // We will do all our interaction with the AnTS on a separate thread
        private Thread _threadWorker;

        // Indicate whether our worker method should keep going
        private bool _bKeepExecuting = true;

        // Event indicating that we are ready to run one of our commands
        // This event is signaled (true) for the initial command we send,
        // and is signaled from its response event to indicate that we can
        // send the next command
        private AutoResetEvent _eventContinue = new AutoResetEvent(false);

        // Valid only if Command is executing
        private int _nbAttempts;
        /// <summary>
        /// Transaction id of the command currently awaited; every handler compares it with the
        /// reply's id and ignores other replies. A failed position reply overwrites it with the
        /// error code, which the worker tests after its wait.
        /// </summary>
        private int _nCurCmd;

        /// <summary>
        /// Copied onto each measurement as FrontSite; the worker clears it before the back-side
        /// sweep and sets it again at the start of each pass.
        /// </summary>
        private bool _frontside = true;

        /// <summary>
        /// Compensation fetched from the head after measuring; EvaluateRelativeMCM overwrites its
        /// values with the solved ones when it succeeds, and calibration then sends this same
        /// object back with SetConfig.
        /// </summary>
        private CfgCompensation _cfgCompensationParms;
        /// <summary>
        /// Indexed [pass][view]. Each CalDriveFile receives that view's front-side measurements in
        /// truth-point order, followed by its back-side ones, so a back point sits at its truth
        /// index plus the view's point count.
        /// </summary>
        private MList<MList<CalDriveFile>> _toolingBallData = new MList<MList<CalDriveFile>>();
        /// <summary>
        /// Nominal position of the point being measured; cloned into every stored measurement as
        /// PointNom so later edits to it cannot alter earlier entries.
        /// </summary>
        private AsiPoint3D _nomPoint;
        /// <summary>
        /// True only while the SetConfig reply is awaited, so OnConfiguration records success
        /// without replacing _cfgCompensationParms with reply data.
        /// </summary>
        private bool _settingConfig;
        /// <summary>
        /// Success flag of the last configuration reply; checked after SetConfig to decide whether
        /// the head accepted the new compensation.
        /// </summary>
        private bool _configOk;

        private ResourceManager _resources;
        /// <summary>
        /// Nominal front-side positions indexed [view][point]; back-side targets are derived from
        /// these, and the result grids handed to CompleteMCM take the same shape.
        /// </summary>
        private MList<MList<AzElRange>> _truthPoints = new MList<MList<AzElRange>>();
        /// <summary>
        /// Current pass and view; the worker sets them before sending a command and
        /// OnMeasuredToolingBall uses them to file the reply, so they must not change while a
        /// measurement is pending.
        /// </summary>
        private int _pass;
        private int _view;
        /// <summary>
        /// When true the run validates the existing compensation: it uses the validation pass count
        /// and quality, solves no parameters, may synthesize back-side points instead of measuring
        /// them, and never sends SetConfig.
        /// </summary>
        private bool _validateConfidence;

        public RelativeMCMCalibrationAction()
        {
            // Loads the localized string table from the assembly that defines SelfTest;
            // GetLocalStr reads every status and error text from it.
            _resources = new ResourceManager( "Ralronix.CLR.Controller.Properties.Resources", typeof( SelfTest ).Assembly);
        }

        /// <summary>
        /// The setter takes internal linear units directly, whereas SetParameters converts from
        /// user units before storing.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(LinearConverter)), Category("Parameters"), Description("The known radius of the tooling balls")]
        public double Radius
        {
            get { return _rRadius;  }
            set { _rRadius = value; }
        }

        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        public bool ValidateConfidence
        {
            get { return _validateConfidence; }
            set { _validateConfidence = value; }
        }

        /// <summary>
        /// Read-only reference: callers fill the returned list in place, one inner list per view,
        /// before calling Execute.
        /// </summary>
        [Category("Parameters"), Description("The nominal location of truth points")]
        public MList<MList<AzElRange>> TruthPoints
        {
            get { return _truthPoints; }
        }

        /// <summary>
        /// Returns as soon as the worker thread starts; results arrive only through the progress
        /// and done events fired from that thread.
        /// </summary>
        public override void Execute(ClrController controller)
        {
            _controller = controller;
            _bKeepExecuting = true; // Assume we are good to run;

            // Clearing first lets the same action run again without data from an earlier run
            // lingering in the pass lists.
            _toolingBallData.Clear();
            int passes;
            // Builds one list per pass holding one empty CalDriveFile per view; e.g. 3 passes and
            // 2 views give 3 lists of 2 files, the shape the handlers and the merge step index
            // into.
            passes = _validateConfidence ? _controller.Session.Prefs.RelativeMCMValidationPasses : _controller.Session.Prefs.RelativeMCMCalibrationPasses;
            for ( int i = 0; i < passes; i++)
            {
                MList<CalDriveFile> list = new MList<CalDriveFile>();
                _toolingBallData.Add( list);
                foreach ( MList<AzElRange> pts in _truthPoints)
                {
                    list.Add( new CalDriveFile());
                }
            }

            _view = 0;

            // All waiting on head replies happens on this worker, so the caller is never blocked
            // by the two-minute waits.
            _threadWorker = new Thread(this.MeasureTbs);
            _threadWorker.Start();            
        }

        private void OnPosition( object sender, ClrEventArgsTxn<Comm.TxnClrPosition> e)
        {
            // Replies for other transactions are ignored, so unrelated position events cannot
            // release the worker early.
            if ( _nCurCmd == e.TransID)
            {
                if (!e.Success)
                {
                    // Replacing the transaction id with the error code is how the failure reaches
                    // the worker, which checks _nCurCmd right after its wait.
                    _nCurCmd = (int)e.Error.ErrorCode;
                }
                // Released on success and on failure alike; the worker tells them apart by
                // _nCurCmd.
                _eventContinue.Set();
            }
        }

        /// <summary>
        /// Builds one measurement per matching reply, files it into the current pass and view, then
        /// releases the worker.
        /// </summary>
        private void OnMeasuredToolingBall(object sender, ClrEventArgsTxn<Comm.TxnClrMeasure> e)
        {
            if ( _nCurCmd == e.TransID)
            {
                CalDriveFileMeasurement pt = new CalDriveFileMeasurement();
                pt.FrontSite = this._frontside;
                // Head temperature in Celsius is stored in Fahrenheit, with 24.0 °C, i.e. 75.2 °F,
                // used when no environment reading exists yet.
                pt.Temperature = DisplayFormat.CelsiusToFahrenheit( _controller.Session.MostRecentEnvironment != null ? 
                    _controller.Session.MostRecentEnvironment.TemperatureHead : 24.0);
                pt.MeasurementComplete = true;

                // A failed reply or a quality of 50 or less still adds an entry, with zero AER and
                // zero confidence, so every pass keeps one measurement per point and the merge can
                // match points across passes by position.
                if (!e.Success || e.Txn.Quality <= 50)
                {
                    pt.AER = new AzElRange(0, 0, 0);
                    pt.Confidence = 0;
                    pt.Point = pt.AER.ToAsiPoint3D();
                    pt.PointNom = _nomPoint.Clone() as AsiPoint3D;
                }
                else
                {
                    // Updated this to use new response that reports AER
                    pt.AER = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1);
                    pt.Confidence = e.Txn.Quality;
                    pt.Point = pt.AER.ToAsiPoint3D();
                    pt.PointNom = _nomPoint.Clone() as AsiPoint3D;
                }

                // Reports which side failed, the attempt count on that side and the number of
                // views.
                if (pt.Confidence <= 50)
                {
                    SendStatus(string.Format(
                        GetLocalStr(_frontside ? "FailedMCMFrontSide" : "FailedMCMBackSide"),
                        _nbAttempts,
                        _truthPoints.Count));
                }

                // Filed under the pass and view the worker set before sending the measure command.
                _toolingBallData[this._pass][this._view].Measurements.Add(pt);
                _eventContinue.Set();
            }
        }

        /// <summary>
        /// Wraps an angle in radians into (-π, π] by adding or subtracting whole turns; e.g. 4.0
        /// becomes 4.0 − 6.283 = −2.283, and −π becomes π.
        /// </summary>
        private double CorrectAngle( double r)
        {
            while (r > Math.PI)
                r = r - 2 * Math.PI;
            while (r <= -Math.PI)
                r = r + 2 * Math.PI;
            return r;
        }

        /// <summary>
        /// Handles replies to both GetConfig and SetConfig; _settingConfig tells which one is
        /// pending.
        /// </summary>
        private void OnConfiguration( object sender, ClrEventArgsTxn<Comm.TxnClrConfiguration> e)
        {
            if (_nCurCmd == e.TransID)
            {
                // The as cast yields null for any other configuration type, which the worker's
                // null check after GetConfig treats as failure.
                if ( e.Success && !_settingConfig)
                    _cfgCompensationParms = e.Txn.ConfigData as CfgCompensation;
                // Recorded for every matching reply, but only the SetConfig path reads it.
                _configOk = e.Success;
                _eventContinue.Set();
            }
        }

        /// <summary>
        /// A stop request ends the action with the stop error; clearing the flag makes the worker
        /// leave its point loop at its next check.
        /// </summary>
        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            _bKeepExecuting = false;
            EndMCMError((int)ClrError.ERROR_STOP, ClrController.ErrorLookup(ClrError.ERROR_STOP));
        }

        /// <summary>
        /// Takes the label from the second entry and the radius, in user units, from the third; the
        /// first entry is not read here. Fewer than three entries, or a radius that fails to parse
        /// or convert, returns false.
        /// </summary>
        public override bool SetParameters(string[] substrs)
        {
            bool success = false;

            //Argument set is "MCM" radius(in user units) [label]
            if (substrs.Length >= 3)
            {
                success = true;

                try
                {
                    double param = System.Convert.ToDouble(substrs[2]);
                    _rRadius = DisplayFormat.TheInstance.UserUnitsToLinearUnits(param);
                    // The label is stored only after the radius conversion succeeded, so a failed
                    // parse leaves both values unchanged.
                    _sLabel = substrs[1];
                } catch ( Exception)
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Worker thread body: subscribes the handlers, runs the measuring passes, then merges,
        /// evaluates and reports; the finally block removes the handlers on every exit path,
        /// including exceptions.
        /// </summary>
        private void MeasureTbs()
        {
            try
            {
                // Handlers must be attached before the first command is sent, or its reply could
                // arrive with no listener and the wait would time out.
                _controller.OnPosition += new EventHandler<ClrEventArgsTxn<Comm.TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall += new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure>>(OnMeasuredToolingBall);
                //subscribe to get smart head configuration
                _controller.OnConfiguration += new EventHandler<ClrEventArgsTxn<Comm.TxnClrConfiguration>>(OnConfiguration);
                _controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);

                //give status
                DisplayFormat fmt = _controller.Session.Prefs.DisplayFormat;
                // The radius is doubled so the opening status line shows the ball diameter,
                // formatted in user units.
                string strRadius = fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(_rRadius * 2));
                int total = 0;
                // Counts all truth points across views for the "n of total" progress text; this
                // loop borrows _view, which the pass loop resets to 0.
                for ( _view = 0; _view < _truthPoints.Count; _view++)
                {
                    total = total + _truthPoints[_view].Count;
                }
                SendStatus(string.Format(
                    GetLocalStr(_validateConfidence ? "RMCMValidationToolingBall" : "RMCMCalibrationToolingBall"),
                    strRadius));
                // Same preference Execute used to size _toolingBallData, so pass indexes stay
                // inside those lists.
                int passes = _validateConfidence ? _controller.Session.Prefs.RelativeMCMValidationPasses : _controller.Session.Prefs.RelativeMCMCalibrationPasses;
                for ( _pass = 0; _pass < passes; _pass++)
                {
                    // _nbAttempts counts points within one side of one pass and restarts from 1
                    // for the back side.
                    _nbAttempts = 0;
                    _frontside = true;
                    for ( _view = 0; _view < _truthPoints.Count; _view++)
                    {
                        foreach ( AzElRange nominal in _truthPoints[_view])
                        {
                            _nbAttempts++;
                            // Checked before every command; EndMCMError, CompleteMCM and
                            // controller_OnStop all clear the flag.
                            if (!_bKeepExecuting)
                                break;

                            SendStatus(string.Format(
                                GetLocalStr("RelativeMeasuringFrontTb"),
                                _nbAttempts,
                                total,
                                _pass + 1, passes));

                            // Stored before the move so the measurement reply for this point
                            // records this nominal.
                            _nomPoint = nominal.ToAsiPoint3D();

                            //move the robot to that point
                            _nCurCmd = _controller.SetPosition(
                                nominal.Range - _rRadius,     //in meter; decrease range by 1 ball radius
                                nominal.Az,                   //az
                                nominal.El);                  //el

                            //If the robot point-move command fails, quit immediately
                            if (_nCurCmd < 0)
                                EndMCMError(_nCurCmd,null );

                            // EndMCMError clears _bKeepExecuting rather than returning, so this
                            // check is what leaves the point loop after a failed move command.
                            if (!_bKeepExecuting)
                                break;

                            //wait to position robot
                            if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                                EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, null);

                            // After the wait, a failed position reply has replaced the transaction
                            // id with the error code.
                            if (_nCurCmd < 0)   //the responce is done to the _nCurCmd id
                                EndMCMError(_nCurCmd, null);

                            // Skips the measure command when the move failed or a stop arrived
                            // during the wait.
                            if (!_bKeepExecuting)
                                break;


                            //take a measurement of the ball using the smart head
                            //tell robot to measure
                            _nCurCmd = _controller.MeasureToolingBall( _rRadius);

                            //If the robot measurement command fails, quit immediately
                            if (_nCurCmd < 0)   // <0 error return /0 success
                                EndMCMError(_nCurCmd, null);

                            // Stops before waiting on a measure command that was never issued.
                            if (!_bKeepExecuting)
                                break;

                            // Two-minute wait for the measurement reply; a timeout ends the action
                            // as failed.
                            if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                                EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, null);
                            // Covers both a timeout above and a stop that arrived during the wait.
                            if (!_bKeepExecuting)
                                break;
                        }
                    }

                    //now take the readings from the back side
                    _frontside = false;

                    // Back-side attempt numbering restarts at 1 so status lines count points per
                    // side.
                    _nbAttempts = 0;
                    for ( _view = 0; _view < _truthPoints.Count; _view++)
                    {
                        foreach ( AzElRange inward in _truthPoints[_view])
                        {
                            _nbAttempts++;
                        
                            // Mirrors each truth point to the opposite face: azimuth shifts by π
                            // toward zero and elevation becomes −π − El; e.g. Az 0.5, El 0.2 gives
                            // Az −2.642, El −3.342.
                            double az = inward.Az < 0 ? inward.Az + Math.PI : inward.Az - Math.PI;
                            double el = -Math.PI - inward.El;

                            //for validation, if we are not using the back side, we simply generate the point from the front side
                            //and we bypass the hareware
                            if (this._validateConfidence && !_controller.Session.Prefs.RelativeMCMValidationBacksite)
                            {
                                // The synthesized point gets zero confidence, so the merge step
                                // leaves it out of the pass averages.
                                CalDriveFileMeasurement pt = new CalDriveFileMeasurement();
                                pt.FrontSite = this._frontside;
                                pt.Temperature = DisplayFormat.CelsiusToFahrenheit(_controller.Session.MostRecentEnvironment != null ? 
                                    _controller.Session.MostRecentEnvironment.TemperatureHead : 24.0);
                                pt.MeasurementComplete = true;
                                
                                pt.AER = new AzElRange( az, el, inward.Range);
                                pt.Confidence = 0;
                                pt.Point = pt.AER.ToAsiPoint3D();
                                pt.PointNom = _nomPoint.Clone() as AsiPoint3D;
                                // Added at the same position a measured back point would take,
                                // keeping the per-view list length the same in every pass.
                                this._toolingBallData[this._pass][this._view].Measurements.Add(pt);

                            }
                            else
                            {
                                // The back-side nominal replaces _nomPoint so
                                // OnMeasuredToolingBall records it as PointNom for this point.
                                this._nomPoint = new AzElRange(az, el, inward.Range).ToAsiPoint3D();
                                SendStatus(string.Format(
                                    GetLocalStr("RelativeMeasuringBackTb"),
                                    _nbAttempts,
                                    total,
                                    _pass + 1, passes));

                                //move the robot to that point
                                _nCurCmd = _controller.SetPosition(
                                    inward.Range - _rRadius,     //in meter; decrease range by 1 ball radius
                                    az,                         //az
                                    el);                        //el

                                //If the robot point-move command fails, quit immediately
                                if (_nCurCmd < 0)
                                    EndMCMError(_nCurCmd, null);

                                // EndMCMError only clears the flag, so this check is what stops
                                // after a failed move command.
                                if (!_bKeepExecuting)
                                    break;

                                // Two-minute wait for the position reply on the back side.
                                if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                                    EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, null);

                                // A failed position reply has replaced the transaction id with its
                                // error code.
                                if (_nCurCmd < 0)   //the responce is done to the _nCurCmd id
                                    EndMCMError(_nCurCmd, null);

                                // Skips the measure command after a failed move or a stop.
                                if (!_bKeepExecuting)
                                    break;

                                //tell robot to measure
                                _nCurCmd = _controller.MeasureToolingBall( _rRadius);

                                //If the robot measurement command fails, quit immediately
                                if (_nCurCmd < 0)   // <0 error return /0 success
                                    EndMCMError(_nCurCmd, null);

                                // Stops before waiting on a measure command that was never issued.
                                if (!_bKeepExecuting)
                                    break;

                                // Two-minute wait for the back-side measurement reply; a timeout
                                // ends the action as failed.
                                if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true))
                                    EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, null);
                                // Covers a timeout above or a stop during the wait.
                                if (!_bKeepExecuting)
                                    break;
                            }
                        }
                    }
                }
                // Skipped when a failure or stop already ended the action and fired its done
                // event.
                if (_bKeepExecuting)
                {
                    
                    //Compute a best-fit sphere around the points measured with adequate confidence
                    //if we have insufficient points, we signal an error and report using the quality
                    int returnCode = 0;
                    string message = null;
                    // Cleared so the configuration reply is stored, and nulled so a timeout or
                    // failed reply is detectable below.
                    _settingConfig = false;
                    _cfgCompensationParms = null;
                    _nCurCmd = _controller.GetConfig(ConfigType.Compensation, true);
                    // The wait result is not checked here; the null test that follows covers a
                    // timeout as well as a failed reply.
                    _eventContinue.WaitOne(TimeSpan.FromSeconds(120), true);
                    if (_cfgCompensationParms == null)
                    {
                        EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, null);
                        return;
                    }
                    //Since data was already stored uncompensated, I must recompute using uncompensated data
                    TMapper tm = new TMapper();
                    // Every stored measurement of every pass is recomputed with the compensation
                    // just fetched from the head.
                    tm.FromCfgCompensation(_cfgCompensationParms);
                    for (_pass = 0; _pass < passes; _pass++)
                    {
                        for ( int view = 0; view < _toolingBallData[_pass].Count; view++)
                        {
                            foreach ( CalDriveFileMeasurement pt in _toolingBallData[_pass][view].Measurements)
                            {
                                pt.Calibrate( false, tm);
                            }
                        }
                    }
                    //merge the data from multiple passes into a single measurement per point in view
                    MList<CalDriveFile> driveFiles = new MList<CalDriveFile>();
                    // Uses pass 0 for the view and point counts; each pass was filled with one
                    // entry per point, so every pass has the same shape.
                    for ( int view = 0; _toolingBallData.Count > 0 && view < _toolingBallData[0].Count; view++)
                    {
                        CalDriveFile df = new CalDriveFile();
                        int n = _toolingBallData[0][view].Measurements.Count;
                        for (int pt = 0; pt < n; pt++)
                        {
                            // For one point index, combines that point across all passes into a
                            // single merged measurement.
                            int count = 0;
                            CalDriveFileMeasurement merged = new CalDriveFileMeasurement();
                            AsiStat statAz = new AsiStat();
                            AsiStat statEl = new AsiStat();
                            AsiStat statRange = new AsiStat();
                            for (_pass = 0; _pass < passes; _pass++)
                            {
                                CalDriveFileMeasurement candidate = _toolingBallData[_pass][view].Measurements[pt];
                                // Only measurements with confidence above 50 contribute; running
                                // sums are kept alongside per-axis statistics for the spread
                                // check.
                                if (candidate.Confidence > 50)
                                {
                                    statAz.AddValue( candidate.Az);
                                    statEl.AddValue( candidate.El);
                                    statRange.AddValue( candidate.Range);
                                    merged.Az += candidate.Az;
                                    merged.El += candidate.El;
                                    merged.Range += candidate.Range;
                                    merged.Xnom += candidate.Xnom;
                                    merged.Ynom += candidate.Ynom;
                                    merged.Znom += candidate.Znom;
                                    merged.Temperature += candidate.Temperature;
                                    merged.FrontSite = candidate.FrontSite;
                                    merged.Confidence += candidate.Confidence;
                                    count ++;
                                }
                            }
                            // When no pass qualified, the merged measurement is added as
                            // constructed, with nothing summed into it.
                            if (count > 0)
                            {
                                // Threshold preferences for angles are in arcseconds and converted
                                // to radians; e.g. 2 arcsec × π / 648000 ≈ 9.70e-6 rad. The range
                                // threshold is compared in linear units as stored.
                                double thresholdAz = _controller.Session.Prefs.RelativeMCMAzThreshold * Math.PI / (60 * 60 * 180);
                                double thresholdEl = _controller.Session.Prefs.RelativeMCMElThreshold * Math.PI / (60 * 60 * 180);
                                double thresholdRange = _controller.Session.Prefs.RelativeMCMRangeThreshold;
                                // All three standard deviations must be strictly under their
                                // thresholds for the sums to be averaged.
                                if (statAz.StandardDeviation < thresholdAz && statEl.StandardDeviation < thresholdEl && statRange.StandardDeviation < thresholdRange)
                                {
                                    // Dividing by count turns the sums into means; e.g. two good
                                    // passes with Range 1.0002 and 1.0004 give 1.0003.
                                    merged.Az = merged.Az / count;
                                    merged.El = merged.El / count;
                                    merged.Range = merged.Range / count;
                                    merged.Xnom = merged.Xnom / count;
                                    merged.Ynom = merged.Ynom / count;
                                    merged.Znom = merged.Znom / count;
                                    merged.Temperature = merged.Temperature / count;
                                    merged.Confidence = merged.Confidence / count;
                                    // The point is rebuilt from the averaged angles and range, not
                                    // averaged in XYZ.
                                    merged.Point = merged.AER.ToAsiPoint3D();
                                }
                                else
                                {
                                    // Failing the spread test zeroes the confidence and leaves the
                                    // sums undivided; the status line reports the point index and
                                    // the sigmas converted back to arcseconds and user units.
                                    merged.Confidence = 0;
                                    string strAzSigma = fmt.FormatAngleToString(statAz.StandardDeviation * 60 * 60 * 180 / Math.PI);
                                    string strElSigma = fmt.FormatAngleToString(statEl.StandardDeviation * 60 * 60 * 180 / Math.PI);
                                    string strRangeSigma = fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(statRange.StandardDeviation));
                                    SendStatus(string.Format(
                                        GetLocalStr(merged.FrontSite ? "ThresholdExceededFS" : "ThresholdExceededBS"),
                                        pt,
                                        strAzSigma,
                                        strElSigma,
                                        strRangeSigma));
                                }
                            }
                            // Added in both cases so point indexes in each view stay aligned with
                            // the per-pass lists.
                            df.Measurements.Add(merged);
                        }
                        driveFiles.Add( df);
                    }
                    //Do the calibration relativeMCM change 2.2.101.1
                    bool success = EvaluateRelativeMCM(
                        _controller.Session, tm, driveFiles, _cfgCompensationParms, _validateConfidence, _validateConfidence ? double.MinValue : _controller.Session.Prefs.RelativeMCMCalibrationQuality,
                        out List<CalibrationRelativeMCMControlPt> controlPts,
                        out double confidence
                        );
                    // In validation the required confidence passed in is double.MinValue, so the
                    // decision is made below against the validation quality; in calibration the
                    // calibration quality is applied inside EvaluateRelativeMCM.
                    if ( success)
                    {
                        //Populate the datastructures for better presentation
                        MList<MList<AzElRangeQuality>> frontside = new MList<MList<AzElRangeQuality>>();
                        MList<MList<AzElRangeQuality>> backside = new MList<MList<AzElRangeQuality>>();
                        for (int view = 0; view < _truthPoints.Count; view++)
                        {
                            frontside.Add(new MList<AzElRangeQuality>());
                            backside.Add(new MList<AzElRangeQuality>());
                            for (int pt = 0; pt < _truthPoints[view].Count; pt++)
                            {
                                frontside[view].Add(new AzElRangeQuality(0, 0, 0, 0));
                                backside[view].Add(new AzElRangeQuality(0, 0, 0, 0));
                            }
                        }
                        foreach ( CalibrationRelativeMCMControlPt controlPt in controlPts)
                        {
                            // _cfgCompensationParms now holds the solved values written by
                            // EvaluateRelativeMCM, so each control point is recomputed with the
                            // new parameters.
                            TMapper tmCompensation = new TMapper();
                            tmCompensation.FromCfgCompensation(_cfgCompensationParms);
                            CalDriveFileMeasurement pt = new CalDriveFileMeasurement(controlPt.UnComp);
                            pt.Calibrate( true, tmCompensation);   //new for second round of calibration 2.2.101.1
                            AsiPoint3D computed = pt.Point;
                            int viewIndex = controlPt.ViewIndex;
                            int pointIndex = controlPt.PointIndex;
                            if (controlPt.UnComp.FrontSite)
                            {
                                frontside[viewIndex][pointIndex].Set(computed);
                                frontside[viewIndex][pointIndex].Quality = controlPt.UnComp.Confidence;
                            }
                            else
                            {
                                // Back measurements follow the front ones in each view's list, so
                                // subtracting the view's truth-point count turns a list index into
                                // a truth-point index; e.g. with 4 points, index 6 becomes back
                                // point 2.
                                pointIndex -= _truthPoints[viewIndex].Count;
                                backside[viewIndex][pointIndex].Set(computed);
                                backside[viewIndex][pointIndex].Quality = controlPt.UnComp.Confidence;
                            }
                        }
                        if (_validateConfidence)
                        {
                            // Validation passes when the confidence reaches the validation
                            // quality, the bound itself included.
                            if (confidence >= _controller.Session.Prefs.RelativeMCMValidationQuality)
                            {
                                SendStatus(string.Format(GetLocalStr("CompletedMCMValidation"), confidence));
                                CompleteMCM(frontside, backside, confidence);
                            }
                            else
                            {
                                returnCode = (int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED; 
                                message = string.Format(GetLocalStr("MCMCalidationFailed"), confidence);
                                EndMCMError(returnCode, message);
                            }
                        }
                        else
                        {
                            //tell the robot the compensation is set and that we are complete
                            _settingConfig = true;//we will send a CLR_CMD_SET_CONFIG command and don't want to accidentally abort
                            // Cleared so that only a successful SetConfig reply marks the
                            // compensation as accepted.
                            _configOk = false;
                            _nCurCmd = _controller.SetConfig( _cfgCompensationParms, false);
                            // Evaluated left to right: a negative transaction id skips the wait
                            // entirely; otherwise a timeout or a rejected reply fails the run.
                            if (_nCurCmd < 0 || !_eventContinue.WaitOne(TimeSpan.FromSeconds(120), true) || !_configOk)
                            {
                                EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, null);
                                return;
                            }
                            // The calibration time is recorded once the head has accepted the
                            // command.
                            _controller.Session.LastCalibrationTime = DateTime.Now;
                            // The done event is fired only after the head has accepted the new
                            // compensation.
                            SendStatus(string.Format(GetLocalStr("CompletedMeasurementMCM"), confidence));
                            CompleteMCM(frontside, backside, confidence);
                        }
                    }
                    else
                    {
                        // Chooses between the two failure messages by comparing the last pass's
                        // back-side attempt count with the number of views.
                        if (_nbAttempts >= _truthPoints.Count)
                        {
                            // We perfomed all measurement attempts, and we have failed to find
                            // all tooling balls.  We are done.  
                            returnCode = (int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED; 
                            message = GetLocalStr("FailedToMeasureTB");                          
                            EndMCMError(returnCode, message);
                        }
                        else
                        {
                            returnCode = (int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED;
                            // The failure text is formatted with a confidence of 0.0, since the
                            // evaluation produced no accepted result.
                            message = string.Format(GetLocalStr(_validateConfidence ? "MCMCalidationFailed" : "FailedMCM"), 0.0);
                            EndMCMError(returnCode, message);
                        }                        
                    }
                }
                
            } 
            catch (Exception ex)
            {
                // Any exception during measuring or evaluation ends the action as failed, with the
                // exception message in the done event.
                EndMCMError((int)ClrError.ERROR_CALIBRATION_RELATIVE_MCM_FAILED, ex.Message);
            }
            finally
            {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method; running this on every exit keeps a later run from receiving
                // duplicate events.
                _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure>>(OnMeasuredToolingBall);
                //unsubscribe to not get smart head notification
                _controller.OnConfiguration -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrConfiguration>>(OnConfiguration);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }
        }

        /// <summary>
        /// Solves compensation parameters from the merged measurements, scores a confidence and
        /// writes log files. It returns true, fills finalCompensation with the solved mapping and
        /// returns the control points only when the confidence is strictly above
        /// requiredCalibrationConfidence; otherwise controlPts is null, while confidence can still
        /// hold the computed score.
        /// </summary>
        public static bool EvaluateRelativeMCM(
            Comm.Session session, TMapper tmOriginal, List<CalDriveFile> UnCompMeasurements, CfgCompensation finalCompensation, bool validateConfidence, double requiredCalibrationConfidence,
            out List<CalibrationRelativeMCMControlPt> controlPts,
            out double confidence
            )
        {
            bool success = false;
            controlPts = null;
            confidence = 0;
            //How well do they fit?
            CalibrationSolverRelativeMCM solver = new CalibrationSolverRelativeMCM(UnCompMeasurements);  //2.2.100
            // Two parameter sets are built from the same inputs: the first is solved, and the
            // second keeps the starting values and supplies the original size effects for
            // comparison.
            CalibrationRelativeMCMParameters parameters = new CalibrationRelativeMCMParameters(tmOriginal, UnCompMeasurements);
            CalibrationRelativeMCMParameters parameters2 = new CalibrationRelativeMCMParameters(tmOriginal, UnCompMeasurements);
            // Every parameter is fixed first; the listed ones are then freed only in calibration,
            // so in validation nothing is solved.
            for (int i = 0; i < parameters.SolvingParameters.Count; i++)
            {
                parameters.SolvingParameters[i].ToBeSolved = false;
            }
            parameters.SolvingParameters["Solve_A1"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_A2"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_A3"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_D1"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Ax"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Ay"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_X0"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Y0"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Az_AzC"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Az_AzS"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Az_2AzC"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_Az_2AzS"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_El_ElS"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_El_ElC"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_El_2AzC"].ToBeSolved = !validateConfidence;
            parameters.SolvingParameters["Solve_El_2AzS"].ToBeSolved = !validateConfidence;

            parameters.SolvingParameters["Solve_C_Minus"].ToBeSolved = !validateConfidence;

            // Solve fills iters and metricList with each step's parameter and metric, and
            // historyStart with the starting metric; all three feed the delta log.
            List<SolvingParameter> iters = new List<SolvingParameter>();
            List<double> metricList = new List<double>();
            //feed the parameters to the solver, revised for new framework 2.2.100
            double historyStart = 0;
            success = solver.Solve(parameters, iters, metricList, out historyStart);
            if ( success)
            {
                TMapper tmFinal = new TMapper();
                // Converts the solver's result into a new mapper, leaving tmOriginal untouched for
                // before-and-after comparisons.
                solver.GetSolution( parameters, tmFinal);
                CfgCompensation cfgFinal = new CfgCompensation(
                    session.Version.MajorVersion,
                    session.Version.MinorVersion,
                    session.Version.Revision);
                tmFinal.ToCfgCompensation(cfgFinal);

                CfgCompensation startup = new CfgCompensation(
                    session.Version.MajorVersion,
                    session.Version.MinorVersion,
                    session.Version.Revision);
                tmOriginal.ToCfgCompensation(startup);

                AsiPoint3DCollection deltas = new AsiPoint3DCollection();

                MList<AzElRange> aers = new MList<AzElRange>();
                MList<double> temps = new MList<double>();
                MList<double> confidences = new MList<double>();
                AsiPoint3DCollection cogNominalFS = new AsiPoint3DCollection();
                AsiPoint3DCollection cogNominalBS = new AsiPoint3DCollection();
                AsiPoint3DCollection sizeEffectFS = new AsiPoint3DCollection();
                AsiPoint3DCollection sizeEffectBS = new AsiPoint3DCollection();

                AsiPoint3DCollection beforeSest = new AsiPoint3DCollection();
                AsiPoint3DCollection afterSest = new AsiPoint3DCollection();
                AsiPoint3DCollection beforeRest = new AsiPoint3DCollection();
                AsiPoint3DCollection afterRest = new AsiPoint3DCollection();

                AsiPoint3DCollection cogActual1FS = new AsiPoint3DCollection();
                AsiPoint3DCollection cogActual1BS = new AsiPoint3DCollection();
                AsiPoint3DCollection cogActual2FS = new AsiPoint3DCollection();
                AsiPoint3DCollection cogActual2BS = new AsiPoint3DCollection();

                AsiPoint3DCollection nominalBS = new AsiPoint3DCollection();
                AsiPoint3DCollection sizeEffectFSBS = new AsiPoint3DCollection();
                AsiPoint3DCollection sizeEffectOrigFS = new AsiPoint3DCollection();
                AsiPoint3DCollection sizeEffectBSFS = new AsiPoint3DCollection();
                AsiPoint3DCollection sizeEffectOrigBS = new AsiPoint3DCollection();
                AsiPoint3DCollection computedOrigBS = new AsiPoint3DCollection();
                //2.2.101.8 additional statistics

                foreach ( CalibrationRelativeMCMControlPt pt in solver.ControlPts)
                {
                    //big point we have measured
                    AsiPoint3D nominal = pt.UnComp.PointNom;
                    // Each control point is evaluated on copies, once with the solved mapper and
                    // once with the original one, so the stored uncompensated measurement is never
                    // altered.
                    CalDriveFileMeasurement pt1 = new CalDriveFileMeasurement(pt.UnComp);
                    pt1.Calibrate( true, tmFinal);
                    AsiPoint3D computed = pt1.Point;

                    CalDriveFileMeasurement pt2 = new CalDriveFileMeasurement(pt.UnComp);
                    pt2.Calibrate(true, tmOriginal);
                    AsiPoint3D computedS = pt2.Point;

                    // Nominal centres and actual centres per side; the actual centres come from
                    // both the solved and the original parameter sets.
                    AsiPoint3D cogNS = pt.GetCogNominal( true, false);
                    AsiPoint3D cogNB = pt.GetCogNominal( false, true);
                    AsiPoint3D sizeeffectS = pt.GetCogActual( parameters, true, false);
                    AsiPoint3D sizeeffectB = pt.GetCogActual( parameters, false, true);

                    AsiPoint3D sizeeffectSorig = pt.GetCogActual( parameters2, true, false);
                    AsiPoint3D sizeeffectBorig = pt.GetCogActual( parameters2, false, true);

                    deltas.Add(nominal);
                    beforeRest.Add(computed);
                    beforeSest.Add(computedS);
                    aers.Add(pt.UnComp.AER.Clone() as AzElRange);
                    temps.Add(pt.UnComp.Temperature);
                    confidences.Add(pt.UnComp.Confidence);
                    // The side split feeds the confidence comparisons below; front points also
                    // collect the original-mapper result in cogActual1BS.
                    if (pt1.FrontSite)
                    {
                        cogNominalFS.Add(cogNS);
                        sizeEffectFS.Add(sizeeffectS);
                        cogActual1FS.Add(computed);
                        cogActual2FS.Add(nominal);
                        sizeEffectOrigFS.Add(sizeeffectSorig);
                        cogActual1BS.Add(computedS);
                    }
                    else
                    {
                        cogNominalBS.Add(cogNB);
                        sizeEffectBS.Add(sizeeffectB);
                        cogActual2BS.Add(computed);
                        nominalBS.Add(nominal);
                        sizeEffectOrigBS.Add(sizeeffectBorig);
                        computedOrigBS.Add(computedS);
                    }

                    //now additional info for front-to-back post commit 2.2.101.8
                    if ( pt1.FrontSite)
                    {
                        // Front points paired with a back partner add the front results to
                        // afterRest and afterSest and the partner's result under both mappers, for
                        // the front-to-back confidence.
                        CalDriveFileMeasurement tball2 = pt.Partner;
                        if ( tball2 != null)
                        {
                            afterRest.Add( computed);
                            afterSest.Add( computedS);

                            CalDriveFileMeasurement pt4 = new CalDriveFileMeasurement(tball2);
                            pt4.Calibrate( true, tmFinal);
                            sizeEffectBSFS.Add( pt4.Point);
                            CalDriveFileMeasurement pt3 = new CalDriveFileMeasurement(tball2);
                            pt3.Calibrate( true, tmOriginal);
                            sizeEffectFSBS.Add( pt3.Point);
                        }
                    }
                }

                //Compute confidence and report it if small enough
                double conf1 = CalibrationSolverRelativeMCM.ComputeConfidence(cogNominalFS, sizeEffectOrigFS, cogActual2FS, cogActual1BS);

                // Back-side score computed with the original parameters; it is only written to the
                // log.
                double conf2 = CalibrationSolverRelativeMCM.ComputeConfidence(cogNominalBS, sizeEffectOrigBS, nominalBS, computedOrigBS);

                // Front-to-back score computed with the original mapper; it is only written to the
                // log.
                double confFSBS = CalibrationSolverRelativeMCM.ComputeConfidenceFSBS( afterSest, sizeEffectFSBS);
               
                confidence = conf1;
                controlPts = solver.ControlPts;
                success = true;
                //For debugging, I want to be able to view the points when confidence is deemed insufficient for mass production
                //for example for an initial measurement using an artifact with marginal 
                controlPts = null;
                success = false;
                // The returned confidence uses the size effects from the solved parameters and the
                // front-side points mapped with the solved compensation.
                double conf1BS = CalibrationSolverRelativeMCM.ComputeConfidence(cogNominalFS, sizeEffectFS, cogActual2FS, cogActual1FS);
                double conf2FS = CalibrationSolverRelativeMCM.ComputeConfidence(cogNominalBS, sizeEffectBS, nominalBS, cogActual2BS);
                double confFSBS2 = CalibrationSolverRelativeMCM.ComputeConfidenceFSBS( afterRest, sizeEffectBSFS);
                confidence = conf1BS;

                // The log folder name carries the current time to the millisecond and ends with C
                // for calibration or V for validation.
                DateTime dt = DateTime.Now;
                string path = string.Format(@"C:\CLR\log\RMCM{7}-{0}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}-{6}", 
                    dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond, validateConfidence ? "V" : "C");
                // Errors while logging are swallowed by the empty catch, so a failed write never
                // changes the result.
                try
                {
                    Directory.CreateDirectory(path);
                    string pathOriginalParameters = path + "\\OriginalParameters.txt";
                    string pathFinalParameters = path + "\\FinalParameters.txt";
                    string pathDeltaParameters = path + "\\DeltaParameters.txt";
                    string pathObservations = path + "\\Observations.txt";
                    tmOriginal.WriteEmbParamFile( pathOriginalParameters);
                    StreamWriter sw = null;
                    // Only calibration writes the final parameters and the delta table: one row
                    // per solved parameter, then the starting RMS and one row per solver step,
                    // then the six confidence values.
                    if (!validateConfidence)
                    {
                        tmFinal.WriteEmbParamFile(pathFinalParameters);
                        sw = new StreamWriter( pathDeltaParameters);
                        sw.WriteLine("Parameter\tStart\tComputeValue\tDelta\tMetric");
                        foreach ( SolvingParameter item in parameters.SolvingParameters)
                        {
                            if ( item.ToBeSolved)
                                sw.WriteLine( string.Format( CultureInfo.InvariantCulture, "{0}\t{1:F12}\t{2:F12}\t{3:F12}\t{4:F12}", item, item.BeginningValue, item.ComputedValue, item.ComputedValue - item.BeginningValue, item.Metric));
                        }
                        sw.WriteLine( "Order\tRMS");
                        sw.WriteLine( string.Format( CultureInfo.InvariantCulture, "Original\t{0:F12}", historyStart));
                        for (int i = 0; i < iters.Count; i++)
                        {
                            sw.WriteLine( string.Format( CultureInfo.InvariantCulture, "{0}\t{1:F12}", iters[i], metricList[i]));
                        }
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "OriginalConfidence\t{0:F3}", conf1));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Confidence\t{0:F3}", confidence));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "OriginalConfidenceBack\t{0:F3}", conf2));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "ConfidenceBack\t{0:F3}", conf2FS));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "OriginalConfidenceFSBS\t{0:F3}", confFSBS));
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "ConfidenceFSBS\t{0:F3}", confFSBS2));
                        sw.Close();
                    }
                    // The observations file gets one row per control point in both modes.
                    sw = new StreamWriter(pathObservations);
                    sw.WriteLine("View\tPt\tPtID\tRangeRaw(m)\tAzRaw(rad)\tElRaw(rad)\tRangeComp(m)\tAzComp(rad)\tElComp(rad)\tRangeTruth(m)\tAzTruth(rad)\tElTruth(rad)\tRangeDelta(m)\tAzDelta(rad)\tElDelta(rad)\tXRaw(m)\tYRaw(m)\tZRaw(m)\tXComp(m)\tYComp(m)\tZComp(m)\tXTruth(m)\tYTruth(m)\tZTruth(m)\tXDelta(m)\tYDelta(m)\tZDelta(m)\tTemperature(F)\tConfidence(dB)");
                    for (int i = 0; i < beforeRest.Count; i++)
                    {
                        //Identify the sideAandB (this takes too long)
                        CalibrationRelativeMCMControlPt cp = solver.ControlPts[i];
                        // View and point numbers are 1-based and found by a linear Contains search
                        // over all views; they stay 0 with an empty ID when no view holds the
                        // measurement.
                        int view = 0, pt = 0;
                        string toolingBallID = "";
                        for (int index = 0; index < UnCompMeasurements.Count; index ++)
                        {
                            CalDriveFile df = UnCompMeasurements[index];
                            if ( df.Measurements.Contains(cp.UnComp))
                            {
                                view = index + 1;
                                pt = df.Measurements.IndexOf(cp.UnComp) + 1;
                                toolingBallID = cp.UnComp.TargetName;
                                break;
                            }
                        }
                        // Following the header, Raw columns come from the measured AER, Comp
                        // columns from the point mapped with the solved compensation, Truth
                        // columns from the nominal, and the deltas are Comp minus Truth in both
                        // AER and XYZ.
                        AsiPoint3D candidate = deltas[i];
                        AsiPoint3D truth = aers[i].ToAsiPoint3D();
                        AsiPoint3D truth2 = beforeRest[i];
                        AzElRange cAER = new AzElRange(candidate);
                        AzElRange tAER = aers[i];
                        AzElRange t2AER = new AzElRange(truth2);
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "{26}\t{27}\t{28}\t{0:F12}\t{1:F12}\t{2:F12}\t{3:F12}\t{4:F12}\t{5:F12}\t{6:F12}\t{7:F12}\t{8:F12}\t{9:F12}\t{10:F12}\t{11:F12}\t{12:F12}\t{13:F12}\t{14:F12}\t{15:F12}\t{16:F12}\t{17:F12}\t{18:F12}\t{19:F12}\t{20:F12}\t{21:F12}\t{22:F12}\t{23:F12}\t{24:F12}\t{25:F12}",
                            tAER.Range, tAER.Az, tAER.El, //Original
                            t2AER.Range, t2AER.Az, t2AER.El, //computed
                            cAER.Range, cAER.Az, cAER.El,  //truth
                            t2AER.Range - cAER.Range, t2AER.Az - cAER.Az, t2AER.El - cAER.El,
                            truth.X, truth.Y, truth.Z,  //XYZ Original
                            truth2.X, truth2.Y, truth2.Z,  //Computed
                            candidate.X, candidate.Y, candidate.Z, //truth
                            truth2.X - candidate.X, truth2.Y - candidate.Y, truth2.Z - candidate.Z,
                            temps[i], confidences[i],
                            view, pt, toolingBallID));
                    }
                    sw.Close();
                }
                catch (Exception)
                {
                }

                // The test is strict; only when it passes is the solved mapping written into the
                // caller's finalCompensation, so a failed evaluation leaves that object unchanged.
                if (confidence > requiredCalibrationConfidence)
                {
                    tmFinal.ToCfgCompensation(finalCompensation);
                    controlPts = solver.ControlPts;
                    success = true;
                }
            } 
            return success;
        }

        /// <summary>
        /// Progress events always carry the current label and ERROR_OK; failures are reported only
        /// through done events.
        /// </summary>
        private void SendStatus(string str)
        {
            RelativeMCMCalibrationProgressActionData actionData =
                new RelativeMCMCalibrationProgressActionData(_sLabel, str, ClrError.ERROR_OK, String.Empty);

            FireEventProgress(actionData);
        }

        /// <summary>
        /// Fires the done event with both result grids, then clears the flag so no further work
        /// runs.
        /// </summary>
        private void CompleteMCM( 
            MList<MList<AzElRangeQuality>> frontside, 
            MList<MList<AzElRangeQuality>> backside, double confidence)
        {
            RelativeMCMCalibrationActionData ad = new RelativeMCMCalibrationActionData(
                _sLabel, frontside, backside, confidence, ClrError.ERROR_OK, String.Empty);

            FireEventDone(ad);
            _bKeepExecuting = false;
        }

        /// <summary>
        /// Fires the done event with empty grids, zero confidence and the given code cast to
        /// ClrError; the text may be null.
        /// </summary>
        private void EndMCMError(int n, string str)
        {
            RelativeMCMCalibrationActionData ad = new RelativeMCMCalibrationActionData(
                _sLabel, new MList<MList<AzElRangeQuality>>(), new MList<MList<AzElRangeQuality>>(), 0, (ClrError)n, str);

            FireEventDone(ad);
            // Clearing the flag is what makes the worker leave its loops after a failure, since
            // callers do not return right away.
            _bKeepExecuting = false;
        }

        /// <summary>
        /// Missing resource entries yield a placeholder text instead of null, so the string.Format
        /// calls on the result do not receive null.
        /// </summary>
        private string GetLocalStr(string strID)
        {
            string str = _resources.GetString(strID);

            if (str == null)
                return "<Missing String Table Entry>";

            return str;
        }
    }
}
