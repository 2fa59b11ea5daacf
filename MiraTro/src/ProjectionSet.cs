using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

using Obratec.Core;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Projection2D;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.Resources;
using Obratec.Surveyor;
using Obratec.DataBinding;
using Obratec.ApplicationComponent;
using Obratec.Logging;

using System.Runtime.Serialization.Formatters.Soap;

namespace MiraTro
{
    /// <summary>
    /// Wrapper for Laser entity. This manages the Laser3D entity as well as the
    /// associated FrameResources that is passed to it.  It maintains the 
    /// GPSTransform matrix that is set on everything.  Since the Laser3D doesn't
    /// actually generate events when its main GPSTransform is updated due to Frame
    /// movement, ProjectionSet is legitimately acting as an event distributor.
    /// </summary>
    public class ProjectionSet
    {
        /// <summary>
        /// Static, so every constructor call replaces the logger shared by all instances; each one
        /// names this same class, so output does not change.
        /// </summary>
        static Log vtkLog; 
        /// <summary>
        /// Both movement flags are combined into Paused, so projection stays paused until neither
        /// the frame nor the tool reports movement.
        /// </summary>
        private bool frameMoving = false;
        private bool toolMoving = false;
        private Obratec.CoreLaser.Projection.Projection3D.Laser3D laser;
        private String resourceName;
        private GPSTransform mainTransform;
        private FrameResource laserFrameResource = null;
        private FrameResource toolFrameResource = null;
        private GPSTransform frameTransform;
        private GPSTransform toolTransform;

        public ProjectionSet(Laser3D laser)
        {
            this.laser = laser;
            this.resourceName = laser.Laser2D.Name;
            mainTransform = new GPSTransform();
            frameTransform = new GPSTransform();
            toolTransform = new GPSTransform();
            vtkLog = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        }

        /// <summary>Returns the Laser3D</summary>
        public Laser3D Laser3D
        {
            get { return laser; }
        }

        /// <summary>Returns the Laser3D name</summary>
        public String ResourceName
        {
            get { return resourceName; }
        }

        /// <summary>Returns the main GPS Transform</summary>	
        public GPSTransform MainTransform
        {
            get { return mainTransform; }
        }

        /// <summary>Returns the FrameResource</summary>
        public FrameResource LaserFrameResource
        {
            get { return laserFrameResource; }
        }

        public FrameResource ToolFrameResource
        {
            get { return toolFrameResource; }
        }

        public GPSTransform FrameTransform
        {
            get { return frameTransform; }
        }

        public GPSTransform ToolTransform
        {
            get { return toolTransform; }
        }

