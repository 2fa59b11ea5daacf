/*
 * Leases one networked projector and drives it over a line-based TCP text protocol. The
 * constructor connects and reads the fixed facts once; live values such as temperature are fetched
 * on every read through Request, which serialises each request with its answer. Display lists
 * handed out by GetDisplayList, including those behind cursors and menus, are tracked in one list;
 * any change to or disposal of one of them re-sends the whole drawing as a single DRAW request.
 * Dispose blanks the projector before closing the connection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;
using Obratec.CoreLaser.Projection.Projection2D;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;
using Obratec.Resources;

namespace Obratec.CoreLaser.Lasers.ParallelProjectors
{
	/// <summary>
	/// A leased projector reached over TCP at the address it announced. Requests are text lines
	/// answered by one line, "OK ..." or "ERR message": "GET name" reads a value, "SET name value"
	/// writes one, "FOCUS [distance]" reads or moves the beam focus, "LOCATE x y halfBox slow"
	/// searches for a target, "DRAW n" followed by n lines of galvo x y pairs replaces the
	/// drawing. Everything the display lists, cursors and menus hold is drawn, in galvo counts.
	/// </summary>
	public class ParallelProjector : Resource, ILaser2D, IBeamAutoFocus
	{
		TcpClient			client;
		StreamReader		reader;
		StreamWriter		writer;
		string				serialNumber;
		DateTime			manufactureDate;
		LaserGalvo			galvoX;
		LaserGalvo			galvoY;
		bool				hasBeamAutoFocus;
		LaserParameterSet	parameters		= new LaserParameterSet();
		DynTimingData		dynTiming;
		ILaserFrame			projectorFrame;
		ArrayList			displayLists	= new ArrayList();

		public ParallelProjector(string serialNumber, IPEndPoint address) : base(serialNumber)
		{
			// Connects at once, so a projector that does not answer makes construction throw.
			client		= new TcpClient();
			client.Connect(address);
			NetworkStream stream = client.GetStream();
			reader		= new StreamReader(stream, Encoding.ASCII);
			writer		= new StreamWriter(stream, Encoding.ASCII);
			// The protocol uses bare line feeds, and AutoFlush sends each line as it is written,
			// so a request is on the wire before ReadLine waits for its answer.
			writer.NewLine	= "\n";
			writer.AutoFlush = true;
			this.serialNumber	= Get("SerialNumber");
			// Checks that the projector at the announced address is the one leased under this
			// serial number.
			if (this.serialNumber != serialNumber)
				throw new InvalidOperationException(String.Format("Projector at {0} is {1}, not {2}", address, this.serialNumber, serialNumber));
			manufactureDate		= DateTime.Parse(Get("ManufactureDate"), CultureInfo.InvariantCulture);
			// Both galvos get the same travel limits, read from the shared GalvoMinimum and
			// GalvoMaximum values.
			galvoX				= new LaserGalvo(Get("GalvoXSerial"), GetNumber("GalvoMinimum"), GetNumber("GalvoMaximum"));
			galvoY				= new LaserGalvo(Get("GalvoYSerial"), GetNumber("GalvoMinimum"), GetNumber("GalvoMaximum"));
			// Only the exact answer "1" turns auto focus on.
			hasBeamAutoFocus	= Get("BeamAutoFocus") == "1";
		}

		#region Device requests
		/// <summary>
		/// Sends one request and returns what follows "OK"; an "ERR" answer throws.
		/// </summary>
		protected string Request(string request, string[] lines)
		{
			// Locking the client keeps a request, its extra lines and its one-line answer together
			// when drawing and property reads run on different threads.
			lock (client)
			{
				writer.WriteLine(request);
				if (lines != null)
				{
					foreach (string line in lines)
						writer.WriteLine(line);
				}
				string answer = reader.ReadLine();
				// A null line means the stream has ended.
				if (answer == null)
					throw new IOException("Projector " + serialNumber + " closed the connection");
				if (!answer.StartsWith("OK"))
					throw new InvalidOperationException(answer.StartsWith("ERR ") ? answer.Substring(4) : answer);
				// Strips "OK " from the answer: "OK 42.5" gives "42.5", and a bare "OK" gives an
				// empty string.
				return answer.Length > 3 ? answer.Substring(3) : "";
			}
		}

		string Get(string name)
		{
			return Request("GET " + name, null);
		}

		double GetNumber(string name)
		{
			return Double.Parse(Get(name), CultureInfo.InvariantCulture);
		}
		#endregion

		public string SerialNumber
		{
			get { return serialNumber; }
		}

		public double Temperature
		{
			// Not cached; each read is a round trip to the projector.
			get { return GetNumber("Temperature"); }
		}

		public double LaserOnTime
		{
			get { return GetNumber("LaserOnTime"); }
		}

		public DateTime ManufactureDate
		{
			get { return manufactureDate; }
		}

		public ILaserGalvo GalvoX
		{
			get { return galvoX; }
		}

		public ILaserGalvo GalvoY
		{
			get { return galvoY; }
		}

		/// <summary>
		/// How many programs use the projector now.
		/// </summary>
		public int Instances
		{
			// The reply is parsed as a double and then truncated to an int.
			get { return (int) GetNumber("Instances"); }
		}

		/// <summary>
		/// How many programs may use the projector at once.
		/// </summary>
		public int MaxUsers
		{
			set { Request("SET MaxUsers " + value, null); }
		}

		public LaserParameterSet Parameters
		{
			get { return parameters; }
			set
			{
				parameters = value;
				// Only a replacement of the whole set raises Changed; edits inside the set do not
				// pass through here.
				RaiseChangedEvent("Parameters", EventArgs.Empty);
			}
		}

		public DynTimingData DynTiming
		{
			get { return dynTiming; }
			set { dynTiming = value; }
		}

		public ILaserFrame ProjectorFrame
		{
			get { return projectorFrame; }
		}

		public ILaserFrame AddFrame()
		{
			// Each call makes a new frame and replaces the one held before.
			projectorFrame = new LaserFrame(this);
			return projectorFrame;
		}

		#region Beam focus
		public IBeamAutoFocus BeamAutoFocuser
		{
			get { return this; }
		}

		public bool HasBeamAutoFocus
		{
			get { return hasBeamAutoFocus; }
		}

		public double GetBeamFocusDistance()
		{
			return Double.Parse(Request("FOCUS", null), CultureInfo.InvariantCulture);
		}

		public double SetBeamFocusDistance(double distance)
		{
			// "R" round-trip formatting sends the distance at full precision. The reply is the
			// distance actually reached, which may differ from the one asked for.
			return Double.Parse(Request("FOCUS " + distance.ToString("R", CultureInfo.InvariantCulture), null), CultureInfo.InvariantCulture);
		}
		#endregion

		public object CreateLocalObject(Type type, object argument)
		{
			// Calls the constructor of the type that takes the single argument.
			return Activator.CreateInstance(type, new object[] {argument});
		}

		#region Targets
		public ILaserTarget[] CreateLaserTarget(ITarget[] targets)
		{
			ILaserTarget[] laserTargets = new ILaserTarget[targets.Length];
			for (int i = 0; i < targets.Length; i++)
				laserTargets[i] = new ParallelProjectorTarget(this, targets[i]);
			return laserTargets;
		}

		public ILaserTarget CreateLaserTarget(IToolTarget target)
		{
			// The tool target is wrapped in a private Target, which starts Unlocated with type
			// ToolTarget.
			return new ParallelProjectorTarget(this, new Target(target));
		}

		/// <summary>
		/// Scans a box halfBox counts around the centre; the galvo position of the target found,
		/// or null.
		/// </summary>
		public Coord2D Locate(ICoord2D centre, double halfBox, bool slowScan)
		{
			// The slow flag is sent as 1 or 0. For example, a centre of (16000, 16384) with
			// halfBox 200 and a fast scan sends "LOCATE 16000 16384 200 0".
			string[] found = Request(String.Format(CultureInfo.InvariantCulture, "LOCATE {0:R} {1:R} {2:R} {3}", centre.X, centre.Y, halfBox, slowScan ? 1 : 0), null).Split(' ');
			// The word "MISSING" means nothing was found; otherwise the first two words are the
			// galvo X and Y.
			if (found[0] == "MISSING")
				return null;
			return new Coord2D(Double.Parse(found[0], CultureInfo.InvariantCulture), Double.Parse(found[1], CultureInfo.InvariantCulture));
		}

		class Target : ITarget
		{
			IToolTarget		toolTarget;
			TargetTypes		targetType	= TargetTypes.ToolTarget;
			ICoord2D		galvoLocation;
			TargetState		state		= TargetState.Unlocated;

			public Target(IToolTarget toolTarget)
			{
				this.toolTarget = toolTarget;
			}

			public TargetTypes TargetType
			{
				get { return targetType; }
				set { targetType = value; }
			}

			public IToolTarget ToolTarget
			{
				get { return toolTarget; }
			}

			public ICoord2D GalvoLocation
			{
				get { return galvoLocation; }
				set { galvoLocation = value; }
			}

			public TargetState State
			{
				get { return state; }
				set { state = value; }
			}
		}
		#endregion

		#region Drawing
		public IDisplayList2D GetDisplayList()
		{
			DisplayList2D list = new DisplayList2D();
			// Any change to any list redraws every list, because the projector holds a single
			// drawing.
			list.ListChanged	+= new ChangedEventHandler(DisplayList_Changed);
			list.Disposed		+= new EventHandler(DisplayList_Disposed);
			lock (displayLists)
				displayLists.Add(list);
			return list;
		}

		public ICursor2D GetCursor()
		{
			return new Cursor2D(GetDisplayList() as DisplayList2D);
		}

		public ICursor2D GetDirectCursor()
		{
			// The gain is in counts per milliradian, so multiplying by 1000 gives counts per
			// radian.
			return new ParallelProjectorCursor2D(GetDisplayList() as DisplayList2D, parameters["Galvo Gain Y"].Value * 1000.0);
		}

		/// <summary>
		/// A cursor the user moves with the mouse.
		/// </summary>
		public ICursor2D GetDirectMouseCursor()
		{
			return GetDirectCursor();
		}

		public object GetProjectedMenu()
		{
			return new Menu2D(GetDisplayList() as DisplayList2D);
		}

		void DisplayList_Changed(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			Draw();
		}

		void DisplayList_Disposed(object sender, EventArgs e)
		{
			DisplayList2D list = (DisplayList2D) sender;
			// Removing a new delegate with the same target and method unsubscribes the original
			// one.
			list.ListChanged	-= new ChangedEventHandler(DisplayList_Changed);
			list.Disposed		-= new EventHandler(DisplayList_Disposed);
			lock (displayLists)
				displayLists.Remove(list);
			// Redraws so the lines of the disposed list disappear from the projection.
			Draw();
		}

		/// <summary>
		/// Sends every polyline of every display list.
		/// </summary>
		void Draw()
		{
			ArrayList lines = new ArrayList();
			lock (displayLists)
			{
				foreach (DisplayList2D list in displayLists)
				{
					// Iterates over a copy, so a change to the list during the walk does not break
					// the enumeration.
					foreach (Object2D item in new ArrayList(list))
					{
						foreach (Polygon2D polygon in item)
						{
							StringBuilder line = new StringBuilder();
							// Each polygon becomes one line of x y pairs with one decimal, so
							// points (100, 200) and (300.24, 400) give "100.0 200.0 300.2 400.0".
							foreach (Coord2D point in polygon.Points)
								line.AppendFormat(CultureInfo.InvariantCulture, "{0:F1} {1:F1} ", point.X, point.Y);
							lines.Add(line.ToString().TrimEnd());
						}
					}
				}
			}
			// The DRAW request is sent after the display-list lock is released. The polygon count
			// is followed by one line per polygon.
			if (client.Connected)
				Request("DRAW " + lines.Count, lines.ToArray(typeof(string)) as string[]);
		}
		#endregion

		/// <summary>
		/// Stops drawing, closes the connection and gives the lease back.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				// "DRAW 0" blanks the projector before the connection is closed.
				if (client.Connected)
					Request("DRAW 0", null);
			}
			catch (IOException)
			{
			}
			// Only an IOException from the blanking request is ignored.
			client.Close();
			base.Dispose();
		}
	}
}
