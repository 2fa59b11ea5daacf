/*
 * Runs a spiral scan on the controller and collects the returned points whose quality is above
 * RequiredQuality. Execute subscribes to scan data, scan done and stop, starts a fresh
 * _actionPoints list, calls MeasureSpiralScan and keeps the transaction id in _tid. Each scan-data
 * event filters its batch, appends the kept points to _actionPoints and reports just that batch
 * through FireEventProgress. The matching scan-done event, or any stop, detaches all three
 * handlers and reports the whole list through FireEventDone. A negative id from MeasureSpiralScan
 * is reported at once as an error with an empty list.
 */
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using System;
using System.ComponentModel;
using System.Linq;

namespace Ralronix.CLR.Controller
{
    public class SpiralScanAction : Action
    {
        public SpiralScanAction()
        {
        }

        #region Action Methods

        public override void Execute(ClrController controller)
        {
            // Stored so the handlers can detach from this controller when the scan ends.
            _controller = controller;
            controller.OnScanData += new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredSpiralScan);
            controller.OnScanDone += new EventHandler<ClrEventArgs>(controller_OnScanDone);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);

            // A new list is made on every run, so points from an earlier Execute never leak into
            // this result; the error path below reports it empty.
            _actionPoints = new MList<AzElRangeQuality>();

            _tid = _controller.MeasureSpiralScan(_rLineSpacing, _rPointSpacing, _rRadialOffset, _rStartAngle, _rTerminationRadius, _nStacking, _bDoppler);

