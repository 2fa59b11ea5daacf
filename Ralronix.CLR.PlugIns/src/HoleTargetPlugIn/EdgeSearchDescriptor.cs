/*
 * Describes the edge search target to the controller: a fixed name and description, a single
 * vector-group input, point output, four settings with their units and defaults, and a factory for
 * new EdgeSearchTarget instances. The settings array is built once in the constructor and handed
 * out by the Settings property, which EdgeSearchTarget.Reset walks to restore every value.
 */
using System;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    class EdgeSearchDescriptor : Controller.ITargetDescriptor
    {
        #region defaults
        /// <summary>
        /// Defaults for the four settings. EdgeSearchTarget seeds its fields from these, and Reset
        /// writes them back through SetSettingValue. Tolerance and clearance are distances; the
        /// other two are plain counts.
        /// </summary>
        internal const double DEFAULT_TOLERANCE = 0.00025;
        internal const double DEFAULT_CLEARANCEZONE = 0.005;
        internal const int DEFAULT_STACKING = 4;
        internal const int DEFAULT_MAXITERATIONS = 2;
        #endregion

        Controller.SettingDescriptor[] _settings = new Ralronix.CLR.Controller.SettingDescriptor[4];
    
        public EdgeSearchDescriptor()
        {
             // Each setting's first argument is the name that EdgeSearchTarget.SetSettingValue
             // switches on. The declared type must match that method's cast: double for the two
             // distances, int for the counts. If an entry is renamed, Reset throws the
             // UnknownProperty error.
             _settings[0] = new Controller.SettingDescriptor(
                "Tolerance",
                "Tolerance",
                "tolerance required for the measured edge",
                "EdgeSearch",
                false,
                typeof(double),
                Controller.SettingDescriptor.SettingUnitType.Distance,
                DEFAULT_TOLERANCE);
            _settings[1] = new Controller.SettingDescriptor(
                "ClearanceZone",
                "ClearanceZone",
                "How far to scan to locate the edge",
                "EdgeSearch",
                false,
                typeof(double),
                Controller.SettingDescriptor.SettingUnitType.Distance,
                DEFAULT_CLEARANCEZONE);

            _settings[2] = new Controller.SettingDescriptor(
                "Stacking",
                "Stacking",
                "Stacking value for edge measurement",
                "EdgeSearch",
                false,
                typeof(int),
                Controller.SettingDescriptor.SettingUnitType.Other,
                DEFAULT_STACKING);
            _settings[3] = new Controller.SettingDescriptor(
                "MaxIterations",
                "MaxIterations",
                "maximum iterations in which to find the edge",
                "EdgeSearch",
                false,
                typeof(int),
                Controller.SettingDescriptor.SettingUnitType.Other,
                DEFAULT_MAXITERATIONS);
        }

        #region ITargetDescriptor Members

        public string Name
        {
            get { return "EdgeSearch"; }
        }

        public string LocalizedName
        {
            get { return "EdgeSearch"; }
        }

        public string Description
        {
            get { return "Performs and edge measurement"; }
        }

        public int[] Version
        {
            // A new array is returned on each read, so a caller that alters it changes nothing
            // here.
            get { return new int[] { 1,0,0,0}; }
        }

        public Type TargetType
        {
            get { return typeof(Ralronix.CLR.PlugIns.HoleTargetPlugIn.EdgeSearchTarget); }
        }

        public Type[] InputGeometryType
        {
            get { return new Type[] { typeof(Controller.InputGeometryVectorGroup) }; }
        }

        public Type[] OutputGeometryType
        {
            get { return new Type[] { typeof(Controller.PointOutputGeometry) }; }
        }

        public Controller.SettingDescriptor[] Settings
        {
            // The same array instance is returned every time, so an entry changed by one caller is
            // seen by every later reader.
            get { return _settings; }
        }

        /// <summary>
        /// A fresh target starts with the default values above, not with any values set on another
        /// instance.
        /// </summary>
        public Controller.ITarget CreateNewTargetInstance()
        {
            return new EdgeSearchTarget();
        }
        public System.Drawing.Icon TargetIcon
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
