// Stand-in for the laser radar instrument: a TCP server on 127.0.0.1 that speaks the session
// protocol of Ralronix.CLR.Comm (144-byte frames plus aux data, replies with the request's
// code | RESPONSE_FLAG and TransID) and answers from a simulated instrument (SimulatedInstrument,
// Scene). It also pushes environment readings, and on request device text logs and a full disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;

namespace Ralronix.Stubs.Instrument
{
	public class InstrumentServer
	{
		public InstrumentServer(int port)
		{
			_nPort = port;
		}

		public SimulatedInstrument Instrument = new SimulatedInstrument();

		/// <summary>Period of the pushed environment readings (ms; 0: none).</summary>
		public int EnvironmentPushInterval = 1000;

		/// <summary>The bound port (after Start).</summary>
		public int Port
		{
			get { return _nPort; }
		}

		public void Start()
		{
			_listener = new TcpListener(IPAddress.Loopback, _nPort);
			_listener.Start();
			_nPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
			StartThread(AcceptLoop, "InstrumentStub accept");
			if (EnvironmentPushInterval > 0)
			{
				_envTimer = new Timer(delegate { PushEnvironment(); }, null, EnvironmentPushInterval, EnvironmentPushInterval);
			}
		}

		public void Stop()
		{
			if (_envTimer != null) _envTimer.Dispose();
			if (_listener == null) return;
			_listener.Stop();
			lock (_clients)
			{
				foreach (Client c in _clients) c.Close();
				_clients.Clear();
			}
		}

		#region Pushes
		public void PushEnvironment()
		{
			Push(new ClrTransaction<TxnClrEnvironment>(ClrCode.EnvironmentData, Instrument.Environment()));
		}

		/// <summary>
		/// Sends text for one of the client's log files (appended or written).
		/// </summary>
		public void PushText(string fileName, string text, bool append)
		{
			TxnClrText txt = new TxnClrText();
			txt.Action = append ? TxnClrText.LogAction.AppendToFile : TxnClrText.LogAction.WriteToFile;
			txt.Filename = fileName;
			txt.Text = text;
			Push(new ClrTransaction<TxnClrText>(ClrCode.DisplayText, txt));
		}

		/// <summary>
		/// Sends the chart of a stare along the beam, after a reset of the chart to one series.
		/// </summary>
		public void PushStare()
		{
			TxnClrChart reset = new TxnClrChart();
			reset.ChartType = ChartType.LineReset;
			reset.YMax = 1;
			Push(new ClrTransaction<TxnClrChart>(ClrCode.Stare, reset));
			Push(new ClrTransaction<TxnClrChart>(ClrCode.Stare, Instrument.Stare()));
		}

		/// <summary>
		/// Reports that the instrument's log disk is full.
		/// </summary>
		public void PushDiskFull()
		{
			Push(new ClrTransaction<TxnUnknown>(ClrCode.USB_FULL));
		}

