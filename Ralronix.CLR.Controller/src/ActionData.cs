using System.ComponentModel;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
    /// <summary>
    /// Base class for one line of output data
    /// </summary>
    public class ActionData
    {

        #region Member Variables

        /// <summary>
        /// Immutable after construction; the base class only carries a label and the error result
        /// of one output line.
        /// </summary>
        private string _label;
        private ClrError _errorCode;
        private string _errorString;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a ActionData object.
        /// </summary>
        /// <param name="label"> Description of this line of data.</param>
        /// <param name="errorCode"> Returned error code.</param>
        /// <param name="errorString"> Returned error string.</param>
        public ActionData(string label, ClrError errorCode, string errorString)
        {
            // Stored as given; none of the three values is checked or changed here.
            _label = label;
            _errorCode = errorCode;
            _errorString = errorString;
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns a localized string describing this line of output data, typically of the 
        /// format "TYPE, VALUES" where TYPE is for example, "Sphere" and VALUES could be
        /// the space coordinates of the centroid of the Sphere.
        /// </summary>
        public string Label
        {
            get { return _label; }
        }

        /// <summary>
        /// Returns the error code for this action, usually ClrError.ClrNoError
        /// to indicate success.
        /// </summary>
        public ClrError ErrorCode
        {
            get { return _errorCode; }
        }

        /// <summary>
        /// Returns a localized string describing the error code.
        /// </summary>
        public string ErrorString
        {
            get { return _errorString; }
        }

        public override string ToString()
        {
            return _label;
        }

        /// <summary>
        /// Returns a string for use in a log file not localized.
        /// </summary>
        public virtual string LogFileString()
        {
            // Derived classes override this to add values; the base form is just the label.
            return _label;
        }

        /// <summary>
        /// Get the XYZ points is collected by this action.
        /// </summary>
        public virtual AsiPoint3DCollection GetMeasurementPoints()
        {
            // Always returns a new empty collection, so an override can call this and append its
            // own points without touching shared state.
            AsiPoint3DCollection points = new AsiPoint3DCollection();
            return points;
        }

        #endregion

    }

    /// <summary>
    /// Derived class for one line of output data resulting from the
    /// ClrSingleScan action.  A scan line was low in noise, low in material defects,
    /// and continuous.
    /// </summary>
    public class ScanActionData : ActionData
    {
        #region Member Variables

        /// <summary>
        /// Held by reference; the ScanData setter replaces the whole list.
        /// </summary>
        private MList<AzElRangeQuality> _actionPoints;
        private int _scanLineNumber;
        #endregion

        #region Constructors
        /// <summary>
        /// Called internally by ClrAction.Execute() to provide ScanActionData object
        /// to the controller.
        /// </summary>
        /// <param name="scanLineNumber"> Which scanline in this measurement</param>
        /// <param name="ap"> Points collected in scanline</param>
        /// <param name="errorCode"> Returned error code</param>
        /// <param name="errorString"> Returned error string</param>
        internal ScanActionData(string label, int scanLineNumber, MList<AzElRangeQuality> ap, ClrError errorCode, string errorString)
            : base(label, errorCode, errorString)
        {
            _actionPoints = ap;
            _scanLineNumber = scanLineNumber;
        }

        #endregion

        #region Public

        /// <summary>
        /// Collection of points collected in the scanline
        /// </summary>
        [Browsable(true)]
        public MList<AzElRangeQuality> ScanData
        {
            get { return _actionPoints; }
            set { _actionPoints = value; }
        }

        /// <summary>
        /// Line number of this scanline
        /// </summary>
        [Browsable(true)]
        public int ScanLineNumber
        {
            get { return _scanLineNumber; }
            set { _scanLineNumber = value; }
        }


        /// <summary>
        /// Get the XYZ points is collected by this action.
        /// </summary>
        public override AsiPoint3DCollection GetMeasurementPoints()
        {
            // Starts from the base result, which is empty, so the returned collection holds only
            // this scan line's points, in list order.
            AsiPoint3DCollection points = base.GetMeasurementPoints();
            foreach (AzElRangeQuality pt in _actionPoints)
            {
                // One XYZ point is added per sample, so the count always equals the number of
                // samples in the list.
                points.Add(pt.ToAsiPoint3D());
            }
            return points;
        }

        #endregion
    }

    /// <summary>
    /// Derived class for describing one line of output data there the Circle actionable
    /// was used - also used for the measured circle in the Hole actionable.
    /// </summary>
    public class CircleScanActionData : ScanActionData, IPointConverter, IVectorConverter
    {
        #region Member Variables

        /// <summary>
        /// Supplies every geometry property below; all of them read it directly, so it must be set
        /// before any of them is read.
        /// </summary>
        private AsiCylinderEdge _cir;
        /// <summary>
        /// Kept separately from the circle because the fit quality is not part of the edge
        /// geometry.
        /// </summary>
        private double _quality;

        #endregion

        #region Constructors

        /// <summary>
        /// Called internally by ClrAction.Execute() to provide CircleScanActionData object
        /// to the controller. 
        /// </summary>
        /// <param name="cir"> Measured circle inluding points</param>
        /// <param name="quality"> Quality of measure circle</param>
        /// <param name="ap"> Points used to measure circle</param>
        /// <param name="errorCode"> Returned error code</param>
        /// <param name="errorString"> Returned error string</param>
        internal CircleScanActionData(string label, AsiCylinderEdge cir, double quality, MList<AzElRangeQuality> ap, 
            ClrError errorCode, string errorString)
            : base(label, 0, ap, errorCode, errorString)
        {
            _cir = cir;
            _quality = quality;
        
        }
        #endregion

        #region Public


        /// <summary>
        /// Radius of measured circle (user units)
        /// </summary>
        [TypeConverter(typeof(LinearConverter))]
        public double Radius
        {
            // Stored in internal units; only LogFileString converts it to user units.
            get { return _cir.Radius; }
        }

        /// <summary>
        /// Center X coordinate of measured circle (user units)
        /// </summary>
        [TypeConverter(typeof(Point3DConverter))]
        public double X
        {
            get { return _cir.Center.X; }
        }

        /// <summary>
        /// Center Y coordinate of measured circle (user units)
        /// </summary>
        [TypeConverter(typeof(Point3DConverter))]
        public double Y
        {
            get { return _cir.Center.Y; }
        }

        /// <summary>
        /// Center Z coordinate of measured circle (user units)
        /// </summary>
        [TypeConverter(typeof(Point3DConverter))]
        public double Z
        {
            get { return _cir.Center.Z; }
        }

        /// <summary>
        /// Normal I unit direction for measured circle
        /// </summary>
        [TypeConverter(typeof(Vector3DConverter))]
        public double I
        {
            // I, J and K expose the circle normal unchanged; no normalising is done here.
            get { return _cir.Normal.I; }
        }

        /// <summary>
        /// Normal J unit direction for measured circle
        /// </summary>
        [TypeConverter(typeof(Vector3DConverter))]
        public double J
        {
            get { return _cir.Normal.J; }
        }

        /// <summary>
        /// Normal K unit direction for measured circle
        /// </summary>
        [TypeConverter(typeof(Vector3DConverter))]
        public double K
        {
            get { return _cir.Normal.K; }
        }

        /// <summary>
        /// Quality of measured circle (0->100)
        /// </summary>
        [TypeConverter(typeof(DoubleFormatterConverter))]
        public double Quality
        {
            get { return _quality; }
        }

        /// <summary>
        /// Get string for Circle used in Log file (in user coordinates).
        /// </summary>
        public override string LogFileString()
        {
            // Use user units
            DisplayFormat df = DisplayFormat.TheInstance;
            // The centre, normal and radius each go through their own unit conversion because
            // points, directions and lengths convert differently.
            AsiPoint3D cen = df.PointUnitsToUserUnits(ConverterPoint);
            AsiVector3D nrm = df.VectorUnitsToUserUnits(ConverterVector);
            double rad = df.LinearUnitsToUserUnits(Radius);

            // Label
            // X,Y,Z,I,J,K,R

            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "{0}, {1:R}, {2:R}, {3:R}, {4:R}, {5:R}, {6:R}, {7:R}", base.ToString(), cen.X, cen.Y, cen.Z, nrm.I, nrm.J, nrm.K, rad);
        }

        /// <summary>
        /// Utilty method for converter, not for general consumption
        /// </summary>
        [Browsable(false)]
        public AsiPoint3D ConverterPoint
        {
            // Gives the converters the circle centre directly, in internal units.
            get { return _cir.Center; }
            set
            {
            }
        }


        /// <summary>
        /// Utilty method for converter, not for general consumption
        /// </summary>
        [Browsable(false)]
        public AsiVector3D ConverterVector
        {
            // Gives the converters the circle normal directly, in internal units.
            get { return _cir.Normal; }
            set
            {
            }
        }

        #endregion
    }
}
