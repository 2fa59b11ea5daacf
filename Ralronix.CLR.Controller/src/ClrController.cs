using System;
using System.Collections.Generic;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// The controller of one instrument. Each request method builds a transaction, sends it through
	/// the Session and returns its transaction id (positive) or a negative ClrError. The replies come
	/// back as events, raised on the session's reader thread; the TransID of the request tells which
	/// event a reply (or an error reply) belongs to.
	/// </summary>
	public class ClrController
	{
		#region Request kinds

		/// <summary>
		/// What a pending transaction asked for, so that its reply, which may only be a TxnError,
		/// is raised on the right event.
		/// </summary>
		private enum Request
		{
			Position, Configuration, Environment, FocusLimits, FocusStage, ScannerInfo, SigProc, Amplifier,
			Surface, ToolingBall, Mirror, ReferenceArm, Edge, EdgeSearch, Hole, SVIntersection,
			Trihedral, RetroReflector, PatternMetrology, SpiralScan, TrackTape, Scan, SectionCut,
			Group, EndGroup, Stop, CameraZoom, CameraFocus
		}

		#endregion

		#region Construction

		/// <summary>
		/// Creates a controller with a new, not yet connected Session.
		/// </summary>
		public ClrController()
			: this(new Session())
		{
		}

		/// <summary>
		/// Creates a controller on the given session.
		/// </summary>
		public ClrController(Session session)
		{
			_session = session;
			_session.OnReceivedTransaction += new EventHandler<TxnEventArgs>(Session_OnReceivedTransaction);
			_syncCalls = new SynchronousCallWrapper(this);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The session (connection, preferences, state of the instrument).
		/// </summary>
		public Session Session
		{
			get { return _session; }
		}

		/// <summary>
		/// The targets found beside this assembly (plug-ins) and in it (embedded targets). The
		/// folder is searched on first use.
		/// </summary>
		public TargetCatalog TargetCatalog
		{
			get
			{
				lock (this)
				{
					if (_targetCatalog == null)
					{
						_targetCatalog = new TargetCatalog();
						_targetCatalog.LoadLocalTargets();
						_targetCatalog.LoadTargetsInAssembly(typeof(ClrController).Assembly);
					}
				}
				return _targetCatalog;
			}
		}

		/// <summary>
		/// Blocking forms of the requests. Not to be used from a controller event handler: the
		/// reply would wait behind the handler.
		/// </summary>
		public SynchronousCallWrapper SynchronousCallWrapper
		{
			get { return _syncCalls; }
		}

		#endregion

		#region Error texts

		/// <summary>
		/// The user text of an error code; success (-10000 and 0) reads "None".
		/// </summary>
		public static string ErrorLookup(ClrError error)
		{
			string key = null;
			switch (error)
			{
				case (ClrError)0:
				case ClrError.NoError:
					key = "NONE";
					break;
				case ClrError.NOT_CONNECTED:
					key = "NOCONNECTION";
					break;
				case ClrError.SEND_REQUEST_NOT_READY:
					key = "DEVICEBUSY";
					break;
				case ClrError.CLR_E_USER_STOP:
					key = "STOPPED";
					break;
			}
			string text = key == null ? null : Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture);
			return text != null ? text : String.Format("{0} ({1})", error, (int)error);
		}

		#endregion

		#region Groups and stopping

		/// <summary>
		/// Starts a group: the requests up to EndGroup go out without waiting for each other.
		/// </summary>
		public int StartGroup()
		{
			return Send(new ClrTransaction<TxnUnknown>(ClrCode.GROUP), Request.Group);
		}

		/// <summary>
		/// Ends a group; OnGroupDone is raised with this id when the instrument has done it.
		/// </summary>
		public int EndGroup()
		{
			return Send(new ClrTransaction<TxnUnknown>(ClrCode.END_GROUP), Request.EndGroup);
		}

		/// <summary>
		/// Stops one running request; OnStop follows.
		/// </summary>
		public int Stop(int tid)
		{
			return Send(new ClrTransaction<TxnStop>(ClrCode.STOP, new TxnStop(tid)), Request.Stop);
		}

		/// <summary>
		/// Stops every running request; OnStop follows for each.
		/// </summary>
		public int StopAll()
		{
			return _session.StopAll();
		}

		#endregion

		#region Position

		/// <summary>
		/// Asks for the beam position (OnPosition).
		/// </summary>
		public int GetPosition()
		{
			ClrTransaction<TxnClrPosition> txn = new ClrTransaction<TxnClrPosition>(ClrCode.QueryClrStatus);
			txn.Transaction.Compensation = _session.Prefs.Compensations;
			return Send(txn, Request.Position);
		}

		/// <summary>
		/// Moves the beam to range, azimuth and elevation (OnPosition when there).
		/// </summary>
		public int SetPosition(double range, double az, double el)
		{
			return Move(range, az, el, 0.0);
		}

		/// <summary>
		/// Moves the beam and waits until it is there.
		/// </summary>
		public AzElRange SetPositionBlock(double range, double az, double el)
		{
			return _syncCalls.SetPosition(new AzElRange(az, el, range));
		}

		/// <summary>
		/// Moves the beam in azimuth and elevation, keeping the range of the last position reported
		/// (OnPosition when there). The speed goes with the request.
		/// </summary>
		public int MoveTo(double az, double el, double speed)
		{
			return Move(_lastRange, az, el, speed);
		}

		/// <summary>
		/// Focuses on the surface under the beam; the focused position comes on OnPosition.
		/// </summary>
		public int AutoFocus()
		{
			ClrTransaction<TxnClrPosition> txn = new ClrTransaction<TxnClrPosition>(ClrCode.Initialize);
			txn.Transaction.Compensation = _session.Prefs.Compensations;
			return Send(txn, Request.Position);
		}

		private int Move(double range, double az, double el, double speed)
		{
			ClrTransaction<TxnClrPosition> txn = new ClrTransaction<TxnClrPosition>(ClrCode.MoveTo);
			txn.Transaction.Az = az;
			txn.Transaction.El = el;
			txn.Transaction.Range = range;
			txn.Transaction.Speed = speed;
			txn.Transaction.Compensation = _session.Prefs.Compensations;
			return Send(txn, Request.Position);
		}

		#endregion

		#region Configuration and instrument state

		/// <summary>
		/// Reads a configuration (OnConfiguration); file selects the stored one rather than the one
		/// in use.
		/// </summary>
		public int GetConfig(ConfigType type, bool file)
		{
			ClrTransaction<TxnClrConfiguration> txn = new ClrTransaction<TxnClrConfiguration>(ClrCode.GetClrConfig);
			txn.Transaction.Type = type;
			txn.Transaction.File = file;
			return Send(txn, Request.Configuration);
		}

		/// <summary>
		/// Writes a configuration read before (OnConfiguration), under the type it was read as.
		/// </summary>
		public int SetConfig(CfgGeneric cfg, bool file)
		{
			ClrTransaction<TxnClrConfiguration> txn = new ClrTransaction<TxnClrConfiguration>(ClrCode.ClrConfig);
			txn.Transaction.Type = cfg.ConfigType;
			txn.Transaction.File = file;
			txn.Transaction.ConfigData = cfg;
			return Send(txn, Request.Configuration);
		}

		/// <summary>
		/// Reads the temperatures (OnEnvironment).
		/// </summary>
		public int GetEnvironment()
		{
			return Send(new ClrTransaction<TxnClrEnvironment>(ClrCode.GetEnvironment), Request.Environment);
		}

		/// <summary>
		/// Reads the focus limits (OnFocusLimits): a request with both limits 0.
		/// </summary>
		public int GetFocusLimits()
		{
			return Send(new ClrTransaction<TxnClrFocusLimits>(ClrCode.FocusLimits), Request.FocusLimits);
		}

		/// <summary>
		/// Sets the focus limits (OnFocusLimits with the limits in force).
		/// </summary>
		public int SetFocusLimits(double min, double max)
		{
			ClrTransaction<TxnClrFocusLimits> txn = new ClrTransaction<TxnClrFocusLimits>(ClrCode.FocusLimits);
			txn.Transaction.MinLimit = min;
			txn.Transaction.MaxLimit = max;
			return Send(txn, Request.FocusLimits);
		}

		/// <summary>
		/// Reads the focus stage (OnFocusStage).
		/// </summary>
		public int GetFocusStage()
		{
			return Send(new ClrTransaction<TxnClrFocusStage>(ClrCode.QueryFocusStage), Request.FocusStage);
		}

		/// <summary>
		/// Moves the focus stage (OnFocusStage).
		/// </summary>
		public int SetFocusStage(int focus)
		{
			ClrTransaction<TxnClrFocusStage> txn = new ClrTransaction<TxnClrFocusStage>(ClrCode.SetFocus);
			txn.Transaction.CurrentFocus = focus;
			return Send(txn, Request.FocusStage);
		}

		/// <summary>
		/// Reads the scanner information (OnScannerInfo).
		/// </summary>
		public int GetScannerInfo()
		{
			return Send(new ClrTransaction<TxnClrScannerInfo>(ClrCode.ScannerInfo), Request.ScannerInfo);
		}

		/// <summary>
		/// Reads the signal processing settings (OnSigProc): the status code is the query.
		/// </summary>
		public int GetSigProc()
		{
			return Send(new ClrTransaction<TxnUnknown>(ClrCode.FocusScanStatus), Request.SigProc);
		}

		/// <summary>
		/// Sets the signal processing settings (OnSigProc).
		/// </summary>
		public int SetSigProc(TxnClrSigProc sigProc)
		{
			return Send(new ClrTransaction<TxnClrSigProc>(ClrCode.EnableScanFocus, sigProc), Request.SigProc);
		}

		/// <summary>
		/// Switches the amplifier of one axis (OnSetAmplifier).
		/// </summary>
		public int SetAmplifier(AxisType axis, bool on)
		{
			ClrTransaction<TxnClrSetAmp> txn = new ClrTransaction<TxnClrSetAmp>(ClrCode.SetAmplifier);
			txn.Transaction.Axis = axis;
			txn.Transaction.On = on;
			return Send(txn, Request.Amplifier);
		}

		/// <summary>
		/// Reads the camera zoom (OnCameraZoom).
		/// </summary>
		public int GetCameraZoom()
		{
			return Send(new ClrTransaction<TxnUnknown>(ClrCode.CameraZoomStatus), Request.CameraZoom);
		}

		/// <summary>
		/// Reads the camera focus (OnCameraFocus).
		/// </summary>
		public int GetCameraFocus()
		{
			return Send(new ClrTransaction<TxnUnknown>(ClrCode.CameraFocusStatus), Request.CameraFocus);
		}

		#endregion

		#region Measurements

		/// <summary>
		/// Measures the surface under the beam (OnMeasuredSurface).
		/// </summary>
		public int MeasureSurface()
		{
			return MeasureSurfaceEx(TargetType.Standard);
		}

		/// <summary>
		/// Measures the surface under the beam with the given target type: Standard, OtherLO or
		/// FindFocus (OnMeasuredSurface).
		/// </summary>
		public int MeasureSurfaceEx(TargetType type)
		{
			return Measure(type, Request.Surface);
		}

		/// <summary>
		/// Measures a tooling ball of the given radius near the beam (OnMeasuredToolingBall).
		/// </summary>
		public int MeasureToolingBall(double radius)
		{
			ClrTransaction<TxnClrMeasure> txn = MeasureRequest(ClrCode.Measure, TargetType.Tb);
			txn.Transaction.Radius = radius;
			return Send(txn, Request.ToolingBall);
		}

		/// <summary>
		/// As MeasureToolingBall, focusing first (OnMeasuredToolingBall).
		/// </summary>
		public int MeasureToolingBallFindFocus(double radius)
		{
			ClrTransaction<TxnClrMeasure> txn = MeasureRequest(ClrCode.Measure, TargetType.TbFindFocus);
			txn.Transaction.Radius = radius;
			return Send(txn, Request.ToolingBall);
		}

		/// <summary>
		/// Measures the internal reference mirror (OnMeasuredMirror).
		/// </summary>
		public int MeasureMirror()
		{
			return Measure(TargetType.Mirror, Request.Mirror);
		}

		/// <summary>
		/// Measures the internal reference arm (OnMeasuredReferenceArm).
		/// </summary>
		public int MeasureReferenceArm()
		{
			return Measure(TargetType.ReferenceArm, Request.ReferenceArm);
		}

		/// <summary>
		/// Measures a trihedral near the beam (OnMeasuredTrihedral).
		/// </summary>
		public int MeasureTrihedral()
		{
			return Send(MeasureRequest(ClrCode.GetTargetData, TargetType.Trihedral), Request.Trihedral);
		}

		/// <summary>
		/// Measures a retro-reflector of the given radius (OnMeasuredRetroreflector).
		/// </summary>
		public int MeasureRetroReflector(double radius, bool spherical)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>> txn =
				MeasureRequest<MeasureInputParmsUser, MeasureAuxRetroReflectorData>(ClrCode.GetTargetData, TargetType.RetroReflStandard);
			txn.Transaction.Radius = radius;
			txn.Transaction.InputParms.Spherical = spherical;
			return Send(txn, Request.RetroReflector);
		}

		/// <summary>
		/// Measures the edge between a point on the surface (1) and a point off it (2)
		/// (OnMeasuredEdge).
		/// </summary>
		public int MeasureEdge(double radius, double r1, double az1, double el1, double r2, double az2, double el2)
		{
			ClrTransaction<TxnClrMeasure> txn = MeasureRequest(ClrCode.Measure, TargetType.Edge);
			SetPoints(txn.Transaction, r1, az1, el1, r2, az2, el2);
			txn.Transaction.Radius = radius;
			return Send(txn, Request.Edge);
		}

		/// <summary>
		/// Searches the edge between a point on the surface (1) and a point off it (2)
		/// (OnMeasuredEdgeSearch).
		/// </summary>
		public int MeasureEdgeSearch(double r1, double az1, double el1, double r2, double az2, double el2,
			double tolerance, double clearance, int stacking, int maxIterations)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, TxnUnknown>> txn =
				MeasureRequest<MeasureInputParmsUser, TxnUnknown>(ClrCode.Measure, TargetType.EdgeSearch);
			SetPoints(txn.Transaction, r1, az1, el1, r2, az2, el2);
			MeasureInputParmsUser parms = txn.Transaction.InputParms;
			parms.Tolerance = tolerance;
			parms.Clearance = clearance;
			parms.Stacking = stacking;
			parms.Count = maxIterations;
			return Send(txn, Request.EdgeSearch);
		}

		/// <summary>
		/// Measures a hole from its centre (1) and a point on its axis (2) (OnMeasuredHole).
		/// </summary>
		public int MeasureHole(double r1, double az1, double el1, double r2, double az2, double el2,
			double tolerance, int scanLines, double clearance, int stacking)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, TxnUnknown>> txn =
				MeasureRequest<MeasureInputParmsUser, TxnUnknown>(ClrCode.Measure, TargetType.Hole);
			SetPoints(txn.Transaction, r1, az1, el1, r2, az2, el2);
			MeasureInputParmsUser parms = txn.Transaction.InputParms;
			parms.Tolerance = tolerance;
			parms.Clearance = clearance;
			parms.Stacking = stacking;
			parms.Count = scanLines;
			return Send(txn, Request.Hole);
		}

		/// <summary>
		/// Measures where the line from point 1 to point 2 meets the surface
		/// (OnMeasuredSVIntersection).
		/// </summary>
		public int MeasureSVIntersection(double r1, double az1, double el1, double r2, double az2, double el2,
			double boxSize, int stacking, int numPoints)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, TxnUnknown>> txn =
				MeasureRequest<MeasureInputParmsUser, TxnUnknown>(ClrCode.Measure, TargetType.SVIntersection);
			SetPoints(txn.Transaction, r1, az1, el1, r2, az2, el2);
			MeasureInputParmsUser parms = txn.Transaction.InputParms;
			parms.BoxSize = boxSize;
			parms.Stacking = stacking;
			parms.Count = numPoints;
			return Send(txn, Request.SVIntersection);
		}

		/// <summary>
		/// Measures a surface point from a small patch of points around it (OnMeasuredSurface).
		/// </summary>
		public int MeasureSurfacePointEnhanced(double r, double az, double el, double boxSize, int stacking, int numPoints)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, TxnUnknown>> txn =
				MeasureRequest<MeasureInputParmsUser, TxnUnknown>(ClrCode.Measure, TargetType.SurfacePointEnhanced);
			SetPoints(txn.Transaction, r, az, el, r, az, el);
			MeasureInputParmsUser parms = txn.Transaction.InputParms;
			parms.BoxSize = boxSize;
			parms.Stacking = stacking;
			parms.Count = numPoints;
			return Send(txn, Request.Surface);
		}

		#endregion

		#region Scans

		/// <summary>
		/// Scans one line (OnScanData while scanning, OnScanDone at the end).
		/// </summary>
		public int ScanLine(TxnClrScan scan)
		{
			return Send(new ClrTransaction<TxnClrScan>(ClrCode.MeasureScan, scan), Request.Scan);
		}

		/// <summary>
		/// Scans a spiral around the beam (OnScanData, OnScanDone).
		/// </summary>
		public int MeasureSpiralScan(double lineSpacing, double pointSpacing, double radialOffset, double startAngle,
			double terminationRadius, int stacking, bool doppler)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsScanlines, MeasureSpiralData>> txn =
				MeasureRequest<MeasureInputParmsScanlines, MeasureSpiralData>(ClrCode.GetTargetData, TargetType.Scanlines);
			MeasureInputParmsScanlines parms = txn.Transaction.InputParms;
			parms.LineSpacing = lineSpacing;
			parms.PointSpacing = pointSpacing;
			parms.RadialOffset = radialOffset;
			parms.StartAngle = startAngle;
			parms.TerminationRadius = terminationRadius;
			parms.Stacking = stacking;
			parms.Doppler = doppler;
			return Send(txn, Request.SpiralScan);
		}

		/// <summary>
		/// Measures a section cut (OnScanData, OnSectionCutDone).
		/// </summary>
		public int MeasureSectionCut(TxnClrSectionCut cut)
		{
			return Send(new ClrTransaction<TxnClrSectionCut>(ClrCode.SectionCut, cut), Request.SectionCut);
		}

		/// <summary>
		/// Measures the segments through the given points (OnScanData,
		/// OnUserPatternMetrologyDone).
		/// </summary>
		public int MeasureUserPatternMetrology(AzElRange[] points, int stacking, int pointsPerSegment, double shortSegmentLength)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>> txn =
				MeasureRequest<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>(ClrCode.GetTargetData, TargetType.UserPatternMetrology);
			txn.Transaction.InputParms.Stacking = stacking;
			txn.Transaction.InputParms.PointsPerSegment = pointsPerSegment;
			txn.Transaction.InputParms.BoxDimension = shortSegmentLength;
			txn.Transaction.AuxData.Points.AddRange(points);
			return Send(txn, Request.PatternMetrology);
		}

		/// <summary>
		/// Tracks a tape from start to end (OnScanData, OnTrackTapeDone).
		/// </summary>
		public int TrackTape(AzElRange offTape, AzElRange onTape, AzElRange start, AzElRange end, double tolerance,
			int stacking, double width, double thickness, double maxSpacing, double minSpacing, double maxChordHeight,
			int numBsplinePoints, double minIntersectionAngle)
		{
			ClrTransaction<TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData>> txn =
				MeasureRequest<MeasureInputParmsTape, MeasureAuxTapeData>(ClrCode.Measure, TargetType.JobTape);
			SetPoints(txn.Transaction, offTape.Range, offTape.Az, offTape.El, onTape.Range, onTape.Az, onTape.El);
			MeasureInputParmsTape parms = txn.Transaction.InputParms;
			parms.Start = start;
			parms.End = end;
			parms.Tolerance = tolerance;
			parms.Stacking = stacking;
			parms.Width = width;
			parms.Thickness = thickness;
			parms.MaxSpacing = maxSpacing;
			parms.MinSpacing = minSpacing;
			parms.MaxChordHeight = maxChordHeight;
			parms.NumBsplinePoints = numBsplinePoints;
			parms.MinIntersectionAngle = minIntersectionAngle;
			return Send(txn, Request.TrackTape);
		}

		#endregion

		#region Events

		public event EventHandler<ClrEventArgs> OnStop;
		public event EventHandler<ClrEventArgs> OnGroupDone;
		public event EventHandler<ClrEventArgs> OnScanDone;
		public event EventHandler<ClrEventArgsTxn<TxnClrScanData>> OnScanData;
		public event EventHandler<ClrEventArgsTxn<TxnClrPosition>> OnPosition;
		public event EventHandler<ClrEventArgsTxn<TxnClrConfiguration>> OnConfiguration;
		public event EventHandler<ClrEventArgsTxn<TxnClrEnvironment>> OnEnvironment;
		public event EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>> OnFocusLimits;
		public event EventHandler<ClrEventArgsTxn<TxnClrFocusStage>> OnFocusStage;
		public event EventHandler<ClrEventArgsTxn<TxnClrScannerInfo>> OnScannerInfo;
		public event EventHandler<ClrEventArgsTxn<TxnClrSigProc>> OnSigProc;
		public event EventHandler<ClrEventArgsTxn<TxnClrSetAmp>> OnSetAmplifier;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredSurface;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredToolingBall;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredMirror;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredReferenceArm;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredEdge;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredEdgeSearch;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredHole;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure>> OnMeasuredSVIntersection;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>> OnMeasuredTrihedral;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>> OnMeasuredRetroreflector;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>>> OnUserPatternMetrologyDone;
		public event EventHandler<ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData>>> OnTrackTapeDone;
		public event EventHandler<ClrEventArgsTxn<TxnClrSectionCut>> OnSectionCutDone;
		public event EventHandler<ClrEventArgsTxn<TxnClrCameraZoom>> OnCameraZoom;
		public event EventHandler<ClrEventArgsTxn<TxnClrCameraFocus>> OnCameraFocus;
		public event EventHandler<ClrEventArgsTxn<TxnClrCameraZoomFactor>> OnCameraZoomFactor;

		#endregion

		#region Sending

		/// <summary>
		/// Takes the id before sending, so that a reply arriving at once finds its request; one
		/// send at a time, so that the ids go out in order.
		/// </summary>
		private int Send(ClrTransaction txn, Request kind)
		{
			lock (_sending)
			{
				txn.TransID = _session.NextTxnId;
				lock (_pending)
				{
					_pending[txn.TransID] = kind;
				}
				int tid = _session.SendTxn(txn);
				if (tid < 0)
				{
					lock (_pending)
					{
						_pending.Remove(txn.TransID);
					}
				}
				return tid;
			}
		}

		private int Measure(TargetType type, Request kind)
		{
			return Send(MeasureRequest(ClrCode.Measure, type), kind);
		}

		private ClrTransaction<TxnClrMeasure> MeasureRequest(ClrCode code, TargetType type)
		{
			ClrTransaction<TxnClrMeasure> txn = new ClrTransaction<TxnClrMeasure>(code);
			txn.Transaction.TargetType = type;
			txn.Transaction.Compensation = _session.Prefs.Compensations;
			return txn;
		}

		private ClrTransaction<TxnClrMeasure<TIn, TAux>> MeasureRequest<TIn, TAux>(ClrCode code, TargetType type)
			where TIn : Txn, new()
			where TAux : Txn, new()
		{
			ClrTransaction<TxnClrMeasure<TIn, TAux>> txn = new ClrTransaction<TxnClrMeasure<TIn, TAux>>(code);
			txn.Transaction.TargetType = type;
			txn.Transaction.Compensation = _session.Prefs.Compensations;
			return txn;
		}

		private static void SetPoints(TxnClrMeasure m, double r1, double az1, double el1, double r2, double az2, double el2)
		{
			m.Range1 = r1;
			m.Az1 = az1;
			m.El1 = el1;
			m.Range2 = r2;
			m.Az2 = az2;
			m.El2 = el2;
		}

		#endregion

		#region Receiving

		/// <summary>
		/// Raises the event of the request a reply belongs to. Runs on the reader thread; no lock is
		/// held while the handlers run, since they send the next requests.
		/// </summary>
		private void Session_OnReceivedTransaction(object sender, TxnEventArgs e)
		{
			ClrTransaction txn = e.Txn;
			ClrCode code = txn.ClrCode & ~ClrCode.RESPONSE_FLAG;

			// Scan points come while the request runs, under its id, without the reply flag.
			if (code == (ClrCode.ScanData & ~ClrCode.RESPONSE_FLAG) && txn.Success)
			{
				Raise(OnScanData, new ClrEventArgsTxn<TxnClrScanData>(txn));
				return;
			}
			if (code == (ClrCode.CameraZoomFactorData & ~ClrCode.RESPONSE_FLAG))
			{
				Raise(OnCameraZoomFactor, new ClrEventArgsTxn<TxnClrCameraZoomFactor>(txn));
				return;
			}
			if (txn.Success && (txn.ClrCode & ClrCode.RESPONSE_FLAG) == 0)
			{
				return;
			}

			Request kind;
			bool known;
			lock (_pending)
			{
				known = _pending.TryGetValue(txn.TransID, out kind);
				if (known)
					_pending.Remove(txn.TransID);
			}

			// A STOP's own reply, or one for a STOP sent by StopAll; a request ended by a stop
			// raises nothing more.
			if (code == (ClrCode.STOP & ~ClrCode.RESPONSE_FLAG))
			{
				if (!known || kind == Request.Stop)
					Raise(OnStop, new ClrEventArgs(txn));
				return;
			}
			if (!known)
			{
				return;
			}

			switch (kind)
			{
				case Request.Position:
					ClrEventArgsTxn<TxnClrPosition> pos = new ClrEventArgsTxn<TxnClrPosition>(txn);
					if (pos.Txn != null)
						_lastRange = pos.Txn.Range;
					Raise(OnPosition, pos);
					break;
				case Request.Configuration:
					Raise(OnConfiguration, new ClrEventArgsTxn<TxnClrConfiguration>(txn));
					break;
				case Request.Environment:
					Raise(OnEnvironment, new ClrEventArgsTxn<TxnClrEnvironment>(txn));
					break;
				case Request.FocusLimits:
					Raise(OnFocusLimits, new ClrEventArgsTxn<TxnClrFocusLimits>(txn));
					break;
				case Request.FocusStage:
					Raise(OnFocusStage, new ClrEventArgsTxn<TxnClrFocusStage>(txn));
					break;
				case Request.ScannerInfo:
					Raise(OnScannerInfo, new ClrEventArgsTxn<TxnClrScannerInfo>(txn));
					break;
				case Request.SigProc:
					Raise(OnSigProc, new ClrEventArgsTxn<TxnClrSigProc>(txn));
					break;
				case Request.Amplifier:
					Raise(OnSetAmplifier, new ClrEventArgsTxn<TxnClrSetAmp>(txn));
					break;
				case Request.CameraZoom:
					Raise(OnCameraZoom, new ClrEventArgsTxn<TxnClrCameraZoom>(txn));
					break;
				case Request.CameraFocus:
					Raise(OnCameraFocus, new ClrEventArgsTxn<TxnClrCameraFocus>(txn));
					break;
				case Request.Surface:
					Raise(OnMeasuredSurface, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.ToolingBall:
					Raise(OnMeasuredToolingBall, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.Mirror:
					Raise(OnMeasuredMirror, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.ReferenceArm:
					Raise(OnMeasuredReferenceArm, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.Edge:
					Raise(OnMeasuredEdge, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.EdgeSearch:
					Raise(OnMeasuredEdgeSearch, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.Hole:
					Raise(OnMeasuredHole, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.SVIntersection:
					Raise(OnMeasuredSVIntersection, new ClrEventArgsTxn<TxnClrMeasure>(txn));
					break;
				case Request.Trihedral:
					Raise(OnMeasuredTrihedral, new ClrEventArgsTxn<TxnClrMeasureTrihedral>(txn));
					break;
				case Request.RetroReflector:
					Raise(OnMeasuredRetroreflector, new ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>(txn));
					break;
				case Request.PatternMetrology:
					Raise(OnUserPatternMetrologyDone, new ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>>(txn));
					break;
				case Request.TrackTape:
					Raise(OnTrackTapeDone, new ClrEventArgsTxn<TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData>>(txn));
					break;
				case Request.SectionCut:
					Raise(OnSectionCutDone, new ClrEventArgsTxn<TxnClrSectionCut>(txn));
					break;
				case Request.Scan:
				case Request.SpiralScan:
					Raise(OnScanDone, new ClrEventArgs(txn));
					break;
				case Request.EndGroup:
					Raise(OnGroupDone, new ClrEventArgs(txn));
					break;
				case Request.Stop:
					Raise(OnStop, new ClrEventArgs(txn));
					break;
			}
		}

		private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}

		#endregion

		private Session _session;
		private SynchronousCallWrapper _syncCalls;
		private TargetCatalog _targetCatalog;
		private Dictionary<int, Request> _pending = new Dictionary<int, Request>();
		private object _sending = new object();

		/// <summary>
		/// The range of the last position reported, kept by MoveTo.
		/// </summary>
		private double _lastRange = 0.0;
	}
}
