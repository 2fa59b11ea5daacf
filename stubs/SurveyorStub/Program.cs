// Stand-in for the Surveyor positioning server (a .NET remoting server) that part 011's
// SurveyorPublicInterface connects to. Start: mono SurveyorStub.exe [port [discoveryPort]]
using System;
using System.Threading;

namespace Ralronix.Surveyor.Stub
{
    public static class Program
    {
        /// <summary>
        /// Serves on 127.0.0.1 until a line "quit" is read, or, when stdin is empty, until killed.
        /// Port 0 (the default) lets the system choose; the URI printed names the port in use.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : 0;
            int discoveryPort = args.Length > 1 ? Int32.Parse(args[1]) : SurveyorServer.DefaultDiscoveryPort;
            using (SurveyorServer server = new SurveyorServer(port, discoveryPort))
            {
                server.Environment.AddFrame(SurveyorServer.NewFrameConfiguration("Probe1"));
                server.Environment.AddFrame(SurveyorServer.NewFrameConfiguration("Probe2"));
                server.Start();
                Console.WriteLine("Surveyor stand-in at {0}, discovery on udp://127.0.0.1:{1}", server.Uri, server.DiscoveryPort);
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                }
                if (line == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
