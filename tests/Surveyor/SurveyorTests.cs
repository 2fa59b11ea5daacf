/*
 * Tests the Surveyor client library against a server object created in a separate AppDomain, so
 * every client call crosses a remoting boundary. The constructor gives each test a new domain and
 * server with one frame named Probe1, and Dispose stops the server and unloads the domain. Connect
 * builds a connected public interface from the server's URI. WaitFor pumps window messages while
 * it polls, because events arrive on other threads and forms need a running message loop. The last
 * two tests exercise the wire formatter and the event-raising helper without any server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Ralronix.Common.Communication;
using Ralronix.Surveyor;
using Ralronix.Surveyor.Configuration;
using Ralronix.Surveyor.Forms;
using Ralronix.Surveyor.ObjectModel;
using Ralronix.Surveyor.Stub;
using Xunit;

namespace Ralronix.Tests.Surveyor
{
    /// <summary>
    /// The Surveyor client (part 011) against the Surveyor stand-in, started in its own
    /// AppDomain (so the client gets remote objects, not the server's) on 127.0.0.1 with ports
    /// the system chooses.
    /// </summary>
    public class SurveyorTests : IDisposable
    {
        readonly AppDomain _domain;
        readonly SurveyorServer _server;

        public SurveyorTests()
        {
            // The new domain copies this domain's setup so it can load the same test and server
            // assemblies.
            _domain = AppDomain.CreateDomain("SurveyorStandIn", null, AppDomain.CurrentDomain.SetupInformation);
            // CreateInstanceAndUnwrap returns a proxy to an object living in the other domain.
            // Both constructor arguments are 0, and the tests read the real addresses back from
            // Uri and DiscoveryPort rather than assuming a port.
            _server = (SurveyorServer)_domain.CreateInstanceAndUnwrap(typeof(SurveyorServer).Assembly.FullName,
                typeof(SurveyorServer).FullName, false, 0, null, new object[] { 0, 0 }, null, null);
            _server.Environment.AddFrame(SurveyorServer.NewFrameConfiguration("Probe1"));
            _server.Start();
        }

        public void Dispose()
        {
            // Stop is called while the proxy can still reach the server; after Unload the proxy no
            // longer works.
            _server.Stop();
            AppDomain.Unload(_domain);
        }

        SurveyorPublicInterface Connect()
        {
            SurveyorPublicInterface surveyor = new SurveyorPublicInterface();
            surveyor.Initialize(_server.Uri.ToString());
            // Initialize has to come first; Connect without it throws InvalidOperationException,
            // as a test below shows.
            surveyor.Connect("any key");
            return surveyor;
        }

        /// <summary>
        /// Polls (pumping window messages) until the condition holds or 5 s pass.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                // DoEvents runs queued window messages, so forms and handlers marshalled to this
                // thread can act while the loop waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void FindServers_ThenConnect_ReachesTheServer_AndConnectedTurnsFalseWhenItStops()
        {
            // Asks only this server's discovery endpoint on loopback, so exactly one answer is
            // expected.
            ServerInformation[] servers = SurveyorPublicInterface.FindServers(2000, 1,
                new[] { new IPEndPoint(IPAddress.Loopback, _server.DiscoveryPort) });

            Assert.Single(servers);
            Assert.Equal(_server.Uri, servers[0].PublicInterfaceUri);
            SurveyorPublicInterface surveyor = new SurveyorPublicInterface();
            surveyor.Initialize(servers[0].PublicInterfaceUri);
            surveyor.Connect("any key");
            Assert.True(surveyor.Connected);
            Assert.Equal(new[] { "Probe1" }, surveyor.Environment.Frames.Select(f => f.GetData().Name));
            Frame frame = surveyor.Environment.GetFrame("Probe1");

            // Stopping the server alone is enough for Connected to read false, with no client call
            // in between.
            _server.Stop();
            Assert.False(surveyor.Connected);
            // subscribing to positions of a server that is gone reports the failure
            Assert.ThrowsAny<Exception>(() => frame.PositionChanged += (s, e) => { });
        }

        [Fact]
        public void ConnectBeforeInitialize_AndEnvironmentBeforeConnect_Throw()
        {
            SurveyorPublicInterface surveyor = new SurveyorPublicInterface();

            // Both guards throw InvalidOperationException before any server is contacted, and the
            // failed Connect leaves Connected false.
            Assert.Throws<InvalidOperationException>(() => surveyor.Connect("any key"));
            Assert.Throws<InvalidOperationException>(() => surveyor.Environment);
            Assert.False(surveyor.Connected);
        }

        [Fact]
        public void EnvironmentProxy_ChangesTheServersState_AndReceivesItsEvents()
        {
            EnvironmentProxy environment = Connect().Environment;
            List<string> events = new List<string>();
            environment.Started += (s, e) => { lock (events) events.Add("Started"); };
            environment.Stopping += (s, e) => { lock (events) events.Add("Stopping"); };
            environment.Stopped += (s, e) => { lock (events) events.Add("Stopped"); };
            environment.TransmittersLockChanged += (s, e) => { lock (events) events.Add("Lock"); };
            int channel = -1;
            // Only the last channel is kept, so a plain int is enough for this handler.
            environment.DigitalIoRaised += (s, e) => channel = e.Channel;

            environment.Start();
            Assert.True(_server.Environment.Running);
            environment.Stop();
            environment.TransmitterCalibrationLocked = true;
            // Raised directly on the server, so the client sees it only through its event channel.
            _server.Environment.RaiseDigitalIo(3, true);

            // Events arrive asynchronously, so the test waits for all four state events and the
            // channel before checking their order. Start gives Started, Stop gives Stopping then
            // Stopped, and setting the lock gives Lock.
            Assert.True(WaitFor(() => events.Count == 4 && channel == 3));
            Assert.Equal(new[] { "Started", "Stopping", "Stopped", "Lock" }, events);
            Assert.False(environment.Running);
            Assert.True(_server.Environment.TransmitterCalibrationLocked);

            // A frame added through the proxy also appears on the server, and an unknown name
            // gives null rather than throwing.
            environment.AddFrame(SurveyorServer.NewFrameConfiguration("Probe2"));
            Assert.Equal("Probe2", environment.GetFrame("Probe2").GetData().Name);
            Assert.NotNull(_server.Environment.GetFrame("Probe2"));
            Assert.Null(environment.GetFrame("NoSuchFrame"));

            environment.SetDetectorNoiseThreshold(7);
            environment.EnableFrame("Probe2", false);
            // Reads the values back through the configuration and the snapshot to check that both
            // setters reached the server.
            Assert.Equal(7, environment.GetConfiguration().DetectorNoiseThreshold);
            Assert.False(environment.GetSnapshot().Frames.Single(f => f.Name == "Probe2").Enabled);
        }

        [Fact]
        public void FrameProxy_ReceivesPositions_ThatFollowTheProbeTipItSets()
        {
            EnvironmentProxy environment = Connect().Environment;
            Frame frame = environment.GetFrame("Probe1");
            List<FrameData> positions = new List<FrameData>();
            // Kept in a variable so the very same handler can be removed, added and removed again
            // below.
            EventHandler<FramePositionChangedEventArgs> handler = (s, e) => { lock (positions) positions.Add(e.Data); };
            environment.Start();

            frame.PositionChanged += handler;
            // At least two positions show that events keep flowing. The first must report tracking
            // at Z -50 before any tip is set.
            Assert.True(WaitFor(() => positions.Count >= 2));
            Assert.True(positions[0].Tracking);
            Assert.Equal(-50.0, positions[0].Z);

            ProbeTip tip = new ProbeTip();
            tip.Name = "Long";
            tip.Z = -120.0;
            frame.AddProbeTip(tip);
            ((IFrame)frame).SetProbeTip("Long");
            // Reads Last under the same lock the handler adds under, since positions arrive on
            // another thread.
            Assert.True(WaitFor(() => { lock (positions) return positions.Last().Z == -120.0; }));
            Assert.Throws<ArgumentException>(() => ((IFrame)frame).SetProbeTip("NoSuchTip"));

            // The last unsubscribe closes the event socket; a new subscriber opens it again.
            frame.PositionChanged -= handler;
            // The first three-tick sleep lets any event already in flight arrive. The count taken
            // after it must not change over three more ticks.
            Thread.Sleep(3 * EnvironmentServer.TickMilliseconds);
            int count = positions.Count;
            Thread.Sleep(3 * EnvironmentServer.TickMilliseconds);
            Assert.Equal(count, positions.Count);
            // Subscribing again must bring new positions, which shows the event channel reopens.
            frame.PositionChanged += handler;
            Assert.True(WaitFor(() => positions.Count > count));
            frame.PositionChanged -= handler;
        }

        [Fact]
        public void FrameProxy_ForwardsOnlyDigitalInputsTurningOff_AndButtonPresses()
        {
            Frame frame = Connect().Environment.GetFrame("Probe1");
            List<int> channels = new List<int>();
            int button = 0;
            frame.DigitalIoFired += (s, e) => { lock (channels) channels.Add(e.Channel); };
            frame.ButtonPressed += (s, e) => button = e.Button;

            FrameServer server = (FrameServer)_server.Environment.GetFrame("Probe1");
            // Channel 1 turns on and channel 2 turns off; only the change to off is expected to
            // reach the client.
            server.FireDigitalIo(1, true);
            server.FireDigitalIo(2, false);
            server.PressButton(5);

            // The button is pressed after both I/O changes, so by the time it arrives, channel 1
            // has had the chance to show up if it were forwarded.
            Assert.True(WaitFor(() => button == 5 && channels.Count > 0));
            Assert.Equal(new[] { 2 }, channels);
        }

        [Fact]
        public void BundleManagerProxy_CollectsSavesAndRemovesReferences_WithEventsOnBothEventKinds()
        {
            EnvironmentProxy environment = Connect().Environment;
            BundleManagerProxy bundle = new BundleManagerProxy(environment.BundleManager, IPAddress.Loopback);
            List<string> events = new List<string>();
            bundle.BundleReferenceCollecting += (s, e) => { lock (events) events.Add("Collecting"); };
            bundle.BundleReferenceCollected += (s, e) => { lock (events) events.Add("Collected"); };
            bundle.BundleCleared += (s, e) => { lock (events) events.Add("Cleared"); };
            bundle.BundleReferenceRemoved += (s, e) => { lock (events) events.Add("Removed " + e.Index); };
            // The COM twin used to subscribe to itself and overflow the stack.
            bundle.BundleReferenceRemovedEvent += e => { lock (events) events.Add("COM removed " + e.Index); };
            environment.Start();

            bundle.StartBundleReferenceCollection();
            Assert.True(bundle.CollectingBundleReference);
            bundle.StopBundleReferenceCollection();
            // A collection with the environment running and Probe1 present yields exactly one
            // reference, from Probe1.
            Assert.Equal("Probe1", bundle.GetBundleReferences().Single().FrameName);
            bundle.Save("Profile1");
            bundle.ClearBundleReferenceCollection();
            Assert.Empty(bundle.GetBundleReferences());
            // Loading the saved profile puts it in the profile list, and the removal below empties
            // the references again.
            bundle.Load("Profile1");
            Assert.Equal(new[] { "Profile1" }, bundle.GetBundleProfiles());
            bundle.RemoveBundleReference("Probe1", 0);

            // Five events: Collecting, Collected and Cleared, then the two removal events, whose
            // order between themselves is not checked.
            Assert.True(WaitFor(() => events.Count == 5));
            Assert.Equal(new[] { "Collecting", "Collected", "Cleared" }, events.Take(3));
            Assert.Contains("Removed 0", events);
            Assert.Contains("COM removed 0", events);
            Assert.Empty(bundle.GetBundleReferences());
        }

        [Fact]
        public void BundleManagerProxy_SetPinCoordinate_ReturnsNullUnlessAPinIsAnOutlier()
        {
            EnvironmentProxy environment = Connect().Environment;
            BundleManagerProxy bundle = new BundleManagerProxy(environment.BundleManager, IPAddress.Loopback);
            environment.AddMonuments(new[] { Monument("T1", 0.0), Monument("T2", 1000.0) });

            // A pin 0.2 off in Z gives no outliers, so null is returned and PinError becomes 0.2,
            // checked to nine decimals.
            Assert.Null(bundle.SetPinCoordinate(Pin("T1", 0.0, 0.2)));
            Assert.Equal(0.2, bundle.PinError, 9);
            // A second pin 5.0 off in Z makes T2 an outlier, so a result naming it is returned.
            BundlePinResult result = bundle.SetPinCoordinate(Pin("T2", 1000.0, 5.0));

            Assert.Equal(new[] { "T2" }, result.Outliers);
            bundle.ClearTransmitterPinning();
            Assert.Equal(0.0, bundle.PinError);
        }

        static MonumentConfiguration Monument(string name, double x)
        {
            MonumentConfiguration monument = new MonumentConfiguration();
            monument.Name = name;
            monument.X = x;
            return monument;
        }

        static BundlePinCoordinate Pin(string name, double x, double z)
        {
            BundlePinCoordinate pin = new BundlePinCoordinate();
            pin.TransmitterName = name;
            pin.X = x;
            pin.Z = z;
            return pin;
        }

        [Fact]
        public void BundleRefineIterations_NeedReferences_AndStopWhenCancelled()
        {
            EnvironmentProxy environment = Connect().Environment;
            BundleManagerProxy bundle = new BundleManagerProxy(environment.BundleManager, IPAddress.Loopback);
            List<int> iterations = new List<int>();
            bundle.BundleIterationChangedEvent += e => { lock (iterations) iterations.Add(e.Result.Iteration); };

            // Refinement refuses to start, returning false, while there are no references. It
            // starts once a collection has run with the environment running.
            Assert.False(bundle.StartBundleRefineIterations());
            environment.Start();
            bundle.StartBundleReferenceCollection();
            bundle.StopBundleReferenceCollection();
            Assert.True(bundle.StartBundleRefineIterations());
            Assert.True(WaitFor(() => iterations.Count >= 2));
            // After cancelling, two iteration periods let a late event land; the count must then
            // hold through three more periods.
            bundle.CancelBundleIterationMonitoring();
            Thread.Sleep(2 * BundleManagerServer.IterationMilliseconds);
            int count = iterations.Count;
            Thread.Sleep(3 * BundleManagerServer.IterationMilliseconds);

            Assert.Equal(count, iterations.Count);
            // Iterations arrive numbered from 1 with none skipped or repeated, so a count of 3
            // means exactly 1, 2, 3.
            Assert.Equal(Enumerable.Range(1, count), iterations);
        }

        [Fact]
        public void SimpleFrameStatusForm_ShowsTracking_AndTheCapturedPoint()
        {
            SurveyorPublicInterface surveyor = Connect();
            surveyor.Environment.Start();

            // Opens the status form for Probe1 in this process, where Application.OpenForms finds
            // it. The form comes out 750 by 39 although 400 by 20 is passed.
            surveyor.OpenSimpleFrameStatusForm("Probe1", 10, 10, 400, 20);
            SimpleFrameStatusForm form = Application.OpenForms.OfType<SimpleFrameStatusForm>().Single();
            Assert.Equal(new System.Drawing.Size(750, 39), form.Size);
            // The Tracking text appears only after a position arrives, so the test waits with
            // messages pumped.
            Assert.True(WaitFor(() => form.Controls.Cast<Control>().Any(c => c.Text == "Tracking")));
            surveyor.IndicatePointCapturedForFrameOnForm("Probe1");
            // Marking a capture changes a control's text with no wait, so the check runs at once.
            Assert.Contains(form.Controls.Cast<Control>(), c => c.Text.StartsWith("Captured: "));

            surveyor.CloseSimpleFrameStatusForm("Probe1");
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ObjectFormatter_ReadsRecordsSplitOverChunks_AndSkipsBadOnesWithoutThrowing()
        {
            ObjectFormatter writer = new ObjectFormatter();
            byte[] bad = { 8, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8 };
            // One good record, a malformed one, then another good record, all in one byte stream.
            byte[] stream = writer.Serialize("first").Concat(bad).Concat(writer.Serialize("second")).ToArray();
            ObjectFormatter reader = new ObjectFormatter();
            List<object> read = new List<object>();

            // Feeding 7-byte chunks splits records across calls. The reader must keep partial data
            // between Deserialize calls and still return both strings in order, skipping the bad
            // record.
            for (int i = 0; i < stream.Length; i += 7)
                read.AddRange(reader.Deserialize(stream.Skip(i).Take(7).ToArray()));
            Assert.Equal(new object[] { "first", "second" }, read);
            // Malformed input gives an empty result instead of throwing, and the same reader still
            // decodes a whole record afterwards.
            Assert.Empty(reader.Deserialize(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 1 }));
            Assert.Equal(new object[] { "first" }, reader.Deserialize(writer.Serialize("first")));
        }

        [Fact]
        public void EventShim_RaiseEvent_CallsEverySubscriber_AndDropsTheOnesThatThrow()
        {
            foreach (bool asynchronous in new[] { false, true })
            {
                int calls = 0;
                EventHandler list = null;
                list += (s, e) => { throw new InvalidOperationException("dead subscriber"); };
                list += (s, e) => Interlocked.Increment(ref calls);

                // The throwing subscriber is dropped from list, which is passed by ref. The
                // counting subscriber runs on both raises, so calls is 2 and one delegate is left
                // in both modes.
                EventShim.RaiseEvent(ref list, this, EventArgs.Empty, asynchronous);
                EventShim.RaiseEvent(ref list, this, EventArgs.Empty, asynchronous);

                Assert.Equal(2, calls);
                Assert.Single(list.GetInvocationList());
            }
        }
    }
}