        /// <summary>
        /// Private interface that will call setUserToolTransform and set
        /// the paused status of the Laser3D
        /// </summary>
        /// <param name="moving">True if FrameResourse is moving, false otherwise</param>
        private void SetMainTransform(Boolean moving)
        {
            try
            {
                // ConnectionOK is a property with side effects: reading it may probe the
                // connection and set LaserWorking to false, which raises LaserStatusChanged. If
                // the laser is already marked not working, nothing here runs, not even the pause
                // update.
                if (laser != null && ConnectionOK)
                {
                    // The transform is only recomputed while stationary. During movement the laser
                    // keeps the last still pose and is paused instead.
                    if (!moving)
                    {
                        
                        // The local copy is used, so that it can be passed on to anyone else who needs it.
                        mainTransform = GPSTransform.Multiply(frameTransform.Invert(), toolTransform);
                        laser.SetUserToolTransform(mainTransform.FrameOrientation, mainTransform.FrameTranslation);
                        DebugOutPutTransforms();
                    }
                    //The stupid pausing mechanism is here as well.
                    laser.Paused = (frameMoving || toolMoving);
                    
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
            // This is logged on every call, even when nothing was sent because the laser is null,
            // disconnected or moving, or an exception was caught.
            vtkLog.Info("GPS Transform set");
                
        }

        /// <summary>
        /// Changes the FrameResource being used to transform between
        /// the Surveyor world and the Laser world.   Is legal to call this with null, disabling
        /// all update functionality.
        /// </summary>
        /// <param name="frame">The FrameResource to transform between the two worlds</param>
        public void SetUpFrameSystem(FrameResource frame)
        {
            try
            {
                if (laserFrameResource != null)
                {
                    // Unsubscribing with a new delegate instance works because delegate equality
                    // compares target and method. This stops the old resource from driving this
                    // object.
                    laserFrameResource.PropertyChanged -= new ChangedEventHandler(FrameSystemLocationChanged);
                }
                laserFrameResource = frame;
                // With a null frame the old frameTransform and mainTransform stay as they were.
                // The laser is not updated or paused.
                if (laserFrameResource == null)
                    return;
                FrameResourceContext location = laserFrameResource.GetLocation();

                frameTransform.FrameRadianRotation = new Coord3D(location.Rx, location.Ry, location.Rz);
                frameTransform.FrameTranslation = new Coord3D(location.Tx, location.Ty, location.Tz);
               
                // Subscribing only after frameTransform is seeded keeps an early event from
                // working on a stale frame pose.
                laserFrameResource.PropertyChanged += new ChangedEventHandler(FrameSystemLocationChanged);
                // This flag must be set before SetMainTransform, because Paused is computed from
                // the stored flags.
                frameMoving = location.Moving;
                SetMainTransform(location.Moving);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
        }

        public void SetUpToolSystem(FrameResource frame)
        {
            try
            {
                if (toolFrameResource != null)
                {
                    toolFrameResource.PropertyChanged -= new ChangedEventHandler(ToolSystemLocationChanged);
                }
                toolFrameResource = frame;
                // Unlike SetUpFrameSystem, there is no null guard here. A null frame throws, and
                // the error box is shown after the reference has already been cleared.
                FrameResourceContext location = toolFrameResource.GetLocation();

                toolTransform.FrameRadianRotation = new Coord3D(location.Rx, location.Ry, location.Rz);
                toolTransform.FrameTranslation = new Coord3D(location.Tx, location.Ty, location.Tz);

                toolFrameResource.PropertyChanged += new ChangedEventHandler(ToolSystemLocationChanged);
                toolMoving = location.Moving;
                // The main transform is only valid once both the frame and the tool have been set
                // up. Before that, one side is still the default GPSTransform from the
                // constructor.
                SetMainTransform(location.Moving);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
        }


        /// <summary>
        /// Event handler for FrameResource's PropertyChanged event, which is fired for
        /// every location change.  Responsible for passing on transforms to the 
        /// Laser3D system.
        /// </summary>
        /// <param name="sender">The FrameResource</param>
        /// <param name="propertyPath">The name of the changed property</param>
        /// <param name="arguments">The event arguments</param>
        private void FrameSystemLocationChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
	    try
            {
            // PropertyChanged fires for other properties as well. Only "Location" carries a new
            // pose.
            if (propertyPath == "Location")
            {
                // This reads from the field rather than the sender, so it relies on the field
                // still pointing at the resource that raised the event.
                FrameResourceContext location = laserFrameResource.GetLocation();
                frameTransform.FrameTranslation = new Coord3D(location.Tx, location.Ty, location.Tz);
                frameTransform.FrameRadianRotation = new Coord3D(location.Rx, location.Ry, location.Rz);
            
                //set main transform
                frameMoving = location.Moving;
                SetMainTransform(location.Moving);
            }


	    }
            catch(Exception e)
	    {
                MessageBox.Show("Error: " + e.Message);
	    }
        }


        private void ToolSystemLocationChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
	    try
            {
                if (propertyPath == "Location")
                {
                    FrameResourceContext location = toolFrameResource.GetLocation();
                    Coord3D location_tmp = new Coord3D(location.Tx, location.Ty, location.Tz);
                    Coord3D location_tmp2 = new Coord3D(location.Rx, location.Ry, location.Rz);

                    // When the tool is still and its pose is unchanged, the update is skipped.
                    // That avoids resending the same transform and re-probing the connection on
                    // every event. A moving report always passes, so a pause is never missed, and
                    // so does the first still one, so the resume is not missed either.
                    if (location.Moving || toolMoving || (new Coord3D(toolTransform.FrameTranslation) != (ICoord3D)location_tmp) || ((new Coord3D(toolTransform.FrameRadianRotation) != (ICoord3D)location_tmp2))){
                        toolTransform.FrameTranslation = new Coord3D(location.Tx, location.Ty, location.Tz);
                        toolTransform.FrameRadianRotation = new Coord3D(location.Rx, location.Ry, location.Rz);
                    
                        //set main transform
                        toolMoving = location.Moving;
                        SetMainTransform(location.Moving);
	    	        }
                }
	        }catch(Exception e)
	        {
                MessageBox.Show("Error: " + e.Message);
	        }		
        }

        #region Faked Events ---------------------------------

        /// <summary>
        /// Raised only on a real change in LaserWorking, with the new value as the argument.
        /// </summary>
        public event LaserStatusChangedHandler LaserStatusChanged;

        protected void RaiseLaserStatusChanged(Boolean laserWorking)
        {
            // Subscribers are called on whatever thread set LaserWorking, which can be inside a
            // location-change handler.
            if (this.LaserStatusChanged != null)
                LaserStatusChanged(this, laserWorking);
        }
        #endregion

        private Boolean laserWorking = true;
        /// <summary>
        /// Property that signals whether the laser is working.  If it officially is
        /// in an error state, the setter will generate an event so people in the tree
        /// can take action.
        /// </summary>
        public Boolean LaserWorking
        {
            get { return laserWorking; }
            protected set
            {
                // Setting the same value again raises no event, so listeners see only transitions.
                if (value != laserWorking)
                {
                    laserWorking = value;
                    RaiseLaserStatusChanged(laserWorking);
                }
            }
        }

        /// <summary>
        /// This has the side effect that if the laser is ready, it will check
        /// its connection.  Checking connection will cause LaserWorking to update,
        /// so the return of this should be OK.
        /// </summary>
        public Boolean ConnectionOK
        {
            get
            {
                // Once LaserWorking is false, the connection is never probed again. Only a derived
                // class can set it back to true.
                if (laserWorking)
                    LaserWorking = ConnectionPeeker.CheckTargetConnection(Laser3D);
                return laserWorking;
            }
        }

        /// <summary>
        /// Signals that we should listen to see if the resource left has declared
        /// itself missing or not.
        /// </summary>
        /// <param name="missingList"></param>
        public void ResourceMissing(List<String> missingList)
        {
            // This only acts when this projector's own resource name is in the list. Names of
            // other resources are ignored.
            if (missingList.Contains(resourceName))
                ResourceMissing(resourceName);
        }

        /// <summary>
        /// When fed a single resource name, if it matches the name of the
        /// related control resource, then it forces the laserWorking value to
        /// false.
        /// </summary>
        /// <param name="missingResource"></param>
        public void ResourceMissing(String missingResource)
        {
            // This is a plain string comparison, so it is case-sensitive and must match the
            // Laser2D name captured at construction.
            if (missingResource == resourceName)
                LaserWorking = false;
        }


        /// <summary>
        /// Clean up the location Event Handlers to keep them from going off.
        /// </summary>
        public void Dispose()
        {
            // The Laser3D itself is left untouched, and the fields keep their references.
            if (toolFrameResource != null)
            {
                toolFrameResource.PropertyChanged -= new ChangedEventHandler(ToolSystemLocationChanged);
            }
            if (laserFrameResource != null)
            {
                laserFrameResource.PropertyChanged -= new ChangedEventHandler(FrameSystemLocationChanged);
            }
        }

        /// <summary>
        /// Returns the name of the laser
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This reads the name live, so it can differ from ResourceName if the Laser2D is
            // renamed after construction.
            return Laser3D.Laser2D.Name;
        }
        private void DebugOutPutTransforms()
        {
            vtkLog.Debug("Frame Translation: "+ frameTransform.FrameTranslation.ToString());
            vtkLog.Debug("Frame Rotation: "+ frameTransform.FrameRotation.ToString());
            vtkLog.Debug("Frame TransForm: ");
            vtkLog.Debug(frameTransform.FrameXDirection.ToString());
            vtkLog.Debug(frameTransform.FrameYDirection.ToString());
            vtkLog.Debug(frameTransform.FrameZDirection.ToString());
            vtkLog.Debug("Tool Translation: " + toolTransform.FrameTranslation.ToString());
            vtkLog.Debug("Tool Rotation: " + toolTransform.FrameRotation.ToString());
            vtkLog.Debug("Tool TransForm: ");
            vtkLog.Debug(toolTransform.FrameXDirection.ToString());
            vtkLog.Debug(toolTransform.FrameYDirection.ToString());
            vtkLog.Debug(toolTransform.FrameZDirection.ToString());
            vtkLog.Debug("Main Translation: " + mainTransform.FrameTranslation.ToString());
            vtkLog.Debug("Main Rotation: " + mainTransform.FrameRotation.ToString());
            vtkLog.Debug("Main TransForm: ");
            vtkLog.Debug(mainTransform.FrameXDirection.ToString());
            vtkLog.Debug(mainTransform.FrameYDirection.ToString());
            vtkLog.Debug(mainTransform.FrameZDirection.ToString());
        }
    
    } //end of ProjectionSet class
} //end of MiraTro
