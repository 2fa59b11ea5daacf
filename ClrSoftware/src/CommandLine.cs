using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// Non-interactive runs: connects to host:port, then either builds the Action named by the
    /// keyword (the class name without "Action", e.g. ToolingBall, or MCM for the relative MCM
    /// calibration), hands it all the words after host:port through SetParameters and prints the
    /// LogFileString of its result (and its points where that holds only the label); an action
    /// whose SetParameters takes no words (RobustHole) takes Name=value words for its properties
    /// instead, and MCM takes the nominal ball points x,y,z after its label and radius; or runs the catalogue's target of that name on the input
    /// geometry x,y,z (points, user units and frame) or x,y,z,i,j,k (a point and a direction),
    /// with settings given as Name=value, and prints its output geometry (XYZ) and status. Exit code 0 on success, 1 on a failed run, 2 on bad arguments.
    /// </summary>
    static class CommandLine
    {
        /// <summary>How long a run may take (the FlipTest and MCM targets wait up to 120 s).</summary>
        private const int c_nRunTimeoutMS = 300000;

        public static int Run(string[] args)
        {
            ClrController controller = new ClrController();
            try
            {
                string strError = Connect(controller.Session, args[0]);
                if (strError != null)
                {
                    Console.Error.WriteLine("Cannot connect to {0}: {1}", args[0], strError);
                    return 1;
                }

                string[] substrs = new string[args.Length - 1];
                Array.Copy(args, 1, substrs, 0, substrs.Length);

                // Some targets share their name with an action (ToolingBall, Trihedral, Hole,
                // EdgeSearch): input geometry words pick the target.
                ITargetDescriptor target = null;
                foreach (ITargetDescriptor desc in controller.TargetCatalog.LoadedTargets)
                {
                    if (String.Compare(desc.Name, substrs[0], true, CultureInfo.InvariantCulture) == 0)
                        target = desc;
                }
                if (target != null && IsGeometry(substrs))
                    return RunTarget(controller, target, substrs);

                Ralronix.CLR.Controller.Action action = CreateAction(substrs[0]);
                if (action != null)
                    return RunAction(controller, action, substrs);
                if (target != null)
                    return RunTarget(controller, target, substrs);

                Console.Error.WriteLine("{0} is neither an action nor a target. Targets:", substrs[0]);
                foreach (ITargetDescriptor desc in controller.TargetCatalog.LoadedTargets)
                    Console.Error.WriteLine("  {0}", desc.Name);
                return 2;
            }
            finally
            {
                if (controller.Session.Connection.Connected)
                    controller.Session.Connection.Disconnect();
            }
        }

        /// <summary>Connects and waits for the session handshake; null, or the reason it failed.</summary>
        private static string Connect(Session session, string strHost)
        {
            int nColon = strHost.LastIndexOf(':');
            int nPort;
            if (nColon <= 0 || !Int32.TryParse(strHost.Substring(nColon + 1), out nPort))
                return "expected host:port";

            IPAddress ip;
            if (!IPAddress.TryParse(strHost.Substring(0, nColon), out ip))
                ip = Dns.GetHostEntry(strHost.Substring(0, nColon)).AddressList[0];

            ManualResetEvent done = new ManualResetEvent(false);
            string strError = null;
            session.Connection.OnBeginConnectComplete += delegate(object sender, ConnectionArgs e)
            {
                if (e.Error != null)
                    strError = e.Error.Message;
                done.Set();
            };
            session.Connection.BeginConnect(new IPEndPoint(ip, nPort), "", session.Prefs.AutoConnectTimeout);
            done.WaitOne();
            if (strError == null && !session.Connection.Connected)
                strError = "no connection";
            return strError;
        }

        /// <summary>True when every word after the keyword is numbers separated by commas.</summary>
        private static bool IsGeometry(string[] substrs)
        {
            double v;
            for (int i = 1; i < substrs.Length; i++)
            {
                string[] words = substrs[i].Split(',');
                if (substrs[i].IndexOf('=') > 0)
                    continue;
                if (words.Length < 3)
                    return false;
                foreach (string word in words)
                    if (!Double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                        return false;
            }
            return substrs.Length > 1;
        }

        /// <summary>The Action whose class name is the keyword followed by "Action", or null.</summary>
        private static Ralronix.CLR.Controller.Action CreateAction(string strKeyword)
        {
            string strName = String.Compare(strKeyword, "MCM", true, CultureInfo.InvariantCulture) == 0 ?
                "RelativeMCMCalibrationAction" : strKeyword + "Action";
            foreach (Type t in typeof(ClrController).Assembly.GetTypes())
            {
                if (t.IsSubclassOf(typeof(Ralronix.CLR.Controller.Action)) && !t.IsAbstract &&
                    String.Compare(t.Name, strName, true, CultureInfo.InvariantCulture) == 0)
                {
                    // UserScanAction takes only its metrology flag, which its SetParameters sets again.
                    if (t.GetConstructor(Type.EmptyTypes) == null)
                        return (Ralronix.CLR.Controller.Action)Activator.CreateInstance(t, new object[] { false });
                    return (Ralronix.CLR.Controller.Action)Activator.CreateInstance(t);
                }
            }
            return null;
        }

        private static int RunAction(ClrController controller, Ralronix.CLR.Controller.Action action, string[] substrs)
        {
            try
            {
                // RobustHoleAction takes no words: its properties are set by name instead.
                if (!action.SetParameters(substrs) && !SetProperties(action, substrs))
                {
                    Console.Error.WriteLine("Wrong parameters for {0}.", substrs[0]);
                    return 2;
                }
                // The relative MCM calibration measures the balls at the nominal points x,y,z
                // that follow its label and radius (one view).
                RelativeMCMCalibrationAction mcm = action as RelativeMCMCalibrationAction;
                if (mcm != null)
                {
                    MList<AzElRange> view = new MList<AzElRange>();
                    for (int i = 3; i < substrs.Length; i++)
                        view.Add(new AzElRange(ParsePoint(substrs[i])));
                    mcm.TruthPoints.Add(view);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", substrs[0], ex.Message);
                return 2;
            }

            ManualResetEvent done = new ManualResetEvent(false);
            ActionData result = null;
            action.OnActionComplete += delegate(object sender, ActionDataEventArgs e)
            {
                result = e.Data;
                done.Set();
            };
            action.Execute(controller);
            if (!done.WaitOne(c_nRunTimeoutMS, false))
            {
                controller.StopAll();
                Console.Error.WriteLine("{0} timed out.", substrs[0]);
                return 1;
            }
            string strLog = result.LogFileString();
            Console.WriteLine(strLog);
            // The log lines of moves, scans and the MCM calibration hold only the label: their
            // points follow.
            if (strLog == result.Label)
            {
                AsiPoint3DCollection points = result.GetMeasurementPoints();
                if (result is MovePositionActionData)
                    points.Add(((MovePositionActionData)result).ConverterPoint);
                foreach (AsiPoint3D pt in points)
                    Console.WriteLine(Xyz(new AzElRange(pt)));
                if (result is RelativeMCMCalibrationActionData)
                    Console.WriteLine("Confidence {0}", ((RelativeMCMCalibrationActionData)result).Confidence);
            }
            if (!IsSuccess(result.ErrorCode))
                Console.Error.WriteLine("Error {0} {1}", (int)result.ErrorCode, result.ErrorString);
            return IsSuccess(result.ErrorCode) ? 0 : 1;
        }

        /// <summary>
        /// Sets the action's properties from the words Name=value, each in the unit the
        /// property holds (metres, radians); false if a word is not of that form.
        /// </summary>
        private static bool SetProperties(Ralronix.CLR.Controller.Action action, string[] substrs)
        {
            for (int i = 1; i < substrs.Length; i++)
            {
                int nEquals = substrs[i].IndexOf('=');
                if (nEquals <= 0)
                    return false;
                System.Reflection.PropertyInfo pi = action.GetType().GetProperty(substrs[i].Substring(0, nEquals),
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (pi == null || !pi.CanWrite)
                    throw new ArgumentException(String.Format("{0} has no property {1}.", substrs[0], substrs[i].Substring(0, nEquals)));
                pi.SetValue(action, Convert.ChangeType(substrs[i].Substring(nEquals + 1), pi.PropertyType, CultureInfo.InvariantCulture), null);
            }
            return substrs.Length > 1;
        }

        /// <summary>The point x,y,z given in user units, in internal units.</summary>
        private static AsiPoint3D ParsePoint(string strWord)
        {
            string[] words = strWord.Split(',');
            if (words.Length != 3)
                throw new FormatException(String.Format("{0}: expected x,y,z", strWord));
            return DisplayFormat.TheInstance.UserUnitsToPointUnits(new AsiPoint3D(
                Double.Parse(words[0], CultureInfo.InvariantCulture),
                Double.Parse(words[1], CultureInfo.InvariantCulture),
                Double.Parse(words[2], CultureInfo.InvariantCulture)));
        }

        private static int RunTarget(ClrController controller, ITargetDescriptor desc, string[] substrs)
        {
            ITarget target = desc.CreateNewTargetInstance();
            try
            {
                target.Reset();
                foreach (string strWord in substrs)
                {
                    int nEquals = strWord.IndexOf('=');
                    if (nEquals > 0)
                        SetSetting(target, desc, strWord.Substring(0, nEquals), strWord.Substring(nEquals + 1));
                }
                target.InputGeometry = InputGeometry(desc, substrs);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", desc.Name, ex.Message);
                return 2;
            }

            ManualResetEvent done = new ManualResetEvent(false);
            TargetOutputGeometry result = null;
            target.OnTargetStatus += delegate(object sender, TargetStatusEventArgs e)
            {
                Console.Error.WriteLine(e.Status);
            };
            // Most targets report each result as progress and finish with the status only.
            target.OnTargetProgress += delegate(object sender, TargetOutputGeometry e)
            {
                PrintGeometry(e);
            };
            target.OnTargetFinished += delegate(object sender, TargetOutputGeometry e)
            {
                result = e;
                done.Set();
            };
            target.BeginExecute(controller);
            if (!done.WaitOne(c_nRunTimeoutMS, false))
            {
                target.CancelExecution();
                Console.Error.WriteLine("{0} timed out.", desc.Name);
                return 1;
            }
            PrintGeometry(result);
            Console.WriteLine("Status {0} {1}", result.Error, result.ErrorString);
            return IsSuccess(result.Error) ? 0 : 1;
        }

        private static bool IsSuccess(ClrError err)
        {
            return err == ClrError.NoError || (int)err == 0;
        }

        /// <summary>
        /// Sets the setting Name=value of the target; lengths and angles are in user units.
        /// </summary>
        private static void SetSetting(ITarget target, ITargetDescriptor desc, string strName, string strValue)
        {
            foreach (SettingDescriptor sd in desc.Settings)
            {
                if (String.Compare(sd.Name, strName, true, CultureInfo.InvariantCulture) != 0)
                    continue;
                object value;
                if (sd.SettingType == typeof(bool))
                {
                    value = Boolean.Parse(strValue);
                }
                else
                {
                    DisplayFormat fmt = DisplayFormat.TheInstance;
                    double v = Double.Parse(strValue, CultureInfo.InvariantCulture);
                    if (sd.UnitType == SettingDescriptor.SettingUnitType.Length)
                        v = fmt.UserUnitsToLinearUnits(v);
                    else if (sd.UnitType == SettingDescriptor.SettingUnitType.Angle)
                        v = fmt.UserUnitsToAngularUnits(v);
                    value = Convert.ChangeType(v, sd.SettingType, CultureInfo.InvariantCulture);
                }
                target.SetSettingValue(sd.Name, value);
                return;
            }
            throw new ArgumentException(String.Format("{0} has no setting {1}.", desc.Name, strName));
        }

        /// <summary>
        /// Input geometry from the words after the target name. Points x,y,z make a point, a
        /// point group, point pairs or one point group; vectors x,y,z,i,j,k (Point2 = point +
        /// direction) a vector or a vector group; x,y,z,i,j,k,r a circle of radius r. Of these the first kind
        /// the target accepts is taken; if it accepts none, the target is given the first and
        /// reports it.
        /// </summary>
        private static TargetInputGeometry InputGeometry(ITargetDescriptor desc, string[] substrs)
        {
            DisplayFormat fmt = DisplayFormat.TheInstance;
            List<AzElRange> points = new List<AzElRange>();
            List<AzElRangeVector> vectors = new List<AzElRangeVector>();
            double rRadius = 0;
            for (int i = 1; i < substrs.Length; i++)
            {
                if (substrs[i].IndexOf('=') > 0)
                    continue;
                string[] words = substrs[i].Split(',');
                double[] v = new double[words.Length];
                for (int k = 0; k < words.Length; k++)
                    v[k] = Double.Parse(words[k], CultureInfo.InvariantCulture);
                if (v.Length != 3 && v.Length != 6 && v.Length != 7)
                    throw new FormatException(String.Format("{0}: expected x,y,z or x,y,z,i,j,k", substrs[i]));

                AsiPoint3D pt = fmt.UserUnitsToPointUnits(new AsiPoint3D(v[0], v[1], v[2]));
                if (v.Length == 3)
                {
                    points.Add(new AzElRange(pt));
                    continue;
                }
                AsiVector3D dir = fmt.UserUnitsToVectorUnits(new AsiVector3D(v[3], v[4], v[5]));
                vectors.Add(new AzElRangeVector(new AzElRange(pt), new AzElRange(pt + dir)));
                if (v.Length == 7)
                    rRadius = fmt.UserUnitsToLinearUnits(v[6]);
            }
            if (points.Count > 0 && vectors.Count > 0)
                throw new FormatException("Give either points or vectors.");

            List<TargetInputGeometry> candidates = new List<TargetInputGeometry>();
            if (points.Count == 1)
                candidates.Add(new InputGeometryPoint(points[0]));
            if (points.Count > 0)
            {
                candidates.Add(new InputGeometryPointGroup(points));
                if (points.Count % 2 == 0)
                {
                    List<AzElRange[]> pairs = new List<AzElRange[]>();
                    for (int i = 0; i < points.Count; i += 2)
                        pairs.Add(new AzElRange[] { points[i], points[i + 1] });
                    candidates.Add(new InputGeometryPointToPoint(pairs));
                }
                List<List<AzElRange>> groups = new List<List<AzElRange>>();
                groups.Add(points);
                candidates.Add(new InputGeometryGroupPointGroup(groups));
            }
            if (vectors.Count == 1 && rRadius > 0)
                candidates.Add(new InputGeometryCircle(vectors[0], rRadius));
            if (vectors.Count == 1)
                candidates.Add(new InputGeometryVector(vectors[0]));
            if (vectors.Count > 0)
                candidates.Add(new InputGeometryVectorGroup(vectors));
            if (candidates.Count == 0)
                throw new FormatException("No input geometry given.");

            foreach (TargetInputGeometry geometry in candidates)
                if (Array.IndexOf(desc.InputGeometryType, geometry.GetType()) >= 0)
                    return geometry;
            return candidates[0];
        }

        private static string Xyz(AzElRange aer)
        {
            DisplayFormat fmt = DisplayFormat.TheInstance;
            AsiPoint3D pt = fmt.PointUnitsToUserUnits(aer.ToAsiPoint3D());
            return String.Format(CultureInfo.InvariantCulture, "{0:F3},{1:F3},{2:F3}", pt.X, pt.Y, pt.Z);
        }

        private static void PrintVector(AzElRangeVectorQuality vec)
        {
            Console.WriteLine("Vector {0} {1} Quality {2}", Xyz(vec.Point), Xyz(vec.Point2), vec.Quality);
        }

        /// <summary>Prints the output geometry, XYZ in user units.</summary>
        private static void PrintGeometry(TargetOutputGeometry output)
        {
            if (output is PointOutputGeometry)
            {
                foreach (AzElRangeQuality pt in ((PointOutputGeometry)output).Points)
                    Console.WriteLine("Point {0} Quality {1}", Xyz(pt), pt.Quality);
            }
            else if (output is VectorOutputGeometry)
            {
                foreach (AzElRangeVectorQuality vec in ((VectorOutputGeometry)output).Vectors)
                    PrintVector(vec);
            }
            else if (output is FrameOutputGeometry)
            {
                DisplayFormat fmt = DisplayFormat.TheInstance;
                foreach (FrameQuality frame in ((FrameOutputGeometry)output).Frames)
                    Console.WriteLine("Frame {0} Alpha {1} Beta {2} Gamma {3} Quality {4}",
                        Xyz(new AzElRange(frame.Origin)),
                        fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(frame.Matrix.Alpha)),
                        fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(frame.Matrix.Beta)),
                        fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(frame.Matrix.Gamma)), frame.Quality);
            }
            else if (output is SinglePointOutputGeometry)
            {
                AzElRangeQuality pt = ((SinglePointOutputGeometry)output).Point;
                Console.WriteLine("Point {0} Quality {1}", Xyz(pt), pt.Quality);
            }
            else if (output is CircleOutputGeometry)
            {
                CircleOutputGeometry circle = (CircleOutputGeometry)output;
                PrintVector(circle.Vector);
                Console.WriteLine("Radius {0}", DisplayFormat.TheInstance.FormatLinearToString(
                    DisplayFormat.TheInstance.LinearUnitsToUserUnits(circle.Radius)));
            }
            else if (output is SingleVectorOutputGeometry)
            {
                PrintVector(((SingleVectorOutputGeometry)output).Vector);
            }
        }
    }
}
