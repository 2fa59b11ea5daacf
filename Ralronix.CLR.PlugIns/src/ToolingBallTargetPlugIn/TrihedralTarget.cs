/*
 * Produces one frame result per input point, synchronously on the calling thread. For each point,
 * BeginExecute sends four status messages and a frame built from the point with three zero
 * arguments and a quality of 100. After the last point it sends a completion notice with an empty
 * TargetOutputGeometry. The target defines no settings, so reading any setting throws.
 */
using System;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    public class TrihedralTarget : Controller.ITarget
    {
        #region constructors
        public TrihedralTarget()
        {
        }
        #endregion

        #region ITarget Members
        public event EventHandler<Controller.TargetStatusEventArgs> OnTargetStatus;
        public event EventHandler<Controller.TargetOutputGeometry> OnTargetProgress;
        public event EventHandler<Controller.TargetOutputGeometry> OnTargetFinished;
        
        #region data
        private static TrihedralTargetDescriptor s_desc;
        private Controller.InputGeometryPointGroup _inputPoints;
        #endregion

        public Controller.ITargetDescriptor TargetDescriptor
        {
            get
            {
                if (s_desc == null) s_desc = new TrihedralTargetDescriptor();
                return s_desc;
            }
        }

        bool _bExecuting;
        public void BeginExecute(Controller.ClrController controller)
        {
            try
            {
                // Set before the null check so that the finally below clears it on every exit.
                // While it is set, handlers of events raised by this loop cannot change
                // InputGeometry.
                _bExecuting = true;
                if (_inputPoints == null) throw new Exception(Localizer.GetLocalStr("InvalidInput"));
                int n = 1;
                foreach (MathLibCS.AzElRange ar in _inputPoints.Points)
                {
                    SendStatus(string.Format(Localizer.GetLocalStr("MovingToTri"),n,_inputPoints.Points.Count));
                    SendStatus(string.Format(Localizer.GetLocalStr("MovedToTri"), n, _inputPoints.Points.Count));
                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuringTri"),n,_inputPoints.Points.Count));
                    // Each point becomes its own progress event carrying one frame.
                    SendMeasurement(new MathLibCS.AsiABGTransformationMatrix(ar, 0, 0, 0),100.0);
                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuredTri"), n, _inputPoints.Points.Count));
                    n++;
                }
                SendStatus(string.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Points.Count));
                // The completion notice carries no error or text. It is sent only after every
                // point has been reported, and is not sent at all if an exception leaves the loop.
                SendFinished();
            }
            finally
            {
                _bExecuting = false;
            }
        }

        /// <summary>
        /// True only while BeginExecute is running, so from the same thread it reads true only
        /// inside handlers of the events that loop raises.
        /// </summary>
        public bool IsExecuting
        {
            get { return _bExecuting; }
        }

        public void CancelExecution()
        {
        }

        public void Reset()
        {
        }

        public Controller.TargetInputGeometry InputGeometry
        {
            get
            {
                return _inputPoints;
            }
            set
            {
                if (_bExecuting) throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));
                if (value != null)
                {
                    // Accepts InputGeometryPointGroup or any subclass. Assigning null clears the
                    // input and makes the next BeginExecute throw.
                    if (!typeof(Controller.InputGeometryPointGroup).IsAssignableFrom(value.GetType()))
                        throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryType"));
                    _inputPoints = value as Controller.InputGeometryPointGroup;
                }
                else _inputPoints = null;
            }
        }

        public void SetSettingValue(string strName, object value)
        {
        }

        public object GetSettingValue(string strName)
        {
            // Throws for every name, since this target defines no settings.
            throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
        }
        
        private void SendStatus(string str)
        {
            if (OnTargetStatus != null)
            {
                Controller.TargetStatusEventArgs e = new Controller.TargetStatusEventArgs(str);
                OnTargetStatus(this, e);
            }
        }
        private void SendMeasurement(MathLibCS.AsiABGTransformationMatrix tfm, double rQual)
        {
            if (OnTargetProgress != null)
            {
                // The quality is passed on as given; BeginExecute always passes 100.0.
                Controller.FrameOutputGeometry fog = new Controller.FrameOutputGeometry();
                fog.Frames.Add(new Controller.FrameQuality(tfm, rQual));
                OnTargetProgress(this, fog);
            }
        }
        private void SendFinished()
        {
            if (OnTargetFinished != null)
            {
                OnTargetFinished(this, new Controller.TargetOutputGeometry());
            }
        }
        #endregion
    }
}
