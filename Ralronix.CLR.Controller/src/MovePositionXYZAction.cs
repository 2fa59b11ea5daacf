/*
 * Moves the controller to a Cartesian X/Y/Z target. Execute converts the stored point to azimuth,
 * elevation and range with AzElRange.Set and always issues SetPosition. Handlers for position and
 * stop are attached first, and a negative transaction id is reported at once as an error.
 * Otherwise, the first matching position reply or any stop detaches both handlers and fires a
 * single MovePositionActionData. SetParameters and the X, Y, Z or ConverterPoint setters fill in
 * the target before Execute runs.
 */
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using System;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class MovePositionXYZAction : Action, IPointConverter
    {
        public MovePositionXYZAction()
        {
        }

        #region Action methods

        public override void Execute(ClrController controller)
        {
            AzElRange aer = new AzElRange();
            // Range is always sent here; there is no option to move only in azimuth and elevation.
            aer.Set(new AsiPoint3D(_rX, _rY, _rZ));

            double range = aer.Range;
            double az = aer.Az;
            double el = aer.El;

            _controller = controller;

            controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(controller_OnPosition);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);

            _tid = controller.SetPosition(range, az, el);

            // Negative ids are ClrError codes. Since no reply will follow, the handlers are
            // detached before the error is reported.
            if (_tid < 0)
            {
                controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(controller_OnPosition);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);

                ClrError errId = (ClrError)_tid;
                AzElRangeQuality rq = new AzElRangeQuality();
                MovePositionActionData hpadata = new MovePositionActionData(_sLabel, rq, errId, ClrController.ErrorLookup(errId));
                FireEventDone(hpadata);
            }
        }

        void controller_OnStop(object sender, ClrEventArgs e)
        {
            // The stop is not matched against _tid, so any stop seen while subscribed ends this
            // action.
            _tid = 0;

            if (_controller != null)
            {
                _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(controller_OnPosition);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }

            AzElRangeQuality rq = new AzElRangeQuality();
            MovePositionActionData hpadata = new MovePositionActionData(_sLabel, rq, ClrError.CLR_ERROR_ACTION_STOPPED, ClrController.ErrorLookup(ClrError.CLR_ERROR_ACTION_STOPPED));
            FireEventDone(hpadata);
        }

        void controller_OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            // Replies for other transactions fall through untouched, and clearing _tid marks this
            // move complete.
            if (_tid == e.TransID)
            {
                _tid = 0;

                if (_controller != null)
                {
                    _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(controller_OnPosition);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                }

                AzElRangeQuality rq = new AzElRangeQuality();
                if (e.Txn != null)
                {
                    rq.Az = e.Txn.Az;
                    rq.El = e.Txn.El;
                    rq.Range = e.Txn.Range;
                }

                MovePositionActionData hpadata = new MovePositionActionData(_sLabel, rq, e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(hpadata);
            }
        }

        public override bool SetParameters(string[] substrs)
        {
            bool ok = false;

            if (substrs.Length >= 4)
            {
                ok = true;

                try
                {
                    // Nothing is assigned until all three numbers parse, so a rejected string
                    // returns false and keeps the old X, Y and Z.
                    double x = Convert.ToDouble(substrs[1]);
                    double y = Convert.ToDouble(substrs[2]);
                    double z = Convert.ToDouble(substrs[3]);


                    AsiPoint3D pt = new AsiPoint3D(x, y, z);

                    // The point is converted as a whole rather than coordinate by coordinate,
                    // unlike the az/el action, which converts its angles and range separately.
                    pt = DisplayFormat.TheInstance.UserUnitsToPointUnits(pt);

                    _rX = pt.X;
                    _rY = pt.Y;
                    _rZ = pt.Z;
                }
                catch (Exception)
                {
                    ok = false;
                }

            }

            return ok;
        }

        #endregion Action methods


        #region Properties

        [TypeConverter(typeof(Ralronix.CLR.Controller.Point3DConverter)), Category("Location"), Description("The X position")]
        public double X
        {
            get { return _rX; }
            set { _rX = value; }
        }


        [TypeConverter(typeof(Ralronix.CLR.Controller.Point3DConverter)), Category("Location"), Description("The Y position")]
        public double Y
        {
            get { return _rY; }
            set { _rY = value; }
        }


        [TypeConverter(typeof(Ralronix.CLR.Controller.Point3DConverter)), Category("Location"), Description("The Z position")]
        public double Z
        {
            get { return _rZ; }
            set { _rZ = value; }
        }

        #endregion Properties


        double _rX = 0.0;
        double _rY = 0.0;
        double _rZ = 0.0;
        int _tid = 0;
        ClrController _controller = null;
        string _sLabel = "MovePositionXYZ";

        /// <summary>
        /// Reads and writes the same three fields as X, Y and Z, so setting it replaces the whole
        /// target at once.
        /// </summary>
        [Browsable(false)]
        public AsiPoint3D ConverterPoint { get { return new AsiPoint3D(_rX, _rY, _rZ); } set { _rX = value.X; _rY = value.Y; _rZ = value.Z; } }
    }
}
