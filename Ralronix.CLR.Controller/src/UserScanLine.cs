/*
 * Holds the user-editable settings of one scan between a start and an end point in azimuth,
 * elevation and range, and turns them into a TxnClrScan request. ConvertTo copies the shared
 * settings, derives ScanRate with CalcScanRate, then picks the scan type. Metrology scans keep the
 * tracking, target, focus and PVI settings, while non-metrology scans clear them and may become
 * reflection-noise scans. The properties only read and write private fields, so the object can be
 * edited freely before ConvertTo.
 */
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using System;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class UserScanLine
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public UserScanLine()
        {
        }

        /// <summary>
        /// Converts this UserScanLine to a TxnClrScan.
        /// </summary>

        public TxnClrScan ConvertTo(bool metrology)
        {
            // A new request is built on every call, so changing properties later does not alter a
            // request already returned.
            TxnClrScan xscan = new TxnClrScan();

            xscan.Az1 = _rAzimuth1;
            xscan.Az2 = _rAzimuth2;
            xscan.Decimation = _nDecimation;
            xscan.Doppler = _bDoppler;
            xscan.El1 = _rElevation1;
            xscan.El2 = _rElevation2;
            xscan.FilterType = _eFilterType;
            xscan.FilterValue = _nFilterValue;
            xscan.Range1 = _rRange1;
            xscan.Range2 = _rRange2;
            xscan.Stacking = _nStacking;

            // Must follow the copies above, because CalcScanRate reads the two end points from
            // xscan rather than from the fields.
            CalcScanRate(_rPointSpacing, xscan);

            // The metrology type and frequency are set first as defaults and are overwritten below
            // for non-metrology scans.
            xscan.ScanType = ScanDataModel.METROLOGY_AZ_EL_RANGE_QUALITY;
            xscan.Freq = _rFreq;

            // Default for all Metrology scans.
            xscan.Tracking = _nTracking;
            xscan.TrackingValue = _rTrackingValue;
            xscan.TargetType = _targetType;
            xscan.Focus = _nFocus;
            xscan.FocusValue = _rFocusValue;

            // For a non-metrology scan, a floor of 0.2 gives NONMETROLOGY_REFLECTION_NOISE with
            // Freq 0.2. A floor of 0 or below keeps NONMETROLOGY_AZ_EL_RANGE_QUALITY with Freq 0.
            if (metrology == false)
            {
                xscan.ScanType = ScanDataModel.NONMETROLOGY_AZ_EL_RANGE_QUALITY;
                xscan.Freq = 0.0;

                // Check to see if reflection noise floor is set.  If so, use it for
                // frequency value.  Reflection noise is only enabled for non-metrology
                // scans.

                if (_rReflectionNoiseFloor > 0)
                {
                    xscan.ScanType = ScanDataModel.NONMETROLOGY_REFLECTION_NOISE;
                    xscan.Freq = _rReflectionNoiseFloor;
                }

                // Set default values for all non-metrology scans
                xscan.Tracking = 0;
                xscan.TrackingValue = 0.0;
                xscan.TargetType = TargetType.TARGET_UNSET;
                xscan.Focus = 0;
                xscan.FocusValue = 0.0;
            }
            else if (metrology == true)
            {
                // Set non-default Metrology values
                xscan.PVIParams.BoxDimension = _pviParams.BoxDimension;
                // The three PVI values are copied one by one into the request's own PVIParams, so
                // later edits to this line's PVI settings do not reach the returned request.
                xscan.PVIParams.Stacking = _pviParams.Stacking;
                xscan.PVIParams.PointsPerSegment = _pviParams.PointsPerSegment;
            }

            return xscan;
        }

        /// <summary>
        /// Utility function converts and input radian angle to the result angle
        /// between 0-2PI.
        /// </summary>

        private double MakeAng0to2PI(double rad)
        {
            // The result lies in (0, 2π]. For example, 7 rad becomes about 0.717, −π/2 becomes
            // 3π/2, and 0 becomes 2π because the second loop also runs on zero.
            double pi2 = 2 * Math.PI;

            while (rad > pi2)
                rad -= pi2;

            while (rad <= 0)
                rad += pi2;

            return rad;
        }

        #region  Properties

        [TypeConverter(typeof(Ralronix.CLR.Controller.LinearConverter)), Description("The range1 value"), Category("StartPoint")]
        public double Range1
        {
            get { return _rRange1; }
            set { _rRange1 = value; }
        }

        [Category("StartPoint"), Description("The azimuth1 value"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double Azimuth1
        {
            get { return _rAzimuth1; }
            set { _rAzimuth1 = value; }
        }

        [Description("The elevation1 value"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Category("StartPoint")]
        public double Elevation1
        {
            get { return _rElevation1; }
            set { _rElevation1 = value; }
        }

        [TypeConverter(typeof(Ralronix.CLR.Controller.LinearConverter)), Description("The range2 value"), Category("EndPoint")]
        public double Range2
        {
            get { return _rRange2; }
            set { _rRange2 = value; }
        }

        [TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Description("The azimuth2 value"), Category("EndPoint")]
        public double Azimuth2
        {
            get { return _rAzimuth2; }
            set { _rAzimuth2 = value; }
        }

        [Description("The elevation2 value"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter)), Category("EndPoint")]
        public double Elevation2
        {
            get { return _rElevation2; }
            set { _rElevation2 = value; }
        }

        [Description("The angular point spacing requested"), Category("Parameters"), TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double PointSpacing
        {
            get { return _rPointSpacing; }
            set { _rPointSpacing = value; }
        }

        [Description("The stacking value"), Category("Parameters")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }

        [Description("The decimation value"), Category("Parameters")]
        public int Decimation
        {
            get { return _nDecimation; }
            set { _nDecimation = value; }
        }

        [TypeConverter(typeof(Ralronix.CLR.Controller.BooleanConverter)), Description("Whether or not to use doppler during the scan"), Category("Parameters")]
        public bool Doppler
        {
            get { return _bDoppler; }
            set { _bDoppler = value; }
        }

        [Description("The filter type"), Category("Parameters")]
        public FilterType FilterType
        {
            get { return _eFilterType; }
            set { _eFilterType = value; }
        }

        [Description("The filter value"), Category("Parameters")]
        public int FilterValue
        {
            get { return _nFilterValue; }
            set { _nFilterValue = value; }
        }

        [Description("Frequency for metrology scan"), Category("Metrology")]
        public double Freq
        {
            get { return _rFreq; }
            set { _rFreq = value; }
        }

        [Description("Tracking for metrology scan"), Category("Metrology")]
        public int Tracking
        {
            get { return _nTracking; }
            set { _nTracking = value; }
        }

        [Description("Tracking value for metrology scan"), Category("Metrology")]
        public double TrackingValue
        {
            get { return _rTrackingValue; }
            set { _rTrackingValue = value; }
        }

        [Description("Target type for metrology scan"), Category("Metrology")]
        public TargetType TargetType
        {
            get { return _targetType; }
            set { _targetType = value; }
        }

        [Description("Focus for metrology scan"), Category("Metrology")]
        public int Focus
        {
            get { return _nFocus; }
            set { _nFocus = value; }
        }

        [Description("Focus value for metrology scan"), Category("Metrology")]
        public double FocusValue
        {
            get { return _rFocusValue; }
            set { _rFocusValue = value; }
        }

        /// <summary>
        /// These three PVI accessors read and write _pviParams, which is created with the instance,
        /// so they work without any setup.
        /// </summary>
        [Description("Box dimension (only valid for metrology and PVI target)"), Category("Metrology-PVI")]
        public double BoxDimension
        {
            get { return _pviParams.BoxDimension; }
            set { _pviParams.BoxDimension = value; }
        }

        [Description("Stacking (only valid for metrology and PVI target)"), Category("Metrology-PVI")]
        public int PVIStacking
        {
            get { return _pviParams.Stacking; }
            set { _pviParams.Stacking = value; }
        }

        [Description("Number of points (only valid for metrology and PVI target)"), Category("Metrology-PVI")]
        public int NumPoints
        {
            get { return _pviParams.PointsPerSegment; }
            set { _pviParams.PointsPerSegment = value; }
        }

        [Description("Reflection noise floor for determining reflections"), Category("Vision-Scan")]
        public double ReflectionNoiseFloor
        {
            get { return _rReflectionNoiseFloor; }
            set { _rReflectionNoiseFloor = value; }
        }
        #endregion

        /// <summary>
        /// Utility function. Given two points input in AER and an increment in angular for distance
        /// between scan points.  Calculates how many scan points should exist between the two points.
        /// Input data is then used to calculate the nominal scan rate.
        /// </summary>

        private void CalcScanRate(double pointSpacing, TxnClrScan xscan)
        {
            // A zero spacing returns at once, which avoids dividing by zero below and leaves
            // ScanRate at whatever TxnClrScan already holds.
            if (pointSpacing == 0)
                return;

            // Each end point goes from az/el/range to Cartesian as x = −r·cos(el)·sin(az), y =
            // r·sin(el), z = r·cos(el)·cos(az). Elevation is therefore measured up from the x-z
            // plane, and azimuth 0 with elevation 0 points along +z.
            double x1 = -xscan.Range1 * Math.Cos(xscan.El1) * Math.Sin(xscan.Az1);
            double y1 = xscan.Range1 * Math.Sin(xscan.El1);
            double z1 = xscan.Range1 * Math.Cos(xscan.El1) * Math.Cos(xscan.Az1);

            double x2 = -xscan.Range2 * Math.Cos(xscan.El2) * Math.Sin(xscan.Az2);
            double y2 = xscan.Range2 * Math.Sin(xscan.El2);
            double z2 = xscan.Range2 * Math.Cos(xscan.El2) * Math.Cos(xscan.Az2);

            double xd = x1 - x2;
            double yd = y1 - y2;
            double zd = z1 - z2;

            // This is the straight-line distance between the two end points; it, not the arc, sets
            // how many points the scan holds.
            double dist = Math.Sqrt(xd * xd + yd * yd + zd * zd); 

            double m1 = x1 * x1 + y1 * y1 + z1 * z1;
            double m2 = x2 * x2 + y2 * y2 + z2 * z2;

            double dot = x1 * x2 + y1 * y2 + z1 * z2;

            // This is the angle between the two position vectors, from their dot product over the
            // product of their lengths. The ratio is clamped to [−1, 1] because rounding can push
            // it just outside that range, where Math.Acos returns NaN.
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot / Math.Sqrt(m1 * m2))));

            // Example: both ranges 10, both elevations 0, Az1 = 0 and Az2 = π/2 give points (0, 0,
            // 10) and (−10, 0, 0), a distance of about 14.142 and an angle of π/2. A spacing of 1
            // then gives 15 points, and with a DataRate of 100 the scan time is 0.15, so ScanRate
            // is about 10.47. DataRate is not set by ConvertTo, so this uses whatever value the
            // request already carries.
            int numPoints = (int)Math.Ceiling(dist / pointSpacing);

            // Time to do a scan
            double scanTime = numPoints / xscan.DataRate;

            // Scan angular rate
            xscan.ScanRate = angle / scanTime;
        }

        ////////////////////////////////////////////////////

        #region Vars

        double _rAzimuth1 = 0.0;
        double _rElevation1 = 0.0;
        double _rRange1 = 0.0;
        double _rAzimuth2 = 0.0;
        double _rElevation2 = 0.0;
        double _rRange2 = 0.0;
        double _rPointSpacing = 0.0;
        int _nStacking = 1;
        int _nDecimation = 96;
        bool _bDoppler = true;
        FilterType _eFilterType = FilterType.FILTER_TYPE_STYLE;
        int _nFilterValue = 1;

        // Metrology only
        double _rFreq = 0;
        int _nTracking = 0;
        double _rTrackingValue = 0.0;
        TargetType _targetType = TargetType.TARGET_UNSET;
        int _nFocus = 0;
        double _rFocusValue = 0.0;

        // Values for PVI Target Metrology
        MeasureInputParmsPatternMetrology _pviParams = new MeasureInputParmsPatternMetrology();

        /// <summary>
        /// Only values above zero switch a non-metrology scan to reflection-noise mode; metrology
        /// scans ignore it.
        /// </summary>
        double _rReflectionNoiseFloor = 0.0;

        #endregion Vars
    }
}
