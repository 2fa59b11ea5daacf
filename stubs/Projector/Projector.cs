// Stand-in for a networked laser projector (galvo laser projector with retro-reflective target
// search and motorised beam focus), as Obratec.CoreLaser.Lasers.ParallelProjectors.ParallelProjector
// reaches it. It announces itself about once a second with "PROJECTOR serial port" in a UDP
// datagram to the announce address (the projector manager's multicast group and port; here
// 127.0.0.1) and serves text requests on TCP at 127.0.0.1. It stands at a hidden true pose in
// the tool frame with its own galvo parameters, keeps the polylines it is sent as what it draws
// (in its own galvo counts), and finds the retro-reflectors of its scene by scanning the search
// box it is given.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;

namespace ProjectorStandIn
{
	/// <summary>
	/// One projector: its identity, its true pose and parameters, its scene of reflectors and what
	/// it draws.
	/// </summary>
	public class Projector
	{
		public string			SerialNumber		= "LP0001";
		public double			Temperature			= 24.5;
		public double			LaserOnTime			= 4444200;
		public DateTime			ManufactureDate		= new DateTime(2006, 3, 14);
		public double			GalvoMinimum		= 0;
		public double			GalvoMaximum		= 32767;
		public bool				BeamAutoFocus		= true;
		public double			FocusDistance		= 10;
		/// <summary>
		/// The true pose (feet, radians) in the tool frame.
		/// </summary>
		public Transform		Pose				= new Transform();
		public LaserParameterSet Parameters			= new LaserParameterSet();
		/// <summary>
		/// Retro-reflector positions in the tool frame (feet).
		/// </summary>
		public ArrayList		Reflectors			= new ArrayList();

		TcpListener				listener;
		UdpClient				announcer;
		IPEndPoint				announceTo;
		Thread					acceptThread;
		Timer					announceTimer;
		ArrayList				drawing				= new ArrayList();
		int						instances;
		int						maxUsers			= 1;
		Random					noise				= new Random(1);
		volatile bool			stopped;

		/// <summary>
		/// Raised after each DRAW with the polylines now drawn.
		/// </summary>
		public event EventHandler DrawingChanged;

		public int Port
		{
			get { return ((IPEndPoint) listener.LocalEndpoint).Port; }
		}

		/// <summary>
		/// The polylines drawn now, each an array of galvo x, y pairs.
		/// </summary>
		public double[][] Drawing
		{
			get
			{
				lock (drawing)
					return drawing.ToArray(typeof(double[])) as double[][];
			}
		}

		/// <summary>
		/// Reads reflector positions from a file whose lines end with x y z (inches); lines with
		/// fewer numbers are skipped.
		/// </summary>
		public void LoadReflectors(string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				MatchCollection m = Regex.Matches(line, @"-?[\d.]+");
				if (m.Count < 3)
					continue;
				Reflectors.Add(new Coord3D(Number(m[0].Value), Number(m[1].Value), Number(m[2].Value)) / 12);
			}
		}

		public void Start(IPEndPoint announceAddress)
		{
			listener		= new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			acceptThread	= new Thread(new ThreadStart(Accept));
			acceptThread.IsBackground = true;
			acceptThread.Start();
			announceTo		= announceAddress;
			announcer		= new UdpClient();
			announceTimer	= new Timer(new TimerCallback(Announce), null, 0, 1000);
		}

		public void Stop()
		{
			stopped = true;
			announceTimer.Dispose();
			Send("BYE " + SerialNumber);
			announcer.Close();
			listener.Stop();
		}

		void Announce(object state)
		{
			Send("PROJECTOR " + SerialNumber + " " + Port);
		}

		void Send(string message)
		{
			byte[] data = Encoding.ASCII.GetBytes(message);
			try
			{
				announcer.Send(data, data.Length, announceTo);
			}
			catch (Exception)
			{
				// Nobody listening yet.
			}
		}