		private void Push(ClrTransaction txn)
		{
			lock (_clients)
			{
				foreach (Client c in _clients) c.Send(txn);
			}
		}
		#endregion

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient tcp = _listener.AcceptTcpClient();
					tcp.NoDelay = true;
					Client c = new Client(this, tcp);
					lock (_clients) _clients.Add(c);
					StartThread(c.ReadLoop, "InstrumentStub reader");
					StartThread(c.WorkLoop, "InstrumentStub worker");
				}
			}
			catch (Exception)
			{
				// The listener was stopped.
			}
		}

		private static void StartThread(ThreadStart start, string name)
		{
			Thread th = new Thread(start);
			th.IsBackground = true;
			th.Name = name;
			th.Start();
		}

		/// <summary>
		/// Reads one frame: the 144-byte block and its aux data; null at the end of the stream.
		/// </summary>
		public static byte[] ReadFrame(Stream stm)
		{
			byte[] head = new byte[ClrTransaction.HeaderSize];
			if (!ReadAll(stm, head, 0, head.Length)) return null;
			int nAux = BitConverter.ToInt32(head, ClrTransaction.AuxCountOffset);
			if (nAux < 0) throw new InvalidDataException("Invalid aux byte count " + nAux);
			byte[] frame = new byte[head.Length + nAux];
			Array.Copy(head, frame, head.Length);
			if (!ReadAll(stm, frame, head.Length, nAux)) return null;
			return frame;
		}

		private static bool ReadAll(Stream stm, byte[] buf, int offset, int count)
		{
			while (count > 0)
			{
				int n = stm.Read(buf, offset, count);
				if (n == 0) return false;
				offset += n;
				count -= n;
			}
			return true;
		}

		/// <summary>
		/// Decodes a request by its code (and, for measurements, its target type at main-data
		/// offset 68) into the transaction type the client sent.
		/// </summary>
		public static ClrTransaction DecodeRequest(byte[] f)
		{
			BytePeeker peek = new BytePeeker(f);
			ClrCode code = ClrTransaction.ClrCodeFromHresult(peek.PeekInt(0));
			switch (code)
			{
				case ClrCode.STOP: return new ClrTransaction<TxnStop>(f);
				case ClrCode.Version: return new ClrTransaction<TxnVersion>(f);
				case ClrCode.QueryClrStatus:
				case ClrCode.MoveTo:
				case ClrCode.Initialize: return new ClrTransaction<TxnClrPosition>(f);
				case ClrCode.GetClrConfig:
				case ClrCode.ClrConfig: return new ClrTransaction<TxnClrConfiguration>(f);
				case ClrCode.FocusLimits: return new ClrTransaction<TxnClrFocusLimits>(f);
				case ClrCode.SetFocus:
				case ClrCode.QueryFocusStage: return new ClrTransaction<TxnClrFocusStage>(f);
				case ClrCode.EnableScanFocus:
				case ClrCode.FocusScanStatus: return new ClrTransaction<TxnClrSigProc>(f);
				case ClrCode.SetAmplifier: return new ClrTransaction<TxnClrSetAmp>(f);
				case ClrCode.SetCameraZoom:
				case ClrCode.CameraZoomStatus: return new ClrTransaction<TxnClrCameraZoom>(f);
				case ClrCode.SetCameraFocus:
				case ClrCode.CameraFocusStatus: return new ClrTransaction<TxnClrCameraFocus>(f);
				case ClrCode.MeasureScan: return new ClrTransaction<TxnClrScan>(f);
				case ClrCode.SectionCut: return new ClrTransaction<TxnClrSectionCut>(f);
				case ClrCode.Measure:
				case ClrCode.GetTargetData:
					switch ((TargetType)peek.PeekEnum(ClrTransaction.MainDataOffset + 68))
					{
						case TargetType.JobTape: return new ClrTransaction<TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData>>(f);
						case TargetType.Scanlines: return new ClrTransaction<TxnClrMeasure<MeasureInputParmsScanlines, MeasureSpiralData>>(f);
						case TargetType.UserPatternMetrology: return new ClrTransaction<TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>>(f);
						case TargetType.RetroReflStandard: return new ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>(f);
						case TargetType.EdgeSearch:
						case TargetType.Hole:
						case TargetType.SVIntersection:
						case TargetType.SurfacePointEnhanced: return new ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, TxnUnknown>>(f);
						default: return new ClrTransaction<TxnClrMeasure>(f);
					}
				default: return new ClrTransaction<TxnUnknown>(f);
			}
		}

		/// <summary>
		/// One client connection: the reader queues requests (and handles STOP at once), the
		/// worker answers them in order.
		/// </summary>
		private class Client : IReplyChannel
		{
			public Client(InstrumentServer server, TcpClient tcp)
			{
				_server = server;
				_tcp = tcp;
				_stm = tcp.GetStream();
			}

			public void Send(ClrTransaction txn)
			{
				byte[] bytes = txn.ToBytes();
				try
				{
					lock (_stm) _stm.Write(bytes, 0, bytes.Length);
				}
				catch (Exception)
				{
					Close();
				}
			}

			public bool StopRequested
			{
				get { lock (_queue) return _nRunning != 0 && _nRunning == _nStopId; }
			}

			public void Close()
			{
				lock (_queue)
				{
					_bClosed = true;
					Monitor.PulseAll(_queue);
				}
				_tcp.Close();
			}

			public void ReadLoop()
			{
				try
				{
					byte[] frame;
					while ((frame = ReadFrame(_stm)) != null)
					{
						ClrTransaction req = DecodeRequest(frame);
						if (req.ClrCode == ClrCode.STOP)
						{
							Stop(req, ((ClrTransaction<TxnStop>)req).Transaction.TransIdToStop);
							continue;
						}
						lock (_queue)
						{
							_queue.Enqueue(req);
							Monitor.PulseAll(_queue);
						}
					}
				}
				catch (Exception)
				{
				}
				Close();
				lock (_server._clients) _server._clients.Remove(this);
			}

			/// <summary>
			/// A queued request ends at once; the running one ends at its next check, and the
			/// STOP's own reply follows its end.
			/// </summary>
			private void Stop(ClrTransaction stop, int id)
			{
				ClrTransaction reply = new ClrTransaction<TxnUnknown>(SimulatedInstrument.StopCompleted);
				reply.TransID = stop.TransID;
				lock (_queue)
				{
					List<ClrTransaction> rest = new List<ClrTransaction>(_queue);
					ClrTransaction queued = rest.Find(t => t.TransID == id);
					if (queued != null)
					{
						rest.Remove(queued);
						_queue = new Queue<ClrTransaction>(rest);
						ClrTransaction ended = new ClrTransaction<TxnUnknown>(SimulatedInstrument.StopCompleted);
						ended.TransID = id;
						Send(ended);
					}
					else if (_nRunning == id)
					{
						_nStopId = id;
						_stopReplies.Add(reply);
						return;
					}
				}
				Send(reply);
			}

			public void WorkLoop()
			{
				while (true)
				{
					ClrTransaction req;
					lock (_queue)
					{
						while (_queue.Count == 0 && !_bClosed) Monitor.Wait(_queue);
						if (_bClosed) return;
						req = _queue.Dequeue();
						_nRunning = req.TransID;
					}
					try
					{
						_server.Instrument.Handle(req, this);
					}
					catch (Exception ex)
					{
						Send(SimulatedInstrument.Error(req, ClrError.GeneralSWErrorException, ex.Message));
					}
					lock (_queue)
					{
						_nRunning = 0;
						_nStopId = 0;
						foreach (ClrTransaction r in _stopReplies) Send(r);
						_stopReplies.Clear();
					}
				}
			}

			private InstrumentServer _server;
			private TcpClient _tcp;
			private NetworkStream _stm;
			private Queue<ClrTransaction> _queue = new Queue<ClrTransaction>();
			private List<ClrTransaction> _stopReplies = new List<ClrTransaction>();
			private int _nRunning;
			private int _nStopId;
			private bool _bClosed;
		}

		private int _nPort;
		private TcpListener _listener;
		private Timer _envTimer;
		private readonly List<Client> _clients = new List<Client>();
	}
}
