/*
 * Runs an edge search on a ClrController between two azimuth/elevation/range locations, using a
 * tolerance, clearance zone, stacking count and iteration limit, and reports the outcome. The
 * RodMeasurement flag decides both what is sent and what comes back. With it set, the iteration
 * limit is sent as 0 and the result is a LineActionData carrying a second point; otherwise the
 * result is a PointActionData. Execute attaches result and stop handlers and records the
 * transaction id in _tid. A negative return, a stop event, or a matching result each detaches both
 * handlers, clears _tid and passes the result to FireEventDone.
 */
namespace Ralronix.CLR.Controller
{
	#region Using References

	using Ralronix.CLR;
	using System;
	using Ralronix.CLR.Comm;
	using Ralronix.CLR.Core;
	using Ralronix.CLR.MathLibCS;

	#endregion

	public class EdgeSearchAction : Action
	{
		#region Members

		/// <summary>
		/// Id of the pending search, 0 when none is pending; result events with another TransID are
		/// ignored.
		/// </summary>
		private int _tid = 0;
		private double _rAzimuth1 = 0.0;
		private double _rElevation1 = 0.0;
		private double _rRange1 = 0.0;
		private double _rAzimuth2 = 0.0;
		private double _rElevation2 = 0.0;
		private double _rRange2 = 0.0;
		private double _rTolerance = 0.0;
		private double _rClearanceZone = 0.0;
		/// <summary>
		/// Stacking and the iteration limit both start at 1 until set otherwise.
		/// </summary>
		private int _nStacking = 1;
		private int _nMaxIter = 1;
		private ClrController _controller = null;
		/// <summary>
		/// Selects the result type and whether MaxIter is sent at all; see Execute.
		/// </summary>
		private bool _bRodMeasurement;
		private string _sLabel = "EdgeSearch";

		#endregion

