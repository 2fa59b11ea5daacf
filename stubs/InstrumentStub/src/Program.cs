// Stand-in for the laser radar instrument (see InstrumentServer.cs): the command line start.
//   mono InstrumentStub.exe <port>
// Commands on standard input: "text <file> <words...>" pushes a device text log line,
// "diskfull" reports a full log disk, "stare" sends the chart of a stare along the beam, "quit" ends.
using System;
using System.Threading;

namespace Ralronix.Stubs.Instrument
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !Int32.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: InstrumentStub.exe <port>");
				return 2;
			}
			InstrumentServer server = new InstrumentServer(port);
			server.Start();
			Console.WriteLine("Instrument stand-in listening on 127.0.0.1:{0}", server.Port);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				if (words[0] == "quit") break;
				if (words[0] == "diskfull") server.PushDiskFull();
				else if (words[0] == "stare") server.PushStare();
				else if (words[0] == "text" && words.Length == 3) server.PushText(words[1], words[2] + Environment.NewLine, true);
				else Console.WriteLine("commands: text <file> <text> | diskfull | stare | quit");
			}
			if (line == null)
			{
				// No console input: run until killed.
				Thread.Sleep(Timeout.Infinite);
			}
			server.Stop();
			return 0;
		}
	}
}
