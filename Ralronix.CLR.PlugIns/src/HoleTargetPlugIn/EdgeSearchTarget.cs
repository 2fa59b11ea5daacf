/*
 * Runs one edge search on the controller from the first vector of an input vector group and
 * reports the point it finds. BeginExecute derives a start position that is offset from the
 * vector's first point by the clearance distance. It fills an EdgeSearchAction with both positions
 * and the four settings, subscribes to the action's completion and executes it. On completion,
 * esa_OnActionComplete unsubscribes, sends the measured point as progress if the search finished
 * normally, and then raises OnTargetFinished through EndMeasEdge. The _bExecuting flag is set just
 * before the action runs and cleared on completion or failure; while it is set, setting and input
 * changes are refused.
 */
using System;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    public class EdgeSearchTarget : Controller.ITarget
    {
        #region defaults
        internal const double DEFAULT_TOLERANCE = 0.0254;
        internal const double DEFAULT_CLEARANCEZONE = 0.000762;
        internal const int DEFAULT_STACKING = 4;
        internal const int DEFAULT_MAXITERATIONS = 20;
        #endregion

        #region constructors
        public EdgeSearchTarget()
        {
        }
        #endregion

        #region ITarget Members
        public event EventHandler<Controller.TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<Controller.TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<Controller.TargetOutputGeometry> OnTargetFinished;
        
        #region data
        /// <summary>
        /// Created on first use and shared by every instance, so all targets hand out the same
        /// descriptor and the same settings array.
        /// </summary>
        private static EdgeSearchDescriptor s_desc;
        private Controller.InputGeometryVectorGroup _inputPoints;
        #endregion

        public Controller.ITargetDescriptor TargetDescriptor
        {
            get
            {
                if (s_desc == null) s_desc = new EdgeSearchDescriptor();
                return s_desc;
            }
        }

        Controller.ClrController _controller;
        bool _bExecuting;
        /// <summary>
        /// Rejects a null or empty vector group before touching the controller. An exception in
        /// this method clears the executing flag and is passed on to the caller.
        /// </summary>
        public void BeginExecute(Controller.ClrController controller)
        {
            // The action is created before the try so that the catch can detach the completion
            // handler whichever step failed.
            Controller.EdgeSearchAction esa = new Controller.EdgeSearchAction();
            try
            {
                if (_inputPoints == null || _inputPoints.Vectors.Count == 0)
                    throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("InvalidInput"));
                
                _controller = controller;
                // Only the first vector is used; any further vectors in the group are ignored.
                Core.AzElRangeVector avr = _inputPoints.Vectors[0];
                esa.OnActionComplete += new EventHandler<Controller.ActionDataEventArgs>(esa_OnActionComplete);

                MathLibCS.AsiPoint3D ap = avr.Point.ToAsiPoint3D();
                MathLibCS.AsiPoint3D ap2 =  avr.Point2.ToAsiPoint3D();
                // The start point lies _rClearanceZone away from Point along the unit vector built
                // from Point and Point2. Because the vector is unitized first, the offset length
                // equals the setting. With the default of 0.005, the start is 0.005 from Point
                // whatever the distance between Point and Point2.
                MathLibCS.AsiVector3D av = new MathLibCS.AsiVector3D(ap, ap2);
                av.UnitizeThis();
                ap2 = ap + (av * _rClearanceZone);
                MathLibCS.AzElRange aer2 = new MathLibCS.AzElRange(ap2);

                // Position 2 is the vector's own first point and position 1 is the offset start
                // point, each passed as azimuth, elevation and range.
                esa.Azimuth2 = avr.Point.Az;
                esa.Elevation2 = avr.Point.El;
                esa.Range2 = avr.Point.Range;

                esa.Azimuth1 = aer2.Az;
                esa.Elevation1 = aer2.El;
                esa.Range1 = aer2.Range;

                esa.ClearanceZone = _rClearanceZone;
                esa.MaxIter = _nMaxIterations;
                esa.Tolerance = _rTolerance;
                esa.Stacking = _nStacking;
                
                // Set only after all the preparation above, so a failure there never leaves the
                // flag set; the catch clears it if Execute itself throws.
                _bExecuting = true;
                esa.Execute(controller);
            }
            catch (Exception)
            {
                // Removing a newly built delegate works because C# delegates compare equal by
                // target and method, so this detaches the handler added above.
                esa.OnActionComplete -= new EventHandler<Controller.ActionDataEventArgs>(esa_OnActionComplete);
                _bExecuting = false;
                throw;
            }
        }

        /// <summary>
        /// Runs when the action reports completion; detaching first means the same action cannot
        /// call back into this target again. The measured X, Y and Z are sent as one point with its
        /// quality only when the error code is ClrProgFinished.
        /// </summary>
        void esa_OnActionComplete(object sender, Controller.ActionDataEventArgs e)
        {
            Controller.EdgeSearchAction esa = sender as Controller.EdgeSearchAction;
            esa.OnActionComplete -= new EventHandler<Controller.ActionDataEventArgs>(esa_OnActionComplete);

            _bExecuting = false;
            Controller.PointActionData pad = e.Data as Controller.PointActionData;

            if (pad.ErrorCode == Core.ClrError.ClrProgFinished)
            {
                Controller.PointOutputGeometry pog = new Controller.PointOutputGeometry();
                MathLibCS.AsiPoint3D ap = new MathLibCS.AsiPoint3D(pad.X, pad.Y, pad.Z);
                pog.Points.Add(new Core.AzElRangeQuality(new MathLibCS.AzElRange(ap), pad.Quality));
                SendProgressData(pog);
            }
            // A ClrProgFinished code becomes n = 0, and any other code is passed on unchanged. For
            // n = 0, e.Error becomes (ClrError)0 while ErrorString is still the ClrProgFinished
            // text.
            int n = (pad.ErrorCode != Core.ClrError.ClrProgFinished ? (int)(pad.ErrorCode) : 0);
            EndMeasEdge(n, null);
        }
        /// <summary>
        /// Raises OnTargetFinished with n cast back to ClrError, and a given str replaces the
        /// looked-up text. The flag is cleared even when no handler is attached.
        /// </summary>
        private void EndMeasEdge(int n, string str)
        {
            #region trigger finished target or generate a finished trigger and raise
            if (OnTargetFinished != null)
            {
                Controller.TargetOutputGeometry e = new Controller.TargetOutputGeometry();
                e.Error = (Core.ClrError)n;
                if (str == null)
                    e.ErrorString = n == 0 ? Controller.ClrController.ErrorLookup(Core.ClrError.ClrProgFinished) : Controller.ClrController.ErrorLookup((Core.ClrError)n);
                else e.ErrorString = str;
                OnTargetFinished(this, e);
            }
            #endregion
            _bExecuting = false;
        }

        #region data
        double _rTolerance = EdgeSearchDescriptor.DEFAULT_TOLERANCE;
        double _rClearanceZone = EdgeSearchDescriptor.DEFAULT_CLEARANCEZONE;
        int _nStacking = EdgeSearchDescriptor.DEFAULT_STACKING;
        int _nMaxIterations = EdgeSearchDescriptor.DEFAULT_MAXITERATIONS;
        #endregion

        public bool IsExecuting
        {
            get { return _bExecuting; }
        }
        /// <summary>
        /// Does nothing when idle. Otherwise it asks the controller to stop everything; _bExecuting
        /// is not cleared here.
        /// </summary>
        public void CancelExecution()
        {
            if (!_bExecuting) return;
            #region cancel measurement
            _controller.StopAll();
            #endregion
        }

        public void Reset()
        {
            // Refused while running. Each descriptor setting is written back through
            // SetSettingValue, so the names and default types in EdgeSearchDescriptor must match
            // the switch cases below.
            if (_bExecuting) throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            #region reset all input properties
            foreach (Controller.SettingDescriptor desc in this.TargetDescriptor.Settings)
                this.SetSettingValue(desc.Name, desc.DefaultValue);
            #endregion
        }

        public Controller.TargetInputGeometry InputGeometry
        {
            get
            {
                return _inputPoints;
            }
            set
            {
                if (_bExecuting) throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
                if (value != null)
                {
                    // IsAssignableFrom accepts InputGeometryVectorGroup and any subclass.
                    // Assigning null clears the input, and BeginExecute then rejects the run.
                    if (!typeof(Ralronix.CLR.Controller.InputGeometryVectorGroup).IsAssignableFrom(value.GetType()))
                        throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("InvalidInputGeometryTypeGeneral"));
                    _inputPoints = value as Ralronix.CLR.Controller.InputGeometryVectorGroup;
                }
                else _inputPoints = null;
            }
        }

        public void SetSettingValue(string strName, object value)
        {
            if (_bExecuting) throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
            #region validate setting
            switch (strName)
            {
                case ("Tolerance"):
                    // The casts unbox exactly: a boxed int for Tolerance or a boxed double for
                    // Stacking throws InvalidCastException. No range is checked on any value.
                    _rTolerance = (double)value;
                    return;
                case ("ClearanceZone"):
                    _rClearanceZone = (double)value;
                    return;
                case ("Stacking"):
                    _nStacking = (int)value;
                    return;
                case ("MaxIterations"):
                    _nMaxIterations = (int)value;
                    return;
                default:
                    throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("UnknownProperty"));
            }
            #endregion
        }

        public object GetSettingValue(string strName)
        {
            // Returns boxed values of the same types SetSettingValue casts to, so a value read
            // here can be written back unchanged.
            switch (strName)
            {
                case ("Tolerance"):
                    return _rTolerance;
                case ("ClearanceZone"):
                    return _rClearanceZone;
                case ("Stacking"):
                    return _nStacking;
                case ("MaxIterations"):
                    return _nMaxIterations;
                default:
                    throw new Exception(PlugIns.ToolingBallTargetPlugIn.Localizer.GetLocalStr("UnknownProperty"));
            }
        }
        
        private void SendStatus(string str)
        {
            #region trigger status
            if (OnTargetStatus != null)
            {
                Controller.TargetStatusEventArgs e = new Ralronix.CLR.Controller.TargetStatusEventArgs(str);
                OnTargetStatus(this, e);
            }
            #endregion
        }
        private void SendFinished(Controller.VectorOutputGeometry vod)
        {
            #region trigger finished target or generate a finished trigger and raise
            if (OnTargetFinished != null)
            {
                OnTargetFinished(this, vod);
            }
            #endregion
        }
        /// <summary>
        /// Raises OnTargetProgress only when a handler is attached; otherwise the measured point is
        /// not delivered anywhere.
        /// </summary>
        private void SendProgressData(Controller.TargetOutputGeometry tog)
        {
            #region trigger finished target or generate a finished trigger and raise
            if (OnTargetProgress != null)
            {
                OnTargetProgress(this, tog);
            }
            #endregion
        }
        #endregion
    }
}