		public EdgeSearchAction()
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
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The first range value")]
		public double Range1
		{
			get { return _rRange1; }
			set { _rRange1 = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Description("The first azimuth value")]
		[System.ComponentModel.Category("Location")]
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

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.Description("The clearance zone value")]
		public double ClearanceZone
		{
			get { return _rClearanceZone; }
			set { _rClearanceZone = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(LinearConverter))]
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.Description("The tolerance value")]
		public double Tolerance
		{
			get { return _rTolerance; }
			set { _rTolerance = value; }
		}

		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.Description("The stacking value")]
		public int Stacking
		{
			get { return _nStacking; }
			set { _nStacking = value; }
		}

		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.Description("Maximum iterations")]
		public int MaxIter
		{
			get { return _nMaxIter; }
			set { _nMaxIter = value; }
		}

		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.Description("True if to be measured as a rod, the return contains the direction of the edge as well")]
		public bool RodMeasurement
		{
			get { return (_bRodMeasurement); }
			set { _bRodMeasurement = value; }
		}

		#endregion

		public override void Execute(ClrController controller)
		{
			_controller = controller;

			controller.OnMeasuredEdgeSearch += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdgeSearch);
			controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
			// Example: MaxIter 5 sends 5 for a plain edge search but 0 when RodMeasurement is
			// true, so the iteration setting has no effect on rod measurements.
			_tid = controller.MeasureEdgeSearch(_rRange1, _rAzimuth1, _rElevation1, _rRange2, _rAzimuth2, _rElevation2, _rTolerance, _rClearanceZone, _nStacking, _bRodMeasurement ? 0 : _nMaxIter);
			// Negative returns are error codes. _tid is cleared before the handlers are removed,
			// and an empty result of the type RodMeasurement selects is reported with that code; a
			// rod result gets a default second point.
			if (_tid < 0)
			{
				ClrError nError = (ClrError)_tid;
				_tid = 0;
				controller.OnMeasuredEdgeSearch -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdgeSearch);
				controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);

				AzElRangeQuality apq = new AzElRangeQuality();
				ActionData la = null;
				if (_bRodMeasurement)
				{
					la = new LineActionData(Label, apq, new AzElRange(), nError, ClrController.ErrorLookup(nError));
				}
				else
				{
					la = new PointActionData(Label, apq, nError, ClrController.ErrorLookup(nError));
				}
				FireEventDone(la);
			}
		}

		/// <summary>
		/// Reports the error code and text the stop event carries, with empty point data of the
		/// type RodMeasurement selects. _tid is not compared, so any stop on the controller ends
		/// the action.
		/// </summary>
		void controller_OnStop(object sender, ClrEventArgs e)
		{
			if (_controller != null)
			{
				_controller.OnMeasuredEdgeSearch -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdgeSearch);
				_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
			}
			_tid = 0;

			AzElRangeQuality apq = new AzElRangeQuality();
			ActionData la = null;

			if (_bRodMeasurement)
			{
				AzElRange ap = new AzElRange();
				la = new LineActionData(Label, apq, ap, e.Error.ErrorCode, e.Error.ErrorString);
			}
			else
			{
				la = new PointActionData(Label, apq, e.Error.ErrorCode, e.Error.ErrorString);
			}

			FireEventDone(la);
		}

		void controller_OnMeasuredEdgeSearch(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			// Only the result for this action's own transaction is taken; clearing _tid first
			// means the same id cannot match again.
			if (_tid == e.TransID)
			{
				_tid = 0;

				if (_controller != null)
				{
					_controller.OnMeasuredEdgeSearch -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredEdgeSearch);
					_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
				}
				AzElRangeQuality apq = new AzElRangeQuality();
			
				// Without a transaction the first point keeps its default values, while the error
				// code and text still come from e.Error.
				if (e.Txn != null)
				{
					apq.Az = e.Txn.Az1;
					apq.El = e.Txn.El1;
					apq.Range = e.Txn.Range1;
					apq.Quality = e.Txn.Quality;
				}

				ActionData la = null;
				if (_bRodMeasurement)
				{
					// For a rod, the transaction's second azimuth/elevation/range gives the other
					// end of the edge, falling back to a default AzElRange when the transaction is
					// missing.
					AzElRange ap2 = e.Txn != null ? new AzElRange(e.Txn.Az2, e.Txn.El2, e.Txn.Range2) : new AzElRange();
					la = new LineActionData(Label, apq, ap2, e.Error.ErrorCode, e.Error.ErrorString);
				}
				else
				{
					la = new PointActionData(Label, apq, e.Error.ErrorCode, e.Error.ErrorString);
				}

				//Fire off an event for all applications to see.
				FireEventDone(la);
			}
		}

		public override bool SetParameters(string[] substrs)
		{
			bool bSet = false;

			// Layout: [1] label, [2..4] azimuth, elevation and range of the first point, [5..7]
			// the same for the second, [8] tolerance, [9] clearance zone, [10] stacking, [11]
			// maximum iterations, [12] rod flag; index 0 is not read. Fewer than 13 entries
			// returns false with nothing changed.
			if (substrs.Length >= 13)
			{
				bSet = true;
				// Any failed conversion returns false, but fields already assigned stay changed.
				// The label and rod flag come last, so they update only when all numbers parsed.
				// For example, a bad integer at [10] leaves both points, the tolerance and the
				// clearance zone updated.
				try
				{
					double az, el, r;

					az = Convert.ToDouble(substrs[2]);
					el = Convert.ToDouble(substrs[3]);
					r = Convert.ToDouble(substrs[4]);

					_rAzimuth1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
					_rElevation1 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
					_rRange1 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);

					az = Convert.ToDouble(substrs[5]);
					el = Convert.ToDouble(substrs[6]);
					r = Convert.ToDouble(substrs[7]);

					_rAzimuth2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
					_rElevation2 = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
					_rRange2 = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);

					double d;

					d = Convert.ToDouble(substrs[8]);
					// Tolerance and clearance zone are lengths, so they get the same
					// user-to-linear conversion as the ranges; stacking and iterations are stored
					// as given.
					_rTolerance = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d);
					d = Convert.ToDouble(substrs[9]);
					_rClearanceZone = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d);
					int nStacking, nMaxIter;

					nStacking = Convert.ToInt32(substrs[10]);
					nMaxIter = Convert.ToInt32(substrs[11]);

					_nStacking = nStacking;
					_nMaxIter = nMaxIter;
					_sLabel = substrs[1];
					// Convert.ToBoolean accepts only "True" or "False", in any case and with
					// surrounding spaces. Anything else, such as "1", throws and makes the method
					// return false, although every other field has already been set.
					_bRodMeasurement = Convert.ToBoolean(substrs[12]);
				}
				catch (Exception)
				{
					bSet = false;
				}
			}

			return (bSet);
		}

	}
}
