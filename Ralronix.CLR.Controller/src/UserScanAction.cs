/*
 * Holds a user-defined set of scan lines, filled either through properties or by parsing a string
 * array in SetParameters, and runs them as one controller group. Execute subscribes to the
 * controller's scan events, opens a group, queues one ScanLine per line and closes the group.
 * Incoming scan points above the required quality are collected twice: per line, for a progress
 * event on each scan-done, and cumulatively, for the single Done event when the group completes. A
 * stop event or a send failure ends the action early with a Done event. IsMetrology selects
 * whether results keep vector data or are reduced to point and quality.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.Controller
{
    /// <summary>
    /// Performs a user defined scan, over any number of decimation / stacking levels.
    /// 
    /// The action has many progress steps, but sends only one Done event when finished.
    /// </summary>
    public class UserScanAction : Action
    {
        #region Private Properties

        /// <summary>
        /// Holds the group's transaction id, or a negative ClrError code when sending fails. It is
        /// set to 0 once the action has ended.
        /// </summary>
        private int _tid;
        private ClrController _controller;
        /// <summary>
        /// Points for the line in progress, emptied after each progress event.
        /// </summary>
        private MList<AzElRangeVectorQuality> _progressPoints;
        /// <summary>
        /// All accepted points of the run, reported in the Done event.
        /// </summary>
        private MList<AzElRangeVectorQuality> _actionPoints;
        private string _sLabel = "UserScan";
        /// <summary>
        /// Points must exceed this value; a point exactly equal to it is dropped.
        /// </summary>
        private double _rRequiredQuality = 30.0;
        private MList<UserScanLine> _scanLines = new MList<UserScanLine>();
        /// <summary>
        /// Counts completed lines. It is the line number in progress events and the count in Done
        /// events.
        /// </summary>
        private int _whichScanLine = 0;
        private bool _metrology = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public UserScanAction(bool metrology)
        {
            _metrology = metrology;
        }

        #endregion


        #region Properties

        /// <summary>
        /// The required quality for returned points
        /// </summary>
        [Description("The required quality for returned points")]
        [Category("Parameters")]
        public double RequiredQuality
        {
            set { _rRequiredQuality = value; }
            get { return _rRequiredQuality; }
        }

        /// <summary>
        /// The name for the results.
        /// </summary>
        [Description("The name for the results")]
        [Category("Parameters")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        /// <summary>
        /// The scan lines.
        /// </summary>
        [Description("The scan lines")]
        [Category("Parameters")]
        public MList<UserScanLine> ScanLines
        {
            get { return _scanLines; }
            set { _scanLines = value; }
        }

        /// <summary>
        /// True if a metrology scan, else a regular scan.
        /// </summary>
        [Description("True if a metrology scan, else a regular scan")]
        [Category("Parameters")]
        public bool IsMetrology
        {
            set { _metrology = value; }
            get { return _metrology; }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Execute the UserScan, performing a SINGLE SCAN of the lines defined.
        /// 
        /// </summary>
        public override void Execute(ClrController controller)
        {
            // Clears the per-run lists and the counter, so the instance can be executed again.
            _controller = controller;
            _actionPoints = new MList<AzElRangeVectorQuality>();
            _progressPoints = new MList<AzElRangeVectorQuality>();
            _whichScanLine = 0;
            // With no lines, Done fires at once with zero lines, an empty point list and no error,
            // and no events are subscribed.
            if (_scanLines.Count == 0)
            {
                ClrError err = ClrError.NoError;
                ActionData ad;
                if (IsMetrology)
                    ad = new MetrologyScanActionData(Label, 0,
                        new MList<AzElRangeVectorQuality>(), err, ClrController.ErrorLookup(err));
                else
                    ad = new ScanActionData(Label, 0, 
                        new MList<AzElRangeQuality>(), err, ClrController.ErrorLookup(err));

                FireEventDone(ad);
                return;
            }

            // connect to done event (measure done) on completion
            controller.OnScanData += new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
            controller.OnGroupDone += new EventHandler<ClrEventArgs>(controller_OnGroupDone);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            controller.OnScanDone += new EventHandler<ClrEventArgs>(controller_OnScanDone);

            // The handlers are attached before any request is sent.
            _tid = _controller.StartGroup();
            // Only a positive id from StartGroup leads to sending lines and closing the group.
            if (_tid > 0)
            {
                foreach (UserScanLine sl in _scanLines)
                {
                    _tid = _controller.ScanLine(sl.ConvertTo(_metrology));
                    if (_tid < 0)
                        break;
                }

                // EndGroup still runs so the group is closed, but a line error keeps its place.
                int endTid = _controller.EndGroup();
                if (_tid >= 0)
                    _tid = endTid;
            }
            if (_tid < 0)
            {
                // Removal with a newly built delegate works because delegate equality compares the
                // target object and the method.
                controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
                controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                // A negative transaction id is itself the error code reported in the Done data.
                ClrError err = (ClrError)_tid;
                ActionData ad;
                if (IsMetrology)
                    ad = new MetrologyScanActionData(Label, 0,
                        new MList<AzElRangeVectorQuality>(), err, ClrController.ErrorLookup(err));
                else
                    ad = new ScanActionData(Label, 0,
                        new MList<AzElRangeQuality>(), err, ClrController.ErrorLookup(err));

                FireEventDone(ad);
            }
        }

        /// <summary>
        /// Failed scan-done events add no progress and do not advance the line counter. The line
        /// number is reported before the increment, so the first line is reported as 0.
        /// </summary>
        private void controller_OnScanDone(object sender, ClrEventArgs e)
        {
            if (!e.Success)
                return;

            ActionData ad;
            if (IsMetrology)
                ad = new MetrologyScanActionData(Label, _whichScanLine, 
                    _progressPoints, e.Error.ErrorCode, e.Error.ErrorString);
            else
            {
                MList<AzElRangeQuality> list = new MList<AzElRangeQuality>();
                foreach (AzElRangeVectorQuality ev in _progressPoints)
                    list.Add(new AzElRangeQuality(ev.Point, ev.Quality));
                ad = new ScanActionData(Label, _whichScanLine,
                    list, e.Error.ErrorCode, e.Error.ErrorString);
            }
            FireEventProgress(ad);

            _progressPoints.Clear();
            _whichScanLine++;
        }

        /// <summary>
        /// Does not check a transaction id, so any stop event from this controller ends the action.
        /// It reports a user-stop error with no points.
        /// </summary>
        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            _tid = 0;
            if (_controller != null)
            {
                _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
                _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                _controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
            }
            ActionData ad;
            if (IsMetrology)
                ad = new MetrologyScanActionData(Label, _whichScanLine,
                    new MList<AzElRangeVectorQuality>(), ClrError.CLR_E_USER_STOP, ClrController.ErrorLookup(ClrError.CLR_E_USER_STOP));
            else
                ad = new ScanActionData(Label, _whichScanLine,
                    new MList<AzElRangeQuality>(), ClrError.CLR_E_USER_STOP, ClrController.ErrorLookup(ClrError.CLR_E_USER_STOP));
            FireEventDone(ad);
        }

        /// <summary>
        /// Accepts data from any transaction while subscribed. Points go to both the per-line and
        /// the cumulative lists.
        /// </summary>
        private void controller_OnMeasuredUserScan(object sender, ClrEventArgsTxn<TxnClrScanData> e)
        {
            if (!e.Success || e.Txn == null || e.Txn.ScanData == null)
            {
                return;
            }

            foreach (AzElRangeVectorQuality cp in e.Txn.ScanData)
            {
                // With the default of 30, a point of quality 30.0 is dropped and one of 30.5 is
                // kept.
                if (cp.Quality > _rRequiredQuality)
                {
                    _actionPoints.Add(cp);
                    _progressPoints.Add(cp);
                }
            }
        }

        /// <summary>
        /// Only the group id from EndGroup matches. Afterwards the handlers are removed and every
        /// accepted point is reported.
        /// </summary>
        private void controller_OnGroupDone(object sender, ClrEventArgs e)
        {
            if (_tid != e.TransID)
                return;

            _tid = 0;
            if (_controller != null)
            {
                _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
                _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                _controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
            }
            ActionData ad;
            if (IsMetrology)
                ad = new MetrologyScanActionData(Label, _whichScanLine,
                    _actionPoints, e.Error.ErrorCode, e.Error.ErrorString);
            else
            {
                MList<AzElRangeQuality> list = new MList<AzElRangeQuality>();
                foreach (AzElRangeVectorQuality ev in _actionPoints)
                    list.Add(new AzElRangeQuality(ev.Point, ev.Quality));
                ad = new ScanActionData(Label, _whichScanLine,
                    list, e.Error.ErrorCode, e.Error.ErrorString);
            }
            FireEventDone(ad);
        }

        /// <summary>
        /// Layout: index 1 is the label, 2 is the required quality, 3 is the metrology flag, and 4
        /// onward are scan lines. Index 0 is not read. Fewer than four entries returns false and
        /// changes nothing.
        /// </summary>
        override public bool SetParameters(string[] substrs)
        {
            bool ret = false;

            if (substrs.Length >= 4)
            {
                ret = true;
                try
                {
                    // The fields are assigned in order. If a later parse throws, the values
                    // already set are kept.
                    double r = Convert.ToDouble(substrs[2]);
                    _rRequiredQuality = r;
                    _sLabel = substrs[1];
                    _metrology = System.Convert.ToBoolean(substrs[3]);
                    _scanLines.Clear();

                    for (int i = substrs.Length - 1; i > 3; i--)
                    {
                        if (substrs[i] == "")
                            break;

                        string user = substrs[i];
                        string[] items = user.Split(new char[] { ',' });
                        // Expects the tag followed by az1, el1, range1, az2, el2, range2, spacing,
                        // stacking, decimation and Doppler. Any entries beyond the first 11 are
                        // ignored.
                        if (items.Length >= 11 && items[0] == "SCAN LINE")
                        {
                            double az1 = Convert.ToDouble(items[1]);
                            double el1 = Convert.ToDouble(items[2]);
                            double rg1 = Convert.ToDouble(items[3]);
                            double az2 = Convert.ToDouble(items[4]);
                            double el2 = Convert.ToDouble(items[5]);
                            double rg2 = Convert.ToDouble(items[6]);
                            double spacing = Convert.ToDouble(items[7]);
                            int stack = Convert.ToInt32(items[8]);
                            int dec = Convert.ToInt32(items[9]);
                            bool doppler = Convert.ToBoolean(items[10]);

                            UserScanLine line = new UserScanLine();
                            // Angles and ranges are converted from user display units before
                            // storage.
                            line.PointSpacing = DisplayFormat.TheInstance.UserUnitsToAngularUnits(spacing);
                            line.Azimuth1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az1);
                            line.Elevation1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el1);
                            line.Range1 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(rg1);
                            line.Azimuth2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az2);
                            line.Elevation2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el2);
                            line.Range2 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(rg2);
                            line.Stacking = stack;
                            line.Decimation = dec;
                            line.Doppler = doppler;
                            line.ReflectionNoiseFloor = 0.0;

                            _scanLines.Add(line);
                        }
                        else
                        {
                            // A malformed entry returns false, but lines parsed before it stay in
                            // _scanLines.
                            ret = false;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any conversion failure, such as a number that cannot be read in the current
                    // culture, returns false and keeps earlier assignments.
                    ret = false;
                }
            }

            return ret;
        }

        #endregion
    }

}
