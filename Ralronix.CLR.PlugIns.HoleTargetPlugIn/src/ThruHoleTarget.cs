/*
 * Measures a series of holes by running one circle scan per input vector pair on a worker thread,
 * and reports status, per-hole progress and a final result through events. BeginExecute checks the
 * input and starts MeasureHoles. MeasureHoles configures and executes one shared CircleScanAction
 * per vector, then blocks on _eventContinue until csa_OnActionComplete has posted that hole's
 * output and signalled it. Settings, input geometry and the execution flags are shared between the
 * caller's thread and the worker, and setters refuse changes while _bExecuting is set.
 * EndMeasHoles raises the finish event and clears the flags, either at the end of the loop or from
 * CancelExecution.
 */
using System;
using System.Threading;
using Ralronix.CLR.Controller;
using Ralronix.CLR.PlugIns.HoleTargetPlugIn.Properties;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    public class ThruHoleTarget : ITarget
    {
        /// <summary>
        /// Static, so every instance shares the one descriptor that TargetDescriptor creates on
        /// first read.
        /// </summary>
        private static ThruHoleDescriptor s_desc;

        /// <summary>
        /// Keys matched by SetSettingValue and GetSettingValue; callers must pass these exact
        /// texts, so the stacking value is keyed as "Stacking".
        /// </summary>
        private const string DIAMETER_SETTING = "Diameter";
        private const string POINT_SPACING_SETTING = "PointSpacing";
        private const string OUTER_COVERAGE_SETTING = "OuterCoverage";
        private const string SCAN_QUALITY_THRESHOLD_SETTING = "ScanQualityThreshold";
        private const string LINE_COUNT_SETTING = "LineCount";
        private const string STAKING_SETTING = "Stacking";
        private const string DEPTH_SETTING = "Depth";
        private const string CHAMFER_EDGE_SETTING = "ChamferEdge";
        private const string HOLE_SEARCH_SETTING = "HoleSearch";
        private const string RETURN_POINTS_SETTING = "ReturnPoints";
        private const string REFLECTION_NOISE_FLOOR_SETTING = "ReflectionNoiseFloor";
        private const string LINES_ON_CYLINDER_SETTING = "LinesOnCylinder";
        private const string POINTS_ON_CYLINDER_SETTING = "PointsOnCylinder";

        /// <summary>
        /// Values in effect until SetSettingValue changes them; Reset replaces them with the
        /// descriptor's defaults.
        /// </summary>
        private double _rDiameter = .0254;
        private double _rPointSpacing = .000762;
        private double _rOuterCoverage = .00635;
        private double _rScanQualityThreshold = 30;
        private int _nLineCount = 20;
        private int _nStacking = 4;
        private double _rAllowedDepth= .0254;
        private double _rChamferEdge;
        private bool _bHoleSearch;
        private bool _bReturnPoints;
        private double _rReflectionNoiseFloor;
        private int _nLinesOnCylinder = 20;
        private int _nPointsOnCylinder = 40;

        private InputGeometryVectorGroup _inputPoints;

        private ClrController _controller;

        /// <summary>
        /// Set by BeginExecute and cleared by EndMeasHoles or CancelExecution; while set, every
        /// setter and Reset throws.
        /// </summary>
        private bool _bExecuting = false;
        /// <summary>
        /// Read by the worker before each hole; clearing it stops the loop only between holes,
        /// never during a scan.
        /// </summary>
        private bool _bKeepExecuting = true;

        private Thread _threadWorker;

        /// <summary>
        /// Auto-reset, so each Set from the completion handler releases exactly one WaitOne in
        /// MeasureHoles, pairing one signal with each Execute.
        /// </summary>
        private AutoResetEvent _eventContinue = new AutoResetEvent(false);
        /// <summary>
        /// 1-based number of the hole being scanned; outputs use _nAt - 1 as their InputIndex, so
        /// the first vector maps to index 0.
        /// </summary>
        private int _nAt = 1;

        /// <summary>
        /// Signalled by OnClrStop when the controller reports that it stopped; CancelExecution
        /// waits on it.
        /// </summary>
        AutoResetEvent _eventStopped = new AutoResetEvent(false);



        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;

        /// <summary>
        /// Passed to the controller's Stop; nothing in this class changes it from 0.
        /// </summary>
        private int _nCurCmd = 0;
        /// <summary>
        /// Counts failed scans in the current run; any nonzero count turns the final result into an
        /// error.
        /// </summary>
        private int _nbFailures = 0;

        #region ITarget Members

        public ITargetDescriptor TargetDescriptor
        {
            get
            {
                if (s_desc == null)
                {
                    s_desc = new ThruHoleDescriptor();
                }

                return s_desc;
            }
        }

        /// <summary>
        /// Starts the worker and returns at once. _bExecuting is cleared here only if starting
        /// fails, so IsExecuting and the "while executing" guards stay true while the worker
        /// runs.
        /// </summary>
        public void BeginExecute(ClrController controller)
        {
                // This check sits outside the try, so a rejected second call throws without the
                // catch clearing the flag of the run already in progress.
                if (_bExecuting)
                    throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
                try
                {
                _bExecuting = true;
                _bKeepExecuting = true;

                // Throwing inside the try lets the catch reset _bExecuting, so a failed start
                // leaves the target usable.
                if (_inputPoints == null)
                {
                    throw new Exception(Localizer.GetLocalStr("InvalidInput"));
                }

                _controller = controller;

                _threadWorker = new Thread(MeasureHoles);
                _threadWorker.Start();
            }
            catch
            {
                _bExecuting = false;
                throw;
            }
        }

        /// <summary>
        /// Runs once per executed scan. It converts the scan result into one vector output for the
        /// current input index and then releases the worker. Output is sent even when the data has
        /// an unexpected type, so every hole yields a progress event.
        /// </summary>
        void csa_OnActionComplete(object sender, ActionDataEventArgs e)
        {
            CircleScanActionData csad = e.Data as CircleScanActionData;

            VectorOutputGeometry vod = new VectorOutputGeometry();

            if (csad != null)
            {
                // NoError is mapped to Success, so consumers see Success for good scans and the
                // scan's own code otherwise.
                vod.Error = csad.ErrorCode != ClrError.NoError ? csad.ErrorCode : ClrError.Success;
                vod.ErrorString = csad.ErrorString;

                AsiPoint3D pnt = new AsiPoint3D(csad.X, csad.Y, csad.Z);
                AsiUnitVector3D dir = new AsiUnitVector3D(csad.I, csad.J, csad.K);

                // Second point lies Radius along the reported direction from the centre; for
                // example centre (0,0,0), direction (0,0,1) and radius 0.0127 give (0,0,0.0127).
                AsiPoint3D pnt2 = new AsiPoint3D(pnt.X + csad.I * csad.Radius, pnt.Y + csad.J * csad.Radius, pnt.Z + csad.K * csad.Radius);

                AzElRange ar = new AzElRange(pnt);
                AzElRange ar2 = new AzElRange(pnt2);

                double q = csad.Quality;

                // A failed scan still produces an output slot for its input index, but both points
                // are zeroed and quality is 0.
                if(vod.Error != ClrError.Success)
                {
                    _nbFailures++;


                    ar = new AzElRange(new AsiPoint3D());
                    ar2 = new AzElRange(new AsiPoint3D());
                    q = 0;
                }

                vod.Vectors.Add(new AzElRangeVectorQuality(ar, ar2, q));

                DiagnosticLog.Instance.Log("HoleTargetPlugIn::ThruHole Output {0} {1} {2} {3} {4} {5} {6}", ar.Az, ar.El, ar.Range, ar2.Az, ar2.El, ar2.Range, csad.Radius);

                // Raw scan points go out before the vector output, and only when ReturnPoints is
                // on and the scan had no error.
                if (_bReturnPoints && csad.ErrorCode == ClrError.NoError)
                {
                    PointOutputGeometry pog = new PointOutputGeometry(csad.ScanData);
                    pog.InputIndex = _nAt - 1;
                    SendProgressData(pog);
                }
            }

            vod.InputIndex = _nAt - 1;
            SendProgressData(vod);

            // Without this Set the worker's WaitOne would block forever, because that wait has no
            // timeout.
            _eventContinue.Set();
        }

        /// <summary>
        /// Reuses one CircleScanAction for all holes. The completion handler is attached for the
        /// whole run and detached in finally, even when the loop exits early or throws.
        /// </summary>
        private void MeasureHoles()
        {
            CircleScanAction csa = new CircleScanAction();
            csa.OnActionComplete += new EventHandler<ActionDataEventArgs>(csa_OnActionComplete);
            
            try
            {
                _nAt = 1;
                _nbFailures = 0;

                foreach (AzElRangeVector vector in _inputPoints.Vectors)
                {
                    // A cancelled run returns here without calling EndMeasHoles; CancelExecution
                    // reports the finish itself.
                    if (!_bKeepExecuting)
                    {
                        return;
                    }

                    AsiPoint3D p1 = vector.Point.ToAsiPoint3D();
                    AsiPoint3D p2 = vector.Point2.ToAsiPoint3D();

                    AsiVector3D v21 = new AsiVector3D(p1, p2);
                    AsiVector3D v01 = new AsiVector3D(new AsiPoint3D(), p1);

                    // The scan centre is the first point, and the direction is v21's raw
                    // components, copied before unitizing.
                    csa.X = p1.X;
                    csa.Y = p1.Y;
                    csa.Z = p1.Z;

                    csa.I = v21.I;
                    csa.J = v21.J;
                    csa.K = v21.K;

                    v21.UnitizeThis();
                    v01.UnitizeThis();

                    // Absolute cosine of the angle between the hole axis and the direction from
                    // the origin to p1. It is clamped to 1 because rounding can push it slightly
                    // above, and Math.Acos would then return NaN.
                    double dot = Math.Abs(v21.Dot(v01));

                    dot = dot > 1.0 ? 1.0 : dot;

                    // Usable depth projected across the line of sight: (depth − chamfer) ×
                    // sin(angle).
                    double vert = (_rAllowedDepth - _rChamferEdge) * Math.Sin(Math.Acos(dot));

                    // When the axis is exactly aligned (dot = 1), horz stays at MaxValue. Distance
                    // and spacing then become huge, and numberOfLines works out to 1.
                    double horz = Double.MaxValue;

                    if(dot < 1.0)
                    {
                        horz = Math.Tan(Math.Acos(dot)) * _rDiameter;
                    }

                    double distance = vert > horz ? vert : horz;

                    // Worked example with default settings at 60°: vert = 0.0254 × 0.866 ≈ 0.0220,
                    // horz = 1.732 × 0.0254 ≈ 0.0440, distance 0.0440, spacing ≈ 0.0022. The
                    // scanned width is (0.0127 + 0.00635) × 2 = 0.0381, giving 0.0381 / 0.0022 ≈
                    // 17.3, truncated to 17, plus 1 = 18 lines.
                    double spacing = distance / _nLinesOnCylinder;

                    int numberOfLines = (int)(((_rDiameter / 2 + _rOuterCoverage) * 2) / spacing) + 1;

                    csa.Radius = _rDiameter / 2;
                    // Spacing comes from the radius and PointsOnCylinder, for example 0.0127 / 40
                    // = 0.0003175 with the defaults.
                    csa.PointSpacing = _rDiameter / 2 / _nPointsOnCylinder;
                    csa.OuterCoverage = _rOuterCoverage;
                    csa.RequiredQuality = _rScanQualityThreshold;
                    csa.LineCount = numberOfLines;
                    csa.Stacking = _nStacking;
                    csa.AllowedDepth = _rAllowedDepth;
                    csa.ChamferEdge = _rChamferEdge;
                    csa.HoleSearch = _bHoleSearch;
                    csa.ReflectionNoiseFloor = _rReflectionNoiseFloor;

                    DiagnosticLog.Instance.Log("HoleTargetPlugIn::ThruHole Input {0} {1} {2} {3} {4} {5} {6}", vector.Point.Az, vector.Point.El, vector.Point.Range, vector.Point2.Az, vector.Point2.El, vector.Point2.Range, _rDiameter);
                   
                    // Status shows the 1-based hole number and the total count.
                    SendStatus(string.Format(Localizer.GetLocalStr("ExecExampleN"), _nAt, _inputPoints.Vectors.Count));
                  
                    csa.Execute(_controller);
                    // Blocks until csa_OnActionComplete signals, so only one scan is ever
                    // outstanding.
                    _eventContinue.WaitOne();
                    ++_nAt;
                }

                SendStatus(string.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Vectors.Count));

                // A null message makes EndMeasHoles look up the text for NoError; otherwise the
                // message carries the failure count.
                if (_nbFailures == 0)
                {
                    EndMeasHoles(0, null);
                }
                else
                {
                    EndMeasHoles((int)ClrError.GeneralSWErrorException, String.Format(Localizer.GetLocalStr("HoleFailures"), _nbFailures));
                }
            }
            catch (Exception e)
            {
                // Any exception in the loop, including one thrown by an event subscriber, ends the
                // run with GeneralSWErrorException and the exception's message.
                EndMeasHoles((int)ClrError.GeneralSWErrorException, e.Message);
            }
            finally
            {
                csa.OnActionComplete -= new EventHandler<ActionDataEventArgs>(csa_OnActionComplete);
            }
        }

        /// <summary>
        /// Raises the finish event with code n, using the controller's text for that code when no
        /// message is given. The flags are cleared after the event, so OnTargetFinished subscribers
        /// still see IsExecuting as true, and they are cleared even with no subscribers.
        /// </summary>
        private void EndMeasHoles(int n, string str)
        {
            if (OnTargetFinished != null)
            {
                TargetOutputGeometry tog = new TargetOutputGeometry();
                tog.Error = (ClrError)n;

                if (str == null)
                {
                    tog.ErrorString = n == 0 ? ClrController.ErrorLookup(ClrError.NoError) : ClrController.ErrorLookup((ClrError)n);
                }
                else
                {
                    tog.ErrorString = str;
                }

                OnTargetFinished(this, tog);
            }

            _bExecuting = false;
            _bKeepExecuting = false;
        }

        public bool IsExecuting
        {
            get { return _bExecuting; }
        }

        /// <summary>
        /// Runs on the caller's thread. It subscribes to OnStop before calling Stop, so a stop
        /// reported during the call is not missed. It then waits up to 120 seconds, continues
        /// whether or not the stop arrived, and reports the run as cancelled. The worker, once
        /// released, returns at its next between-holes check.
        /// </summary>
        public void CancelExecution()
        {
            if (!_bExecuting)
            {
                return;
            }

            try
            {
                _bKeepExecuting = false;
                _controller.OnStop += OnClrStop;
                _controller.Stop(_nCurCmd);

                _eventStopped.WaitOne(TimeSpan.FromSeconds(120), true);
                EndMeasHoles((int)ClrError.GeneralSWErrorException, Localizer.GetLocalStr("UserCancelled"));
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
        /// Applies each descriptor setting's default through SetSettingValue, so a descriptor name
        /// without a matching case throws.
        /// </summary>
        public void Reset()
        {
            if (_bExecuting)
            {
                throw new System.Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            }

            foreach (SettingDescriptor sd in TargetDescriptor.Settings)
            {
                SetSettingValue(sd.Name, sd.DefaultValue);
            }
        }

        public TargetInputGeometry InputGeometry
        {
            get { return _inputPoints; }
            // Null clears the input; any other value must be an InputGeometryVectorGroup or a
            // subtype, or it throws.
            set
            {
                if (_bExecuting)
                {
                    throw new System.Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
                }

                if (value != null)
                {
                    if (!typeof(InputGeometryVectorGroup).IsAssignableFrom(value.GetType()))
                    {
                        throw new System.Exception(Localizer.GetLocalStr("InvalidInputGeometryTypeGeneral"));
                    }
                    _inputPoints = value as InputGeometryVectorGroup;
                }
                else
                {
                    _inputPoints = null;
                }
            }
        }

        /// <summary>
        /// Each cast unboxes, so the value must be boxed as exactly double, int or bool as listed.
        /// A boxed int passed for Diameter, for example, throws InvalidCastException. Unknown names
        /// throw.
        /// </summary>
        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting)
            {
                throw new System.Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            }

            switch (strName)
            {
                case DIAMETER_SETTING:
                    _rDiameter = (double)value;
                    break;
                case POINT_SPACING_SETTING:
                    this._rPointSpacing = (double)value;
                    break;
                case OUTER_COVERAGE_SETTING:
                    _rOuterCoverage = (double)value;
                    break;
                case SCAN_QUALITY_THRESHOLD_SETTING:
                    _rScanQualityThreshold = (double)value;
                    break;
                case LINE_COUNT_SETTING:
                    _nLineCount = (int)value;
                    break;
                case STAKING_SETTING:
                    _nStacking = (int)value;
                    break;
                case DEPTH_SETTING:
                    _rAllowedDepth = (double)value;
                    break;
                case CHAMFER_EDGE_SETTING:
                    _rChamferEdge = (double)value;
                    break;
                case HOLE_SEARCH_SETTING:
                    _bHoleSearch = (bool)value;
                    break;
                case RETURN_POINTS_SETTING:
                    _bReturnPoints = (bool)value;
                    break;
                case REFLECTION_NOISE_FLOOR_SETTING:
                    _rReflectionNoiseFloor = (double)value;
                    break;
                case LINES_ON_CYLINDER_SETTING:
                    _nLinesOnCylinder = (int)value;
                    break;
                case POINTS_ON_CYLINDER_SETTING:
                    _nPointsOnCylinder = (int)value;
                    break;
                default:
                    throw new System.Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        /// <summary>
        /// Returns the value boxed as its field type, which mirrors what SetSettingValue expects;
        /// unknown names throw.
        /// </summary>
        public object GetSettingValue(string strName)
        {
            switch (strName)
            {
                case DIAMETER_SETTING:
                    return _rDiameter;
                case POINT_SPACING_SETTING:
                    return _rPointSpacing;
                case OUTER_COVERAGE_SETTING:
                    return _rOuterCoverage;
                case SCAN_QUALITY_THRESHOLD_SETTING:
                    return _rScanQualityThreshold;
                case LINE_COUNT_SETTING:
                    return _nLineCount;
                case STAKING_SETTING:
                    return _nStacking;
                case DEPTH_SETTING:
                    return _rAllowedDepth;
                case CHAMFER_EDGE_SETTING:
                    return _rChamferEdge;
                case HOLE_SEARCH_SETTING:
                    return _bHoleSearch;
                case RETURN_POINTS_SETTING:
                    return _bReturnPoints;
                case REFLECTION_NOISE_FLOOR_SETTING:
                    return _rReflectionNoiseFloor;
                case LINES_ON_CYLINDER_SETTING:
                    return _nLinesOnCylinder;
                case POINTS_ON_CYLINDER_SETTING:
                    return _nPointsOnCylinder;
                default:
                    throw new System.Exception(Localizer.GetLocalStr("UnknownProperty"));
            }
        }

        #endregion

        private void SendStatus(string str)
        {
            if (null != OnTargetStatus)
            {
                OnTargetStatus(this, new TargetStatusEventArgs(str));
            }
        }

        private void SendFinished(VectorOutputGeometry vod)
        {
            if (OnTargetFinished != null)
            {
                OnTargetFinished(this, vod);
            }
        }

        /// <summary>
        /// Raised on whichever thread calls it, which is the scan completion handler's thread
        /// during a run.
        /// </summary>
        private void SendProgressData(TargetOutputGeometry tog)
        {
            if (OnTargetProgress != null)
            {
                OnTargetProgress(this, tog);
            }
        }
    }
}
