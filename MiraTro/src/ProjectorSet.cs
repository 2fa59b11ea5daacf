/*
 * Manages a set of laser projectors as one display context. It loads galvo parameter, linearity,
 * timing and target files, and calibrates projectors automatically, in two stages (four points,
 * then all targets) or through a manual guide dialog. It also reports status, poses and check
 * statistics, and keeps a map from client object IDs to display-list indexes. Client values are in
 * inches and degrees, while the projector objects take feet and radians, so most methods divide or
 * multiply by 12 and by π/180 at that boundary. Nearly every per-projector method resolves a
 * serial to a 3D laser and sends target and model work to its frame when it has one, otherwise to
 * the laser itself. Background calibrations run on the thread pool and are counted in the shared
 * calQueue field, which AutoCalibrateUsingPts polls until it reaches zero.
 * InitializeForPointOfFocusEventStorage must run before focus events arrive or GetLastPointOfFocus
 * is called.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Obratec.Resources;
using Obratec.DataBinding;
using Obratec.Coordinates;
using Obratec.CoreLaser.Files;
using Obratec.CoreLaser.Optics;
using Obratec.CoreLaser.Targets;
using Obratec.CoreLaser.Targets.ParallelProjectorLocators;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Projection.Projection2D;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.CoreLaser.Projection.Projection3D.Controls;

using Obratec.CoreLaser.Projection.Clipping;
using Obratec.CoreLaser.Projection.Annotation;
using Obratec.CoreLaser.Projection.FocusMonitoring;

namespace MiraTro
{
	public class ProjectorSet : Obratec.CoreLaser.Projection.DisplayContext
	{
        /// <summary>
        /// Receives the calibration-point requests and the frame drift-failure notices that this
        /// set forwards.
        /// </summary>
        private ProjectionInteractor inter;

        /// <summary>
        /// Set name. It is appended after the serial in transform names, passed with frame
        /// drift-failure notices, and parsed as a number by SendCalPtsToInteractor after spaces and
        /// brackets are trimmed.
        /// </summary>
        public string name;
        /// <summary>
        /// Parallel to the projector order of this set. GetParentFrameName and GetTransforms read
        /// entry i for projector i and SetTransforms writes it, so the array needs at least Count
        /// entries.
        /// </summary>
        public string[] parentFrameNames;

		/// <summary>
		/// Keys are client IDs, handed out in increasing order by
		/// AddEntryToProjectedObjectHashTable. Values are display-list indexes. IDs and indexes
		/// rise together, so a removal can shift every later index down by one.
		/// </summary>
		public Hashtable		projectedObjects = new Hashtable();		// add a mapping between user object IDs and object indexes in the displaylist

        /// <summary>
        /// One record per projector, in set order, created by InitializeForPointOfFocusEventStorage
        /// and updated by FocusEventHandler. It stays null until that initialization runs.
        /// </summary>
        public PointOfFocus[]			pointsOfFocus;

        /// <summary>
        /// Unit-size marker outline used for target boxes. After GetPolygon2D prepends the last
        /// point, the path traces all four sides of a unit square centred on the origin plus a
        /// spoke from one corner into the centre and back.
        /// </summary>
        protected static readonly double[]		box_x = new double[] {-0.5, 0.5, 0.5, 0.0, 0.5, -0.5};
        protected static readonly double[]		box_y = new double[] {-0.5, -0.5, 0.5, 0.0, 0.5, 0.5};

        /// <summary>
        /// Maps each laser's display-list builder back to its laser, so FocusEventHandler can tell
        /// which projector raised a Focused event.
        /// </summary>
        private Dictionary<Obratec.CoreLaser.Projection.Projection3D.DisplayListBuilder3D, Obratec.CoreLaser.Projection.Projection3D.Laser3D>
                displayBuilders;

        /// <summary>
        /// Highest client ID currently in projectedObjects, or 0 when the map is empty. The next
        /// object added gets this value plus one.
        /// </summary>
        public int               currentProjectedObjectID;

        /// <summary>
        /// Number of background calibrations queued but not yet finished. SpawnCalThreadProc raises
        /// it, CalThreadProc lowers it, and AutoCalibrateUsingPts sleeps until it reads zero.
        /// </summary>
        public int				 calQueue;

        /// <summary>
        /// True until the first AutoCalibrateUsingPts pass ends. Only while it is true can that
        /// method fall back to calibrating from a cal file.
        /// </summary>
        private bool             firstCal;
        /// <summary>
        /// Projection tolerances are stored in feet. SetContextProjectionTolerances divides the
        /// client's inch values by 12, so this 0.00125 default is 0.015 inch and the two 0.0025
        /// defaults are 0.03 inch.
        /// </summary>
        public double            polygonErrorTolerance;
        public double            textErrorTolerance;
        public double            menuErrorTolerance;
        public double            autoFocusDistanceTolerance;
        /// <summary>
        /// Search radius in feet (SetContextTargetSearchParameters divides by 12, so the 0.25
        /// default is 3 inches). Locators search a box twice this size, and ShowTargetLocations
        /// sizes its marker boxes from it.
        /// </summary>
        public double            targetSearchBoxRadius;
        /// <summary>
        /// Projecting distance given to target searches when the model is not valid. It is stored
        /// exactly as the client passes it, with no unit conversion.
        /// </summary>
        public double            targetSearchEstimatedDistance;
        /// <summary>
        /// Converted to milliseconds when handed to a calibrator, so the 120 default becomes
        /// 120000.
        /// </summary>
        public double            calibrationTimeOutSeconds;
		/// <summary>
		/// When true, failed or missing calibrations do not open the manual target dialog.
		/// AutoCalibrateUsingPts skips the dialog for uncalibrated projectors, and both change
		/// handlers skip their recovery step.
		/// </summary>
		public bool              ignoreFailedAutoCal;
		/// <summary>
		/// Copied into each locator's SlowScan flag when targets are built. SetFineSearch copies it
		/// onto targets that already exist.
		/// </summary>
		public bool				fineSearch;

		/// <summary>
		/// Sets defaults in internal units: feet for tolerances and the search radius, seconds for
		/// the timeout. The projector collection itself is inherited from the display context base.
		/// </summary>
		public ProjectorSet(ProjectionInteractor _inter) : base()
		{
			inter = _inter;

			polygonErrorTolerance = 0.00125;
			textErrorTolerance = 0.0025;
			menuErrorTolerance = 0.0025;
			// One tenth of an inch expressed in feet (0.1 / 12).
			autoFocusDistanceTolerance = 0.008333333333333333;
			targetSearchBoxRadius = 0.25;
			targetSearchEstimatedDistance = 10;
			calibrationTimeOutSeconds = 120;
			fineSearch = false;
			calQueue = 0;
			firstCal = true;
		}

        /// <summary>
        /// Must run after the projectors are in the set and before GetLastPointOfFocus. Each call
        /// builds a fresh builder map and subscribes the focus handler again, so calling it twice
        /// makes the handler run twice per event.
        /// </summary>
        public void InitializeForPointOfFocusEventStorage()
        {

            pointsOfFocus = new PointOfFocus[Count];

            //
            // Create display list builders
            //
            displayBuilders =
                new Dictionary<Obratec.CoreLaser.Projection.Projection3D.DisplayListBuilder3D, Obratec.CoreLaser.Projection.Projection3D.Laser3D>();


            // The loop variable is typed as Laser3D, so a set member of another ILaser3D type
            // throws InvalidCastException here.
            foreach (Obratec.CoreLaser.Projection.Projection3D.Laser3D laser in this)
            {
                laser.DisplayListBuilder.Focused +=
                    new FocusedEventHandler(FocusEventHandler);

                displayBuilders.Add(laser.DisplayListBuilder, laser);

            }

            // Records are labelled with the 2D serial number. FocusEventHandler finds a record by
            // comparing its laser's resource name with this string.
            for (int i = 0; i < Count; i++)
            {
                pointsOfFocus[i] = new PointOfFocus();
                pointsOfFocus[i].projector = this[i].Laser2D.SerialNumber;
            }

        }

        /// <summary>
        /// Returns the remaining projector count whether or not the name was found. A failed lookup
        /// is swallowed and nothing is removed.
        /// </summary>
        public int RemoveProjector(string name)
        {
            try
            {
                Remove(this[name]);
            }
            catch (Exception e)
            {
                return Count;
            }
            return Count;
        }

        /// <summary>
        /// Queues CalThreadProc with the ProjectorCal as its state and then raises the counter.
        /// Each call is matched by one CalThreadProc run that lowers the counter again once the
        /// calibration has finished.
        /// </summary>
        public void SpawnCalThreadProc(ProjectorCal cal)
        {
                ThreadPool.QueueUserWorkItem(
                    new WaitCallback(CalThreadProc),
                    cal);
                calQueue++;
        }

        /// <summary>
        /// Thread-pool worker for SpawnCalThreadProc, and obj must be a ProjectorCal. If the serial
        /// is not in the set, it returns at once and leaves the ProjectorCal flags untouched.
        /// </summary>
        public void CalThreadProc(Object obj)
        {
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
            ILaser3D laser3;

            try
            {
                laser3 = this[((ProjectorCal)obj).serial];
            }
            catch (Exception e)
            {
                return;
            }
            // Calibration runs on the frame when the projector has one, otherwise on the 3D laser.
            ILaser2D laser2 = laser3.Laser2D;
            if (laser2.ProjectorFrame == null)
            {
                laser = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser3.Laser2D.ProjectorFrame;
                laser = laser4;
            }
            // The status is preset to the success text and replaced by the exception message only
            // if AutoCalibrate throws. The check below tells success from failure by comparing
            // this text.
            try
            {
                ((ProjectorCal)obj).calStatus = "Calibration Succeeded";
                laser.AutoCalibrate();
            }
            catch (Exception e)
            {
                ((ProjectorCal)obj).calStatus = e.Message;
            }
            // A successful run also sets saveModel, telling the caller the new model may be kept.
            if (((ProjectorCal)obj).calStatus == "Calibration Succeeded")
            {
                ((ProjectorCal)obj).calSucceeded = true;
                ((ProjectorCal)obj).saveModel = true;
            }
            ((ProjectorCal)obj).calDone = true;
            // calDone is set before the counter drops, so once calQueue reads zero each worker
            // that got this far has already published its result.
            calQueue--;
        }

        /// <summary>
        /// Loads the client point sets as targets and applies any supplied pose. Each listed
        /// projector is then calibrated synchronously (from a cal file or the manual dialog) when
        /// it has no valid model and no pose, or queued for a background AutoCalibrate otherwise.
        /// The call then blocks, polling once a second, until all queued work ends. It returns true
        /// only if every projCals entry up to numProjectorsToSet reports success. projCals must be
        /// allocated by the caller, and projectorsToSet needs at least projCals.Length entries.
        /// </summary>
        public bool AutoCalibrateUsingPts(string[] projectorsToSet, int numProjectorsToSet, vtTransform[] xForms, ArrayList calPtSets, ArrayList calPtSetSizes, string[] obratecCalFiles, ref ProjectorCal[] projCals)
        {
            // Each projector needs its own point set, matched by position in the two lists.
            if (calPtSets.Count != numProjectorsToSet)
            {
                return false;
            }

            // Initial tolerances etc.
            SetCalAndDriftTargets(projectorsToSet, numProjectorsToSet, calPtSets, calPtSetSizes);

            // Set up the projectorCals
            calQueue = 0;
            bool success = true;
            // Every slot gets a fresh ProjectorCal, so results from an earlier call are discarded.
            for (int j = 0; j < projCals.Length; j++)
            {
                projCals[j] = new ProjectorCal(projectorsToSet[j]);
            }

            // xForms and obratecCalFiles are indexed alongside projectorsToSet and must have at
            // least numProjectorsToSet entries.
            for (int i = 0; i < numProjectorsToSet; i++)
            {
                string laserSerial = projectorsToSet[i];

                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
                Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
                try
                {
                    // An unknown serial returns false at once, before the wait loop further down.
                    laser3 = this[laserSerial];
                }
                catch (Exception e)
                {
                    return false;
                }
                ILaser2D laser2 = laser3.Laser2D;
                if (laser2.ProjectorFrame == null)
                {
                    laser = laser3;
                }
                else
                {
                    ILaserFrame laser4 = laser3.Laser2D.ProjectorFrame;
                    laser = laser4;
                }

                // ensure laser params valid
                EnsureValidLaserParameters(laser.Laser2D.SerialNumber);

                // Status 2 marks a supplied pose. Rotation arrives in degrees and translation in
                // inches, so a 90-degree turn becomes π/2 and 120 inches becomes 10 feet before
                // assignment.
                if (xForms[i].status == 2)
                {
                    Coord3D rot = (new Coord3D(xForms[i].rotation.X, xForms[i].rotation.Y, xForms[i].rotation.Z) * Math.PI) / 180;

                    Coord3D loc = new Coord3D(xForms[i].translation.X, xForms[i].translation.Y, xForms[i].translation.Z) / 12;
                    laser.Orientation = rot;
                    laser.Location = loc;

                    // Recomputes the galvo positions of non-ignored targets through the model, but
                    // only when the model already reports valid.
                    UpdateCalTargetsUsingModel(laserSerial);
                }
                // Background calibration from the client's targets is queued only when the model
                // is valid or a pose was supplied. Otherwise a cal file or the manual dialog is
                // used.
                if (!(laser.Model.Valid || xForms[i].status == 2))
                {
                    // no persisted transform
                    // -- obratec cal data available?   
                    if (firstCal && obratecCalFiles[i].Length > 1)
                    {
                        // Taken only on the first call on this instance and only for a file path
                        // longer than one character. This branch runs on the calling thread.
                        success = CalibrateProjectorUsingObratecCalFile(laserSerial, obratecCalFiles[i], true, ref (projCals[i].calStatus));
                    }
                    else    // try targets (if one exists, possibly from the vtc file)
                    {
                        // With ignoreFailedAutoCal set, the projector is only marked done. success
                        // keeps its earlier value, and the final loop reports the failure because
                        // calSucceeded stays false.
                        if (ignoreFailedAutoCal == false)
                        {
                            if (obratecCalFiles[i].Length > 1)
                            {
                                // The file's targets replace those just built from the client
                                // points before the dialog opens.
                                LoadTargets(laserSerial, obratecCalFiles[i]);
                            }
                            success = PopManualTargetLocationForm(laserSerial, ref(projCals[i].calStatus), ref (projCals[i].savePts));
                        }
                    }
                    // These projectors finish synchronously, so they are marked done here rather
                    // than by CalThreadProc.
                    projCals[i].calDone = true;
                    if (success)
                    {
                        projCals[i].calSucceeded = true;
                    }
                }
                else
                {
                    try
                    {
                        // Refine level 3 is used for a bare laser and 5 for a framed one. The
                        // prediction and parameter-reset flags are turned on before the
                        // calibration is queued.
                        laser.Model.PositionParametersLocked = false;

                        if(laser2.ProjectorFrame == null)
                            laser.Model.RefineLevel = 3;
                        else
                            laser.Model.RefineLevel = 5;

                        laser.EnablePrediction = true;
                        laser.ResetParameters = true;
                        laser.Model.PositionParametersLocked = false;
                    }
                    catch (Exception e)
                    {
                        projCals[i].calStatus = e.Message;
                        success = false;
                        // A failure while preparing the model skips queuing. calSucceeded stays
                        // false, and the final check reports the failure.
                        continue;
                    }
                    SpawnCalThreadProc(projCals[i]);
                }
            }
            // From now on the cal-file branch above is off for this instance.
            firstCal = false;
            // Polls once per second. The calling thread blocks until every queued CalThreadProc
            // has lowered the counter.
            while (calQueue != 0)
            {
                Thread.Sleep(1000);
            }
            // The result comes from the per-projector flags as well as the running success value,
            // so one failure anywhere returns false.
            for (int i = 0; i < numProjectorsToSet; i++)
            {
                if (!projCals[i].calSucceeded)
                {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Exports the current targets and pose in client units: positions times 12 (feet to
        /// inches) and rotation in degrees. Status 2 means the model is valid and 0 that it is not.
        /// The transform name is the serial, a space and the set name. Any exception returns false
        /// with the outputs possibly half filled.
        /// </summary>
        public bool GetProjectorCalPtsAndModel(string serial, ref vtCalPt[] calPts, ref vtTransform transform)
        {
            int i;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
            try
            {
                laser3 = this[serial];
            }
            catch (Exception e)
            {
                return false;
            }
            ILaser2D laser2 = laser3.Laser2D;
            if (laser2.ProjectorFrame == null)
            {
                laser = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser3.Laser2D.ProjectorFrame;
                laser = laser4;
            }
            try
            {
                calPts = new vtCalPt[laser.Targets.Count];
                for (i = 0; i < laser.Targets.Count; i++)
                {
                    // The first four targets are flagged as cert points by position alone. The
                    // drift, ignored and certification flags come from each target's own type and
                    // state.
                    calPts[i] = new vtCalPt(laser.Targets[i].Name,
                                            new Coord3D(laser.Targets[i].ToolLocation.X, laser.Targets[i].ToolLocation.Y, laser.Targets[i].ToolLocation.Z) * 12,
                                            (laser.Targets[i].TargetType == TargetTypes.Drift),
                                            (i < 4), // certPt
                                            (laser.Targets[i].State == TargetState.Ignored),
                                            (laser.Targets[i].TargetType == TargetTypes.Certification));
                }


                transform = new vtTransform();
                if (laser.Model.Valid)
                {
                    transform.status = 2;
                    transform.translation = new Coord3D(laser.Location.X, laser.Location.Y, laser.Location.Z) * 12;
                    // Radians to degrees, so π/2 becomes 90.
                    transform.rotation = new Coord3D(laser.Orientation.X, laser.Orientation.Y, laser.Orientation.Z) * 180 / Math.PI;
                }
                else
                {
                    transform.status = 0;
                }
                transform.name = laser3.Laser2D.SerialNumber + " " + name;
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Returns one entry per projector in set order. A projector whose 2D laser cannot be read
		/// is reported as the literal text "shut down" instead of a serial, so the array length
		/// matches the Count read when it was created.
		/// </summary>
		public string[] GetProjectorNames()
        {
            string[] serials = new string[Count];

            for (int i = 0; i < Count; i++)
            {
                try
                {
                    ILaser2D laser = this[i].Laser2D;
                    serials[i] = laser.SerialNumber;
                }
                catch (Exception e)
                {
                    serials[i] = "shut down";       // let client know there is a problem
                }
            }
            return serials;
        }

        /// <summary>
        /// Looks up the serial and returns the matching parentFrameNames entry. An exception on any
        /// projector checked earlier returns "projector shut down", and no match returns an empty
        /// string.
        /// </summary>
        public string GetParentFrameName(string projectorSerial)
        {
			for (int i = 0; i < Count; i++)
			{
                try
                {
                    ILaser2D laser = this[i].Laser2D;
                    if (laser.SerialNumber == projectorSerial)
                    {
                        return parentFrameNames[i];
                    }
                }
                catch (Exception e)
                {
                    return "projector shut down";
                }
			}
			return "";
		}

		/// <summary>
		/// Linear search by serial. The first projector whose 2D laser throws ends the search with
		/// false, even if a later projector has the serial. Most methods below call this first and
		/// return early on false.
		/// </summary>
		public bool VerifyProjector(string serial)
        {
			int count = Count;
			for (int i = 0; i < count; i++)
            {
                try
                {
                    ILaser2D laser = this[i].Laser2D;

                    if (serial == laser.SerialNumber)
                        return true;
                }
                catch (Exception e)
                {
                    return false;       // may indicate a projector is lost and need to remove from active 
                }
			}
			return false;
		}

        /// <summary>
        /// True only when the counts agree and each requested name, with any " [" suffix removed,
        /// equals some projector serial. Names are only looked up, not consumed, so with equal
        /// counts a request of A, A against projectors A, B still matches.
        /// </summary>
        public bool Matches(ArrayList projNames)
        {
            if (Count != projNames.Count)
            {
                return false;
            }

            string[] projs = GetProjectorNames();

            string[] names = new string[projNames.Count];
            string pattern = " [";
            int index;

            for (int i = 0; i < projNames.Count; i++)
            {
                names[i] = projNames[i] as string;
                // The suffix is cut only when " [" occurs after the first character. "X12 [Left]"
                // becomes "X12", while a string that starts with " [" is kept whole.
                index = names[i].IndexOf(pattern);

                if (index > 0)
                    names[i] = names[i].Remove(index);
            }

            foreach (string name in names)
            {
                bool found = false;
                foreach (string proj in projs)
                {
                    if (proj == name)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens this context's set-up dialog modally and reports whether it closed with OK.
        /// </summary>
        public bool Setup()
        {
            ContextSetUp setup = new ContextSetUp(this);
            return setup.ShowDialog() == DialogResult.OK;
        }

        /// <summary>
        /// Builds one closed polygon by copying the last point to the front, so the outline starts
        /// and ends at the same spot. With the box arrays and scale 200, the points run (-100,100),
        /// (-100,-100), (100,-100), (100,100), (0,0), (100,100), (-100,100). Needs at least one
        /// point, and yValues must be at least as long as xValues.
        /// </summary>
        protected static Polygon2D[] GetPolygon2D(double[] xValues, double[] yValues, double scale)
        {
            Point2D[] points = new Point2D[xValues.Length + 1];

            for (int i = 0; i < xValues.Length; i++)
            {
                points[i + 1] = new Point2D(new Coord2D(xValues[i], yValues[i]) * scale);
            }

            points[0] = new Point2D(new Coord2D(xValues[xValues.Length - 1], yValues[xValues.Length - 1]) * scale);

            Polygon2D[] returnPolys = new Polygon2D[1];
            returnPolys[0] = new Polygon2D(points);
            return returnPolys;
        }

        /// <summary>
        /// Converts radians to degrees, then wraps into the range 0 to 360. For example, -π/2 gives
        /// -90 and then 270.
        /// </summary>
        private Coord3D GetInDegrees(ICoord3D rot)
        {
            Coord3D newRot = new Coord3D(rot) * 180 / Math.PI;
            return MakeDegree360(newRot);
        }

        /// <summary>
        /// Wraps the degree input into the range 0 to 360 first, then converts. For example, 450
        /// becomes 90 and then π/2.
        /// </summary>
        private Coord3D SetInRadians(ICoord3D rot)
        {
            Coord3D newRot = MakeDegree360(rot);
            return (newRot * Math.PI) / 180;
        }

        /// <summary>
        /// Shifts each axis by whole turns into [0, 360). For example, -30 becomes 330, 725 becomes
        /// 5 and exactly 360 becomes 0. The loops step one turn at a time, so a very large input
        /// takes many iterations.
        /// </summary>
        private Coord3D MakeDegree360(ICoord3D rot)
        {
            Coord3D newRot = new Coord3D(rot);

            while (newRot.X < 0)
            {
                newRot.X += 360.0;
            }
            while (newRot.X >= 360)
            {
                newRot.X -= 360.0;
            }

            while (newRot.Y < 0)
            {
                newRot.Y += 360.0;
            }

            while (newRot.Y >= 360)
            {
                newRot.Y -= 360.0;
            }
            while (newRot.Z < 0)
            {
                newRot.Z += 360.0;
            }

            while (newRot.Z >= 360)
            {
                newRot.Z -= 360.0;
            }
            return newRot;
        }

        /// <summary>
        /// Dividing by 12 turns inches into feet, so 30 gives 2.5.
        /// </summary>
        private Coord3D SetInFeet(ICoord3D loc)     // input in inches
        {
            Coord3D newLoc = new Coord3D(loc);
            return newLoc / 12;
        }

        /// <summary>
        /// Feet to inches, so 2.5 gives 30.
        /// </summary>
        private Coord3D GetInInches(ICoord3D loc)   // return in inches
        {
            Coord3D newLoc = new Coord3D(loc);
            return newLoc * 12;
        }

        /// <summary>
        /// Fills one slot per projector in set order. Returns true if at least one GetLaserParams
        /// call succeeded, and slots whose call failed stay unset. A projector whose 2D laser
        /// cannot be read ends the call with false at once.
        /// </summary>
        public bool GetParameterSets(ref vtProjectorParams[] paramSets)
        {
            paramSets = new vtProjectorParams[Count];

            bool success = false;
            for (int i = 0; i < Count; i++)
            {
                vtProjectorParams paramSet = new vtProjectorParams();

                try
                {
                    paramSet.name = this[i].Laser2D.SerialNumber;
                }
                catch (Exception e)
                {
                    return false;
                }
                if (GetLaserParams(paramSet.name, ref paramSet))
                {
                    paramSets[i] = paramSet;
                    success = true;
                }
            }
            return success;
        }
        /// <summary>
        /// Reads the five galvo values from the 3D laser's model parameter set, which
        /// LoadLaserParameters fills with a clone of the 2D parameters. These are not read from the
        /// 2D laser's own set.
        /// </summary>
        public bool GetLaserParams(string serial, ref vtProjectorParams paramSet)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];
            LaserParameterSet parameters = laser.Model.LaserParameters;
            paramSet.gainY = parameters["Galvo Gain Y"].Value;
            paramSet.gainRatio = parameters["Galvo Gain Ratio"].Value;
            paramSet.midX = parameters["Galvo Mid X"].Value;
            paramSet.thetaEY = parameters["Galvo ThetaEY"].Value;
            paramSet.axisSkew = parameters["Galvo Axis Skew"].Value;

            return true;
        }

        /// <summary>
        /// Applies each set to the projector named in it. Returns true if any one was applied, so a
        /// mix of known and unknown serials still returns true.
        /// </summary>
        public bool SetParameterSets(vtProjectorParams[] paramSets)
        {
            bool success = false;
            for (int i = 0; i < paramSets.Length; i++)
            {
                if (SetLaserParams(paramSets[i].name, paramSets[i]) == true)
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Writes into the 3D model's parameter set only; the 2D laser's parameters are not changed
        /// here. Unknown serials and uncalibrated models are refused with false.
        /// </summary>
        public bool SetLaserParams(string serial, vtProjectorParams paramSet)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }

            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];

            // don't let clients set updates on an uncalibrated laser
            if (!laser.Model.Valid)
            {
                return false;
            }
            paramSet.Debug();
            laser.Model.LaserParameters["Galvo Gain Y"].Value = paramSet.gainY;
            laser.Model.LaserParameters["Galvo Gain Ratio"].Value = paramSet.gainRatio;
            laser.Model.LaserParameters["Galvo Mid X"].Value = paramSet.midX;
            laser.Model.LaserParameters["Galvo ThetaEY"].Value = paramSet.thetaEY;
            laser.Model.LaserParameters["Galvo Axis Skew"].Value = paramSet.axisSkew;

            return true;
        }

        /// <summary>
        /// Reads a parameter file and its companion files for one projector. The file holds five
        /// galvo values, then two lines naming the X and Y linearity files; those names also give
        /// the base names for the dynamic-timing, timing and galvo-value files in the same folder.
        /// The values end up in the 2D laser's parameters, as their defaults, and as a clone in the
        /// frame or 3D model. The wait cursor is set for the rest of the call.
        /// </summary>
        public void LoadLaserParameters(string serial, string paramFile)
        {
            // Opened with read and write access, so a read-only or missing file throws here and
            // the exception leaves this method.
            Stream paramStream = new FileStream(paramFile, FileMode.Open, FileAccess.ReadWrite);

            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
            Obratec.CoreLaser.Lasers.ILaser2D laser;
            try
            {
                laser3 = this[serial];
            }
            catch (Exception e)
            {
                return;
            }
            laser = laser3.Laser2D;

            Cursor.Current = Cursors.WaitCursor;

            using (StreamReader tr = new StreamReader(paramStream))
            {
                // Matches runs of digits, dots and minus signs, so "-0.5" is one match and a
                // labelled line such as "Gain 1.2" gives one match.
                string pattern = @"([\d.-]+)";

                MatchCollection mc;

                // read/parse params from the file ---

                // keep reading until we get a mc with proper # of entries -- skip remarks,blank lines etc.
                do
                {
                    // Reads lines until one holds at least five numeric runs, skipping remarks and
                    // blank lines with fewer. If the file ends first, ReadLine returns null and
                    // Regex.Matches throws.
                    mc = Regex.Matches(tr.ReadLine(), pattern);
                }
                while (mc.Count < 5);

                // once we have valid parameters
                LaserParameterSet parameters = laser.Parameters;
                // The first five runs on that line are, in order, gain Y, gain ratio, mid X, theta
                // EY and axis skew. They are parsed with the invariant culture, so the decimal
                // separator is a dot whatever the machine locale.
                parameters["Galvo Gain Y"].Value = Double.Parse(mc[0].Value, CultureInfo.InvariantCulture);
                parameters["Galvo Gain Ratio"].Value = Double.Parse(mc[1].Value, CultureInfo.InvariantCulture);
                parameters["Galvo Mid X"].Value = Double.Parse(mc[2].Value, CultureInfo.InvariantCulture);
                parameters["Galvo ThetaEY"].Value = Double.Parse(mc[3].Value, CultureInfo.InvariantCulture);
                parameters["Galvo Axis Skew"].Value = Double.Parse(mc[4].Value, CultureInfo.InvariantCulture);

                foreach (Obratec.CoreLaser.Calibration.CalibrationParameter p in parameters)
                {
                    p.DefaultValue = p.Value;
                }
                // The set is assigned back to the laser after both its values and its defaults
                // were changed.
                laser.Parameters = parameters;

                // initially, get a default location for the linearity data
                string xLinFile = System.IO.Path.GetDirectoryName(paramFile) + System.IO.Path.DirectorySeparatorChar;

                string[] results;

                string name;
                // The next two lines name the X and Y linearity files, relative to the parameter
                // file's folder. A missing or unreadable linearity file is ignored by
                // LoadLinearityData.
                name = tr.ReadLine();
                LoadLinearityData(laser.GalvoX as Obratec.CoreLaser.Lasers.LaserGalvo, xLinFile + name);

                string yName = tr.ReadLine();
                LoadLinearityData(laser.GalvoY as Obratec.CoreLaser.Lasers.LaserGalvo, xLinFile + yName);

                int suffix;
                // Drops two characters before the extension. For "A12x.lin" the last dot is at
                // index 4, so suffix is 3 and the base becomes "A12"; from it come "A12.dyn",
                // "A12x.tim" and "A12.glv". A name with no dot gives a negative length, and
                // Substring throws.
                suffix = name.LastIndexOf(".") - 1;
                name = name.Substring(0, suffix);

                suffix = yName.LastIndexOf(".") - 1;
                yName = yName.Substring(0, suffix);

                string fname;

                fname = xLinFile + laser.Name + ".dyn";
                string xDynName = xLinFile + name + ".dyn";
                string yDynName = xLinFile + yName + ".dyn";
                // Dynamic timing is looked for under the laser name, then the X base name, then
                // the Y base name. If all three fail, the user may pick a file by hand; declining
                // leaves DynTiming null from the last failed attempt.
                if (!LoadDynTimingData(laser, fname, false))
                {  // not found by the laser name, try the x galvo file name
                    if (!LoadDynTimingData(laser, xDynName, false))
                    {  // then the y galvo file name
                        if (!LoadDynTimingData(laser, yDynName, false))
                        {

                            if (MessageBox.Show(String.Format("Looked for:\n{0}\n{1}\n{2}\n\nLocate dyn. data to load?)",
                                fname, xDynName, yDynName),
                                "Could not Locate Dyn. Timing Data", MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.Yes)
                            {

                                LoadDynTimingData(laser, fname, true); //load manually
                            }
                        }
                    }
                }


                // Timing files are the base names plus "x.tim" and "y.tim", for example
                // "A12x.tim". A missing file is ignored inside LoadTimingData.
                LoadTimingData(laser.GalvoX as LaserGalvo, xLinFile + name + "x.tim");
                LoadTimingData(laser.GalvoY as LaserGalvo, xLinFile + yName + "y.tim");

                // load the calibration dependent galvo values
                fname = xLinFile + name + ".glv";
                // The galvo-value file uses the X base name only. Its key=value lines are
                // collected and applied to the dynamic timing and the mirror separation.
                if (File.Exists(fname))
                {
                    //load the dat into a hash
                    Hashtable glvHash = new Hashtable();
                    using (StreamReader f2 = new StreamReader(fname))
                    {
                        // Splitting on both CR and LF leaves empty strings between CR LF pairs.
                        // Those have no "=" and fail the two-part check, as do lines with more
                        // than one "=". A repeated key keeps its last value.
                        string[] values = f2.ReadToEnd().Split(new char[] { '\n', '\r' });
                        foreach (string line in values)
                        {
                            results = line.Split(new char[] { '=' });
                            if (results != null && results.Length == 2)
                            {
                                glvHash[results[0]] = results[1];

                            }
                        }
                    }

                    SetDynamicValues(laser, ref glvHash);

                }
            }
            // A clone of the 2D parameter set becomes the model's parameter set: the frame's model
            // for a framed projector, otherwise the 3D laser's.
            if (laser.ProjectorFrame == null)
            {
                laser3.Model.LaserParameters = (((CalibrationParameterSet)laser3.Laser2D.Parameters).Clone() as Obratec.CoreLaser.Calibration.LaserParameterSet);
            }
            else
            {
                ILaserFrame frame = laser.ProjectorFrame;
                frame.Model.LaserParameters = (((CalibrationParameterSet)laser3.Laser2D.Parameters).Clone() as Obratec.CoreLaser.Calibration.LaserParameterSet);
            }
        }

        /// <summary>
        /// The header line holds the point count, centre and multiplier. Each following line gives
        /// an ideal and an actual value, both mapped to galvo command counts as (value - centre) ×
        /// multiplier + the galvo's CenterPosition, cut to int. With centre 10, multiplier 100 and
        /// CenterPosition 1000, a value of 12.5 maps to 1250. Any error, including a missing file,
        /// leaves the galvo's table as it was.
        /// </summary>
        private void LoadLinearityData(Obratec.CoreLaser.Lasers.LaserGalvo galvo, string filename)
        {
            try
            {
                using (StreamReader tr = new StreamReader(filename))
                {
                    // The pattern has no minus sign, so values are read without a sign: "-2.5"
                    // matches as "2.5".
                    string pattern = @"(\d+\.?\d*|\.\d+)";

                    MatchCollection mc;

                    mc = Regex.Matches(tr.ReadLine(), pattern);
                    uint points = UInt32.Parse(mc[0].Value);
                    double center = Double.Parse(mc[1].Value, CultureInfo.InvariantCulture);
                    double multiplier = Double.Parse(mc[2].Value, CultureInfo.InvariantCulture);   // read from file

                    int[] idealCommandValues = new int[points];
                    int[] actualCommandValues = new int[points];

                    for (uint i = 0; i < points; i++)
                    {
                        mc = Regex.Matches(tr.ReadLine(), pattern);
                        double point1 = Double.Parse(mc[0].Value, CultureInfo.InvariantCulture);
                        double point2 = Double.Parse(mc[1].Value, CultureInfo.InvariantCulture);

                        idealCommandValues[i] = (int)((point1 - center) * multiplier + galvo.CenterPosition);
                        actualCommandValues[i] = (int)((point2 - center) * multiplier + galvo.CenterPosition);
                    }
                    galvo.LinearityTable = new LinearityTable(idealCommandValues, actualCommandValues,
                                                                (int)galvo.MaximumPosition);
                    
                }
            }
            catch(Exception e)
			{
			}
        }

        /// <summary>
        /// The header line holds the sample count and a multiplier, and then comes one plain number
        /// per line. The table gets the samples and half the multiplier, so a header of "100 4"
        /// gives 100 samples with factor 2. Any error, including a missing file, leaves the galvo's
        /// response table as it was.
        /// </summary>
        private void LoadTimingData(Obratec.CoreLaser.Lasers.LaserGalvo galvo, string filename)
        {
            try
            {
                using (StreamReader tr = new StreamReader(filename))
                {
                    string pattern = @"(\d+\.?\d*|\.\d+)";

                    MatchCollection mc;

                    mc = Regex.Matches(tr.ReadLine(), pattern);
                    uint points = UInt32.Parse(mc[0].Value);
                    double mult = Double.Parse(mc[1].Value, CultureInfo.InvariantCulture);

                    double[] data = new double[points];

                    for (uint i = 0; i < points; i++)
                    {
                        // Each sample line is parsed whole, so it must hold a single number and
                        // nothing else.
                        data[i] = Double.Parse(tr.ReadLine(), CultureInfo.InvariantCulture);
                    }

                    galvo.ResponseTable = new ResponseTable(data, 6650, mult / 2);
                }
			}
            catch(Exception e)
			{
			}
        }


		// dynamic data may also be picked manually
		private bool LoadDynTimingData(Obratec.CoreLaser.Lasers.ILaser2D laser, string filename, bool loadManually)
		{
			// In manual mode the dialog opens with the given name filled in. On cancel, DynTiming
			// is cleared and false is returned.
			if (loadManually)
			{
				OpenFileDialog fileDlg = new OpenFileDialog();

				fileDlg.FileName = filename;
				fileDlg.Filter = "Dynamic galvo Timing Files (*.dyn)|*.dyn|Dynamic Serialized Files (*.xml)|*.xml| All files (*.*)|*.*";
				fileDlg.FilterIndex = 1;
				fileDlg.RestoreDirectory = true;
				fileDlg.Title = String.Format("Select the dynamic timing file to load");
				if (fileDlg.ShowDialog() != DialogResult.OK)
				{
					laser.DynTiming = null;
					return false;
				}
				filename = fileDlg.FileName;
			}
			// Only a name ending in ".dyn" (a case-sensitive test) is read, even though the dialog
			// also offers other types. Any other name, a missing file or a parse error leaves
			// value null.
			Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing.DynTimingData value = null;
			try
			{
				// only .dyn files are loaded
				if (filename.EndsWith(".dyn"))
				{
					using (StreamReader tr = new StreamReader(filename))
					{
						value = Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.DynamicTimingTable.Load(tr);
					}
				}
			}
			catch (Exception ex)
			{
			}

			// DynTiming is overwritten even when loading failed, so a failed attempt clears
			// earlier timing. The return value tells the caller whether to try the next file name.
			laser.DynTiming = value;

			return (!(value == null));

		}


		/// <summary>
		/// Parses known keys case-insensitively; the key is lowered but not trimmed, so a trailing
		/// space makes it unknown. Mirror inertia, drive voltage, resistance, bridged flag, torque
		/// constant and rotor inertia go to the dynamic timing's galvo type only when DynTiming
		/// exists. Mirror separation goes to the laser parameters either way. Values are parsed
		/// with the current culture.
		/// </summary>
		private void SetDynamicValues(Obratec.CoreLaser.Lasers.ILaser2D laser, ref Hashtable glvHash)
		{

			if (glvHash != null && glvHash.Count > 0)
			{
				double newX = 0.0;
				bool hasX = false;
				double newY = 0.0;
				bool hasY = false;
				double rI = 0.0;
				bool hasRI = false;  //rotor inertia
				double mirrInertia = 0;
				bool hasMI = false; //mirrorInertia
				double newResist = 0;
				bool hasResist = false;
				double centerSep = 0;
				bool hasCS = false;  //mirror separation
				double newTC = 0;
				bool hasNewTC = false; //torq constant k
				double voltage = 0; //drive voltage
				bool hasV = false;
				bool isBR = false; //isBridged
				bool hasBR = false;

				// A bad value throws inside the try and only that key is skipped. Its has-flag
				// stays false, so the current setting is kept.
				foreach (DictionaryEntry dent in glvHash)
				{
					try
					{
						string key = dent.Key as string;
						string value = dent.Value as string;
						switch (key.ToLower())
						{
							case "projectormodel":
							// don't care because it is the variable that triggered the loading of this 
							// data
							case "galvomirrorset":
								//Can't do anything with this are specific to laser model
								break;
							case "xmirrorinertia":
								newX = Double.Parse(value);
								hasX = true;
								break;
							case "ymirrorinertia":
								newY = Double.Parse(value);
								hasY = true;
								break;
							case "mirrorseparation":
								centerSep = Double.Parse(value);
								hasCS = true;
								break;
							case "angle":
								break;
							case "range":
								break;
							case "torqueconstant":
								newTC = Double.Parse(value);
								hasNewTC = true;
								break;
							case "rotorinertia":
								rI = Double.Parse(value);
								hasRI = true;
								break;
							case "coilresistance":
								newResist = Double.Parse(value);
								hasResist = true;
								break;
							case "galvodriver":
								break;
							case "bridged":
								isBR = Boolean.Parse(value);
								hasBR = true;
								break;
							case "vdrive":
								voltage = Double.Parse(value);
								hasV = true;
								break;
							default:
								break;
						}
					}
					catch (Exception e)
					{
						//do Nothing
					}
				}

				if (laser.DynTiming != null)
				{
					// If only one axis was given, the other keeps its current inertia. A file with
					// only xmirrorinertia=2 gives (2, current Y).
					if (hasX || hasY)
					{
						if (!hasX)
						{
							newX = laser.DynTiming.Galvotype.MirrorInertia.X;
						}
						if (!hasY)
						{
							newY = laser.DynTiming.Galvotype.MirrorInertia.Y;
						}

						laser.DynTiming.Galvotype.MirrorInertia = new Coord2D(newX, newY);
					}
					if (hasV)
						laser.DynTiming.Galvotype.DriveVoltage = voltage;
					if (hasResist)
						laser.DynTiming.Galvotype.Resistance = newResist;
					if (hasBR)
						laser.DynTiming.Galvotype.Bridged = isBR;

					if (hasNewTC)
						laser.DynTiming.Galvotype.TorqueConstant = newTC;
					if (hasRI)
						laser.DynTiming.Galvotype.RotorInertia = rI;
				}
				if (hasCS)
				{
					//will convert to mm value, divide
					double mult = 25.4 * 12.0;
					// 25.4 × 12 = 304.8 millimetres per foot, so a separation of 152.4 is stored
					// as 0.5.
					laser.Parameters.MirrorSeparation.Value = centerSep / mult;
				}
			}

		}

        /// <summary>
        /// Treats the 2D laser's galvo parameters as not loaded when all five equal one exact value
        /// set (compared with ==), and sets errString to say so. Any single differing value passes.
        /// Exceptions also return false with a message, while an unknown serial returns false with
        /// none.
        /// </summary>
        private bool VerifyValidPersistedParameters(string serial, ref string errString)
        {
			if (!VerifyProjector(serial))
			{
				return false;
			}
			try
			{
				Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];
				ILaser2D laser2 = laser.Laser2D;
				LaserParameterSet parameters = laser2.Parameters;
				if ((parameters["Galvo Gain Y"].Value == 25.333) &&
					(parameters["Galvo Gain Ratio"].Value == 1) &&
					(parameters["Galvo Mid X"].Value == 16384) &&
					(parameters["Galvo ThetaEY"].Value == 0) &&
					(parameters["Galvo Axis Skew"].Value == 0))
				{
					errString = String.Format("Projector params match defaults.");
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				errString = "Exception while verifying parameters." + e.Message;
				return false;
			}
		}
		/// <summary>
		/// When the persisted parameters look unloaded, asks whether to load a parameter file and,
		/// if one is picked, runs LoadLaserParameters on it. Declining or cancelling leaves the
		/// parameters unchanged, and the caller is not told which happened.
		/// </summary>
		private void EnsureValidLaserParameters(string serial)
        {
            // check for default parameters
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser;
            try
            {
                laser = this[serial];
            }
            catch (System.Exception e)
            {
                return;
            }
            string errString = "";
			if (VerifyValidPersistedParameters(serial, ref errString) == true)
			{
				return;
			}
			ILaser2D laser2 = laser.Laser2D;
            DialogResult result = MessageBox.Show(errString + "\nDo you want to load parameters manually?", "Error Loading Persisted Parameters",
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
            {
                return;
            }
            OpenFileDialog paramFileDlg = new OpenFileDialog();

            // The dialog proposes "<serial>.cal" as the file name.
            paramFileDlg.FileName = laser2.SerialNumber + ".cal";
            paramFileDlg.Filter = "Laser Calibration Files (*.cal)|*.cal|All files (*.*)|*.*";
            paramFileDlg.FilterIndex = 1;
            paramFileDlg.RestoreDirectory = true;
            paramFileDlg.Title = String.Format("Select parameter file for laser {0}", laser2.Name);

            if (paramFileDlg.ShowDialog() == DialogResult.OK)
            {
                LoadLaserParameters(serial, paramFileDlg.FileName);
            }

            return;
        }

        // pops form requiring manual target movement, returns success/failure
        public bool PopManualTargetLocationForm(string serial, ref string errStatus, ref bool saveiLScalPts)
        {
            // An unknown serial returns false with a message before drift checking is touched.
            if (!VerifyProjector(serial))
            {
                errStatus = "Could not verify projector " + serial + ".  Is it connected?";
                return false;
            }
            // Drift checking is paused for the whole dialog. It is resumed afterwards only if it
            // was running on entry, so a caller that had already paused it stays paused.
            bool isPaused = DriftChecker.Paused;

            DriftChecker.Paused = true;

            Laser3D laser3 = this[serial] as Laser3D;
            ILaser2D laser2 = laser3.Laser2D;
            bool status = true;

            // Framed and unframed projectors open the same guide on the 3D laser, and only the
            // label text differs.
            if (laser2.ProjectorFrame == null)
            {
                GuideUserManualCal guide = new GuideUserManualCal(laser3, this, serial);

                guide.laserName.Text = "Projector " + laser3.Laser2D.Name;

                status = (guide.ShowDialog() == DialogResult.OK);
                errStatus = guide.errStatus;
                // An empty status from the guide is reported as "Calibration Cancelled", whether
                // the dialog closed with OK or not.
                if (errStatus.Length == 0)
                {
                    errStatus = "Calibration Cancelled";
                }
                // Hands the guide's save choice back to the caller.
                saveiLScalPts = guide.saveiLScalPts;
            }
            else
            {
                ILaserFrame frame = laser3.Laser2D.ProjectorFrame;
                GuideUserManualCal guide = new GuideUserManualCal(laser3, this, serial);

                guide.laserName.Text = "Framed Projector " + laser3.Laser2D.Name;

                status = (guide.ShowDialog() == DialogResult.OK);
                errStatus = guide.errStatus;
                if (errStatus.Length == 0)
                {
                    errStatus = "Calibration Cancelled";
                }
                saveiLScalPts = guide.saveiLScalPts;
            }
            if (!isPaused)
            {
                // return to drift checking
                DriftChecker.Paused = false;
            }
            return status;
        }

        /// <summary>
        /// Empties the drift target list of the frame when the projector has one, otherwise of the
        /// 3D laser. Returns false for an unknown serial or on error.
        /// </summary>
        public bool RemoveProjectorsDriftTargets(string serial)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
            if (laser.ProjectorFrame == null)
            {
                laser2 = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser.ProjectorFrame;
                laser2 = laser4;
            }
            try
            {
                laser2.DriftTargets.BeginUpdate();
                laser2.DriftTargets.Clear();
                laser2.DriftTargets.EndUpdate();

            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes each drift target's galvo position from its tool position through the current
        /// model; nothing happens if the model is not valid. The change handlers call this when a
        /// model turns valid.
        /// </summary>
        public void UpdateDriftTargetsUsingModel(string serial)
        {
            if (!VerifyProjector(serial))
            {
                return;
            }
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
            if (laser.ProjectorFrame == null)
            {
                laser2 = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser.ProjectorFrame;
                laser2 = laser4;
            }
            if (!laser2.Model.Valid)
            {
                return;
            }
            try
            {
                laser2.DriftTargets.BeginUpdate();
                for (int i = 0; i < laser2.DriftTargets.Count; i++)
                {
                    ICoord3D coord = laser2.DriftTargets[i].ToolLocation;
                    laser2.DriftTargets[i].GalvoLocation = laser2.Model.ToolToGalvo(coord);
                }

                laser2.DriftTargets.EndUpdate();
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Does the same for calibration targets, skipping Ignored ones and using each target's
        /// ToolTarget location. EndUpdate sits in finally, so the set leaves update mode even if
        /// the model throws.
        /// </summary>
        public void UpdateCalTargetsUsingModel(string serial)
        {
            if (!VerifyProjector(serial))
            {
                return;
            }

			Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
			Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
			Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
			if (laser.ProjectorFrame == null)
			{
				laser2 = laser3;
			}
			else
			{
				ILaserFrame laser4 = laser.ProjectorFrame;
				laser2 = laser4;
			}
			if (!laser2.Model.Valid)
            {
                return;
            }

            laser2.Targets.BeginUpdate();
            try
            {
                for (int i = 0; i < laser2.Targets.Count; i++)
                {
                    if (laser2.Targets[i].State != TargetState.Ignored)
                    {
                        ICoord3D coord = laser2.Targets[i].ToolTarget.Location;
                        laser2.Targets[i].GalvoLocation = laser2.Model.ToolToGalvo(coord);
                    }
                }
            }
            catch (Exception exception)
            {
            }
            finally
            {
                laser2.Targets.EndUpdate();
            }
        }

        /// <summary>
        /// Checks every target of the 3D laser with ManualTargetCheck at tolerance 0.00001, then
        /// auto-calibrates. On the first failure it shows a message box and returns false. It works
        /// on the 3D laser's targets even for a framed projector, where only the refine level (5
        /// instead of 3) differs.
        /// </summary>
        public bool QuickAutoCalibrate(string serial)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            Laser3D laser = this[serial] as Laser3D;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                laser.Model.PositionParametersLocked = false;

				if (laser.Laser2D.ProjectorFrame == null)
					laser.Model.RefineLevel = 3;
				else
					laser.Model.RefineLevel = 5;


				foreach (ILaserTarget target in laser.Targets)
                {
                    try
                    {
                        laser.ManualTargetCheck(target, 0.00001);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("ManualTargetCheck Error: " + e.Message);
                        return false;
                    }
                }
                laser.EnablePrediction = true;
                laser.Model.PositionParametersLocked = false;
                laser.AutoCalibrate();
            }
            catch (Exception e)
            {
                MessageBox.Show("QuickAutoCalibrate Error: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the path, makes sure galvo parameters are loaded, and loads targets from the cal
        /// file. It then runs one full AutoCalibrate on the frame or the 3D laser. The async
        /// argument is not read, because AutoCalibrate is given false. A calibration error is shown
        /// in a message box and copied to errorMessage.
        /// </summary>
        public bool CalibrateProjectorUsingObratecCalFile(string serial, string calFile, bool async, ref string errorMessage)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            try
            {
                // GetFullPath serves only as a path check, and its result is discarded. If it
                // throws, the method returns false without setting errorMessage.
                System.IO.Path.GetFullPath(calFile);
            }
            catch (Exception e)
            {
                return false;
            }

            EnsureValidLaserParameters(serial);

            //
            // Get targets
            //
            if (LoadTargets(serial, calFile) == false)
            {
                errorMessage = "Failed to load targets from cal file " + calFile;
                return false;
            }

            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D conLaser = laser.Laser2D;
            if (conLaser.ProjectorFrame == null)
            {
                laser2 = laser;
            }
            else
            {
                ILaserFrame frame = laser.Laser2D.ProjectorFrame;
                laser2 = frame;
            }
            //
            // Attempt calibration
            //
            try
            {
                laser2.Model.PositionParametersLocked = false;
                laser2.EnablePrediction = true;
                laser2.ResetParameters = true;
                laser2.AutoCalibrate(false);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Calibration Error");
                errorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two-stage calibration. After loading targets it calibrates on the first four targets
        /// alone, marks them Located and restores the full list. It then recomputes every target's
        /// galvo position from the new model and calibrates on all targets with the caller's async
        /// flag. The file must hold at least four targets, because fewer make the indexing below
        /// throw outside any catch here.
        /// </summary>
        public bool CalibrateProjector(string serial, string calFile, bool async, ref string errorMessage)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            try
            {
                System.IO.Path.GetFullPath(calFile);
            }
            catch (Exception e)
            {
                return false;
            }

            EnsureValidLaserParameters(serial);

            //
            // Get targets
            //
            if (LoadTargets(serial, calFile) == false)
            {
                errorMessage = "Failed to load targets from cal file " + calFile;
                return false;
            }

            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser1 = laser.Laser2D;
            if (laser1.ProjectorFrame == null)
            {
                laser2 = laser;
            }
            else
            {
                ILaserFrame frame = laser.Laser2D.ProjectorFrame;
                laser2 = frame;
            }
            Cursor.Current = Cursors.WaitCursor;
            // The full list is copied first so it can be put back after the four-point stage.
            int count = laser2.Targets.Count;
            ILaserTarget[] oldTargets = new ILaserTarget[count];
            for (int i = 0; i < count; i++)
            {
                oldTargets[i] = laser2.Targets[i];
            }

            // Get 4-pt cal targets
            LaserTargetSet newTargets = new LaserTargetSet();
            for(int i = 0; i < 4; i++)
            {
                newTargets.Add(laser2.Targets[i]);
            }
            ILaserTarget[] calTargets = new ILaserTarget[4];
            for (int i = 0; i < 4; i++)
            {
                calTargets[i] = newTargets[i];
            }
            // Attempt 4 point cal
            try
            {
                // For the first stage, the target set holds only the four calibration targets.
                laser2.Targets.BeginUpdate();
                laser2.Targets.Clear();
                laser2.Targets.AddRange((object[])calTargets);
                laser2.Targets.EndUpdate();
                laser2.Model.PositionParametersLocked = false;
                laser2.EnablePrediction = true;
                laser2.ResetParameters = true;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "4-Point Calibration Prep Error");
                errorMessage = "4-Point Calibration Error " + e.Message;
                return false;
            }
            try
            {
                // Runs synchronously, so the four-point model exists before the remaining targets
                // are recomputed from it.
                laser2.AutoCalibrate(false);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "4-Point Calibration Error");
                errorMessage = "4-Point Calibration Error " + e.Message;
                // On failure the full list is restored, with the first four entries given the
                // states left on the calibration targets by the failed attempt.
                for (int i = 0; i < 4; i++)
                {
                    oldTargets[i].State = calTargets[i].State;
                }
                laser2.Targets.BeginUpdate();
                laser2.Targets.Clear();
                laser2.Targets.AddRange((object[])oldTargets);
                laser2.Targets.EndUpdate();
                return false;
            }
            try
            {
                // The four calibrated targets take the first four slots, marked Located, ahead of
                // the full run.
                for (int i = 0; i < 4; i++)
                {
                    oldTargets[i] = calTargets[i];
                    oldTargets[i].State = TargetState.Located;
                }
                laser2.Targets.BeginUpdate();
                laser2.Targets.Clear();
                laser2.Targets.AddRange((object[])oldTargets);
                laser2.Targets.EndUpdate();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error Updating Targets");
                errorMessage = "Error Updating Targets " + e.Message;
                return false;
            }

            // Attempt remainder of targets
            try
            {
                // With checkDefaults false, every target's galvo position is recomputed from the
                // four-point model before the full calibration.
                UpdateLaserTargetsUsingModel(laser2, false);
                laser2.AutoCalibrate(async);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Calibration Error");
                errorMessage = e.Message;
                return false;
            }
            return true;
        }


		/// <summary>
		/// Recomputes target galvo positions from their tool locations when the model is valid.
		/// With checkDefaults true, only targets sitting exactly at galvo (16384, 16384) are
		/// updated; with false, all are. Errors are swallowed, and EndUpdate runs in finally.
		/// </summary>
		private void UpdateLaserTargetsUsingModel(Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser, bool checkDefaults)
		{
			if (!(laser.Model.Valid))
			{
				return;
			}
			laser.Targets.BeginUpdate();
			try
			{
				int i, count = laser.Targets.Count;
				for (i = 0; i < count; i++)
				{
					if (!(checkDefaults)
						|| ((laser.Targets[i].GalvoLocation.X == 16384) && (laser.Targets[i].GalvoLocation.Y == 16384)))
					{
						laser.Targets[i].GalvoLocation = laser.Model.ToolToGalvo(laser.Targets[i].ToolTarget.Location);
					}
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				laser.Targets.EndUpdate();
			}
		}

        /// <summary>
        /// Parses a target file into the calibration targets of the frame or 3D laser and rebuilds
        /// its drift targets from those marked drift. After any lines without exactly one number, a
        /// line with exactly one number gives the count. Each of the next count lines holds x y z
        /// in inches; it may start with a name and drift marker and end with galvo x, galvo y and a
        /// state code. Any failure shows a message box and returns false.
        /// </summary>
        public bool LoadTargets(string serial, string calFile)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser1 = laser.Laser2D;
            if (laser1.ProjectorFrame == null)
            {
                laser2 = laser;
            }
            else
            {
                ILaserFrame frame = laser.Laser2D.ProjectorFrame;
                laser2 = frame;
            }
            try
            {
                // Seconds to milliseconds, so the default 120 becomes 120000.
                laser2.Calibrator.TimeOut = (int)(calibrationTimeOutSeconds * 1000);

                Stream paramStream = new FileStream(calFile, FileMode.Open, FileAccess.ReadWrite);
                laser2.Targets.BeginUpdate();
                // Existing targets are discarded before parsing starts.
                laser2.Targets.Clear();
                using (StreamReader tr = new StreamReader(paramStream))
                {
                    string pattern = @"([\d.-]+)";

                    MatchCollection mc;

                    //
                    // Skip empty lines at the beginning of the file
                    //
                    do
                    {
                        // Skips lines until one holds exactly one numeric run. Both "12" and
                        // "Targets 12" give the count, while blank lines and lines with several
                        // numbers are passed over.
                        mc = Regex.Matches(tr.ReadLine(), pattern);
                    }
                    while (mc.Count != 1);

                    int count = Int32.Parse(mc[0].Value);
                    ITarget[] targets = new ITarget[count];
					for (int i = 0; i < count; i++)
                    {
                        //
                        // Filter the text lines before parsing them since we may have target
                        // info that includes the targets name at the beginning of the line.
                        // For example, "T1 7.454521   2.218206  43.509884"
                        //
                        String text = tr.ReadLine();
                        String name = "";
                        bool isDriftTarget = false;

                        // A line that does not start with a digit goes through
                        // ParseHeadInformation, which supplies a name and drift flag and returns
                        // the text from the first digit or minus sign on. A line starting with a
                        // digit gets an empty name and is not a drift target.
                        if (!Char.IsDigit(text, 0))
                        {
                            text = ParseHeadInformation(text,
                                                        ref name,
                                                        ref isDriftTarget);
                        }

                        mc = Regex.Matches(text, pattern);
                        // Parsed with the current culture. The coordinates are inches divided into
                        // feet, so "24 36 48" gives (2, 3, 4).
                        Coord3D coord3 = new Coord3D(Double.Parse(mc[0].Value),
                                                     Double.Parse(mc[1].Value),
                                                     Double.Parse(mc[2].Value)) / 12;

                        InputTarget t = new InputTarget( name, coord3);

                        if (isDriftTarget == true)
                        {
                            t.TargetType = TargetTypes.Drift;
                        }

                        // With five or more numbers, the fourth and fifth are the stored galvo
                        // position. Otherwise the position is predicted from the model if it is
                        // valid, or left at the target's default.
                        if (mc.Count >= 5)
                        {
                            t.GalvoLocation = new Coord2D(Double.Parse(mc[3].Value),
                                                          Double.Parse(mc[4].Value));
                        }
                        else
                        {
                            if (laser2.Model.Valid)
                            {
                                t.GalvoLocation = laser2.Model.ToolToGalvo(coord3);
                            }
                        }

                        // pick up target state if there
                        int targState;
                        // A sixth number is a state code from 0 to 6: Aborted, Missing, Located,
                        // Predicted, Unknown, Clipped, Ignored. A code outside that range sets no
                        // state, and a line with no code is Missing.
                        if (mc.Count > 5)
                        {
                            targState = Int32.Parse(mc[5].Value);
                            if (targState == 0) { t.State = TargetState.Aborted; }
                            if (targState == 1) { t.State = TargetState.Missing; }
                            if (targState == 2) { t.State = TargetState.Located; }
                            if (targState == 3) { t.State = TargetState.Predicted; }
                            if (targState == 4) { t.State = TargetState.Unknown; }
                            if (targState == 5) { t.State = TargetState.Clipped; }
                            if (targState == 6) { t.State = TargetState.Ignored; }
                        }
                        else
                        {
                            t.State = TargetState.Missing;
                        }

                        targets[i] = t;
                    }
                    // Locator settings are applied to each created target that is a
                    // ParallelProjectorTarget. For any other type the cast throws, and that target
                    // is still added with its locator unchanged.
                    ILaserTarget[] laserTargets = laser2.Laser2D.CreateLaserTarget(targets);
                    foreach (ILaserTarget target in laserTargets)
                    {
                        try
                        {
                            TargetLocator locator = ((Obratec.CoreLaser.Targets.ParallelProjectorTarget)target).Locator;
                            // The search box edge is twice the stored radius, so 0.25 ft gives 0.5
                            // ft.
                            locator.Search.SearchSize = targetSearchBoxRadius * 2;
							locator.Search.SlowScan = fineSearch;
                            if (laser2.Model.Valid)
                            {
                                // With a valid model, the search distance is the straight-line
                                // distance from the laser to the target. A target offset 6, 8, 0
                                // feet from the laser gives 10.
                                Coord3D tooltl = new Coord3D((Coord3D)target.ToolLocation - laser2.Model.LaserLocation); ;
                                locator.Search.ProjectingDistance = tooltl.Magnitude;
                            }
                            else
                            {
                                locator.Search.ProjectingDistance = targetSearchEstimatedDistance;
                            }
                            ((ParallelProjectorTarget)target).Locator = locator;
                        }
                        catch (Exception e)
                        {
                        }
                    }

                    laser2.Targets.AddRange((object[])laserTargets);

                    // (Re)build drift targets

                    int numdriftTargets = 0;
                    // Drift targets are rebuilt from the drift-marked targets, in file order, with
                    // state Missing. With none, the drift list is left empty.
                    for (int i = 0; i < laserTargets.Length; i++)
                    {
                        if (laserTargets[i].TargetType == TargetTypes.Drift)
                        {
                            numdriftTargets++;
                        }
                    }
                    laser2.DriftTargets.BeginUpdate();
                    laser2.DriftTargets.Clear();

                    if (numdriftTargets > 0)
                    {

                        ITarget[] driftTargets = new ITarget[numdriftTargets];

                        int j = 0;

                        for (int i = 0; i < laserTargets.Length; i++)
                        {
                            if (laserTargets[i].TargetType == TargetTypes.Drift)
                            {
                                InputTarget t = new InputTarget( laserTargets[i].Name,
                                                laserTargets[i].ToolLocation);
                                if (laser2.Model.Valid)
                                {
                                    t.GalvoLocation = laser2.Model.ToolToGalvo(laserTargets[i].ToolLocation);
                                }
                                t.State = TargetState.Missing;
                                driftTargets[j++] = t;
                            }
                        }

                        ILaserTarget[] laserDriftTargets = laser2.Laser2D.CreateLaserTarget(driftTargets);

                        laser2.DriftTargets.AddRange((object[])laserDriftTargets);
                    }
                    laser2.DriftTargets.EndUpdate();

                }
                laser2.Targets.EndUpdate();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n Incorrect .cal file format?", "Exception Loading Targets");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits a leading label off a target line. If the trimmed line starts with T or t, the
        /// first word is dropped and the next word becomes the name, so "T P7 D 1.0 2.0 3.0" yields
        /// name "P7". Any D or d before the first digit or minus sign then marks a drift target,
        /// and the text from that digit or sign on is returned, here "1.0 2.0 3.0". Without a
        /// leading T, no name is set.
        /// </summary>
        private string ParseHeadInformation(string line, ref string info, ref bool isDrift)
        {
            // example +-clustering26.ble1_x36.3_y37.2_R-58_G2_TT25     -3.154672    20.876429    43.487877
            string parsedLine = line;

            parsedLine = parsedLine.TrimStart();
            int index = parsedLine.IndexOf(" ", 0);

            if (parsedLine[0] == 'T' || parsedLine[0] == 't')   // prefix test T
            {
                parsedLine = parsedLine.Substring(index, parsedLine.Length - index);
                parsedLine = parsedLine.TrimStart();
                index = parsedLine.IndexOf(" ", 0);
                if (index > 0)
                {
                    info = parsedLine.Substring(0, index);
                    parsedLine = parsedLine.Substring(index, parsedLine.Length - index);
                }
            }

            parsedLine = parsedLine.TrimStart();

            // get drift info
            isDrift = false;
            // A D anywhere before the first number counts, including inside a label that was not
            // removed, such as "Dock 1 2 3". A leading minus sign also ends the scan, so "-1.5 2
            // 3" is returned whole.
            for (int i = 0; i < parsedLine.Length; i++)
            {
                if (parsedLine[i] == 'D' || parsedLine[i] == 'd')    // drift target
                {
                    isDrift = true;
                }

                if (Char.IsDigit(parsedLine, i) || parsedLine[i] == '-')
                {
                    parsedLine = parsedLine.Substring(i, parsedLine.Length - i);
                    break;
                }
            }

            return parsedLine;
        }

        /// <summary>
        /// Applies one shared point list to every projector in the set. It replaces drift and
        /// calibration targets (all Missing, positions converted from inches to feet) and then
        /// auto-calibrates each projector that has a valid model. An invalid model, or an error the
        /// user chooses to handle, leads to the manual dialog. success is reassigned per projector,
        /// so the return reflects whichever projector set it last.
        /// </summary>
        public bool AutoCalibrateUsingPts(vtCalPt[] calPts, int calPtSz)
        {
            bool success = true;
            // don't allow drift updates while processing points or could get a drift error mid-calibration
            bool isPaused = DriftChecker.Paused;

            DriftChecker.Paused = true;

            for (int i = 0; i < Count; i++)
            {
                Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[i];
                Obratec.CoreLaser.Lasers.ILaser2D laser1 = laser.Laser2D;
                if (laser1.ProjectorFrame == null)
                {
                    laser2 = laser;
                }
                else
                {
                    ILaserFrame frame = laser.Laser2D.ProjectorFrame;
                    laser2 = frame;
                }

                // If the ParamFile was not loaded, load the default values
                // a) from project setings file
                // b) if n/a use the currently persisted settings
                EnsureValidLaserParameters(laser2.Laser2D.SerialNumber);
                // convert cal pts to LaserTargets

                try
                {
                    laser2.DriftTargets.BeginUpdate();
                    laser2.DriftTargets.Clear();

                    int numdriftTargets = 0;
                    // Only points flagged driftPt become drift targets. Every point, drift or not,
                    // also becomes a calibration target further down.
                    for (int j = 0; j < calPtSz; j++)
                    {
                        if (calPts[j].driftPt)
                        {
                            numdriftTargets++;
                        }
                    }
                    if (numdriftTargets > 0)
                    {
                        int driftIndex = 0;
                        ITarget[] driftTargets = new ITarget[numdriftTargets];

                        for (int j = 0; j < calPtSz; j++)
                        {
                            if (calPts[j].driftPt)
                            {
                                Coord3D coord = new Coord3D(calPts[j].location.X / 12,
                                                            calPts[j].location.Y / 12,
                                                            calPts[j].location.Z / 12);
                                InputTarget t = new InputTarget( calPts[j].name, coord);
                                if (laser2.Model.Valid)
                                {
                                    t.GalvoLocation = laser2.Model.ToolToGalvo(coord);
                                }
                                t.State = TargetState.Missing;
                                driftTargets[driftIndex++] = t;
                            }
                        }
                        ILaserTarget[] laserTargets = laser2.Laser2D.CreateLaserTarget(driftTargets);
                        laser2.DriftTargets.AddRange((object[])laserTargets);
                    }
                    laser2.DriftTargets.EndUpdate();

                    laser2.Targets.BeginUpdate();
                    laser2.Targets.Clear();
                    ITarget[] targets = new ITarget[calPtSz];

                    for (int j = 0; j < calPtSz; j++)
                    {
                        Coord3D coord = new Coord3D(calPts[j].location.X / 12,
                                                    calPts[j].location.Y / 12,
                                                    calPts[j].location.Z / 12);
                        InputTarget t = new InputTarget( calPts[j].name, coord);
                        if (laser2.Model.Valid)
                        {
                            t.GalvoLocation = laser2.Model.ToolToGalvo(coord);
                        }
                        t.State = TargetState.Missing;
                        targets[j] = t;
                    }
                    ILaserTarget[] laserTargets2 = laser2.Laser2D.CreateLaserTarget(targets);
                    laser2.Targets.AddRange((object[])laserTargets2);

                    laser2.Targets.EndUpdate();
                }
                catch (Exception e)
                {
                    // On a target-building error, the user can count this projector as failed and
                    // move on, or go straight to the manual dialog. In the second case the model
                    // check below still runs afterwards.
                    if (MessageBox.Show(e.Message + "\nDo you want to attempt to calibrate to saved targets?",
                        "AutoCal Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        success = false;
                        continue;
                    }
                    string errStatus = "";
                    bool savePts = false;
                    success = PopManualTargetLocationForm(laser2.Laser2D.SerialNumber, ref errStatus, ref savePts);
                }
                // An invalid model goes to the manual dialog even if the catch above has just
                // shown it.
                if (!laser2.Model.Valid)    // invalid model
                {
                    string errStatus = "";
                    bool savePts = false;
                    success = PopManualTargetLocationForm(laser2.Laser2D.SerialNumber, ref errStatus, ref savePts);
                }
                else
                {
                    try
                    {
                        laser2.EnablePrediction = true;
                        laser2.ResetParameters = true;  // should reset LaserParams to the defaults for project

                        laser2.Model.PositionParametersLocked = false;
                        laser2.AutoCalibrate();
                        // Success here means the model reports valid after calibrating, not only
                        // that no exception was thrown.
                        success = laser2.Model.Valid;
                    }
                    catch (System.Exception e)
                    {
                        if (MessageBox.Show(e.Message + "\nDo you want to locate targets manually?",
                            "AutoCal Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            success = false;
                            continue;
                        }
                        string errStatus = "";
                        bool savePts = false;
                        success = PopManualTargetLocationForm(laser2.Laser2D.SerialNumber, ref errStatus, ref savePts);
                    }
                }
            }
            // Drift checking resumes only if it was running on entry.
            if (!isPaused)
                DriftChecker.Paused = false;
            return success;
        }


		/// <summary>
		/// For each listed projector, replaces drift and calibration targets with the client's
		/// points (inches converted to feet), sets locator search options as LoadTargets does, and
		/// readies the model for calibration. Returns false if the list counts differ or a serial
		/// is unknown. An error on one projector sets false, but the rest are still processed.
		/// </summary>
		public bool SetCalAndDriftTargets(string[] projectorsToSet, int numProjectorsToSet,
										  System.Collections.ArrayList calPtSets,
										  System.Collections.ArrayList calPtSetSizes)
		{
			if(calPtSets.Count != numProjectorsToSet)
			{
				return false;
			}
			bool success = true;
			for(int i = 0; i < numProjectorsToSet; i++)
			{
				// The size comes from the parallel size list and must not exceed the point array's
				// length. The array allocated here is replaced by the cast on the next line.
				int calPtSz = (int)calPtSetSizes[i];
				vtCalPt[] calPts = new vtCalPt[calPtSz];
				calPts = calPtSets[i] as vtCalPt[];

				string serial = projectorsToSet[i];
				Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
				Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
				try
				{
					laser3 = this[serial];
				}
				catch (System.Exception e)
				{
					return false;
				}
				Obratec.CoreLaser.Lasers.ILaser2D laser2 = laser3.Laser2D;
				if (laser2.ProjectorFrame == null)
				{
					laser = laser3;
				}
				else
				{
					ILaserFrame frame = laser3.Laser2D.ProjectorFrame;
					laser = frame;
				}
				try
				{
					// Set tolerances via Calibrator
					laser.Calibrator.TimeOut = (int)(calibrationTimeOutSeconds * 1000);

					// Initialize Drift Targets
					laser.DriftTargets.BeginUpdate();
					laser.DriftTargets.Clear();
					int numdriftTargets = 0;
					for (int j = 0; j < calPtSz; j++)
					{
						if (calPts[j].driftPt)
						{
							numdriftTargets++;
						}
					}
					if (numdriftTargets > 0)
					{
						int driftIndex = 0;
						ITarget[] driftTargets = new ITarget[numdriftTargets];
						for (int j = 0; j < calPtSz; j++)
						{
							if (calPts[j].driftPt && !calPts[j].ignore)
							{
								Coord3D coord = new Coord3D(calPts[j].location.X / 12,
															calPts[j].location.Y / 12,
															calPts[j].location.Z / 12);
								InputTarget t = new InputTarget(calPts[j].name, coord);
								if (laser.Model.Valid)
								{
									t.GalvoLocation = laser.Model.ToolToGalvo(coord);
								}
								t.State = TargetState.Missing;
								driftTargets[driftIndex++] = t;
							}
						}
						ILaserTarget[] laserTargets = laser.Laser2D.CreateLaserTarget(driftTargets);
						laser.DriftTargets.AddRange((object[])laserTargets);
					}
					laser.DriftTargets.EndUpdate();
					// Initialize Cal Targets
					laser.Targets.BeginUpdate();
					laser.Targets.Clear();
					ITarget[] targets = new ITarget[calPtSz];
					for (int j = 0; j < calPtSz; j++)
					{
						Coord3D coord = new Coord3D(calPts[j].location.X / 12,
													calPts[j].location.Y / 12,
													calPts[j].location.Z / 12);
						InputTarget t = new InputTarget(calPts[j].name, coord);
						if (laser.Model.Valid)
						{
							t.GalvoLocation = laser.Model.ToolToGalvo(coord);
						}
						t.State = TargetState.Missing;
						// Ignored points keep their place in the list with state Ignored. A point
						// flagged both drift and cert ends up typed Certification, because that
						// assignment comes last.
						if (calPts[j].ignore)
						{
							t.State = TargetState.Ignored;
						}
						if (calPts[j].driftPt)
						{
							t.TargetType = TargetTypes.Drift;
						}
						if (calPts[j].certPt)
						{
							t.TargetType = TargetTypes.Certification;
						}
						targets[j] = t;
					}
					ILaserTarget[] laserTargets2 = laser.Laser2D.CreateLaserTarget(targets);
					foreach (ILaserTarget target in laserTargets2)
					{
						try
						{
							TargetLocator locator = ((Obratec.CoreLaser.Targets.ParallelProjectorTarget)target).Locator;
							locator.Search.SearchSize = targetSearchBoxRadius * 2;
							locator.Search.SlowScan = fineSearch;
							if (laser.Model.Valid)
							{
								Coord3D tooltl = new Coord3D((Coord3D)target.ToolLocation - laser.Model.LaserLocation); ;
								locator.Search.ProjectingDistance = tooltl.Magnitude;
							}
							else
							{
								locator.Search.ProjectingDistance = targetSearchEstimatedDistance;
							}
							((ParallelProjectorTarget)target).Locator = locator;
						}
						catch (Exception e)
						{
						}
					}
					laser.Targets.AddRange((object[])laserTargets2);
					laser.Targets.EndUpdate();
					laser.EnablePrediction = true;
					laser.ResetParameters = true;
					laser.Model.PositionParametersLocked = false;
				}
				catch (System.Exception e)
				{
					success = false;
				}
			}
			return success;
		}


		/// <summary>
		/// Loads the client point sets as targets and applies any supplied pose. Each projector
		/// then either gets the manual dialog (forceManualCal) or the four-point-then-full
		/// calibration that CalibrateProjector uses, here with plain AutoCalibrate calls. Any
		/// failure on the automatic path writes a message to projCals and returns false at once, so
		/// later projectors are not processed. The result of SetCalAndDriftTargets is not checked.
		/// </summary>
		public bool CalibrateProjectorsUsingILSPtSets(bool forceManualCal, string[] projectorsToSet, int numProjectorsToSet,
													  System.Collections.ArrayList calPtSets,
													  System.Collections.ArrayList calPtSetSizes,
													  vtTransform[] xForms,
													  ref ProjectorCal[] projCals)
        {
            if (calPtSets.Count != numProjectorsToSet)
            {
                return false;
            }
            SetCalAndDriftTargets(projectorsToSet, numProjectorsToSet, calPtSets, calPtSetSizes);

            // Set up the projectorCals
            for (int j = 0; j < projCals.Length; j++)
            {
                projCals[j] = new ProjectorCal(projectorsToSet[j]);
            }

            bool success = true;
            for (int i = 0; i < numProjectorsToSet; i++)
            {
                string serial = projectorsToSet[i];
                Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
                try
                {
                    laser3 = this[serial];
                }
                catch (System.Exception e)
                {
                    return false;
                }
                Obratec.CoreLaser.Lasers.ILaser2D laser2 = laser3.Laser2D;
                if (laser2.ProjectorFrame == null)
                {
                    laser = laser3;
                }
                else
                {
                    ILaserFrame frame = laser3.Laser2D.ProjectorFrame;
                    laser = frame;
                }

                // ensure laser params valid
                EnsureValidLaserParameters(laser.Laser2D.SerialNumber);


                // Pose values arrive in degrees and inches and are converted to radians and feet.
                if(xForms[i].status == 2)
                {
                    Coord3D rot = (new Coord3D(xForms[i].rotation.X, xForms[i].rotation.Y, xForms[i].rotation.Z) * Math.PI) / 180;

                    Coord3D loc = new Coord3D(xForms[i].translation.X, xForms[i].translation.Y, xForms[i].translation.Z) / 12;
                    laser.Orientation = rot;
                    laser.Location = loc;

                    UpdateCalTargetsUsingModel(serial);
                }

                if (forceManualCal)
                {
                    // With forceManualCal, success is reassigned for each dialog, so it reflects
                    // the last projector only.
                    success = PopManualTargetLocationForm(serial, ref (projCals[i].calStatus), ref (projCals[i].savePts));
                    projCals[i].calDone = true;
                    if (success)
                    {
                        projCals[i].calSucceeded = true;
                    }
                }
                else
                {
                    Cursor.Current = Cursors.WaitCursor;
                    int count = laser.Targets.Count;
                    ILaserTarget[] oldTargets = new ILaserTarget[count];
                    for (int j = 0; j < count; j++)
                    {
                        oldTargets[j] = laser.Targets[j];
                    }

                    // Get 4-pt cal targets
                    LaserTargetSet newTargets = new LaserTargetSet();
                    // Needs at least four targets; with fewer, the indexer throws outside the try
                    // blocks.
                    for (int j = 0; j < 4; j++)
                    {
                        newTargets.Add(laser.Targets[j]);
                    }
                    ILaserTarget[] calTargets = new ILaserTarget[4];
                    for (int j = 0; j < 4; j++)
                    {
                        calTargets[j] = newTargets[j];
                    }
                    // Attempt 4 point cal
                    try
                    {
                        laser.Targets.BeginUpdate();
                        laser.Targets.Clear();
                        laser.Targets.AddRange((object[])calTargets);
                        laser.Targets.EndUpdate();

                        laser.Model.PositionParametersLocked = false;
                        laser.EnablePrediction = true;
     
					   laser.ResetParameters = true;
				   }
                    catch (Exception e)
                    {
                        projCals[i].calStatus = "4-Point Calibration Error " + e.Message;
                        return false;
                    }
                    try
                    {
                        laser.AutoCalibrate();
                    }
                    catch (Exception e)
                    {
                        projCals[i].calStatus = "4-Point Calibration Error " + e.Message;
                        return false;
                    }
                    try
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            oldTargets[j] = calTargets[j];
                            oldTargets[j].State = TargetState.Located;
                        }
                        laser.Targets.BeginUpdate();
                        laser.Targets.Clear();
                        laser.Targets.AddRange((object[])oldTargets);
                        laser.Targets.EndUpdate();
                    }
                    catch (Exception e)
                    {
                        projCals[i].calStatus = "Error Updating Targets " + e.Message;
                        return false;
                    }

                    // Attempt remainder of targets
                    try
                    {
                        // Every target's galvo position is recomputed from the four-point model
                        // before the full calibration.
                        UpdateLaserTargetsUsingModel(laser, false);
                        laser.AutoCalibrate();
                    }
                    catch (Exception e)
                    {
                        projCals[i].calStatus = e.Message;
                        return false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// For each projector, either loads the file's targets and opens the manual dialog, or
        /// calibrates from the file and opens the manual dialog if that fails. The file list length
        /// must equal numProjectorsToSet, and success reflects the last projector only.
        /// </summary>
        public bool CalibrateProjectorsUsingObratecCalFiles(string[] projectorsToSet, int numProjectorsToSet, string[] obratecCalFiles, bool forceManualCal)
        {
            if (obratecCalFiles.Length != numProjectorsToSet)
            {
                return false;
            }
            bool success = true;
            for (int i = 0; i < numProjectorsToSet; i++)
            {
                string serial = projectorsToSet[i];

                EnsureValidLaserParameters(serial);
                if (forceManualCal)
                {
                    success = LoadTargets(serial, obratecCalFiles[i]);
                    if (success)
                    {
                        string errStatus = "";
                        bool savePts = false;
                        success = PopManualTargetLocationForm(serial, ref errStatus, ref savePts);
                    }
                }
                else
                {
                    string errStatus = "";
                    success = CalibrateProjectorUsingObratecCalFile(serial, obratecCalFiles[i], false /*synchronous*/, ref errStatus);
                    if (!success)
                    {
                        bool savePts = false;
                        success = PopManualTargetLocationForm(serial, ref errStatus, ref savePts);
                    }
                }
            }
            return success;
        }

        public void SendCalPtsToInteractor(string laserSerial)
        {

            double val = 0;
            if (laserSerial.Length > 0)
                val = System.Convert.ToDouble(laserSerial);

            char[] toRemove;
            string proj = name;

            proj = proj.Trim();

            toRemove = new char[2];
            toRemove[0] = '[';
            toRemove[1] = ']';

            proj = proj.Trim(toRemove);

            double projName = 0;

            projName = System.Convert.ToDouble(proj);

            inter.SendCalPtsUp(projName, val);          
        }

        // Returns true if everything succeeded
        public bool GetProjectorStatus(string serial, ref bool isModelValid, ref double temperature, ref double worstError, ref double laserOnTime)
        {
            // For an unknown serial the outputs are set to not valid, 0 and -1, and laserOnTime is
            // left as passed in.
            if (!VerifyProjector(serial))
            {
                isModelValid = false;
                temperature = 0;
                worstError = -1;
                return false;
            }
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
            if (laser.ProjectorFrame == null)
            {
                laser2 = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser.ProjectorFrame;
                laser2 = laser4;
            }
            try
            {
                int numTargs = laser2.Targets.Count;
                double[] laserError = new double[numTargs];

                for (int i = 0; i < numTargs; i++)
                {
                    // Each target's laser error magnitude is converted from feet to inches, and
                    // worstError is the largest. Magnitudes of 0.001 and 0.002 ft give 0.024 inch.
                    laserError[i] = laser2.Targets[i].Error.LaserError.Magnitude * 12;
                }
                int em = 0;
                worstError = Maximum(laserError, numTargs, ref em);
                isModelValid = laser2.Model.Valid;
                temperature = laser.Temperature;
                // Divided by 3600, so an on-time counted in seconds is reported in hours; 7200
                // gives 2.
                laserOnTime = (laser.LaserOnTime / 3600.0);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports the validity of the frame's model for a framed projector, otherwise of the 3D
        /// laser's model.
        /// </summary>
        public bool GetProjectorModelState(string serial, ref bool isModelValid)
        {
            if (!VerifyProjector(serial))
            {
                isModelValid = false;
                return false;
            }
            try
            {
                Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
                Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
                if (laser.ProjectorFrame == null)
                {
                    laser2 = laser3;
                }
                else
                {
                    ILaserFrame laser4 = laser.ProjectorFrame;
                    laser2 = laser4;
                }
                isModelValid = laser2.Model.Valid;
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills report strings: "Yes" or "No" for model validity, manufacture date, galvo serials,
        /// temperature in Celsius and Fahrenheit, and on-time divided by 3600. An exception
        /// part-way leaves the earlier outputs already set.
        /// </summary>
        public bool GetProjectorReportInfo(
            string serial,
            ref string status,
            ref string dateOfManufacture,
            ref string galvoXSerial,
            ref string galvoYSerial,
            ref string tempC,
            ref string tempF,
            ref string runningTime)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
            if (laser.ProjectorFrame == null)
            {
                laser2 = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser.ProjectorFrame;
                laser2 = laser4;
            }
            try
            {
                if (laser2.Model.Valid)
                {
                    status = "Yes";
                }
                else
                {
                    status = "No";
                }
                dateOfManufacture = laser.ManufactureDate.Date.ToString();
                galvoXSerial = laser.GalvoX.SerialNumber;
                galvoYSerial = laser.GalvoY.SerialNumber;
                double tempD = laser3.Laser2D.Temperature;
                // Celsius to Fahrenheit, so 25 gives 77.
                double tempF_ = tempD * 1.8 + 32;
                tempC = String.Format("{0}", tempD.ToString());
                tempF = String.Format("{0}", tempF_.ToString());
                runningTime = String.Format("{0}", (laser.LaserOnTime / 3600.0));
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Builds one report point per target. Type and state are turned into text, positions and
        /// laser errors are converted to inches, and galvo position and error are passed through
        /// unchanged. It adds the pose as GetProjectorCalPtsAndModel does, but named by serial
        /// alone, and the model's galvo parameters.
        /// </summary>
        public bool GetCalibrationReportInfo(string serial, ref vtCalReportPt[] reportPts, ref vtTransform transform, ref vtProjectorParams paramSet)
        {
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
            Obratec.CoreLaser.Lasers.ILaser2D laser;
            try
            {
                laser3 = this[serial];
                laser = laser3.Laser2D;
            }
            catch (Exception e)
            {
                return false;
            }
            Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
            if (laser.ProjectorFrame == null)
            {
                laser2 = laser3;
            }
            else
            {
                ILaserFrame laser4 = laser.ProjectorFrame;
                laser2 = laser4;
            }
            try
            {
                reportPts = new vtCalReportPt[laser2.Targets.Count];
                for (int i = 0; i < laser2.Targets.Count; i++)
                {
                    string targType;
                    // Enum values outside the listed cases are reported as "Unknown".
                    switch (laser2.Targets[i].TargetType)
                    {
                        case TargetTypes.Reference:
                            targType = "Reference";
                            break;
                        case TargetTypes.Certification:
                            targType = "Certification";
                            break;
                        case TargetTypes.Drift:
                            targType = "Drift";
                            break;
                        default:
                            targType = "Unknown";
                            break;
                    }
                    string targState;
                    switch (laser2.Targets[i].State)
                    {
                        case TargetState.Aborted:
                            targState = "Aborted";
                            break;
                        case TargetState.Missing:
                            targState = "Missing";
                            break;
                        case TargetState.Located:
                            targState = "Located";
                            break;
                        case TargetState.Predicted:
                            targState = "Predicted";
                            break;
                        case TargetState.Unknown:
                            targState = "Unknown";
                            break;
                        case TargetState.Clipped:
                            targState = "Clipped";
                            break;
                        case TargetState.Ignored:
                            targState = "Ignored";
                            break;
                        default:
                            targState = "Unknown";
                            break;
                    }
                    reportPts[i] = new vtCalReportPt(laser2.Targets[i].Name,
                                            new Coord3D(laser2.Targets[i].ToolLocation.X, laser2.Targets[i].ToolLocation.Y, laser2.Targets[i].ToolLocation.Z) * 12,
                                            new Coord3D(laser2.Targets[i].Error.LaserError.X, laser2.Targets[i].Error.LaserError.Y, laser2.Targets[i].Error.LaserError.Z) * 12,
                                            new Coord2D(laser2.Targets[i].GalvoLocation.X, laser2.Targets[i].GalvoLocation.Y),
                                            new Coord2D(laser2.Targets[i].Error.GalvoError.X, laser2.Targets[i].Error.GalvoError.Y),
                                            targState,
                                            targType);
                }

                transform = new vtTransform();
                if (laser2.Model.Valid)
                {
                    transform.status = 2;
                    transform.translation = new Coord3D(laser2.Location.X, laser2.Location.Y, laser2.Location.Z) * 12;
                    transform.rotation = new Coord3D(laser2.Orientation.X, laser2.Orientation.Y, laser2.Orientation.Z) * 180 / Math.PI;
                }
                else
                {
                    transform.status = 0;
                }
                transform.name = laser.SerialNumber;
            }
            catch (Exception e)
            {
                return false;
            }
            try
            {
                paramSet.name = serial;
                GetLaserParams(paramSet.name, ref paramSet);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pauses drift checking. For each projector with a valid model, it builds check targets at
        /// the model-predicted galvo positions of the client points and hands them to
        /// ProjectorTargetCheckAndReport. Every projector writes to the same outPath and the same
        /// ref values, so both end up holding the last reported projector's results. success is
        /// likewise reassigned per projector.
        /// </summary>
        public bool TargetCheck(string[] projectorsToSet, int numProjectorsToSet, ArrayList calPtSets, ArrayList calPtSetSizes,
                                               int iterations, double upperSpecLimit, string outPath,
                                               ref double stdDev, ref double max, ref double cpk, ref string targId)
        {
            if (calPtSets.Count != numProjectorsToSet)
            {
                return false;
            }
            bool isPaused = DriftChecker.Paused;
            DriftChecker.Paused = true;
            Cursor.Current = Cursors.WaitCursor;

            bool success = true;
            for (int k = 0; k < numProjectorsToSet; k++)
            {
                string serial = projectorsToSet[k];
                if (!VerifyProjector(serial))
                {
                    success = false;
                    continue;
                }
                Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3D = this[serial];
                ILaser2D laser = laser3D.Laser2D;
                if (laser.ProjectorFrame == null)
                {
                    laser2 = laser3D;
                }
                else
                {
                    ILaserFrame frame = laser3D.Laser2D.ProjectorFrame;
                    laser2 = frame;
                }

                // A projector without a valid model is reported in a message box and skipped.
                if (!laser2.Model.Valid)
                {
                    MessageBox.Show(String.Format("Target Check:\nModel for laser {0} is NOT valid.\nCannot perform check.", laser.SerialNumber));
                    success = false;
                    continue;
                }
                try
                {
                    int calPtSz = (int)calPtSetSizes[k];
                    vtCalPt[] calPts = new vtCalPt[calPtSz];
                    calPts = calPtSets[k] as vtCalPt[];
                    Obratec.CoreLaser.Targets.ITarget[] targets = new ITarget[calPtSz];
                    for (int j = 0; j < calPtSz; j++)
                    {
                        Coord3D coord = new Coord3D(calPts[j].location.X / 12, calPts[j].location.Y / 12, calPts[j].location.Z / 12);
                        InputTarget target = new InputTarget( calPts[j].name, coord);
                        target.GalvoLocation = laser2.Model.ToolToGalvo(coord);
                        targets[j] = target;
                    }
                    ILaserTarget[] checkTargets = laser2.Laser2D.CreateLaserTarget(targets);
                    Obratec.CoreLaser.Targets.LaserTargetSet checkTargets2 = new Obratec.CoreLaser.Targets.LaserTargetSet();
                    foreach (ILaserTarget target in checkTargets)
                    {
                        checkTargets2.Add(target);
                    }

                    success = ProjectorTargetCheckAndReport(laser3D, checkTargets2, iterations, upperSpecLimit, outPath,
                                                            ref stdDev, ref max, ref cpk, ref targId);
                }
                catch (Exception e)
                {
                    success = false;
                }
            }
            if (!isPaused)
            {
                // return to drift checking
                DriftChecker.Paused = false;
            }
            return success;
        }
        /// <summary>
        /// Checks each target the given number of times and writes a summary table per target:
        /// mean, minimum, maximum, standard deviation and Cpk of the error magnitude in inches.
        /// Every individual measurement follows the table. The ref values return the statistics of
        /// the target with the largest standard deviation. Failed checks appear in the detail list
        /// but not in the statistics. The method returns true unless an exception escapes.
        /// </summary>
        public bool ProjectorTargetCheckAndReport(Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3d, Obratec.CoreLaser.Targets.LaserTargetSet checkTargs, int iterations, double upperSpecLimit, string outPath,
                                                  ref double stdDev, ref double max, ref double cpk, ref string targId)
        {
            bool success = true;
            using (System.IO.StreamWriter outFile = new System.IO.StreamWriter(outPath))
            {
                //
                // print Id information at the top
                //
                outFile.WriteLine(String.Format("Evaluation Report"));
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format("Projector Serial Number: {0}", laser3d.Laser2D.SerialNumber));
                outFile.WriteLine(String.Format(""));
                double tempD = laser3d.Laser2D.Temperature;
                double tempF = tempD * 1.8 + 32;
                outFile.WriteLine(String.Format("Projector Temperature: {0}C, {1}F", tempD.ToString(), tempF.ToString()));
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format("CERTIFICATION RESULTS"));
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format("ID\tMean  \t\tMinimum \tMaximum \tStd. Deviation\tCpk (USL = {0:F3})",upperSpecLimit));
                //ArrayList of formatted errors stored for final report
                ArrayList fullReport = new ArrayList();
                //ArrayList of statistical parameters stored with IDs for use in max/min/stddev info at the bottom of the file
                List<Double> cpkList = new List<Double>();
                List<Double> sdList = new List<Double>();
                List<Double> maxList = new List<Double>();
                ArrayList targNames = new ArrayList();

                for (int i = 0; i < checkTargs.Count; i++)
                {
                    string message;
                    List<double> errs = new List<double>();
                    for (int j = 0; j < iterations; j++)
                    {
                        try
                        {
                            // Each call locates the target again, and its Error is read
                            // afterwards. The tolerance matches QuickAutoCalibrate.
                            laser3d.ManualTargetCheck(checkTargs[i], 0.00001);
                        }
                        catch (Exception e)
                        {
                            if (checkTargs[i].Name == string.Empty)
                            {
                                message = String.Format("--\t{0}\t\tTarget Check Failed - {1}", (j + 1), e.Message);
                                fullReport.Add(message);
                            }
                            else
                            {
                                message = String.Format("{0}\t{1}\t\tTarget Check Failed - {2}", checkTargs[i].Name, (j + 1), e.Message);
                                fullReport.Add(message);
                            }
                            continue;
                        }
                        // An unnamed target is labelled "--" in both tables.
                        if (checkTargs[i].Name == "")
                        {
                            message = String.Format("--\t{0}\t\t{1:F6}\t{2:F6}\t{3:F6}\t{4:F6}",
                                                              (j + 1),
                                                              checkTargs[i].Error.LaserError.X * 12,
                                                              checkTargs[i].Error.LaserError.Y * 12,
                                                              checkTargs[i].Error.LaserError.Z * 12,
                                                              checkTargs[i].Error.LaserError.Magnitude * 12);
                            fullReport.Add(message);
                        }
                        else
                        {
                            message = String.Format("{0}\t{1}\t\t{2:F6}\t{3:F6}\t{4:F6}\t{5:F6}",
                                                              checkTargs[i].Name,
                                                              (j + 1),
                                                              checkTargs[i].Error.LaserError.X * 12,
                                                              checkTargs[i].Error.LaserError.Y * 12,
                                                              checkTargs[i].Error.LaserError.Z * 12,
                                                              checkTargs[i].Error.LaserError.Magnitude * 12);
                            fullReport.Add(message);
                        }
                        // Magnitude in feet times 12 gives inches.
                        errs.Add(checkTargs[i].Error.LaserError.Magnitude * 12);

                    }
                    double[] samples = new double[errs.Count];
                    for (int j = 0; j < errs.Count; j++)
                    {
                        samples[j] = errs[j];
                    }
                    double mean = Mean(samples, samples.Length);
                    int icheck = 0;
                    double min = Minimum(samples, samples.Length, ref icheck);
                    max = Maximum(samples, samples.Length, ref icheck);
                    maxList.Add(max);
                    // Sample standard deviation about the mean, with an n - 1 divisor. It is 0
                    // with fewer than two successful checks.
                    stdDev = StandardDeviationMeanZero(samples, samples.Length);
                    sdList.Add(stdDev);
                    // Cpk against the upper limit only. Mean 0.010, deviation 0.002 and limit
                    // 0.030 give (0.030 - 0.010) / 0.006 ≈ 3.33. A deviation of 0 divides by zero,
                    // which gives infinity or NaN.
                    cpk = (upperSpecLimit - mean) / (3 * stdDev);
                    cpkList.Add(cpk);

                    targNames.Add(checkTargs[i].Name);

                    if (checkTargs[i].Name == "")
                    {
                        message = String.Format("--\t{0:F6}\t{1:F6}\t{2:F6}\t{3:F6}\t{4:F6}", mean, min, max, stdDev, cpk);
                        outFile.WriteLine(message);
                    }
                    else
                    {
                        message = String.Format("{0}\t{1:F6}\t{2:F6}\t{3:F6}\t{4:F6}\t{5:F6}", checkTargs[i].Name, mean, min, max, stdDev, cpk);
                        outFile.WriteLine(message);
                    }
                    
                }
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format("Measurement Results (Inches)"));
                outFile.WriteLine(String.Format(""));
                outFile.WriteLine(String.Format("ID\tIteration\tX Deviation\tY Deviation\tZ Deviation\tMagnitude"));
                for (int i = 0; i < fullReport.Count; i++)
                {
                    outFile.WriteLine(fullReport[i] as string);
                }

                // The summary picks the target whose standard deviation is largest and reports its
                // maximum, Cpk and name. With no targets the lists are empty, and indexing them
                // throws.
                double[] sds = new double[sdList.Count];
                for (int j = 0; j < cpkList.Count; j++)
                {
                    sds[j] = sdList[j];
                }
                int checkThis = 0;
                // Ties go to the first target, since Maximum keeps the first index with the
                // largest value.
                stdDev = this.Maximum(sds, sds.Length, ref checkThis);
                max = maxList[checkThis];
                cpk = cpkList[checkThis];
                targId = targNames[checkThis] as string;
            }
            return success;
        }

        /// <summary>
        /// Arithmetic mean of the first samplesize entries, or 0 when samplesize is below 1. For 1,
        /// 2, 6 it returns 3.
        /// </summary>
        public double Mean(double[] samples, int samplesize)
        {
            if (samplesize < 1)
            {
                return 0;
            }
            double m = 0.0;
            for (int i = 0; i < samplesize; i++)
            {
                m = m + samples[i];
            }
            m = m / (double)samplesize;
            return m;
        }

        /// <summary>
        /// Returns the sample nearest to the mean, the first one on ties, rather than the middle of
        /// the sorted values. For 1, 2, 9 the mean is 4, so 2 is returned.
        /// </summary>
        public double Median(double[] samples, int samplesize)
        {
            if (samplesize < 1)
            {
                return 0.0;
            }
            double m = Mean(samples, samplesize);
            double diff = 0.0;
            double mindiff = Math.Pow(10, 6);
            int i_at_min = 0;
            for (int i = 0; i < samplesize; i++)
            {
                diff = Math.Abs(m - samples[i]);
                if (diff < mindiff)
                {
                    mindiff = diff;
                    i_at_min = i;
                }
            }
            return samples[i_at_min];
        }

        /// <summary>
        /// Smallest of the first samplesize values, with its index written to idx. The scan starts
        /// from a bound of 10^6. For an empty range it returns 0 and leaves idx alone.
        /// </summary>
        public double Minimum(double[] samples, int samplesize, ref int idx)
        {
            if (samplesize < 1)
            {
                return 0.0;
            }
            double min = Math.Pow(10, 6);
            for (int i = 0; i < samplesize; i++)
            {
                if (samples[i] < min)
                {
                    min = samples[i];
                    idx = i;
                }
            }
            return samples[idx];
        }

        /// <summary>
        /// Largest value and its index, scanning from a starting bound of -10^5 and keeping the
        /// first index on ties. For 3, 7, 7 it returns 7 with idx 1. For an empty range it returns
        /// 0 and leaves idx alone.
        /// </summary>
        public double Maximum(double[] samples, int samplesize, ref int idx)
        {
            if (samplesize < 1)
            {
                return 0.0;
            }
            double max = -Math.Pow(10, 5);
            for (int i = 0; i < samplesize; i++)
            {
                if (samples[i] > max)
                {
                    max = samples[i];
                    idx = i;
                }
            }
            return samples[idx];
        }

        /// <summary>
        /// Square root of the sum of squares divided by n - 1, taken about zero rather than about
        /// the mean. 3 and 4 give √25 = 5. Returns 0 for fewer than two samples.
        /// </summary>
        public double StandardDeviation(double[] samples, int samplesize)
        {
            if (samplesize < 2)
            {
                return 0.0;
            }
            double sd = 0.0;
            for (int i = 0; i < samplesize; i++)
            {
                sd = sd + (samples[i] * samples[i]);
            }
            sd = sd / ((double)samplesize - 1);
            return Math.Sqrt(sd);
        }

        /// <summary>
        /// Sample standard deviation about the mean, with an n - 1 divisor. 2, 4, 6 have mean 4 and
        /// squared deviations 4, 0, 4, so the result is √(8 / 2) = 2. Returns 0 for fewer than two
        /// samples.
        /// </summary>
        public double StandardDeviationMeanZero(double[] samples, int samplesize)
        {
            if (samplesize < 2)
            {
                return 0.0;
            }
            double avg = Mean(samples, samplesize);
            double sd = 0.0;
            double diff = 0.0;
            for (int i = 0; i < samplesize; i++)
            {
                diff = samples[i] - avg;
                sd = sd + (diff * diff);
            }
            sd = sd / ((double)samplesize - 1);
            return Math.Sqrt(sd);
        }


        /// <summary>
        /// Exports one pose per projector in set order: translation in inches, rotation in degrees,
        /// status 2 for a valid model and 1 otherwise, the serial plus set name, and the parent
        /// from parentFrameNames. With autoUpdate, framed projectors are skipped. Because the
        /// result must have Count entries, any framed projector then makes the call return false.
        /// </summary>
        public bool GetTransforms(ref vtTransform[] xForms, bool autoUpdate)
        {
            ArrayList tempXForms = new ArrayList();
            for (int i = 0; i < Count; i++)
            {
				Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
				Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
				Obratec.CoreLaser.Lasers.ILaser2D laser;
				try
                {
                   laser3 = this[i];
  				}
				catch (Exception e)
				{
					return false;
				}
				laser = laser3.Laser2D;
				if (laser.ProjectorFrame == null)
				{
					laser2 = laser3;
				}
				else
				{
					if (autoUpdate) { continue; } // we don't want to return frame transforms
					ILaserFrame laserFrame = laser3.Laser2D.ProjectorFrame;
					laser2 = laserFrame;
				}

				try
                {

                    vtTransform xform = new vtTransform();

                    xform.translation = new Coord3D(laser2.Location.X, laser2.Location.Y, laser2.Location.Z) * 12;
                    xform.rotation = new Coord3D(laser2.Orientation.X, laser2.Orientation.Y, laser2.Orientation.Z) * 180 / Math.PI;
                    if (laser2.Model.Valid)
                    {
                        xform.status = 2;
                    }
                    else
                    {
                        xform.status = 1;
                    }
                    xform.name = laser.SerialNumber + " " + name;
                    xform.parent = parentFrameNames[i];
                    tempXForms.Add(xform);
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            // The output array is replaced only when one pose was built for each projector.
            if (tempXForms.Count != Count)
            {
                return false;
            }
            xForms = new vtTransform[tempXForms.Count];
            for (int i = 0; i < tempXForms.Count; i++)
            {
                xForms[i] = tempXForms[i] as vtTransform;
            }
            return true;
        }

        /// <summary>
        /// Records each projector's parent frame from its transform, then applies the poses; any "
        /// [" suffix is cut off the projectors array in place. For projection, only framed Laser3D
        /// projectors are touched: a status other than 2 pauses them, and status 2 sets the inverse
        /// of the pose as the user-tool transform and resumes them. Otherwise each pose is written
        /// onto the frame or 3D laser, and a status other than 2 pauses and resets only an unframed
        /// projector.
        /// </summary>
        public bool SetTransforms(string[] projectors, int numProjectors, vtTransform[] xForms, bool forProjection)
        {
            string pattern = " [";
            int index;

            for (int i = 0; i < numProjectors; i++)
            {
                index = projectors[i].IndexOf(pattern);

                if (index > 0)
                    projectors[i] = projectors[i].Remove(index);
            }

            for (int i = 0; i < numProjectors; i++)
            {
                Obratec.CoreLaser.Lasers.ILaser2D laser;
                try
                {
                    laser = this[projectors[i]].Laser2D;
                }
                catch (Exception e)
                {
                    return false;
                }
                for (int j = 0; j < Count; j++)
                {
                    Obratec.CoreLaser.Lasers.ILaser2D testLaser;
                    try
                    {
                        testLaser = this[j].Laser2D;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                    if (laser.SerialNumber == testLaser.SerialNumber)
                    {
                        // Matching by serial instead of by position lets the client list
                        // projectors in any order.
                        parentFrameNames[j] = xForms[i].parent;
                    }
                }
            }
            if (forProjection)
            {
                try
                {
                    for (int i = 0; i < numProjectors; i++)
                    {
						Obratec.CoreLaser.Projection.Projection3D.Laser3D laser = this[projectors[i]] as Obratec.CoreLaser.Projection.Projection3D.Laser3D;
						if (laser == null || laser.Laser2D.ProjectorFrame == null)
						{
							continue;
						}
						if (xForms[i].status != 2)
						{
							laser.Paused = true;
						}
						else
						{
							// Degrees to radians and inches to feet before the transform is built.
							// Its inverse, taken with ~, is what goes to the laser.
							ICoord3D rot = new Coord3D(xForms[i].rotation.X, xForms[i].rotation.Y, xForms[i].rotation.Z) * Math.PI / 180;
							ICoord3D loc = new Coord3D(xForms[i].translation.X, xForms[i].translation.Y, xForms[i].translation.Z) / 12;

							Transform oldXform = new Transform(loc, rot);

							Transform invXform = new Transform();

							invXform = ~oldXform;
							laser.SetUserToolTransform(invXform.Direction, invXform.Translation);
							laser.Paused = false;
						}
					}
				}
                catch (Exception e)
                {
                    return false;
                }
			}
			else  // auto cal extended stage projectors transforms
			{
				try
				{
					for (int i = 0; i < numProjectors; i++)
					{
						Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[projectors[i]];
						Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
						Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser2;
						if (laser.ProjectorFrame == null)
						{
							laser2 = laser3;
						}
						else
						{
							ILaserFrame frame = laser3.Laser2D.ProjectorFrame;
							laser2 = frame;
						}
						if (xForms[i].status != 2)
						{
							// A framed projector with no pose keeps running, and its frame model
							// is left untouched.
							if (laser.ProjectorFrame == null)
							{
								laser3.Paused = true;
								laser2.Model.Reset();
							}
						}
						else
						{
							laser2.Orientation = new Coord3D(xForms[i].rotation.X, xForms[i].rotation.Y, xForms[i].rotation.Z) * Math.PI / 180;
							laser2.Location = new Coord3D(xForms[i].translation.X, xForms[i].translation.Y, xForms[i].translation.Z) / 12;
							laser3.Paused = false;
						}
					}
				}
				catch (Exception e)
				{
					return false;
				}
			}

			return true;
        }

        /// <summary>
        /// Unboxes each key and value to Int32 without storing them. An entry of another type would
        /// make the cast throw.
        /// </summary>
        public void TraceProjectedObjectsHashTable()
        {
            foreach (DictionaryEntry dent in projectedObjects)
            {
                Int32 userID = (Int32)dent.Key;
                Int32 index = (Int32)dent.Value;
            }
        }

        /// <summary>
        /// Removes the display-list item mapped to the client ID, recomputes the highest remaining
        /// ID, and lowers by one the index of every entry whose ID is above the removed one. With
        /// IDs 1, 2, 3 at indexes 0, 1, 2, removing 2 deletes index 1 and leaves 1→0 and 3→1. This
        /// depends on IDs rising with index. An unknown ID returns false.
        /// </summary>
        public bool RemoveProjectedObject(int idToRemove)
        {
            bool success = true;

            if (projectedObjects.ContainsKey(idToRemove) == false)
                return false;

            try
            {
                int index = (Int32)projectedObjects[idToRemove];

                DisplayList.BeginUpdate();

                DisplayList.RemoveAt(index);

                projectedObjects.Remove(idToRemove);

            }
            catch (Exception e)
            {
                success = false;
            }
            finally
            {
                DisplayList.EndUpdate();

                currentProjectedObjectID = 0;

                foreach (DictionaryEntry dent in projectedObjects)
                {
                    if ((Int32)dent.Key > currentProjectedObjectID)
                    {
                        currentProjectedObjectID = (Int32)dent.Key;
                    }
                }
            }

            // Runs after the finally block, once the highest ID has been recomputed, because that
            // value bounds the reindexing loop.
            ReIndexProjectedObjectHashTableValuesAfterRemoval(idToRemove);

            TraceProjectedObjectsHashTable();

            return success;
        }

        /// <summary>
        /// Removes the last display-list item and the map entry for the highest ID. Because IDs
        /// rise with index, that entry points at the last item. Returns true when the list is
        /// already empty.
        /// </summary>
        public bool RemoveLastProjectedObject()
        {
            if (DisplayList.Count <= 0)
                return true;

            bool success = true;

            int index = DisplayList.Count - 1;

            try
            {               
                DisplayList.BeginUpdate();

                DisplayList.RemoveAt(index);

                projectedObjects.Remove(currentProjectedObjectID);
            }
            catch (Exception e)
            {
                success = false;
            }
            finally
            {
                DisplayList.EndUpdate();

                currentProjectedObjectID = 0;

                foreach (DictionaryEntry dent in projectedObjects)
                {
                    if ((Int32)dent.Key > currentProjectedObjectID)
                    {
                        currentProjectedObjectID = (Int32)dent.Key;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Renumbers the indexes of the remaining IDs to 0, 1, 2 in ID order, so IDs 2 and 5 end up
        /// at indexes 0 and 1. IDs above currentProjectedObjectID are not visited.
        /// </summary>
        public void ReIndexProjectedObjectHashTableValues()
        {
            Int32 newValue = 0;

            for (int i = 1; i <= currentProjectedObjectID; i++)
            {
                if (projectedObjects.ContainsKey(i) == true)
                {
                    projectedObjects[i] = newValue++;
                }
            }
        }

        /// <summary>
        /// Lowers the index of every ID above removedKey, matching one item gone from the display
        /// list. With 3→2 and 4→3 after ID 2 is removed, they become 3→1 and 4→2.
        /// </summary>
        public void ReIndexProjectedObjectHashTableValuesAfterRemoval(int removedKey)
        {
            for (int i = 1; i <= currentProjectedObjectID; i++)
            {
                if (projectedObjects.ContainsKey(i) == true && i > removedKey)
                {
                    projectedObjects[i] = (Int32)(projectedObjects[i]) - 1;
                }
            }
        }

        /// <summary>
        /// Gives each display-list index from initialCount up to the current count a new ID,
        /// counting up from currentProjectedObjectID, and returns the last one. With
        /// currentProjectedObjectID 3, initialCount 3 and five items, indexes 3 and 4 get IDs 4 and
        /// 5, and ID becomes 5. If nothing was added, ID is the current highest.
        /// </summary>
        public void AddEntryToProjectedObjectHashTable(int initialCount, ref int ID)
        {
            for (int i = initialCount; i < DisplayList.Count; i++)
            {
                projectedObjects.Add(++currentProjectedObjectID, i);
            }
            ID = currentProjectedObjectID;
        }

        /// <summary>
        /// Adds the objects as one batch. Every element must be an IObject3D, or the conversion
        /// throws and false is returned. With clearExistingList, the display list, the ID map and
        /// the ID counter are reset first. On success, IDs go to indexes from the count taken on
        /// entry up to the new count, and ID returns the last one.
        /// </summary>
        public bool AddPolygonsToDisplayList(ArrayList objects, bool clearExistingList, ref int ID)
        {
            int originalCount = DisplayList.Count;

            bool success = true;

            DisplayList.BeginUpdate();
            try
            {
                if (clearExistingList)
                {
                    DisplayList.Clear();

                    projectedObjects.Clear();

                    currentProjectedObjectID = 0;
                }
                DisplayList.AddRange(objects.ToArray(typeof(IObject3D)) as IObject3D[]);
            }
            catch (Exception e)
            {
                success = false;
            }
            finally
            {
                DisplayList.EndUpdate();
            }
            if (success)
                AddEntryToProjectedObjectHashTable(originalCount, ref ID);
            // not really efficient, but need to start keeping track of objects id'ed by client code

            return success;
        }

        /// <summary>
        /// Opens the projected-menu dialog for one projector and returns the selection. The result
        /// is true only when the dialog closes with OK.
        /// </summary>
        public bool ProjectMenu(string serial, string menuFile, vtTransform xform, ref string selection, bool simulation)  // served to laser interface
        {
            if (!VerifyProjector(serial))
                return false;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
            try
            {
                laser3 = this[serial];
            }
            catch (Exception e)
            {
                return false;
            }
            ProjectedMenuForm menus = new ProjectedMenuForm(laser3, this, serial, menuFile, xform, simulation);

            menus.laserName.Text = "Projector " + serial;

            bool success = (menus.ShowDialog() == DialogResult.OK);
            selection = menus.selection;
            return success;
        }
        // served to autoset
        public bool Project2DMenu(Obratec.CoreLaser.Projection.Projection2D.Controls.Menu2D menu, string title, ref string selection)
        {
            // Does the same for a 2D menu, which is not tied to a serial.
            Projected2DMenuForm menus = new Projected2DMenuForm(menu, this, title);
            bool success = (menus.ShowDialog() == DialogResult.OK);
            selection = menus.selection;
            return success;
        }

        /// <summary>
        /// Pair with EndDisplayListUpdate. Both return false instead of throwing.
        /// </summary>
        public bool BeginDisplayListUpdate()
        {
            try
            {
                DisplayList.BeginUpdate();
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool EndDisplayListUpdate()
        {
            try
            {
                DisplayList.EndUpdate();
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Outlines a projector's working area until the user closes a message box. Without a valid
        /// model it draws a rectangle in galvo space, inset 200 counts from the galvo limits, in
        /// the 2D display list. With a valid model it draws the frame clipper boundary in 3D, or
        /// the galvo-limit cone when there is no usable boundary. Both display lists are disposed
        /// once the box closes, whatever happened before.
        /// </summary>
        public bool ShowArea(string serial, bool withCenterCross)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }

            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
            ILaser2D laser = laser3.Laser2D;
            IDisplayList2D displayList2 = laser.GetDisplayList();

            IDisplayList3D displayList = laser3.GetDisplayList();

            int crossOffset = 200;

            try
            {
                // Five points, the last repeating the first, close the rectangle. With galvo
                // limits of 0 and 1000 it runs from (200, 200) to (800, 800).
                if (!laser3.Model.Valid)
                {
                    // Project a square!!
                    ICoord2D[] points =  {
											 new Coord2D(laser.GalvoX.MinimumPosition + crossOffset, laser.GalvoY.MinimumPosition + crossOffset),
  											 new Coord2D(laser.GalvoX.MinimumPosition + crossOffset, laser.GalvoY.MaximumPosition - crossOffset),
                                             new Coord2D(laser.GalvoX.MaximumPosition - crossOffset, laser.GalvoY.MaximumPosition - crossOffset),
											 new Coord2D(laser.GalvoX.MaximumPosition - crossOffset, laser.GalvoY.MinimumPosition + crossOffset),
											 new Coord2D(laser.GalvoX.MinimumPosition + crossOffset, laser.GalvoY.MinimumPosition + crossOffset)
                                         };

                    Obratec.CoreLaser.Projection.Projection2D.Polygon2D[] polys = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D[1];

                    polys[0] = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(points);

                    Obratec.CoreLaser.Projection.Projection2D.Object2D object2 = new Obratec.CoreLaser.Projection.Projection2D.Object2D(polys);

                    object2.MonitorFocus = false;
                    object2.ErrorTolerance = 1.0;
                    // A failed Add is tried once more, and a second failure goes to the outer
                    // catch.
                    try
                    {
                        displayList2.Add(object2);
                    }
                    catch
                    {
                        displayList2.Add(object2);
                    }
                }
                else
                {
                    ClippingBoundary cb = null;
                    if (laser.ProjectorFrame != null)
                    {
                        FrameClipper frameClipper = laser3.Clippers.FrameClipper;
                        if (frameClipper != null)
                        {
                            cb = frameClipper.Boundary;
                        }
                    }
                    // A boundary with fewer than four points is replaced by the galvo-limit cone.
                    if (cb == null || ((CollectionBase)(cb)).Count < 4)
                    {
                        GalvoLimitClipper galvoClipper = new GalvoLimitClipper(laser3);
                        cb = galvoClipper.OuterCone;
                    }
                    // One extra slot repeats the first boundary point, which closes the outline.
                    INormalPoint3D[] adjPoly = new INormalPoint3D[((CollectionBase)(cb)).Count + 1];

                    for (int i = 0; i < adjPoly.Length - 1; i++)
                    {
                        adjPoly[i] = new NormalPoint3D(cb[i].Origin);
                    }
                    adjPoly[adjPoly.Length - 1] = new NormalPoint3D(cb[0].Origin);

                    Polygon3D p3d = new Polygon3D(adjPoly);

                    Polygon3D[] polys = new Polygon3D[1];

                    polys[0] = p3d;

                    Object3D object3 = new Object3D(polys);

                    displayList.AddRange(new IObject3D[] {object3});
                }
                if (withCenterCross)
                {
                    // Cross hairs in galvo units around (16384, 16384), drawn as one path: centre,
                    // minus-X end, plus-X end, centre, minus-Y end, plus-Y end. With scale 20 the
                    // arms reach 2000 counts, so x spans 14384 to 18384.
                    Coord2D center = new Coord2D(16384.0, 16384.0);
                    // center cross hairs
                    double scale = 20.0;
                    ICoord2D[] crossHairPoints = {new Coord2D(0.0, 0.0) + center,
												  new Coord2D(-100.0 * scale, 0.0) + center,
												  new Coord2D( 100.0 * scale, 0.0) + center,
												  new Coord2D( 0.0, 0.0) + center,
												  new Coord2D( 0.0, -100.0 * scale) + center,
												  new Coord2D( 0.0, 100.0 * scale) + center};

                    Obratec.CoreLaser.Projection.Projection2D.Polygon2D[] polys = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D[1];

                    polys[0] = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(crossHairPoints);

                    Obratec.CoreLaser.Projection.Projection2D.Object2D object2 = new Obratec.CoreLaser.Projection.Projection2D.Object2D(polys);

                    object2.MonitorFocus = false;
                    object2.ErrorTolerance = 1.0;

                    try
                    {
                        displayList2.Add(object2);
                    }
                    catch
                    {
                        displayList2.Add(object2);
                    }
                }
                // Modal, so the drawing stays up until OK is pressed.
                MessageBox.Show(null, "Projector " + serial + "\nPress OK to stop", "Showing Projection Area", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                displayList2.Dispose();
				displayList.Dispose();
			}

            return true;
        }

        /// <summary>
        /// Adds a text icon in the z = 0 plane with corners at (xPos, yPos), (xPos + xSize, yPos)
        /// and (xPos, yPos + ySize), and registers it under a new client ID. Without alwaysShowText
        /// it uses the drift-error mode; with it, normal display with the text shown.
        /// </summary>
        public bool AddTextToDisplayList(string text, double xPos, double yPos, double xSize, double ySize, bool alwaysShowText, ref int ID)
        {
            int originalCount = DisplayList.Count;

            bool success = true;

            DisplayList.BeginUpdate();
            try
            {
                TextIcon3D text2 = new Obratec.CoreLaser.Projection.Projection3D.Controls.TextIcon3D(
                    text,
                    new Coord3D(xPos, yPos, 0.0),
                    new Coord3D(xPos + xSize, yPos, 0.0),
                    new Coord3D(xPos, yPos + ySize, 0.0));

                if (!alwaysShowText)
                    text2.TextIconMode = Obratec.CoreLaser.Projection.Controls.TextIconMode.DriftErrorShowGraphicAndText;
                else
                {
                    text2.TextIconMode = Obratec.CoreLaser.Projection.Controls.TextIconMode.NormalDisplay;
                    text2.ShowText = true;
                }

                text2.ErrorTolerance = textErrorTolerance;

                DisplayList.AddRange(new IObject3D[] { text2 });
            }
            catch (Exception e)
            {
                success = false;
            }
            finally
            {
                DisplayList.EndUpdate();
            }
            if (success)
                AddEntryToProjectedObjectHashTable(originalCount, ref ID);
            // not really efficient, but need to start keeping track of objects id'ed by client code

            return success;
        }

        /// <summary>
        /// Same as above, but three points give the text plane. The two edges from origin are
        /// combined with ^ and normalized, and the result is set as the normal of all three corner
        /// points.
        /// </summary>
        public bool AddTextToDisplayList(string text, ICoord3D origin, ICoord3D xPoint, ICoord3D yPoint, bool alwaysShowText, ref int ID)
        {
            int originalCount = DisplayList.Count;

            bool success = true;

            DisplayList.BeginUpdate();
            try
            {
                // Create the plane z-axis
                Coord3D xAxis = new Coord3D(xPoint) - new Coord3D(origin);
                Coord3D yAxis = new Coord3D(yPoint) - new Coord3D(origin);
                Coord3D zAxis = xAxis ^ yAxis;
                zAxis.Normalize();
                Polygon3D[] plane = new Polygon3D[] {
                                         new Polygon3D( new INormalPoint3D[] {
                                         new NormalPoint3D(origin, zAxis),
                                         new NormalPoint3D(xPoint, zAxis),
                                         new NormalPoint3D(yPoint, zAxis)}
                                         )
                                     };
                TextIcon3D text2 = new TextIcon3D(text, plane);
                

                if (!alwaysShowText)
                    text2.TextIconMode = Obratec.CoreLaser.Projection.Controls.TextIconMode.DriftErrorShowGraphicAndText;
                else
                {
                    text2.TextIconMode = Obratec.CoreLaser.Projection.Controls.TextIconMode.NormalDisplay;
                    text2.ShowText = true;
                }

                text2.ErrorTolerance = textErrorTolerance;

                DisplayList.AddRange(new IObject3D[] { text2 });

            }
            catch (Exception e)
            {
                success = false;
            }
            finally
            {
                DisplayList.EndUpdate();
            }
            if (success)
                AddEntryToProjectedObjectHashTable(originalCount, ref ID);
            // not really efficient, but need to start keeping track of objects id'ed by client code
            return success;
        }

        /// <summary>
        /// Pauses each listed projector. An unknown one sets false, but the rest are still paused.
        /// </summary>
        public bool PauseProjection(string[] projectors, int numProjectors)
        {
            bool success = true;

            for (int i = 0; i < numProjectors; i++)
            {
                try
                {
                    Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[projectors[i]];
                    laser.Paused = true;
                }
                catch
                {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Resumes each listed projector. An unknown one sets false, but the rest are still
        /// resumed.
        /// </summary>
        public bool ResumeProjection(string[] projectors, int numProjectors)
        {
            bool success = true;

            for (int i = 0; i < numProjectors; i++)
            {
                try
                {
                    Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[projectors[i]];
                    laser.Paused = false;
                }
                catch
                {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Disposes the laser's 2D display list. An unknown serial is ignored.
        /// </summary>
        public void ClearProjectors2dDisplayList(string serial)            // clears items displayed by calling ShowArea
        {
            if (!VerifyProjector(serial))
                return;
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[serial];
            Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;

           IDisplayList2D displayList2 = laser.GetDisplayList();

            displayList2.Dispose();
        }

	    /// <summary>
	    /// Empties the 3D display list and the client ID map together, so IDs restart at 1. Errors
	    /// are swallowed, and EndUpdate runs in finally.
	    /// </summary>
	    public void ClearDisplayList()
	    {
			DisplayList.BeginUpdate();
		    try
		    {
			    DisplayList.Clear();
			    projectedObjects.Clear();
			    currentProjectedObjectID = 0;
			}
		    catch
		    {
		    }
		    finally
		    {
			    DisplayList.EndUpdate();
		    }
	    }

        /// <summary>
        /// Single-projector form of ShowTargetLocations with names shown. With useTransform false a
        /// new vtTransform is passed, so the current model is used unless that object's status is
        /// 2.
        /// </summary>
        public bool ShowProjectorTargetLocations(string serial, vtCalPt[] calPts, int calPtSz, vtTransform xform, bool useTransform)
        {
            if (!VerifyProjector(serial))
            {
                return false;
            }
            ArrayList ptSets = new ArrayList();
            ptSets.Add(calPts);
            ArrayList ptSetSizes = new ArrayList();
            ptSetSizes.Add(calPtSz);
            string errString = "";
            return ShowTargetLocations(new string[] {serial}, 1, ptSets, ptSetSizes, true, new vtTransform[] {useTransform ? xform : new vtTransform()}, ref errString);
        }


        /// <summary>
        /// For each projector, applies a supplied pose (status 2) or requires a valid model. It
        /// then draws a box at each client point's model-predicted galvo position on the 2D display
        /// list. A message box lists where the box sizes came from, and the lists are disposed when
        /// it closes. A projector with neither a pose nor a valid model stops the whole call with
        /// errString set.
        /// </summary>
        public bool ShowTargetLocations(string[] projectorsToShow, int numProjectorsToShow, ArrayList ptSets,
                                        ArrayList ptSetSizes, bool showNames, vtTransform[] xForms, ref string errString)
        {
            if (ptSets.Count != numProjectorsToShow)
            {
                return false;
            }
            string useNominalRadiusMessage = "";
            IDisplayList2D[] displayLists = new IDisplayList2D[numProjectorsToShow];

            for (int i = 0; i < numProjectorsToShow; i++)
            {
				int calPtSz = (int)ptSetSizes[i];
                vtCalPt[] calPts = new vtCalPt[calPtSz];
                calPts = ptSets[i] as vtCalPt[];

                string serial = projectorsToShow[i];
                Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
                try
                {
                    laser3 = this[serial];
                }
                catch (Exception e)
                {
                    return false;
                }
                Obratec.CoreLaser.Lasers.ILaser2D laser1 = laser3.Laser2D;
                if (laser1.ProjectorFrame == null)
                {
                    laser = laser3;
                }
                else
                {
                    ILaserFrame frame = laser3.Laser2D.ProjectorFrame;
                    laser = frame;
                }

                if (xForms[i].status == 2)
                {
                    // The message collects one line per projector naming the source of its box
                    // sizes.
                    useNominalRadiusMessage = useNominalRadiusMessage + serial + " (Box Sizes from Input Transform)\n";
                    Coord3D rot = (new Coord3D(xForms[i].rotation.X, xForms[i].rotation.Y, xForms[i].rotation.Z) * Math.PI) / 180;
                    Coord3D loc = new Coord3D(xForms[i].translation.X, xForms[i].translation.Y, xForms[i].translation.Z) / 12;
                    laser.Orientation = rot;
                    laser.Location = loc;
                }
                else if (laser.Model.Valid)
                {
                    useNominalRadiusMessage = useNominalRadiusMessage + serial + " (Box Sizes from Current Model)\n";
                }
                else
                {
                    errString = String.Format("Transform for laser {0} is NOT valid.\nCannot show target locations.", serial);	
					return false;
                }

                displayLists[i] = laser1.GetDisplayList();

                try
                {
                    Obratec.CoreLaser.Targets.ITarget[] targets = new ITarget[calPtSz];
                    for (int j = 0; j < calPtSz; j++)
                    {
                        Coord3D coord = new Coord3D(calPts[j].location.X / 12, calPts[j].location.Y / 12, calPts[j].location.Z / 12);
                        InputTarget target = new InputTarget( calPts[j].name, coord);
                        target.GalvoLocation = laser.Model.ToolToGalvo(coord);
                        target.State = TargetState.Located;
                        targets[j] = target;
                    }
                    ILaserTarget[] checkTargets = laser.Laser2D.CreateLaserTarget(targets);

                    int numOn = 0;
                    ArrayList textIcons2D = new ArrayList(calPtSz);
                    foreach (ILaserTarget target in checkTargets)
                    {
                        // Box radius in galvo units. With a valid model it is the galvo distance
                        // between the target and a point moved 2 × search radius along laser X.
                        // Otherwise it is atan2(radius, distance) × 60000, so 0.25 and 10 give
                        // about 0.025 × 60000 ≈ 1500.
                        double radius = 200.0;
                        numOn++;
                        if (laser.Model.Valid)
                        {
                            Coord3D out1 = new Coord3D(laser.Model.ToolToLaser(target.ToolLocation));
                            out1.X += 2 * targetSearchBoxRadius;
                            Coord2D test2d1 = laser.Model.LaserToGalvo(out1);
                            Coord2D diff = test2d1 - target.GalvoLocation;
                            radius = diff.Magnitude;
                        }
                        else
                        {
                            double angle = Math.Atan2(targetSearchBoxRadius, targetSearchEstimatedDistance);
                            radius = angle * 60000;
                        }

                        // The unit box is scaled by the radius, so each side is one radius long.
                        Polygon2D[] polygonBoxes = GetPolygon2D(box_x, box_y, radius);

                        string targetName = target.Name;

                        if (targetName == "")
                        {
                            targetName = numOn.ToString();
                        }
                        TextIcon2D textIcon2 = new TextIcon2D(target.Name, polygonBoxes);
						textIcon2.Origin = new Coord2D(target.GalvoLocation);
						if (showNames)
						{
							textIcon2.ShowIconWithText = true;
							textIcon2.ShowText = true;
						}
						textIcon2.TextIconMode = Obratec.CoreLaser.Projection.Controls.TextIconMode.NormalDisplay;
                        textIcon2.MonitorFocus = false;

                        textIcons2D.Add(textIcon2);
                    }
                    
                    displayLists[i].AddRange(textIcons2D.ToArray(typeof(IObject2D)) as IObject2D[]);
                }
                catch (Exception e)
                {
					errString = e.Message;
					// On an error the user can stop the call or continue with the next projector.
					if (MessageBox.Show(e.Message + "\nDo you want to continue?",
                        "ShowTargetLocations Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        != DialogResult.Yes)
                    {
                        for (int j = 0; j < numProjectorsToShow; j++)
                        {
                            displayLists[j].Dispose();
                        }
                        return false;
                    }
                    continue;
                }
            }
            MessageBox.Show(null, useNominalRadiusMessage + "\nPress OK to stop", "Showing Target Locations", MessageBoxButtons.OK, MessageBoxIcon.Information);
            try
            {
                for (int i = 0; i < numProjectorsToShow; i++)
                {
                    displayLists[i].Dispose();
                }
            }
            catch (Exception e)
            {
            }
            return true;
        }

        /// <summary>
        /// Stored in seconds and converted to milliseconds when targets are next loaded or set.
        /// </summary>
        public void SetContextCalibrationTimeOut(double timeOutSeconds)
        {
            calibrationTimeOutSeconds = timeOutSeconds;
        }

        /// <summary>
        /// Sets ForceCalibrate on the 3D laser's calibrator when it is a NormalCalibrator. With any
        /// other calibrator nothing changes, and true is still returned.
        /// </summary>
        public bool SetProjectorIgnorePoorPositionReference(string serial, bool ignorePoorPosRef)
        {
            try
            {
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[serial];  // calibrator is of class NormalCalibrator
				if (laser.Calibrator as Obratec.CoreLaser.Calibration.NormalCalibrator != null)
				{
					Obratec.CoreLaser.Calibration.NormalCalibrator myCal = (Obratec.CoreLaser.Calibration.NormalCalibrator)laser.Calibrator;
                    if (ignorePoorPosRef)
                    {
                        myCal.ForceCalibrate = true;
                    }
                    else
                    {
                        myCal.ForceCalibrate = false;
                    }
                }
            }
            catch(Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Client tolerances are in inches and stored in feet, so 0.015 becomes 0.00125.
        /// </summary>
        public bool SetContextProjectionTolerances(double polygonTol, double textTol, double menuTol)
        {
            polygonErrorTolerance = polygonTol / 12.0;
            textErrorTolerance = textTol / 12.0;
            menuErrorTolerance = menuTol / 12.0;
            return true;
        }

        /// <summary>
        /// The radius is converted from inches to feet, so 3 becomes 0.25. The estimated distance
        /// is stored as given.
        /// </summary>
        public bool SetContextTargetSearchParameters(double boxRadius, double estimatedDistance)
        {
            targetSearchBoxRadius = boxRadius / 12.0;
            targetSearchEstimatedDistance = estimatedDistance;
            return true;
        }

		/// <summary>
		/// Affects targets built afterwards. SetFineSearch applies the flag to existing targets.
		/// </summary>
		public bool SetContextFineSearchOption(bool slowScan)
		{
			fineSearch = slowScan;
			return true;
		}
		/// <summary>
		/// Applies the current fineSearch flag to each calibration target of every 3D laser; frame
		/// targets are not visited. A target that is not a ParallelProjectorTarget makes the access
		/// throw, and false is returned.
		/// </summary>
		public bool SetFineSearch()
		{
            try
            {
                for (int i = 0; i < Count; i++)
                {
                    Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3;
                    try
                    {
                        laser3 = this[i];
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                    foreach (ILaserTarget target in laser3.Targets)
                    {
						Obratec.CoreLaser.Targets.ParallelProjectorTarget target2 = target as Obratec.CoreLaser.Targets.ParallelProjectorTarget;
						Obratec.CoreLaser.Targets.ParallelProjectorLocators.TargetLocator locator = target2.Locator;
                        locator.Search.SlowScan = fineSearch;
						target2.Locator = locator;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the allowed drift on each 3D laser's drift targets and the calibrator's error
        /// tolerance, both converted from inches to feet. A calibrator that is not a
        /// NormalCalibrator makes the cast give null and the next line throw. The call then returns
        /// false, and later projectors are not set.
        /// </summary>
        public bool SetContextDriftAndCalTolerances(double driftTol, double calTol)
        {
            for (int i = 0; i < Count; i++)
            {
                try
                {
                    Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = this[i];

                    laser.DriftTargets.AllowedTargetDrift = driftTol / 12.0;

					Obratec.CoreLaser.Calibration.NormalCalibrator myCal = laser.Calibrator as Obratec.CoreLaser.Calibration.NormalCalibrator;
                    myCal.ErrorTolerance = calTol / 12.0;
                }
                catch (Exception e)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the shared drift checker's interval, then each frame's own checker to
        /// frameInterval. A frame checker of another type makes the cast throw, and false is
        /// returned.
        /// </summary>
        public bool SetContextDriftIntervals(int nonFrameInterval, int frameInterval)
        {
            try
            {
                DriftChecker.Interval = nonFrameInterval;
            }
            catch (Exception e)
            {
                return false;
            }
			try
			{
                for (int i = 0; i < Count; i++)
                {
                    Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser3 = this[i];
                    Obratec.CoreLaser.Lasers.ILaser2D laser = laser3.Laser2D;
                    if (laser.ProjectorFrame != null)
					{
						ILaserFrame frame = laser3.Laser2D.ProjectorFrame;
						((Obratec.CoreLaser.Targets.DriftChecker)(frame.DriftChecker)).Interval = frameInterval;
					}
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

		public void SetContextIgnoreFailedAutoCal(bool _ignoreFailedAutoCal)
		{
			ignoreFailedAutoCal = _ignoreFailedAutoCal;
		}
		public bool GetContextIgnoreFailedAutoCal()
		{
			return ignoreFailedAutoCal;
		}

        /// <summary>
        /// Returns the last focus point recorded for a projector, in inches, with its valid flag
        /// and age. The age compares the time of day only, in seconds since midnight: a stamp at
        /// 10:15:20 (36920) read at 10:16:00 (36960) is 40 seconds old.
        /// InitializeForPointOfFocusEventStorage must have run first.
        /// </summary>
        public bool GetLastPointOfFocus(string projector, ref Coord3D point, ref bool valid, ref int ageInSeconds)
        {
            if (!VerifyProjector(projector))
            {
                MessageBox.Show(String.Format("Could not verify projector {0}.",projector),"Point of Focus Error");
                return false;
            }

            for (int i = 0; i < pointsOfFocus.Length; i++)
            {
                if (projector == pointsOfFocus[i].projector)
                {
                    point = pointsOfFocus[i].point;

                    valid = pointsOfFocus[i].valid;

                    int currTime;
                    int ptTime;

                    int hours = DateTime.Now.Hour;
                    int minutes = DateTime.Now.Minute;
                    int seconds = DateTime.Now.Second;

                    currTime = hours * 3600 + minutes * 60 + seconds;

                    hours = pointsOfFocus[i].timeStamp.Hour;
                    minutes = pointsOfFocus[i].timeStamp.Minute;
                    seconds = pointsOfFocus[i].timeStamp.Second;

                    ptTime = hours * 3600 + minutes * 60 + seconds;

                    ageInSeconds = currTime - ptTime;

                    return true;
                }
            }
            return false;
        }

        /*
         * 
         * Events
         * 
         */

        public void LaserChangedHandler(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
            // Handles property changes from an unframed 3D laser; framed ones are left to
            // FrameChangedHandler. The sender must be an ILaser3D.
            Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = sender as Obratec.CoreLaser.Projection.Projection3D.ILaser3D;
            if (laser.Laser2D.ProjectorFrame != null)
                return;

            // When the model turns valid, drift target positions are refreshed. When it turns
            // invalid while drift checking runs and drift targets exist, recovery may be offered,
            // unless ignoreFailedAutoCal is set.
            if (propertyPath == "Model.Valid")
            {
                if (laser.Model.Valid)
                {
                    if (laser.DriftTargets.Count > 0)
                    {
                        UpdateDriftTargetsUsingModel(laser.Laser2D.SerialNumber);
                    }					
				}
                else
                {
                    if (DriftChecker.Paused)
                    {
                        return;
                    }
                    if (laser.DriftTargets.Count <= 0)
                        return;
				    if (ignoreFailedAutoCal == false)
				    {
                        // Drift checking is paused for the prompt and resumed afterwards. It was
                        // running on entry, because a paused checker returned above. Answering Yes
                        // only closes the prompt.
                        DriftChecker.Paused = true;
                        if (MessageBox.Show(String.Format("Laser {0} calibration error.\nDo you want to try auto-recovery?\n\nNo to perform manual calibration.", laser.Laser2D.SerialNumber), "Calibration Error", 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            string errStatus = "";
                            bool savePts = false;
                            PopManualTargetLocationForm(laser.Laser2D.SerialNumber, ref errStatus, ref savePts);
                        }
                        DriftChecker.Paused = false;
                    }
				}
            }
        }

        /// <summary>
        /// Frame counterpart, reacting to the FrameModel property. When the frame model is invalid,
        /// drift checking runs and drift targets exist, it notifies the interactor with the set
        /// name and serial. It then opens the manual dialog unless ignoreFailedAutoCal is set, and
        /// the dialog pauses drift checking itself.
        /// </summary>
        public void FrameChangedHandler(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
            Obratec.CoreLaser.Projection.Projection3D.ILaserFrame frame = sender as Obratec.CoreLaser.Projection.Projection3D.ILaserFrame;

            if (propertyPath == "FrameModel")
            {
                if (frame.Model.Valid)
                {
                    if (frame.DriftTargets.Count > 0)
                    {
                        UpdateDriftTargetsUsingModel(frame.Laser2D.SerialNumber);
                    }
                }
                else
                {
                    if (DriftChecker.Paused)
                    {
                        return;
                    }
                    if (frame.DriftTargets.Count <= 0)
                        return;
                    inter.FireProjectorDriftCalFailedEvent(name, frame.Laser2D.SerialNumber);
				    if (ignoreFailedAutoCal == false)
				    {
                        string errStatus = "";
                        bool savePts = false;
                        PopManualTargetLocationForm(frame.Laser2D.SerialNumber, ref errStatus, ref savePts);
                    }
                }
            }
        }

        /// <summary>
        /// Records where a projector is focused: the mean of the focused objects' coordinates,
        /// times 12 for inches, with the current time. Objects at (1, 2, 3) and (3, 4, 5) feet give
        /// (24, 36, 48). Events from unmapped builders, for projectors without a record, with
        /// FocusOn false or with no objects are ignored. Each object must be an ICoord3D.
        /// </summary>
        public void FocusEventHandler(object sender, FocusedEventArgs e)
        {
            // acknowledge that an object has been focused

            Obratec.CoreLaser.Projection.Projection3D.DisplayListBuilder3D db = sender as Obratec.CoreLaser.Projection.Projection3D.DisplayListBuilder3D;

            if (displayBuilders.ContainsKey(db))
            {
                Obratec.CoreLaser.Projection.Projection3D.ILaser3D laser = displayBuilders[db];
                bool projectorFound = false;
                int dataIdx = -1;

                for (int i = 0; i < pointsOfFocus.Length; i++)
                {
                    // The laser's resource name is compared with the stored projector string.
                    if (((IResource)(laser.Laser2D)).Name == pointsOfFocus[i].projector)
                    {
                        projectorFound = true;
                        dataIdx = i;
                        break;
                    }
                }
                if (projectorFound == false)
                {
                    return;
                }

                if (e.FocusOn)
                {
                    int count = e.Objects.Length;

                    if (count <= 0)
                        return;
                    Coord3D totalPt = new Coord3D();
                    for (int i = 0; i < count; i++)
                    {
                        ICoord3D curr = e.Objects[i] as Obratec.Coordinates.ICoord3D;
                        totalPt.X += curr.X;
                        totalPt.Y += curr.Y;
                        totalPt.Z += curr.Z;
                    }
                    totalPt = totalPt / (Double)count;

                    pointsOfFocus[dataIdx].point = totalPt * 12;
                    pointsOfFocus[dataIdx].valid = true;
                    pointsOfFocus[dataIdx].timeStamp = System.DateTime.Now;
                }
            }
        }



        /// <summary>
        /// Removes the focus handler, and the laser or frame property handler, from each member. It
        /// then disposes the laser and finally the base context. Removing a handler that was never
        /// attached has no effect in C#.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            for (int i = 0; i < Count; i++)
            {
                Obratec.CoreLaser.Projection.Projection3D.Laser3D laser3D;
                try
                {
                    laser3D = this[i] as Obratec.CoreLaser.Projection.Projection3D.Laser3D;
                }
                catch (Exception e)
                {
                    continue;
                }
                Obratec.CoreLaser.Lasers.ILaser2D laser = laser3D.Laser2D;

				laser3D.DisplayListBuilder.Focused -= new FocusedEventHandler(FocusEventHandler);

                if (laser.ProjectorFrame == null)
                {
                    laser3D.PropertyChanged -= new ChangedEventHandler(LaserChangedHandler);
                    laser3D.Dispose();
                }
                if (laser.ProjectorFrame != null)
                {
                    ILaserFrame frame = laser.ProjectorFrame;
                    frame.PropertyChanged -= new ChangedEventHandler(FrameChangedHandler);
                    laser3D.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
