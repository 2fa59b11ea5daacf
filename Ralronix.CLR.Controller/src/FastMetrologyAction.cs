/*
 * Runs one user-pattern metrology measurement on a ClrController and reports the measured points
 * through the base Action's progress and done events. Execute attaches three controller handlers,
 * sends the scan points with the stacking, points-per-segment and short-segment-length settings,
 * and keeps the returned transaction id. Scan data batches are collected and forwarded as
 * progress. Completion of the matching transaction, or any stop, detaches the handlers and fires
 * one done event with every collected point. The settings are read when Execute runs, so
 * SetParameters or the properties must set them beforehand.
 */
using System;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class FastMetrologyAction : Action
    {
        /// <summary>
        /// Transaction id returned by MeasureUserPatternMetrology, compared against the completion
        /// event's TransID; set to 0 once the action finishes.
        /// </summary>
        private int _tid;
        private ClrController _controller;

        /// <summary>
        /// Every point received since the last Execute, which creates a fresh list; the done event
        /// is given this whole list.
        /// </summary>
        private MList<AzElRangeQuality> _actionPoints;
        private string _sLabel = "FastMetrology";
        /// <summary>
        /// SetParameters clears and refills this same list instance, so a list assigned through
        /// ScanPoints is emptied and refilled in place.
        /// </summary>
        private MList<AzElRange> _scanPoints = new MList<AzElRange>();
        private int _nStacking = 1;
        private int _nPointsPerSegment = 10;
        /// <summary>
        /// Default short segment length; SetParameters replaces it with a value converted from user
        /// units by DisplayFormat.
        /// </summary>
        private double _rShortSegmentLength = 0.0005;

        public FastMetrologyAction()
        {
        }

        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        [Category("Parameters"), Description("The scan points")]
        public MList<AzElRange> ScanPoints
        {
            get { return _scanPoints; }
            set { _scanPoints = value; }
        }

        [Category("Parameters"), Description("The stacking value")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }

        [Category("Parameters"), Description("Points per segment")]
        public int PointsPerSegment
        {
            get { return _nPointsPerSegment; }
            set { _nPointsPerSegment = value; }
        }

        [Category("Parameters"), Description("Short segment length"), TypeConverter(typeof(LinearConverter))]
        public double ShortSegmentLength
        {
            get { return _rShortSegmentLength; }
            set { _rShortSegmentLength = value; }
        }

        /// <summary>
        /// Handlers are attached before the request is sent so that events raised for it are not
        /// missed. The scan points are copied into an array because the controller call takes
        /// AzElRange[].
        /// </summary>
        public override void Execute(ClrController controller)
        {
            _controller = controller;
            _actionPoints = new MList<AzElRangeQuality>();

            controller.OnScanData += new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            controller.OnUserPatternMetrologyDone += new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsPatternMetrology, Comm.MeasureAuxUserPatternMetrologyData>>>(controller_OnUserPatternMetrologyDone);

            AzElRange[] aer = new AzElRange[_scanPoints.Count];
            for (int i = 0; i < _scanPoints.Count; i++)
            {
                aer[i] = _scanPoints[i];
            }

            _tid = _controller.MeasureUserPatternMetrology(aer, _nStacking, _nPointsPerSegment, _rShortSegmentLength);
            // A negative return is a ClrError code, so the request did not start: handlers are
            // removed again and done fires at once with the still-empty point list and the
            // looked-up error text.
            if (_tid < 0)
            {
                // Removing a newly created delegate works because C# delegates compare equal by
                // target and method.
                controller.OnScanData -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                controller.OnUserPatternMetrologyDone -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsPatternMetrology, Comm.MeasureAuxUserPatternMetrologyData>>>(controller_OnUserPatternMetrologyDone);
                ClrError code = (ClrError)_tid;
                ScanActionData e = new ScanActionData(Label, 0, _actionPoints, code, ClrController.ErrorLookup(code));
                FireEventDone(e);
            }
        }

        /// <summary>
        /// Completions for other transaction ids are ignored. On a match the id is cleared, the
        /// handlers are detached, and done fires with all collected points plus the controller's
        /// error code and string, whether the measurement succeeded or failed.
        /// </summary>
        void controller_OnUserPatternMetrologyDone(object sender, ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsPatternMetrology, Comm.MeasureAuxUserPatternMetrologyData>> e)
        {
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                    _controller.OnUserPatternMetrologyDone -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsPatternMetrology, Comm.MeasureAuxUserPatternMetrologyData>>>(controller_OnUserPatternMetrologyDone);
                }

                ScanActionData sad = new ScanActionData(Label, 0, _actionPoints, e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(sad);
            }
        }

        /// <summary>
        /// Any stop ends the action, with no transaction check: handlers are detached and done
        /// fires with the points gathered so far and CLR_E_CLR_REQUEST_STOPPED.
        /// </summary>
        void controller_OnStop(object sender, ClrEventArgs e)
        {
            _tid = 0;
            if (_controller != null)
            {
                _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                _controller.OnUserPatternMetrologyDone -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsPatternMetrology, Comm.MeasureAuxUserPatternMetrologyData>>>(controller_OnUserPatternMetrologyDone);
            }

            ScanActionData sad = new ScanActionData(Label, 0, _actionPoints, ClrError.CLR_E_CLR_REQUEST_STOPPED, ClrController.ErrorLookup(ClrError.CLR_E_CLR_REQUEST_STOPPED));
            FireEventDone(sad);
        }

        /// <summary>
        /// Unsuccessful or empty events are skipped, and batches are taken without a transaction-id
        /// check. Each point goes into both the running total and a per-batch list, so progress
        /// reports only this batch while done later reports everything; both lists hold the same
        /// objects.
        /// </summary>
        void controller_OnScanData(object sender, ClrEventArgsTxn<Comm.TxnClrScanData> e)
        {
            if (!e.Success || e.Txn == null || e.Txn.ScanData == null) return;

            MList<AzElRangeQuality> actionDataPoints = new MList<AzElRangeQuality>();

            foreach (AzElRangeVectorQuality azr in e.Txn.ScanData)
            {
                AzElRangeQuality p = new AzElRangeQuality(azr.Point, azr.Quality);
                _actionPoints.Add(p);
                actionDataPoints.Add(p);
            }

            ScanActionData sad = new ScanActionData(this.Label, 0, actionDataPoints, e.Error.ErrorCode, e.Error.ErrorString);
            FireEventProgress(sad);
        }

        /// <summary>
        /// Reads substrs[1] as the label, [2] as stacking, [3] as points per segment, [4] as short
        /// segment length in user units, and from [5] on entries of the form "SCAN
        /// POINT,az,el,range"; substrs[0] is not read. Fewer than five entries returns false with
        /// nothing changed. Fields are assigned as they parse, so a failure partway leaves the
        /// earlier ones updated.
        /// </summary>
        public override bool SetParameters(string[] substrs)
        {
            bool success = false;
            if (substrs.Length >= 5)
            {
                success = true; // So we only fail on catch...
                try
                {
                    double d = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[4]));
                    _rShortSegmentLength = d;
                    _sLabel = substrs[1];
                    _nStacking = Convert.ToInt32(substrs[2]);
                    _nPointsPerSegment = Convert.ToInt32(substrs[3]);
                    _scanPoints.Clear();
                    // Walks from the last entry down to index 5 and stops at the first empty
                    // string met from the end, so points are stored in reverse input order: for
                    // entries "SCAN POINT,1,2,3" then "SCAN POINT,4,5,6" the list becomes (4,5,6),
                    // (1,2,3).
                    for (int i = substrs.Length - 1; i > 4; i--)
                    {
                        if (substrs[i] == "") break;
                        string s = substrs[i];
                        char[] sep = { ',' };
                        string[] substrs2 = s.Split(sep);
                        // Extra comma fields after the fourth are ignored; any other entry sets
                        // failure and stops, and points already added are kept.
                        if (substrs2.Length >= 4 && substrs2[0] == "SCAN POINT")
                        {
                            double az = Convert.ToDouble(substrs2[1]);
                            double el = Convert.ToDouble(substrs2[2]);
                            double r = Convert.ToDouble(substrs2[3]);
                            AzElRange aer = new AzElRange();
                            aer.Az = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
                            aer.El = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
                            aer.Range = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);
                            _scanPoints.Add(aer);
                        }
                        else
                        {
                            success = false;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            return success;
        }
    }
}
