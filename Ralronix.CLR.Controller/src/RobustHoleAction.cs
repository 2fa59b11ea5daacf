/*
 * Measures a hole with a scanning controller and reports the fitted circle as the result of this
 * action. Execute either scans straight away along the nominal normal, or first measures four
 * surface points around the hole in one command group and fits a plane whose normal is used for
 * the scan instead. Both paths end in StarScan, which hands the work to a StarScanAction and
 * returns at once. Scan progress events collect each successful line into _scanData, and the
 * completion event runs FitRobustHole on it and fires the done event. FitRobustHole fits a
 * reweighted plane away from the hole, splits and projects each scan line, moves a sphere centre
 * iteratively until it sits on the line ends, then fits, filters and grades a circle; _findPlane
 * marks the phase in which the plane-measurement handlers are attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using System.IO;

namespace Ralronix.CLR.Controller
{
    public class RobustHoleAction : Ralronix.CLR.Controller.Action, IPointConverter, IVectorConverter
    {
        #region Fields
        /// <summary>
        /// Scan and action error codes equal to this value count as success; it is compared after
        /// being cast to ClrError.
        /// </summary>
        private const int ErrOpSuccess = -10000;
        /// <summary>
        /// Code written into e.Data whenever a step in FitRobustPlane or FitRobustHole gives up,
        /// paired with one of the ROBUSTHOLEERROR resource messages.
        /// </summary>
        private const int ErrRangeHoleNotCalculated = -10002;

        /// <summary>
        /// Transaction id of the plane-measurement group: set by StartGroup and then by EndGroup,
        /// treated as an error code when negative, and cleared to 0 once the group is done or the
        /// action stops.
        /// </summary>
        private int _tid;

        /// <summary>
        /// Nominal hole centre in Cartesian coordinates; the ray from the origin through this point
        /// also acts as the sight line in MeasurePlanePoints and FitRobustPlane.
        /// </summary>
        private double _rX = 0.0;
        private double _rY = 0.0;
        private double _rZ = 0.0;

        /// <summary>
        /// Nominal normal, used for the scan unless MeasurePlane replaces it with a measured plane
        /// normal.
        /// </summary>
        private double _rI = 0.0;
        private double _rJ = 0.0;
        private double _rK = 1.0;

        /// <summary>
        /// Nominal radius; besides the scan radius it sets the ball radius handed to FitRobustHole
        /// as 1.6 times this value.
        /// </summary>
        private double _rR = 1.0;
        private double _rChamferEdge = 0.0;
        private double _radiusFactor = 1.0;
        /// <summary>
        /// When true, Execute measures the surrounding plane before scanning.
        /// </summary>
        private bool _bMeasurePlane = false;

        private int _nScanLines = 9;
        private int _nStacking = 4;
        private double _rClearanceZone = 0.005;
        /// <summary>
        /// Point spacing handed to the scan and reused by the edge filters, where twice this value
        /// is the largest gap allowed between neighbouring points.
        /// </summary>
        private double _rPointSpacing = 0.762 / 1000.0;

        /// <summary>
        /// Points must have quality strictly above this value to enter any fit; the scan itself
        /// asks for quality 0, so every point is still returned and logged.
        /// </summary>
        private double _rScanQualityThreshold = 30.0;

        /// <summary>
        /// Normal actually used for the current scan, either the nominal one or the measured plane
        /// normal; it feeds FitRobustHole and the logs.
        /// </summary>
        private double _rUsedI = 0.0;
        private double _rUsedJ = 0.0;
        private double _rUsedK = 1.0;

        private int _sphereIterations = 100;
        private int _minimumPlaneFitPoints = 100;
        private double _allowedDeviationFromFitPlane = 0.25 / 1000.0;
        private double _convergenceThreshold = 0.01 / 1000.0;
        private double _nbSigmaCircleFitRejection = 3.0;
        /// <summary>
        /// Fifteen degrees converted to radians (about 0.2618), because FitRobustPlane compares it
        /// with a Math.Acos result.
        /// </summary>
        private double _angleToNominalRejection = 15.0 * (Math.PI / 180.0);
        private int _pointsInThreshold = 100;

        private string _sLabel = "RobustHole";
        /// <summary>
        /// One list per successful scan progress event; cleared at the start of each scan and read
        /// by the completion handler and writeLog.
        /// </summary>
        private List<List<AzElRangeQuality>> _scanData = new List<List<AzElRangeQuality>>();
        private int _nDecimation = 96;
        private bool _bDoppler = true;

        /// <summary>
        /// True only while the plane-measurement handlers are attached, so controller_OnStop knows
        /// it must detach them and report.
        /// </summary>
        private bool _findPlane = false;
        /// <summary>
        /// Surface points gathered by _controller_OnMeasuredSurface during plane measurement; a new
        /// collection is made for each measurement.
        /// </summary>
        private AsiPoint3DCollection _findPlanePoints = null;

        private ClrController _controller = null;
        /// <summary>
        /// Time the scan was started, used for the total time span written to the log.
        /// </summary>
        private DateTime _before;
        #endregion Fields

        #region Constructors

        public RobustHoleAction()
		{

        }

        #endregion Constructors


        #region Properties


        /// <summary>
        /// Name copied into every LineActionData this action fires.
        /// </summary>
        [DescriptionAttribute("The name for the results"),
        CategoryAttribute("Parameters")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        [DescriptionAttribute("The X position"),
            CategoryAttribute("Circle Location"),
            TypeConverter(typeof(Point3DConverter))]
        public Double X
        {
            get { return _rX; }
            set { _rX = value; }
        }

        [DescriptionAttribute("The Y position"),
            CategoryAttribute("Circle Location"),
            TypeConverter(typeof(Point3DConverter))]
        public Double Y
        {
            get { return _rY; }
            set { _rY = value; }
        }

        [DescriptionAttribute("The Z position"),
            CategoryAttribute("Circle Location"),
            TypeConverter(typeof(Point3DConverter))]
        public Double Z
        {
            get { return _rZ; }
            set { _rZ = value; }
        }

        [DescriptionAttribute("The normal vector in X direction"),
            CategoryAttribute("Circle Orientation"),
            TypeConverter(typeof(Point3DConverter))]
        public Double I
        {
            get { return _rI; }
            set { _rI = value; }
        }

        [DescriptionAttribute("The normal vector in Y direction"),
            CategoryAttribute("Circle Orientation"),
            TypeConverter(typeof(Point3DConverter))]
        public Double J
        {
            get { return _rJ; }
            set { _rJ = value; }
        }

        [DescriptionAttribute("The normal vector in Z direction"),
            CategoryAttribute("Circle Orientation"),
            TypeConverter(typeof(Point3DConverter))]
        public Double K
        {
            get { return _rK; }
            set { _rK = value; }
        }

        /// <summary>
        /// Also sets the ball radius (1.6 times this) and, with RadiusFactor, the radius of the
        /// test for surface points inside the fitted hole.
        /// </summary>
        [DescriptionAttribute("The design radius of the circle"),
            CategoryAttribute("Circle Parameters"),
            TypeConverter(typeof(LinearConverter))]
        public Double Radius
        {
            get { return _rR; }
            set { _rR = value; }
        }

        /// <summary>
        /// Added to Radius and ChamferEdge both for the star scan radius and for the distance of
        /// the four plane-measurement points.
        /// </summary>
        [DescriptionAttribute("Distance to search for edge of hole."),
            CategoryAttribute("Parameters"),
            TypeConverter(typeof(LinearConverter))]
        public Double ClearanceZone
        {
            get { return _rClearanceZone; }
            set { _rClearanceZone = value; }
        }

        /// <summary>
        /// Passed unchanged to StarScanAction as its LineCount.
        /// </summary>
        [DescriptionAttribute("The scan line count"),
        CategoryAttribute("Parameters")]
        public int ScanLines
        {
            get { return _nScanLines; }
            set { _nScanLines = value; }
        }


        /// <summary>
        /// Passed unchanged to StarScanAction as its Stacking.
        /// </summary>
        [DescriptionAttribute("The stacking value"),
        CategoryAttribute("Parameters")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }

        /// <summary>
        /// Passed to the scan and used by RemoveDueToPointSpacing and RemoveDueToEdge as the
        /// expected gap between points.
        /// </summary>
        [DescriptionAttribute("The angular point spacing requested"),
        CategoryAttribute("Parameters"),
        TypeConverterAttribute(typeof(AngleConverter))]
        public double PointSpacing
        {
            get { return _rPointSpacing; }
            set { _rPointSpacing = value; }
        }



        /// <summary>
        /// Points at or below this quality are left out of the plane fit, the scan line split and
        /// the plane measurement.
        /// </summary>
        [DescriptionAttribute("The required quality for returned points"),
        CategoryAttribute("Parameters")]
        public double ScanQualityThreshold
        {
            get { return _rScanQualityThreshold; }
            set { _rScanQualityThreshold = value; }
        }



        /// <summary>
        /// Widens the band excluded from the plane fit, enlarges the scan radius, and adds
        /// floor(ChamferEdge / PointSpacing) to the points RemoveDueToEdge steps back.
        /// </summary>
        [DescriptionAttribute("The points in the vicinity of the edge to be consider as part of a chamfer and are not considered on the feature"),
        CategoryAttribute("Parameters"),
            TypeConverter(typeof(LinearConverter))]
        public double ChamferEdge
        {
            get { return _rChamferEdge; }
            set { _rChamferEdge = value; }
        }


        /// <summary>
        /// Iteration cap for each FindEdges run; FitRobustHole runs it twice.
        /// </summary>
        [DescriptionAttribute("The maximum number of sphere iterations to perform"),
        CategoryAttribute("Parameters")]
        public int SphereIterations
        {
            get { return _sphereIterations; }
            set { _sphereIterations = value; }
        }


        /// <summary>
        /// FitRobustPlane fails when fewer candidate points than this remain after the distance and
        /// quality filters.
        /// </summary>
        [DescriptionAttribute("The minimum number of plane fit points to be considered valid"),
        CategoryAttribute("Parameters")]
        public int MinimumPlaneFitPoints
        {
            get { return _minimumPlaneFitPoints; }
            set { _minimumPlaneFitPoints = value; }
        }

        /// <summary>
        /// A scan point stays in a line only if it lies closer than this to the fitted plane.
        /// </summary>
        [DescriptionAttribute("The maximum deviation allowed for a point to be considered in the plane"),
        CategoryAttribute("Parameters"),
            TypeConverter(typeof(LinearConverter))]
        public double AllowedDeviationFromFitPlane
        {
            get { return _allowedDeviationFromFitPlane; }
            set { _allowedDeviationFromFitPlane = value; }
        }


        /// <summary>
        /// FindEdges stops once the sphere centre moves less than this in one pass.
        /// </summary>
        [DescriptionAttribute("The tolerance to stop iterating for sphere fit"),
        CategoryAttribute("Parameters"),
            TypeConverter(typeof(LinearConverter))]
        public double ConvergenceThreshold
        {
            get { return _convergenceThreshold; }
            set { _convergenceThreshold = value; }
        }

        /// <summary>
        /// Edge points whose radial deviation exceeds this many standard deviations get weight 0 in
        /// the final circle fit.
        /// </summary>
        [DescriptionAttribute("The number of standard deviations away from circle to be rejected"),
        CategoryAttribute("Parameters")]
        public double NbSigmaCircleFitRejection
        {
            get { return _nbSigmaCircleFitRejection; }
            set { _nbSigmaCircleFitRejection = value; }
        }

        /// <summary>
        /// Compared in radians with the angle between the fitted plane normal and the normal used
        /// for the scan.
        /// </summary>
        [DescriptionAttribute("The angle deviation away from nominal to reject the fit"),
        CategoryAttribute("Parameters"),
            TypeConverter(typeof(AngleConverter))]
        public double AngleToNominalRejection
        {
            get { return _angleToNominalRejection; }
            set { _angleToNominalRejection = value; }
        }

        /// <summary>
        /// Multiplies Radius to set the distance from the fitted centre within which surface points
        /// are counted against PointsInThreshold.
        /// </summary>
        [DescriptionAttribute("The number multiplied by the radius for a point to be considered in the hole for rejection"),
        CategoryAttribute("Parameters")]
        public double RadiusFactor
        {
            get { return _radiusFactor; }
            set { _radiusFactor = value; }
        }


        /// <summary>
        /// The fit is accepted only when fewer surface points than this lie within Radius *
        /// RadiusFactor of the fitted centre.
        /// </summary>
        [DescriptionAttribute("The number of point inside the calculated hole for the hole to be rejected"),
        CategoryAttribute("Parameters")]
        public int PointsInThreshold
        {
            get { return _pointsInThreshold; }
            set { _pointsInThreshold = value; }
        }


        /// <summary>
        /// Passed unchanged to StarScanAction.
        /// </summary>
        [DescriptionAttribute("The decimation value"),
        CategoryAttribute("Parameters")]
        public int Decimation
        {
            get { return _nDecimation; }
            set { _nDecimation = value; }
        }


        /// <summary>
        /// Passed unchanged to StarScanAction.
        /// </summary>
        [DescriptionAttribute("Whether or not to use doppler during the scan"),
        CategoryAttribute("Parameters"),
        TypeConverter(typeof(BooleanConverter))]
        public bool Doppler
        {
            get { return _bDoppler; }
            set { _bDoppler = value; }
        }

        /// <summary>
        /// Chooses between scanning along I, J, K directly and first fitting a plane to four
        /// surface measurements.
        /// </summary>
        [DescriptionAttribute("Whether or not to measure the plane to determine the nominal normal vector of hole"),
        CategoryAttribute("Parameters"),
        TypeConverter(typeof(BooleanConverter))]
        public bool MeasurePlane
        {
            get { return _bMeasurePlane; }
            set { _bMeasurePlane = value; }
        }


        #endregion Properties


        #region Methods

        /// <summary>
        /// Subscribes to OnStop before any command is sent so a stop during plane measurement can
        /// detach the handlers; the plane branch continues into StarScan from its group-done
        /// handler, so both branches end in a scan unless something fails.
        /// </summary>
        public override void Execute(ClrController controller)
        {
            _controller = controller;
            _controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);

            if (_bMeasurePlane)
            {
                MeasurePlanePoints();
            }
            else
            {
                StarScan(_rI, _rJ, _rK);
            }

        }

        /// <summary>
        /// Always detaches itself; only if plane measurement is still under way does it detach
        /// those handlers and fire done with _tid cleared to 0 as the error code, since no scan
        /// exists yet to report on its own.
        /// </summary>
        void controller_OnStop(object sender, ClrEventArgs e)
        {
            if (_controller != null)
            {
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);

                if (_findPlane)
                {
                    _controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrMeasure>>(_controller_OnMeasuredSurface);
                    _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindPlane_OnGroupDone);
                    _findPlane = false;

                    _tid = 0;

                    LineActionData ladDone = new LineActionData(this.Label, new AzElRangeQuality(0.0, 0.0, 0.0, 0.0), new AzElRange(), (ClrError)_tid, ClrController.ErrorLookup((ClrError)_tid));
                    this.FireEventDone(ladDone);
                }
            }
        }

        /// <summary>
        /// Sends one command group of four positioned surface measurements around the hole; their
        /// results arrive later through _controller_OnMeasuredSurface and
        /// _controllerFindPlane_OnGroupDone, which fits the plane.
        /// </summary>
        private void MeasurePlanePoints()
        {
            _findPlane = true;
            _findPlanePoints = new AsiPoint3DCollection();
            // Handlers are attached before the group starts so no measurement event can arrive
            // unobserved.
            _controller.OnMeasuredSurface += new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrMeasure>>(_controller_OnMeasuredSurface);
            _controller.OnGroupDone += new EventHandler<ClrEventArgs>(_controllerFindPlane_OnGroupDone);

            _tid = _controller.StartGroup();
            if (_tid > 0)
            {
                // create a vector from center to nominal location
                AsiPoint3D nomCenter = new AsiPoint3D(_rX, _rY, _rZ);
                AzElRange nomCenterAzElRange = new AzElRange(nomCenter);
                // Nudging the azimuth by 0.01 gives a second point beside the centre, whose offset
                // from it runs roughly across the sight line.
                nomCenterAzElRange.Az = nomCenterAzElRange.Az + .01;
                AsiVector3D directionVector = new AsiVector3D(new AsiPoint3D(), nomCenter);
                directionVector.UnitizeThis();

                // Find vector perpendicular to direction 
                AsiVector3D directionPerpendicular1 = new AsiVector3D(nomCenter, nomCenterAzElRange.ToAsiPoint3D());
                // Crossing the sight line with that sideways offset, then crossing back, yields
                // two unit vectors perpendicular to the sight line and to each other.
                AsiVector3D directionPerpendicular2 = directionVector.Cross(directionPerpendicular1);
                directionPerpendicular2.UnitizeThis();
                directionPerpendicular1 = directionPerpendicular2.Cross(directionVector);
                directionPerpendicular1.UnitizeThis();

                // The points sit at the same distance from the centre as the scan radius in
                // StarScan; e.g. radius 1.0, clearance 0.005 and chamfer 0 give 1.005.
                double distance = _rClearanceZone + _rR + _rChamferEdge;
                // The four targets go +p1, -p2, -p1, +p2, stepping a quarter turn around the
                // centre each time.
                AsiPoint3D measurePoint1 = nomCenter + (directionPerpendicular1 * distance);

                AsiPoint3D measurePoint2 = nomCenter - (directionPerpendicular2 * distance);

                AsiPoint3D measurePoint3 = nomCenter - (directionPerpendicular1 * distance);

                AsiPoint3D measurePoint4 = nomCenter + (directionPerpendicular2 * distance);

                AzElRange azelrangeMeasurePoint = new AzElRange(measurePoint1);
                // Each target is converted to range, azimuth and elevation because SetPosition
                // takes those polar values; MeasureSurface then records at that position.
                _controller.SetPosition(azelrangeMeasurePoint.Range, azelrangeMeasurePoint.Az, azelrangeMeasurePoint.El);

                _controller.MeasureSurface();

                azelrangeMeasurePoint = new AzElRange(measurePoint2);
                _controller.SetPosition(azelrangeMeasurePoint.Range, azelrangeMeasurePoint.Az, azelrangeMeasurePoint.El);

                _controller.MeasureSurface();

                azelrangeMeasurePoint = new AzElRange(measurePoint3);
                _controller.SetPosition(azelrangeMeasurePoint.Range, azelrangeMeasurePoint.Az, azelrangeMeasurePoint.El);

                _controller.MeasureSurface();

                azelrangeMeasurePoint = new AzElRange(measurePoint4);
                _controller.SetPosition(azelrangeMeasurePoint.Range, azelrangeMeasurePoint.Az, azelrangeMeasurePoint.El);

                _controller.MeasureSurface();

                // EndGroup's return replaces the start id and is the id OnGroupDone compares
                // against.
                _tid = _controller.EndGroup();
            }

            // A negative id from StartGroup or EndGroup means the group failed, so every handler
            // is removed and the error is reported at once with an empty result.
            if (_tid < 0)
            {
                _controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrMeasure>>(_controller_OnMeasuredSurface);
                _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindPlane_OnGroupDone);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                _findPlane = false;

                ClrError err = (ClrError)_tid;

                LineActionData ladDone = new LineActionData(this.Label, new AzElRangeQuality(0.0, 0.0, 0.0, 0.0), new AzElRange(), err, ClrController.ErrorLookup(err));
                this.FireEventDone(ladDone);

            }
        }

        /// <summary>
        /// Reacts only to the group whose id matches _tid and ignores all other groups finishing on
        /// the same controller.
        /// </summary>
        private void _controllerFindPlane_OnGroupDone(object sender, ClrEventArgs e)
        {
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrMeasure>>(_controller_OnMeasuredSurface);
                    _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindPlane_OnGroupDone);
                    _findPlane = false;
                }

                bool rotationCalculated = false;
                // A plane needs at least three points; with fewer, or when the fit returns null,
                // the action ends with an empty result and no scan.
                if (_findPlanePoints.Count > 2)
                {
                    AsiPlane fitPlane = AsiPlane.LSQ(_findPlanePoints);

                    if (fitPlane != null)
                    {
                        AsiVector3D nomVect = new AsiVector3D(new AsiPoint3D(), new AsiPoint3D(_rX, _rY, _rZ));

                        // The fitted normal has no fixed sign, so it is flipped to point the same
                        // way as the ray from the origin to the nominal centre; e.g. centre
                        // (0,0,5) turns a normal of (0,0,-1) into (0,0,1).
                        if (fitPlane.Vector.Dot(nomVect) < 0.0)
                        {
                            fitPlane.Vector.IJK(-fitPlane.Vector.I, -fitPlane.Vector.J, -fitPlane.Vector.K);
                        }

                        rotationCalculated = true;

                        // The scan is started from inside this handler, and OnStop stays attached
                        // for the scan phase.
                        StarScan(fitPlane.Vector.I, fitPlane.Vector.J, fitPlane.Vector.K);
                    }
                }

                if (!rotationCalculated)
                {
                    if (_controller != null)
                    {
                        _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                    }
                    _findPlane = false;

                    // _tid was cleared above, so the code reported here is ClrError 0.
                    ClrError err = (ClrError)_tid;

                    LineActionData ladDone = new LineActionData(this.Label, new AzElRangeQuality(0.0, 0.0, 0.0, 0.0), new AzElRange(), err, ClrController.ErrorLookup(err));
                    this.FireEventDone(ladDone);

                }
            }
        }

        /// <summary>
        /// Keeps only successful measurements above the quality threshold, converting the first
        /// azimuth, elevation and range of each into a Cartesian point.
        /// </summary>
        private void _controller_OnMeasuredSurface(object sender, ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrMeasure> e)
        {
            if (!e.Success)
                return;
            if (e.Txn == null)
                return;

            if (e.Txn.Quality > _rScanQualityThreshold)
            {
                AsiPoint3D pt = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1).ToAsiPoint3D();
                _findPlanePoints.Add(pt);
            }
        }

        /// <summary>
        /// Records the normal to use, configures and starts a star scan around the nominal centre,
        /// and logs the parameters; results come back through ssa_OnActionProgress and
        /// ssa_OnActionComplete.
        /// </summary>
        private void StarScan(double i, double j, double k)
        {
            _rUsedI = i;
            _rUsedJ = j;
            _rUsedK = k;

            // Make a ssStarScan
            StarScanAction ssa = new StarScanAction();

            ssa.OnActionComplete +=new EventHandler<ActionDataEventArgs>(ssa_OnActionComplete);
            ssa.OnActionProgress += new EventHandler<ActionDataEventArgs>(ssa_OnActionProgress);


            ssa.X = _rX;
            ssa.Y = _rY;
            ssa.Z = _rZ;
            ssa.I = _rUsedI;
            ssa.J = _rUsedJ;
            ssa.K = _rUsedK;
            // The scan circle reaches past the nominal edge by the chamfer band and the clearance;
            // e.g. 1.0 + 0 + 0.005 gives 1.005.
            ssa.Radius = _rR + _rChamferEdge + _rClearanceZone ;
            ssa.Stacking = _nStacking;
            ssa.LineCount = _nScanLines;
            ssa.PointSpacing = this._rPointSpacing;
            ssa.Decimation = this._nDecimation;
            ssa.Doppler = this._bDoppler;
            // Quality 0 asks for every point; filtering by _rScanQualityThreshold happens later,
            // so weak points still appear in the log.
            ssa.RequiredQuality = 0.0;

            // Cleared before the first log write, so the parameter log holds no points from an
            // earlier scan.
            this._scanData.Clear();
            // RobustHole.txt in a new log directory records the input parameters as the scan
            // starts.
            string scanResultFile = this._controller.Session.GenerateLogDirectory(true, DateTime.Now) + "RobustHole.txt";
            writeLog(scanResultFile, null, new TimeSpan(), new TimeSpan());
            _before = DateTime.Now;
            ssa.Execute(_controller); //returns right away
        }






        /// <summary>
        /// When the star scan finishes, fits the hole if the scan succeeded and fires the done
        /// event with either the fitted result or an empty one.
        /// </summary>
        private void ssa_OnActionComplete(object sender, ActionDataEventArgs e)
        {
            MList<AzElRangeQuality> scanpts = new MList<AzElRangeQuality>();
            for (int i = 0; i < _scanData.Count; i++)
            {
                for (int j = 0; j < _scanData[i].Count; j++)
                {
                    scanpts.Add(_scanData[i][j]);
                }
            }

            // Default result carries the scan's own error code and message with zero coordinates.
            LineActionData myData = new LineActionData(this.Label, new AzElRangeQuality(0.0, 0.0, 0.0, 0.0), new AzElRange(), e.Data.ErrorCode, e.Data.ErrorString);
            if (e.Data.ErrorCode == (ClrError)ErrOpSuccess)
            {
                // HolePlane2.txt is written now with the points and rewritten with the circle and
                // timings if the fit succeeds.
                string scanResultFile = this._controller.Session.GenerateLogDirectory(true, DateTime.Now) + "HolePlane2.txt";

                writeLog(scanResultFile, null, new TimeSpan(), new TimeSpan());
                DateTime calcBefore = DateTime.Now;

                double quality;
                // The ball radius is 1.6 times the nominal radius, so a hole of radius 1.0 is
                // probed with a sphere of radius 1.6 in FindEdges.
                AsiCircle cir = FitRobustHole(e, _scanData, _rR, _rR * 1.6, _rChamferEdge, new AsiPoint3D(_rX, _rY, _rZ), new AsiUnitVector3D(_rUsedI, _rUsedJ, _rUsedK), _rScanQualityThreshold, _allowedDeviationFromFitPlane, _rPointSpacing, _sphereIterations, _minimumPlaneFitPoints, _convergenceThreshold, _nbSigmaCircleFitRejection, _angleToNominalRejection, _radiusFactor, _pointsInThreshold,out quality);
                if (cir.IsValid())
                {
                    // The second reported point lies one radius along the fitted normal from the
                    // centre, so the result carries both the direction and the radius.
                    AsiPoint3D resultPoint = cir.Center + cir.Normal * cir.Radius;
                    
                    myData = new LineActionData(this.Label, new AzElRangeQuality(new AzElRange(cir.Center), quality), new AzElRange(resultPoint), e.Data.ErrorCode, e.Data.ErrorString);

                    DateTime after = DateTime.Now;
                    TimeSpan totalts = after - _before;
                    TimeSpan calcts = after - calcBefore;
                    writeLog(scanResultFile, cir, totalts, calcts);
                }
                else
                {
                    // FitRobustHole may have replaced e.Data when it gave up, so this empty result
                    // then carries ErrRangeHoleNotCalculated and its message instead of the scan's
                    // code.
                    myData = new LineActionData(this.Label, new AzElRangeQuality(0.0, 0.0, 0.0, 0.0), new AzElRange(), e.Data.ErrorCode, e.Data.ErrorString);
                }

            }


            // This handler fires the done event whether or not the fit succeeded.
            this.FireEventDone(myData);
        }

        /// <summary>
        /// Overwrites the file with the parameters, a per-line point count, every scan point as
        /// azimuth, elevation, range and quality, and, for a valid circle, the circle and timings;
        /// any exception is swallowed so a logging failure does not interrupt the action.
        /// </summary>
        private void writeLog(string filename, AsiCircle cir, TimeSpan totalts, TimeSpan calcts)
        {
            try
            {


                StreamWriter sw = new StreamWriter(filename, false);
                sw.WriteLine("Input Parameters");
                sw.WriteLine("Radius: {0}", _rR);
                sw.WriteLine("ScanLines: {0}", _nScanLines);
                sw.WriteLine("ClearanceZone: {0}", _rClearanceZone);
                sw.WriteLine("Stacking: {0}", _nStacking);
                sw.WriteLine("PointSpacing: {0}", _rPointSpacing);
                sw.WriteLine("Quality: {0}", _rScanQualityThreshold);
                sw.WriteLine("ChamferEdge: {0}", _rChamferEdge);
                sw.WriteLine("NominalCenter: {0} {1} {2}", _rX, _rY, _rZ);
                sw.WriteLine("NominalNormal: {0} {1} {2}", _rUsedI, _rUsedJ, _rUsedK);
                sw.WriteLine("SphereIterations: {0}",_sphereIterations);
                sw.WriteLine("MinimumPlaneFitPoints: {0}",_minimumPlaneFitPoints);
                sw.WriteLine("AllowedDeviationFromFitPlane: {0}",_allowedDeviationFromFitPlane);
                sw.WriteLine("ConvergenceThreshold: {0}",_convergenceThreshold);
                sw.WriteLine("NbSigmaCircleFitRejection: {0}",_nbSigmaCircleFitRejection);
                sw.WriteLine("AngleToNominalRejection: {0}",_angleToNominalRejection);
                sw.WriteLine("RadiusFactor: {0}",_radiusFactor);
                sw.WriteLine("PointsInThreshold: {0}",_pointsInThreshold);

                sw.WriteLine("");
                sw.WriteLine("Scan Data");

                // Three lines of 40, 38 and 41 points give "Scan Points Summary  40 38 41".
                string ptCount = "Scan Points Summary ";
                for (int i=0;i<_scanData.Count;i++)
                {
                    ptCount = string.Format("{0} {1}", ptCount, _scanData[i].Count);
                }
                sw.WriteLine(ptCount);

                for (int i = 0; i < _scanData.Count; i++)
                {
                    for (int j = 0; j < _scanData[i].Count; j++)
                    {
                        sw.WriteLine("{0} {1} {2} {3}", _scanData[i][j].Az, _scanData[i][j].El, _scanData[i][j].Range, _scanData[i][j].Quality);
                    }
                }

                if (cir != null && cir.IsValid())
                {
                    sw.WriteLine("Computed location:  X {0} Y {1} Z {2} I {3} J {4} K {5} R {6}", cir.Center.X, cir.Center.Y, cir.Center.Z, cir.Normal.I, cir.Normal.J, cir.Normal.K, cir.Radius);
                    sw.WriteLine("Total Time Span {0}", totalts);
                    sw.WriteLine("Calculation Time Span {0}", calcts);
                }

                sw.Close();
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Each successful progress report becomes one entry of _scanData in arrival order; reports
        /// that are not ScanActionData or that carry an error are dropped.
        /// </summary>
        private void ssa_OnActionProgress(object sender, ActionDataEventArgs e)
        {
            ScanActionData sad = e.Data as ScanActionData;
            if (sad != null)
            {
                if (sad.ErrorCode == (ClrError)ErrOpSuccess)
                {
                    MList<AzElRangeQuality> pts = new MList<AzElRangeQuality>();
                    foreach (AzElRangeQuality pt in sad.ScanData)
                    {
                        pts.Add(pt);
                    }
                    _scanData.Add(pts);
                }
            }
        }




        /// <summary>
        /// Text parameters are not supported, so this always reports failure.
        /// </summary>
        public override bool SetParameters(string[] substrs)
        {
            return false;
        }

        #endregion Methods

        #region IPointConverter Members

        /// <summary>
        /// Exposes X, Y and Z as one point for editors, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public AsiPoint3D ConverterPoint
        {
            get
            {
                return new AsiPoint3D(_rX, _rY, _rZ);
            }
            set
            {
                _rX = value.X; _rY = value.Y; _rZ = value.Z;
            }
        }

        #endregion

        #region IVectorConverter Members

        /// <summary>
        /// Exposes I, J and K as one vector for editors, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public AsiVector3D ConverterVector
        {
            get
            {
                return new AsiVector3D(_rI, _rJ, _rK);
            }
            set
            {
                _rI = value.I; _rJ = value.J; _rK = value.K;
            }
        }

        #endregion


        /// <summary>
        /// Fits the surface plane around the hole from the scan points by iterative reweighting,
        /// then checks that its normal stays near the nominal one; on failure it stores the reason
        /// in e.Data and returns false.
        /// </summary>
        private static bool FitRobustPlane(ActionDataEventArgs e, List<List<AzElRangeQuality>> scandata, double nomRadius, double nomBallRadius, double chamferEdge, AsiPoint3D nomCenter, AsiUnitVector3D nomNormal, double requiredScanQuality, int minimumPlaneFitPoints, double angleToNominalRejection, out AsiPlane fitPlane)
        {
            fitPlane = new AsiPlane();
            //create a line along the center of the hole and filter any points close to the sphere ball
            double limitToUse = nomRadius + chamferEdge;
            // The axis runs from the origin through the nominal centre, so points within nomRadius
            // + chamferEdge of it, the hole and its chamfer as seen from the origin, are kept out
            // of the plane fit.
            AsiLine nomCenterLine = new AsiLine(nomCenter, new AsiUnitVector3D(new AsiPoint3D(), nomCenter));
            AsiPoint3DCollection pointsToConsider = new AsiPoint3DCollection();

            for (int i = 0; i < scandata.Count; i++)
            {
                for (int j = 0; j < scandata[i].Count; j++)
                {

                    AsiPoint3D scanpt = scandata[i][j].ToAsiPoint3D();
                    double dist = nomCenterLine.Distance(scanpt);
                    if (dist > limitToUse)
                    {
                        if (scandata[i][j].Quality > requiredScanQuality)
                        {
                            pointsToConsider.Add(scanpt);
                        }
                    }
                }
            }

            // With the default of 100, a scan that leaves 99 usable surface points fails here.
            if (pointsToConsider.Count < minimumPlaneFitPoints)
            {
                e.Data = new ActionData("",(ClrError)ErrRangeHoleNotCalculated, Ralronix.CLR.Controller.Properties.Resources.ROBUSTHOLEERROR4);
                return false;
            }


            
            AsiStat fitStat = new AsiStat();
            AsiUnitVector3D adjustedNomNormal = new AsiUnitVector3D();
            // An unweighted fit gives the starting plane and the residual statistics used by the
            // reweighted passes.
            if (fitPlane.LeastSquares(pointsToConsider, fitStat,null))
            {
                // Up to 100 reweighted fits run; there is no convergence test, only the break when
                // a pass cannot be done.
                for (int k = 0; k < 100; k++)
                {
                    List<double> weights = new List<double>(); // this creates a weight for the lsq of the plane of 100 to 50 based on the standard deviation
                    int ptsUsed = 0;
                    // The first four passes give weight 1 to points below the median distance and
                    // 0 to the rest, dropping about half the points to pull the plane off outliers
                    // quickly.
                    if (k < 4)
                    {
                        double[] dists = new double[pointsToConsider.Count];
                        for (int i = 0; i < pointsToConsider.Count; i++)
                        {
                            dists[i] = fitPlane.Distance(pointsToConsider[i]);
                        }
                        Array.Sort(dists);
                        // Middle element of the sorted distances; e.g. 7 points use index 3.
                        double median = dists[pointsToConsider.Count / 2];
                        for (int i = 0; i < pointsToConsider.Count; i++)
                        {
                            double adj = fitPlane.Distance(pointsToConsider[i]);
                            if (adj < median)
                            {
                                weights.Add(1.0);
                                ptsUsed++;
                            }
                            else
                            {
                                weights.Add(0.0);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < pointsToConsider.Count; i++)
                        {
                            double adj = fitPlane.Distance(pointsToConsider[i]);
                            // Later passes weight each point by its distance d against the current
                            // standard deviation s: |d| ≤ s gives 1, |d| ≥ 2s gives 0, and values
                            // between fall linearly; e.g. s = 0.1 and d = 0.15 give ratio 0.667
                            // and weight 0.333. The 1e-10 avoids dividing by zero for points on
                            // the plane.
                            double adjusted = (Math.Min(1.0, Math.Max(0.500, fitStat.StandardDeviation / (1.0E-10 + Math.Abs(adj)))) - .500) * 2;
                            weights.Add(adjusted);
                            if (adjusted > 0)
                            {
                                ptsUsed++;
                            }
                        }
                    }

                    // Fewer than three weighted points cannot fix a plane, so the loop stops and
                    // keeps the plane from the previous pass.
                    if (ptsUsed >= 3)
                    {
                        if (fitPlane.LeastSquares(pointsToConsider, adjustedNomNormal, weights, fitStat, null))
                        {
                            // Statistics are rebuilt from the points with positive weight so the
                            // next pass's weights follow the new plane.
                            fitStat.Reset();
                            for (int i = 0; i < pointsToConsider.Count; i++)
                            {
                                if (weights[i] > 0.0)
                                {
                                    fitStat.AddValue(fitPlane.Distance(pointsToConsider[i]));
                                }
                            }

                            continue;
                        }
                    }
                    break;
                }
            }
            else
            {
                e.Data = new ActionData("", (ClrError)ErrRangeHoleNotCalculated, Ralronix.CLR.Controller.Properties.Resources.ROBUSTHOLEERROR5);
            }



            // Taking the absolute dot ignores the normal's sign; with the default 15 degrees, a
            // plane tilted 20 degrees from the nominal normal is rejected.
            if (Math.Acos(Math.Abs(fitPlane.Vector.Dot(nomNormal))) > angleToNominalRejection)
            {
                e.Data = new ActionData("",(ClrError)ErrRangeHoleNotCalculated, Ralronix.CLR.Controller.Properties.Resources.ROBUSTHOLEERROR6);
                return false;
            }
            return fitPlane.IsValid();

        }

        // This method will separate each line of the points of either aspect of the hole.  That is, it will divide each scan line into a collection of points on either side of that scan line based on the position of the center of the hole.
        // This is done so future fits for the hole diameter are able to fit a hole more than 180 degrees.
        private static List<List<AzElRangeQuality>> DivideScanLines(List<List<AzElRangeQuality>> scandata, double requireScanQuality)
        {
            List<List<AzElRangeQuality>> dividedScanLines = new List<List<AzElRangeQuality>>();

            // Each line is halved in azimuth/elevation space: points are compared with the
            // midpoint between its first and last samples, using the direction towards the last
            // sample.
            for (int i = 0; i < scandata.Count; i++)
            {
                List<AzElRangeQuality> myscanline = scandata[i];
                List<AzElRangeQuality> firstpartscanline = new List<AzElRangeQuality>();
                List<AzElRangeQuality> secondpartscanline = new List<AzElRangeQuality>();

                if (myscanline.Count > 1)
                {
                    AsiPoint3D azelmidpt = new AsiPoint3D(myscanline[0].Az, myscanline[0].El, 0);
                    AsiPoint3D azelmidpt2 = new AsiPoint3D(myscanline[myscanline.Count - 1].Az, myscanline[myscanline.Count - 1].El, 0);

                    AsiPoint3D azelcenterpt = (azelmidpt + azelmidpt2) / 2;

                    AsiVector3D difftoptr1 = new AsiVector3D(azelcenterpt, azelmidpt2);

                    for (int j = 0; j < myscanline.Count; j++)
                    {
                        if (myscanline[j].Quality > requireScanQuality)
                        {
                            AsiPoint3D azelpt = new AsiPoint3D(myscanline[j].Az, myscanline[j].El, 0);
                            AsiVector3D diff = new AsiVector3D(azelcenterpt, azelpt);
                            double dot = diff.Dot(difftoptr1);
                            // Points exactly at the midpoint give a zero dot and fall into the
                            // second half.
                            if (dot < 0)
                            {
                                firstpartscanline.Add(myscanline[j]);
                            }
                            else
                            {
                                secondpartscanline.Add(myscanline[j]);
                            }
                        }
                    }
                }
                // Lines with one sample, or with one half empty after the quality filter, are
                // dropped entirely, so the output always holds pairs of halves.
                if (firstpartscanline.Count > 0 && secondpartscanline.Count > 0)
                {
                    dividedScanLines.Add(firstpartscanline);
                    // The second half is reversed so both halves run from their outer end toward
                    // the middle; e.g. samples 0 to 9 split into 0..4 and 9..5, which later
                    // filters rely on when they look at index - 1.
                    List<AzElRangeQuality> reversedscanline = new List<AzElRangeQuality>();
                    for (int j = secondpartscanline.Count - 1; j >= 0; j--)
                    {
                        reversedscanline.Add(secondpartscanline[j]);
                    }
                    dividedScanLines.Add(reversedscanline);
                }
            }
            return dividedScanLines;
        }

        // This method will fit each individual line of the points of either aspect of the hole to the fit plane and reject any points that are more than the allowed plane deviation 
        private static List<List<AsiPoint3D>> ProjectedPlanePoints(List<List<AzElRangeQuality>> dividedscandata, double allowedDeviationFromFitPlane, AsiPlane fitPlane)
        {
            List<List<AsiPoint3D>> allplanepoints = new List<List<AsiPoint3D>>(); //this will be the points that are reaching either the blue part or the ball part of the nominal hole
            for (int i = 0; i < dividedscandata.Count; i++)
            {
                List<AsiPoint3D> scanline = new List<AsiPoint3D>();
                for (int j = 0; j < dividedscandata[i].Count; j++)
                {
                    AsiPoint3D pt = dividedscandata[i][j].ToAsiPoint3D();
                    AsiPoint3D projectedpoint = fitPlane.Project(pt);
                    double dist = projectedpoint.Distance(pt);
                    // The projected point, not the raw one, is kept when the raw point lies within
                    // the allowed deviation; e.g. the default keeps points closer than 0.00025 to
                    // the plane.
                    if (dist < allowedDeviationFromFitPlane)
                    {
                        scanline.Add(projectedpoint);
                    }
                }
                // Empty lists are still added so list i here stays aligned with half-line i of the
                // input.
                allplanepoints.Add(scanline);
            }
            return allplanepoints;
        }

        // this routine takes each line of points that should be on the blue and ball boundry and projects them on to that respective three dimensional line.
        private static List<List<AsiPoint3D>> ProjectToLines(List<List<AsiPoint3D>> planePoints)
        {
            List<List<AsiPoint3D>> lineprojectedpts = new List<List<AsiPoint3D>>();
            for (int i = 0; i < planePoints.Count; i++)
            {
                List<AsiPoint3D> scanline = planePoints[i];
                AsiPoint3DCollection scanpts = new AsiPoint3DCollection();
                for (int j = 0; j < scanline.Count; j++)
                {
                    scanpts.Add(scanline[j]);
                }
                AsiLine scanlinefit = new AsiLine();
                // Projecting onto a fitted straight line removes scatter across the line while
                // keeping the order of the points.
                if (scanlinefit.LeastSquares(scanpts, null, null))
                {
                    List<AsiPoint3D> projectedscanline = new List<AsiPoint3D>();
                    for (int j = 0; j < scanline.Count; j++)
                    {
                        AsiPoint3D pt = scanline[j];
                        AsiPoint3D projectedpt = scanlinefit.Project(pt);
                        projectedscanline.Add(projectedpt);
                    }
                    lineprojectedpts.Add(projectedscanline);
                }
                else
                {
                    // When the line fit fails the points are kept as projected onto the plane, so
                    // the number and order of lists never change.
                    lineprojectedpts.Add(scanline);
                }
            }
            return lineprojectedpts;
        }

        /// <summary>
        /// Returns the point nearest holeCenter, the first one on ties, or null for an empty list;
        /// the returned object is an element of scanpts, so callers can find it again with IndexOf.
        /// </summary>
        private static AsiPoint3D GetMinDistancePt(List<AsiPoint3D> scanpts, AsiPoint3D holeCenter)
        {
            AsiPoint3D minpt = null;
            double mindist = double.MaxValue;
            for (int i = 0; i < scanpts.Count; i++)
            {
                double dist = holeCenter.Distance(scanpts[i]);
                if (dist < mindist)
                {
                    mindist = dist;
                    minpt = scanpts[i];
                }
            }
            return minpt;
        }

        // this subroutine an iterative closest point (ICP) algorithm
        private static List<AsiPoint3D> FindEdges(int maxIterations, List<List<AsiPoint3D>> planePoints, double nomBallRadius, double convergenceThreshold, ref AsiPoint3D holeCenter)
        {
            List<AsiPoint3D> edgepoints = new List<AsiPoint3D>();
            // Each pass takes, for every line, its point nearest the current centre and moves the
            // centre toward or away from it so that distance tends toward nomBallRadius, averaging
            // over all lines.
            for (int iter = 0; iter < maxIterations; iter++)
            {
                edgepoints.Clear();
                AsiVector3D adjustment = new AsiVector3D();
                for (int j = 0; j < planePoints.Count; j++)
                {
                    AsiPoint3D minpt = GetMinDistancePt(planePoints[j], holeCenter);
                    if (minpt != null)
                    {
                        double linedistance = minpt.Distance(holeCenter);
                        double diff = linedistance - nomBallRadius;
                        // Each line moves the centre by (distance - ballRadius) / lineCount along
                        // the direction to its point; e.g. distance 2.0, radius 1.6 and 2 lines
                        // give a factor of 0.1, a 0.2 step toward that point.
                        double termToAdjust = diff / linedistance / planePoints.Count;
                        AsiVector3D dirvect = new AsiVector3D(holeCenter, minpt) * termToAdjust;
                        edgepoints.Add(minpt);
                        adjustment = adjustment + dirvect;
                    }
                    else
                    {
                        // A null keeps edgepoints index-aligned with planePoints; empty lines
                        // still count in the divisor above.
                        edgepoints.Add(null);
                    }
                }

                // All pulls are applied together; the loop stops when the combined move is below
                // the threshold or after maxIterations, and the final centre goes back through
                // ref.
                holeCenter = holeCenter + adjustment;
                double lengthMoved = adjustment.Length();

                if (lengthMoved < convergenceThreshold)
                {
                    break;
                }
            }

            return edgepoints;
        }

        // adjusts edge point and removes it if the difference between that point and the point before it is greater than two times the point spacing.  This is likely an indication of a point that causes a mistake    of diameter usage.
        private static void RemoveDueToPointSpacing(List<AsiPoint3D> edgepoints, List<List<AsiPoint3D>> planePoints, double pointSpacing)
        {
            // Needs exactly one edgepoints entry per line, which FindEdges provides.
            for (int i = 0; i < planePoints.Count; i++)
            {
                if (edgepoints[i] != null)
                {

                    int index = planePoints[i].IndexOf(edgepoints[i]);
                    // Index - 1 is the neighbour toward the outer end of the half-line; e.g.
                    // spacing 0.000762 allows a gap up to 0.001524 before the edge moves back by
                    // one point.
                    if (index > 0 && planePoints[i][index].Distance(planePoints[i][index - 1]) > pointSpacing * 2.0)
                    {
                        // RemoveAt then Insert replaces the entry in place so the index alignment
                        // with planePoints holds.
                        edgepoints.RemoveAt(i);
                        edgepoints.Insert(i, planePoints[i][index - 1]);
                    }
                }
            }
        }


        // removes points that are detected in the center of the circle.  This aids in a problem where line is detected to be shorter than the circle being computed.
        private static void RemoveDueToInsideCircle(List<List<AsiPoint3D>> planePoints, AsiCircle cir)
        {
            // E.g. a fitted radius of 1.0 removes every point within 0.5 of the fitted centre.
            double threshold = cir.Radius * .5;
            for (int i = 0; i < planePoints.Count; i++)
            {
                // Walking backwards lets RemoveAt shrink the list without skipping the element
                // that moves into the removed slot; lines may end up empty but stay in place.
                for (int j = planePoints[i].Count - 1; j >= 0 ; j--)
                {
                    if (cir.Center.Distance(planePoints[i][j]) < threshold)
                    {
                        planePoints[i].RemoveAt(j);
                    }
                }
            }
        }

        // adjusts each edge point and moves it back a set number of point from the final point * though being very consersitive so as not to go over the rounded edge.  This aids being caused by a rounded edge that causes the readings after the edge to be off the nominal circle.
        private static void RemoveDueToEdge(List<AsiPoint3D> edgepoints, List<List<AsiPoint3D>> planePoints, double pointSpacing, double chamferEdge)
        {
            // The step back is 2 plus whole point spacings in the chamfer; e.g. chamfer 0.001 and
            // spacing 0.000762 give 2 + 1 = 3 points.
            int initialPointsToRemove = 2;
            if (pointSpacing > 0)
            {
                int pointsFromChamfer = (int)(chamferEdge / pointSpacing);
                initialPointsToRemove = initialPointsToRemove + pointsFromChamfer;
            }
            for (int i = 0; i < planePoints.Count; i++)
            {
                int index = planePoints[i].IndexOf(edgepoints[i]);
                // The edge moves only when more points than the step lie before it; a null edge
                // point is not found (IndexOf gives -1) and stays null.
                if (index > initialPointsToRemove)
                {
                    edgepoints.RemoveAt(i);
                    edgepoints.Insert(i, planePoints[i][index - initialPointsToRemove]);
                }
            }
        }

        // this method is the central core of the robust hole method.  It consists of a number of subroutines.
        public static AsiCircle FitRobustHole(ActionDataEventArgs e, List<List<AzElRangeQuality>> scandata, double nomRadius, double nomBallRadius, double chamferEdge, AsiPoint3D nomCenter, AsiUnitVector3D nomNormal, double requiredScanQuality, double allowedDeviationFromFitPlane, double pointSpacing, int numSphereIterations, int minimumPlaneFitPoints, double convergenceThreshold, double nbSigmaCircleFitRejection, double angleToNominalRejection, double radiusFactor, int pointsInThreshold, out double quality)
        {
            // Zero normal and radius give an invalid circle that callers test with IsValid; it is
            // returned unchanged unless every step below succeeds.
            AsiCircle cir = new AsiCircle(new AsiPoint3D(), new AsiVector3D(0, 0, 0), 0);
            quality = 0;

            // find a plane that best fits the provided points (and reject any points from that fit).  ignore points that are less than acceptable quality.  Also, points that are above a certain distance from the predicted center)
            AsiPlane fitPlane;
            if (FitRobustPlane(e, scandata, nomRadius, nomBallRadius, chamferEdge, nomCenter, nomNormal, requiredScanQuality, minimumPlaneFitPoints, angleToNominalRejection, out fitPlane))
            {

                // each scan line is divided to determine the diameter of the actual hole relative to its predicted center point.  Also, rejecting any points that are outside the required scan quality.
                List<List<AzElRangeQuality>> dividedScanLines = DivideScanLines(scandata, requiredScanQuality);

                // takes each point in the divided list and projects it into the computed plane.
                List<List<AsiPoint3D>> planePoints = ProjectedPlanePoints(dividedScanLines, allowedDeviationFromFitPlane, fitPlane);

                // projects the points of each line onto a line fitted through them to get better accuracy of each line
                planePoints = ProjectToLines(planePoints);


                // using the ICP method (from above), determine the closest point in each line to the center of the hole.  Continue iterating until it converges on a solution.
                AsiVector3D directionaltouse = new AsiVector3D(nomNormal.I, nomNormal.J, nomNormal.K);
                // The search starts three ball radii from the nominal centre along the normal;
                // e.g. ball radius 1.6 puts it 4.8 away.
                AsiPoint3D hcenter = nomCenter + directionaltouse * (nomBallRadius * 3);
                List<AsiPoint3D> edgePoints = FindEdges(numSphereIterations, planePoints, nomBallRadius, convergenceThreshold, ref hcenter);

                // this will remove the edge points that do not follow sequentially after the point directly before it based on the point spacing, allowing up to twice the point spacing as leeway.
                RemoveDueToPointSpacing(edgePoints, planePoints, pointSpacing);

                // from the current edge detection, compute a circle
                AsiPoint3DCollection edgePts = new AsiPoint3DCollection();
                for (int i = 0; i < edgePoints.Count; i++)
                {
                    if (edgePoints[i] != null)
                    {
                        edgePts.Add(edgePoints[i]);
                    }
                }
                AsiCircle autoFit = new AsiCircle();

                // This first circle only locates the centre for removing points inside the hole.
                if (autoFit.LeastSquares(edgePts, null, null))
                {
                    //filter points in the center so that only ones not within.5 * the radius
                    RemoveDueToInsideCircle(planePoints, autoFit);

                    // The second edge search restarts from the same starting point, now without
                    // the interior points that could otherwise be nearest to the sphere centre.
                    hcenter = nomCenter + directionaltouse * (nomBallRadius * 3);
                    edgePoints = FindEdges(numSphereIterations, planePoints, nomBallRadius, convergenceThreshold, ref hcenter);
                    RemoveDueToEdge(edgePoints, planePoints, pointSpacing, chamferEdge);
                    edgePts.Clear();
                    for (int i = 0; i < edgePoints.Count; i++)
                    {
                        if (edgePoints[i] != null)
                        {
                            edgePts.Add(edgePoints[i]);
                        }
                    }

                    if (autoFit.LeastSquares(edgePts, null, null))
                    {
                        AsiStat stat = new AsiStat();
                        AsiLine autoline = new AsiLine(autoFit.Center, autoFit.Normal);
                        for (int i = 0; i < edgePts.Count; i++)
                        {
                            // Residual is the distance from the circle's axis minus its radius,
                            // i.e. the radial deviation of each edge point.
                            stat.AddValue(autoline.Distance(edgePts[i]) - autoFit.Radius);
                        }
                        List<double> rejects = new List<double>();
                        // E.g. a standard deviation of 0.0001 and 3 sigma reject points whose
                        // deviation exceeds 0.0003.
                        double toUse = stat.StandardDeviation * nbSigmaCircleFitRejection;
                        for (int i = 0; i < edgePts.Count; i++)
                        {
                            double diff = autoline.Distance(edgePts[i]) - autoFit.Radius;
                            if (Math.Abs(diff) > toUse)
                            {
                                // Weight 0 leaves the point out of the refit and weight 1 keeps
                                // it.
                                rejects.Add(0);
                            }
                            else
                            {
                                rejects.Add(1);
                            }
                        }

                        if (autoFit.LeastSquares(edgePts, null, null, rejects))
                        {
                            stat.Reset();
                            autoline = new AsiLine(autoFit.Center, autoFit.Normal);
                            for (int i = 0; i < edgePts.Count; i++)
                            {
                                stat.AddValue(autoline.Distance(edgePts[i]) - autoFit.Radius);
                            }

                            // Counts surface points that remain inside nomRadius * radiusFactor of
                            // the refitted centre.
                            int pointsWithinNominal = 0;
                            for (int i = 0; i < planePoints.Count; i++)
                            {
                                for (int j = 0; j < planePoints[i].Count; j++)
                                {
                                    double dist = planePoints[i][j].Distance(autoFit.Center);
                                    if (dist < nomRadius * radiusFactor)
                                    {
                                        pointsWithinNominal++;
                                    }
                                }
                            }
                            
                            // Final statistics use only the edge points that kept weight 1.
                            stat.Reset();
                            autoline = new AsiLine(autoFit.Center, autoFit.Normal);
                            for (int i = 0; i < edgePts.Count; i++)
                            {
                                if (rejects[i] > 0)
                                {
                                    stat.AddValue(autoline.Distance(edgePts[i]) - autoFit.Radius);
                                }
                            }

                            // With defaults the fit is rejected when 100 or more surface points
                            // lie within one nominal radius of the fitted centre.
                            if (pointsWithinNominal < pointsInThreshold)
                            {
                                // Quality falls linearly with the standard deviation within each
                                // band: below 1e-5 gives 90 to 100, below 1e-4 gives 80 to 90,
                                // below 1e-3 gives 50 to 80, below 0.1 gives 10 to 50, below 10
                                // gives 0 to 10; e.g. 5e-5 gives 80 + 10 * (1 - 4e-5 / 9e-5) ≈
                                // 85.6.
                                if (stat.StandardDeviation < 1.0E-5)
                                {
                                    quality = 90 + 10 * (1 - ((stat.StandardDeviation - .0) / (1.0E-5 - .0)));
                                }
                                else if (stat.StandardDeviation < 1.0E-4)
                                {
                                    quality = 80 + 10 * (1 - ((stat.StandardDeviation - 1.0E-5) / (1.0E-4 - 1.0E-5)));
                                }
                                else if (stat.StandardDeviation < 1.0E-3)
                                {
                                    quality = 50 + 30 * (1 - ((stat.StandardDeviation - 1.0E-4) / (1.0E-3 - 1.0E-4)));
                                }
                                else if (stat.StandardDeviation < 1.0E-1)
                                {
                                    quality = 10 + 40 * (1 - ((stat.StandardDeviation - 1.0E-3) / (1.0E-1 - 1.0E-3)));
                                }
                                else if (stat.StandardDeviation < 1.0E+1)
                                {
                                    quality = 0 + 10 * (1 - ((stat.StandardDeviation - 1.0E-1) / (1.0E+1 - 1.0E-1)));
                                }

                                // A standard deviation of 10 or more leaves quality at 0, but the
                                // circle is still returned.
                                cir = autoFit;
                            }
                            else
                            {
                                e.Data = new ActionData("",(ClrError)ErrRangeHoleNotCalculated, Ralronix.CLR.Controller.Properties.Resources.ROBUSTHOLEERROR1);
                            }

                        }
                        else
                        {
                            e.Data = new ActionData("", (ClrError)ErrRangeHoleNotCalculated, Ralronix.CLR.Controller.Properties.Resources.ROBUSTHOLEERROR2);
                        }
                    }
                    else
                    {
                        e.Data = new ActionData("", (ClrError)ErrRangeHoleNotCalculated, Ralronix.CLR.Controller.Properties.Resources.ROBUSTHOLEERROR3);
                    }
                }
            }
            return cir;
        }
    }
}