		void Accept()
		{
			while (!stopped)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Thread serve = new Thread(new ParameterizedThreadStart(Serve));
				serve.IsBackground = true;
				serve.Start(client);
			}
		}

		void Serve(object state)
		{
			TcpClient client = (TcpClient) state;
			Interlocked.Increment(ref instances);
			try
			{
				using (client)
				{
					NetworkStream	stream	= client.GetStream();
					StreamReader	reader	= new StreamReader(stream, Encoding.ASCII);
					StreamWriter	writer	= new StreamWriter(stream, Encoding.ASCII);
					writer.NewLine		= "\n";
					writer.AutoFlush	= true;
					string request;
					while ((request = reader.ReadLine()) != null)
					{
						string answer;
						try
						{
							answer = "OK " + Answer(request, reader);
						}
						catch (Exception e)
						{
							answer = "ERR " + e.Message;
						}
						writer.WriteLine(answer.TrimEnd());
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				Interlocked.Decrement(ref instances);
			}
		}

		/// <summary>
		/// Works out the answer to one request (after "OK").
		/// </summary>
		public string Answer(string request, TextReader more)
		{
			string[] words = request.Split(' ');
			switch (words[0])
			{
				case "GET":
					return Get(words[1]);
				case "SET":
					if (words[1] != "MaxUsers")
						throw new ArgumentException("cannot set " + words[1]);
					maxUsers = Int32.Parse(words[2]);
					return "";
				case "FOCUS":
					if (!BeamAutoFocus)
						throw new InvalidOperationException("no beam autofocus");
					if (words.Length > 1)
						FocusDistance = Math.Max(2.0, Math.Min(50.0, Number(words[1])));
					return Format(FocusDistance);
				case "LOCATE":
					return Locate(new Coord2D(Number(words[1]), Number(words[2])), Number(words[3]));
				case "DRAW":
					int count = Int32.Parse(words[1]);
					ArrayList lines = new ArrayList();
					for (int i = 0; i < count; i++)
					{
						string[] values = more.ReadLine().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
						double[] line = new double[values.Length];
						for (int j = 0; j < values.Length; j++)
							line[j] = Number(values[j]);
						lines.Add(line);
					}
					lock (drawing)
					{
						drawing.Clear();
						drawing.AddRange(lines);
					}
					if (DrawingChanged != null)
						DrawingChanged(this, EventArgs.Empty);
					return count.ToString();
				case "SHOW":
					StringBuilder text = new StringBuilder();
					foreach (double[] line in Drawing)
					{
						text.Append(line.Length / 2);
						foreach (double v in line)
							text.Append(" " + Format(v));
						text.Append(";");
					}
					return text.ToString();
				default:
					throw new ArgumentException("unknown request " + words[0]);
			}
		}

		string Get(string name)
		{
			switch (name)
			{
				case "SerialNumber":	return SerialNumber;
				case "Temperature":		return Format(Temperature);
				case "LaserOnTime":		return Format(LaserOnTime);
				case "ManufactureDate":	return ManufactureDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				case "GalvoXSerial":	return SerialNumber + "-X";
				case "GalvoYSerial":	return SerialNumber + "-Y";
				case "GalvoMinimum":	return Format(GalvoMinimum);
				case "GalvoMaximum":	return Format(GalvoMaximum);
				case "BeamAutoFocus":	return BeamAutoFocus ? "1" : "0";
				case "Instances":		return instances.ToString();
				default:				throw new ArgumentException("unknown value " + name);
			}
		}

		/// <summary>
		/// The reflector nearest the centre of the search box whose true galvo position lies in
		/// the box and within the galvos' reach, found to within half a count.
		/// </summary>
		string Locate(Coord2D centre, double halfBox)
		{
			Transform	toLaser	= ~Pose;
			Coord2D		best	= null;
			foreach (Coord3D reflector in Reflectors)
			{
				Coord3D laser = toLaser.TransformPoint(reflector);
				if (laser.Z <= 0)
					continue;
				Coord2D galvo = LaserModel.LaserToGalvo(laser, Parameters);
				if (Math.Min(galvo.X, galvo.Y) < GalvoMinimum || Math.Max(galvo.X, galvo.Y) > GalvoMaximum)
					continue;
				Coord2D offset = galvo - centre;
				if (Math.Abs(offset.X) <= halfBox && Math.Abs(offset.Y) <= halfBox && (best == null || offset.Magnitude < (best - centre).Magnitude))
					best = galvo;
			}
			if (best == null)
				return "MISSING";
			lock (noise)
				return Format(best.X + noise.NextDouble() - 0.5) + " " + Format(best.Y + noise.NextDouble() - 0.5);
		}

		static double Number(string text)
		{
			return Double.Parse(text, CultureInfo.InvariantCulture);
		}

		static string Format(double value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}
	}
}
