/*
 * Runs a line-oriented script of projector and positioning commands against a ProjectionInteractor
 * and, when asked, a GPSInteractor. Main gathers lines from script files and -c arguments, in
 * order. Run wires up the interactor's events, passes each line that is not blank or a # comment
 * through Words into Execute, and counts failures and exceptions. Its finally block clears and
 * shuts down the interactor. Execute carries state from line to line in fields (context ID, index
 * and projector names), which most commands hand back to the interactor, so "context" must run
 * before them. Waits pump the Windows message loop so events print and the optional dialog closer
 * can act.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MiraTro;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.Surveyor;

namespace MiraTroHost
{
	/// <summary>
	/// The projector program: does what the native host did through part 013. It creates the
	/// ProjectionInteractor, connects and initializes, waits for the projectors, sets up a display
	/// context and then runs the commands of its input file (or of its arguments, joined as one
	/// line), then shuts down. The positioning system's frames come through a GPSInteractor.
	///
	///   MiraTroHost.exe [--dialogs seconds] (script.txt | -c "command; command ...")
	///
	/// Commands: connect; wait-projectors n [seconds]; context id [overlapped] [serial ...]
	/// [framed serial ...];
	/// available serial ...; setup; params serial file; getparams; setparams serial gainY ratio
	/// midX thetaEY skew; calibrate serial calfile [serial calfile ...]; status serial; transforms;
	/// settransform serial x y z rx ry rz; begin; end; polygon x y z x y z ...; text "words" x y
	/// width height; text3d "words" origin xpoint ypoint; remove id; remove-last; clear; polygons;
	/// pause serial ...; resume serial ...; overlapped on|off; text-by-closest on|off; clip serial
	/// x y z x y z x y z; focus serial distance tolerance; getfocus serial; lastfocus serial;
	/// show-area serial [cross]; show-targets serial x y z ...; manual serial; menu serial file;
	/// sleep ms.
	/// Calibration: calibrate-pts serial points [serial points ...] (from the current transforms);
	/// calibrate-ils serial points [...]; recalibrate points (one list for the whole context);
	/// targets serial points [...] (calibration and drift targets); update-targets;
	/// calpoints serial; report serial; target-check serial points iterations usl outfile;
	/// tolerances drift cal; drift-intervals ms frameMs; search radius distance; fine-search
	/// on|off; ignore-failed on|off; drift-pause on|off; remove-drift serial; poor-reference
	/// serial on|off. A points file has lines "name x y z [drift]".
	/// Positioning: gps [n]; frames; metrology name; gps-diagnostics; frame-setup serial ....
	///
	/// Lengths are inches, angles degrees. With --dialogs, each dialog or message box is closed
	/// with OK (a Yes/No box: No) after that many seconds, and its text printed.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Created in Run before any command executes; every Execute case that reaches the
		/// projectors goes through it.
		/// </summary>
		ProjectionInteractor	interactor;
		/// <summary>
		/// Stays null until the first "gps" command, so "frames", "metrology", "gps-diagnostics"
		/// and "frame-setup" need that command first; otherwise the null access throws and Run
		/// counts it as a failure.
		/// </summary>
		GPSInteractor			gps;
		/// <summary>
		/// Default ID used by commands run before any "context" line; "context" replaces it with
		/// its first argument.
		/// </summary>
		string					contextID		= "1";
		/// <summary>
		/// Empty until "context" succeeds, so commands before it pass zero projectors to the
		/// interactor.
		/// </summary>
		string[]				projectors		= new string[0];
		/// <summary>
		/// -1 until "context" stores what AddDisplayContext returned; "setup" passes it on
		/// unchanged.
		/// </summary>
		int						contextIndex	= -1;
		/// <summary>
		/// A negative value turns the dialog closer off; "--dialogs" sets it to the number of
		/// seconds a modal form may stay open.
		/// </summary>
		int						dialogSeconds	= -1;

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the thread that shows the modal forms
		/// and message boxes.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Invariant culture makes printed numbers use "." no matter the machine's locale;
			// Number parses with the invariant culture on its own as well.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			Program program = new Program();
			ArrayList lines = new ArrayList();
			// Arguments are read left to right, and their lines are appended in that order.
			// "--dialogs" and "-c" each use up the next argument, so "-c" followed by "a; b"
			// yields the lines "a" and " b"; Run trims them later.
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--dialogs")
					program.dialogSeconds = Int32.Parse(args[++i]);
				else if (args[i] == "-c")
					lines.AddRange(args[++i].Split(';'));
				else
					lines.AddRange(File.ReadAllLines(args[i]));
			}
			// The return value becomes the process exit code: 0 when every command succeeded,
			// otherwise 1.
			return program.Run(lines);
		}

		int Run(ArrayList lines)
		{
			// A Windows Forms timer raises Tick only while the message loop is pumped, which
			// happens in a modal form's own loop or in the DoEvents calls in the wait loops. That
			// makes it fire while a dialog blocks a command.
			if (dialogSeconds >= 0)
			{
				System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
				// The check runs every quarter second, so a dialog closes up to 250 ms after its
				// dialogSeconds have passed.
				closer.Interval	= 250;
				closer.Tick		+= new EventHandler(CloseDialogs);
				closer.Start();
			}

			// Handlers are attached before any command runs so that events raised by "connect" and
			// later commands are printed.
			interactor = new ProjectionInteractor();
			interactor.ReadyEvent				+= new ReadyHandler(OnReady);
			interactor.OnProjectionStatusChange	+= new ProjectionStatusHandler(OnProjectionStatusChange);
			interactor.OnProjectionDone			+= new DisplayListChangeHandler(OnProjectionDone);
			interactor.OnCalPtsSent				+= new CalPtsSentHandler(OnCalPtsSent);
			interactor.OnProjectorDriftCalFailed	+= new ProjectorDriftCalFailedHandler(OnProjectorDriftCalFailed);

			int failures = 0;
			try
			{
				// One bad line does not stop the script: false results and exceptions (parse
				// errors, missing files, bad indexes, unknown commands) are counted and the next
				// line runs.
				foreach (string raw in lines)
				{
					string line = raw.Trim();
					// Lines are trimmed first, so an indented "#" line is still a comment.
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					Console.WriteLine("> " + line);
					try
					{
						if (!Execute(Words(line)))
						{
							Console.WriteLine("  failed");
							failures++;
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("  error: " + e.Message);
						failures++;
					}
				}
			}
			finally
			{
				// Projection is cleared before the handlers are detached and the interactor is
				// shut down.
				interactor.ClearAllProjection();
				// Removing a new delegate detaches the one added in Run, because C# delegates with
				// the same target and method compare equal.
				interactor.ReadyEvent				-= new ReadyHandler(OnReady);
				interactor.OnProjectionStatusChange	-= new ProjectionStatusHandler(OnProjectionStatusChange);
				interactor.OnProjectionDone			-= new DisplayListChangeHandler(OnProjectionDone);
				interactor.OnCalPtsSent				-= new CalPtsSentHandler(OnCalPtsSent);
				interactor.OnProjectorDriftCalFailed	-= new ProjectorDriftCalFailedHandler(OnProjectorDriftCalFailed);
				interactor.ShutDown();
				if (gps != null)
					gps.Dispose();
				Console.WriteLine("shut down");
			}
			// For example, a script with one failed line and one line that threw ends with
			// failures = 2 and exit code 1.
			return failures == 0 ? 0 : 1;
		}

		/// <summary>
		/// w[0] selects the command, and the rest are its arguments as split by Words. The return
		/// value is the command's success, and an exception counts as a failure in Run.
		/// </summary>
		bool Execute(string[] w)
		{
			// Read before the switch; only "context" changes projectors, and it does not use n.
			int n = projectors.Length;
			switch (w[0])
			{
				case "connect":
					return interactor.ConnectAndInitialize(true);
				case "wait-projectors":
				{
					// The optional timeout is in seconds and defaults to 10; w[1] is the number of
					// projectors needed.
					DateTime end = DateTime.Now.AddSeconds(w.Length > 2 ? Number(w[2]) : 10);
					while (interactor.GetNumberofAvailableProjectors() < Int32.Parse(w[1]) && DateTime.Now < end)
					{
						// DoEvents lets queued interactor events and the dialog timer run while
						// this waits.
						Application.DoEvents();
						Thread.Sleep(100);
					}
					Console.WriteLine("  available: " + String.Join(" ", interactor.GetAvailableProjectors()));
					// Success is decided by a fresh count after the loop, so reaching the count
					// just as time runs out still succeeds.
					return interactor.GetNumberofAvailableProjectors() >= Int32.Parse(w[1]);
				}
				case "context":
				{
					// context ID [overlapped] [serial ...] [framed serial ...]: all available
					// projectors when none named.
					contextID = w[1];
					// For example, "context 2 overlapped A B framed C" gives first = 3 and
					// framedAt = 5. That makes framed = [C], and serials come from the words
					// before "framed", starting at index 3: [A, B].
					int first = w.Length > 2 && w[2] == "overlapped" ? 3 : 2;
					int framedAt = Array.IndexOf(w, "framed");
					string[] framed = framedAt < 0 ? new string[0] : Rest(w, framedAt + 1);
					string[] serials = Rest(framedAt < 0 ? w : Rest(w, 0, framedAt), first);
					if (serials.Length == 0)
						serials = interactor.GetAvailableProjectors();
					// The same framed list is passed again with a blank name for each entry; a
					// negative index is treated as failure below.
					contextIndex = interactor.AddDisplayContext(serials, contextID, serials.Length, first == 3, framed, framed.Length, new string[framed.Length], framed.Length);
					Console.WriteLine("  context index " + contextIndex);
					if (contextIndex < 0)
						return false;
					// The context's projector names, as the interactor reports them, become the
					// projector list used by every later command.
					projectors = interactor.GetProjectorNamesFromProjSet(contextIndex);
					Console.WriteLine("  projectors: " + String.Join(" ", projectors));
					return true;
				}
				case "available":
					Console.WriteLine("  " + interactor.AreTheseProjectorsAvailable(Rest(w, 1)));
					return true;
				case "setup":
					return interactor.SetupDisplayContext(contextIndex);
				case "params":
					// Path.GetFullPath resolves a relative file name against the process's current
					// directory before it is passed on.
					interactor.LoadLaserParameters(w[1], Path.GetFullPath(w[2]));
					return true;
				case "getparams":
				{
					vtProjectorParams[] parameters = null;
					// Prints every non-null parameter set the interactor returns for the context.
					if (!interactor.GetParameterSets(projectors, n, contextID, ref parameters))
						return false;
					foreach (vtProjectorParams p in parameters)
					{
						if (p != null)
							Console.WriteLine("  {0}: gainY {1} ratio {2} midX {3} thetaEY {4} skew {5}", p.name, p.gainY, p.gainRatio, p.midX, p.thetaEY, p.axisSkew);
					}
					return true;
				}
				case "setparams":
				{
					// Builds one parameter set, named by the serial, from five numbers given in
					// the command's order.
					vtProjectorParams p = new vtProjectorParams();
					p.name = w[1];
					p.gainY = Number(w[2]); p.gainRatio = Number(w[3]); p.midX = Number(w[4]); p.thetaEY = Number(w[5]); p.axisSkew = Number(w[6]);
					return interactor.SetParameterSets(projectors, n, contextID, new vtProjectorParams[] {p});
				}
				case "calibrate":
				{
					// calibrate serial file [serial file ...]
					string[] serials = new string[(w.Length - 1) / 2];
					string[] files = new string[serials.Length];
					for (int i = 0; i < serials.Length; i++)
					{
						serials[i] = w[1 + 2 * i];
						files[i] = Path.GetFullPath(w[2 + 2 * i]);
					}
					return interactor.CalibrateProjectorsUsingObratecCalFiles(projectors, n, contextID, serials, serials.Length, files, false);
				}
				case "status":
				{
					bool valid = false;
					double temperature = 0, worst = 0, onTime = 0;
					bool ok = interactor.GetProjectorStatus(projectors, n, contextID, w[1], ref valid, ref temperature, ref worst, ref onTime);
					// The worst error is printed in inches to four places; onTime is labelled as
					// hours.
					Console.WriteLine("  model valid {0}, temperature {1}, worst error {2:F4} in, on {3} h", valid, temperature, worst, onTime);
					return ok;
				}
				case "transforms":
				{
					vtTransform[] xforms = null;
					if (!interactor.GetTransforms(projectors, n, contextID, ref xforms, false))
						return false;
					foreach (vtTransform t in xforms)
						Console.WriteLine("  {0}: status {1} at ({2:F3}, {3:F3}, {4:F3}) rotated ({5:F3}, {6:F3}, {7:F3})", t.name, t.status, t.translation.X, t.translation.Y, t.translation.Z, t.rotation.X, t.rotation.Y, t.rotation.Z);
					return true;
				}
				case "settransform":
				{
					// The serial is the transform's name, with translation x y z and rotation rx
					// ry rz taken as written (not divided by 12) and "WORLD" as the reference
					// name.
					vtTransform t = new vtTransform(w[1], 2, "WORLD", new Coord3D(Number(w[2]), Number(w[3]), Number(w[4])), new Coord3D(Number(w[5]), Number(w[6]), Number(w[7])));
					return interactor.SetTransforms(projectors, n, contextID, new string[] {w[1]}, 1, new vtTransform[] {t}, false);
				}
				case "begin":
					// "begin" and "end" bracket a group of display-list changes in the script.
					return interactor.BeginDisplayListUpdate(projectors, n, contextID);
				case "end":
					return interactor.EndDisplayListUpdate(projectors, n, contextID);
				case "polygon":
				{
					// polygon x y z x y z ...
					Point3D[] points = new Point3D[(w.Length - 1) / 3];
					for (int i = 0; i < points.Length; i++)
						points[i] = new Point3D(Inches(w, 1 + 3 * i));
					ArrayList polygons = new ArrayList();
					polygons.Add(new Polygon3D(points));
					int id = 0;
					bool ok = interactor.AddPolygonsToDisplayList(projectors, n, contextID, polygons, false, ref id);
					Console.WriteLine("  id " + id);
					return ok;
				}
				case "text":
				{
					// text "words" x y width height: in the z = 0 plane
					int id = 0;
					// Position and size are given in inches and divided by 12, so "text "A" 12 24
					// 6 3" places the text at (1, 2) ft with a 0.5 by 0.25 ft size.
					bool ok = interactor.AddTextToDisplayList(projectors, n, contextID, w[1], Number(w[2]) / 12, Number(w[3]) / 12, Number(w[4]) / 12, Number(w[5]) / 12, true, ref id);
					Console.WriteLine("  id " + id);
					return ok;
				}
				case "text3d":
				{
					// text3d "words" origin xPoint yPoint
					int id = 0;
					// The three points start at words 2, 5 and 8. Each goes through Inches, so all
					// nine numbers become feet.
					bool ok = interactor.AddTextToDisplayList(projectors, n, contextID, w[1], Inches(w, 2), Inches(w, 5), Inches(w, 8), true, ref id);
					Console.WriteLine("  id " + id);
					return ok;
				}
				case "remove":
					// The ID is one printed by an earlier "polygon", "text" or "text3d" command.
					return interactor.RemoveProjectedObjectFromDisplayList(projectors, n, contextID, Int32.Parse(w[1]));
				case "remove-last":
					return interactor.RemoveLastProjectedObjectFromDisplayList(projectors, n, contextID);
				case "clear":
					interactor.ClearDisplayList(projectors, n, contextID);
					return true;
				case "polygons":
					Console.WriteLine("  {0} polygons projected", interactor.GetProjectedPolygonsFromDisplayList(projectors, n, contextID).Length);
					return true;
				case "pause":
					// Only the named serials are paused or resumed, and the count passed is the
					// number of words after the command.
					return interactor.PauseProjection(projectors, n, contextID, Rest(w, 1), w.Length - 1);
				case "resume":
					return interactor.ResumeProjection(projectors, n, contextID, Rest(w, 1), w.Length - 1);
				case "overlapped":
					return interactor.SetContextOverlappedMode(projectors, n, contextID, w[1] == "on");
				case "text-by-closest":
					return interactor.SetContextDistributeTextByClosestLaser(projectors, n, contextID, w[1] == "on");
				case "clip":
				{
					// clip serial x y z x y z x y z: keeps the side the three points run
					// counterclockwise around
					Coord3D[] plane = new Coord3D[] {Inches(w, 2), Inches(w, 5), Inches(w, 8)};
					ArrayList sets = new ArrayList();
					sets.Add(plane);
					ArrayList sizes = new ArrayList();
					sizes.Add(3);
					return interactor.SetProjectorClippingPlanesWithPtSets(projectors, n, contextID, w[1], sets, sizes);
				}
				case "focus":
				{
					// Distance and tolerance are given in inches and passed on in feet.
					int result = interactor.SetProjectorAutoFocusParams(projectors, n, contextID, w[1], Number(w[2]) / 12, Number(w[3]) / 12);
					// The int result is printed as its autoFocus name; only autoFocus.success
					// counts as success.
					Console.WriteLine("  " + (ProjectionInteractor.autoFocus) result);
					return result == (int) ProjectionInteractor.autoFocus.success;
				}
				case "getfocus":
				{
					double distance = 0, tolerance = 0;
					int result = interactor.GetProjectorAutoFocusParams(projectors, n, contextID, w[1], ref distance, ref tolerance);
					// The interactor returns feet, which are multiplied by 12 to print inches.
					Console.WriteLine("  {0}: focus at {1:F2} in, tolerance {2:F3} in", (ProjectionInteractor.autoFocus) result, distance * 12, tolerance * 12);
					return result == (int) ProjectionInteractor.autoFocus.success;
				}
				case "lastfocus":
				{
					double x = 0, y = 0, z = 0;
					bool valid = false;
					int age = 0;
					bool ok = interactor.GetLastPointOfFocus(projectors, n, contextID, w[1], ref x, ref y, ref z, ref valid, ref age);
					Console.WriteLine("  point of focus ({0:F2}, {1:F2}, {2:F2}) valid {3} age {4} s", x, y, z, valid, age);
					return ok;
				}
				case "show-area":
					return interactor.ShowProjectionArea(projectors, n, contextID, new string[] {w[1]}, 1, w.Length > 2 && w[2] == "cross");
				case "show-targets":
				{
					// show-targets serial x y z [x y z ...]
					vtCalPt[] points = new vtCalPt[(w.Length - 2) / 3];
					for (int i = 0; i < points.Length; i++)
						points[i] = new vtCalPt("T" + (i + 1), new Coord3D(Number(w[2 + 3 * i]), Number(w[3 + 3 * i]), Number(w[4 + 3 * i])), false, false, false, false);
					vtTransform[] xforms = null;
					interactor.GetTransforms(projectors, n, contextID, ref xforms, false);
					vtTransform[] mine = new vtTransform[1];
					foreach (vtTransform t in xforms)
					{
						// The serial's transform is found by name prefix "serial ", and the last
						// match wins. If none matches, mine[0] stays null.
						if (t.name.StartsWith(w[1] + " "))
							mine[0] = t;
					}
					ArrayList sets = new ArrayList();
					sets.Add(points);
					ArrayList sizes = new ArrayList();
					sizes.Add(points.Length);
					return interactor.ShowTargetLocations(projectors, n, contextID, new string[] {w[1]}, 1, sets, sizes, true, mine);
				}
				case "manual":
				{
					bool save = false;
					// Shows the manual calibration form, which the dialog closer can dismiss; save
					// reports whether its points should be kept.
					bool ok = interactor.PopManualCalibrationForm(projectors, n, contextID, w[1], ref save);
					Console.WriteLine("  save calibration points " + save);
					return ok;
				}
				case "menu":
				{
					string selection = "";
					// Passes an empty transform; the selected menu entry comes back in selection
					// and is printed.
					bool ok = interactor.ProjectMenu(projectors, n, contextID, w[1], Path.GetFullPath(w[2]), new vtTransform(), ref selection, false);
					Console.WriteLine("  selected " + selection);
					return ok;
				}
				case "calibrate-pts":
				case "calibrate-ils":
				{
					// calibrate-pts serial points [serial points ...]: from the current transforms
					string[] serials = new string[(w.Length - 1) / 2];
					ArrayList sets = new ArrayList();
					ArrayList sizes = new ArrayList();
					vtTransform[] all = null;
					interactor.GetTransforms(projectors, n, contextID, ref all, false);
					vtTransform[] xforms = new vtTransform[serials.Length];
					for (int i = 0; i < serials.Length; i++)
					{
						serials[i] = w[1 + 2 * i];
						vtCalPt[] points = Points(w[2 + 2 * i]);
						sets.Add(points);
						sizes.Add(points.Length);
						// Each serial's transform is taken from the position of that serial in
						// projectors. A serial outside the context gives index -1, and the lookup
						// throws, which Run counts as a failure.
						xforms[i] = all[Array.IndexOf(projectors, serials[i])];
					}
					ProjectorCal[] cals = new ProjectorCal[serials.Length];
					// Both commands share the parsing above and differ only in which interactor
					// call they make. Each projector's outcome comes back in cals, which is
					// printed one line per projector.
					bool ok = w[0] == "calibrate-pts"
						? interactor.CalibrateProjectorsUsingPts(projectors, n, contextID, serials, serials.Length, xforms, sets, sizes, new string[serials.Length], ref cals)
						: interactor.CalibrateProjectorsUsingILSPtSets(false, projectors, n, contextID, serials, serials.Length, sets, sizes, xforms, ref cals);
					foreach (ProjectorCal cal in cals)
						Console.WriteLine("  {0}: {1}", cal.serial, cal.calSucceeded ? "calibrated" : cal.calStatus);
					return ok;
				}
				case "targets":
				{
					// targets serial points [serial points ...]: calibration and drift targets
					string[] serials = new string[(w.Length - 1) / 2];
					ArrayList sets = new ArrayList();
					ArrayList sizes = new ArrayList();
					for (int i = 0; i < serials.Length; i++)
					{
						serials[i] = w[1 + 2 * i];
						sets.Add(Points(w[2 + 2 * i]));
						// Each entry in sizes is the point count of the set just added, so the two
						// lists stay parallel.
						sizes.Add(((vtCalPt[]) sets[i]).Length);
					}
					return interactor.SetCalAndDriftTargets(projectors, n, contextID, serials, serials.Length, sets, sizes);
				}
				case "update-targets":
					interactor.UpdateCalAndDriftTargetsUsingModel(projectors, n, contextID);
					return true;
				case "recalibrate":
				{
					vtCalPt[] points = Points(w[1]);
					// One points file for the whole context, passed without serials or transforms.
					return interactor.CalibrateProjectorsUsingPts(projectors, n, contextID, points, points.Length);
				}
				case "calpoints":
				{
					vtCalPt[] points = null;
					vtTransform xform = null;
					bool ok = interactor.GetProjectorCalPtsAndModel(projectors, n, contextID, w[1], ref points, ref xform);
					// Marks each point that is flagged as drift or ignored.
					foreach (vtCalPt p in points)
						Console.WriteLine("  {0} ({1:F3}, {2:F3}, {3:F3}){4}{5}", p.name, p.location.X, p.location.Y, p.location.Z, p.driftPt ? " drift" : "", p.ignore ? " ignored" : "");
					Console.WriteLine("  model: status {0} at {1} rotated {2}", xform.status, xform.translation, xform.rotation);
					return ok;
				}
				case "report":
				{
					string status = "", made = "", galvoX = "", galvoY = "", tempC = "", tempF = "", hours = "";
					// The printed status, build, galvo, temperature and hours values are the
					// strings the interactor returns.
					if (!interactor.GetProjectorReportInfo(projectors, n, contextID, w[1], ref status, ref made, ref galvoX, ref galvoY, ref tempC, ref tempF, ref hours))
						return false;
					Console.WriteLine("  calibrated {0}, made {1}, galvos {2} {3}, {4} C, {5} F, {6} h", status, made, galvoX, galvoY, tempC, tempF, hours);
					vtCalReportPt[] points = null;
					vtTransform xform = null;
					vtProjectorParams parameters = new vtProjectorParams();
					if (!interactor.GetCalibrationReportInfo(projectors, n, contextID, w[1], ref points, ref xform, ref parameters))
						return false;
					foreach (vtCalReportPt p in points)
						Console.WriteLine("  {0} {1} {2}: error {3:F4} in, galvo ({4:F0}, {5:F0}) off ({6:F1}, {7:F1})", p.name, p.type, p.state, p.locationError.Magnitude, p.galvoLocation.X, p.galvoLocation.Y, p.galvoLocError.X, p.galvoLocError.Y);
					Console.WriteLine("  transform status {0} at {1} rotated {2}; gainY {3}", xform.status, xform.translation, xform.rotation, parameters.gainY);
					return true;
				}
				case "target-check":
				{
					// target-check serial points iterations usl outfile
					vtCalPt[] points = Points(w[2]);
					ArrayList sets = new ArrayList();
					sets.Add(points);
					ArrayList sizes = new ArrayList();
					sizes.Add(points.Length);
					double sigma = 0, max = 0, cpk = 0;
					string worst = "";
					// w[3] is the iteration count and w[4] the limit passed to the check. The
					// output file is made absolute, while the printed path is the word as typed.
					bool ok = interactor.TargetCheck(projectors, n, contextID, new string[] {w[1]}, 1, sets, sizes, Int32.Parse(w[3]), Number(w[4]), Path.GetFullPath(w[5]), ref sigma, ref max, ref cpk, ref worst);
					Console.WriteLine("  worst {0}: sigma {1:F6} in, max {2:F6} in, Cpk {3:F2}; report in {4}", worst, sigma, max, cpk, w[5]);
					return ok;
				}
				case "tolerances":
					// Drift tolerance first, then calibration tolerance, as in the command line.
					return interactor.SetContextDriftAndCalTolerances(projectors, n, contextID, Number(w[1]), Number(w[2]));
				case "drift-intervals":
					// Both intervals are whole milliseconds.
					return interactor.SetContextDriftIntervals(projectors, n, contextID, Int32.Parse(w[1]), Int32.Parse(w[2]));
				case "search":
					return interactor.SetContextTargetSearchParameters(projectors, n, contextID, Number(w[1]), Number(w[2]));
				case "fine-search":
					return interactor.SetContextFineSearchOption(projectors, n, contextID, w[1] == "on");
				case "ignore-failed":
					return interactor.SetContextIgnoreFailedAutoCal(projectors, n, contextID, w[1] == "on");
				case "drift-pause":
					return interactor.SetDriftCheckerPaused(projectors, n, contextID, w[1] == "on");
				case "remove-drift":
					return interactor.RemoveProjectorsDriftTargets(projectors, n, contextID, w[1]);
				case "poor-reference":
					return interactor.SetProjectorIgnorePoorPositionReference(projectors, n, contextID, w[1], w[2] == "on");
				case "gps":
				{
					// gps [n]: waits for n frames (default 1)
					if (gps == null)
					{
						// Created and subscribed only once; later "gps" commands reuse it and only
						// wait.
						gps = new GPSInteractor();
						gps.GPSReadyEvent		+= new GPSReadyHandler(OnGPSReady);
						gps.OnFrameStatusChange	+= new GPSFrameStatusHandler(OnFrameStatusChange);
					}
					int wanted = w.Length > 1 ? Int32.Parse(w[1]) : 1;
					// This wait has a fixed 10-second limit, unlike "wait-projectors". For
					// example, "gps 3" succeeds once three transforms are available.
					DateTime end = DateTime.Now.AddSeconds(10);
					while (gps.GetNumberofAvailableTransforms() < wanted && DateTime.Now < end)
					{
						Application.DoEvents();
						Thread.Sleep(100);
					}
					return gps.GetNumberofAvailableTransforms() >= wanted;
				}
				case "frames":
					foreach (vtTransform t in gps.GetAvailableTransforms())
						Console.WriteLine("  {0}: status {1} at ({2:F3}, {3:F3}, {4:F3}) rotated ({5:F3}, {6:F3}, {7:F3})", t.name, t.status, t.translation.X, t.translation.Y, t.translation.Z, t.rotation.X, t.rotation.Y, t.rotation.Z);
					return true;
				case "metrology":
				{
					MetrologyStatusData status = null;
					// Looks up the metrology status for the name in w[1], then prints it frame by
					// frame with each frame's detector rays, then the detectors and transmitters.
					if (!gps.GetFrameMetrologyStatus(w[1], ref status))
						return false;
					foreach (GPSFrameStatus frame in status.Frames)
					{
						Console.WriteLine("  frame {0}: tracked {1}", frame.Name, frame.Tracked);
						foreach (DetectorRayStatus ray in frame.DetectorRays)
							Console.WriteLine("    {0} sees {1} at {2:F1}: {3}", ray.Detector, ray.Transmitter, ray.Distance, ray.Visible);
					}
					foreach (GPSDetectorStatus detector in status.Detectors)
						Console.WriteLine("  detector {0}: {1} transmitter pairs", detector.Name, detector.TransmitterPairs.Count);
					foreach (GPSTransmitterStatus transmitter in status.Transmitters)
						Console.WriteLine("  transmitter {0}: {1} monuments", transmitter.Name, transmitter.Monuments.Count);
					return true;
				}
				case "gps-diagnostics":
					gps.ShowDiagnosticForm();
					return true;
				case "frame-setup":
				{
					// frame-setup serial ...: assign frames to these projectors
					ArrayList lasers = new ArrayList();
					// Leases the named lasers and wraps each one in a ProjectionSet for the frame
					// form.
					if (!interactor.LeaseLasers(Rest(w, 1), ref lasers))
						return false;
					ProjectionSet[] sets = new ProjectionSet[lasers.Count];
					for (int i = 0; i < sets.Length; i++)
						sets[i] = new ProjectionSet((Laser3D) lasers[i]);
					// Shown as a modal form, so with --dialogs the closer can dismiss it; the
					// command counts as a success either way.
					new GPSFrameForm(gps, ref sets).ShowDialog();
					return true;
				}
				case "sleep":
					// A plain Thread.Sleep would block the message pump. This loop keeps events
					// and the dialog closer running while it waits the given milliseconds.
					DateTime until = DateTime.Now.AddMilliseconds(Number(w[1]));
					while (DateTime.Now < until)
					{
						Application.DoEvents();
						Thread.Sleep(50);
					}
					return true;
				default:
					// Run catches this and counts the line as failed.
					throw new ArgumentException("unknown command " + w[0]);
			}
		}

		#region Events
		/// <summary>
		/// Each handler only prints its event, indented under the command that was running.
		/// </summary>
		void OnReady(bool ready)
		{
			Console.WriteLine("  ready " + ready);
		}

		void OnProjectionStatusChange(int available)
		{
			Console.WriteLine("  projectors available: " + available);
		}

		void OnProjectionDone(double context)
		{
			Console.WriteLine("  projection done in context " + context);
		}

		void OnCalPtsSent(double context, double projector)
		{
			Console.WriteLine("  calibration points sent: context {0} projector {1}", context, projector);
		}

		void OnProjectorDriftCalFailed(string context, string projector)
		{
			Console.WriteLine("  drift calibration failed: context {0} projector {1}", context, projector);
		}

		void OnGPSReady(bool ready)
		{
			Console.WriteLine("  positioning ready " + ready);
		}

		/// <summary>
		/// Starts at -1 so the first frame count reported is always printed.
		/// </summary>
		int frameCount = -1;

		void OnFrameStatusChange(int frames)
		{
			// Prints only when the count changes, so repeated reports of the same number stay
			// quiet.
			if (frames != frameCount)
				Console.WriteLine("  frames available: " + frames);
			frameCount = frames;
		}
		#endregion

		#region Dialogs
		/// <summary>
		/// Maps each modal form to the time it was first seen by the closer, and is cleared for a
		/// form when the closer acts on it.
		/// </summary>
		Hashtable opened = new Hashtable();

		/// <summary>
		/// Closes each dialog that has been open dialogSeconds with its OK, No, Cancel or Close
		/// button (the first it has), as a user would.
		/// </summary>
		void CloseDialogs(object sender, EventArgs e)
		{
			// Works on a copy because clicking a button can close a form and change
			// Application.OpenForms during the loop.
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				if (!form.Modal)
					continue;
				if (!opened.ContainsKey(form))
					opened[form] = DateTime.Now;
				// For example, with --dialogs 2, a form first seen at time t is closed on the
				// first tick at or after t + 2 s.
				if ((DateTime.Now - (DateTime) opened[form]).TotalSeconds < dialogSeconds)
					continue;
				opened.Remove(form);
				Console.WriteLine("  dialog \"{0}\":{1}", form.Text, Texts(form));
				Button button = null;
				// Buttons are tried in this order, so a box with both OK and Cancel gets OK, and a
				// Yes/No box gets No.
				foreach (string text in new string[] {"OK", "No", "Cancel", "Close"})
				{
					if (button == null)
						button = FindButton(form, text);
				}
				if (button != null)
					button.PerformClick();
				else
					form.DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Depth-first search in the order of the Controls collection, returning the first match.
		/// </summary>
		static Button FindButton(Control control, string text)
		{
			foreach (Control child in control.Controls)
			{
				Button button = child as Button;
				// The "&" of a mnemonic is stripped, so a button labelled "&OK" matches "OK";
				// hidden or disabled buttons are skipped.
				if (button != null && button.Visible && button.Enabled && button.Text.Replace("&", "") == text)
					return button;
				button = FindButton(child, text);
				if (button != null)
					return button;
			}
			return null;
		}

		/// <summary>
		/// Gathers label text, with line breaks turned into spaces, and list rows from the whole
		/// control tree, each piece starting with a space.
		/// </summary>
		static string Texts(Control control)
		{
			string texts = "";
			foreach (Control child in control.Controls)
			{
				if (child is Label || child is ListView)
					texts += " " + (child is ListView ? Rows((ListView) child) : child.Text.Replace("\n", " "));
				// Recurses into every child, so text inside panels and group boxes is included.
				texts += Texts(child);
			}
			return texts;
		}

		/// <summary>
		/// Each item prints as "[texts... checked]" or "[texts... unchecked]". The first subitem is
		/// the item's own text.
		/// </summary>
		static string Rows(ListView list)
		{
			string rows = "";
			foreach (ListViewItem item in list.Items)
			{
				rows += "[";
				foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
					rows += sub.Text + " ";
				rows += (item.Checked ? "checked" : "unchecked") + "]";
			}
			return rows;
		}
		#endregion

		#region Parsing
		/// <summary>
		/// A double-quoted run becomes one word without its quotes, and anything else splits on
		/// whitespace. For example, text "two words" 1 gives [text, two words, 1], and "" gives an
		/// empty word.
		/// </summary>
		static string[] Words(string line)
		{
			ArrayList words = new ArrayList();
			foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
				words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
			return words.ToArray(typeof(string)) as string[];
		}

		/// <summary>
		/// Everything from first to the end of words.
		/// </summary>
		static string[] Rest(string[] words, int first)
		{
			return Rest(words, first, words.Length);
		}

		/// <summary>
		/// The words from first up to (not including) end.
		/// </summary>
		static string[] Rest(string[] words, int first, int end)
		{
			// Math.Max makes an empty result when end is not after first, as in "context 1" with
			// first = 2.
			string[] rest = new string[Math.Max(0, end - first)];
			Array.Copy(words, first, rest, 0, rest.Length);
			return rest;
		}

		/// <summary>
		/// Calibration points from a file of lines "name x y z [drift]" (inches).
		/// </summary>
		static vtCalPt[] Points(string file)
		{
			// Coordinates are read as written, with no conversion to feet.
			ArrayList points = new ArrayList();
			foreach (string line in File.ReadAllLines(file))
			{
				string[] w = Words(line.Trim());
				// Lines with fewer than four words, or whose first word starts with "#", are
				// skipped; words after the fifth are ignored.
				if (w.Length < 4 || w[0].StartsWith("#"))
					continue;
				// A point is a drift target only when the fifth word is exactly "drift".
				points.Add(new vtCalPt(w[0], new Coord3D(Number(w[1]), Number(w[2]), Number(w[3])), w.Length > 4 && w[4] == "drift", false, false, false));
			}
			return points.ToArray(typeof(vtCalPt)) as vtCalPt[];
		}

		static double Number(string word)
		{
			// Throws FormatException on a word that is not a number, and Run counts that line as
			// failed.
			return Double.Parse(word, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Three words from first as a point in feet (they are inches).
		/// </summary>
		static Coord3D Inches(string[] words, int first)
		{
			// Dividing by 12 turns inches into feet. For example, "24 36 0" becomes (2, 3, 0).
			return new Coord3D(Number(words[first]), Number(words[first + 1]), Number(words[first + 2])) / 12;
		}
		#endregion
	}
}
