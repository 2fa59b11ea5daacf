// Stand-in for an LED sign: the command line that starts one (see LedSign.cs).
using System;
using System.Threading;

namespace LedSignStandIn
{
	class Program
	{
		/// <summary>
		/// LedSignStandIn.exe [--port N] [--address A] [--tty PATH]
		/// Listens on 127.0.0.1:N (default 3001; 0 picks a free port) and, with --tty, on that
		/// terminal device. Prints what the sign shows each time it changes.
		/// </summary>
		static int Main(string[] args)
		{
			int port = 3001;
			int address = 0;
			string tty = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[++i]); break;
					case "--address": address = int.Parse(args[++i]); break;
					case "--tty": tty = args[++i]; break;
					default:
						Console.Error.WriteLine("usage: LedSignStandIn.exe [--port N] [--address A] [--tty PATH]");
						return 2;
				}
			}
			LedSign sign = new LedSign(address);
			string last = "";
			sign.Changed += delegate
			{
				lock (sign)
				{
					string state = sign.Describe();
					if (state != last)
						Console.Write("--- " + DateTime.Now.ToString("HH:mm:ss.fff") + Environment.NewLine + state);
					last = state;
				}
			};
			LedSignServer server = new LedSignServer(sign);
			Console.WriteLine("LED sign stand-in, address " + address + ", listening on 127.0.0.1:" + server.Listen(port));
			if (tty != null)
			{
				server.Serve(tty);
				Console.WriteLine("serving the serial line " + tty);
			}
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
