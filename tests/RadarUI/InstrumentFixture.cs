using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Ralronix.CLR.MathLibCS;
using Ralronix.Stubs.Instrument;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Ralronix.Tests.RadarUI
{
    /// <summary>The instrument stand-in on 127.0.0.1 and a free port, for one test.</summary>
    internal class InstrumentFixture : IDisposable
    {
        public readonly InstrumentServer Server = new InstrumentServer(0);

        public InstrumentFixture()
        {
            Server.EnvironmentPushInterval = 0;
            Server.Start();
        }

        public string HostPort
        {
            get { return "127.0.0.1:" + Server.Port; }
        }

        public AsiPoint3D FirstBallCentre
        {
            get
            {
                V3 c = Server.Instrument.Scene.Balls[0].Center;
                return new AsiPoint3D(c.X, c.Y, c.Z);
            }
        }

        public void Dispose()
        {
            Server.Stop();
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> until, int nTimeoutMS = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(nTimeoutMS);
            while (!until())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }

    /// <summary>
    /// One thread for every window of these tests: Mono's Windows Forms serves each window on the
    /// thread that created the first, and xunit runs tests on whichever thread is free.
    /// </summary>
    internal static class UiThread
    {
        private static readonly BlockingCollection<System.Action> s_queue = StartThread();

        private static BlockingCollection<System.Action> StartThread()
        {
            BlockingCollection<System.Action> queue = new BlockingCollection<System.Action>();
            Thread thread = new Thread(delegate() { foreach (System.Action a in queue.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        /// <summary>Runs the test body on the UI thread and rethrows what it throws.</summary>
        public static void Run(System.Action body)
        {
            ExceptionDispatchInfo error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            s_queue.Add(delegate()
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
                done.Set();
            });
            done.WaitOne();
            if (error != null)
                error.Throw();
        }
    }

    /// <summary>Runs the tests of a class in the order of their names.</summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }
}
