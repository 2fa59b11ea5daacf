/*
 * Measures a surface-vector intersection between two azimuth, elevation and range positions and
 * reports it as a LineActionData with a first point that has a quality and a second point. Execute
 * subscribes to the measurement and stop events, then calls MeasureSVIntersection while a starting
 * flag is set under _replyLock. Replies that arrive before the transaction ID is known are
 * buffered rather than compared with an old ID. When the call returns, the ID is stored and the
 * flag cleared in one locked block, and the buffered replies are replayed through the normal
 * handler. The matching reply, a stop event, or a negative start result each remove both handlers
 * and fire one done result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
    public class SurfaceVectorIntersectAction : Action
    {
        private int _tid = 0;
        private string _sLabel = "SurfaceVectorIntersect";
        private double _rAzimuth1 = 0.0;
        private double _rElevation1 = 0.0;
        private double _rRange1 = 0.0;
        private double _rAzimuth2 = 0.0;
        private double _rElevation2 = 0.0;
        private double _rRange2 = 0.0;
        private double _rBoxDimension = 0.0;
        private int _nStacking = 0;
        private int _nNumPoints = 0;
        private ClrController _controller = null;
        /// <summary>
        /// Guards _bStarting and _earlyReplies, which both Execute and the measurement handler use.
        /// </summary>
        private readonly object _replyLock = new object();
        private bool _bStarting = false;
        /// <summary>
        /// Holds replies received while _bStarting is set, until the transaction ID is known.
        /// </summary>
        private List<ClrEventArgsTxn<TxnClrMeasure>> _earlyReplies = new List<ClrEventArgsTxn<TxnClrMeasure>>();

        public SurfaceVectorIntersectAction()
        {
        }

        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
       }

        [Category("Location"), Description("The first range value"), TypeConverter(typeof(LinearConverter))]
        public double Range1
        {
            get { return _rRange1; }
            set { _rRange1 = value; }
        }

        [Category("Location"), Description("The first azimuth value"), TypeConverter(typeof(AngleConverter))]
        public double Azimuth1
        {
            get { return _rAzimuth1; }
            set { _rAzimuth1 = value; }
        }

        [Category("Location"), Description("The first elevation value"), TypeConverter(typeof(AngleConverter))]
        public double Elevation1
        {
            get { return _rElevation1; }
            set { _rElevation1 = value; }
        }

        [Category("Location"), Description("The second range value"), TypeConverter(typeof(LinearConverter))]
        public double Range2
        {
            get { return _rRange2; }
            set { _rRange2 = value; }
        }

        [Category("Location"), Description("The second azimuth value"), TypeConverter(typeof(AngleConverter))]
        public double Azimuth2
        {
            get { return _rAzimuth2; }
            set { _rAzimuth2 = value; }
        }

        [Category("Location"), Description("The second elevation value"), TypeConverter(typeof(AngleConverter))]
        public double Elevation2
        {
            get { return _rElevation2; }
            set { _rElevation2 = value; }
        }

        [Category("Settings"), Description("The box dimension")]
        public double BoxDimension
        {
            get { return _rBoxDimension; }
            set { _rBoxDimension = value; }
        }

        [Category("Settings"), Description("Stacking")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }

        [Category("Settings"), Description("Number of points")]
        public int NumPoints
        {
            get { return _nNumPoints; }
            set { _nNumPoints = value; }
        }

        public override void Execute(ClrController controller)
        {
            _controller = controller;
            controller.OnMeasuredSVIntersection += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSVIntersect);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            // The flag is raised and leftovers from an earlier run are dropped before the request,
            // so any reply that arrives before the returned ID is buffered.
            lock (_replyLock)
            {
                _bStarting = true;
                _earlyReplies.Clear();
            }
            // Each position is passed as range, azimuth, elevation, which is a different order
            // from the text command.
            int tid = controller.MeasureSVIntersection(_rRange1, _rAzimuth1, _rElevation1, _rRange2, _rAzimuth2, _rElevation2,
                _rBoxDimension, _nStacking, _nNumPoints);
            List<ClrEventArgsTxn<TxnClrMeasure>> early;
            // Storing the ID and clearing the flag together under the lock means every reply is
            // either buffered or sees the new ID in the handler.
            lock (_replyLock)
            {
                _tid = tid;
                _bStarting = false;
                early = new List<ClrEventArgsTxn<TxnClrMeasure>>(_earlyReplies);
                _earlyReplies.Clear();
            }
            // Replays go through the same handler, so only a reply whose transaction ID matches
            // finishes the action. A start result of zero counts as success here.
            if (_tid >= 0)
            {
                foreach (ClrEventArgsTxn<TxnClrMeasure> reply in early)
                {
                    controller_OnMeasuredSVIntersect(controller, reply);
                }
            }
            if (_tid < 0)
            {
                controller.OnMeasuredSVIntersection -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSVIntersect);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                // A negative result is an error code; it is cast straight to ClrError and reported
                // with empty points.
                ClrError errorCode = (ClrError)_tid;
                LineActionData ad = new LineActionData(Label, new AzElRangeQuality(), new AzElRange(),
                    errorCode, ClrController.ErrorLookup(errorCode));
                FireEventDone(ad);
            }

        }

        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            if (_controller != null)
            {
                _controller.OnMeasuredSVIntersection -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSVIntersect);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }
            // After a stop the ID is cleared and no buffered reply is kept. The result carries
            // empty points and the user-stop error.
            _tid = 0;
            lock (_replyLock)
            {
                _earlyReplies.Clear();
            }
            LineActionData ad = new LineActionData(Label, new AzElRangeQuality(), new AzElRange(),
                ClrError.CLR_E_USER_STOP, ClrController.ErrorLookup(ClrError.CLR_E_USER_STOP));
            FireEventDone(ad);
        }

        private void controller_OnMeasuredSVIntersect(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            lock (_replyLock)
            {
                // While Execute is still waiting for the ID, the reply is only stored; Execute
                // handles it later when it replays the buffer.
                if (_bStarting)
                {
                    _earlyReplies.Add(e);
                    return;
                }
            }
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnMeasuredSVIntersection -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSVIntersect);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                }
                AzElRangeQuality ap = new AzElRangeQuality();
                AzElRange ap2 = new AzElRange();
                // Without a transaction both points keep their defaults, but the event's error
                // code and text are still reported.
                if (e.Txn != null)
                {
                    ap.Az = e.Txn.Az1;
                    ap.El = e.Txn.El1;
                    ap.Range = e.Txn.Range1;
                    ap.Quality = e.Txn.Quality;
                    // The second point has no quality, so it is built as a plain AzElRange.
                    ap2 = new AzElRange(e.Txn.Az2, e.Txn.El2, e.Txn.Range2);
                }
                LineActionData ad = new LineActionData(Label, ap, ap2,
                    e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(ad);
            }
        }

        public override bool SetParameters(string[] substrs)
        {
            bool ok = false;
            // Needs at least 11 entries: [1] label, [2]-[4] first azimuth, elevation and range,
            // [5]-[7] the same for the second point, [8] box dimension, [9] stacking, [10] number
            // of points. Entry [0] is not read. Angles and ranges are converted from user units;
            // box dimension, stacking and point count are stored as given.
            if (substrs.Length >= 11)
            {
                ok = true;
                try
                {
                    double d1 = Convert.ToDouble(substrs[2]);
                    double d2 = Convert.ToDouble(substrs[3]);
                    double d3 = Convert.ToDouble(substrs[4]);
                    _rAzimuth1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(d1);
                    _rElevation1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(d2);
                    _rRange1 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d3);
                    // Fields are assigned as each group is parsed, so a failure can be partial. If
                    // substrs[6] is not a number, the first point is already updated, while the
                    // label and the second point keep their old values.
                    d1 = Convert.ToDouble(substrs[5]);
                    d2 = Convert.ToDouble(substrs[6]);
                    d3 = Convert.ToDouble(substrs[7]);
                    _rAzimuth2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(d1);
                    _rElevation2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(d2);
                    _rRange2 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d3);
                    _sLabel = substrs[1];
                    d1 = Convert.ToDouble(substrs[8]);
                    int i1 = Convert.ToInt32(substrs[9]);
                    int i2 = Convert.ToInt32(substrs[10]);
                    _rBoxDimension = d1;
                    _nStacking = i1;
                    _nNumPoints = i2;
                }
                catch (Exception)
                {
                    ok = false;
                }
            }
            return ok;
        }
    }
}
