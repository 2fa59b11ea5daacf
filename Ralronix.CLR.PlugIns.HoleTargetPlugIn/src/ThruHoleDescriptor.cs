/*
 * Publishes the ThruHole target's metadata to the host: a fixed name, localized name and
 * description, a version, the accepted input and produced output geometry types, and ten settings
 * with their defaults. The constructor fills the settings array once per descriptor. Settings
 * returns that same array rather than a copy, so changes made by callers are seen by everyone
 * holding the descriptor. CreateNewTargetInstance is the only link to ThruHoleTarget, and it
 * shares no state with the new target.
 */
using System;

using Ralronix.CLR.Controller;
using Ralronix.CLR.PlugIns.HoleTargetPlugIn.Properties;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    /// <summary>
    /// Describes the ThruHole target: its settings, defaults, and input and output types. It is
    /// also the factory for new targets.
    /// </summary>
    class ThruHoleDescriptor : ITargetDescriptor
    {
        internal const double DEFAULT_DIAMETER = .0254;
        internal const double DEFAULT_POINTSPACING = .000762;
        internal const double DEFAULT_OUTERCOVERAGE = .00635;
        /// <summary>
        /// This is a double constant, so the boxed default passed to SettingDescriptor is a double.
        /// An int literal in its place would box as int and fail the (double) cast when Reset
        /// applies it.
        /// </summary>
        internal const double DEFAULT_QUALITY = 30;
        internal const int DEFAULT_LINECOUNT = 20;
        internal const int DEFAULT_STACKING = 4;
        internal const double DEFAULT_ALLOWEDDEPTH = .0254;
        internal const double DEFAULT_CHAMFEREDEDGE = .0;
        /// <summary>
        /// The bool and int constants box as bool and int, which match the casts used for
        /// HoleSearch, Stacking, LinesOnCylinder and PointsOnCylinder.
        /// </summary>
        internal const bool DEFAULT_HOLESEARCH = false;
        internal const bool DEFAULT_RETURNPOINTS = false;
        internal const double DEFAULT_RELFECTIONNOISEFLOOR = .0;
        internal const int DEFAULT_LINES_ON_CYLINDER = 20;
        internal const int DEFAULT_POINTS_ON_CYLINDER = 40;
        
        /// <summary>
        /// Sized for exactly ten entries, which the constructor fills in order. Adding a setting
        /// means growing this array.
        /// </summary>
        SettingDescriptor[] _settings = new SettingDescriptor[10];
        
        #region ITargetDescriptor Members

        public ThruHoleDescriptor()
        {
            // Array order is both the order hosts list the settings and the order Reset applies
            // defaults. The first argument is the key that ThruHoleTarget's switch matches. The
            // two localized strings are read once, here, so they keep the culture that was current
            // when the descriptor was built.
            _settings[0] = new SettingDescriptor("Diameter", Localizer.GetLocalStr("Diameter"),
                                        Localizer.GetLocalStr("DiameterDescription"), typeof(double),
                                        SettingDescriptor.SettingUnitType.LINEAR_UNIT, DEFAULT_DIAMETER);
            _settings[1] = new SettingDescriptor("OuterCoverage", Localizer.GetLocalStr("OuterCoverage"),
                                            Localizer.GetLocalStr("OuterCoverageDescription"), typeof(double),
                                            SettingDescriptor.SettingUnitType.LINEAR_UNIT, DEFAULT_OUTERCOVERAGE);
            // The quality threshold is declared as a double, but its unit type is INT_UNIT.
            _settings[2] = new SettingDescriptor("ScanQualityThreshold", Localizer.GetLocalStr("ScanQualityThreshold"),
                                        Localizer.GetLocalStr("ScanQualityThresholdDescription"), typeof(double),
                                        SettingDescriptor.SettingUnitType.INT_UNIT, DEFAULT_QUALITY);
            _settings[3] = new SettingDescriptor("Stacking", Localizer.GetLocalStr("Stacking"),
                                        Localizer.GetLocalStr("StackingDescription"), typeof(int),
                                        SettingDescriptor.SettingUnitType.INT_UNIT, DEFAULT_STACKING);
            // The setting key is "Depth", while its localization keys use "AllowedDepth". Renaming
            // either one does not affect the other.
            _settings[4] = new SettingDescriptor("Depth", Localizer.GetLocalStr("AllowedDepth"),
                                        Localizer.GetLocalStr("AllowedDepthDescription"), typeof(double),
                                        SettingDescriptor.SettingUnitType.LINEAR_UNIT, DEFAULT_ALLOWEDDEPTH);
            _settings[5] = new SettingDescriptor("ChamferEdge", Localizer.GetLocalStr("ChamferEdge"),
                                        Localizer.GetLocalStr("ChamferEdgeDescription"), typeof(double),
                                        SettingDescriptor.SettingUnitType.LINEAR_UNIT, DEFAULT_CHAMFEREDEDGE);
            // This is a bool setting, yet it carries INT_UNIT like the other unitless entries.
            _settings[6] = new SettingDescriptor("HoleSearch", Localizer.GetLocalStr("HoleSearch"), Localizer.GetLocalStr("HoleSearchDescription"), typeof(bool),
                                        SettingDescriptor.SettingUnitType.INT_UNIT, DEFAULT_HOLESEARCH);
            // The name and description are fixed text instead of localized strings.
            _settings[7] = new SettingDescriptor("ReflectionNoiseFloor", "ReflectionNoiseFloor",
                                        "Noise floor value used to determine reflections, set to 0.0", typeof(double),
                                        SettingDescriptor.SettingUnitType.INT_UNIT, DEFAULT_RELFECTIONNOISEFLOOR);
            _settings[8] = new SettingDescriptor("LinesOnCylinder", Localizer.GetLocalStr("LinesOnCylinder"), Localizer.GetLocalStr("LinesOnCylinderDesc"),
                                                        typeof(int), SettingDescriptor.SettingUnitType.INT_UNIT, DEFAULT_LINES_ON_CYLINDER);
            // Each default's boxed type must match the cast in ThruHoleTarget.SetSettingValue, or
            // Reset will throw.
            _settings[9] = new SettingDescriptor("PointsOnCylinder", Localizer.GetLocalStr("PointsOnCylinder"), Localizer.GetLocalStr("PointsOnCylinderDesc"),
                                                        typeof(int), SettingDescriptor.SettingUnitType.INT_UNIT, DEFAULT_POINTS_ON_CYLINDER);
        }

        public string Name
        {
	        get { return "ThruHole"; }
        }

        public string LocalizedName
        {
	        get { return Localizer.GetLocalStr("ThruHole"); }
        }

        public string Description
        {
	        get { return Localizer.GetLocalStr("ThruHoleDescription"); }
        }

        /// <summary>
        /// Four-part version number reported to the host.
        /// </summary>
        public int[] Version
        {
            // A new array is built on each read, so a caller that edits it cannot change the
            // version others see.
            get { return new int[]{1, 0, 2, 1}; }
        }

        public Type TargetType
        {
	        get { return typeof(ThruHoleTarget); }
        }

        public Type[] InputGeometryType
        {
            // InputGeometry on the target also accepts subclasses of this type.
            get { return new Type[] { typeof(InputGeometryVectorGroup) }; }
        }

        public Type[] OutputGeometryType
        {
            // Point output appears only when ReturnPoints is on and a scan succeeds.
            get { return new Type[] { typeof(VectorOutputGeometry), typeof(PointOutputGeometry) }; }
        }

        public SettingDescriptor[] Settings
        {
	        get { return _settings; }
        }

        public ITarget CreateNewTargetInstance()
        {
            // Each call returns a separate target whose fields start at their declared values, not
            // at values set on earlier targets.
            return new ThruHoleTarget();
        }

        public System.Drawing.Icon TargetIcon
        {
            // No icon is supplied.
            get { return null; }
        }
        #endregion
    }
}
