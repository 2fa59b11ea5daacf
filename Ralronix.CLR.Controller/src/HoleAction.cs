/*
 * Measures a circular hole through a ClrController, starting from three az/el/range sightings that
 * either lie on the hole edge (hole-plane mode) or give a centre and an axis direction. Execute
 * builds a start circle and then runs a chain of asynchronous stages. An optional surface-probe
 * search corrects the hole plane and centre. An optional raster scan corrects the centre. The
 * controller's own hole measurement runs last. Each stage subscribes to controller events, issues
 * commands, and continues in a completion handler that matches the reply's TransID against _tid.
 * Results, controller errors and stops are reported through FireEventDone as LineActionData, and
 * the stage flags tell controller_OnStop which handlers to detach.
 */
#pragma warning disable 1591

using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;
using Ralronix.CLR.Comm;
using System;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Summary description for HoleAction.
	/// </summary>
	public class HoleAction : Action
	{
		/// <summary>
		/// Names every LineActionData this action reports, including error and stop results.
		/// </summary>
		private string		_sLabel		= "Hole";
		/// <summary>
		/// The three sightings are held as scanner azimuth, elevation and range, and AzElRange
		/// converts them to Cartesian points; the third sighting is read only when _bHolePlane is
		/// true.
		/// </summary>
		private double		_rAzimuth1;
		private double		_rElevation1;
		private double      _rRange1;
		private double		_rAzimuth2;
		private double		_rElevation2;
		private double      _rRange2;
		private double		_rAzimuth3;
		private double		_rElevation3;
		private double      _rRange3;
		private double		_rRadius;
		private double       _rTolerance;
		private double       _rClearanceZone;
		private bool		 _bHoleSearch;
		private bool		_bRefinedSearch;
		private bool		_bHolePlane	= true;
		private int			_nScanlines = 2;
		private int			_nStacking  = 1;

		/// <summary>
		/// Id of the outstanding controller request or group: positive while a reply is awaited,
		/// negative when the controller refused (then cast to ClrError), and 0 once handled or
		/// stopped, so a late reply whose TransID no longer matches is ignored.
		/// </summary>
		private int				_tid;
		/// <summary>
		/// The three stage flags (_measuringHole, _findHole, _scanningHole) record which event
		/// handlers are attached, so controller_OnStop detaches only those.
		/// </summary>
		private bool			_measuringHole	= false;
		
		private bool			_findHole		= false;
		/// <summary>
		/// Point buffer shared by the search and scan stages; each stage replaces it with a new
		/// collection before starting, so points never carry over between stages.
		/// </summary>
		private AsiPoint3DCollection _findHolePoints = null;
		/// <summary>
		/// The circle the current search or scan stage started from; the group-done handlers and
		/// CalcScanLines read it after the stage's commands have been issued.
		/// </summary>
		private AsiCircle       _startCircle;

		private bool			_scanningHole	= false;
		
		/// <summary>
		/// Set by Execute and used by every later stage and handler.
		/// </summary>
		private ClrController	_controller;

    /// <summary>
    /// Constructor
    /// </summary>
    public HoleAction()
    {
    }

    /// <summary>
    /// Label
    /// </summary>
    [Category("Parameters")]
    [Description("The name for the results")]
    public string Label
    {
      get { return _sLabel; }
      set { _sLabel = value; }
    }
    /// <summary>
    /// Range 1
    /// </summary>
    [Category("Location")]
    [Description("The first range value")]
    [TypeConverter(typeof(LinearConverter))]
    public double Range1
    {
      get { return _rRange1; }
      set { _rRange1 = value; }
    }

    /// <summary>
    /// Azimuth 1
    /// </summary>
    [Category("Location")]
    [Description("The first azimuth value")]
    [TypeConverter(typeof(AngleConverter))]
    public double Azimuth1
    {
      get { return _rAzimuth1; }
      set { _rAzimuth1 = value; }
    }

    /// <summary>
    /// Elevation 1
    /// </summary>
    [Category("Location")]
    [Description("The first elevation value")]
    [TypeConverter(typeof(AngleConverter))]
    public double Elevation1
    {
      get { return _rElevation1; }
      set { _rElevation1 = value; }
    }

    /// <summary>
    /// Range 2
    /// </summary>
    [Category("Location")]
    [Description("The second range value")]
    [TypeConverter(typeof(LinearConverter))]
    public double Range2
    {
      get { return _rRange2; }
      set { _rRange2 = value; }
    }

    /// <summary>
    /// Azimuth 2
    /// </summary>
    [Category("Location")]
    [Description("The second azimuth value")]
    [TypeConverter(typeof(AngleConverter))]
    public double Azimuth2
    {
      get { return _rAzimuth2; }
      set { _rAzimuth2 = value; }
    }

    /// <summary>
    /// Elevation 2
    /// </summary>
    [Category("Location")]
    [Description("The second elevation value")]
    [TypeConverter(typeof(AngleConverter))]
    public double Elevation2
    {
      get { return _rElevation2; }
      set { _rElevation2 = value; }
    }

    /// <summary>
    /// Range 3
    /// </summary>
    [Category("Location")]
    [Description("The third range value")]
    [TypeConverter(typeof(LinearConverter))]
    public double Range3
    {
      get { return _rRange3; }
      set { _rRange3 = value; }
    }

    /// <summary>
    /// Azimuth 3
    /// </summary>
    [Category("Location")]
    [Description("The third azimuth value")]
    [TypeConverter(typeof(AngleConverter))]
    public double Azimuth3
    {
      get { return _rAzimuth3; }
      set { _rAzimuth3 = value; }
    }

    /// <summary>
    /// Elevation 3
    /// </summary>
    [Category("Location")]
    [Description("The third elevation value")]
    [TypeConverter(typeof(AngleConverter))]
    public double Elevation3
    {
      get { return _rElevation3; }
      set { _rElevation3 = value; }
    }

    /// <summary>
    /// Hole Radius
    /// </summary>
    [Category("Location")]
    [Description("The radius of the hole if not HolePlane")]
    [TypeConverter(typeof(LinearConverter))]
    public double Radius
    {
      get { return _rRadius; }
      set { _rRadius = value; }
    }

    /// <summary>
    /// Whether or not this is a HolePlane (a partial hole measurement)
    /// </summary>
    [Category("Parameters")]
    [Description("True if to measure as a hole plane (three points define the circle hole), else first point defines hole center send point defines hole axis direction")]
    public bool IsHolePlane
    {
      // When false, the first point is the hole centre and the direction from the first to the
      // second point is the axis; the third point is ignored.
      get { return _bHolePlane; }
      set { _bHolePlane = value; }
    }

    /// <summary>
    /// The stacking
    /// </summary>
    [Category("Parameters")]
    [Description("The stacking value")]
    public int Stacking
    {
      // Passed to the controller's hole measurement and copied onto every raster scan line.
      get { return _nStacking; }
      set { _nStacking = value; }
    }

    /// <summary>
    /// Tolerance
    /// </summary>
    [Category("Parameters")]
    [Description("The tolerance value for measuring the hole")]
    [TypeConverter(typeof(LinearConverter))]
    public double Tolerance
    {
      get { return _rTolerance; }
      set { _rTolerance = value; }
    }

    /// <summary>
    /// Clearance Zone
    /// </summary>
    [Category("Parameters")]
    [Description("The clearance zone to search for the hole")]
    [TypeConverter(typeof(LinearConverter))]
    public double ClearanceZone
    {
      // Added to the hole radius to place the search probes and size the scan raster, and also
      // passed to the controller's hole measurement.
      get { return _rClearanceZone; }
      set { _rClearanceZone = value; }
    }

    /// <summary>
    /// Scan lines to measure the hole
    /// </summary>
    [Category("Parameters")]
    [Description("The number of scan lines")]
    public int ScanLines
    {
      // Passed only to the controller's hole measurement; the refinement raster in CalcScanLines
      // always lays 10 lines.
      get { return _nScanlines; }
      set { _nScanlines = value; }
    }

    /// <summary>
    /// Whether or not to search for the hole before scanning
    /// </summary>
    [Category("Parameters")]
    [Description("Whether or not to search for the hole before scanning")]
    [TypeConverter(typeof(BooleanConverter))]
    public bool HoleSearch
    {
      // Checked first in Execute; after the search finishes, RefinedSearch decides between
      // scanning and measuring directly.
      get { return _bHoleSearch; }
      set { _bHoleSearch = value; }
    }

    /// <summary>
    /// Whether or not to scan to find the center of the hole
    /// </summary>
    [Category("Parameters")]
    [Description("Whether or not to scan to find the center of the hole")]
    [TypeConverter(typeof(BooleanConverter))]
    public bool RefinedSearch
    {
      get { return _bRefinedSearch; }
      set { _bRefinedSearch = value; }
    }

    /// <summary>
    /// Execute
    /// </summary>
    /// <param name="controller"></param>
    public override void Execute(ClrController controller)
    {
      // OnStop stays attached for the whole action and is removed by the stop handler, by an error
      // path, or when the final hole result arrives.
      _controller = controller;
      _controller.OnStop		+= new EventHandler<ClrEventArgs>(controller_OnStop);

      // set hole plane
      AzElRange azEl1 = new AzElRange(Azimuth1,Elevation1,Range1);
      AzElRange azEl2 = new AzElRange(Azimuth2,Elevation2,Range2);
      
      AsiPoint3D pt1 = azEl1.ToAsiPoint3D();
      AsiPoint3D pt2 = azEl2.ToAsiPoint3D();
      // The axis runs from the first point to the second, so in the non-plane case the circle
      // normal points that way.
      AsiVector3D v = new AsiVector3D(pt1,pt2);

      AsiCircle cir = new AsiCircle(pt1,v,_rRadius);

      if (_bHolePlane)
      {
        AzElRange azEl3 = new AzElRange(Azimuth3,Elevation3,Range3);
        AsiPoint3DCollection col = new AsiPoint3DCollection();
        col.Add(azEl1.ToAsiPoint3D());
        col.Add(azEl2.ToAsiPoint3D());
        col.Add(azEl3.ToAsiPoint3D());
        // Replaces the start circle with the least-squares circle through all three sightings.
        cir.LeastSquares(col);
        // need to ensure that the hole measured Z axis is pointing in the same
        // general direction as the user selected axis
        if (cir.Normal.Dot(v) < 0)
        {
          // The fitted normal may come out reversed; it is negated in place so it agrees with the
          // first-to-second-point direction.
          cir.Normal.IJK(cir.Normal.I*-1.0,cir.Normal.J*-1.0,cir.Normal.K*-1.0);
        }
      }
      
      // Only one stage starts here; the later stages are started from the completion handlers of
      // the earlier ones.
      if (_bHoleSearch)
      {
        FindHole(cir);
      }
      else if (_bRefinedSearch)
      {
        ScanHole(cir);
      }
      else
      {
        MeasureHole(cir);
      }
    }

    private void FindHole(AsiCircle cir)
    {
      // The flag and handlers are set before StartGroup, so they are already in place when a reply
      // for the group arrives.
      _findHole = true;
      _findHolePoints = new AsiPoint3DCollection();

      _controller.OnMeasuredSurface	+= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
      _controller.OnGroupDone		+= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);

      _tid = _controller.StartGroup();

      if (_tid > 0)
      {
        // Builds an orthonormal frame: v1 along the hole axis, with v2 and v3 spanning the hole
        // plane.
        AsiVector3D v1 = new AsiVector3D(cir.Normal.I,cir.Normal.J,cir.Normal.K);
        v1.UnitizeThis();
        AsiVector3D v2 = v1.PerpendicularVector();
        v2.UnitizeThis();
        AsiVector3D v3 = v1.Cross(v2);
        v3.UnitizeThis();
        AsiPoint3D center = new AsiPoint3D(cir.Center);

        // our start points
        double a = (_rClearanceZone + cir.Radius)*0.7071067811865476;
        AsiPoint3D pt1 = center + v2*a + v3*a;
        AsiPoint3D pt2 = center + v2*a - v3*a;
        AsiPoint3D pt3 = center - v2*a - v3*a;
        AsiPoint3D pt4 = center - v2*a + v3*a;

        // Each probe converts the point back to az/el/range, positions the scanner there and
        // requests a single surface measurement; the four replies arrive through
        // _controller_OnMeasuredSurface.
        AzElRange azEl = new AzElRange(pt1);
        _controller.SetPosition(azEl.Range,azEl.Az,azEl.El);
        _controller.MeasureSurface();

        azEl = new AzElRange(pt2);
        _controller.SetPosition(azEl.Range,azEl.Az,azEl.El);
        _controller.MeasureSurface();

        azEl = new AzElRange(pt3);
        _controller.SetPosition(azEl.Range,azEl.Az,azEl.El);
        _controller.MeasureSurface();

        azEl = new AzElRange(pt4);
        _controller.SetPosition(azEl.Range,azEl.Az,azEl.El);
        _controller.MeasureSurface();

        // Saved before EndGroup because the group-done handler continues from this circle.
        _startCircle = cir;

        _tid = _controller.EndGroup();
      }

      // A negative id from StartGroup or EndGroup is a ClrError code; the search handlers and
      // OnStop are detached and the error is reported as this action's result.
      if (_tid < 0)
      {
        _controller.OnMeasuredSurface	-= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
        _controller.OnGroupDone			-= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
        _controller.OnStop				-= new EventHandler<ClrEventArgs>(controller_OnStop);
        
        _findHole = false;
        ClrError err = (ClrError)_tid;
        LineActionData ad = new LineActionData(Label,new AzElRangeQuality(),new AzElRange(),err,
          ClrController.ErrorLookup(err));
        FireEventDone(ad);
      }
    }

    private void _controllerFindHole_OnGroupDone(object sender, ClrEventArgs e)
    {
      // Only the completion of this action's own group continues the chain.
      if (_tid == e.TransID)
      {
        _tid = 0;

        if (_controller != null)
        {
          _controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
          _controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
          _findHole = false;
        }

        // The same object as _startCircle, so the corrections below change the stored circle in
        // place.
        AsiCircle cir = _startCircle;

        // A least-squares plane needs at least three points; with fewer successful probes the
        // start circle is used unchanged.
        if (_findHolePoints.Count > 2)
        {
          // plane for the hole
          AsiPlane p = AsiPlane.LSQ(_findHolePoints);
          if (p != null)
          {
            // The plane normal is flipped to agree with the current hole normal before it replaces
            // it, so the axis direction is kept.
            if (p.Vector.Dot(cir.Normal) < 0)
            {
              p.Vector.IJK(-p.Vector.I, -p.Vector.J, -p.Vector.K);
            }
            // The centre moves onto the fitted plane along its normal, and the circle takes the
            // plane's normal.
            AsiPoint3D cp = p.Project(cir.Center);
            cir.Center.XYZ(cp.X, cp.Y, cp.Z);

            cir.Normal.IJK(p.Vector.I, p.Vector.J, p.Vector.K);

          }
        }

        // After the search, RefinedSearch selects scanning or direct measurement.
        if (_bRefinedSearch)
        {
          ScanHole(cir);
        }
        else
        {
          MeasureHole(cir);
        }
      }
    }

    void _controller_OnMeasuredSurface(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
    {
      // Failed or empty replies are skipped, so the search may end with fewer than four points.
      if (!e.Success || e.Txn == null)
      {
        return;
      }

      // Only the first az/el/range of the reply is used as the probed surface point.
      AzElRange azEl = new AzElRange(e.Txn.Az1,e.Txn.El1,e.Txn.Range1);
      AsiPoint3D pt = azEl.ToAsiPoint3D();
      _findHolePoints.Add(pt);

    }

    private void ScanHole(AsiCircle cir)
    {
      _scanningHole = true;
      // Must be set before CalcScanLines runs, because it reads the radius from _startCircle.
      _startCircle = cir;

      _controller.OnScanData += new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
      _controller.OnGroupDone		+= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
      
      _findHolePoints = new AsiPoint3DCollection();
      
      _tid = _controller.StartGroup();
      
      if (_tid > 0)
      {
        // Lays a raster of scan lines over the hole; the returned points arrive through
        // controller_OnMeasuredUserScan while the group runs.
        MList<UserScanLine> scanLines = CalcScanLines(cir.Center.X, cir.Center.Y, cir.Center.Z,
                                    cir.Normal.I, cir.Normal.J, cir.Normal.K);
        foreach (UserScanLine line in scanLines)
        {
          _tid = _controller.ScanLine(line.ConvertTo(false));
          // Scanning stops at the first failed line. EndGroup still closes the group, but the
          // failure id is kept.
          if (_tid <= 0) break;
        }
        // A successful EndGroup id replaces _tid so the group-done reply can be matched; a failure
        // id from ScanLine is kept instead.
        int endTid = _controller.EndGroup();
        if (_tid > 0)
          _tid = endTid;
      }

      // On a negative id the scan handlers and OnStop are detached and the ClrError is reported.
      if (_tid < 0)
      {
        _controller.OnScanData		-= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
        _controller.OnGroupDone		-= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
        _controller.OnStop			-= new EventHandler<ClrEventArgs>(controller_OnStop);

        _findHole = false;
        ClrError err = (ClrError)_tid;
        LineActionData ad = new LineActionData(Label,new AzElRangeQuality(),new AzElRange(),err,
          ClrController.ErrorLookup(err));
        FireEventDone(ad);
      }
    }

    /// <summary>
    /// Measure a hole
    /// </summary>
    /// <param name="cir"></param>
    private void MeasureHole(AsiCircle cir)
    {
      _measuringHole = true;
      _controller.OnMeasuredHole += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredHole);

      // The centre and a second point one radius along the normal are passed to the controller as
      // az/el/range; e.g. centre (1000, 0, 0), normal (0, 0, 1) and radius 10 give the axis point
      // (1000, 0, 10).
      AzElRange holeCenter = new AzElRange(cir.Center);
      AsiPoint3D holeAxis  = new AsiPoint3D(cir.Center.X + cir.Normal.I * cir.Radius,
        cir.Center.Y + cir.Normal.J * cir.Radius, cir.Center.Z + cir.Normal.K * cir.Radius);

      AzElRange axisPt = new AzElRange(holeAxis);

      // A positive id means the measurement is running and the result arrives in
      // controller_OnMeasuredHole; a negative id is an immediate error.
      _tid = _controller.MeasureHole(holeCenter.Range,
        holeCenter.Az, holeCenter.El, axisPt.Range, axisPt.Az, axisPt.El,
        _rTolerance,_nScanlines,_rClearanceZone,_nStacking);

      if (_tid < 0)
      {
        _controller.OnMeasuredHole -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredHole);
        _controller.OnStop						-= new EventHandler<ClrEventArgs>(controller_OnStop);

        ClrError err = (ClrError)_tid;
        LineActionData ad = new LineActionData(Label,new AzElRangeQuality(),new AzElRange(),err,
          ClrController.ErrorLookup(err));

        _measuringHole = false;

        FireEventDone(ad);
      }
    }
    
    /// <summary>
    /// Detaches OnStop plus whichever stage handlers the flags show are attached, then reports a
    /// Stopped result.
    /// </summary>
    private void controller_OnStop(object sender, ClrEventArgs e)
    {
      if (_controller != null)
      {
        _controller.OnStop			-= new EventHandler<ClrEventArgs>(controller_OnStop);
        if (_measuringHole)
        {
          _controller.OnMeasuredHole	-= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredHole);
          _measuringHole = false;
        }
        if (_findHole)
        {
          _controller.OnMeasuredSurface	-= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
          _controller.OnGroupDone			-= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
          _findHole = false;
        } 
        if (_scanningHole)
        {
          _controller.OnScanData		-= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
          _controller.OnGroupDone		-= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
          _scanningHole = false;
        }
      }

      // Clearing the id makes any reply still pending for this action fail the TransID checks.
      _tid = 0;

      LineActionData actData = new LineActionData(Label, new AzElRangeQuality(), 
        new AzElRange(),ClrError.Stopped, ClrController.ErrorLookup(ClrError.Stopped));
      FireEventDone(actData);
    }

    void controller_OnMeasuredUserScan(object sender, ClrEventArgsTxn<TxnClrScanData> e)
    {
      if (!e.Success || e.Txn == null || e.Txn.ScanData == null)
      {
        return;
      }

      // Every point of every successful scan line is collected; filtering happens when the group
      // completes.
      foreach (AzElRangeVectorQuality m in e.Txn.ScanData)
      {
        _findHolePoints.Add(m.Point.ToAsiPoint3D());
      }
    }

    void controllerScan_OnGroupDone(object sender, ClrEventArgs e)
    {
      if (_tid == e.TransID)
      {
        _tid = 0;

        if (_controller != null)
        {
          _controller.OnScanData		-= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
          _controller.OnGroupDone		-= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
          _scanningHole = false;
        }

        // Vector from the Cartesian origin to the start centre; its dot product with the axis
        // decides which way the axis should point.
        AsiVector3D origin_holeCenter = new AsiVector3D(new AsiPoint3D(),_startCircle.Center);
        AsiVector3D holeAxis     = 
          new AsiVector3D(_startCircle.Normal.I,_startCircle.Normal.J,_startCircle.Normal.K);

        // we need to check that the hole axis is pointing towards the part in the same direction
        // as the vector the passes from scanner to hole center
        if (origin_holeCenter.Dot(holeAxis) < 0)
        {
          holeAxis.IJK(-holeAxis.I, -holeAxis.J, -holeAxis.K);
        }

        origin_holeCenter.UnitizeThis();

        AsiPoint3DCollection useablePoints = new AsiPoint3DCollection();
        // A clone, so the refined centre goes into a new circle while radius and normal stay those
        // of the start circle.
        AsiCircle holeLocation = (_startCircle.Clone() as AsiCircle);
        foreach (AsiPoint3D p in _findHolePoints)
        {
          // this is for the case when the hole is behind the scanner
          AsiVector3D holeCenter_newPoint = new AsiVector3D(_startCircle.Center, p);
          // Keeps only points more than 1e-3 units beyond the hole plane on the side the flipped
          // axis points to.
          if (holeCenter_newPoint.Dot(holeAxis) > 1e-3)
          {
            useablePoints.Add(p);
          }
        }

        if (useablePoints.Count > 0)
        {
          // The least-squares point of the kept points is projected onto the start hole plane and
          // becomes the new centre; if no points are kept, the start centre is measured.
          AsiPoint3D holePosition = AsiPoint3D.LSQ(useablePoints);
          AsiPlane holePlane = new AsiPlane(_startCircle.Center,_startCircle.Normal);
          holePosition = holePlane.Project(holePosition);
		  holeLocation.Center.XYZ(holePosition.X, holePosition.Y, holePosition.Z);
        }

        // The scan stage always finishes by starting the controller's hole measurement.
        MeasureHole(holeLocation);
      }
    }

    private void controller_OnMeasuredHole(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
    {
      // Results for other transactions are ignored. An error reply carries no transaction, and
      // its result then holds only the error.
      if (_tid == e.TransID)
      {
        // This is the last stage, so both its own handler and OnStop are removed here.
        _tid = 0;

        if (_controller != null)
        {
          _controller.OnMeasuredHole -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(controller_OnMeasuredHole);
          _controller.OnStop						-= new EventHandler<ClrEventArgs>(controller_OnStop);
          _measuringHole = false;
        }

        // With no transaction both positions stay default, and the result carries only the error
        // code and text from e.Error.
        AzElRangeQuality azEl1 = new AzElRangeQuality();
        if (e.Txn != null)
        {
          azEl1.Az				= e.Txn.Az1;
          azEl1.El				= e.Txn.El1;
          azEl1.Range				= e.Txn.Range1;
          azEl1.Quality			= e.Txn.Quality;
        }

        AzElRange		azEl2 = e.Txn != null ? new AzElRange(e.Txn.Az2,e.Txn.El2,e.Txn.Range2) : new AzElRange();

        ActionData actData = new LineActionData(Label,azEl1,azEl2,e.Error.ErrorCode,
          e.Error.ErrorString);
        FireEventDone(actData);
      }
    }

    /// <summary>
    /// Set parameters from a list of string values
    /// </summary>
    /// <param name="substrs"></param>
    /// <returns>true if success</returns>
    public override bool SetParameters(string[] substrs)
    {
      bool retVal = false;
      // Fewer than 13 strings leaves every parameter unchanged and returns false; index 0 is not
      // read.
      if (substrs.Length >= 13)
      {
        retVal = true;
        try
        {
          // Fields 2–4, 5–7 and 8–10 are the azimuth, elevation and range of the three points,
          // converted from display units to internal angular and linear units.
          double	val1		= Convert.ToDouble(substrs[2]);
          double	val2		= Convert.ToDouble(substrs[3]);
          double	val3		= Convert.ToDouble(substrs[4]);

          Azimuth1		= DisplayFormat.TheInstance.UserUnitsToAngularUnits(val1);
          Elevation1		= DisplayFormat.TheInstance.UserUnitsToAngularUnits(val2);
          Range1			= DisplayFormat.TheInstance.UserUnitsToLinearUnits(val3);
          
          val1			= Convert.ToDouble(substrs[5]);
          val2			= Convert.ToDouble(substrs[6]);
          val3			= Convert.ToDouble(substrs[7]);

          Azimuth2		= DisplayFormat.TheInstance.UserUnitsToAngularUnits(val1);
          Elevation2		= DisplayFormat.TheInstance.UserUnitsToAngularUnits(val2);
          Range2			= DisplayFormat.TheInstance.UserUnitsToLinearUnits(val3);
          
          val1			= Convert.ToDouble(substrs[8]);
          val2			= Convert.ToDouble(substrs[9]);
          val3			= Convert.ToDouble(substrs[10]);

          Azimuth3		= DisplayFormat.TheInstance.UserUnitsToAngularUnits(val1);
          Elevation3		= DisplayFormat.TheInstance.UserUnitsToAngularUnits(val2);
          Range3			= DisplayFormat.TheInstance.UserUnitsToLinearUnits(val3);

          Radius			= DisplayFormat.TheInstance.UserUnitsToLinearUnits(Convert.ToDouble(substrs[11]));

          Label			= substrs[1];
          IsHolePlane		= Convert.ToBoolean(substrs[12]);
        }
        catch (Exception)
        {
          // Properties assigned before the failing conversion keep their new values, e.g. a bad
          // field 9 leaves point 1 and point 2 already updated.
          retVal = false;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Builds 10 parallel scan lines covering a square of side 2·(radius + clearance) centred on
    /// the hole, laid in the hole plane.
    /// </summary>
    private MList<UserScanLine> CalcScanLines(double x, double y, double z, 
      double vecI, double vecJ, double vecK)
    {
      MList<UserScanLine> retVal = new MList<UserScanLine>();

      AsiTransformationMatrix mx = new AsiTransformationMatrix();
      AsiVector3D holeAxis = new AsiVector3D(vecI,vecJ,vecK);
      holeAxis.UnitizeThis();

      AsiPoint3D origin = new AsiPoint3D(x,y,z);
      AsiVector3D originV = new AsiVector3D(new AsiPoint3D(),origin);
      // n2 is perpendicular to both the axis and the origin-to-centre direction; if those are
      // parallel the cross product is zero and any perpendicular is used. The second cross product
      // then gives the other in-plane direction.
      AsiVector3D n2 = holeAxis.Cross(originV);
      if (n2.Length() <= 0) n2 = holeAxis.PerpendicularVector();
      n2.UnitizeThis();
      originV = holeAxis.Cross(n2);
      originV.UnitizeThis();
      double widthCenter = _startCircle.Radius + _rClearanceZone;
      double widthDel = widthCenter;

      int lineCount = 10;

      if (lineCount > 1)
      {
        widthDel = widthCenter*2/(lineCount-1);
      }
      
      // Moves the origin to a corner of the square, so local coordinates run from 0 to 2w along n2
      // (x) and originV (y).
      origin = origin + n2*-widthCenter + originV*-widthCenter;
      mx.SetTransform(origin, n2, originV);

      AsiPoint3DCollection transPts = new AsiPoint3DCollection();
      // Each line adds a start point at x = 0 and an end point at x = 2w, both at height y, mapped
      // into scanner space, so transPts holds consecutive start/end pairs.
      for (int i=0;i<lineCount;i++)
      {
        double x1 = 0;
        double y1 = i*widthDel;
        AsiPoint3D pt = new AsiPoint3D(x1, y1, 0);
        pt = mx.Multiply(pt);
        transPts.Add(pt);

        x1 = widthCenter*2;
        pt = new AsiPoint3D(x1, y1, 0);
        pt = mx.Multiply(pt);
        transPts.Add(pt);
      }

      // Reads the pairs two at a time and converts each endpoint to az/el/range for the scan line.
      for (int j = 0; j < transPts.Count; j += 2)
      {
        UserScanLine scanLine = new UserScanLine();
        AzElRange azEl1 = new AzElRange();
        azEl1.Set(transPts[j]);
        scanLine.Azimuth1 = azEl1.Az;
        scanLine.Elevation1 = azEl1.El;
        scanLine.Range1 = azEl1.Range;
        azEl1.Set(transPts[j + 1]);
        scanLine.Azimuth2 = azEl1.Az;
        scanLine.Elevation2 = azEl1.El;
        scanLine.Range2 = azEl1.Range;
        scanLine.Decimation = 96;
        scanLine.Doppler = true;
        scanLine.PointSpacing = .001;
        scanLine.Stacking = _nStacking;
        retVal.Add(scanLine);
      }
      return retVal;
    }
  }
}
