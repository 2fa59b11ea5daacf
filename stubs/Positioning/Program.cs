// Stand-in for the positioning system: the command line that starts one (see PositioningSystem.cs).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;

namespace PositioningStandIn
{
	class Program
	{
		/// <summary>
		/// PositioningStandIn.exe [--announce 127.0.0.1:49493] [--scene file]
		/// Then reads commands: "move NAME x y z rx ry rz" (inches, degrees), "drop NAME",
		/// "status NAME", "quit".
		/// </summary>
		static int Main(string[] args)
		{
			string		scene		= PositioningSystem.DefaultScene;
			IPEndPoint	announce	= new IPEndPoint(IPAddress.Loopback, 49493);
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--announce":
						string[] parts = args[++i].Split(':');
						announce = new IPEndPoint(IPAddress.Parse(parts[0]), Int32.Parse(parts[1]));
						break;
					case "--scene":		scene = File.ReadAllText(args[++i]); break;
					default:
						Console.Error.WriteLine("unknown option " + args[i]);
						return 2;
				}
			}
			PositioningSystem system = new PositioningSystem(scene);
			system.Start(announce);
			Console.WriteLine("Positioning system announcing {0} to {1}, answering on 127.0.0.1:{2}", String.Join(", ", system.FrameNames), announce, system.Port);
			// Without input (started in the background) it runs until killed.
			string line;
			while ((line = Console.In.ReadLine()) != "quit")
			{
				if (line == null)
					Thread.Sleep(Timeout.Infinite);
				string[] w = line.Trim().Split(' ');
				try
				{
					if (w[0] == "move" && w.Length == 8)
					{
						double[] v = new double[6];
						for (int j = 0; j < 6; j++)
							v[j] = Double.Parse(w[2 + j], CultureInfo.InvariantCulture);
						system.Move(w[1], v[0], v[1], v[2], v[3], v[4], v[5]);
					}
					else if (w[0] == "drop" && w.Length == 2)
						system.Drop(w[1]);
					else if (w[0] == "status" && w.Length == 2)
						Console.Write(system.Status(w[1]));
					else if (w[0].Length > 0)
						Console.WriteLine("commands: move NAME x y z rx ry rz | drop NAME | status NAME | quit");
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
			system.Stop();
			return 0;
		}
	}
}
