/*
 * Drives a Session over loopback against an InstrumentServer owned by the test. It covers
 * connecting, blocking and non-blocking transactions, stopping a slow move, refused and cancelled
 * connects, environment and text logs, and a log download started by a disk-full push. Each test
 * instance has its own server, session and GUID-named temp folder, and the constructor points the
 * session's log directory into that folder. Dispose stops the session's timer and connection
 * before the server and deletes the folder last, after anything writing logs into it has stopped.
 * The text-log part runs a second Session in a separate AppDomain whose config file names the text
 * log folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using Ralronix.Stubs.Instrument;
using Xunit;

namespace Ralronix.Tests.Instrument
{
	/// <summary>
	/// The log tests change the stored preferences for a moment (the environment log timer reads them
	/// afresh), so these tests run apart from the others.
	/// </summary>
	[CollectionDefinition("Stored preferences", DisableParallelization = true)]
	public class StoredPreferencesCollection
	{
	}

	/// <summary>
	/// A Session against the instrument stand-in, each test with its own stand-in.
	/// </summary>
	[Collection("Stored preferences")]
	public class SessionTests : IDisposable
	{
		/// <summary>
		/// Tests call Start themselves, after setting the push interval, and read the listening
		/// port back from _server.Port.
		/// </summary>
		private readonly InstrumentServer _server = new InstrumentServer(0);
		private readonly Session _session = new Session();
		/// <summary>
		/// Dispose deletes this folder unless KEEP_TEST_DIR is set.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "clr-instrument-" + Guid.NewGuid().ToString("N"));

		public SessionTests()
		{
			Directory.CreateDirectory(_dir);
			_session.Prefs.LogDirectory = _dir + Path.DirectorySeparatorChar;
		}

		public void Dispose()
		{
			_session.StopEnvLogTimer();
			_session.Connection.Disconnect();
			_server.Stop();
			// With KEEP_TEST_DIR set to any value, the folder is kept and its path printed so its
			// logs can be inspected.
			if (Environment.GetEnvironmentVariable("KEEP_TEST_DIR") == null) Directory.Delete(_dir, true); else Console.WriteLine(_dir);
		}

		/// <summary>
		/// The end point of a "host:port[,name]" preference.
		/// </summary>
		private static IPEndPoint EndPointOf(string system)
		{
			string[] hostPort = system.Split(',')[0].Split(':');
			return new IPEndPoint(IPAddress.Parse(hostPort[0]), int.Parse(hostPort[1]));
		}

		/// <summary>
		/// Turns the asynchronous BeginConnect into a blocking call: the handler stores the
		/// completion args and sets the event, and the test fails if nothing arrives within 10 s.
		/// The handler stays subscribed for the rest of the test.
		/// </summary>
		private ConnectionArgs Connect(IPEndPoint ep, int timeout)
		{
			ConnectionArgs result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			// Subscribing before BeginConnect ensures a completion raised at once is not missed.
			_session.Connection.OnBeginConnectComplete += (s, e) => { result = e; done.Set(); };
			_session.Connection.BeginConnect(ep, "stub", timeout);
			Assert.True(done.WaitOne(10000), "BeginConnect did not complete");
			return result;
		}

		/// <summary>
		/// Polls cond every 20 ms and returns true as soon as it holds, or false once ms
		/// milliseconds have passed with it still false. It is internal static so TextLogRun can
		/// use it inside the other domain.
		/// </summary>
		internal static bool WaitFor(Func<bool> cond, int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!cond())
			{
				if (DateTime.Now > end) return false;
				Thread.Sleep(20);
			}
			return true;
		}

		[Fact]
		public void SessionConnectsMovesAndStops()
		{
			_server.EnvironmentPushInterval = 0;
			_server.Start();
			// This is stored in "host:port,name" form so that EndPointOf can parse it back.
			_session.Prefs.DefaultCLRSystem = "127.0.0.1:" + _server.Port + ",stub";

			ConnectionArgs result = Connect(EndPointOf(_session.Prefs.DefaultCLRSystem), 5000);
			Assert.Null(result.Error);
			Assert.True(_session.Connection.Connected);
			Assert.False(_session.IsBusy);
			Assert.Equal("v5.1.5 (Release)", _session.Version.ToString());
			Assert.Equal(_server.Port, _session.Host.Port);
			Assert.NotNull(_session.MostRecentEnvironment);

			ClrTransaction<TxnClrPosition> move = new ClrTransaction<TxnClrPosition>(ClrCode.MoveTo);
			move.Transaction.Az = 0.1;
			move.Transaction.El = -0.05;
			move.Transaction.Range = 4.0;
			// SendTxnBlock waits up to 5000 ms for the reply; a finished move answers
			// MoveToCompleted.
			Assert.Equal(ClrCode.MoveToCompleted, _session.SendTxnBlock(move, 5000).ClrCode);

			// A POSITION request is answered with ClrStatus, carrying the position just moved to,
			// which is compared to nine decimals.
			ClrTransaction<TxnClrPosition> pos = (ClrTransaction<TxnClrPosition>)_session.SendTxnBlock(new ClrTransaction<TxnClrPosition>(ClrCode.POSITION), 5000);
			Assert.Equal(ClrCode.ClrStatus, pos.ClrCode);
			Assert.Equal(0.1, pos.Transaction.Az, 9);
			Assert.Equal(-0.05, pos.Transaction.El, 9);
			Assert.Equal(4.0, pos.Transaction.Range, 9);

			// A slow move (1 degree per second over about 23 degrees) is ended by StopAll.
			List<ClrTransaction> received = new List<ClrTransaction>();
			// Replies arrive on the reader thread, so the list is locked both here and in the
			// checks.
			_session.OnReceivedTransaction += (s, e) => { lock (received) received.Add(e.Txn); };
			ClrTransaction<TxnClrPosition> slow = new ClrTransaction<TxnClrPosition>(ClrCode.MoveTo);
			slow.Transaction.Az = 0.5;
			slow.Transaction.El = -0.05;
			slow.Transaction.Speed = 1.0;
			// SendTxn returns at once with a positive transaction id; the reply comes later
			// through OnReceivedTransaction.
			int id = _session.SendTxn(slow);
			Assert.True(id > 0);
			// While the move is outstanding, a second request is refused with
			// SEND_REQUEST_NOT_READY.
			Assert.Equal((int)ClrError.SEND_REQUEST_NOT_READY, _session.SendTxn(new ClrTransaction<TxnClrPosition>(ClrCode.POSITION)));
			Thread.Sleep(200);
			Assert.True(_session.StopAll() > 0);
			Assert.True(WaitFor(() => !_session.IsBusy, 3000), "the stopped move is still active");
			// The reply event may follow the busy state's end on the reader thread.
			Assert.True(WaitFor(() => { lock (received) return received.Exists(t => t.TransID == id); }, 3000), "no reply to the stopped move");
			lock (received)
			{
				// The stopped move's own id is answered with StopCompleted; both sides are cast to
				// int because they belong to different enum types.
				Assert.Equal((int)SimulatedInstrument.StopCompleted, (int)received.Single(t => t.TransID == id).ClrCode);
			}
			pos = (ClrTransaction<TxnClrPosition>)_session.SendTxnBlock(new ClrTransaction<TxnClrPosition>(ClrCode.POSITION), 5000);
			// Az must lie strictly above its start of 0.1 and well short of the 0.5 target: at 1
			// degree per second, the brief run before StopAll covers far less than the 0.35 rad up
			// to the upper bound.
			Assert.InRange(pos.Transaction.Az, 0.1000001, 0.45);
		}

		[Fact]
		public void NoInstrumentAtThePort()
		{
			// Binding port 0 and closing again yields a loopback port that was free a moment ago,
			// so the connect is refused.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();

			ConnectionArgs result = Connect(new IPEndPoint(IPAddress.Loopback, port), 0);
			// The refusal arrives as the Error of the completion args.
			Assert.IsAssignableFrom<SocketException>(result.Error);
			Assert.False(_session.Connection.Connected);
			Assert.Equal((int)ClrError.NOT_CONNECTED, _session.SendTxn(new ClrTransaction<TxnClrPosition>(ClrCode.POSITION)));
			DateTime start = DateTime.Now;
			// A blocking send without a connection must return null well within 1000 ms, not after
			// its 5000 ms timeout.
			Assert.Null(_session.SendTxnBlock(new ClrTransaction<TxnClrPosition>(ClrCode.POSITION), 5000));
			Assert.True((DateTime.Now - start).TotalMilliseconds < 1000, "a refused blocking send waited for its timeout");
		}

		[Fact]
		public void CancelEndsAConnectThatRetriesForEver()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();

			ConnectionArgs result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			_session.Connection.OnBeginConnectComplete += (s, e) => { result = e; done.Set(); };
			// A timeout of -1 keeps retrying the refused port; 700 ms without completion shows
			// that it did not give up.
			_session.Connection.BeginConnect(new IPEndPoint(IPAddress.Loopback, port), "", -1);
			Assert.False(done.WaitOne(700), "a connect without timeout gave up by itself");
			_session.Connection.CancelConnection();
			Assert.True(done.WaitOne(3000), "CancelConnection did not end the connect");
			// Cancellation is reported as OperationCanceledException, not as the SocketException
			// of a single refused try.
			Assert.IsType<OperationCanceledException>(result.Error);
			Assert.False(_session.Connection.Connected);
		}

		/// <summary>
		/// Runs a session in a domain of its own, whose configuration names the local folder of
		/// the device's text logs (appSettings LocalLRLogDir), and waits for a text log there.
		/// </summary>
		public class TextLogRun : MarshalByRefObject
		{
			/// <summary>
			/// Runs entirely inside the other domain, so its Session reads that domain's config
			/// file; only ints and strings cross the domain boundary.
			/// </summary>
			public string Run(int port, string textDir, string logDir, int waitMs)
			{
				Session session = new Session();
				session.Prefs.LogDirectory = logDir;
				ManualResetEvent done = new ManualResetEvent(false);
				session.Connection.OnBeginConnectComplete += (s, e) => done.Set();
				session.Connection.BeginConnect(new IPEndPoint(IPAddress.Loopback, port), "stub", 5000);
				done.WaitOne(10000);
				string device = Path.Combine(textDir, "device.log");
				WaitFor(() => File.Exists(device) && File.ReadAllText(device).Length >= 14, waitMs);
				session.StopEnvLogTimer();
				session.Connection.Disconnect();
				return File.Exists(device) ? File.ReadAllText(device) : null;
			}
		}

		/// <summary>
		/// Writes a config file naming textDir as LocalLRLogDir and creates a domain that uses it,
		/// with this domain's base directory so the test assemblies load. It then hands a proxy to
		/// run and unloads the domain even if run throws.
		/// </summary>
		private string RunWithLogDir(string textDir, Func<TextLogRun, string> run)
		{
			string config = Path.Combine(_dir, "session.config");
			File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"LocalLRLogDir\" value=\""
				+ textDir + "\"/></appSettings></configuration>");
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = config;
			AppDomain domain = AppDomain.CreateDomain("TextLog", null, setup);
			try
			{
				// TextLogRun derives from MarshalByRefObject, so this is a proxy whose calls run
				// in the new domain.
				TextLogRun runner = (TextLogRun)domain.CreateInstanceAndUnwrap(typeof(TextLogRun).Assembly.FullName, typeof(TextLogRun).FullName);
				return run(runner);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void EnvironmentAndTextLogsAreWritten()
		{
			// saved is created before the changed preferences are stored and is written back in
			// finally, whatever this part's outcome.
			Preferences saved = new Preferences();
			Preferences prefs = new Preferences();
			prefs.EnvironmentLogEnabled = true;
			prefs.EnvironmentLogDelay = 1;
			prefs.SaveToReg();
			try
			{
				_server.EnvironmentPushInterval = 200;
				_server.Start();
				Assert.Null(Connect(new IPEndPoint(IPAddress.Loopback, _server.Port), 5000).Error);

				// Environment logs go under a yyyy-MM-dd subfolder of the session's log directory,
				// read from any Environment_* files.
				string dateDir = Path.Combine(_dir, DateTime.Now.ToString("yyyy-MM-dd"));
				Func<string[]> envLines = () => Directory.Exists(dateDir)
					? Directory.GetFiles(dateDir, "Environment_*").SelectMany(File.ReadAllLines).ToArray() : new string[0];
				// Three lines means the header plus at least two readings at the 200 ms push
				// interval, within 4 s.
				Assert.True(WaitFor(() => envLines().Length >= 3, 4000), "environment log has " + envLines().Length + " lines");
				Assert.Equal("Time,TemperatureAir,TemperatureHead", envLines()[0]);
				string[] fields = envLines()[1].Split(',');
				// Fields 1 and 2 are the air and head temperatures named in the header; head minus
				// air must be 3.5 within 0.01, parsed with the invariant culture.
				Assert.InRange(double.Parse(fields[2], System.Globalization.CultureInfo.InvariantCulture)
					- double.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture), 3.49, 3.51);
			}
			finally
			{
				saved.SaveToReg();
			}

			string textDir = Path.Combine(_dir, "lr");
			Directory.CreateDirectory(textDir);
			string text = RunWithLogDir(textDir, runner =>
			{
				// The pushes start 1 s later, giving the other domain's session time to connect.
				// The third push names a path leading out of textDir (_dir/lr), which would
				// resolve to _dir/escaped.log; the final assertion checks that no file appears
				// there.
				Timer push = new Timer(delegate
				{
					_server.PushText("device.log", "line 1\n", true);
					_server.PushText("device.log", "line 2\n", true);
					_server.PushText("../escaped.log", "outside\n", false);
				}, null, 1000, Timeout.Infinite);
				return runner.Run(_server.Port, textDir, _dir + Path.DirectorySeparatorChar, 4000);
			});
			Assert.Equal("line 1\nline 2\n", text);
			Assert.False(File.Exists(Path.Combine(_dir, "escaped.log")));
		}

		[Fact]
		public void FullDiskDownloadsTheInstrumentLogs()
		{
			// The FTP server holds two files under /log, and the session is set to auto-transfer
			// them to local and delete the remote copies.
			using (Ralronix.Tests.FileTransfer.FtpServer ftp = new Ralronix.Tests.FileTransfer.FtpServer())
			{
				ftp.Put("/log/run1.log", System.Text.Encoding.ASCII.GetBytes("first run\n"));
				ftp.Put("/log/run2.log", System.Text.Encoding.ASCII.GetBytes("second run\n"));
				string local = Path.Combine(_dir, "downloaded");
				_session.Prefs.AutoTransferEnabled = true;
				_session.Prefs.AutoTransferRemoteDirectory = "/log";
				_session.Prefs.AutoTransferLocalDirectory = local;
				_session.Prefs.DeleteRemoteFilesDuringAutoTransfer = true;
				_session.Prefs.FTPDefaultUser = Ralronix.Tests.FileTransfer.FtpServer.User;
				_session.Prefs.FTPDefaultPwd = Ralronix.Tests.FileTransfer.FtpServer.Password;
				_session.Prefs.FTPPort = ftp.Port;
				ManualResetEvent done = new ManualResetEvent(false);
				_session.OnAutomaticLogDownloadProgress += (s, e) => { if (e.State == Ralronix.CLR.FileTransfer.LRCabProgressEventState.Done) done.Set(); };

				_server.EnvironmentPushInterval = 0;
				_server.Start();
				Assert.Null(Connect(new IPEndPoint(IPAddress.Loopback, _server.Port), 5000).Error);
				// The disk-full push starts the automatic download, and the Done progress state
				// ends the wait.
				_server.PushDiskFull();

				Assert.True(done.WaitOne(10000), "the download did not end");
				Assert.Equal("first run\n", File.ReadAllText(Path.Combine(local, "run1.log")));
				Assert.Equal("second run\n", File.ReadAllText(Path.Combine(local, "run2.log")));
				// Deleting remote files during transfer must leave the server's /log folder empty.
				Assert.Empty(Directory.GetFiles(ftp.Local("/log")));
			}
		}
	}
}
