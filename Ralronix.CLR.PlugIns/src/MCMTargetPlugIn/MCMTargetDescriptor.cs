/*
 * Describes the MCM target to the host: its name and localized texts, version, input and output
 * geometry types, its two settings with their defaults, and a factory for new MCMTarget instances.
 * MCMTarget.Reset reads the settings array to restore defaults.
 */
using System;
using System.Drawing;

using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn;


namespace Ralronix.CLR.PlugIns.MCMTargetPlugIn
{
    class MCMTargetDescriptor : ITargetDescriptor
    {
        /// <summary>
        /// Same value as the initial _rDiameter in MCMTarget, so a fresh target and one after Reset
        /// agree.
        /// </summary>
        internal const double DEFAULT_TB_DIAMETER = 1.27e-2;
        internal const int DEFAULT_NB_TARGETS = 0;

        /// <summary>
        /// Built once per descriptor and returned as is by Settings. Callers share this array.
        /// </summary>
        private SettingDescriptor[] _settings = new SettingDescriptor[2];

        public MCMTargetDescriptor()
        {
            // Each setting name must match a case in MCMTarget.SetSettingValue, or Reset throws
            // UnknownProperty.
            _settings[0] = new SettingDescriptor("Diameter", Localizer.GetLocalStr("Diameter"),
                                                 Localizer.GetLocalStr("DiameterDescription"), "Parameters", false,
                                                 typeof(double), SettingDescriptor.SettingUnitType.Distance, DEFAULT_TB_DIAMETER);

            _settings[1] = new SettingDescriptor("NumberOfTargets", Localizer.GetLocalStr("NumberOfTargets"),
                                                 Localizer.GetLocalStr("NumberOfTargetsDescription"), "Parameters", false,
                                                 typeof(int), SettingDescriptor.SettingUnitType.Unitless, DEFAULT_NB_TARGETS);
        }

        #region ITargetDescriptor Members

        public string Name
        {
            get { return "MCM"; }
        }

        public string LocalizedName
        {
            get { return Localizer.GetLocalStr("MCMTargetName"); }
        }

        public string Description
        {
            get { return Localizer.GetLocalStr("MCMTargetDescription"); }
        }

        /// <summary>
        /// A new array is built on every call, so callers can change their copy.
        /// </summary>
        public int[] Version
        {
            get { return new int[] { 0, 1, 0, 1 }; }
        }

        public Type TargetType
        {
            get { return typeof(MCMTarget); }
        }

        public Type[] InputGeometryType
        {
            get { return new Type[] { typeof(InputGeometryPointGroup) }; }
        }

        public Type[] OutputGeometryType
        {
            get { return new Type[] { typeof(PointOutputGeometry) }; }
        }

        public SettingDescriptor[] Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Each call returns an independent target with its own measurement data.
        /// </summary>
        public ITarget CreateNewTargetInstance()
        {
            return new MCMTarget();
        }

        public Icon TargetIcon
        {
            get { return null; }
        }
        #endregion
    }
}
