/*
 * Exercises the core library through its public surface: TCP messages and their framing between
 * TcpServer and TcpConnection, UDP discovery with a validation callback, StreamMessage reassembly,
 * an XML configuration section that is loaded and saved, geometric fits and transforms, unit
 * conversion and logging. StationSettings and StationConfiguration give the configuration test a
 * section type it can declare in a config file. The socket tests bind to loopback on port 0 and
 * read back the port in use. They wait on events or on fixed sleeps for delivery on other threads.
 * The unit and log tests set static state: UnitManager's units and the log4net configuration. That
 * state stays set after those tests end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net.Appender;
using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;
using Ralronix.Core.Configuration;
using Ralronix.Core.Math;
using Ralronix.Core.Util;
using Xunit;

namespace Ralronix.Tests.Base
{
    /// <summary>
    /// A configuration section's content, as an application would declare it.
    /// </summary>
    public class StationSettings : ConfigurationContainer
    {
        /// <summary>
        /// These defaults are what a field keeps when the file gives a value that cannot be parsed.
        /// The configuration test relies on Retries staying 3 when the file says "three".
        /// </summary>
        public string Name = "default";
        public double Gain = 1.5;
        public int Retries = 3;
        /// <summary>
        /// The test reads this from the file as "1,2.5,-3" and expects the same text written back
        /// after a save.
        /// </summary>
        public Coordinate Origin = new Coordinate(0, 0, 0);
    }

    public class StationConfiguration : Ralronix.Core.Configuration.ConfigurationManager
    {
        /// <summary>
        /// Assigned only in OnOpenConfiguration, so it is null until that runs.
        /// </summary>
        public ConfigurationSection<StationSettings> Section;

        protected override void OnOpenConfiguration()
        {
            // "station" must match the section name that the file declares under configSections,
            // as the configuration test writes it.
            Section = GetSection<ConfigurationSection<StationSettings>>("station");
        }

        /// <summary>
        /// Left empty. The test's changed values still reach the file on Save, which is what it
        /// checks.
        /// </summary>
        protected override void OnSaveConfiguration()
        {
        }
    }

    /// <summary>
    /// The core library (010) as a caller uses it.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void TcpMessageRoundTrip()
        {
            // Port 0 lets the system pick a port; the client connects to server.LocalEndPoint,
            // which carries the port actually bound.
            using (TcpServer server = new TcpServer(IPAddress.Loopback, 0))
            using (TcpConnection client = new TcpConnection())
            {
                // the server answers each message with type + 1 and the text upper-cased
                server.MessageReceivedEvent += delegate(TcpServer s, uint id, StreamMessage msg)
                {
                    // DeserializeString advances idx past what it read. It starts at 0 because the
                    // string is the whole payload.
                    int idx = 0;
                    string text = ObjectSerializer.DeserializeString(msg.DataAsArray(), ref idx);
                    // The reply goes back on the connection id that sent the message, so type 7
                    // with "hello" returns as type 8 with "HELLO".
                    s.Send(id, new StreamMessage((ushort)(msg.Type + 1), ObjectSerializer.Serialize(text.ToUpperInvariant())));
                };
                server.Start();

                StreamMessage reply = null;
                // reply is written on the receiving thread. Set and WaitOne order that write
                // before the asserts read it.
                ManualResetEvent received = new ManualResetEvent(false);
                client.MessageReceivedEvent += delegate(TcpConnection c, StreamMessage m) { reply = m; received.Set(); };
                client.Connect(server.LocalEndPoint);
                client.Send(new StreamMessage(7, ObjectSerializer.Serialize("hello")));

                // The 5 second bound makes a lost reply fail the test instead of hanging it.
                Assert.True(received.WaitOne(5000));
                Assert.Equal(8, reply.Type);
                int index = 0;
                Assert.Equal("HELLO", ObjectSerializer.DeserializeString(reply.DataAsArray(), ref index));
                server.Stop();
            }
        }

        [Fact]
        public void TcpFrameSplitAcrossReadsArrivesWhole()
        {
            // the first write ends part way into the second frame; the rest follows later
            byte[] bytes = new byte[22], head = new byte[16], tail = new byte[6];
            // Each message with 5 data bytes is 11 bytes long, so the two fill 22 bytes, the
            // second starting at offset 11. head takes bytes 0 to 15: the first message and 5
            // bytes of the second. tail takes the last 6.
            new StreamMessage(3, new byte[] { 1, 2, 3, 4, 5 }).BufferAsArray().CopyTo(bytes, 0);
            new StreamMessage(4, new byte[] { 6, 7, 8, 9, 10 }).BufferAsArray().CopyTo(bytes, 11);
            Array.Copy(bytes, head, 16);
            Array.Copy(bytes, 16, tail, 0, 6);
            using (TcpServer server = new TcpServer(IPAddress.Loopback, 0))
            using (TcpConnection client = new TcpConnection())
            using (Socket raw = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                List<StreamMessage> atServer = new List<StreamMessage>(), atClient = new List<StreamMessage>();
                server.MessageReceivedEvent += delegate(TcpServer s, uint id, StreamMessage m) { atServer.Add(m); };
                client.MessageReceivedEvent += delegate(TcpConnection c, StreamMessage m) { atClient.Add(m); };
                server.Start();
                client.Connect(server.LocalEndPoint);
                // The pause lets the server register the TcpConnection before its ids are read.
                // Because raw connects only afterwards, index 0 is that client.
                Thread.Sleep(300);
                uint clientId = server.GetConnectedClientsIds()[0];
                raw.Connect(server.LocalEndPoint);
                Thread.Sleep(300);
                // The same split bytes go to the server from raw and to the client from the
                // server, so both receiving ends see a frame cut across two reads.
                raw.Send(head);
                server.Send(clientId, head);
                Thread.Sleep(300);
                raw.Send(tail);
                server.Send(clientId, tail);
                Thread.Sleep(500);

                // Each side must report exactly two messages, and the second must carry its 5 data
                // bytes intact despite the split.
                foreach (List<StreamMessage> got in new[] { atServer, atClient })
                {
                    Assert.Equal(2, got.Count);
                    Assert.Equal(new byte[] { 6, 7, 8, 9, 10 }, got[1].DataAsArray());
                }
                server.Stop();
            }
        }

        /// <summary>
        /// Binds port 0 to learn a port that is free now, then closes the socket on dispose so the
        /// discovery server can bind that port.
        /// </summary>
        private static int FreeUdpPort()
        {
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void DiscoveryFindsTheServerAndHonoursValidation()
        {
            // a unicast "group" on this machine: the discovery socket is plain UDP
            IPEndPoint group = new IPEndPoint(IPAddress.Loopback, FreeUdpPort());
            using (AutoDiscoverTcpServer server = new AutoDiscoverTcpServer(group, IPAddress.Loopback, 0))
            {
                // Only requests whose first byte is 42 are accepted; all others get no answer.
                server.RegisterClientValidationMethod(delegate(IPEndPoint client, byte[] request) { return request[0] == 42; });
                server.Start();

                List<IPEndPoint> found = new List<IPEndPoint>();
                ManualResetEvent done = new ManualResetEvent(false);
                // The lock guards found against reports arriving on another thread; done is set by
                // the first report.
                ServerInformationDelegate report = delegate(string host, IPEndPoint ep) { lock (found) found.Add(ep); done.Set(); };

                // the default key (1) is refused by the validation method
                TcpConnection.FindServers(new IPEndPoint[] { group }, report, 300, 1);
                // Waiting 800 ms, longer than the 300 ms search, means no answer came back to the
                // refused key.
                Assert.False(done.WaitOne(800));

                TcpConnection.FindServers(new IPEndPoint[] { group }, report, new byte[] { 42 }, 3000, 1);
                Assert.True(done.WaitOne(5000));
                // The answer carries the server's TCP port (LocalPort), not the UDP discovery port
                // the request went to.
                Assert.Equal(server.LocalPort, found[0].Port);
                Assert.Equal(IPAddress.Loopback, found[0].Address);
                server.Stop();
            }
        }

        [Fact]
        public void MessageReassemblesFromPiecesAndRejectsShortSize()
        {
            byte[] whole = new StreamMessage(3, new byte[] { 1, 2, 3, 4, 5 }).BufferAsArray();
            // The first four bytes hold the total length, 11, which is 5 data bytes plus 6 more.
            Assert.Equal(11u, BitConverter.ToUInt32(whole, 0));

            StreamMessage msg = new StreamMessage();
            int used = 0;
            // The 11 bytes arrive as pieces of 2, 2, 2, 2, 2 and 1; Math.Min trims the last piece.
            for (int i = 0; i < whole.Length; i += 2)
            {
                byte[] piece = new byte[Math.Min(2, whole.Length - i)];
                Array.Copy(whole, i, piece, 0, piece.Length);
                // Append returns how many bytes it took. A sum of exactly 11 shows no byte was
                // dropped or counted twice.
                used += msg.Append(piece);
            }
            Assert.True(msg.Completed);
            Assert.Equal(whole.Length, used);
            Assert.Equal(3, msg.Type);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, msg.DataAsArray());

            // A declared size of 5 is smaller than even the 6 non-data bytes of the message above,
            // and Append throws InvalidDataException for it.
            Assert.Throws<InvalidDataException>(() => new StreamMessage().Append(new byte[] { 5, 0, 0, 0, 1, 0 }));
        }

        [Fact]
        public void ConfigurationLoadsFromFileAndSavesChanges()
        {
            // A fresh directory per run keeps runs from sharing a file; the finally block removes
            // it even when an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "base-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "station.config");
            // The assembly-qualified name lets the configuration system load the generic section
            // type named in the file.
            string sectionType = typeof(ConfigurationSection<StationSettings>).AssemblyQualifiedName;
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <configSections>\n" +
                "    <section name=\"station\" type=\"" + sectionType + "\" />\n  </configSections>\n" +
                "  <station Name=\"fromfile\" Gain=\"2.25\" Retries=\"three\" Origin=\"1,2.5,-3\" />\n</configuration>\n");
            try
            {
                using (StationConfiguration config = new StationConfiguration())
                {
                    config.Open(file);
                    StationSettings s = config.Section.Value;
                    Assert.Equal("fromfile", s.Name);
                    Assert.Equal(2.25, s.Gain);
                    Assert.Equal(3, s.Retries);         // not a number in the file: keeps its default
                    Assert.Equal(2.5, s.Origin.Y);

                    s.Gain = 0.125;
                    s.Retries = 9;
                    // Save writes the changed Gain and Retries back into the same file.
                    config.Save();
                }
                string text = File.ReadAllText(file);
                Assert.Contains("Gain=\"0.125\"", text);
                Assert.Contains("Origin=\"1,2.5,-3\"", text);

                // forget the values in memory, then load them back from the file
                ConfigurationSection<StationSettings> cleared = new ConfigurationSection<StationSettings>();
                // A separate section instance is zeroed. The reopened configuration still reads
                // 0.125 and 9, which shows its values come from the file and not from other
                // instances.
                cleared.Value.Gain = 0;
                cleared.Value.Retries = 0;
                using (StationConfiguration config = new StationConfiguration())
                {
                    config.Open(file);
                    Assert.Equal(0.125, config.Section.Value.Gain);
                    Assert.Equal(9, config.Section.Value.Retries);
                    Assert.Equal("fromfile", config.Section.Value.Name);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BestFitTransformFromMatchingPoints()
        {
            // the points to transform are the reference points rotated 30 degrees about z and moved
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            ArrayList refPts = new ArrayList();
            ArrayList transPts = new ArrayList();
            double[,] p = { { 0, 0, 0 }, { 100, 0, 0 }, { 0, 50, 0 }, { 0, 0, 80 }, { 30, 40, 50 } };
            for (int i = 0; i < 5; i++)
            {
                refPts.Add(new Coordinate(p[i, 0], p[i, 1], p[i, 2]));
                // Each point is turned 30 degrees about z and then moved by (5, -7, 2). For
                // example, (100, 0, 0) becomes (91.60, 43, 2), since cos 30° × 100 = 86.60.
                transPts.Add(new Coordinate(c * p[i, 0] - s * p[i, 1] + 5, s * p[i, 0] + c * p[i, 1] - 7, p[i, 2] + 2));
            }
            Transformation3D t = new Transformation3D();
            // The fit gives a transform from the moved points back to the reference points, as the
            // loop below checks point by point.
            Assert.Equal(Transformation3D.FitState.Success, t.BestFit(refPts, transPts));
            for (int i = 0; i < 5; i++)
            {
                Coordinate back = t.Transform((Coordinate)transPts[i]);
                Assert.True((back - (Coordinate)refPts[i]).Magnitude < 1e-9);
            }

            // the inverse maps them the other way; a singular matrix is refused
            Transformation3D inv = new Transformation3D(t);
            // Inverse returns 0 when it succeeds. The inverted copy then maps reference points
            // onto the moved ones.
            Assert.Equal(0, inv.Inverse());
            Assert.True((inv.Transform((Coordinate)refPts[4]) - (Coordinate)transPts[4]).Magnitude < 1e-9);
            // The second row is twice the first, so the determinant is 0 and Inverse returns -1.
            Assert.Equal(-1, new Matrix(2, new double[,] { { 1, 2 }, { 2, 4 } }).Inverse());
        }

        [Fact]
        public void RotationFromEulerAppliedToVector()
        {
            Transformation3D t = new Transformation3D();
            // With all angles zero the vector must come back exactly, since this compare has no
            // tolerance.
            t.RotationFromEuler(0, 0, 0);
            Vector3D v = t.Transform(new Vector3D(0, 1, 0));
            Assert.Equal(new[] { 0.0, 1.0, 0.0 }, new[] { v.I, v.J, v.K });

            // 30 degrees about z turns the y axis toward -x
            t.RotationFromEuler(0, 0, Math.PI / 6);
            v = t.Transform(new Vector3D(0, 1, 0));
            // Turning (0, 1, 0) by +30° about z gives (-sin 30°, cos 30°, 0) = (-0.5, 0.866, 0).
            Assert.Equal(-0.5, v.I, 12);
            Assert.Equal(Math.Cos(Math.PI / 6), v.J, 12);
            Assert.Equal(0.0, v.K, 12);

            // the angles are read back, also with no turn about y
            t.RotationFromEuler(0.3, 0, 0.2);
            Vector3D euler = t.EulerFromRotation();
            // Rounding to 12 places absorbs floating-point error in reading the angles back.
            Assert.Equal(new[] { 0.3, 0.0, 0.2 }, new[] { Math.Round(euler.I, 12), Math.Round(euler.J, 12), Math.Round(euler.K, 12) });

            // the rotation from x to z takes x to z
            t.RotationFromVectors(new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));
            v = t.Transform(new Vector3D(1, 0, 0));
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, new[] { Math.Round(v.I, 12), Math.Round(v.J, 12), Math.Round(v.K, 12) });
        }

        [Fact]
        public void LineFitRunsAlongThePointsAndMovesWithItsTransform()
        {
            // four points 2 apart along (0.6, 0, 0.8) from (1, 2, 3), and two points along z
            ArrayList pts = new ArrayList();
            // The points are (1,2,3), (2.2,2,4.6), (3.4,2,6.2) and (4.6,2,7.8). Each step (1.2, 0,
            // 1.6) has length 2 along (0.6, 0, 0.8).
            for (int i = 0; i < 4; i++)
                pts.Add(new Coordinate(1 + 1.2 * i, 2, 3 + 1.6 * i));
            ParametricLine3D line = new ParametricLine3D();
            // The clone is fitted to the first points and line to the second. The check at the end
            // shows fitting line left the clone's direction unchanged.
            ParametricLine3D copy = (ParametricLine3D)line.Clone();
            Assert.Equal(0, copy.FitToPoints(pts));
            Assert.Equal(0.8, copy.Vector.K, 12);
            Assert.True((copy.GetPoint(5.0) - new Coordinate(4, 2, 7)).Magnitude < 1e-9);
            Assert.Null(copy.GetPoint(6.1));

            ArrayList ends = new ArrayList { new Coordinate(5, 5, 0), new Coordinate(5, 5, 4) };
            Assert.Equal(0, line.FitToPoints(ends));
            // The centre is the midpoint of the two points, (5, 5, 2).
            Assert.True((line.Centre - new Coordinate(5, 5, 2)).Magnitude < 1e-12);
            Assert.True((line.GetPoint(-2.0) - new Coordinate(5, 5, 0)).Magnitude < 1e-12);
            Assert.Null(line.GetPoint(2.1));
            Assert.Equal(0.8, copy.Vector.K, 12);

            // a moved line keeps its direction
            line.Transform(new Transformation3D(new Matrix(4, new double[,] { { 1, 0, 0, 10 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } })));
            Assert.True((line.Centre - new Coordinate(15, 5, 2)).Magnitude < 1e-12);
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, new[] { line.Vector.I, line.Vector.J, line.Vector.K });
        }

        [Fact]
        public void RotationsAboutAnAxisAndScaledFrames()
        {
            // a quarter turn about z takes (2,0,1) to (0,2,1)
            Vector3D v = new Vector3D(2, 0, 1);
            // The axis (0,0,3) is not of unit length. The expected (0,2,1) shows that its length
            // does not scale the turn.
            v.RotateAboutVector(new Vector3D(0, 0, 3), Math.PI / 2);
            Assert.Equal(new[] { 0.0, 2.0, 1.0 }, new[] { Math.Round(v.I, 12), Math.Round(v.J, 12), Math.Round(v.K, 12) });

            // a half turn about (2,2,1) read back from its matrix takes x to (-1/9, 8/9, 4/9)
            Quaternion q = new Quaternion();
            q.FromAngleVector(Math.PI, new Vector3D(2, 2, 1));
            Quaternion fromMatrix = new Quaternion();
            // Going through GetMatrix and FromMatrix must keep the rotation. The unit axis is
            // (2,2,1)/3, and 2(n·x)n − x gives (-1/9, 8/9, 4/9).
            fromMatrix.FromMatrix(q.GetMatrix());
            Assert.True((fromMatrix.Transform(new Coordinate(1, 0, 0)) - new Coordinate(-1.0 / 9, 8.0 / 9, 4.0 / 9)).Magnitude < 1e-9);

            // part of a quarter turn about z turns (2,0,0) part of the way and keeps its length
            q.FromAngleVector(Math.PI / 2, new Vector3D(0, 0, 1));
            Coordinate part = q.LerpRotation(0.5, new Coordinate(2, 0, 0));
            // The length stays 2. Positive X and Y put the point strictly between the x and y
            // axes, so it is neither the unturned point nor the full quarter turn.
            Assert.Equal(2.0, part.Magnitude, 12);
            Assert.True(part.X > 0 && part.Y > 0);

            // a scaled frame's inverse takes a point back, and a frame composed with itself
            // moves it as applying the frame twice does
            Coordinate x = new Coordinate(0.7, -1.3, 2.2), y = new Coordinate(0, 0, 0), z = new Coordinate(0, 0, 0);
            FrameTransformation f = new FrameTransformation(1, 2, 3, 0.3, -0.2, 0.7, 2.0);
            FrameTransformation inv = (FrameTransformation)f.Clone();
            inv.InvertTransform();
            // TransformCoord3D takes the point first and writes the result into its second
            // argument; y is filled here and used as input on the next line.
            f.TransformCoord3D(x, y);
            // The inverse takes f(x) back, so z should equal x.
            inv.TransformCoord3D(y, z);
            Assert.True((z - x).Magnitude < 1e-9);
            // z is now f applied twice to x. Composing f with itself and applying it once to x
            // must give the same point in y.
            f.TransformCoord3D(y, z);
            f.TransformFrame(f).TransformCoord3D(x, y);
            Assert.True((y - z).Magnitude < 1e-9);
        }

        [Fact]
        public void SphereFitFindsTheCentreWithBothMethods()
        {
            // 40 points on a 12.7 mm ball at (-400, 100, 4000), on the half facing the instrument
            ArrayList pts = new ArrayList();
            for (int i = 0; i < 40; i++)
            {
                // The polar angle takes five values, 0.2, 0.5, 0.8, 1.1 and 1.4 radians, while the
                // azimuth steps by 2.4 radians. Subtracting the cosine term keeps all points on
                // the side of smaller z.
                double polar = 0.2 + 1.2 * (i % 5) / 4, azimuth = i * 2.4;
                pts.Add(new Coordinate(-400 + 12.7 * Math.Sin(polar) * Math.Cos(azimuth),
                    100 + 12.7 * Math.Sin(polar) * Math.Sin(azimuth), 4000 - 12.7 * Math.Cos(polar)));
            }
            Sphere nominal = new Sphere();
            nominal.Radius = 12.7;
            foreach (Sphere.SphereFitMethod method in new[] { Sphere.SphereFitMethod.SPHERE_MATINV_METHOD, Sphere.SphereFitMethod.SPHERE_MATINV_FIXED_METHOD })
            {
                // Each method fits its own clone, so nominal keeps its origin centre, as the last
                // assert checks.
                Sphere sphere = (Sphere)nominal.Clone();
                Assert.Equal(0, sphere.FitToPointsMethod(pts, method));
                Assert.True((sphere.Centre - new Coordinate(-400, 100, 4000)).Magnitude < 1e-3);
                Assert.Equal(12.7, sphere.Radius, 3);
            }
            Assert.Equal(0.0, nominal.Centre.Magnitude);
        }

        [Fact]
        public void UnitConversion()
        {
            // These static settings stay in force after the test. 50.8 mm divided by 25.4 mm per
            // inch gives 2 inches.
            UnitManager.DefaultUnit = UnitManager.Unit.milimeter;
            UnitManager.TargetUnit = UnitManager.Unit.inch;
            Assert.Equal(2.0, UnitManager.UnitConvert(50.8), 6);

            UnitManager.DefaultUnitAng = UnitManager.UnitAng.radians;
            UnitManager.TargetUnitAng = UnitManager.UnitAng.degree;
            // π radians convert to 180 degrees.
            Assert.Equal(180.0, UnitManager.UnitConvertAng(Math.PI), 9);
        }

        [Fact]
        public void LogLineWrittenUntilTurnedOff()
        {
            MemoryAppender memory = new MemoryAppender();
            // BasicConfigurator sends root logging to the memory appender, whose events are read
            // back below.
            log4net.Config.BasicConfigurator.Configure(memory);
            Log log = new Log("Ralronix.Tests.Base.CoreTests");
            log.Info("station ready");
            // While turned off, the Error call is not recorded. TurnOn comes after it, so exactly
            // one event remains.
            log.TurnOff();
            log.Error("not written");
            log.TurnOn();

            log4net.Core.LoggingEvent[] events = memory.GetEvents();
            Assert.Single(events);
            Assert.Equal("station ready", events[0].RenderedMessage);
            // The logger name is the string passed to the Log constructor.
            Assert.Equal("Ralronix.Tests.Base.CoreTests", events[0].LoggerName);
        }
    }
}
