/*
 * Runs one tape-tracking measurement on a ClrController and reports the measured points through
 * the base Action's progress and done events. Four AzElRange positions (off tape, on tape, start,
 * end) and the tolerance, tape size, spacing, chord height, B-spline count, intersection angle and
 * stacking settings are set through grid properties or SetParameters, then passed together to
 * TrackTape by Execute. Execute attaches three controller handlers and keeps the returned
 * transaction id. Scan data batches are collected and forwarded as progress, and the matching
 * track-tape completion, or any stop, detaches the handlers and fires one done event with all
 * collected points.
 */
using System;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class TrackTapeAction : Action
    {
        /// <summary>
        /// Transaction id returned by TrackTape, compared against the completion event's TransID;
        /// set to 0 once the action finishes.
        /// </summary>
        private int _tid;
        private ClrController _controller;

        /// <summary>
        /// Every point received since the last Execute, which creates a fresh list; the done event
        /// is given this whole list.
        /// </summary>
        private MList<AzElRangeQuality> _actionPoints;

        /// <summary>
        /// Has no initializer, so it is 0 until set; TrackTape receives it as the B-spline point
        /// count.
        /// </summary>
        private int _nNumBsplinePoint;
        private string _sLabel = "TrackTape";

        /// <summary>
        /// Each position is edited one coordinate at a time by the properties below and by
        /// SetParameters, then passed unchanged to TrackTape.
        /// </summary>
        private AzElRange _aerOffTape = new AzElRange();
        private AzElRange _aerOnTape = new AzElRange();
        private AzElRange _aerStart = new AzElRange();
        private AzElRange _aerEnd = new AzElRange();

        /// <summary>
        /// Defaults used until the properties or SetParameters replace them; SetParameters stores
        /// values already converted from user units by DisplayFormat.
        /// </summary>
        private double _rTolerance = 0.0002;
        private int _nStacking = 2;
        private double _rTapeWidth = 0.01;
        private double _rTapeThickness = 0.0001;
        private double _rMaxSpacing = 0.02;
        private double _rMinSpacing = 2.0;
        private double _rMaxChordHeight = 0.001;
        private double _rMinIntersectionAngle = 0.7853981633974483;

        public TrackTapeAction()
        {
        }

        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }
        /// <summary>
        /// Each coordinate property reads and writes the field inside its AzElRange directly, so
        /// the next Execute sees the change with no further copying.
        /// </summary>
        [Category("OffTape"), Description("The azimuth off tape value"), TypeConverter(typeof(AngleConverter))]
        public double AzOffTape
        {
            get { return _aerOffTape.Az; }
            set { _aerOffTape.Az = value; }
        }

        [Category("OffTape"), Description("The elevation off tape value"), TypeConverter(typeof(AngleConverter))]
        public double ElOffTape
        {
            get { return _aerOffTape.El; }
            set { _aerOffTape.El = value; }
        }

        [Category("OffTape"), Description("The range off tape value"), TypeConverter(typeof(LinearConverter))]
        public double RangeOffTape
        {
            get { return _aerOffTape.Range; }
            set { _aerOffTape.Range = value; }
        }

        [Category("OnTape"), Description("The azimuth on tape value"), TypeConverter(typeof(AngleConverter))]
        public double AzOnTape
        {
            get { return _aerOnTape.Az; }
            set { _aerOnTape.Az = value; }
        }

        [Category("OnTape"), Description("The elevation on tape value"), TypeConverter(typeof(AngleConverter))]
        public double ElOnTape
        {
            get { return _aerOnTape.El; }
            set { _aerOnTape.El = value; }
        }

        [Category("OnTape"), Description("The range on tape value"), TypeConverter(typeof(LinearConverter))]
        public double RangeOnTape
        {
            get { return _aerOnTape.Range; }
            set { _aerOnTape.Range = value; }
        }

        [Category("StartTape"), Description("The azimuth start tape value"), TypeConverter(typeof(AngleConverter))]
        public double AzStartTape
        {
            get { return _aerStart.Az; }
            set { _aerStart.Az = value; }
        }

        [Category("StartTape"), Description("The elevation start tape value"), TypeConverter(typeof(AngleConverter))]
        public double ElStartTape
        {
            get { return _aerStart.El; }
            set { _aerStart.El = value; }
        }

        [Category("StartTape"), Description("The range start tape value"), TypeConverter(typeof(LinearConverter))]
        public double RangeStartTape
        {
            get { return _aerStart.Range; }
            set { _aerStart.Range = value; }
        }

        /// <summary>
        /// These three properties read and write _aerEnd, the position given to TrackTape as its
        /// fourth point.
        /// </summary>
        [Category("EndTape"), Description("The azimuth start tape value"), TypeConverter(typeof(AngleConverter))]
        public double AzEndTape
        {
            get { return _aerEnd.Az; }
            set { _aerEnd.Az = value; }
        }

        [Category("EndTape"), Description("The elevation start tape value"), TypeConverter(typeof(AngleConverter))]
        public double ElEndTape
        {
            get { return _aerEnd.El; }
            set { _aerEnd.El = value; }
        }

        [Category("EndTape"), Description("The range start tape value"), TypeConverter(typeof(LinearConverter))]
        public double RangeEndTape
        {
            get { return _aerEnd.Range; }
            set { _aerEnd.Range = value; }
        }

        [Category("Parameters"), Description("Tolerance"), TypeConverter(typeof(LinearConverter))]
        public double Tolerance
        {
            get { return _rTolerance; }
            set { _rTolerance = value; }
        }

        [Category("Parameters"), Description("Tape width"), TypeConverter(typeof(LinearConverter))]
        public double TapeWidth
        {
            get { return _rTapeWidth; }
            set { _rTapeWidth = value; }
        }

        [Category("Parameters"), Description("Tape thickness"), TypeConverter(typeof(LinearConverter))]
        public double TapeThickness
        {
            get { return _rTapeThickness; }
            set { _rTapeThickness = value; }
        }

        [Category("Parameters"), Description("Maximum spacing"), TypeConverter(typeof(LinearConverter))]
        public double MaxSpacing
        {
            get { return _rMaxSpacing; }
            set { _rMaxSpacing = value; }
        }

        [Category("Parameters"), Description("Minimum spacing"), TypeConverter(typeof(LinearConverter))]
        public double MinSpacing
        {
            get { return _rMinSpacing; }
            set { _rMinSpacing = value; }
        }

        [Category("Parameters"), Description("Maximum chord height"), TypeConverter(typeof(LinearConverter))]
        public double MaxChordHeight
        {
            get { return _rMaxChordHeight; }
            set { _rMaxChordHeight = value; }
        }

        [Category("Parameters"), Description("Minimum intersection angle"), TypeConverter(typeof(AngleConverter))]
        public double MinIntersectionAngle
        {
            get { return _rMinIntersectionAngle; }
            set { _rMinIntersectionAngle = value; }
        }

        /// <summary>
        /// Parsed by SetParameters from substrs[21] as a plain integer, with no unit conversion.
        /// </summary>
        [Category("Parameters"), Description("Number of B spline point")]
        public int NumBsplinePoint
        {
            get { return _nNumBsplinePoint; }
            set { _nNumBsplinePoint = value; }
        }

        /// <summary>
        /// Parsed by SetParameters from substrs[15] as a plain integer, with no unit conversion.
        /// </summary>
        [Category("Parameters"), Description("The stacking value")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }

        /// <summary>
        /// Handlers are attached before the request is sent so that events raised for it are not
        /// missed.
        /// </summary>
        public override void Execute(ClrController controller)
        {
            _controller = controller;
            _actionPoints = new MList<AzElRangeQuality>();

            controller.OnScanData += new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            controller.OnTrackTapeDone += new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsTape, Comm.MeasureAuxTapeData>>>(controller_OnTrackTapeDone);

            // TrackTape takes the B-spline count between chord height and intersection angle, an
            // order that differs from the properties.
            _tid = _controller.TrackTape(_aerOffTape, _aerOnTape, _aerStart, _aerEnd, _rTolerance, _nStacking, _rTapeWidth, _rTapeThickness, _rMaxSpacing, _rMinSpacing, _rMaxChordHeight, _nNumBsplinePoint, _rMinIntersectionAngle);
            // A negative return is a ClrError code, so the request did not start: handlers are
            // removed again and done fires at once with the still-empty point list and the
            // looked-up error text.
            if (_tid < 0)
            {
                // Removing a newly created delegate works because C# delegates compare equal by
                // target and method.
                controller.OnScanData -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                controller.OnTrackTapeDone -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsTape, Comm.MeasureAuxTapeData>>>(controller_OnTrackTapeDone);
                ClrError code = (ClrError)_tid;
                ScanActionData e = new ScanActionData(Label, 0, _actionPoints, code, ClrController.ErrorLookup(code));
                FireEventDone(e);
            }
        }

        /// <summary>
        /// Completions for other transaction ids are ignored. On a match the id is cleared, the
        /// handlers are detached, and done fires with all collected points plus the controller's
        /// error code and string, whether tracking succeeded or failed.
        /// </summary>
        void controller_OnTrackTapeDone(object sender, ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsTape, Comm.MeasureAuxTapeData>> e)
        {
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrScanData>>(controller_OnScanData);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                    _controller.OnTrackTapeDone -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsTape, Comm.MeasureAuxTapeData>>>(controller_OnTrackTapeDone);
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
                _controller.OnTrackTapeDone -= new EventHandler<ClrEventArgsTxn<Comm.TxnClrMeasure<Comm.MeasureInputParmsTape, Comm.MeasureAuxTapeData>>>(controller_OnTrackTapeDone);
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
        /// Reads a fixed layout: [1] label; [2..4] off-tape, [5..7] on-tape, [8..10] start and
        /// [11..13] end, each as az, el, range; [14] tolerance; [15] stacking; [16] tape width;
        /// [17] tape thickness; [18] max spacing; [19] min spacing; [20] max chord height; [21]
        /// B-spline count; [22] min intersection angle. substrs[0] is not read.
        /// </summary>
        public override bool SetParameters(string[] substrs)
        {
            bool success = false;
            // With fewer than 23 entries it returns false and changes nothing; entries after index
            // 22 are ignored.
            if (substrs.Length >= 23)
            {
                success = true; // So we only fail on catch...
                try
                {
                    _sLabel = substrs[1];
                    // Angles go through UserUnitsToAngularUnits and ranges through
                    // UserUnitsToLinearUnits. Each position is written as soon as its three values
                    // parse, so a bad later entry leaves the earlier positions already updated.
                    double az = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[2]));
                    double el = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[3]));
                    double range = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[4]));

                    _aerOffTape.Az = az;
                    _aerOffTape.El = el;
                    _aerOffTape.Range = range;

                    az = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[5]));
                    el = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[6]));
                    range = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[7]));

                    _aerOnTape.Az = az;
                    _aerOnTape.El = el;
                    _aerOnTape.Range = range;

                    az = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[8]));
                    el = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[9]));
                    range = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[10]));

                    _aerStart.Az = az;
                    _aerStart.El = el;
                    _aerStart.Range = range;

                    az = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[11]));
                    el = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[12]));
                    range = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[13]));

                    _aerEnd.Az = az;
                    _aerEnd.El = el;
                    _aerEnd.Range = range;

                    // Every remaining length goes through linear conversion and the angle at index
                    // 22 through angular conversion.
                    _rTolerance = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[14]));

                    _nStacking = Convert.ToInt32(substrs[15]);
                    _rTapeWidth = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[16]));
                    _rTapeThickness = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[17]));
                    _rMaxSpacing = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[18]));
                    _rMinSpacing = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[19]));
                    _rMaxChordHeight = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[20]));
                    _nNumBsplinePoint = Convert.ToInt32(substrs[21]);
                    _rMinIntersectionAngle = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[22]));

                }
                catch (Exception)
                {
                    // Convert throws on text it cannot parse with the current culture, which
                    // becomes a false result. Fields assigned before the failing entry keep their
                    // new values.
                    success = false;
                }
            }
            return success;
        }
    }
}
