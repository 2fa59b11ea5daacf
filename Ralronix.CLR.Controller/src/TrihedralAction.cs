using System;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.Controller
{
    /// <summary>
    /// Derived ActionData for returning trihedral results
    /// </summary>
    public class TrihedralActionData : ActionData, IPointConverter
    {
        /// <summary>
        /// The position and rotation both come from this matrix, so every geometry getter below
        /// reads through it.
        /// </summary>
        AsiABGTransformationMatrix _transform;
        double _quality;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label">Label for this data</param>
        /// <param name="transform">The transform</param>
        /// <param name="quality">The quality value</param>
        /// <param name="errorCode">Success or failure</param>
        /// <param name="errorString">Human readable error string</param>
        internal TrihedralActionData(string label, AsiABGTransformationMatrix transform, double quality, ClrError errorCode, string errorString)
            : base(label, errorCode, errorString)
        {
            _transform = transform;
            _quality = quality;
        }

		/// <summary>
		/// The transform
		/// </summary>
        [Browsable(false)]
		public AsiABGTransformationMatrix Transform
        {
			get { return _transform; }
			set { _transform = value; }
		}

		/// <summary>
		/// The quality value
		/// </summary>
        public double Quality
        {
            get { return _quality; }
        }

        /// <summary>
        /// X value
        /// </summary>
        [TypeConverter(typeof(Point3DConverter))]
        public double X
        {
            // The position getters read the origin at call time, so setting Transform changes
            // them.
            get { return _transform.Origin.X; }
        }

        /// <summary>
        /// Y value
        /// </summary>
        [TypeConverter(typeof(Point3DConverter))]
        public double Y
        {
            get { return _transform.Origin.Y; }
        }

        /// <summary>
        /// Z value
        /// </summary>
        [TypeConverter(typeof(Point3DConverter))]
        public double Z
        {
            get { return _transform.Origin.Z; }
        }

        /// <summary>
        /// Alpha value
        /// </summary>
        [TypeConverter(typeof(RotationConverter))]
        public double Alpha
        {
            get { return _transform.Matrix.Alpha; }
        }

        /// <summary>
        /// Beta value
        /// </summary>
        [TypeConverter(typeof(RotationConverter))]
        public double Beta
        {
            get { return _transform.Matrix.Beta; }
        }

        /// <summary>
        /// Gamma value
        /// </summary>
        [TypeConverter(typeof(RotationConverter))]
        public double Gamma
        {
            get { return _transform.Matrix.Gamma; }
        }

        /// <summary>
        /// Range value
        /// </summary>
        [TypeConverter(typeof(LinearConverter))]
        public double Range
        {
            // Range, Azimuth and Elevation each build a fresh AzElRange from the origin on every
            // read, so nothing is cached and they always match the current Transform.
            get { AzElRange conv = new AzElRange();
                conv.Set(_transform.Origin);
                return conv.Range; }
        }

        /// <summary>
        /// Azimuth value
        /// </summary>
        [TypeConverter(typeof(AngleConverter))]
        public double Azimuth
        {
            get
            {
                AzElRange conv = new AzElRange();
                conv.Set(_transform.Origin);
                return conv.Az;
            }
        }

        /// <summary>
        /// Elevation value
        /// </summary>
        [TypeConverter(typeof(AngleConverter))]
        public double Elevation
        {
            get
            {
                AzElRange conv = new AzElRange();
                conv.Set(_transform.Origin);
                return conv.El;
            }
        }

        /// <summary>
        /// Get Measurement Points
        /// </summary>
        /// <returns>The points</returns>
        public override AsiPoint3DCollection GetMeasurementPoints()
        {
    	    // The origin is added after the base points, so it is always the last entry in the
    	    // returned collection.
    	    AsiPoint3DCollection ret = base.GetMeasurementPoints();
            ret.Add(_transform.Origin);
        	return ret;
    	}

		/// <summary>
		/// Log file string
		/// </summary>
		/// <returns>The log file line</returns>
		public override string LogFileString()
		{
			// The angles and range are written as raw doubles with no unit conversion.
			return string.Format(
					 "{0}, {1}, {2}, {3}, {4}, {5}, {6}",
					base.ToString(),Azimuth,Elevation,
					Range,Alpha,Beta,Gamma);
		}

        /// <summary>
        /// The point used by the converters
        /// </summary>
        [Browsable(false)]
        public AsiPoint3D ConverterPoint
        {
            get
            {
                return _transform.Origin;
            }
            // The setter ignores the value, so the point can only change by replacing Transform.
            set
            {
            }
        }
    }

	/// <summary>
	/// Action to measure trihedral
	/// </summary>
	public class TrihedralAction : Action
	{
		int _tid;
		ClrController _controller;
        string _sLabel = "Trihedral";

        /// <summary>
        /// Constructor
        /// </summary>
        public TrihedralAction()
            : base()
        {
        }

        /// <summary>
        /// The label for this trihedral
        /// </summary>
        [Description("The name for the results")]
        [Category("Parameters")]
        public string Label
        {
            get { return this._sLabel; }
            set { this._sLabel = value; }
        }

        /// <summary>
        /// Executing the action
        /// </summary>
        /// <param name="controller"></param>
        public override void Execute(ClrController controller)
        {
        	// The controller is kept so the handlers can unsubscribe later, since the events reach
        	// them without it.
        	_controller = controller;
            // Add subscriptions
            controller.OnMeasuredTrihedral += new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(controller_OnMeasuredTrihedral);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            // Initiate a trihedral
            _tid = controller.MeasureTrihedral();
            // A negative id is an error code rather than a transaction id; it is cast to ClrError,
            // and no result event will come for it.
            if (_tid < 0)
            {
                // Remove subscriptions
                controller.OnMeasuredTrihedral -= new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(controller_OnMeasuredTrihedral);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                ClrError code = (ClrError)_tid;
                // On failure the caller still gets exactly one done event, with a default
                // transform and zero quality.
                TrihedralActionData data = new TrihedralActionData(this.Label,new AsiABGTransformationMatrix(),0.0,code, ClrController.ErrorLookup(code));
                FireEventDone(data);
            }
        }

        void controller_OnMeasuredTrihedral(object sender, ClrEventArgsTxn<TxnClrMeasureTrihedral> e)
        {
            // Other transactions on the shared controller also raise this event, so only the one
            // this action started is handled.
            if (_tid == e.TransID)
            {
	            // Clearing the id first means a repeat event for the same transaction no longer
	            // matches.
	            _tid = 0;
	            if (_controller != null)
	            {
	                // Remove subscriptions
	                _controller.OnMeasuredTrihedral -= new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(controller_OnMeasuredTrihedral);
	                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
	            }
                // Compute transformation matrix; an error reply carries no transaction
                TxnClrMeasureTrihedral txn = e.Txn ?? new TxnClrMeasureTrihedral();
                AzElRange aer = new AzElRange(txn.Az, txn.El, txn.Range);
                AsiPoint3D point = aer.ToAsiPoint3D();
                AsiABGTransformationMatrix transform = new AsiABGTransformationMatrix(point.X, point.Y, point.Z, txn.Alpha, txn.Beta, txn.Gamma);
	            TrihedralActionData data = new TrihedralActionData(this.Label, transform, txn.Quality, e.Error.ErrorCode, e.Error.ErrorString);
	            FireEventDone(data);
            }
        }

        void controller_OnStop(object sender, ClrEventArgs e)
        {
            // Stop is not tied to a transaction id, so any stop ends this action and reports error
            // -10016.
            if (_controller != null)
            {
                // Remove subscriptions
                _controller.OnMeasuredTrihedral -= new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(controller_OnMeasuredTrihedral);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }
            _tid = 0;
            TrihedralActionData data = new TrihedralActionData(this.Label, new AsiABGTransformationMatrix(), 0.0, ClrError.CLR_E_USER_STOP, ClrController.ErrorLookup(ClrError.CLR_E_USER_STOP));
            FireEventDone(data);
        }

		/// <summary>
		/// Sets parameters.
		/// </summary>
		/// <param name="substrs">The sub strings.</param>
		/// <returns>Success or Failure</returns>
		public override bool SetParameters (string[] substrs)
		{
			bool ret = false;
			// Only index 1, the label, is read, so extra fields are ignored; fewer than two fields
			// returns false and keeps the old label.
			if (substrs.Length >= 2)
			{
				ret = true;
				try
				{
					_sLabel = substrs[1];
				}
				catch (Exception)
				{
					ret = false;
				}
			}
			return ret;
		}
	}
}
