/*
 * Runs one tooling-ball measurement on a ClrController and reports it once through FireEventDone
 * as a SphereActionData. Execute attaches handlers for the measured and stop events, then starts
 * the measurement and keeps the returned transaction ID to match the reply. Each of the three
 * endings detaches both handlers and fires done: an immediate negative return, a stop, or the
 * matching reply.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;

namespace Ralronix.CLR.Controller
{
    public class ActionDataEventArgs : System.EventArgs
    {
        public ActionData Data;
        public ActionDataEventArgs(ActionData d)
        {
            Data = d;
        }
    };

    public class ToolingBallAction : Action
    {
        double _rRadius;
        string _sLabel = "ToolingBall";
        /// <summary>
        /// Pending transaction ID from MeasureToolingBall; reset to 0 when the action ends, and a
        /// negative value is a ClrError code.
        /// </summary>
        int _tid = 0;
        ClrController _controller;

        public ToolingBallAction()
        { }

        [TypeConverter(typeof(LinearConverter)),
        System.ComponentModel.Description("The known radius of the tooling ball"),
        Category("Parameters")]
		public double Radius
        {
            get { return _rRadius; }
            set { _rRadius = value; }
        }
		[System.ComponentModel.Description("The name for the results"),
        Category("Parameters")]
		public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        public override void Execute( ClrController controller )
        {
			_controller = controller;
			// Handlers are attached before the request is sent, so a reply raised during or just
			// after the call is not missed.
			controller.OnMeasuredToolingBall += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>( controller_OnMeasuredToolingBall );
			controller.OnStop += new EventHandler<ClrEventArgs>( controller_OnStop );

			_tid = controller.MeasureToolingBall( _rRadius );
			if ( _tid < 0 )
			{
				// Removing a newly built delegate works because delegate removal matches by target
				// and method, not by instance.
				controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>( controller_OnMeasuredToolingBall );
				controller.OnStop -= new EventHandler<ClrEventArgs>( controller_OnStop );

				ClrError err = (ClrError) _tid;
				SphereActionData dataFail = new SphereActionData( Label, new AzElRangeQuality(),
					0.0, err, ClrController.ErrorLookup(err) );
				FireEventDone(dataFail); 
			}
        }
		/// <summary>
		/// Reports ERR_CONTROLLER_STOPPED with a zero radius, without checking _tid.
		/// </summary>
		void controller_OnStop( object sender, ClrEventArgs e )
		{
			if ( _controller != null )
			{
				_controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>( controller_OnMeasuredToolingBall );
				_controller.OnStop -= new EventHandler<ClrEventArgs>( controller_OnStop );
			}
			_tid = 0;

			AzElRangeQuality azer = new AzElRangeQuality();
            SphereActionData data = new SphereActionData(Label, azer, 0.0,
                ClrError.ERR_CONTROLLER_STOPPED, ClrController.ErrorLookup(ClrError.ERR_CONTROLLER_STOPPED) );
			FireEventDone(data);
		}

        void controller_OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
			// Replies for other transactions are ignored and leave the handlers attached.
			if ( _tid == e.TransID )
			{
				_tid = 0;
				if ( _controller != null )
				{
					_controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>( controller_OnMeasuredToolingBall );
					_controller.OnStop -= new EventHandler<ClrEventArgs>( controller_OnStop );
				}

				AzElRangeQuality azer = new AzElRangeQuality();
				if (e.Txn != null)
				{
					azer.Az = e.Txn.Az1;
					azer.El = e.Txn.El1;
					azer.Range = e.Txn.Range1;
					azer.Quality = e.Txn.Quality;
				}

				ClrError nError = e.Error.ErrorCode;
				string strError = e.Error.ErrorString;

				// A quality below 50 replaces the controller's error: it is truncated to int and
				// used as the ClrError code, so 12.7 becomes code 12.
				if( e.Txn != null && e.Txn.Quality < 50.0 )
				{
					nError = (ClrError) ( (int) e.Txn.Quality );
					strError = ClrController.ErrorLookup( nError );
				}

				SphereActionData data = new SphereActionData(Label, azer, e.Txn != null ? e.Txn.Radius : 0.0,
					 nError, strError);
				FireEventDone(data); 
			}
        }

        /// <summary>
        /// Index 1 is the label and index 2 the radius in user units, converted to linear units;
        /// index 0 is not read. If the number fails to parse, false is returned and the label is
        /// left as it was.
        /// </summary>
        public override bool SetParameters(string[] substrs)
        {
            bool bRet = false;
            if (substrs.Length >= 3)
            {
                bRet = true;
                try
                {
                    double val = Convert.ToDouble(substrs[2]);
                    _rRadius = DisplayFormat.TheInstance.UserUnitsToLinearUnits(val);
					_sLabel = substrs[1];
                }
                catch (Exception)
                {
                    bRet = false;
                }
            }
            return bRet;
        }
    };
}
