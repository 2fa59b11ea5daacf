/*
 * Checks the target catalogue and runs targets through ClrSoftware's command line inside the test
 * process. ClrSoftwareRun loads the ClrSoftware assembly by name and finds its command-line type
 * by reflection. It calls that type's Run method with a host:port followed by the given words, and
 * captures everything written to the console into one string. When no host is given, it starts an
 * instrument server just for that call and stops it afterwards. The ToolingBall test keeps its own
 * server open instead, so it can compare the measured point with the scene's first ball.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Xunit;

namespace Ralronix.Tests.RadarUI
{
    /// <summary>The target catalogue and the plug-in targets, run as ClrSoftware runs them.</summary>
    [Collection("RadarUI forms")]
    public class TargetTests
    {
        [Fact]
        public void CatalogueFindsThePlugInTargetsAndTheEmbeddedHoleTarget()
        {
            ClrController controller = new ClrController();
            string[] names = controller.TargetCatalog.LoadedTargets.Select(d => d.Name).ToArray();

            foreach (string strName in new string[] { "Hole", "ToolingBall", "BackSideToolingBall", "ShortRangeToolingBall",
                "MCM", "FlipTest", "EdgeSearch", "Trihedral", "ExampleP2P", "ExampleVG", "ExampleGPG", "ThruHole", "HolePlane" })
            {
                Assert.Contains(strName, names);
            }
            // Each target is listed once, however often the folder is scanned.
            Assert.Equal(names.Length, names.Distinct().Count());
        }

        [Fact]
        public void ExampleTargetComputesItsOutputFromTheInputAlone()
        {
            int nExit;
            // A null host makes ClrSoftwareRun start its own server; the two words after the
            // target name are the input points.
            string strOut = ClrSoftwareRun(out nExit, null, "ExampleP2P", "1,2,3", "4,5,6");
            Assert.Equal(0, nExit);
            // One vector from the first point of the pair to the second, in user units.
            Assert.Contains("Vector 1.000,2.000,3.000 4.000,5.000,6.000", strOut);
        }

        [Fact]
        public void TargetGivenTheWrongInputGeometryReportsIt()
        {
            int nExit;
            // ThruHole takes vectors (x,y,z,i,j,k), not points.
            string strOut = ClrSoftwareRun(out nExit, null, "ThruHole", "1,2,3");
            // An exit code of 2 comes with the rejection, where a successful run above returns 0.
            Assert.Equal(2, nExit);
            Assert.Contains("input geometry type is invalid", strOut);
        }

        [Fact]
        public void ToolingBallTargetMeasuresTheBallOfTheScene()
        {
            using (InstrumentFixture instrument = new InstrumentFixture())
            {
                // The ball centre is turned into user units first, because the target takes and
                // reports points in user units. Invariant culture keeps the decimal separator a
                // dot in the argument.
                AsiPoint3D ball = DisplayFormat.TheInstance.PointUnitsToUserUnits(instrument.FirstBallCentre);
                int nExit;
                string strOut = ClrSoftwareRun(out nExit, instrument.HostPort, "ToolingBall",
                    String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", ball.X, ball.Y, ball.Z));
                Assert.Equal(0, nExit);
                // Takes the first line starting with "Point ", then the text after its first
                // space, so "Point 1.0,2.0,3.0" gives "1.0", "2.0" and "3.0". Each coordinate must
                // then match to one decimal place.
                string[] xyz = strOut.Split('\n').First(l => l.StartsWith("Point ")).Split(' ')[1].Split(',');
                Assert.Equal(ball.X, Double.Parse(xyz[0], System.Globalization.CultureInfo.InvariantCulture), 1);
                Assert.Equal(ball.Y, Double.Parse(xyz[1], System.Globalization.CultureInfo.InvariantCulture), 1);
                Assert.Equal(ball.Z, Double.Parse(xyz[2], System.Globalization.CultureInfo.InvariantCulture), 1);
            }
        }

        /// <summary>
        /// Runs ClrSoftware's command line in this process: with a null host it connects to an
        /// instrument stand-in that the call starts only for the connection.
        /// </summary>
        internal static string ClrSoftwareRun(out int nExit, string strHostPort, params string[] words)
        {
            InstrumentFixture instrument = strHostPort == null ? new InstrumentFixture() : null;
            TextWriter oldOut = Console.Out, oldErr = Console.Error;
            StringWriter sw = new StringWriter();
            try
            {
                Console.SetOut(sw);
                Console.SetError(sw);
                List<string> args = new List<string>();
                args.Add(strHostPort ?? instrument.HostPort);
                args.AddRange(words);
                // Run is static, so Invoke gets a null target. The string array is wrapped in an
                // object array so it is passed as Run's single argument, and the result is cast to
                // the int exit code.
                nExit = (int)System.Reflection.Assembly.Load("ClrSoftware")
                    .GetType("Ralronix.CLR.UI.ClrSoftware.CommandLine")
                    .GetMethod("Run").Invoke(null, new object[] { args.ToArray() });
            }
            finally
            {
                // The console writers are restored even when Run throws, so later tests write to
                // the real console again.
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                if (instrument != null)
                    instrument.Dispose();
            }
            // Carriage returns are dropped so callers can split on '\n' and match line text
            // whatever line ending the writer used.
            return sw.ToString().Replace("\r", "");
        }
    }
}
