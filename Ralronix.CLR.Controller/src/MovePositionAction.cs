/*
 * Drives the controller to a single azimuth/elevation/range target and reports the outcome once
 * through FireEventDone. Execute subscribes to the controller's position and stop events, sends
 * either SetPosition or MoveTo, and keeps the returned transaction id in _tid. A negative id ends
 * the action at once with that error. Otherwise, whichever comes first of a position reply with
 * the matching id or any stop detaches both handlers and reports. SetParameters and the properties
 * fill in the target beforehand, and _controller holds the controller so the handlers can detach
 * from it.
 */
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using System;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class MovePositionAction : Action
    {
		public MovePositionAction()
		{
		} 


        #region Action Methods

        public override void Execute(ClrController controller)
        {
            double range = _rRange;
            double az = _rAzimuth;
            double el = _rElevation;

            // Kept so the event handlers, which only receive the sender as object, can detach from
            // the same controller later.
            _controller = controller;

            controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(controller_OnPosition);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);

            // With ChangeRange false the range value is not sent, and MoveTo moves only in azimuth
            // and elevation.
            if (_doRange)
                _tid = controller.SetPosition(range, az, el);
            else
                _tid = controller.MoveTo(az, el, 60.0);

            // A negative transaction id is an error code cast straight to ClrError. No reply will
            // follow, so the handlers are removed and the failure is reported here with an empty
            // point.
            if (_tid < 0)
            {
                // Removing with a newly built delegate works because C# delegate equality compares
                // target and method, not the delegate instance.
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
            // Any stop ends the action regardless of _tid, and the result carries a default point
            // with CLR_ERROR_ACTION_STOPPED.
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
            // Position replies for other transactions are ignored. Only the id returned by Execute
            // completes this action, and resetting _tid to 0 marks it finished.
            if (_tid == e.TransID)
            {
                _tid = 0;

                if (_controller != null)
                {
                    _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(controller_OnPosition);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                }

                AzElRangeQuality rq = new AzElRangeQuality();
                // Without a transaction payload, the default-constructed point is reported
                // together with the reply's error.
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
		
		/// <summary>
		/// Method called when parsing user definition.
		/// </summary> 

        public override bool SetParameters(string[] substrs)
        {
            bool ok = false;

            if (substrs.Length >= 4)
            {
                ok = true;

                try
                {
                    double az = Convert.ToDouble(substrs[1]);
                    double el = Convert.ToDouble(substrs[2]);
                    double range = Convert.ToDouble(substrs[3]);

                    _rAzimuth = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
                    _rElevation = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
                    _rRange = DisplayFormat.TheInstance.UserUnitsToLinearUnits(range);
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

        [TypeConverter(typeof(Ralronix.CLR.Controller.LinearConverter)), Description("The range value"), Category("Location")]
        public double Range
        {
            get { return _rRange; }
            set { _rRange = value; }
        }


        [Category("Misc."), Description("True if range should be changed"), TypeConverter(typeof(Ralronix.CLR.Controller.BooleanConverter))]
        public bool ChangeRange
        {
            get { return _doRange; }
            set { _doRange = value; }
        }


        [Category("Location"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Description("The azimuth value")]
        public double Azimuth
        {
            get { return _rAzimuth; }
            set { _rAzimuth = value; }
        }


        [Category("Location"), Description("The elevation value"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double Elevation
        {
            get { return _rElevation; }
            set { _rElevation = value; }
        }

        #endregion Properties

        double _rAzimuth = 0.0;
        double _rElevation = 0.0;
        double _rRange = 0.0;
        int _tid = 0;
        ClrController _controller = null;
        string _sLabel = "MovePosition";
        bool _doRange = true;
    }
}
