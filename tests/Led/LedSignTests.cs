/*
 * Tests LED sign control against a LedSignServer listening on a free loopback port. LedManager
 * creates and leases LedDisplays, and the tests check that line fields, time, tones, address and
 * speaker setting reach the server's LedSign. Other tests cover lease limits, line capacity,
 * losing and recovering the link, a serial link over a socat pseudo-terminal pair, the command
 * MessageQueue and AlphaProtocol framing and labels. Each test gets its own server and manager,
 * and Dispose removes every registered resource before disposing the server.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Led;
using LedConnections;
using LedControls;
using LedInternal;
using LedSignStandIn;
using Xunit;

namespace Obratec.Tests.Led
{
	/// <summary>
	/// LED signs: LedManager leases LedDisplays that write to the sign stand-in.
	/// </summary>
	public class LedSignTests : IDisposable
	{
		private LedSignServer server;
		private int port;
		private LedManager manager = new LedManager();

		public LedSignTests()
		{
			server = new LedSignServer(new LedSign(1));
			// Listen(0) returns the bound port, which Lease gives to every network connection.
			port = server.Listen(0);
		}

		public void Dispose()
		{
			// Removing a name disconnects its display, even while it is leased, as the first test
			// shows.
			foreach (string name in manager.AvailableResources())
				manager.Remove(name);
			server.Dispose();
		}

		private LedDisplay Lease(string name, int address)
		{
			manager.Create(name, address, "localhost", new LedNetworkConnection("127.0.0.1", port));
			return manager.Lease(name);
		}

		/// <summary>
		/// Waits for the sign to reach the state; each read of the firmware lets the commands
		/// queued before it go out.
		/// </summary>
		private static void WaitFor(LedDisplay display, Func<bool> state)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// The loop ends when the state holds, after 3 s, or when FirmWare reads negative; the
			// final assert re-checks the state whichever condition ended it.
			while (display.FirmWare >= 0 && !state() && watch.ElapsedMilliseconds < 3000)
				Thread.Sleep(20);
			Assert.True(state());
		}

		[Fact]
		public void NetworkSign_ShowsTheLinesFieldsTimeAndToneSent()
		{
			LedDisplay display = Lease("Hall", 1);
			Assert.True(display.ConnectedToHardware);
			display.GetLine(0).Add(new LedString("Station 4"));
			// The blank of 2 before "Drill" shows on the sign as two leading spaces.
			display.GetLine(1).Add(new LedBlank(2));
			display.GetLine(1).Add(new LedString("Drill"));
			LedTime time = new LedTime();
			time.Hour = 7;
			time.Minutes = 5;
			// Hours12 is reported by the sign as format 12, and 7:05 as "07:05".
			time.Format = LedTimeFormat.Hours12;
			display.GetLine(1).Add(time);
			LedSpeakerTone tone = new LedSpeakerTone();
			tone.Tone = LedTones.Programmable;
			// 0x40 is 64, which appears in the sign's tone text "2 64/3/2" together with duration
			// 3 and 2 repetitions.
			tone.Frecuency = 0x40;
			tone.Duration = 3;
			tone.Repetitions = 2;
			display.GetLine(0).Add(tone);

			LedSign sign = server.Sign;
			// The wait is on the tone, the last item added.
			WaitFor(display, () => sign.Tones.Length == 1);
			Assert.Equal(new string[] { "Station 4", "  Drill" }, sign.Lines);
			Assert.Equal("07:05", sign.Time);
			Assert.Equal(12, sign.TimeFormat);
			Assert.Equal("2 64/3/2", sign.Tones[0].ToString());
			Assert.Equal(4, display.FirmWare);
			Assert.Equal(new DateTime(2005, 3, 1), display.ReleaseDate);
			Assert.True(display.Scan());

			manager.Remove("Hall");
			Assert.False(display.ConnectedToHardware);
		}

		[Fact]
		public void Lease_RefusesUnknownNamesAndASecondUserOfAnUnsharedSign()
		{
			Assert.Empty(manager.AvailableResources());
			Assert.Null(manager.Lease("Nowhere"));
			LedDisplay display = Lease("Hall", 1);
			Assert.True(manager.IsAvailable("Hall"));
			// A second lease under the default user limit returns null; once MaxUsers is 2, the
			// same display is handed out again.
			Assert.Null(manager.Lease("Hall"));
			display.MaxUsers = 2;
			Assert.Same(display, manager.Lease("Hall"));
			Assert.Equal(2, display.UserCount);
			display.Release();
			display.Release();
			// Releasing both users disconnects the display, but the name stays registered until
			// Remove.
			Assert.False(display.ConnectedToHardware);
			manager.Remove("Hall");
			Assert.False(manager.IsAvailable("Hall"));
		}

		[Fact]
		public void EditedText_LongerThanBefore_IsShownWhole()
		{
			LedDisplay display = Lease("Hall", 1);
			LedString text = new LedString("Go");
			display.GetLine(0).Add(text);
			WaitFor(display, () => server.Sign.Lines.Length > 0 && server.Sign.Lines[0] == "Go");
			text.Text = "Wait here";
			// The sign must show the whole new text, not text cut to the old length of 2.
			WaitFor(display, () => server.Sign.Lines[0] == "Wait here");
		}

		[Fact]
		public void Line_RefusesWhatIsNoFieldOrDoesNotFit()
		{
			LedDisplay display = Lease("Hall", 1);
			// With LineLength 8, the 6 characters of "Six ch" fit. "abc" would make 9, so it is
			// refused with -1, and a blank of 3 throws on insert. A blank of 2 makes exactly 8 and
			// returns its index, 1. Add also returns -1 for anything that is not a field.
			display.LineLength = 8;
			LedLine line = display.GetLine(0);
			Assert.Equal(-1, line.Add("text"));
			Assert.Equal(0, line.Add(new LedString("Six ch")));
			Assert.Equal(-1, line.Add(new LedString("abc")));
			Assert.Throws<ArgumentException>(() => line.Insert(0, new LedBlank(3)));
			Assert.Equal(1, line.Add(new LedBlank(2)));
		}

		[Fact]
		public void NewAddress_MovesTheSignAndLaterWritesFollow()
		{
			LedDisplay display = Lease("Hall", 1);
			// Readdressing moves the sign itself, so later writes still reach it and it reports
			// 0x1F.
			display.Address = 0x1F;
			display.GetLine(0).Add(new LedString("Moved"));
			WaitFor(display, () => server.Sign.Lines.Length > 0 && server.Sign.Lines[0] == "Moved");
			Assert.Equal(0x1F, server.Sign.Address);
		}

		[Fact]
		public void SpeakerOff_SilencesTones()
		{
			LedDisplay display = Lease("Hall", 1);
			display.Speaker = false;
			LedSpeakerTone tone = new LedSpeakerTone();
			tone.Tone = LedTones.Beep;
			display.GetLine(0).Add(tone);
			// With the speaker off, the beep is never recorded; the wait is on the sign's speaker
			// flag instead.
			WaitFor(display, () => !server.Sign.Speaker);
			Assert.Empty(server.Sign.Tones);
		}

		[Fact]
		public void LostLink_IsRecoveredAndTheSignWrittenAgain()
		{
			LedDisplay display = Lease("Hall", 1);
			LedNetworkConnection connection = (LedNetworkConnection)display.LedConnection;
			// A 200 ms reading timeout makes the loss show up quickly.
			connection.NetworkConnectionSettings.ReadingTimeOut = 200;
			display.GetLine(0).Add(new LedString("Back"));
			WaitFor(display, () => server.Sign.Lines.Length > 0);
			ArrayList events = ArrayList.Synchronized(new ArrayList());
			// Subscribing after the first write means only the loss and the recovery are recorded.
			connection.ConnectionChanged += delegate(ILedConnection sender, LedConnEventArgs args) { events.Add(args.EventType); };

			server.Dispose();
			// The new server does not listen yet, so refreshes fail until it does.
			server = new LedSignServer(new LedSign(1));
			display.Refresh();
			Stopwatch watch = Stopwatch.StartNew();
			while (!connection.Recovering && watch.ElapsedMilliseconds < 3000)
			{
				// Refreshing keeps sending, which lets the connection notice the loss and start
				// recovering.
				display.Refresh();
				Thread.Sleep(50);
			}
			Assert.False(display.ConnectedToHardware);
			// Listening again on the old port lets the recovery reconnect.
			server.Listen(port);

			WaitFor(display, () => events.Contains("Recovered") && server.Sign.Lines.Length > 0 && server.Sign.Lines[0] == "Back");
			// Exactly one Lost event, then one Recovered event.
			Assert.Equal(new object[] { "Lost", "Recovered" }, events.ToArray());
			Assert.True(display.ConnectedToHardware);
		}

		[Fact]
		public void SerialSign_WritesThroughAPseudoTerminalOrReportsWhyNot()
		{
			string directory = Path.Combine(Path.GetTempPath(), "led-pty-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			string portA = Path.Combine(directory, "ttyA"), portB = Path.Combine(directory, "ttyB");
			Process socat = null;
			try
			{
				// socat links two pseudo-terminals at portA and portB; up to 50 × 20 ms = 1 s is
				// allowed for both links to appear.
				socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + portA + " pty,raw,echo=0,link=" + portB) { UseShellExecute = false });
				for (int i = 0; i < 50 && !(File.Exists(portA) && File.Exists(portB)); i++)
					Thread.Sleep(20);
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// No socat: the port named does not exist.
			}
			try
			{
				LedSerialConnection connection = new LedSerialConnection();
				connection.LineSettings.port = portA;
				// The server serves the other end only if it exists; without socat, the connection
				// tries a path that does not exist.
				if (File.Exists(portB))
					server.Serve(portB);
				manager.Create("Serial", 1, "localhost", connection);
				LedDisplay display = manager.Lease("Serial");
				Assert.Equal(LedDisplay.ConnectMode.Serial, display.ConnectionMode);
				// If the port fails to open, the connection must report a non-empty Error and
				// firmware 0, and the test ends there.
				if (!display.ConnectedToHardware)
				{
					// Mono's serial port cannot open a pseudo-terminal (it sets modem lines).
					Assert.NotEqual("", connection.Error);
					Assert.Equal(0, display.FirmWare);
					return;
				}
				display.GetLine(0).Add(new LedString("Serial"));
				WaitFor(display, () => server.Sign.Lines.Length > 0 && server.Sign.Lines[0] == "Serial");
			}
			finally
			{
				if (socat != null && !socat.HasExited)
					socat.Kill();
				Directory.Delete(directory, true);
			}
		}

		[Fact]
		public void LineFrame_QueueRunsEachCommandOnceInOrderAndTextFramesCanBeRemoved()
		{
			// commands added while others run wait their turn
			ArrayList ran = ArrayList.Synchronized(new ArrayList());
			MessageQueue queue = new MessageQueue(delegate(LedCommand command)
			{
				// "last" runs for 200 ms so that the Dispose below lands while it is running; the
				// others take 2 ms each.
				Thread.Sleep(command.Command == "last" ? 200 : 2);
				ran.Add(command.Command);
			});
			string[] sent = new string[40];
			for (int i = 0; i < sent.Length; i++)
			{
				sent[i] = i.ToString();
				queue.Add(new LedCommand(sent[i], null, null));
				// Adds are staggered by 0–2 ms so they interleave with the worker.
				Thread.Sleep(i % 3);
			}
			Stopwatch watch = Stopwatch.StartNew();
			while (ran.Count < sent.Length && watch.ElapsedMilliseconds < 3000)
				Thread.Sleep(20);
			// All 40 commands ran once each, in the order they were added.
			Assert.Equal(sent, ran.ToArray(typeof(string)));
			Assert.False(queue.Stopped);

			// disposed while a command runs, the queue's worker ends after it
			queue.Add(new LedCommand("last", null, null));
			Thread.Sleep(50);
			// Dispose is called about 50 ms into the 200 ms run of "last"; 300 ms later that
			// command has finished and nothing is left queued.
			queue.Dispose();
			Thread.Sleep(300);
			Assert.Equal("last", ran[ran.Count - 1]);
			Assert.Equal(0, queue.Count);

			// a line frame's text frames can be taken out
			LedDisplay display = Lease("Hall", 1);
			LineFrame frames = LedSinksFactory.CreateLineFrame(display);
			LedLine line = display.GetLine(0);
			// ConnectLine takes the line by ref; removing index 0 leaves no frames.
			frames.ConnectLine(ref line);
			frames.RemoveAt(0);
			Assert.Equal(0, frames.Count);
		}

		[Fact]
		public void AlphaProtocol_FramesAnswersAndLabelPool()
		{
			AlphaProtocol protocol = new AlphaProtocol(0x1F);
			ArrayList frame = protocol.Frame("WriteString", 0xF6, AlphaProtocol.Bytes("Hi"));
			Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 1, (byte)'Z', (byte)'1', (byte)'F', 2, (byte)'G', 0xF6, (byte)'H', (byte)'i', 4 }, frame.ToArray(typeof(byte)));
			Assert.Equal((byte)'c', protocol.Code(LedDisplayMode.Flash));
			// An unknown code name throws ArgumentException.
			Assert.Throws<ArgumentException>(() => protocol.Code("NoSuchCode"));

			ArrayList answer = new ArrayList(new byte[] { 0, 1, (byte)'0', (byte)'1', (byte)'F', 2, (byte)'E', 0x2A, (byte)'4', 3, 4 });
			Assert.Equal("4", protocol.Decode(answer));
			Assert.Equal("", protocol.Decode(new ArrayList()));

			byte[] labels = new byte[4];
			for (int i = 0; i < 4; i++)
				labels[i] = protocol.GetFreeLabel();
			// Labels are handed out from 0xF6 upward; after four, GetFreeLabel returns 0xFF, and a
			// freed label is handed out again next.
			Assert.Equal(new byte[] { 0xF6, 0xF7, 0xF8, 0xF9 }, labels);
			Assert.Equal(0xFF, protocol.GetFreeLabel());
			protocol.FreeLabel(0xF8);
			Assert.Equal(0xF8, protocol.GetFreeLabel());
		}
	}
}
