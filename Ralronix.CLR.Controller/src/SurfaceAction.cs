/*
 * Requests a single surface measurement from a ClrController and reports the measured point
 * through the base action's done event. Execute attaches the measured-surface and stop handlers
 * before calling MeasureSurface. A negative return ends the action at once, with that value as the
 * error code. Otherwise the matching measurement or a stop detaches both handlers and reports the
 * result. In the stop and failure cases the reported point is a default AzElRangeQuality.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.Comm;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
    /// <summary>
    /// MeasureSurface action
    /// </summary>
    public class SurfaceAction : Action
    {
        /// <summary>
        /// Transaction ID from MeasureSurface. A negative value is an error code, and the field is
        /// reset to 0 when the action ends.
        /// </summary>
        private int _tid;
        private ClrController _controller;

        /// <summary>
        /// ctor for surface point action
        /// </summary>
        public SurfaceAction() { }

        private string _sLabel = "Surface";
        /// <summary>
        /// Arbitrary label assigned to this action
        /// </summary>
        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }
        /// <summary>
        /// Execute the point measurement
        /// </summary>
        /// <param name="controller"></param>
        override public void Execute(ClrController controller)
        {
            _controller = controller;
            // Handlers are attached before the request, so a result raised while MeasureSurface
            // runs, or just after it returns, reaches them.
            controller.OnMeasuredSurface += controller_OnMeasuredSurface;
            controller.OnStop += controller_OnStop;
            _tid = controller.MeasureSurface();
            if (_tid < 0)
            {
                controller.OnMeasuredSurface -= controller_OnMeasuredSurface;
                controller.OnStop -= controller_OnStop;
                // The negative ID is reinterpreted as a ClrError, and the done event carries a
                // default point with the looked-up error text.
                ClrError e = (ClrError)_tid;
                PointActionData pdata = new PointActionData(Label, new AzElRangeQuality(), e, ClrController.ErrorLookup(e));
                FireEventDone(pdata);
            }
        }
        /// <summary>
        /// Event handler for OnStop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            // A stop is handled without checking the transaction ID. Both handlers are removed and
            // a default point is reported with the controller-stopped error.
            if (_controller != null)
            {
                _controller.OnMeasuredSurface -= controller_OnMeasuredSurface;
                _controller.OnStop -= controller_OnStop;
            }
            _tid = 0;
            PointActionData pdata = new PointActionData(Label, new AzElRangeQuality(), ClrError.ClrErrorControllerStopped, ClrController.ErrorLookup(ClrError.ClrErrorControllerStopped));
            FireEventDone(pdata);
        }

        /// <summary>
        /// Event handler for OnMeasuredSurface
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controller_OnMeasuredSurface(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            // Measurement results for other transactions are ignored and leave both handlers
            // attached.
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnMeasuredSurface -= controller_OnMeasuredSurface;
                    _controller.OnStop -= controller_OnStop;
                }
                // The point starts as a default value, and Az1, El1, Range1 and Quality are copied
                // in only when the transaction is present. A missing transaction therefore still
                // produces a done event carrying the controller's error.
                AzElRangeQuality point = new AzElRangeQuality();
                if (e.Txn != null)
                {
                    point.Az = e.Txn.Az1;
                    point.El = e.Txn.El1;
                    point.Range = e.Txn.Range1;
                    point.Quality = e.Txn.Quality;
                }
                PointActionData pdata = new PointActionData(Label, point, e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(pdata);
            }
        }
        /// <summary>
        /// Set the parameters from a list of string arguments
        /// </summary>
        /// <param name="substrs">arguments</param>
        /// <returns>true if successful</returns>
        override public bool SetParameters(string[] substrs)
        {
            bool bOk = false;
            // Only entry 1, the label, is read, and entry 0 is skipped. With fewer than two
            // entries the method returns false and the label is unchanged. A null array throws
            // here rather than returning false.
            if (substrs.Length >= 2)
            {
                bOk = true;
                try
                {
                    _sLabel = substrs[1];
                }
                catch (Exception)
                {
                    bOk = false; // failed conversion
                }
            }
            return bOk;
        }
    }
}
