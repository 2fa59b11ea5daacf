/*
 * Describes a hole-plane measurement target to a host through ITargetDescriptor: a fixed name,
 * localized name and description, a version, the target type it creates, the input and output
 * geometry types, and a table of seven settings with defaults. The constructor builds the settings
 * table once, and Settings hands out that same array. HolePlaneTarget.Reset walks this table and
 * passes each default to SetSettingValue, so the names and value types here must match the switch
 * cases in that method.
 */
using System;
using Ralronix.CLR.Controller;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    class HolePlaneDescriptor : ITargetDescriptor
    {
        /// <summary>
        /// These constants are the settings' defaults. HolePlaneTarget also uses the ScanLines and
        /// Stacking constants as initial field values. Each constant's type must match the typeof
        /// given for its setting, because SetSettingValue unboxes the default with an exact cast,
        /// and a boxed int would fail to unbox as double.
        /// </summary>
        internal const double DEFAULT_DIAMETER = 0.0254;
        internal const double DEFAULT_CLEARANCEZONE = 0.005;
        internal const int DEFAULT_SCANLINES = 2;
        internal const double DEFAULT_TOLERANCE = 0.000254;
        internal const int DEFAULT_STACKING = 4;
        internal const bool DEFAULT_HOLESEARCH = false;
        internal const bool DEFAULT_REFINEDSEARCH = false;

        /// <summary>
        /// Sized for exactly the seven entries filled in by the constructor; their order is the
        /// order that Settings exposes.
        /// </summary>
        SettingDescriptor[] _settings = new SettingDescriptor[7];
        #region ITargetDescriptor members
        public HolePlaneDescriptor()
        {
            // The first argument is the key that SetSettingValue and GetSettingValue switch on;
            // the next two are the localized display name and description.
            _settings[0] = new SettingDescriptor("Diameter", Localizer.GetLocalStr("Diameter"), Localizer.GetLocalStr("DiameterDescription"), typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_DIAMETER);
            _settings[1] = new SettingDescriptor("ClearanceZone", Localizer.GetLocalStr("ClearanceZone"), Localizer.GetLocalStr("ClearanceZoneDescription"), typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_CLEARANCEZONE);
            _settings[2] = new SettingDescriptor("ScanLines", Localizer.GetLocalStr("ScanLines"), Localizer.GetLocalStr("ScanLinesDescription"), typeof(int), SettingDescriptor.SettingUnitType.Value, DEFAULT_SCANLINES);
            _settings[3] = new SettingDescriptor("Tolerance", Localizer.GetLocalStr("Tolerance"), Localizer.GetLocalStr("ToleranceDescription"), typeof(double), SettingDescriptor.SettingUnitType.Length, DEFAULT_TOLERANCE);
            _settings[4] = new SettingDescriptor("Stacking", Localizer.GetLocalStr("Stacking"), Localizer.GetLocalStr("StackingDescription"), typeof(int), SettingDescriptor.SettingUnitType.Value, DEFAULT_STACKING);
            _settings[5] = new SettingDescriptor("HoleSearch", Localizer.GetLocalStr("HoleSearch"), Localizer.GetLocalStr("HoleSearchDescription"), typeof(bool), SettingDescriptor.SettingUnitType.Value, DEFAULT_HOLESEARCH);
            _settings[6] = new SettingDescriptor("RefinedSearch", Localizer.GetLocalStr("RefinedSearch"), Localizer.GetLocalStr("RefinedHoleSearchDescription"), typeof(bool), SettingDescriptor.SettingUnitType.Value, DEFAULT_REFINEDSEARCH);
        }

        #region ITargetDescriptor Members

        public string Name
        {
            get { return "HolePlane"; }
        }

        public string LocalizedName
        {
            get { return Localizer.GetLocalStr("HolePlane"); }
        }

        public string Description
        {
            get { return Localizer.GetLocalStr("HolePlaneDescription"); }
        }

        /// <summary>
        /// Builds a new four-element array on each call.
        /// </summary>
        public int[] Version
        {
            get { return new int[] { 1, 0, 2, 1 }; }
        }

        public Type TargetType
        {
            
            // The same type that CreateNewTargetInstance instantiates.
            get { return typeof(HolePlaneTarget); }
        }

        public Type[] InputGeometryType
        {
            
            get { return new Type[] { typeof(InputGeometryVectorGroup) }; }
        }

        public Type[] OutputGeometryType
        {
            
            get { return new Type[] { typeof(VectorOutputGeometry) }; }
        }

        public SettingDescriptor[] Settings
        {
            
            // Returns the live array rather than a copy, so changing an entry changes what every
            // later Reset applies.
            get { return _settings; }
        }

        #endregion

        public ITarget CreateNewTargetInstance()
        {
            return new HolePlaneTarget();
        }

        public System.Drawing.Icon TargetIcon
        {
            // No icon is supplied for this target.
            get { return null; }
        }

        #endregion
    }
}
