using System;
using Obratec.Core;
using Obratec.Coordinates;

namespace MiraTro
{
    /// <summary>
    /// Locator Cursor
    /// </summary>
    /// 
    public enum LocatorCursorType
    {
        /// <summary>
        /// Names the source that drives the locator cursor.
        /// </summary>
        MouseDirect,
        MouseDisplay,
        Tracking,
    }

    //-- Global delegates
    public delegate void ReadyHandler(bool ready);
    /// <summary>
    /// working reports whether the laser is operating, as passed by the raiser.
    /// </summary>
    public delegate void LaserStatusChangedHandler(object sender, bool working);

    //-- Projector Delegates
    public delegate void ProjectionStatusHandler(int availableProjectors);

    //-- NavMode Delegates
    public delegate void GPSReadyHandler(bool ready);
    public delegate void GPSFrameStatusHandler(int availableFrames);

    //-- Calibration Delegates
    public delegate void CalPtsSentHandler(double contextID, double projectorID);
    public delegate void ProjectorDriftCalFailedHandler(string contextName, string projectorName);

    //-- Frame Manager Stuff
    public delegate void DisplayListChangeHandler(double displayContextName);

    //-- The property changed delegate supports properties changes (and the event propagation) required
    // by system, such as TargetList. This delegate links the a changes on an object with 
    // the strings which reflect the changed property. For example: a target may be listening
    // to the TargetList for a change. The TargetList is a collectiom, and each change
    // on it object occurs, the same delegate method is called, with the name of that object
    // this way you can setup infromation in the callback, appropriate for that change to occur

    internal delegate void PropertyChangedCallback(Obratec.DataBinding.IBindingSource sender, String text);

    //-- While the previous delegate was such that ALL properties of an object use the same callback
    //   this delegate allows one object to be both sender AND listener - and use data in the event call back 
    internal delegate void FramePropertyChnagedCallback(Obratec.DataBinding.IBindingSource sender, String path, EventArgs arguments);

    //---------------------------------------------------------
    // Calibration Support Classes
    //---------------------------------------------------------

    //---------------------------------------------------------
    // vtCalPt
    //
    // The calibration system uses a calibration point (probe location).
    // calpts in the configuration file will have one of the following 
    // attributes:
    //        DriftCalPt  (Drift Checking)
    //        ToolCalPt   (Tool Offset)
    //        CustomCalPt (Coefficent Calculation)
    //
    public class vtCalPt
    {
        public string name;
        public ICoord3D location;
        public bool driftPt;
        public bool autoLocPt;
        public bool ignore;
        public bool certPt;

        /// <summary>
        /// The location is copied into a new Coord3D, so the point does not share state with the
        /// caller's coordinate.
        /// </summary>
        public vtCalPt(string name, ICoord3D location, bool isDriftPt, bool isAutoLocPt, bool isIgnored, bool isCertPt)
        {
            this.name = name;
            // Because the field is public, it can still be reassigned after construction without
            // this copy.
            this.location = new Coord3D(location);
            this.driftPt = isDriftPt;
            this.autoLocPt = isAutoLocPt;
            this.ignore = isIgnored;
            this.certPt = isCertPt;
        }
    }

    //---------------------------------------------------------
    //
    // Shell class for managing a project's params as
    // they are transfered between SCS and VPL.
    //
    public class vtProjectorParams
    {
        public String name;
        public double gainY;
        public double gainRatio;
        public double midX;
        public double thetaEY;
        public double axisSkew;

        /// <summary>
        /// The defaults are an empty name and every parameter at zero.
        /// </summary>
        public vtProjectorParams()
        {
            this.name = "";
            this.gainY = 0.0;
            this.gainRatio = 0.0;
            this.midX = 0.0;
            this.thetaEY = 0.0;
            this.axisSkew = 0.0;
        }

        /// <summary>
        /// The arguments map in order: gy to gainY, gr to gainRatio, mx to midX, ty to thetaEY, sk
        /// to axisSkew.
        /// </summary>
        public vtProjectorParams(string name, double gy, double gr, double mx,
                 double ty, double sk)
        {
            this.name = name;
            this.gainY = gy;
            this.gainRatio = gr;
            this.midX = mx;
            this.thetaEY = ty;
            this.axisSkew = sk;
        }

        /// <summary>
        /// Writes the five values to the trace output.
        /// </summary>
        public void Debug()
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}: gainY {1} gainRatio {2} midX {3} thetaEY {4} axisSkew {5}",
                                                             name, gainY, gainRatio, midX, thetaEY, axisSkew));
        }
    }

    //---------------------------------------------------------
    // vtCalReportPt
    //
    //---------------------------------------------------------
    public class vtCalReportPt
    {
        public string name;
        public ICoord3D location;
        public ICoord3D locationError;
        public ICoord2D galvoLocation;
        public ICoord2D galvoLocError;
        public string state;
        public string type;

        /// <summary>
        /// All four coordinates are copied, so the report keeps the values as they were at
        /// construction. The state and type strings are stored as given.
        /// </summary>
        public vtCalReportPt(string name, ICoord3D location,
                ICoord3D locationError, ICoord2D galvoLocation,
                ICoord2D galvoLocError, string state,
                string type)
        {
            this.name = name;
            this.location = new Coord3D(location);
            this.locationError = new Coord3D(locationError);
            this.galvoLocation = new Coord2D(galvoLocation);
            this.galvoLocError = new Coord2D(galvoLocError);
            this.state = state;
            this.type = type;
        }
    }
}