            // Negative ids are ClrError codes. No scan events will follow, so all three handlers
            // are removed before reporting.
            if (_tid < 0)
            {
                controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredSpiralScan);
                controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);

                ClrError errId = (ClrError)_tid;
                ScanActionData sadata = new ScanActionData(Label, 0, _actionPoints, errId, ClrController.ErrorLookup(errId));
                FireEventDone(sadata);
            }
        }

        void controller_OnStop(object sender, ClrEventArgs e)
        {
            // Any stop ends the scan, with no _tid check. The points gathered so far are still
            // reported, marked CLR_ERROR_ACTION_STOPPED.
            _tid = 0;

            if (_controller != null)
            {
                _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredSpiralScan);
                _controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }

            ScanActionData sadata = new ScanActionData(Label, 0, _actionPoints, ClrError.CLR_ERROR_ACTION_STOPPED, ClrController.ErrorLookup(ClrError.CLR_ERROR_ACTION_STOPPED));
            FireEventDone(sadata);
        }

        void controller_OnMeasuredSpiralScan(object sender, ClrEventArgsTxn<TxnClrScanData> e)
        {
            // Handle partial data...
            if (e.Success == false)
                return;

            // Batches with no payload are skipped silently, like failed ones, so no progress event
            // is raised for them.
            if (e.Txn == null || e.Txn.ScanData == null)
                return;

            // Holds only this batch's kept points for the progress report, while _actionPoints
            // keeps the running total; each kept point is added to both.
            MList<AzElRangeQuality> prog = new MList<AzElRangeQuality>();

            // Scan-data events are not matched against _tid, so any batch arriving while
            // subscribed is taken into this scan.
            foreach (AzElRangeVectorQuality rvq in e.Txn.ScanData)
            {
                // The test is strict: with the default of 30.0, a point of quality exactly 30 is
                // dropped and one of 30.5 is kept.
                if (rvq.Quality > _rRequiredQuality)
                {
                    AzElRangeQuality hpq = new AzElRangeQuality(rvq.Point, rvq.Quality);

                    _actionPoints.Add(hpq);
                    prog.Add(hpq);
                }
            }

            ScanActionData sadata = new ScanActionData(Label, 0, prog, e.Error.ErrorCode, e.Error.ErrorString);
            FireEventProgress(sadata);
        }

        void controller_OnScanDone(object sender, ClrEventArgs e)
        {
            // Only the scan-done reply for this transaction completes the action; others are
            // ignored.
            if (_tid == e.TransID)
            {
                _tid = 0;

                if (_controller != null)
                {
                    _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredSpiralScan);
                    _controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                }

                ScanActionData sadata = new ScanActionData(Label, 0, _actionPoints, e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(sadata);
            }
        }

        // Method called when parsing user definition.

        public override bool SetParameters(string[] substrs)
        {
            bool ok = false;

            // Needs at least ten tokens. Token 1 is the label; tokens 2 to 6 are the angles (line
            // spacing, point spacing, radial offset, start angle, termination radius); 7 is
            // stacking, 8 is Doppler and 9 is required quality. Index 0 is not read. Everything is
            // parsed before any field is assigned, so one bad token returns false and leaves all
            // settings unchanged.
            if (substrs.Length >= 10)
            {
                ok = true;

                try
                {
                    double line = Convert.ToDouble(substrs[2]);
                    double spacing = Convert.ToDouble(substrs[3]);
                    double rad = Convert.ToDouble(substrs[4]);
                    double start = Convert.ToDouble(substrs[5]);
                    double term = Convert.ToDouble(substrs[6]);
                    double rq = Convert.ToDouble(substrs[9]);
                    int stack = Convert.ToInt32(substrs[7]);
                    // Convert.ToBoolean accepts "True" or "False" in any letter case; anything
                    // else throws and makes the call return false.
                    bool doppler = Convert.ToBoolean(substrs[8]);

                    _rLineSpacing = DisplayFormat.TheInstance.UserUnitsToAngularUnits(line);
                    _rPointSpacing = DisplayFormat.TheInstance.UserUnitsToAngularUnits(spacing);
                    _rRadialOffset = DisplayFormat.TheInstance.UserUnitsToAngularUnits(rad);
                    _rStartAngle = DisplayFormat.TheInstance.UserUnitsToAngularUnits(start);
                    _rTerminationRadius = DisplayFormat.TheInstance.UserUnitsToAngularUnits(term);
                    _nStacking = stack;
                    _bDoppler = doppler;
                    // Quality is stored as given; only the five angles go through the user-unit
                    // conversion.
                    _rRequiredQuality = rq;
                    _sLabel = substrs[1];
                }
                catch (Exception)
                {
                    ok = false;
                }

            }

            return ok;
        }

        #endregion Action Methods


        #region Properties

        [Category("Parameters"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Description("The angular spacing between each circular element")]
        public double LineSpacing
        {
            get { return _rLineSpacing; }
            set { _rLineSpacing = value; }
        }


        [Category("Parameters"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Description("The angular spacing between each point")]
        public double PointSpacing
        {
            get { return _rPointSpacing; }
            set { _rPointSpacing = value; }
        }


        [TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Category("Parameters"), Description("The angular offset from current point to start scan")]
        public double RadialOffset
        {
            get { return _rRadialOffset; }
            set { _rRadialOffset = value; }
        }


        [Category("Parameters"), Description("The angular offset from vertical to start scan"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double StartAngle
        {
            get { return _rStartAngle; }
            set { _rStartAngle = value; }
        }


        [Description("The angular value to terminate the scan"), Category("Parameters"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double TerminationRadius
        {
            get { return _rTerminationRadius; }
            set { _rTerminationRadius = value; }
        }


        [Category("Parameters"), Description("The stacking value")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }


        [Category("Parameters"), TypeConverter(typeof(Ralronix.CLR.Controller.BooleanConverter)), Description("Whether or not to use doppler during the scan")]
        public bool Doppler
        {
            get { return _bDoppler; }
            set { _bDoppler = value; }
        }


        [Category("Parameters"), Description("The required quality for returned points")]
        public double RequiredQuality
        {
            get { return _rRequiredQuality; }
            set { _rRequiredQuality = value; }
        }


        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        #endregion Properties


        #region Member variables

        // Transaction id of the pending scan.
        int _tid = 0;

        double _rStartAngle = 0.0;          // The start angle of scan, relative to vertical (0 radians) and clockwise.
        ClrController _controller = null;
        /// <summary>
        /// Null until Execute runs; the handlers that fill it are only attached after it is
        /// created.
        /// </summary>
        MList<AzElRangeQuality> _actionPoints = null;
        string _sLabel = "SpiralScan";
                            // Instance Parameters
        double _rLineSpacing = 30.0 * Math.PI / (180.0 * 60.0);
        /// <summary>
        /// These defaults, like the line spacing above, are arc-minutes converted to radians. 30
        /// arc-minutes is 30·π/10800 ≈ 0.00873 rad, 60 is about 0.01745 rad, and the 180 arc-minute
        /// termination radius is about 0.05236 rad.
        /// </summary>
        double _rPointSpacing = 60.0 * Math.PI / (180.0 * 60.0);
        double _rRadialOffset = 60.0 * Math.PI / (180.0 * 60.0);
        double _rTerminationRadius = 180.0 * Math.PI / (180.0 * 60.0);
        int _nStacking = 1;
        bool _bDoppler = true;
        double _rRequiredQuality = 30.0;        // The least quality for returned points...

        #endregion Member variables

    }
}
