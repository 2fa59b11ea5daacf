/*
 * Scans a star pattern of straight lines across a circle and collects the points whose quality
 * passes a threshold. Execute opens a group on the controller, computes the lines with
 * CalcScanLines, queues each one with ScanLine, and closes the group with EndGroup, whose
 * transaction ID is then awaited. While the group runs, scan-data events add qualifying points to
 * the full result list and to a per-line list. Each scan-done event reports the per-line list as
 * progress and starts a new one. The group-done event for the awaited ID reports all points as the
 * final result, and a stop event ends the action with a user-stop error instead.
 */
using System;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Controller
{
    public class StarScanAction : Action, IPointConverter, IVectorConverter
    {
        private int _tid = 0;
        private string _sLabel = "StarScan";
        private double _rX = 0.0;
        private double _rY = 0.0;
        private double _rZ = 0.0;
        private double _rI = 0.0;
        private double _rJ = 0.0;
        /// <summary>
        /// The default normal is (0, 0, 1), so with default settings the star lies in a plane
        /// perpendicular to Z.
        /// </summary>
        private double _rK = 1.0;
        private double _rR = 1.0;
        private double _rCoverage = 0;
        /// <summary>
        /// A point is kept only when its quality is strictly above this value, so with the default
        /// of 30 a point of quality 30 is dropped.
        /// </summary>
        private double _rRequiredQuality = 30;
        private double _rPointSpacing = 0.0;
        private int _nStacking = 1;
        private int _nLineCount = 10;
        private int _nDecimation = 96;
        private bool _bDoppler = true;
        private ClrController _controller = null;
        /// <summary>
        /// Holds all qualifying points of the run and goes into the final result. A new list is
        /// created only when StartGroup succeeds.
        /// </summary>
        private MList<AzElRangeQuality> _actionPoints;
        /// <summary>
        /// Holds the qualifying points received since the last scan-done event. It is handed over
        /// as progress and then replaced by a new list.
        /// </summary>
        private MList<AzElRangeQuality> _progressPoints = new MList<AzElRangeQuality>();
        /// <summary>
        /// Index of the current line. Each scan-done event advances it, and it is reported with
        /// progress and with the final result.
        /// </summary>
        private int _scanLine = 0;

        public StarScanAction()
        {
        }

        [Category("Parameters"), Description("The required quality for returned points")]
        public double RequiredQuality
        {
            get { return _rRequiredQuality; }
            set { _rRequiredQuality = value; }
        }

        [Category("Parameters"),Description("The name for the results")]
        public string Label
        {
            get { return _sLabel; }
            set { _sLabel = value; }
        }

        [Category("Star Location"), Description("The X position"), TypeConverter(typeof(Point3DConverter))]
        public double X
        {
            get { return _rX; }
            set { _rX = value; }
        }

        [Category("Star Location"), Description("The Y position"), TypeConverter(typeof(Point3DConverter))]
        public double Y
        {
            get { return _rY; }
            set { _rY = value; }
        }

        [Category("Star Location"), Description("The Z position"), TypeConverter(typeof(Point3DConverter))]
        public double Z
        {
            get { return _rZ; }
            set { _rZ = value; }
        }

        [Category("Star Orientation"), Description("The normal vector in X direction"), TypeConverter(typeof(Point3DConverter))]
        public double I
        {
            get { return _rI; }
            set { _rI = value; }
        }

        [Category("Star Orientation"), Description("The normal vector in Y direction"), TypeConverter(typeof(Point3DConverter))]
        public double J
        {
            get { return _rJ; }
            set { _rJ = value; }
        }

        [Category("Star Orientation"), Description("The normal vector in Z direction"), TypeConverter(typeof(Point3DConverter))]
        public double K
        {
            get { return _rK; }
            set { _rK = value; }
        }

        [Category("Star Parameters"), Description("The design radius of the Star"), TypeConverter(typeof(LinearConverter))]
        public double Radius
        {
            get { return _rR; }
            set { _rR = value; }
        }

        [Category("Parameters"), Description("The angular point spacing requested"), TypeConverter(typeof(AngleConverter))]
        public double PointSpacing
        {
            get { return _rPointSpacing; }
            set { _rPointSpacing = value; }
        }

        [Category("Parameters"), Description("The number of lines in the star")]
        public int LineCount
        {
            get { return _nLineCount; }
            set { _nLineCount = value; }
        }

        [Category("Parameters"), Description("The stacking value")]
        public int Stacking
        {
            get { return _nStacking; }
            set { _nStacking = value; }
        }

        [Category("Parameters"), Description("The decimation value")]
        public int Decimation 
        {
            get { return _nDecimation; }
            set { _nDecimation = value; }
        }

        [Category("Parameters"), Description("Whether or not to use doppler during the scan"), TypeConverter(typeof(BooleanConverter))]
        public bool Doppler
        {
            get { return _bDoppler; }
            set { _bDoppler = value; }
        }
		
        public override void Execute(ClrController controller)
        {
            _controller = controller;
            controller.OnScanDone += new EventHandler<ClrEventArgs>(controller_OnScanDone);
            controller.OnScanData += new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
            controller.OnGroupDone += new EventHandler<ClrEventArgs>(controller_OnGroupDone);
            controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
            // A positive return is the group's transaction ID; zero or less is treated as an error
            // code. The handlers are attached first so they are in place when the controller
            // raises its events.
            _tid = controller.StartGroup();
            if (_tid > 0)
            {
                _actionPoints = new MList<AzElRangeQuality>();
                _progressPoints = new MList<AzElRangeQuality>();
                // Per-run state is reset here so a reused action does not carry over points or the
                // line index from an earlier run.
                _scanLine = 0;
                MList<UserScanLine> list = CalcScanLines();
                int lineTid = 1;
                foreach (UserScanLine usl in list)
                {
                    // A result of zero or less stops queueing lines. EndGroup still runs, but a
                    // line error takes the place of its return value.
                    lineTid = _controller.ScanLine( usl.ConvertTo(false));
                    if (lineTid <= 0)
                        break;
                }
                // The ID returned by EndGroup replaces the StartGroup ID, and
                // controller_OnGroupDone matches events against it.
                _tid = _controller.EndGroup();
                if (lineTid <= 0)
                    _tid = lineTid;
            }
            // If StartGroup returns zero or less, nothing is sent, and the handlers are removed.
            if (_tid <= 0)
            {
                controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
                controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
                controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                // A value of zero or less is cast straight to ClrError and reported as the final
                // result with line index zero.
                ClrError errorCode = (ClrError)_tid;
                ScanActionData ad = new ScanActionData(Label, 0, _actionPoints,
                    errorCode, ClrController.ErrorLookup(errorCode));
                FireEventDone(ad);
            }
        }

        private void controller_OnScanDone(object sender, ClrEventArgs e)
        {
            // Reports the points gathered since the previous scan-done event under the current
            // line index, then moves to the next index. This handler checks no transaction ID, so
            // every scan-done event received while subscribed advances the index.
            ScanActionData ad = new ScanActionData(Label, _scanLine, _progressPoints, e.Error.ErrorCode, e.Error.ErrorString);
            FireEventProgress(ad);
            _scanLine++;
            _progressPoints = new MList<AzElRangeQuality>();
        }

        private void controller_OnStop(object sender, ClrEventArgs e)
        {
            if (_controller != null)
            {
                _controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
                _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
                _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
            }
            _tid = 0;
            ScanActionData ad = new ScanActionData(Label, 0, _actionPoints,
                ClrError.CLR_E_USER_STOP, ClrController.ErrorLookup(ClrError.CLR_E_USER_STOP));
            FireEventDone(ad);
        }

        private void controller_OnMeasuredUserScan(object sender, ClrEventArgsTxn<TxnClrScanData> e)
        {
            // Failed events, and events without scan data, add no points.
            if ((!e.Success) || (e.Txn == null) || (e.Txn.ScanData == null))
                return;
            foreach (AzElRangeVectorQuality p in e.Txn.ScanData)
            {
                if (p.Quality > _rRequiredQuality)
                {
                    AzElRangeQuality apq = new AzElRangeQuality(p.Point, p.Quality);
                    _actionPoints.Add(apq);
                    _progressPoints.Add(apq);
                }
            }
        }

        private void controller_OnGroupDone(object sender, ClrEventArgs e)
        {
            // Only the group-done event for the ID from EndGroup finishes the action. Other events
            // are ignored and leave the handlers attached.
            if (_tid == e.TransID)
            {
                _tid = 0;
                if (_controller != null)
                {
                    _controller.OnScanDone -= new EventHandler<ClrEventArgs>(controller_OnScanDone);
                    _controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
                    _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controller_OnGroupDone);
                    _controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
                }
                // The final result carries the line index reached, which equals the number of
                // scan-done events received, together with every point gathered in the run.
                ScanActionData ad = new ScanActionData(Label, _scanLine, _actionPoints,
                    e.Error.ErrorCode, e.Error.ErrorString);
                FireEventDone(ad);
            }
        }

        public override bool SetParameters(string[] substrs)
        {
            bool ok = false;
            // Needs at least 16 entries: [1] label, [2]-[4] center X, Y, Z, [5]-[7] normal I, J,
            // K, [8] radius, [9] line count, [10] coverage, [11] point spacing, [12] stacking,
            // [13] decimation, [14] Doppler as true or false, [15] required quality. Entry [0] is
            // not read.
            if (substrs.Length >= 16)
            {
                ok = true;
                try
                {
                    double d1 = Convert.ToDouble(substrs[2]);
                    double d2 = Convert.ToDouble(substrs[3]);
                    double d3 = Convert.ToDouble(substrs[4]);
                    double d4 = Convert.ToDouble(substrs[5]);
                    double d5 = Convert.ToDouble(substrs[6]);
                    double d6 = Convert.ToDouble(substrs[7]);
                    double d7 = Convert.ToDouble(substrs[8]);
                    double d9 = Convert.ToDouble(substrs[10]);
                    double d10 = Convert.ToDouble(substrs[11]);
                    double d15 = Convert.ToDouble(substrs[15]);
                    int i1 = Convert.ToInt32(substrs[9]);
                    int i4 = Convert.ToInt32(substrs[12]);
                    int i5 = Convert.ToInt32(substrs[13]);
                    bool b1 = Convert.ToBoolean(substrs[14]);
                    // Every entry is parsed before any field is assigned, so a value that fails to
                    // parse leaves all settings as they were and the method returns false.
                    _sLabel = substrs[1];
                    AsiPoint3D p = new AsiPoint3D(d1, d2, d3);
                    // The center, normal, radius, coverage and spacing are converted from user
                    // units. Line count, stacking, decimation, the Doppler flag and required
                    // quality are stored as given.
                    p = DisplayFormat.TheInstance.UserUnitsToPointUnits(p);
                    _rX = p.X;
                    _rY = p.Y;
                    _rZ = p.Z;
                    AsiVector3D v = new AsiVector3D(d4, d5, d6);
                    v = DisplayFormat.TheInstance.UserUnitsToVectorUnits(v);
                    _rI = v.I;
                    _rJ = v.J;
                    _rK = v.K;
                    _rR = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d7);
                    _rCoverage = DisplayFormat.TheInstance.UserUnitsToLinearUnits(d9);
                    _rPointSpacing = DisplayFormat.TheInstance.UserUnitsToAngularUnits(d10);
                    _nLineCount = i1;
                    _nStacking = i4;
                    _nDecimation = i5;
                    _rRequiredQuality = d15;
                    _bDoppler = b1;
                }
                catch (Exception)
                {
                    ok = false;
                }
            }
            return ok;
        }

        
        /// <summary>
        /// Builds one UserScanLine per line count. Each line is a diameter of the circle of radius
        /// Radius around the center, lying in the plane perpendicular to the normal.
        /// </summary>
        private MList<UserScanLine> CalcScanLines()
        {
            MList<UserScanLine> list = new MList<UserScanLine>();
            AsiTransformationMatrix mat = new AsiTransformationMatrix();
            AsiVector3D normal = new AsiVector3D(_rI, _rJ, _rK);
            // t1 and t2 are unit vectors perpendicular to the normal and to each other, so they
            // span the star's plane. The transform is built from the center and these two axes.
            normal.UnitizeThis();
            AsiVector3D t1 = normal.PerpendicularVector();
            t1.UnitizeThis();
            AsiVector3D t2 = normal.Cross(t1);
            t2.UnitizeThis();
            AsiPoint3D p = new AsiPoint3D(_rX, _rY, _rZ);
            mat.SetTransform(p, t1, t2); 
            double angle = Math.PI / _nLineCount;
            for (int i = 0; i < _nLineCount; i++)
            {
                double x = Math.Cos(i * angle) * _rR;
                double y = Math.Sin(i * angle) * _rR;
                // The start point lies on the circle at i times the step. The transform moves it
                // into the star's plane, and it is then turned into azimuth, elevation and range
                // for the line's first end.
                AsiPoint3D point = new AsiPoint3D(x, y, 0.0);
                point = mat.Multiply(point);
                UserScanLine ulr = new UserScanLine();
                AzElRange aer = new AzElRange();
                aer.Set(point);
                ulr.Azimuth1 = aer.Az;
                ulr.Elevation1 = aer.El;
                ulr.Range1 = aer.Range;
                // The end point is the start point mirrored through the center; the same point and
                // AzElRange objects are reused.
                point.XYZ(-x, -y, 0);
                point = mat.Multiply(point);
                aer.Set(point);
                ulr.Azimuth2 = aer.Az;
                ulr.Elevation2 = aer.El;
                ulr.Range2 = aer.Range;
                ulr.Decimation = _nDecimation;
                ulr.Doppler = _bDoppler;
                ulr.PointSpacing = _rPointSpacing;
                ulr.Stacking = _nStacking;
                // The remaining settings are the same for every line, and the reflection noise
                // floor is always zero.
                ulr.ReflectionNoiseFloor = 0.0;
                list.Add(ulr);
            }
            return list;
        }

        #region IPointConverter Members

        [Browsable(false)]
        public AsiPoint3D ConverterPoint
        {
            // Returns a new point built from the center fields; the setter copies the three
            // components back.
            get
            {
                return new AsiPoint3D(_rX, _rY, _rZ);
            }
            set
            {
                _rX = value.X;
                _rY = value.Y;
                _rZ = value.Z;
            }
        }

        #endregion

        #region IVectorConverter Members

        [Browsable(false)]
        public AsiVector3D ConverterVector
        {
            // The normal is stored as given, and CalcScanLines unitizes it before use, so its
            // length does not change the star.
            get
            {
                return new AsiVector3D(_rI, _rJ, _rK);
            }
            set
            {
                _rI = value.I;
                _rJ = value.J;
                _rK = value.K;
            }
        }

        #endregion
    }
}
