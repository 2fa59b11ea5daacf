/*
 * Measures holes for each pair of input points, one HoleAction at a time, on a worker thread.
 * BeginExecute checks the input and starts MeasureHoles. For each vector, MeasureHoles loads both
 * az/el/range points and the current settings into the action, runs it, and blocks until
 * csa_OnActionComplete reports progress and signals it to continue. When the loop ends,
 * EndMeasHoles raises OnTargetFinished with success or a failure count and clears the execution
 * flags. CancelExecution stops the loop and the current controller command, waits for the stop,
 * and then finishes with a cancel error.
 */
using System;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using System.Threading;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    public class HolePlaneTarget : ITarget
    {
        /// <summary>
        /// Created on first access to TargetDescriptor and shared by every instance.
        /// </summary>
        static HolePlaneDescriptor s_desc = null;

        /// <summary>
        /// These starting values equal the descriptor defaults, so a new instance behaves the same
        /// as one that has just been Reset.
        /// </summary>
        double _rDiameter = 0.0254;
        double _rClearanceZone = 0.005;
        int _nScanLines = HolePlaneDescriptor.DEFAULT_SCANLINES;
        double _rTolerance = 0.000254;
        int _nStacking = HolePlaneDescriptor.DEFAULT_STACKING;
        bool _bHoleSearch;
        bool _bRefinedSearch;

        InputGeometryVectorGroup _inputPoints;

        ClrController _controller;
        bool _bExecuting;
        Thread _threadWorker = null;
        /// <summary>
        /// Volatile because CancelExecution writes it on the caller's thread while the worker reads
        /// it between actions.
        /// </summary>
        volatile bool _bKeepExecuting = true;
        /// <summary>
        /// Set by csa_OnActionComplete. Being auto-reset, each Set releases exactly one WaitOne in
        /// the measurement loop.
        /// </summary>
        AutoResetEvent _eventContinue = new AutoResetEvent(false);
        /// <summary>
        /// The 1-based position of the vector being measured; progress reports use _nAt - 1 as the
        /// zero-based input index.
        /// </summary>
        int _nAt = 1;
        AutoResetEvent _eventStopped = new AutoResetEvent(false);
        int _nCurCmd;
        /// <summary>
        /// Counts the actions that reported an error in the current run; MeasureHoles resets it to
        /// zero at the start.
        /// </summary>
        int _nbFailures;

        public event EventHandler<TargetStatusEventArgs> OnTargetStatus = null;
        public event EventHandler<TargetOutputGeometry> OnTargetProgress = null;
        public event EventHandler<TargetOutputGeometry> OnTargetFinished = null;

        #region ITarget Members

        public ITargetDescriptor TargetDescriptor
        {
            get
            {
                if (s_desc == null)
                    s_desc = new HolePlaneDescriptor();
                return s_desc;
            }
        }

        public void BeginExecute(ClrController controller)
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            try
            {
                _bExecuting = true;
                // Re-armed here so that a flag cleared by an earlier finish or cancel does not
                // stop the new run at once.
                _bKeepExecuting = true;
                if (_inputPoints == null)
                    throw new Exception(Localizer.GetLocalStr("InvalidInput"));
                _controller = controller;
                // BeginExecute returns immediately; results arrive only through the status,
                // progress and finished events.
                _threadWorker = new Thread(MeasureHoles);
                _threadWorker.Start();
            }
            catch
            {
                // Runs only when starting fails, so IsExecuting is false again before the exception leaves.
                _bExecuting = false;
                throw;
            }
        }

        /// <summary>
        /// Turns one finished action into a progress report, then releases the waiting loop.
        /// Reporting happens before the Set, so _nAt still points at this vector. If the data is
        /// not LineActionData, a report with no vectors is still sent, so the loop never stalls on
        /// that case.
        /// </summary>
        void csa_OnActionComplete(object sender, ActionDataEventArgs e)
        {
            LineActionData lad = e.Data as LineActionData;
            VectorOutputGeometry vdg = new VectorOutputGeometry();
            if (lad != null)
            {
                // Success maps to 0 and anything else keeps the action's code; each nonzero code
                // adds one to the failure count.
                vdg.Error = (lad.ErrorCode != ClrError.Success) ? lad.ErrorCode : 0;
                vdg.ErrorString = lad.ErrorString;
                if (vdg.Error != 0)
                    _nbFailures++;
                AsiPoint3D pt1 = new AsiPoint3D(lad.X, lad.Y, lad.Z);
                AsiPoint3D pt2 = new AsiPoint3D(lad.X2, lad.Y2, lad.Z2);
                vdg.Vectors.Add(new AzElRangeVectorQuality(new AzElRange(pt1), new AzElRange(pt2), lad.Quality));
            }
            vdg.InputIndex = _nAt - 1;
            SendProgressData(vdg);
            _eventContinue.Set();
        }

        void MeasureHoles()
        {
            // One HoleAction is reused for every vector; its completion handler is attached for
            // the whole run and detached in the finally block.
            HoleAction csa = new HoleAction();
            csa.OnActionComplete += new EventHandler<ActionDataEventArgs>(csa_OnActionComplete);
            try
            {
                _nAt = 1;
                _nbFailures = 0;
                foreach (AzElRangeVector pt in _inputPoints.Vectors)
                {
                    // Checked only between vectors. An action already running is stopped by
                    // CancelExecution through the controller. This return skips EndMeasHoles
                    // because CancelExecution calls it itself.
                    if (_bKeepExecuting == false) // must stop if the application was closed
                        return;
                    AzElRange azr1 = pt.Point;
                    AzElRange azr2 = pt.Point2;
                        
                    csa.Azimuth1 = azr1.Az;
                    csa.Elevation1 = azr1.El;
                    csa.Range1 = azr1.Range;
                    csa.Azimuth2 = azr2.Az;
                    csa.Elevation2 = azr2.El;
                    csa.Range2 = azr2.Range;
                    csa.IsHolePlane = false; 
                    // The setting is a diameter but the action takes a radius, so 0.0254 becomes
                    // 0.0127.
                    csa.Radius = _rDiameter / 2;
                    csa.Stacking = _nStacking;
                    csa.ClearanceZone = _rClearanceZone;
                    csa.ScanLines = _nScanLines;
                    csa.Tolerance = _rTolerance;
                    csa.HoleSearch = _bHoleSearch;
                    csa.RefinedSearch = _bRefinedSearch;
                    SendStatus(string.Format(Localizer.GetLocalStr("ExecExampleN"), _nAt, _inputPoints.Vectors.Count));
                    csa.Execute(_controller);
                    // Waits with no timeout; if the action never raises OnActionComplete, the
                    // worker stays blocked here.
                    _eventContinue.WaitOne();
                    _nAt++;
                }
                SendStatus(string.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Vectors.Count));
                // A single failed action makes the whole run end with GeneralSWErrorException,
                // even though every result was already sent as progress.
                if (_nbFailures == 0)
                    EndMeasHoles(0, null);
                else EndMeasHoles((int)ClrError.GeneralSWErrorException,
                    string.Format(Localizer.GetLocalStr("HoleFailures"), _nbFailures));
            }
            catch (Exception ex)
            {
                EndMeasHoles((int)ClrError.GeneralSWErrorException, ex.Message);
            }
            finally { csa.OnActionComplete -= new EventHandler<ActionDataEventArgs>(csa_OnActionComplete); }
        }

        /// <summary>
        /// n is an error code, with 0 meaning success. When str is null, the message is looked up
        /// from the code. The flags are cleared even when nobody is subscribed, so IsExecuting is
        /// false afterwards.
        /// </summary>
        private void EndMeasHoles(int n, string str)
        {
            if (OnTargetFinished != null)
            {
                TargetOutputGeometry tog = new TargetOutputGeometry();
                tog.Error = (ClrError)n;
                if (str == null)
                    tog.ErrorString = n == 0 ? ClrController.ErrorLookup(ClrError.Success) : ClrController.ErrorLookup((ClrError)n);
                else
                    tog.ErrorString = str;
                OnTargetFinished(this, tog);
            }
            _bExecuting = false;
            _bKeepExecuting = false;
        }

        public bool IsExecuting
        {
            get { return _bExecuting; }
        }

        public void CancelExecution()
        {
            if (!_bExecuting)
                return;
            try
            {
                _bKeepExecuting = false; // stop iterations
                                         // stop current command
                _controller.OnStop += new EventHandler<ClrEventArgs>(OnClrStop);
                _controller.Stop(_nCurCmd);  // stop the current execution
                // Waits up to 120 seconds; after a timeout it carries on and still reports the
                // cancel.
                _eventStopped.WaitOne(TimeSpan.FromSeconds(120), true);
                EndMeasHoles((int)ClrError.GeneralSWErrorException, Localizer.GetLocalStr("UserCancelled"));
            }
            finally
            {
                // Runs even if Stop throws, so the handler is always detached and IsExecuting is
                // cleared.
                _controller.OnStop -= new EventHandler<ClrEventArgs>(OnClrStop);
                _bExecuting = false;
            }
        }

        private void OnClrStop(object sender, ClrEventArgs e)
        {
            _eventStopped.Set();
        }

        /// <summary>
        /// Restores every setting by passing each descriptor default through SetSettingValue.
        /// </summary>
        public void Reset()
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            foreach (SettingDescriptor sd in TargetDescriptor.Settings)
                SetSettingValue(sd.Name, sd.DefaultValue);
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
                if (value != null)
                {
                    // Accepts InputGeometryVectorGroup or any subclass; a null value clears the
                    // input, which makes BeginExecute throw later.
                    if (!typeof(InputGeometryVectorGroup).IsAssignableFrom(value.GetType()))
                        throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryTypeGeneral"));
                    _inputPoints = value as InputGeometryVectorGroup;
                }
                else _inputPoints = null;
            }
        }

        /// <summary>
        /// The casts unbox, so the value must be boxed as exactly that type; for example, an int 2
        /// passed for Diameter throws InvalidCastException. An unknown name throws an exception.
        /// </summary>
        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting)
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            switch (strName)
            {
                case ("Diameter"):
                    _rDiameter = (double)value;
                    break;
                case ("ClearanceZone"):
                    _rClearanceZone = (double)value;
                    break;
                case ("ScanLines"):
                    _nScanLines = (int)value;
                    break;
                case ("Tolerance"):
                    _rTolerance = (double)value;
                    break;
                case ("Stacking"):
                    _nStacking = (int)value;
                    break;
                case "HoleSearch":
                    _bHoleSearch = (bool)value;
                    break;
                case "RefinedSearch":
                    _bRefinedSearch = (bool)value;
                    break;
                default: throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        /// <summary>
        /// Unlike SetSettingValue, this has no execution guard, so settings can be read during a
        /// run.
        /// </summary>
        public object GetSettingValue(string strName)
        {
            switch (strName)
            {
                case ("Diameter"):
                    return _rDiameter;
                case ("ClearanceZone"):
                    return _rClearanceZone;
                case ("ScanLines"):
                    return _nScanLines;
                case ("Tolerance"):
                    return _rTolerance;
                case ("Stacking"):
                    return _nStacking;
                case "HoleSearch":
                    return _bHoleSearch;
                case "RefinedSearch":
                    return _bRefinedSearch;
                default: throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        #endregion

        /// <summary>
        /// Raises the event on the calling thread, which during a run is the worker thread.
        /// </summary>
        private void SendStatus(string str)
        {
            if (OnTargetStatus != null)
                OnTargetStatus(this, new TargetStatusEventArgs(str));
        }

        private void SendFinished(VectorOutputGeometry vod)
        {
            if (OnTargetFinished != null)
                OnTargetFinished(this, vod);
        }

        private void SendProgressData(VectorOutputGeometry vod)
        {
            if (OnTargetProgress != null)
                OnTargetProgress(this, vod);
        }
    }
}
