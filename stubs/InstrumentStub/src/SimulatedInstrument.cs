// Stand-in for the laser radar instrument (see InstrumentServer.cs): the instrument's state
// (beam, compensation, focus, signal processing, camera, configuration store, environment)
// and the answer to each request, computed from the request and the simulated scene.
using System;
using System.Collections.Generic;
using System.Threading;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.Stubs.Instrument
{
	/// <summary>
	/// Where a request's replies go, and whether a STOP asked to end it.
	/// </summary>
	public interface IReplyChannel
	{
		void Send(ClrTransaction txn);
		bool StopRequested { get; }
	}

	public class SimulatedInstrument
	{
		public const ClrCode StopCompleted = (ClrCode)((int)ClrCode.STOP | (int)ClrCode.RESPONSE_FLAG);

		/// <summary>Offset of the reference mirror that the self test calibrates out (m).</summary>
		public const double TrueMirrorOffset = 0.00002;

		public SimulatedInstrument()
		{
			Scene = Scene.CreateDefault();
			CfgCompensation comp = new CfgCompensation();
			comp.SelfTestConstants = new SelfTestConstants
			{
				MirrorOffset = 0.0,
				RefArmNominal = 0.5,
				RefArmQualityThreshold = 80.0,
				OffsetDeltaThreshold = 0.0001,
				OffsetStdDevThreshold = 0.00001,
				MeanQualityThreshold = 80.0
			};
			_configs[ConfigType.Compensation] = comp.Text;
			CfgGeneric ct = new CfgGeneric();
			ct.SetDouble("Position", "ElHome", 0.0);
			_configs[ConfigType.CtScanParms] = ct.Text;
		}

		public Scene Scene;

		/// <summary>Time the instrument takes to turn any request round (ms).</summary>
		public int TurnaroundTime = 3;

		/// <summary>Time one single measurement takes (ms).</summary>
		public int MeasureTime = 10;

		/// <summary>Slew rate of a move that gives no speed (degrees per second).</summary>
		public double SlewRate = 200.0;

		#region State
		private readonly object _lock = new object();
		private double _az, _el, _range = 5.0;
		private Compensation _comp = Compensation.AllOn;
		private double _minFocus = 1.0, _maxFocus = 60.0;
		private int _focusStage = 5000;
		private bool _scanFocus;
		private double _cameraZoom = 1.0, _cameraFocus = 5.0;
		private readonly Dictionary<ConfigType, string> _configs = new Dictionary<ConfigType, string>();
		private readonly DateTime _timeStart = DateTime.Now;
		private readonly Random _rand = new Random(1);

		public AzElRange Beam
		{
			get { lock (_lock) { return new AzElRange(_az, _el, _range); } }
		}

		/// <summary>
		/// The IR power spectrum of a stare along the beam: the beat frequency grows 10 kHz a
		/// metre of range, so the surface under the beam gives a peak there, over a noise floor;
		/// nothing under the beam gives the floor alone.
		/// </summary>
		public TxnClrChart Stare()
		{
			AzElRange beam = Beam;
			V3 dir = V3.Dir(beam.Az, beam.El);
			Hit hit = Scene.Cast(new V3(), dir);
			double range = hit != null ? hit.Distance : beam.Range;
			double peak = hit != null ? Scene.Quality(hit, dir) : 0.0;
			TxnClrChart chart = new TxnClrChart();
			chart.Title = "IR Power (P-U)";
			chart.XLabel = "kHz (" + range.ToString("0.000", System.Globalization.CultureInfo.CurrentCulture) + " m)";
			chart.YLabel = "dB";
			chart.AutoScale = true;
			chart.ChartType = ChartType.Paired;
			chart.X = new float[128];
			chart.Y = new float[128];
			for (int i = 0; i < chart.X.Length; i++)
			{
				double f = i * 1.0;
				double d = (f - 10.0 * range) / 2.0;
				chart.X[i] = (float)f;
				chart.Y[i] = (float)(peak * Math.Exp(-d * d) + 5.0 + Noise(0.5));
			}
			return chart;
		}

		/// <summary>
		/// Air temperature drifts slowly around 20 °C, the head runs 3.5 °C warmer.
		/// </summary>
		public TxnClrEnvironment Environment()
		{
			double t = (DateTime.Now - _timeStart).TotalSeconds;
			TxnClrEnvironment env = new TxnClrEnvironment();
			env.TemperatureAir = 20.0 + 0.5 * Math.Sin(t / 600.0);
			env.TemperatureHead = env.TemperatureAir + 3.5;
			return env;
		}
		#endregion

		#region Replies
		private static ClrTransaction<T> Reply<T>(ClrTransaction req, ClrCode code, T payload) where T : Txn, new()
		{
			ClrTransaction<T> txn = new ClrTransaction<T>((ClrCode)((int)code | (int)ClrCode.RESPONSE_FLAG), payload);
			txn.TransID = req.TransID;
			return txn;
		}

		private static ClrTransaction<T> Reply<T>(ClrTransaction req, T payload) where T : Txn, new()
		{
			return Reply(req, req.ClrCode, payload);
		}

		public static ClrTransaction Error(ClrTransaction req, ClrError err, string text)
		{
			ClrTransaction<TxnError> txn = new ClrTransaction<TxnError>((ClrCode)((int)req.ClrCode | (int)ClrCode.RESPONSE_FLAG), new TxnError(err, text));
			txn.Success = false;
			txn.TransID = req.TransID;
			return txn;
		}

		private static T Payload<T>(ClrTransaction req) where T : Txn, new()
		{
			ClrTransaction<T> txn = req as ClrTransaction<T>;
			return txn != null ? txn.Transaction : new T();
		}

		private double Noise(double sigma)
		{
			lock (_rand)
			{
				double u1 = 1.0 - _rand.NextDouble(), u2 = _rand.NextDouble();
				return sigma * Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
			}
		}
		#endregion

		/// <summary>
		/// Answers one request: intermediate pushes and exactly one final reply, no sooner than
		/// the turnaround time.
		/// </summary>
		public void Handle(ClrTransaction req, IReplyChannel ch)
		{
			Thread.Sleep(TurnaroundTime);
			switch (req.ClrCode)
			{
				case ClrCode.GROUP:
				case ClrCode.END_GROUP:
				case ClrCode.INTENSITY:
				case ClrCode.LD_CAL:
				case ClrCode.SENSOR_STATUS:
					ch.Send(Reply(req, new TxnUnknown()));
					break;
				case ClrCode.Version:
					ch.Send(Reply(req, new TxnVersion(5, 1, 5, TxnVersion.VersionType.Release)));
					break;
				case ClrCode.QueryClrStatus:
					ch.Send(Reply(req, Position(Payload<TxnClrPosition>(req))));
					break;
				case ClrCode.MoveTo:
					MoveTo(req, Payload<TxnClrPosition>(req), ch);
					break;
				case ClrCode.Initialize:
					AutoFocus(req, Payload<TxnClrPosition>(req), ch);
					break;
				case ClrCode.GetEnvironment:
					ch.Send(Reply(req, Environment()));
					break;
				case ClrCode.EnableExtendedProbes:
				case ClrCode.DisableExtendedProbes:
					ch.Send(Reply(req, new TxnClrExtProbes()));
					break;
				case ClrCode.Linearization:
				case ClrCode.PerformCameraLinearization:
					ch.Send(Reply(req, new TxnClrLinearization { CurDeviation = LinearityError() }));
					break;
				case ClrCode.GetClrConfig:
				case ClrCode.ClrConfig:
					Config(req, Payload<TxnClrConfiguration>(req), ch);
					break;
				case ClrCode.FocusLimits:
					FocusLimits(req, Payload<TxnClrFocusLimits>(req), ch);
					break;
				case ClrCode.SetFocus:
				case ClrCode.QueryFocusStage:
					FocusStage(req, Payload<TxnClrFocusStage>(req), ch);
					break;
				case ClrCode.ScannerInfo:
					ch.Send(Reply(req, new TxnClrScannerInfo { SerialNumber = "SIM-0001" }));
					break;
				case ClrCode.EnableScanFocus:
				case ClrCode.FocusScanStatus:
					lock (_lock)
					{
						if (req.ClrCode == ClrCode.EnableScanFocus) _scanFocus = Payload<TxnClrSigProc>(req).ScanFocusEnabled;
						ch.Send(Reply(req, ClrCode.FocusScanStatus, new TxnClrSigProc { ScanFocusEnabled = _scanFocus }));
					}
					break;
				case ClrCode.SetAmplifier:
					ch.Send(Reply(req, Payload<TxnClrSetAmp>(req)));
					break;
				case ClrCode.SetCameraZoom:
				case ClrCode.CameraZoomStatus:
					lock (_lock)
					{
						if (req.ClrCode == ClrCode.SetCameraZoom) _cameraZoom = Payload<TxnClrCameraZoom>(req).CameraZoom;
						ch.Send(Reply(req, ClrCode.CameraZoomStatus, new TxnClrCameraZoom { CameraZoom = _cameraZoom }));
					}
					break;
				case ClrCode.SetCameraFocus:
				case ClrCode.CameraFocusStatus:
					lock (_lock)
					{
						if (req.ClrCode == ClrCode.SetCameraFocus) _cameraFocus = Payload<TxnClrCameraFocus>(req).CameraFocus;
						ch.Send(Reply(req, ClrCode.CameraFocusStatus, new TxnClrCameraFocus { CameraFocus = _cameraFocus }));
					}
					break;
				case ClrCode.Measure:
				case ClrCode.GetTargetData:
					Measure(req, ch);
					break;
				case ClrCode.MeasureScan:
					Scan(req, Payload<TxnClrScan>(req), ch);
					break;
				case ClrCode.SectionCut:
					SectionCut(req, Payload<TxnClrSectionCut>(req), ch);
					break;
				default:
					ch.Send(Error(req, ClrError.InvalidRequest, "Unknown request " + req.ClrCode));
					break;
			}
		}

		#region Position, focus, configuration
		private TxnClrPosition Position(TxnClrPosition req)
		{
			lock (_lock)
			{
				if (req.Compensation != Compensation.Unknown) _comp = req.Compensation;
				return new TxnClrPosition { Az = _az, El = _el, Range = _range, Compensation = _comp };
			}
		}

		/// <summary>
		/// Slews to the requested angles (and range, when given) at Speed degrees per second
		/// (0: at the slew rate); a STOP leaves the beam where it got to.
		/// </summary>
		private void MoveTo(ClrTransaction req, TxnClrPosition pos, IReplyChannel ch)
		{
			double az0, el0;
			lock (_lock)
			{
				az0 = _az;
				el0 = _el;
				if (pos.Range > 0) _range = Math.Max(_minFocus, Math.Min(_maxFocus, pos.Range));
			}
			double angle = Math.Max(Math.Abs(pos.Az - az0), Math.Abs(pos.El - el0)) * 180.0 / Math.PI;
			double seconds = angle / (pos.Speed > 0 ? pos.Speed : SlewRate);
			DateTime start = DateTime.Now;
			bool stopped = false;
			while (true)
			{
				double f = seconds > 0 ? Math.Min(1.0, (DateTime.Now - start).TotalSeconds / seconds) : 1.0;
				lock (_lock)
				{
					_az = az0 + (pos.Az - az0) * f;
					_el = el0 + (pos.El - el0) * f;
				}
				if (f >= 1.0) break;
				if (ch.StopRequested) { stopped = true; break; }
				Thread.Sleep(5);
			}
			ch.Send(Reply(req, stopped ? StopCompleted : ClrCode.MoveToCompleted, Position(pos)));
		}

		private void AutoFocus(ClrTransaction req, TxnClrPosition pos, IReplyChannel ch)
		{
			AzElRange beam = Beam;
			Hit hit = Scene.Cast(new V3(), V3.Dir(beam.Az, beam.El));
			lock (_lock)
			{
				if (hit != null) _range = Math.Max(_minFocus, Math.Min(_maxFocus, hit.Distance));
			}
			ch.Send(Reply(req, ClrCode.InitializeCompleted, Position(pos)));
		}

		private double LinearityError()
		{
			TxnClrEnvironment env = Environment();
			return 0.0005 + 0.0001 * (env.TemperatureHead - env.TemperatureAir);
		}

		/// <summary>
		/// Reads or writes a configuration set. The self test constants live in the
		/// compensation set; linearization is computed.
		/// </summary>
		private void Config(ClrTransaction req, TxnClrConfiguration cfg, IReplyChannel ch)
		{
			ConfigType store = cfg.Type == ConfigType.SELF_TEST_CONSTANTS ? ConfigType.Compensation : cfg.Type;
			TxnClrConfiguration reply = new TxnClrConfiguration { Type = cfg.Type, File = cfg.File };
			lock (_lock)
			{
				if (req.ClrCode == ClrCode.ClrConfig && cfg.ConfigData != null)
				{
					_configs[store] = cfg.ConfigData.Text;
				}
				reply.ConfigData = TxnClrConfiguration.CreateConfig(cfg.Type, 5, 1, 5);
				string text;
				if (_configs.TryGetValue(store, out text)) reply.ConfigData.Text = text;
				if (cfg.Type == ConfigType.LINEARIZATION) ((CfgLinearization)reply.ConfigData).CurrentError = LinearityError();
			}
			ch.Send(Reply(req, reply));
		}

		public double MirrorOffset
		{
			get
			{
				string text;
				lock (_lock) { _configs.TryGetValue(ConfigType.Compensation, out text); }
				CfgCompensation comp = new CfgCompensation();
				comp.Text = text;
				return comp.SelfTestConstants.MirrorOffset;
			}
		}

		/// <summary>
		/// Limits of 0/0 ask for the limits, others set them.
		/// </summary>
		private void FocusLimits(ClrTransaction req, TxnClrFocusLimits lim, IReplyChannel ch)
		{
			lock (_lock)
			{
				if (lim.MinLimit != 0 || lim.MaxLimit != 0)
				{
					if (lim.MinLimit <= 0 || lim.MaxLimit <= lim.MinLimit)
					{
						ch.Send(Error(req, ClrError.InvalidRequest, "Invalid focus limits"));
						return;
					}
					_minFocus = lim.MinLimit;
					_maxFocus = lim.MaxLimit;
				}
				ch.Send(Reply(req, ClrCode.FocusLimitsCompleted, new TxnClrFocusLimits { MinLimit = _minFocus, MaxLimit = _maxFocus }));
			}
		}

		private void FocusStage(ClrTransaction req, TxnClrFocusStage stage, IReplyChannel ch)
		{
			lock (_lock)
			{
				if (req.ClrCode == ClrCode.SetFocus) _focusStage = Math.Max(0, Math.Min(60000, stage.CurrentFocus));
				ch.Send(Reply(req, req.ClrCode == ClrCode.SetFocus ? ClrCode.SetFocusCompleted : ClrCode.FocusStageStatus,
					new TxnClrFocusStage { CurrentFocus = _focusStage, MinFocus = 0, MaxFocus = 60000 }));
			}
		}
		#endregion

		#region Single measurements
		private void Measure(ClrTransaction req, IReplyChannel ch)
		{
			TxnClrMeasure m = (TxnClrMeasure)req.Payload;
			Thread.Sleep(MeasureTime);
			AzElRange beam = Beam;
			double sightEl = beam.El;
			string err = null;
			switch (m.TargetType)
			{
				case TargetType.Trihedral:
					MeasureTrihedral(req, m, beam, ch);
					return;
				case TargetType.Scanlines:
					Spiral(req, (TxnClrMeasure<MeasureInputParmsScanlines, MeasureSpiralData>)m, beam, ch);
					return;
				case TargetType.UserPatternMetrology:
					PatternMetrology(req, (TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>)m, ch);
					return;
				case TargetType.JobTape:
					Tape(req, (TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData>)m, ch);
					return;
				case TargetType.Mirror:
					m.Range1 = TrueMirrorOffset - MirrorOffset + Noise(0.000002);
					m.Quality = 95.0 + Noise(1.0);
					break;
				case TargetType.ReferenceArm:
					m.Range1 = 0.5 + Noise(0.000002);
					m.Quality = 93.0 + Noise(1.0);
					break;
				case TargetType.Tb:
				case TargetType.TbFindFocus:
				case TargetType.RetroReflStandard:
					err = MeasureBall(m, beam, sightEl);
					break;
				case TargetType.Edge:
				case TargetType.EdgeSearch:
					err = MeasureEdge(m, sightEl);
					break;
				case TargetType.Hole:
					err = MeasureHole(m, sightEl);
					break;
				case TargetType.SVIntersection:
					err = MeasureIntersection(m, sightEl);
					break;
				case TargetType.SurfacePointEnhanced:
					err = MeasureSurface(m, m.Az1, m.El1, sightEl);
					break;
				default:
					err = MeasureSurface(m, beam.Az, beam.El, sightEl);
					break;
			}
			// A measurement that finds no target is answered with its data all the same; the
			// quality carries the error code (below 50), which is how the actions read it.
			if (err != null) m.Quality = (double)ClrError.NoTarget;
			ch.Send(Reply(req, m));
		}

		private static void SetPoint1(TxnClrMeasure m, V3 pt, double sightEl)
		{
			AzElRange aer = pt.ToAer(sightEl);
			m.Az1 = aer.Az;
			m.El1 = aer.El;
			m.Range1 = aer.Range;
		}

		private static void SetPoint2(TxnClrMeasure m, V3 pt, double sightEl)
		{
			AzElRange aer = pt.ToAer(sightEl);
			m.Az2 = aer.Az;
			m.El2 = aer.El;
			m.Range2 = aer.Range;
		}

		private string MeasureSurface(TxnClrMeasure m, double az, double el, double sightEl)
		{
			V3 dir = V3.Dir(az, el);
			Hit hit = Scene.Cast(new V3(), dir);
			if (hit == null) return "No surface in the beam";
			V3 pt = hit.Point + dir * Noise(0.000005);
			SetPoint1(m, pt, sightEl);
			SetPoint2(m, pt + hit.Normal * 0.01, sightEl);
			m.Quality = Scene.Quality(hit, dir);
			return null;
		}

		/// <summary>
		/// A tooling ball or retro-reflector within 2 degrees of the beam: its centre and radius.
		/// </summary>
		private string MeasureBall(TxnClrMeasure m, AzElRange beam, double sightEl)
		{
			V3 dir = V3.Dir(beam.Az, beam.El);
			Sphere best = null;
			foreach (Sphere b in Scene.Balls)
			{
				if (Scene.AngleTo(dir, b.Center) < 2.0 * Math.PI / 180 && (best == null || Scene.AngleTo(dir, b.Center) < Scene.AngleTo(dir, best.Center)))
				{
					best = b;
				}
			}
			if (best == null) return "No tooling ball near the beam";
			SetPoint1(m, best.Center + new V3(Noise(0.000005), Noise(0.000005), Noise(0.000005)), sightEl);
			m.Radius = best.Radius;
			m.Quality = 95.0;
			return null;
		}

		/// <summary>
		/// The edge between the surface at point 1 and point 2: bisection along the path for the
		/// last point on the same surface.
		/// </summary>
		private string MeasureEdge(TxnClrMeasure m, double sightEl)
		{
			double az1 = m.Az1, el1 = m.El1, az2 = m.Az2, el2 = m.El2;
			Hit h0 = Scene.Cast(new V3(), V3.Dir(az1, el1));
			if (h0 == null) return "No surface at the first point";
			Func<double, Hit> at = s => Scene.Cast(new V3(), V3.Dir(az1 + (az2 - az1) * s, el1 + (el2 - el1) * s));
			Func<Hit, bool> same = h => h != null && h.Surface == h0.Surface;
			if (same(at(1.0))) return "No edge between the points";
			double lo = 0.0, hi = 1.0;
			for (int i = 0; i < 40; i++)
			{
				double mid = (lo + hi) / 2;
				if (same(at(mid))) lo = mid; else hi = mid;
			}
			Hit edge = at(lo);
			SetPoint1(m, edge.Point, sightEl);
			SetPoint2(m, edge.Point + edge.Normal * 0.01, sightEl);
			m.Quality = 90.0;
			return null;
		}

		/// <summary>
		/// The hole nearest the line of sight of point 1: its centre, a point on its axis
		/// (towards the instrument) and its radius.
		/// </summary>
		private string MeasureHole(TxnClrMeasure m, double sightEl)
		{
			V3 dir = V3.Dir(m.Az1, m.El1);
			foreach (Wall w in Scene.Walls)
			{
				foreach (Sphere h in w.Holes)
				{
					if (Scene.AngleTo(dir, h.Center) * h.Center.Length < 0.05)
					{
						SetPoint1(m, h.Center, sightEl);
						SetPoint2(m, h.Center + w.Normal * 0.01, sightEl);
						m.Radius = h.Radius;
						m.Quality = 90.0;
						return null;
					}
				}
			}
			return "No hole near the given point";
		}

		/// <summary>
		/// Where the line through points 1 and 2 meets a surface.
		/// </summary>
		private string MeasureIntersection(TxnClrMeasure m, double sightEl)
		{
			V3 p1 = V3.From(new AzElRange(m.Az1, m.El1, m.Range1));
			V3 p2 = V3.From(new AzElRange(m.Az2, m.El2, m.Range2));
			V3 dir = (p2 - p1).Unit;
			Hit hit = Scene.Cast(p1, dir) ?? Scene.Cast(p1, dir * -1.0);
			if (hit == null) return "The vector meets no surface";
			SetPoint1(m, hit.Point, sightEl);
			m.Quality = Scene.Quality(hit, V3.Dir(m.Az1, m.El1));
			return null;
		}

		private void MeasureTrihedral(ClrTransaction req, TxnClrMeasure m, AzElRange beam, IReplyChannel ch)
		{
			V3 dir = V3.Dir(beam.Az, beam.El);
			foreach (Trihedral t in Scene.Trihedrals)
			{
				if (Scene.AngleTo(dir, t.Corner) < 2.0 * Math.PI / 180)
				{
					AzElRange aer = t.Corner.ToAer(beam.El);
					ch.Send(Reply(req, new TxnClrMeasureTrihedral
					{
						Az = aer.Az, El = aer.El, Range = aer.Range,
						Alpha = t.Alpha, Beta = t.Beta, Gamma = t.Gamma,
						Quality = 92.0, Compensation = m.Compensation
					}));
					return;
				}
			}
			ch.Send(Reply(req, new TxnClrMeasureTrihedral { Quality = (double)ClrError.NoTarget, Compensation = m.Compensation }));
		}
		#endregion

		#region Scans
		/// <summary>
		/// Measures the points along a path of directions, pushing them as ScanData in blocks
		/// at the data rate; returns false when a STOP ended it.
		/// </summary>
		private bool ScanPath(ClrTransaction req, IList<AzElRange> path, double dataRate, IReplyChannel ch)
		{
			const int c_nBlock = 25;
			TxnClrScanData data = new TxnClrScanData();
			for (int i = 0; i < path.Count; i++)
			{
				if (ch.StopRequested) return false;
				V3 dir = V3.Dir(path[i].Az, path[i].El);
				Hit hit = Scene.Cast(new V3(), dir);
				double sightEl = path[i].El;
				AzElRange pt = hit != null ? (hit.Point + dir * Noise(0.000005)).ToAer(sightEl) : new AzElRange(path[i].Az, path[i].El, 0.0);
				data.ScanData.Add(new AzElRangeVectorQuality(pt, pt, Scene.Quality(hit, dir)));
				if (data.ScanData.Count == c_nBlock || i == path.Count - 1)
				{
					ClrTransaction<TxnClrScanData> push = new ClrTransaction<TxnClrScanData>(ClrCode.ScanData, data);
					push.TransID = req.TransID;
					ch.Send(push);
					Thread.Sleep((int)Math.Min(20, 1000.0 * data.ScanData.Count / Math.Max(1.0, dataRate)));
					data = new TxnClrScanData();
				}
				lock (_lock)
				{
					_az = path[i].Az;
					_el = path[i].El;
				}
			}
			return true;
		}

		private static List<AzElRange> Line(double az1, double el1, double az2, double el2, int n)
		{
			List<AzElRange> path = new List<AzElRange>();
			n = Math.Max(2, Math.Min(5000, n));
			for (int i = 0; i < n; i++)
			{
				double s = (double)i / (n - 1);
				path.Add(new AzElRange(az1 + (az2 - az1) * s, el1 + (el2 - el1) * s, 0.0));
			}
			return path;
		}

		/// <summary>
		/// A line scan: the beam sweeps at ScanRate while points are measured at DataRate, so
		/// the number of points follows from the angle, the angular rate and the data rate (50
		/// without a rate). Decimation is how the instrument filters the samples behind each
		/// point; it does not change their number.
		/// </summary>
		private void Scan(ClrTransaction req, TxnClrScan scan, IReplyChannel ch)
		{
			V3 d1 = V3.Dir(scan.Az1, scan.El1), d2 = V3.Dir(scan.Az2, scan.El2);
			double angle = Scene.AngleTo(d1, d2);
			int n = scan.ScanRate > 0 && scan.DataRate > 0 ? (int)Math.Ceiling(angle / scan.ScanRate * scan.DataRate) : 50;
			bool done = ScanPath(req, Line(scan.Az1, scan.El1, scan.Az2, scan.El2, n), scan.DataRate, ch);
			ch.Send(Reply(req, done ? ClrCode.MeasureScan_Completed : StopCompleted, scan));
		}

		/// <summary>
		/// A spiral around the beam, from RadialOffset out to TerminationRadius, LineSpacing apart
		/// per turn, a point every PointSpacing (angles off the beam, radians, as the action sends).
		/// </summary>
		private void Spiral(ClrTransaction req, TxnClrMeasure<MeasureInputParmsScanlines, MeasureSpiralData> m, AzElRange beam, IReplyChannel ch)
		{
			MeasureInputParmsScanlines p = m.InputParms;
			List<AzElRange> path = new List<AzElRange>();
			if (p.LineSpacing > 0 && p.PointSpacing > 0)
			{
				double theta = p.StartAngle;
				double r = p.RadialOffset;
				while (r <= p.TerminationRadius && path.Count < 5000)
				{
					path.Add(new AzElRange(beam.Az + r * Math.Cos(theta), beam.El + r * Math.Sin(theta), 0.0));
					double dTheta = p.PointSpacing / Math.Max(r, p.PointSpacing);
					theta += dTheta;
					r += p.LineSpacing * dTheta / (2 * Math.PI);
				}
			}
			bool done = ScanPath(req, path, 1000.0, ch);
			ch.Send(Reply(req, done ? req.ClrCode : StopCompleted, m));
		}

		private void PatternMetrology(ClrTransaction req, TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData> m, IReplyChannel ch)
		{
			List<AzElRange> pts = m.AuxData.Points;
			List<AzElRange> path = new List<AzElRange>();
			for (int i = 0; i + 1 < pts.Count; i++)
			{
				List<AzElRange> seg = Line(pts[i].Az, pts[i].El, pts[i + 1].Az, pts[i + 1].El, Math.Max(2, m.InputParms.PointsPerSegment));
				if (i > 0) seg.RemoveAt(0);
				path.AddRange(seg);
			}
			bool done = ScanPath(req, path, 1000.0, ch);
			ch.Send(Reply(req, done ? req.ClrCode : StopCompleted, m));
		}

		/// <summary>
		/// Follows a tape from Start to End, a point every MaxSpacing.
		/// </summary>
		private void Tape(ClrTransaction req, TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData> m, IReplyChannel ch)
		{
			MeasureInputParmsTape p = m.InputParms;
			double dist = (V3.From(p.End) - V3.From(p.Start)).Length;
			int n = p.MaxSpacing > 0 ? (int)Math.Ceiling(dist / p.MaxSpacing) + 1 : 50;
			bool done = ScanPath(req, Line(p.Start.Az, p.Start.El, p.End.Az, p.End.El, n), 1000.0, ch);
			ch.Send(Reply(req, done ? req.ClrCode : StopCompleted, m));
		}

		/// <summary>
		/// A section cut from ScanStart to ScanEnd, a point every MoveIncrementDist, at most
		/// MaxPointsToMeasure points.
		/// </summary>
		private void SectionCut(ClrTransaction req, TxnClrSectionCut cut, IReplyChannel ch)
		{
			double dist = (V3.From(cut.ScanEnd) - V3.From(cut.ScanStart)).Length;
			int n = cut.MoveIncrementDist > 0 ? (int)Math.Ceiling(dist / cut.MoveIncrementDist) + 1 : 50;
			if (cut.MaxPointsToMeasure > 0) n = Math.Min(n, cut.MaxPointsToMeasure);
			bool done = ScanPath(req, Line(cut.ScanStart.Az, cut.ScanStart.El, cut.ScanEnd.Az, cut.ScanEnd.El, n), 1000.0, ch);
			ch.Send(Reply(req, done ? ClrCode.SectionCut : StopCompleted, cut));
		}
		#endregion
	}
}
