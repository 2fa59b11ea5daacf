/*
 * Requests an enhanced surface point measurement around one azimuth/elevation/range location,
 * using a box dimension, stacking count and number of points. It reports the result as a
 * LineActionData in every case. Execute attaches surface-result and stop handlers, sends the
 * request and keeps the returned transaction id. A negative return, a stop event, or a result with
 * matching TransID then detaches both handlers and passes a LineActionData to FireEventDone. On
 * success, the second point carries the transaction's second azimuth/elevation/range.
 */
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
	#region Using References

	using System;
	using Ralronix.CLR.Comm;
	using Ralronix.CLR.Core;
	using Ralronix.CLR.MathLibCS;

	#endregion

	public class SurfacePointEnhancedAction : Action
	{
		#region Members

		private double _rAzimuth = 0.0;
		private double _rElevation = 0.0;
		private double _rRange = 0.0;
		private double _rBoxDimension = 0.0;
		private int _nStacking = 0;
		private int _nNumPoints = 0;
		/// <summary>
		/// Transaction id of the pending request, reset to 0 once a matching result or a stop has
		/// been handled.
		/// </summary>
		private int _tid = 0;
		private string _sLabel = "SurfacePointEnhanced";
		ClrController _controller = null;

		#endregion

		public SurfacePointEnhancedAction()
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
		public double Range
		{
			get { return _rRange; }
			set { _rRange = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The first azimuth value")]
		public double Azimuth
		{
			get { return _rAzimuth; }
			set { _rAzimuth = value; }
		}

		[System.ComponentModel.TypeConverter(typeof(AngleConverter))]
		[System.ComponentModel.Category("Location")]
		[System.ComponentModel.Description("The first elevation value")]
		public double Elevation
		{
			get { return _rElevation; }
			set { _rElevation = value; }
		}

		[System.ComponentModel.Category("Settings")]
		[System.ComponentModel.Description("The box dimension")]
		public double BoxDimension
		{
			get { return _rBoxDimension; }
			set { _rBoxDimension = value; }
		}

		[System.ComponentModel.Category("Settings")]
		[System.ComponentModel.Description("Stacking")]
		public int Stacking
		{
			get { return _nStacking; }
			set { _nStacking = value; }
		}

		[System.ComponentModel.Category("Settings")]
		[System.ComponentModel.Description("Number of points")]
		public int NumPoints
		{
			get { return _nNumPoints; }
			set { _nNumPoints = value; }
		}

		#endregion

		public override void Execute(ClrController controller)
		{
			_controller = controller;

			controller.OnMeasuredSurface += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSurface);
			controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
			// Box dimension, stacking and number of points default to 0 when neither SetParameters
			// nor the setters supplied them, and are sent as they are.
			_tid = controller.MeasureSurfacePointEnhanced(_rRange, _rAzimuth, _rElevation, _rBoxDimension, _nStacking, _nNumPoints);

			// A negative return is an error code. Both handlers are removed, and a LineActionData
			// with two default points is reported straight away, so listeners still receive the
			// same result type.
			if (_tid < 0)
			{
				controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSurface);
				controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);

				ClrError eval = (ClrError)_tid;
				LineActionData ap = new LineActionData(Label, new AzElRangeQuality(), new AzElRange(), eval, ClrController.ErrorLookup(eval));

				//Fire off an event for all applications to see.
				FireEventDone(ap);
			}
		}

		/// <summary>
		/// Any stop on the controller ends the action without comparing _tid, reporting MeasureStop
		/// with two default points.
		/// </summary>
		void controller_OnStop(object sender, ClrEventArgs e)
		{
			if (_controller != null)
			{
				_controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSurface);
				_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
			}
			_tid = 0;

			AzElRangeQuality apq = new AzElRangeQuality();
			AzElRange ap = new AzElRange();

			LineActionData la = new LineActionData(Label, apq, ap, ClrError.MeasureStop, ClrController.ErrorLookup(ClrError.MeasureStop));

			FireEventDone(la);
		}

		void controller_OnMeasuredSurface(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			// Only the surface result whose TransID equals _tid is handled, and _tid is reset so
			// it is handled once.
			if (_tid == e.TransID)
			{
				_tid = 0;

				if (_controller != null)
				{
					_controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredSurface);
					_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
				}
				AzElRangeQuality apq = new AzElRangeQuality();
			
				if (e.Txn != null)
				{
					apq.Az = e.Txn.Az1;
					apq.El = e.Txn.El1;
					apq.Range = e.Txn.Range1;
					apq.Quality = e.Txn.Quality;
				}

				// The transaction's second azimuth/elevation/range becomes the second point. With
				// no transaction both points keep their defaults, while the error code and text
				// still come from e.Error.
				AzElRange ap2 = e.Txn != null ? new AzElRange(e.Txn.Az2, e.Txn.El2, e.Txn.Range2) : new AzElRange();
			
				LineActionData la = new LineActionData(Label, apq, ap2, e.Error.ErrorCode, e.Error.ErrorString);

				//Fire off an event for all applications to see.
				FireEventDone(la);
			}
		}

		public override bool SetParameters(string[] substrs)
		{
			bool set = false;

			// Layout: [1] label, [2..4] azimuth, elevation and range, [5] box dimension, [6]
			// stacking, [7] number of points; index 0 is not read. Fewer than 8 entries returns
			// false and changes nothing.
			if (substrs.Length >= 8)
			{
				set = true;
				// A failed conversion returns false, but the location and label are assigned
				// before the box dimension and counts are parsed. A bad entry at [5] to [7]
				// therefore leaves the new position and label in place with the old settings.
				try
				{
					double az, el, r;

					az = Convert.ToDouble(substrs[2]);
					el = Convert.ToDouble(substrs[3]);
					r = Convert.ToDouble(substrs[4]);

					_rAzimuth = DisplayFormat.TheInstance.UserUnitsToAngularUnits(az);
					_rElevation = DisplayFormat.TheInstance.UserUnitsToAngularUnits(el);
					_rRange = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);
					_sLabel = substrs[1];

					// The box dimension is stored exactly as parsed, without the user-to-linear
					// conversion applied to the range.
					double boxDim = Convert.ToDouble(substrs[5]);
					int stacking, numPoints;

					stacking = Convert.ToInt32(substrs[6]);
					numPoints = Convert.ToInt32(substrs[7]);

					_rBoxDimension = boxDim;
					_nStacking = stacking;
					_nNumPoints = numPoints;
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
