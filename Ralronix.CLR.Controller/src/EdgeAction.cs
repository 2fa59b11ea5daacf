/*
 * Runs one edge measurement on a ClrController and turns its outcome into a PointActionData.
 * SetParameters or the property setters supply a search radius and two azimuth/elevation/range
 * locations. Execute attaches handlers for the edge result and for stop, sends the request and
 * keeps the returned transaction id in _tid. A negative return, a stop event, or a result whose
 * TransID matches _tid each detaches both handlers and passes a point result to FireEventDone.
 */
namespace Ralronix.CLR.Controller
{
	#region Using References

	using System;
	using Ralronix.CLR.Comm;
	using Ralronix.CLR.Core;
	using Ralronix.CLR.MathLibCS;

	#endregion

	public class EdgeAction : Action
	{
		#region Members

		/// <summary>
		/// Transaction id of the pending request; result events are ignored unless their TransID
		/// equals it, and it is reset to 0 after a matching result or a stop.
		/// </summary>
		private int _tid = 0;
		private double _rRadius = 0.0;
		private double _rAzimuth1 = 0.0;
		private double _rElevation1 = 0.0;
		private double _rRange1 = 0.0;
		private double _rAzimuth2 = 0.0;
		private double _rElevation2 = 0.0;
		private double _rRange2 = 0.0;
		private string _sLabel = "Edge";
		/// <summary>
		/// Controller given to Execute, kept so the handlers can detach themselves from it later.
		/// </summary>
		private ClrController _controller = null;

		#endregion

		public EdgeAction()
		{
		}

		#region Parameter Exemplars

		[System.ComponentModel.Description("The name for the results")]
		[System.ComponentModel.Category("Parameters")]
		public string Label
		{
			get { return _sLabel; }
			set { _sLabel = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.Description("The search radius")]
		public double Radius
		{
			get { return _rRadius; }
			set { _rRadius = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The first range value")]
		public double Range1
		{
			get { return _rRange1; }
			set { _rRange1 = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The first azimuth value")]
		public double Azimuth1
		{
			get { return _rAzimuth1; }
			set { _rAzimuth1 = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The first elevation value")]
		public double Elevation1
		{
			get { return _rElevation1; }
			set { _rElevation1 = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The second range value")]
		public double Range2
		{
			get { return _rRange2; }
			set { _rRange2 = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Description("The second azimuth value")]
		[System.ComponentModel.Category("Location")]
		public double Azimuth2
		{
			get { return _rAzimuth2; }
			set { _rAzimuth2 = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Description("The second elevation value")]
		[System.ComponentModel.Category("Location")]
		public double Elevation2
		{
			get { return _rElevation2; }
			set { _rElevation2 = value; }
		}

		#endregion

		public override void Execute(ClrController controller)
		{
			_controller = controller;

			// Handlers are attached before the request is sent; a result is accepted only once
			// _tid holds the id that MeasureEdge returns.
			controller.OnMeasuredEdge += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdge);
			controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
			// Argument order is radius, then range before azimuth and elevation for each point,
			// which differs from the azimuth, elevation, range order SetParameters reads.
			_tid = controller.MeasureEdge(_rRadius, _rRange1, _rAzimuth1, _rElevation1, _rRange2, _rAzimuth2, _rElevation2);

			// A negative return is an error code, not a transaction id, so no result event is
			// awaited. The handlers are detached: a new delegate for the same instance method
			// compares equal, so -= removes the one added above. An empty point carrying that
			// error is then reported at once.
			if (_tid < 0)
			{
				controller.OnMeasuredEdge -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdge);
				controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);

				ClrError eval = (ClrError)_tid;
				PointActionData pap = new PointActionData(Label, new AzElRangeQuality(), eval, ClrController.ErrorLookup(eval));
				//Fire off an event for all applications to see.
				FireEventDone(pap);
			}
		}


		/// <summary>
		/// Ends the action on any controller stop without comparing _tid, and reports an empty
		/// point with ClrError.MeasureStop rather than the error carried in e.
		/// </summary>
		void controller_OnStop(object sender, ClrEventArgs e)
		{
			if (_controller != null)
			{
				_controller.OnMeasuredEdge -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdge);
				_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
			}
			_tid = 0;

			AzElRangeQuality apq = new AzElRangeQuality();
			PointActionData pap = new PointActionData(Label, apq, ClrError.MeasureStop, ClrController.ErrorLookup(ClrError.MeasureStop));

			FireEventDone(pap);
		}

		void controller_OnMeasuredEdge(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			// Edge results for other transactions raised on the same controller are ignored.
			if (_tid == e.TransID)
			{
				_tid = 0;
				if (_controller != null)
				{
					_controller.OnMeasuredEdge -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdge);
					_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
				}
				AzElRangeQuality apq = new AzElRangeQuality();
			
				// Only the first azimuth/elevation/range of the transaction is used. Without a
				// transaction the point keeps its default values, and only the error code and text
				// are reported.
				if (e.Txn != null)
				{
					apq.Az = e.Txn.Az1;
					apq.El = e.Txn.El1;
					apq.Range = e.Txn.Range1;
					apq.Quality = e.Txn.Quality;
				}

				PointActionData pap = new PointActionData(Label, apq, e.Error.ErrorCode, e.Error.ErrorString);

				//Fire off an event for all applications to see.
				FireEventDone(pap);
			}
		}

		public override bool SetParameters(string[] substrs)
		{
			bool set = false;

			// Expected layout: [1] label, [2] radius, [3..5] azimuth, elevation and range of the
			// first point, [6..8] the same for the second; index 0 is not read. Fewer than 9
			// entries returns false and leaves every field unchanged.
			if (substrs.Length >= 9)
			{
				set = true;
				// A failed conversion returns false, but fields assigned before the failing entry
				// keep their new values. The label is written last, so it changes only when every
				// number parsed. For example, a bad entry at [6] leaves the radius and first point
				// updated.
				try
				{
					double radius, az, el, r;

					radius = Convert.ToDouble(substrs[2]);
					// Values arrive in user display units and are stored in the controller's
					// linear and angular units, the units the properties hold and MeasureEdge
					// receives.
					_rRadius = DisplayFormat.TheInstance.UserUnitsToLinearUnits(radius);
					az = Convert.ToDouble(substrs[3]);
					el = Convert.ToDouble(substrs[4]);
					r = Convert.ToDouble(substrs[5]);

					_rAzimuth1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
					_rElevation1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
					_rRange1 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);

					az = Convert.ToDouble(substrs[6]);
					el = Convert.ToDouble(substrs[7]);
					r = Convert.ToDouble(substrs[8]);

					_rAzimuth2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
					_rElevation2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
					_rRange2 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);
					_sLabel = substrs[1];
				}
				catch (Exception)
				{
					set = false;
				}
			}

			return (set);
		}

	}
}
