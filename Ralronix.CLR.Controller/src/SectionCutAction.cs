/*
 * Runs a section-cut scan on a ClrController and reports the measured points through the base
 * action's progress and done events. The public properties and SetParameters both write straight
 * into one TxnClrSectionCut, and Execute passes that object to MeasureSectionCut. Execute attaches
 * three controller handlers. Each scan-data batch is reported as progress and is also added to a
 * running list. Either the matching done event or a stop event detaches all three handlers and
 * reports the whole list as the final result. A negative request ID ends the action at once, with
 * that value as the error.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.Comm;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
    /// <summary>
    /// Section cut action
    /// </summary>
    public class SectionCutAction : Action
    {
        /// <summary>
        /// Transaction ID returned by MeasureSectionCut. A negative value is an error code rather
        /// than an ID, and the field is reset to 0 once the action has finished.
        /// </summary>
        private int _tid;
        /// <summary>
        /// Controller given to Execute, kept so the handlers can detach themselves from it. It
        /// stays null until Execute runs.
        /// </summary>
        private ClrController _controller;
        /// <summary>
        /// Default result name, used as the label in every progress and done event unless Label or
        /// SetParameters replaces it.
        /// </summary>
        private string _sLabel = "SectionCut";
        /// <summary>
        /// Single request object holding every scan parameter. All the public properties and
        /// SetParameters read and write it directly, and Execute sends it as it stands, so values
        /// set after Execute do not reach a request already sent.
        /// </summary>
        private TxnClrSectionCut _sectCut = new TxnClrSectionCut();
        /// <summary>
        /// Points gathered over the whole run. Execute replaces it with a new empty list, so points
        /// from an earlier run are not carried into the next result.
        /// </summary>
        private MList<AzElRangeQuality> _actionPoints;

        /// <summary>
        /// ctor for section cut action
        /// </summary>
        public SectionCutAction() { }
        /// <summary>
        /// Arbitrary label assigned to this action
        /// </summary>
        [Category("Parameters"), Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        //PlaneNormal and PlanePoint
        /// <summary>
        /// Azimuth angle of plane normal
        /// </summary>
        [Category("PlaneNormal"), Description("The azimuth plane normal value"), TypeConverter(typeof(AngleConverter))]
        public double AzPlnNormal
        { get { return _sectCut.PlaneNormal.Az; } set { _sectCut.PlaneNormal.Az = value; } }

        /// <summary>
        /// Elevation angle for plane normal
        /// </summary>
        [Category("PlaneNormal"), Description("The elevation plane normal value"), TypeConverter(typeof(AngleConverter))]
        public double ElPlnNormal
        { get { return _sectCut.PlaneNormal.El; } set { _sectCut.PlaneNormal.El = value; } }

        /// <summary>
        /// Range of plane normal value
        /// </summary>
        [Category("PlaneNormal"), Description("The range plane normal value"), TypeConverter(typeof(LinearConverter))]
        public double RangePlnNormal
        { get { return _sectCut.PlaneNormal.Range; } set { _sectCut.PlaneNormal.Range = value; } }

        /// <summary>
        /// azimuth angle of plane point
        /// </summary>
        [Category("PlanePoint"), Description("The azimuth plane point value"), TypeConverter(typeof(AngleConverter))]
        public double AzPlnPoint
        { get { return _sectCut.PlanePoint.Az; } set { _sectCut.PlanePoint.Az = value; } }

        /// <summary>
        /// Elevation angle of plane point
        /// </summary>
        [Category("PlanePoint"), Description("The elevation plane point value"), TypeConverter(typeof(AngleConverter))]
        public double ElPlnPoint
        { get { return _sectCut.PlanePoint.El; } set { _sectCut.PlanePoint.El = value; } }

        /// <summary>
        /// Range of plane point
        /// </summary>
        [Category("PlanePoint"), Description("The range plane point value"), TypeConverter(typeof(LinearConverter))]
        public double RangePlnPoint
        { get { return _sectCut.PlanePoint.Range; } set { _sectCut.PlanePoint.Range = value; } }

        //ScanStart and ScanEnd
        /// <summary>
        /// Azimuth angle of scan start
        /// </summary>
        [Category("ScanStart"), Description("The azimuth scan start value"), TypeConverter(typeof(AngleConverter))]
        public double AzScanStart
        { get { return _sectCut.ScanStart.Az; } set { _sectCut.ScanStart.Az = value; } }

        /// <summary>
        /// Elevation of scan start
        /// </summary>
        [Category("ScanStart"), Description("The elevation scan start value"), TypeConverter(typeof(AngleConverter))]
        public double ElScanStart
        { get { return _sectCut.ScanStart.El; } set { _sectCut.ScanStart.El = value; } }

        /// <summary>
        /// Range of scan start
        /// </summary>
        [Category("ScanStart"), Description("The range scan start value"), TypeConverter(typeof(LinearConverter))]
        public double RangeScanStart
        { get { return _sectCut.ScanStart.Range; } set { _sectCut.ScanStart.Range = value; } }

        /// <summary>
        /// Azimuth angle of scan end
        /// </summary>
        [Category("ScanEnd"), Description("The azimuth scan end value"), TypeConverter(typeof(AngleConverter))]
        public double AzScanEnd
        { get { return _sectCut.ScanEnd.Az; } set { _sectCut.ScanEnd.Az = value; } }

        /// <summary>
        /// Elevation angle of scan end
        /// </summary>
        [Category("ScanEnd"), Description("The elevation scan end value"), TypeConverter(typeof(AngleConverter))]
        public double ElScanEnd
        { get { return _sectCut.ScanEnd.El; } set { _sectCut.ScanEnd.El = value; } }

        /// <summary>
        /// Range of scan end
        /// </summary>
        [Category("ScanEnd"), Description("The range scan end value"), TypeConverter(typeof(LinearConverter))]
        public double RangeScanEnd
        { get { return _sectCut.ScanEnd.Range; } set { _sectCut.ScanEnd.Range = value; } }

        /// <summary>
        /// oblivian detection
        /// </summary>
        [Category("Parameters"), Description("oblivian detection")]
        public double QualityTreshold
        { get { return _sectCut.QualityThreshold; } set {_sectCut.QualityThreshold = value; } }

        /// <summary>
        /// reserved
        /// </summary>
        [Category("Parameters"), Description("Reserved")]
        public double Spare1
        { get { return _sectCut.Spare1; } set { _sectCut.Spare1 = (float)value; } }

        /// <summary>
        /// scan compensation
        /// </summary>
        [Category("Parameters"), Description("Compensations to perform on the measured points")]
        public Compensation Compensation
        { get { return _sectCut.Compensation; } set { _sectCut.Compensation = value; } }

        /// <summary>
        /// Increment distance
        /// </summary>
        [Category("Parameters"), Description("Approximate distance to move from one measurement to the next"), TypeConverter(typeof(LinearConverter))]
        public double MoveIncrementDist
        { get { return _sectCut.MoveIncrementDist; } set { _sectCut.MoveIncrementDist = (float)value; } }

        /// <summary>
        /// chord height
        /// </summary>
        [Category("Parameters"), Description("Maximum chord height allowed"), TypeConverter(typeof(LinearConverter))]
        public double ChordHeightLimit
        { get { return _sectCut.ChordHeightLimit; } set { _sectCut.ChordHeightLimit = (float)value; } }

        /// <summary>
        /// contiguous low threshold measurements
        /// </summary>
        [Category("Parameters"), Description("Maximum number contiguous low threshold points")]
        public double MaxContigLowQual
        { get { return _sectCut.MaxContigLowQual; } set { _sectCut.MaxContigLowQual = (float)value; } }

        /// <summary>
        /// Maximum Points To Measure
        /// </summary>
        [Category("Parameters"), Description("Maximum number of points to measure")]
        public int MaxPointsToMeasure
        { get { return _sectCut.MaxPointsToMeasure; } set { _sectCut.MaxPointsToMeasure = value; } }

        /// <summary>
        /// Execute the scan
        /// </summary>
        /// <param name="controller"></param>
        override public void Execute(ClrController controller)
        {
            // Stored before the handlers are attached, so every handler can find the controller to
            // detach from.
            _controller = controller;
            _actionPoints = new MList<AzElRangeQuality>();
            // All three handlers are attached before the request is sent. This means events the
            // controller raises while MeasureSectionCut runs, or right after it returns, still
            // reach this action.
            controller.OnScanData += controller_OnScanData;
            controller.OnStop += controller_OnStop;
            controller.OnSectionCutDone += controller_OnSectionCutDone;
            // The request carries the parameter values as they are at this moment. A negative
            // result is an error code rather than a transaction ID.
            _tid = _controller.MeasureSectionCut(_sectCut);
            if (_tid < 0)
            {
                // unsuccessful, clear event handlers and generate event
                controller.OnScanData -= controller_OnScanData;
                controller.OnStop -= controller_OnStop;
                controller.OnSectionCutDone -= controller_OnSectionCutDone;
                // The negative ID is reinterpreted as a ClrError value, and its text comes from
                // ErrorLookup. The done event then carries the still-empty point list.
                ClrError e = (ClrError)_tid;
                ScanActionData sdata = new ScanActionData(Label, 0, _actionPoints, e, ClrController.ErrorLookup(e));
                FireEventDone(sdata);
            }
        }
        /// <summary>
        /// Event handler for OnSectionCutDone
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controller_OnSectionCutDone(object sender, ClrEventArgsTxn<TxnClrSectionCut> e)
        {
            // Only the done event for this action's own transaction is handled. Done events for
            // other transactions leave all three handlers attached.
            if (_tid == e.TransID)
            {
                // Marks the action as finished before the handlers are removed and the result is
                // reported.
                _tid = 0;
                // _controller is null only if this handler runs without Execute having stored it.
                // In that case there is nothing to detach.
                if (_controller != null)
                {
                    _controller.OnScanData -= controller_OnScanData;
                    _controller.OnStop -= controller_OnStop;
                    _controller.OnSectionCutDone -= controller_OnSectionCutDone;
                }
                // The done event carries every point gathered across all scan-data batches,
                // together with the controller's error code and text for this transaction.
                ScanActionData sdata = new ScanActionData(Label, 0, _actionPoints, e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(sdata);
            }
        }
        /// <summary>
        /// Event handler for OnStop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            // A stop ends the action whatever the transaction ID is. The points gathered so far
            // are still returned, marked with the controller-stopped error and its looked-up text.
            _tid = 0;
            if (_controller != null)
            {
                _controller.OnScanData -= controller_OnScanData;
                _controller.OnStop -= controller_OnStop;
                _controller.OnSectionCutDone -= controller_OnSectionCutDone;
            }
            ScanActionData sdata = new ScanActionData(Label, 0, _actionPoints, ClrError.ClrErrorControllerStopped, ClrController.ErrorLookup(ClrError.ClrErrorControllerStopped));
            FireEventDone(sdata);
        }
        /// <summary>
        /// Event handler for OnScanData
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controller_OnScanData(object sender, ClrEventArgsTxn<TxnClrScanData> e)
        {
            // Failed batches, and batches with no transaction or no scan data, are dropped without
            // adding points or raising a progress event.
            if (e.Success == false || e.Txn == null || e.Txn.ScanData == null)
                return;
            // A fresh list is made for each batch, so a progress event holds only that batch's
            // points while _actionPoints keeps the running total. For example, batches of 3 and
            // then 5 points give progress events of 3 and 5 points and a done list of 8.
            MList<AzElRangeQuality> accumPoints = new MList<AzElRangeQuality>();
            AzElRangeQuality azelr;
            foreach (AzElRangeVectorQuality pt in e.Txn.ScanData)
            {
                // Each vector point becomes an AzElRangeQuality built from its Point and Quality.
                // The same instance is added to both the running list and the batch list.
                azelr = new AzElRangeQuality(pt.Point, pt.Quality);
                _actionPoints.Add(azelr);
                accumPoints.Add(azelr);
            }
            ScanActionData sdata = new ScanActionData(Label, 0, accumPoints, e.Error.ErrorCode, e.Error.ErrorString);
            FireEventProgress(sdata);
        }

        /// <summary>
        /// Set the parameters from a list of string arguments
        /// </summary>
        /// <param name="substrs">list of parameters</param>
        /// <returns>true if successful</returns>
        override public bool SetParameters(string[] substrs)
        {
            // substrs must not be null, because its Length is read outside the try block and a
            // null array throws instead of returning false. With fewer than 21 entries the method
            // returns false and changes nothing.
            bool bOk = false;
            // Entry 0 is never read. Entries 1 to 20 map in order to: label, plane normal
            // Az/El/Range, plane point Az/El/Range, scan start Az/El/Range, scan end Az/El/Range,
            // quality threshold, spare, compensation, move increment, chord height, maximum
            // contiguous low-quality count and maximum points.
            if (substrs.Length >= 21)
            {
                bOk = true;
                try
                {
                    // The label is written before any conversion is tried, so it stays changed
                    // even if a later entry fails to parse.
                    _sLabel = substrs[1];
                    // Angles and ranges arrive in the user's display units and pass through
                    // DisplayFormat to the controller's angular or linear units before they are
                    // stored.
                    double dAz = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[2]));
                    double dEl = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[3]));
                    double dRange = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[4]));
                    _sectCut.PlaneNormal.Az = dAz;
                    _sectCut.PlaneNormal.El = dEl;
                    _sectCut.PlaneNormal.Range = dRange;

                    dAz = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[5]));
                    dEl = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[6]));
                    dRange = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[7]));
                    _sectCut.PlanePoint.Az = dAz;
                    _sectCut.PlanePoint.El = dEl;
                    _sectCut.PlanePoint.Range = dRange;

                    dAz = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[8]));
                    dEl = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[9]));
                    dRange = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[10]));
                    _sectCut.ScanStart.Az = dAz;
                    _sectCut.ScanStart.El = dEl;
                    _sectCut.ScanStart.Range = dRange;

                    dAz = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[11]));
                    dEl = DisplayFormat.TheInstance.UserUnitsToAngularUnits(Convert.ToDouble(substrs[12]));
                    dRange = DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[13]));
                    _sectCut.ScanEnd.Az = dAz;
                    _sectCut.ScanEnd.El = dEl;
                    _sectCut.ScanEnd.Range = dRange;

                    // Quality threshold, spare, contiguous low-quality count and maximum points
                    // are stored as given, with no unit conversion.
                    _sectCut.QualityThreshold = Convert.ToDouble(substrs[14]);
                    _sectCut.Spare1 = (float)Convert.ToDouble(substrs[15]);
                    // Compensation is matched by enum member name, ignoring case, using the type
                    // of the current value. An unknown name throws, which makes the method return
                    // false.
                    _sectCut.Compensation = (Compensation)Enum.Parse(_sectCut.Compensation.GetType(), substrs[16], true);
                    // Both distances are converted to linear units first and then narrowed to
                    // float.
                    _sectCut.MoveIncrementDist = (float)DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[17]));
                    _sectCut.ChordHeightLimit = (float)DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[18]));
                    _sectCut.MaxContigLowQual = (float)Convert.ToDouble(substrs[19]);
                    // This entry must be a whole number. Text such as "3.5" makes Convert.ToInt32
                    // throw, so the method returns false.
                    _sectCut.MaxPointsToMeasure = Convert.ToInt32(substrs[20]);

                }
                catch (Exception)
                {
                    // Fields assigned before the failing entry keep their new values, and only the
                    // return value signals the failure. For example, a bad entry 17 leaves the
                    // label, all four points, threshold, spare and compensation already updated.
                    bOk = false; // failed conversion
                }
            }
            return bOk;
        }
    }

}
