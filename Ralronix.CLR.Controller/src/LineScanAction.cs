/*
 * Drives a zigzag line scan on a ClrController and reports the points it keeps as ScanActionData.
 * Execute subscribes to the controller's scan-data and group-done events, opens a group, sends one
 * ScanLine per segment built by CalcScanLines, then closes the group. Points above RequiredQuality
 * from every scan-data batch collect in one shared list. Each batch is reported as progress, and
 * the whole list is reported when the matching group-done arrives. SetParameters fills the same
 * fields the property grid edits, converting from user units first.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Action that does one or more line scans
	/// </summary>
	public class LineScanAction : Action
	{
		/// <summary>
		/// Holds the latest transaction id from StartGroup, ScanLine or EndGroup; negative values
		/// are ClrError codes, and after a successful Execute it holds the EndGroup id that
		/// controller_OnGroupDone matches against.
		/// </summary>
		int _tid;
        string _sLabel = "LineScan";
        /// <summary>
        /// The getters return these instances themselves, so edits made through the property grid
        /// or SetParameters change the fields in place.
        /// </summary>
        PropertyGridPoint _Start = new PropertyGridPoint();
        PropertyGridPoint _End = new PropertyGridPoint();
        PropertyGridVector _Normal = new PropertyGridVector();
        double _rCoverage;
        double _rPointSpacing;
        double _rRequiredQuality = 30.0;
        int _nStacking = 1;
        int _nLineCount = 10;
        int _nDecimation = 96;
        bool _bDoppler = true;
        ClrController _controller;
        /// <summary>
        /// Accumulates every kept point across all scan-data batches of one Execute; it is created
        /// only after StartGroup succeeds.
        /// </summary>
        private MList<AzElRangeQuality> _actionPoints;

        /// <summary>
        /// Constructor
        /// </summary>
        public LineScanAction()
            : base()
        {
        }

        /// <summary>
        /// The required quality of the returned points
        /// </summary>
        [Category("Parameters")]
        [Description("The required quality for returned points")]
        public double RequiredQuality
        {
            get { return this._rRequiredQuality; }
            set { this._rRequiredQuality = value; }
        }

        /// <summary>
        /// The label for the results
        /// </summary>
        [Description("The name for the results")]
        [Category("Parameters")]
        public string Label
        {
            get { return this._sLabel; }
            set { this._sLabel = value; }
        }

        /// <summary>
        /// Start position of line
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("Line Location"), Description("The start position")]
        public PropertyGridPoint Start
        {
            get { return this._Start; }
        }

         /// <summary>
        /// End position of line
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("Line Location"), Description("The end position")]
        public PropertyGridPoint End
        {
            get { return this._End; }
        }

        /// <summary>
        /// Normal vector of line
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("Line Orientation"), Description("The normal vector")]
        public PropertyGridVector Normal
        {
            get { return this._Normal; }
        }

        /// <summary>
        /// The point spacing
        /// </summary>
        [TypeConverter(typeof(AngleConverter))]
        [Category("Parameters"), Description("The angular point spacing requested")]
        public double PointSpacing
        {
            get { return this._rPointSpacing; }
            set { this._rPointSpacing = value; }
        }

        /// <summary>
        /// The coverage distance
        /// </summary>
        [TypeConverter(typeof(LinearConverter))]
        [Category("Parameters"), Description("The distance on other side of the Line to scan")]
        public double Coverage
        {
            get { return this._rCoverage; }
            set { this._rCoverage = value; }
        }

        /// <summary>
        /// The number of lines
        /// </summary>
        [Category("Parameters"), Description("The number of lines")]
        public int LineCount
        {
            get { return this._nLineCount; }
            set { this._nLineCount = value; }
        }

        /// <summary>
        /// The stacking value
        /// </summary>
        [Category("Parameters"), Description("The stacking value")]
        public int Stacking
        {
            get { return this._nStacking; }
            set { this._nStacking = value; }
        }

        /// <summary>
        /// The decimation value
        /// </summary>
        [Category("Parameters"), Description("The decimation value")]
        public int Decimation
        {
            get { return this._nDecimation; }
            set { this._nDecimation = value; }
        }

        /// <summary>
        /// Doppler on or off?
        /// </summary>
        [TypeConverter(typeof(BooleanConverter))]
        [Category("Parameters"), Description("Whether or not to use doppler during the scan")]
        public bool Doppler
        {
            get { return this._bDoppler; }
            set { this._bDoppler = value; }
        }

        /// <summary>
        /// Executing the action
        /// </summary>
        /// <param name="controller"></param>
        public override void Execute(ClrController controller)
        {
        	_controller = controller;
            // A positive id means the group opened; a negative one is an error code handled after
            // the block.
            _tid = _controller.StartGroup();
	        // Add subscriptions
            controller.OnScanData += new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
	        // The handlers are attached before any scan is sent, and both are detached again by
	        // the error path below or by the matching group-done.
	        controller.OnGroupDone += new EventHandler<ClrEventArgs>(controller_OnGroupDone);
	
	        if (_tid > 0)
	        {
	            // A fresh list per run, so points from an earlier Execute are not reported again.
	            _actionPoints = new MList<AzElRangeQuality>();
			
				// Calculate the scan lines
				MList<UserScanLine> scanLines = CalcScanLines();
	
				// Now perform the scan
				foreach(UserScanLine Scan in scanLines)
				{
					// _tid is overwritten by each scan id; EndGroup's id replaces it after the
					// loop unless a scan was rejected.
					_tid = _controller.ScanLine(Scan.ConvertTo(false));
					// A rejected scan stops sending further lines, but the group is still closed
					// below.
					if ( _tid <= 0)
					{
						break;
					}
				}
				// EndGroup runs even after an early break, so each successful StartGroup is paired
				// with an EndGroup.
				int endTid = _controller.EndGroup();
				if (_tid > 0)
					_tid = endTid;
	        }
			// Only negative ids reach this path: StartGroup failing, or a rejected ScanLine. In
			// that case no group-done will be matched, so the action detaches and finishes here.
			if (_tid < 0)
			{
	            // Remove subscriptions
	            controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
	            // Removing a new delegate works because delegates with the same target and method
	            // compare equal.
	            controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
	            // The negative id is itself the ClrError value, and ErrorLookup turns it into the
	            // text.
	            ClrError code = (ClrError)_tid;
	            // Whatever points were collected so far are reported. After a StartGroup failure,
	            // the list has not been created in this call.
	            ScanActionData data = new ScanActionData(this.Label,0,_actionPoints,code, ClrController.ErrorLookup(code));
	            FireEventDone(data);
			}
        }

        void controller_OnMeasuredUserScan(object sender, ClrEventArgsTxn<TxnClrScanData> e)
        {
            // Failed or empty replies are ignored and add nothing to the progress or the totals.
            if (!e.Success || e.Txn == null || e.Txn.ScanData == null)
            {
                return;
            }
            MList<AzElRangeQuality> measuredPoints = new MList<AzElRangeQuality>();
            // The transaction id is not checked, so any scan data the controller raises while
            // subscribed is collected.
            foreach (AzElRangeVectorQuality v in e.Txn.ScanData)
            {
                // The comparison is strict: with the default 30.0, a point of quality exactly 30.0
                // is dropped.
                if (v.Quality > this._rRequiredQuality)
                {
                    AzElRangeQuality aerq = new AzElRangeQuality(v.Point, v.Quality);
                    _actionPoints.Add(aerq);
                    measuredPoints.Add(aerq);
                }
            }
            ScanActionData data = new ScanActionData(this.Label, 0, measuredPoints, e.Error.ErrorCode, e.Error.ErrorString);
            // Progress carries only this batch's points, while _actionPoints keeps the running
            // total.
            FireEventProgress(data);
        }

        void controller_OnGroupDone(object sender, ClrEventArgs e)
        {
            // The group done is matched against _tid, which by now holds the EndGroup id.
            if (_tid == e.TransID)
            {
	            // Clearing the id before detaching means a second matching group-done cannot
	            // finish the action twice.
	            _tid = 0;
	            if (_controller != null)
	            {
	                // Remove subscriptions
	                _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
	                _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
	            }
	            // The final report carries all accumulated points and the group's error code and
	            // text.
	            ScanActionData data = new ScanActionData(this.Label, 0, _actionPoints, e.Error.ErrorCode, e.Error.ErrorString);
	            FireEventDone(data);
            }
        }

        /// <summary>
        /// Sets parameters.
        /// </summary>
        /// <param name="substrs">The sub strings.</param>
        /// <returns>Success or Failure</returns>
        public override bool SetParameters(string[] substrs)
        {
            bool ret = false;
            // Eighteen fields are needed: index 0 is not read, 1 is the label, 2–4 start, 5–7 end,
            // 8–10 normal, 11 line count, 12 coverage, 13 point spacing, 14 stacking, 15
            // decimation, 16 doppler, and 17 required quality.
            if (substrs.Length >= 18)
            {
                ret = true;
                try
                {
                    // All Convert calls run before any field is written, so a malformed number or
                    // boolean returns false and leaves the action unchanged.
                    double x1 = Convert.ToDouble(substrs[2]);
                    double y1 = Convert.ToDouble(substrs[3]);
                    double z1 = Convert.ToDouble(substrs[4]);
                    double x2 = Convert.ToDouble(substrs[5]);
                    double y2 = Convert.ToDouble(substrs[6]);
                    double z2 = Convert.ToDouble(substrs[7]);
                    double x3 = Convert.ToDouble(substrs[8]);
                    double y3 = Convert.ToDouble(substrs[9]);
                    double z3 = Convert.ToDouble(substrs[10]);
                    double r2 = Convert.ToDouble(substrs[12]);
                    double r4 = Convert.ToDouble(substrs[13]);
                    double r17 = Convert.ToDouble(substrs[17]);
                    int i1 = Convert.ToInt32(substrs[11]);
                    int i2 = Convert.ToInt32(substrs[14]);
                    int i3 = Convert.ToInt32(substrs[15]);
                    bool b1 = Convert.ToBoolean(substrs[16]);
                    _sLabel = substrs[1];
                    AsiPoint3D P1 = new AsiPoint3D(x1, y1, z1);
                    // Coordinates arrive in user display units and are stored in point, vector,
                    // linear and angular units via DisplayFormat.
                    P1 = DisplayFormat.TheInstance.UserUnitsToPointUnits(P1);
                    _Start.X = P1.X;
                    _Start.Y = P1.Y;
                    _Start.Z = P1.Z;
                    AsiPoint3D P2 = new AsiPoint3D(x2, y2, z2);
                    P2 = DisplayFormat.TheInstance.UserUnitsToPointUnits(P2);
                    _End.X = P2.X;
                    _End.Y = P2.Y;
                    _End.Z = P2.Z;
                    AsiVector3D V1 = new AsiVector3D(x3, y3, z3);
                    V1 = DisplayFormat.TheInstance.UserUnitsToVectorUnits(V1);
                    _Normal.I = V1.I;
                    _Normal.J = V1.J;
                    _Normal.K = V1.K;
                    _rCoverage = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r2);
                    _rPointSpacing = DisplayFormat.TheInstance.UserUnitsToAngularUnits(r4);
                    _nLineCount = i1;
                    _nStacking = i2;
                    _nDecimation = i3;
                    _rRequiredQuality = r17;
                    _bDoppler = b1;
                }
                catch (Exception)
                {
                    ret = false;
                }
            }
            return ret;
        }

		MList<UserScanLine> CalcScanLines()
		{
			MList<UserScanLine> ret = new MList<UserScanLine>();
			
			AsiTransformationMatrix M = new AsiTransformationMatrix();
			
			// Construct Normal and Unitize it
			AsiVector3D Normal = new AsiVector3D(_Normal.I, _Normal.J, _Normal.K);
			// Unitizing both direction vectors makes the cross product below a unit-scale
			// perpendicular when Normal is at right angles to the path.
			Normal.UnitizeThis();
			
			// Construct Start and End
			AsiPoint3D Start = new AsiPoint3D( _Start.X, _Start.Y, _Start.Z );
			AsiPoint3D End = new AsiPoint3D( _End.X, _End.Y, _End.Z );
			
			// Construct Path Vector
			AsiVector3D PathVector = new AsiVector3D(Start, End);
			PathVector.UnitizeThis();
			
			// Construct Tangent
			AsiVector3D Tangent = Normal.Cross(PathVector);
			Tangent.UnitizeThis();
	
	
			// Create a transformation matrix
			// from PathVector and Tangent
			// Origin is Start
			M.SetTransform(Start, PathVector, Tangent);
	
			// Determine the line length;
			double rLen = Start.Distance(End)/(double)_nLineCount;
			
			// Calculate list of lines to scan
			AsiPoint3DCollection PC = new AsiPoint3DCollection(); // Point candidates
			// LineCount+1 points bound LineCount segments; with LineCount 0 only one point is made
			// and no line is produced.
			for (int LineNumber = 0; LineNumber < _nLineCount+1; LineNumber++)
			{
				bool OddLine = (LineNumber%2) == 0 ? false :true;
				
				// x/y/z
				double x = LineNumber*rLen;
				// Even-numbered points sit at +Coverage and odd ones at −Coverage, so consecutive
				// points alternate sides and form the zigzag.
				double y = OddLine ? -this._rCoverage : this._rCoverage;
				AsiPoint3D P = new AsiPoint3D(x,y,0.0);
				
				// Perform transform
				P = M.Multiply(P);
				
				// Add to the list
				PC.Add(P);
			}
			// Convert the transformed points to a list of ScanLine arguments (Lines)
			for (int ii = 0; ii < PC.Count-1; ii++)
			{
                // Each consecutive pair of transformed points becomes one scan line from PC[ii] to
                // PC[ii+1], with both ends converted to azimuth, elevation and range by AzElRange.
                UserScanLine S = new UserScanLine();
                AzElRange aer = new AzElRange();
                aer.Set(PC[ii]);
                S.Azimuth1 = aer.Az;
                S.Elevation1 = aer.El;
                S.Range1 = aer.Range;
                aer.Set(PC[ii + 1]);
                S.Azimuth2 = aer.Az;
                S.Elevation2 = aer.El;
                S.Range2 = aer.Range;
                // Every line gets the same decimation, doppler, spacing and stacking settings, and
                // a fixed reflection noise floor of 0.0.
                S.Decimation = this._nDecimation;
                S.Doppler = this._bDoppler;
                S.PointSpacing = this._rPointSpacing;
                S.Stacking = this._nStacking;
                S.ReflectionNoiseFloor = 0.0;
                ret.Add(S);
			}
			return ret;
		}
	}
}
