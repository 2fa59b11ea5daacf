/*
 * Runs one retroreflector measurement on a ClrController and reports the outcome as a single
 * RetroReflectorActionData. Execute subscribes to the measured and stop events, then requests the
 * measurement with the configured radius and spherical flag and keeps the returned transaction ID.
 * The result is sent through FireEventDone by the first path that ends the action: a negative
 * return, a stop event, or a measurement event whose transaction ID matches. Each path removes
 * both handlers before it reports. SetParameters takes the label and the radius from a split text
 * command and converts the radius from user units.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
    /// <summary>
    /// Result of a retroreflector measurement: the base point data plus the radius the controller
    /// reported. The radius is zero when the measurement failed, was stopped, or came back without
    /// a transaction.
    /// </summary>
    public class RetroReflectorActionData : PointActionData, IPointConverter
    {
        private double _rRadius = 0.0;

        internal RetroReflectorActionData(string label, AzElRangeQuality ap, double radius, ClrError errorCode, string errorString)
            : base(label, ap, errorCode, errorString)
        {
            _rRadius = radius;
        }

        [TypeConverter(typeof(LinearConverter))]
        public double Radius 
        {
            get { return _rRadius; }
        }

        public override string LogFileString()
        {
            DisplayFormat df = DisplayFormat.TheInstance;
            // ConverterPoint is converted into the user's display units, so the logged coordinates
            // follow the current display settings. The line is the base ToString text followed by
            // X, Y and Z.
            AsiPoint3D p = df.PointUnitsToUserUnits(this.ConverterPoint);
            return String.Format("{0}, {1}, {2}, {3}", 
                base.ToString(), p.X, p.Y, p.Z);
        }
    }

    public class RetroReflectorAction : Action
    {
        private double _rRadius = 0.0;
        private bool _bIsSpherical = false;
        private int _tid = 0;
        private string _sLabel = "RetroReflector";
        private ClrController _controller = null;

        public RetroReflectorAction()
        {
        }

        [Category("Parameters"), Description("The known radius of the retroreflector"), TypeConverter(typeof(LinearConverter))]
        public double Radius
        {
            get { return _rRadius; }
            set { _rRadius = value; }
        }

        [Category("Parameters"), Description("Is the retroreflector spherical?")]
        public bool IsSpherical
        {
            get { return _bIsSpherical; }
            set { _bIsSpherical = value; }
        }

        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        public override void Execute(ClrController controller)
        {
            _controller = controller;
            controller.OnMeasuredRetroreflector += new EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>>(controller_OnMeasuredRetroreflector);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            // A negative return is an error code, not a transaction ID. The handlers are attached
            // before this call so they are already in place when the controller raises its events.
            _tid = controller.MeasureRetroReflector(_rRadius, _bIsSpherical);
            if (_tid < 0)
            {
                controller.OnMeasuredRetroreflector -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>>(controller_OnMeasuredRetroreflector);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                // The negative ID is cast straight to ClrError. The result carries an empty point,
                // a zero radius and the looked-up error text.
                ClrError errorCode = (ClrError)_tid;
                RetroReflectorActionData rrd = new RetroReflectorActionData(_sLabel, new AzElRangeQuality(),
                    0.0, errorCode, ClrController.ErrorLookup(errorCode));
                FireEventDone(rrd);
            }

        }

        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            if (_controller != null)
            {
                _controller.OnMeasuredRetroreflector -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>>(controller_OnMeasuredRetroreflector);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }
            _tid = 0;
            AzElRangeQuality ap = new AzElRangeQuality();
            RetroReflectorActionData rr = new RetroReflectorActionData(Label, ap, 0.0,
                ClrError.CLR_E_USER_STOP, ClrController.ErrorLookup(ClrError.CLR_E_USER_STOP));
            FireEventDone(rr);
        }

        private void controller_OnMeasuredRetroreflector(object sender, ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>> e)
        {
            // Events with other transaction IDs are ignored and leave both handlers attached, so
            // the action keeps waiting for its own reply.
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnMeasuredRetroreflector -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>>(controller_OnMeasuredRetroreflector);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                }
                AzElRangeQuality ap = new AzElRangeQuality();
                // Without a transaction the point keeps its defaults and the radius is reported as
                // zero, but the event's error code and text are still passed on.
                if (e.Txn != null)
                {
                    ap.Az = e.Txn.Az1;
                    ap.El = e.Txn.El1;
                    ap.Range = e.Txn.Range1;
                    ap.Quality = e.Txn.Quality;
                }
                RetroReflectorActionData rrd = new RetroReflectorActionData(Label, ap, e.Txn != null ? e.Txn.Radius : 0.0,
                    e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(rrd);
            }

        }

        public override bool SetParameters(string[] substrs)
        {
            bool ok = false;
            // Expects at least three entries: substrs[1] is the label and substrs[2] is the radius
            // in user units; substrs[0] is not read. For example, {"X", "Ball", "12.5"} sets the
            // label to Ball and the radius to 12.5 converted to linear units.
            if (substrs.Length >= 3)
            {
                ok = true;
                try
                {
                    double d = Convert.ToDouble(substrs[2]);
                    _rRadius = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d);
                    _sLabel = substrs[1];
                }
                catch (Exception)
                {
                    // The label is assigned after the radius conversion, so a radius that fails to
                    // parse leaves both fields unchanged and the method returns false.
                    ok = false;
                }
            }
            return ok;
        }
    }
}
