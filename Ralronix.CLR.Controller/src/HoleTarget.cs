using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
    /// <remarks>
    /// <para>Use this object to measure a hole. Input geometry for this actionable is a 3D point, a vector or a circle
    /// which defines the center and direction of  the hole. You can create a ITargetInputGeometry by using
    /// ITargetDescriptor.InputGeometryType objects (defined below), or by using the ITargetDescriptor.InputData interface to
    /// push measurements in.</para>
    ///
    /// <para>Output is defined by ITargetDescriptor.OutputGeometryType (defined below), and will include at most the results for performing
    /// a RobustHole/Circle measurement algorithm.  Additional output above and beyond can be specified
    /// with the Settings below.  You may attach a handler to the OnTargetDescriptor object to begin receiving output as
    /// measurements are completed.  All output data is in user units.</para>
    ///
    /// <para>See the TargetDescriptor object for Icons, Names, Supported Axes, setting/getting properties, clone this object,
    /// type, and versioning information for this target.</para>
    ///
    /// <para>Input Geometry: InputGeometryPoint (center of hole and surface normal), InputGeometryVector (center and axis of hole), InputGeometryCircle (nominal circle of hole)</para>
    /// <para>Output Geometry: CircleOutputGeometry (measured circle of hole), SinglePointOutputGeometry (measured center point of hole), SingleVectorOutputGeometry (measured vector of hole)</para>
    ///
    /// <para>Target Settings: </para>
    /// <para>Diameter (Default .0254, Centered, Circle(min 6) Slots(min 2x4), Squares(min 4), Rectangle(2x4 min), 
    /// Triangle(min 3), Ellipse(min 2x4), Range (0,inf], Yellow, Length Navigation Key). Nominal diameter of hole to measure,
    /// user units.</para>
    /// 
    /// <para>Chamfer (Default 0, Centered, Circle (chamfer), Slots(chamfer), Squares(chamfer), Rectangle(chamfer), 
    /// Triangle(chamfer), Ellipse(chamfer), Range [-1,1], Yellow, Length Navigation Key). Chamfer is positive for a
    /// interior chamfer, or negative for a boss chamfer.  Nondimensional and applies relative to the diameter.</para>
    /// 
    /// <para>ClearanceZone (Default 0.005, Circle, Range (0,inf], Blue, Length, Advanced, Scanning Category).
    /// Control start and end as distance (user units) from nominal plane surface.</para>
    /// 
    /// <para>ScanLines (Default 9, Centered, Circle, Range(1,inf], Blue, Text, Advanced, Scanning Category). 
    /// Sparse scan line count along surface (evenly spaced).</para>
    /// 
    /// <para>Stacking (Default 4, Centered, Circle, Range (1,inf], Blue, Text, Advanced, Scanning Category).
    /// Maximum number attempts to collect a sparse scan line</para>
    /// 
    /// <para>PointSpacing (Default 0.0001, Centered, Circle, Range(0,inf], Blue, Length, Advanced, Scanning Category).
    /// Dense scan point spacing (user units) (in scan line direction).</para> 
    /// 
    /// <para>ScanQualityThreshold (Default 30, Centered, Circle, Range [0,100], Blue, Text, Advanced, Scanning Category).
    /// Restart scan line if dense scan quality percentage is less than this amount.</para> 
    /// 
    /// <para>SphereIterations (Default 100, Centered, Circle, Range(0, inf], Blue, Text, RobustHole Category).
    /// Algorithm control - number of sphere iterations used to measure surface normal vector.</para> 
    /// 
    /// <para>MinimumPlaneFitPoints (Default 100, Centered, Circle, Range(3, inf], Blue, Text, RobustHole Category).
    /// Algorithm control - number of minimum points in a planar fit used to measure surface normal vector.</para>
    /// 
    /// <para>AllowedDeviationFromFitPlane (Default 0.00025, Centered, Circle, Range(0, inf], Blue, Length, RobustHole Category).
    /// Algorithm control - the allowed deviation in any point from being out of the originally fit plane.</para> 
    /// 
    /// <para>ConvergenceThreshold (Default 1e-8, Centered, Circle, Range(0, inf], Blue, Text, RobustHole Category).
    /// Algorithm control - criteria for terminating iterations.</para>
    /// 
    /// <para>NbSigmaCircleFitRejection (Default 3, Centered, Circle, Range[0, inf], Blue, Text, RobustHole Category).
    /// Algorithm control - circle fit rejection threshold used to eliminate any points on the circle edge that have a high propensity for failure.</para> 
    /// 
    /// <para>AngleToNominalRejection (Default 15 degrees, Centered, Circle, Blue, Angle, RobustHole Category).
    /// Algorithm control - angle range rejection threshold used to eliminate any points on the circle edge that have a high propensity for failure.</para> 
    /// 
    /// <para>PointsInThreshold (Default 10, Centered, Circle, Range[1, inf], Blue, Text, RobustHole Category).
    /// Algorithm control - points within threshold at the top and bottom of the scan line.</para> 
    /// 
    /// <para>RadiusFactor (Default 0.5, Centered, Circle, Range[0, inf], Blue, Text, RobustHole Category).
    /// Algorithm control - this is the width for 'points within threshold'. Radius reduction = PointsInThreshold * PointSpacing * RadiusFactor. 
    /// Examining 10 points on the each scan line is typically enough to find the circle edge.</para>  
    /// 
    /// <para>HoleQualityThreshold (Default 77, Centered, Circle, Range [0 100], Yellow, Text, Output, Navigation key). Overall
    /// quality threshold, pass/fail (or error) if value below quality threshold.</para>
    /// 
    /// <para>Circle (Default True, Centered, Circle, Orange, Output, Visiblity key). Include circle measurement in output</para>
    /// 
    /// <para>CenterPoint (Default False, Centered, Circle, Orange, Output, Visiblity key). Include extra point with center of hole in output</para>
    /// 
    /// <para>Vector (Default False, Centered, Circle, Orange, Output, Visiblity key). Include extra vector with center of hole arrow in the axes direction in output</para>
    /// </remarks>
    public class HoleTarget : ITarget
    {
        #region Member Variables
        /// <summary>
        /// Static, so all HoleTarget instances share one descriptor and one settings array.
        /// </summary>
        private static HoleTargetDescriptor s_desc;

        /// <summary>
        /// Each field's starting value matches the default in HoleTargetDescriptor, so a new target
        /// and a Reset target hold the same settings.
        /// </summary>
        private double _rDiameter = HoleTargetDescriptor.DEFAULT_DIAMETER;
        private double _rClearanceZone = HoleTargetDescriptor.DEFAULT_CLEARANCEZONE;
        private int _nScanLines = HoleTargetDescriptor.DEFAULT_SCANLINES;
        private int _nStacking = HoleTargetDescriptor.DEFAULT_STACKING;
        private double _rPointSpacing = HoleTargetDescriptor.DEFAULT_POINTSPACING;
        private double _rScanQualityThreshold = HoleTargetDescriptor.DEFAULT_QUALITY;
        /// <summary>
        /// Starts at 0, the same as the Chamfer default.
        /// </summary>
        private double _rChamferEdge;
        private int _sphereIterations = HoleTargetDescriptor.DEFAULT_SPHEREITERATIONS;
        private int _minimumPlaneFitPoints = HoleTargetDescriptor.DEFAULT_MINIMUMPLANEFITPOINTS;
        private double _allowedDeviationFromFitPlane = HoleTargetDescriptor.DEFAULT_ALLOWEDDEVIATIONFROMFITPLANE;
        private double _convergenceThreshold = HoleTargetDescriptor.DEFAULT_CONVERGENCETHRESHOLD;
        private double _nbSigmaCircleFitRejection = HoleTargetDescriptor.DEFAULT_NBSIGMACIRCLEFITREJECTION;
        private double _angleToNominalRejection = HoleTargetDescriptor.DEFAULT_ANGLETONOMINALREJECTION;
        private int _pointsInThreshold = HoleTargetDescriptor.DEFAULT_POINTSINTHRESHOLD;
        private double _radiusFactor = HoleTargetDescriptor.DEFAULT_RADIUSFACTOR;
        /// <summary>
        /// Compared against the fit quality in rha_OnActionComplete; it is a separate value from
        /// _rScanQualityThreshold.
        /// </summary>
        private double _holeQuality = HoleTargetDescriptor.DEFAULT_HOLEQUALITY;
        private bool _circle = HoleTargetDescriptor.DEFAULT_CIRCLE;
        private bool _centerPoint;
        private bool _vector;

        private TargetInputGeometry _input;
        private ClrController _controller;
        /// <summary>
        /// True from just before Execute until completion. Setters and Reset refuse changes while
        /// it is set.
        /// </summary>
        private bool _bExecuting;
        #endregion

        #region ITarget Members

        /// <summary>
        /// Occurs when the target has status to report.
        /// </summary>
        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;

        /// <summary>
        /// Occurs when the target has progress to report.
        /// </summary>
        public event EventHandler<TargetOutputGeometry> OnTargetProgress;

        /// <summary>
        /// Occurs when the target is completed, in success or failure.
        /// </summary>
        public event EventHandler<TargetOutputGeometry> OnTargetFinished;

        /// <summary>
        /// A read only reference to the TargetDescriptor holding the SettingDescriptors and other miscellaneous information.
        /// </summary>
        public ITargetDescriptor TargetDescriptor
        {
            get
            {
                // Created on first access. After that, every instance returns the same object.
                if (s_desc == null)
                {
                    s_desc = new HoleTargetDescriptor();
                }

                return s_desc;
            }
        }

        /// <summary>
        /// Begins executing this target.
        /// </summary>
        /// <param name="controller"></param>
        public void BeginExecute(ClrController controller)
        {
            // Created outside the try so the catch block can unhook the handler from the same
            // instance.
            RobustHoleAction rha = new RobustHoleAction();
            try
            {
                // Check known input types we take, Point, Vector, Circle.
                if (!(_input is InputGeometryPoint) &&
                     !(_input is InputGeometryVector) &&
                     !(_input is InputGeometryCircle))
                {
                    throw new Exception(Properties.Resources.INVALIDINPUT);
                }
                // Save controller for closing later in events handlers
                _controller = controller;

                // Wire up event handlers
                rha.OnActionComplete += new EventHandler<ActionDataEventArgs>(rha_OnActionComplete);

                // Translate inputs
                // If its an InputGeometryPoint, then we're going to use .Point as center, and
                // use plane normal for axis.
                if (_input is InputGeometryPoint)
                {
                    // A point input gives the hole centre. The axis is taken from the point's
                    // position.
                    InputGeometryPoint p =
                        _input as InputGeometryPoint;
                    // Use AsiPoints
                    AsiPoint3D pt = p.Point.ToAsiPoint3D();
                    // Copy point data
                    rha.X = pt.X;
                    rha.Y = pt.Y;
                    rha.Z = pt.Z;
                    // Assume (0,0,0) -> (I,J,K)
                    // Plane normal only for this type
                    AsiUnitVector3D th = new AsiUnitVector3D(new AsiPoint3D(), pt);
                    rha.I = th.I;
                    rha.J = th.J;
                    rha.K = th.K;
                    // Only Diameter sets the nominal radius here, e.g. 0.0254 / 2 = 0.0127.
                    rha.Radius = _rDiameter/2;
                    // Only point input asks the action to measure the plane, because no axis is
                    // given.
                    rha.MeasurePlane = true;

                }
                else if (_input is InputGeometryVector)
                {

                    InputGeometryVector sv = _input as InputGeometryVector;
                    // Copy points
                    rha.X = sv.Vector.XYZ.X;
                    rha.Y = sv.Vector.XYZ.Y;
                    rha.Z = sv.Vector.XYZ.Z;
                    rha.I = sv.Vector.IJK.I;
                    rha.J = sv.Vector.IJK.J;
                    rha.K = sv.Vector.IJK.K;
                    // Vector input takes centre and axis from the vector but radius from the
                    // Diameter setting.
                    rha.Radius = _rDiameter/2;

                    
                }
                else if (_input != null)// must be an InputGeometryCircle
                {
                    InputGeometryCircle co = _input as InputGeometryCircle;
                    // Copy points
                    rha.X = co.Vector.XYZ.X;
                    rha.Y = co.Vector.XYZ.Y;
                    rha.Z = co.Vector.XYZ.Z;
                    rha.I = co.Vector.IJK.I;
                    rha.J = co.Vector.IJK.J;
                    rha.K = co.Vector.IJK.K;
                    // Circle input brings its own radius, so the Diameter setting has no effect on
                    // this path.
                    rha.Radius = co.Radius;
                   
                }

                //Copy settings
                rha.Stacking = _nStacking;
                rha.ScanLines = _nScanLines;
                rha.PointSpacing = _rPointSpacing;
                rha.ClearanceZone = _rClearanceZone;
                rha.Stacking = _nStacking;
                rha.ScanQualityThreshold = _rScanQualityThreshold;
                rha.ChamferEdge = _rChamferEdge;

                rha.SphereIterations = _sphereIterations;
                rha.MinimumPlaneFitPoints = _minimumPlaneFitPoints;
                rha.AllowedDeviationFromFitPlane = _allowedDeviationFromFitPlane;
                rha.ConvergenceThreshold = _convergenceThreshold;
                rha.NbSigmaCircleFitRejection = _nbSigmaCircleFitRejection;
                // Passed through in radians.
                rha.AngleToNominalRejection = _angleToNominalRejection;
                rha.RadiusFactor = _radiusFactor;
                rha.PointsInThreshold = _pointsInThreshold;


                // Go for it
                _bExecuting = true;
                rha.Execute(controller);
            }
            catch (Exception )
            {
                // If they don't have input models set up correctly
                // we'll never have the chance to run the hole measurement, so
                // immediately send off progress data to avoid hanging
                // Actionable mode
                rha.OnActionComplete -= new EventHandler<ActionDataEventArgs>(rha_OnActionComplete);
                // -1 is not ClrNoError, so listeners always see a failure from this path.
                int res = -1;
                string resstr= Properties.Resources.INVALIDARG;

                // Raises OnTargetFinished at once, so callers waiting for completion are not left
                // waiting when input is bad.
                EndMeasHole(res, resstr);
            }
        }

        void rha_OnActionComplete(object sender, ActionDataEventArgs e)
        {
            RobustHoleAction rha = sender as RobustHoleAction;
            // Unhooked first so each action reports to this target only once.
            rha.OnActionComplete -= new EventHandler<ActionDataEventArgs>(rha_OnActionComplete);

            // We are closer to being done
            _bExecuting = false;

            // Convert results
            LineActionData lad = e.Data as LineActionData;
            // Output is sent only for an error-free result whose quality meets the threshold. With
            // the default 77, a quality of 77 passes and 76.9 sends nothing.
            if (lad.ErrorCode == ClrError.ClrNoError && lad.Quality >= _holeQuality)
            {
                // Send back resulting points
                if (_circle)
                {
                    CircleOutputGeometry cir = new CircleOutputGeometry();
                    AsiPoint3D cen = new AsiPoint3D(lad.X, lad.Y, lad.Z);
                    AsiPoint3D cen2 = new AsiPoint3D(lad.X2, lad.Y2, lad.Z2);
                    // Runs from the fitted centre to the second returned point.
                    AsiVector3D nrm = new AsiVector3D(cen, cen2);

                    // The circle radius is the distance between the two returned points, e.g.
                    // (0,0,0) to (0.0127,0,0) gives 0.0127.
                    cir.Radius = nrm.Length();
                    // The vector passed is the unnormalised centre-to-second-point vector, not a
                    // unit vector.
                    cir.Vector = new AzElRangeVectorQuality(cen,nrm,lad.Quality);
                    SendProgressData(cir);
                }
                if (_centerPoint)
                {
                    SinglePointOutputGeometry pt = new SinglePointOutputGeometry();
                    AsiPoint3D cen = new AsiPoint3D(lad.X, lad.Y, lad.Z);
                    // The centre is wrapped in AzElRange form, with the fit quality attached.
                    pt.Point = new AzElRangeQuality(new AzElRange(cen), lad.Quality);
                    SendProgressData(pt);
                }
                if (_vector)
                {
                    SingleVectorOutputGeometry v = new SingleVectorOutputGeometry();
                    AsiPoint3D cen = new AsiPoint3D(lad.X, lad.Y, lad.Z);
                    AsiPoint3D cen2 = new AsiPoint3D(lad.X2, lad.Y2, lad.Z2);
                    // Same construction as the circle vector, so both outputs report the same
                    // direction and length.
                    AsiVector3D nrm = new AsiVector3D(cen, cen2);
                    
                    v.Vector = new AzElRangeVectorQuality(cen, nrm, lad.Quality);
                    SendProgressData(v);
                }
            }

            // Tell listeners we're done, regardless of success
            int err = lad.ErrorCode != ClrError.ClrNoError ? (int)lad.ErrorCode : 0;
            // An empty or missing error text becomes null, so EndMeasHole looks up the standard
            // text for the code instead.
            string str = lad.ErrorCode != ClrError.ClrNoError &&
                         lad.ErrorString != null &&
                         lad.ErrorString.Length > 0
                             ? lad.ErrorString
                             : null;

            // Check quality because we fail it here
            if (lad.ErrorCode == ClrError.ClrNoError && lad.Quality < _holeQuality)
            {
                err = -1;
                str = Properties.Resources.HOLEFAILEDQUALITY;
            }

            // Always reached, so every completion raises OnTargetFinished exactly once.
            EndMeasHole(err, str);
        }

        /// <summary>
        /// Raises the final event with an error code and text. When str is null, the text comes
        /// from the error lookup for n.
        /// </summary>
        private void EndMeasHole(int n, string str)
        {
            if (OnTargetFinished != null)
            {
                TargetOutputGeometry tog = new TargetOutputGeometry();
                // Any int is cast directly, including -1, which has no named ClrError shown here.
                tog.Error = (ClrError)n;
                // Output string
                if (str == null)
                {
                    if (n == 0)
                    {
                        tog.ErrorString = ClrController.ErrorLookup(ClrError.ClrNoError);
                    }
                    else
                    {
                        tog.ErrorString = ClrController.ErrorLookup((ClrError)n);
                    }
                }
                else
                {
                    tog.ErrorString = str;
                }
                OnTargetFinished(this, tog);



            }
            // Cleared even when no one listens, so the target can be reconfigured afterwards.
            _bExecuting = false;
        }

        /// <summary>
        /// If this target is currently executing.
        /// </summary>
        public bool IsExecuting
        {
            get { return _bExecuting; }
        }

        /// <summary>
        /// If this target is executing, stops the current target.
        /// </summary>
        public void CancelExecution()
        {
            // Stop routine.
            if (!_bExecuting)
            {
                return;
            }

            _controller.StopAll();

        }

        /// <summary>
        /// Resets the target settings to its default state.
        /// </summary>
        /// <exception cref="System.Exception">Thrown if this target is currently executing.</exception>
        public void Reset()
        {
            // Refused during a scan, because the settings have already been copied into the
            // running action.
            if (_bExecuting)
            {
                throw new Exception(Properties.Resources.CANNOTCHANGEPROPERTIESWHILEEXECUTING);
            }

            // Loop through each setting and call SetSettingValue for setting's name with setting's default value.
            foreach (SettingDescriptor setting in TargetDescriptor.Settings)
            {
                SetSettingValue(setting.Name, setting.DefaultValue);
            }
        }

        /// <summary>
        /// Describes the geometry input to be matched to the target.
        /// </summary>
        /// <exception cref="System.Exception">Thrown if this target is currently executing.</exception>
        /// <exception cref="System.Exception">Thrown if the input geometry type is not recognized,
        /// or is not valid for this target.</exception>
        public TargetInputGeometry InputGeometry
        {
            get { return _input; }
            set
            {
                if (_bExecuting)
                {
                    throw new Exception(Properties.Resources.CANNOTCHANGEPROPERTIESWHILEEXECUTING);
                }

                // Checked against the same three types as BeginExecute. A rejected value leaves
                // the previous input in place.
                if (value != null)
                {
                    if(!(value is InputGeometryPoint) &&
                        !(value is InputGeometryVector) &&
                        !(value is InputGeometryCircle))
                    {
                        throw new Exception(Properties.Resources.INVALIDINPUT);
                    }
                    _input = value;
                }
                else
                {
                    // Null is accepted here, but BeginExecute will then fail with INVALIDINPUT.
                    _input = null;
                }
            }
        }


        /// <summary>
        /// Set a particular setting with a particular name to a particular value.
        /// </summary>
        /// <exception cref="System.Exception">Thrown if the setting name is not recognized</exception>
        /// <exception cref="System.InvalidCastException">Thrown if the value is not the correct type for the name described.</exception>
        /// <exception cref="System.Exception">Thrown if this target is currently executing.</exception>
        /// <param name="strName">The name of the setting to set.</param>
        /// <param name="value">The value of the setting to set.</param>
        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting)
            {
                throw new Exception(Properties.Resources.CANNOTCHANGEPROPERTIESWHILEEXECUTING);
            }

            // Values are unboxed with an exact cast. For example, ScanLines needs a boxed int, and
            // passing a double throws InvalidCastException.
            switch (strName)
            {
                case "Diameter":
                    // Stored without range checks; the ranges in the class remarks are not
                    // enforced here.
                    _rDiameter = (double)value;
                    break;

                case "ClearanceZone":
                    _rClearanceZone = (double)value;
                    break;

                case "ScanLines":
                    _nScanLines = (int)value;
                    break;

                case "Stacking":
                    _nStacking = (int)value;
                    break;

                case "ScanQualityThreshold":
                    _rScanQualityThreshold = (double)value;
                    break;

                case "PointSpacing":
                    _rPointSpacing = (double)value;
                    break;

                case "Chamfer":
                    _rChamferEdge = (double)value;
                    break;

                case "SphereIterations":
                    _sphereIterations = (int)value;
                    break;

                case "MinimumPlaneFitPoints":
                    _minimumPlaneFitPoints = (int)value;
                    break;

                case "AllowedDeviationFromFitPlane":
                    _allowedDeviationFromFitPlane = (double)value;
                    break;

                case "ConvergenceThreshold":
                    _convergenceThreshold = (double)value;
                    break;

                case "NbSigmaCircleFitRejection":
                    _nbSigmaCircleFitRejection = (double)value;
                    break;

                case "AngleToNominalRejection":
                    // Expected in radians, like the default.
                    _angleToNominalRejection = (double)value;
                    break;

                case "PointsInThreshold":
                    _pointsInThreshold = (int)value;
                    break;

                case "RadiusFactor":
                    _radiusFactor = (double)value;
                    break;

                case "HoleQualityThreshold":
                    _holeQuality = (double)value;
                    break;

                case "Circle":
                    _circle = (bool)value;
                    break;

                case "CenterPoint":
                    _centerPoint = (bool)value;
                    break;

                case "Vector":
                    _vector = (bool)value;
                    break;

                default:
                    // Thrown before any field is changed, so an unknown name leaves all settings
                    // untouched.
                    throw new Exception(Properties.Resources.UNKNOWNPROPERTY);

            }
        }

        /// <summary>
        /// Get a particular setting with a particular name.
        /// </summary>
        /// <exception cref="System.Exception">Thrown if the setting name is not recognized</exception>
        /// <param name="strName">The name of the setting to get.</param>
        public object GetSettingValue(string strName)
        {
            // Returns boxed values of the same types that SetSettingValue unboxes, so get-then-set
            // round-trips.
            switch (strName)
            {
                case "Diameter":
                    return _rDiameter;
                case "ClearanceZone":
                    return _rClearanceZone;
                case "ScanLines":
                    return _nScanLines;
                case "Stacking":
                    return _nStacking;
                case "PointSpacing":
                    return _rPointSpacing;
                case "ScanQualityThreshold":
                    return _rScanQualityThreshold;
                case "Chamfer":
                    return _rChamferEdge;
                case "SphereIterations":
                    return _sphereIterations;
                case "MinimumPlaneFitPoints":
                    return _minimumPlaneFitPoints;
                case "AllowedDeviationFromFitPlane":
                    return _allowedDeviationFromFitPlane;
                case "ConvergenceThreshold":
                    return _convergenceThreshold;
                case "NbSigmaCircleFitRejection":
                    return _nbSigmaCircleFitRejection;
                case "AngleToNominalRejection":
                    return _angleToNominalRejection;
                case "PointsInThreshold":
                    return _pointsInThreshold;
                case "RadiusFactor":
                    return _radiusFactor;
                case "HoleQualityThreshold":
                    return _holeQuality;
                case "Circle":
                    return _circle;
                case "CenterPoint":
                    return _centerPoint;
                case "Vector":
                    return _vector;
                default:
                    throw new Exception(Properties.Resources.UNKNOWNPROPERTY);

            }
        }

        #endregion

        #region Private/Internal

        private void SendStatus(string str)
        {
            if (OnTargetStatus != null)
            {
                OnTargetStatus(this, new TargetStatusEventArgs(str));
            }
        }

        private void SendProgressData(TargetOutputGeometry tog)
        {
            if (OnTargetProgress != null)
            {
                OnTargetProgress(this, tog);
            }
        }

        private void SendFinished(PointOutputGeometry pod)
        {
            if (OnTargetFinished != null)
            {
                OnTargetFinished(this, pod);
            }
        }


        #endregion
    }

    /// <summary>
    /// Describes a target for measuring a Hole
    /// </summary>
    internal class HoleTargetDescriptor : ITargetDescriptor
    {
        /// <summary>
        /// Also the starting values of the HoleTarget fields.
        /// </summary>
        internal const double DEFAULT_DIAMETER = 0.0254;
        internal const double DEFAULT_CLEARANCEZONE = 0.005;
        internal const int DEFAULT_SCANLINES = 9;
        internal const int DEFAULT_STACKING = 4;
        internal const double DEFAULT_POINTSPACING = 0.0001;
        internal const double DEFAULT_QUALITY = 30;
        internal const double DEFAULT_CHAMFEREDEDGE = 0;

        internal const int DEFAULT_SPHEREITERATIONS = 100;
        internal const int DEFAULT_MINIMUMPLANEFITPOINTS = 100;
        internal const double DEFAULT_ALLOWEDDEVIATIONFROMFITPLANE = 0.00025;
        internal const double DEFAULT_CONVERGENCETHRESHOLD = 1e-8;
        internal const double DEFAULT_NBSIGMACIRCLEFITREJECTION = 3;
        /// <summary>
        /// 15 degrees in radians.
        /// </summary>
        internal const double DEFAULT_ANGLETONOMINALREJECTION = 0.2617993877991494;
        internal const int DEFAULT_POINTSINTHRESHOLD = 10;
        internal const double DEFAULT_RADIUSFACTOR = 0.5;
        internal const double DEFAULT_HOLEQUALITY = 77;
        internal const bool DEFAULT_CIRCLE = true;
        internal const bool DEFAULT_CENTERPOINT = false;
        internal const bool DEFAULT_VECTOR = false;
        /// <summary>
        /// Loaded once in the constructor and returned by reference on every TargetIcon call.
        /// </summary>
        private Icon _theIcon;

        /// <summary>
        /// Reset walks this array in order. Each Name must match a case in SetSettingValue, and
        /// each DefaultValue must box to the exact type that case casts to.
        /// </summary>
        private SettingDescriptor[] _settings = new SettingDescriptor[]
                                                      {
                                                          new SettingDescriptor("Diameter", Properties.Resources.DIAMETER,  Properties.Resources.DIAMETERDESCRIPTION, Properties.Resources.HOLECATEGORY, false,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_DIAMETER),
                                                          new SettingDescriptor("Chamfer", Properties.Resources.CHAMFER, Properties.Resources.CHAMFERDESCRIPTION, Properties.Resources.HOLECATEGORY, false,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_CHAMFEREDEDGE),
                                                          new SettingDescriptor("ClearanceZone", Properties.Resources.CLEARANCEZONE, Properties.Resources.CLEARANCEZONEDESCRIPTION, Properties.Resources.SCAN, false,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_CLEARANCEZONE),
                                                          new SettingDescriptor("ScanLines", Properties.Resources.SCANLINES, Properties.Resources.SCANLINESDESRIPTION, Properties.Resources.SCAN, false,
                                                                                typeof(int), SettingDescriptor.SettingUnitType.None, DEFAULT_SCANLINES),
                                                           new SettingDescriptor("Stacking", Properties.Resources.STACKING, Properties.Resources.STACKINGDESCRIPTION, Properties.Resources.SCAN, false,
                                                                                typeof(int), SettingDescriptor.SettingUnitType.None, DEFAULT_STACKING),
                                                           new SettingDescriptor("PointSpacing", Properties.Resources.POINTSPACING, Properties.Resources.POINTSPACINGDESCRIPTION, Properties.Resources.SCAN, false,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_POINTSPACING),
                                                           new SettingDescriptor("ScanQualityThreshold", Properties.Resources.QUALITYTHRESHOLD, Properties.Resources.QUALITYTHRESHOLDDESCRIPTION, Properties.Resources.SCAN, false,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.None, DEFAULT_QUALITY),
                                                           new SettingDescriptor("SphereIterations", Properties.Resources.SPHEREITERATIONS, Properties.Resources.SPHEREITERATIONSDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(int), SettingDescriptor.SettingUnitType.None, DEFAULT_SPHEREITERATIONS),
                                                           new SettingDescriptor("MinimumPlaneFitPoints", Properties.Resources.MINIMUMPLANEFITPOINTS, Properties.Resources.MINIMUMPLANEFITPOINTSDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(int), SettingDescriptor.SettingUnitType.None, DEFAULT_MINIMUMPLANEFITPOINTS),
                                                           new SettingDescriptor("AllowedDeviationFromFitPlane", Properties.Resources.ALLOWEDDEVIATIONFROMPLANE, Properties.Resources.ALLOWEDDEVIATIONFROMPLANEDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_ALLOWEDDEVIATIONFROMFITPLANE),
                                                           new SettingDescriptor("ConvergenceThreshold", Properties.Resources.CONVERGENCETHRESHOLD, Properties.Resources.CONVERGENCETHRESHOLDDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_CONVERGENCETHRESHOLD),
                                                           new SettingDescriptor("NbSigmaCircleFitRejection", Properties.Resources.NBSIGMACIRCLEFITREJECTION, Properties.Resources.NBSIGMACIRCLEFITREJECTIONDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.None, DEFAULT_NBSIGMACIRCLEFITREJECTION),
                                                           new SettingDescriptor("AngleToNominalRejection", Properties.Resources.ANGLETONOMINALREJECTION, Properties.Resources.ANGLETONOMINALREJECTIONDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.Angle, DEFAULT_ANGLETONOMINALREJECTION),
                                                           new SettingDescriptor("PointsInThreshold", Properties.Resources.POINTSINSIDETHRESHOLD, Properties.Resources.POINTSINSIDETHRESHOLDDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(int), SettingDescriptor.SettingUnitType.None, DEFAULT_POINTSINTHRESHOLD),
                                                           new SettingDescriptor("RadiusFactor", Properties.Resources.RADIUSFACTOR, Properties.Resources.RADIUSFACTORDESCRIPTION, Properties.Resources.ADVANCED, true,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.None, DEFAULT_RADIUSFACTOR),
                                                           new SettingDescriptor("HoleQualityThreshold", Properties.Resources.HOLEQUALITYTHRESHOLD, Properties.Resources.HOLEQUALITYTHRESHOLDDESCRIPTION, Properties.Resources.OUTPUT, false,
                                                                                typeof(double), SettingDescriptor.SettingUnitType.None, DEFAULT_HOLEQUALITY),
                                                           new SettingDescriptor("Circle", Properties.Resources.CIRCLE, Properties.Resources.CIRCLEDESCRIPTION, Properties.Resources.OUTPUT, false,
                                                                                typeof(bool), SettingDescriptor.SettingUnitType.None, DEFAULT_CIRCLE),
                                                           new SettingDescriptor("CenterPoint", Properties.Resources.CENTERPOINT, Properties.Resources.CENTERPOINTDESCRIPTION, Properties.Resources.OUTPUT, false,
                                                                                typeof(bool), SettingDescriptor.SettingUnitType.None, DEFAULT_CENTERPOINT),
                                                           new SettingDescriptor("Vector", Properties.Resources.VECTOR, Properties.Resources.VECTORDESCRIPTION, Properties.Resources.OUTPUT, false,
                                                                                typeof(bool), SettingDescriptor.SettingUnitType.None, DEFAULT_VECTOR)
                                                      };
        /// <summary>
        /// Constructs a TargetDescriptor to describe the Hole target. Loads an embedded icon.
        /// </summary>
        public HoleTargetDescriptor()
        {
            // The resource name must match the embedded icon's full manifest name exactly, or no
            // stream is found for the icon.
            _theIcon = new System.Drawing.Icon(
                Assembly.GetExecutingAssembly().GetManifestResourceStream("Ralronix.CLR.Controller.Resources.HoleIcon.ico"));
        }

        /// <summary>
        /// A name unique for this Universal Target and its TargetDescriptor for naming purposes, (e.g. RobustPointVectorTarget) which
        /// will stay the same as long as the software's interface to the Target does not change.
        /// </summary>
        public string Name
        {
            // Fixed identifier, independent of localisation.
            get { return "Hole"; }
        }

        /// <summary>
        /// The localized name of this Universal Target and its TargetDescriptor (e.g. Point Vector).
        /// Could be different depending on what localized software is loading this Target, for the end user.
        /// Use this when displaying to the user.
        /// </summary>
        public string LocalizedName
        {
            get { return Properties.Resources.HOLE; }
        }

        /// <summary>
        /// Description of this Universal Target and its TargetDescriptor,
        /// including functionality, credits, and restrictions/notes.
        /// Use this when displaying to the user.
        /// </summary>
        public string Description
        {
            get { return Properties.Resources.HOLEDESCRIPTION; }
        }

        /// <summary>
        /// Lists versions of this Target. First entry is the target version, the rest are
        /// the Actionables and ActionableProviders consumed by this Target.
        /// </summary>
        public int[] Version
        {
            // A new array on every call, so callers may change their copy freely.
            get { return new int[4] { 1, 0, 0, 0 }; }
        }

        /// <summary>
        /// Type of Universal Target.
        /// </summary>
        public Type TargetType
        {
            get { return typeof(HoleTarget); }
        }

        /// <summary>
        /// Types that the Universal Target supports as inputs.
        /// </summary>
        public Type[] InputGeometryType
        {
            // Must list the same types that InputGeometry and BeginExecute accept.
            get { return new Type[] { typeof(InputGeometryPoint), typeof(InputGeometryVector), typeof(InputGeometryCircle) }; }
        }

        /// <summary>
        /// Types that the Universal Target supports as outputs.
        /// </summary>
        public Type[] OutputGeometryType
        {
            get { return new Type[] { typeof(SinglePointOutputGeometry), typeof(SingleVectorOutputGeometry), typeof(CircleOutputGeometry) }; }
        }

        /// <summary>
        /// Get all settings managed by this target. These are inputs to the target, or outputs from the target, that  can be set and
        /// retrieved by the user via the SetSettingValue function, and GetSettingValue functions on the target object itself,
        /// respectivelyWhen its running.
        /// </summary>
        public SettingDescriptor[] Settings
        {
            get { return _settings; }
        }


        /// <summary>
        /// Creates a new target instance to be used for measurement.
        /// </summary>
        public ITarget CreateNewTargetInstance()
        {
            // Each instance starts with the default settings and no input.
            return new HoleTarget();
        }



        /// <summary>
        /// Get icon for this Target (16x16, 32x32, may contain 48x48).
        /// </summary>
        public Icon TargetIcon
        {
            get { return _theIcon; }
        }


    }
}
