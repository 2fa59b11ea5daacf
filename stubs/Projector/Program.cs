// Stand-in for a networked laser projector: the command line that starts one (see Projector.cs).
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;

namespace ProjectorStandIn
{
	class Program
	{
		/// <summary>
		/// ProjectorStandIn.exe --serial S [--announce 127.0.0.1:49490] [--pose x,y,z,rx,ry,rz]
		/// [--params gainY,ratio,midX,thetaEY,skew] [--reflectors file] [--temperature C] [--nofocus]
		/// Pose in inches and degrees. Prints the drawing each time it changes. Reads commands:
		/// "move x y z rx ry rz" (the projector is knocked to that pose), "quit".
		/// </summary>
		static int Main(string[] args)
		{
			Projector	projector	= new Projector();
			IPEndPoint	announce	= new IPEndPoint(IPAddress.Loopback, 49490);
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--serial":		projector.SerialNumber = args[++i]; break;
					case "--announce":
						string[] parts = args[++i].Split(':');
						announce = new IPEndPoint(IPAddress.Parse(parts[0]), Int32.Parse(parts[1]));
						break;
					case "--pose":
						double[] p = Numbers(args[++i]);
						projector.Pose = new Transform(new Coord3D(p[0], p[1], p[2]) / 12, new Coord3D(p[3], p[4], p[5]) * Math.PI / 180);
						break;
					case "--params":
						double[] v = Numbers(args[++i]);
						string[] names = {"Galvo Gain Y", "Galvo Gain Ratio", "Galvo Mid X", "Galvo ThetaEY", "Galvo Axis Skew"};
						for (int j = 0; j < names.Length; j++)
							projector.Parameters[names[j]].Value = v[j];
						break;
					case "--reflectors":	projector.LoadReflectors(args[++i]); break;
					case "--temperature":	projector.Temperature = Double.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--nofocus":		projector.BeamAutoFocus = false; break;
					default:
						Console.Error.WriteLine("unknown option " + args[i]);
						return 2;
				}
			}
			projector.DrawingChanged += delegate
			{
				double[][] drawing = projector.Drawing;
				Console.WriteLine("{0} draws {1} polylines", projector.SerialNumber, drawing.Length);
				foreach (double[] line in drawing)
				{
					string text = "";
					for (int j = 0; j + 1 < line.Length; j += 2)
						text += String.Format(CultureInfo.InvariantCulture, " ({0:F0},{1:F0})", line[j], line[j + 1]);
					Console.WriteLine("  " + text.Trim());
				}
			};
			projector.Start(announce);
			Console.WriteLine("Projector {0} serving on 127.0.0.1:{1}, announcing to {2}", projector.SerialNumber, projector.Port, announce);
			// "quit" on the input stops it; without input (started in the background) it runs
			// until killed.
			string line;
			while ((line = Console.In.ReadLine()) != "quit")
			{
				if (line == null)
					Thread.Sleep(Timeout.Infinite);
				if (line.StartsWith("move "))
				{
					double[] p = Numbers(line.Substring(5).Trim().Replace(' ', ','));
					projector.Pose = new Transform(new Coord3D(p[0], p[1], p[2]) / 12, new Coord3D(p[3], p[4], p[5]) * Math.PI / 180);
					Console.WriteLine("{0} moved", projector.SerialNumber);
				}
			}
			projector.Stop();
			return 0;
		}

		static double[] Numbers(string list)
		{
			string[] parts = list.Split(',');
			double[] values = new double[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				values[i] = Double.Parse(parts[i], CultureInfo.InvariantCulture);
			return values;
		}
	}
}
