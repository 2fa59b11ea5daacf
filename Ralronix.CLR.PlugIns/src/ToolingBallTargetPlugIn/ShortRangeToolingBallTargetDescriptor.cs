/*
 * Declares the short-range tooling ball target: a fixed internal name with a localized display
 * name and description, point-group input, point output, one Diameter setting, and a factory for
 * ShortRangeToolingBallTarget.
 */
using System;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    class ShortRangeToolingBallTargetDescriptor : Controller.ITargetDescriptor
    {
        #region defaults
        /// <summary>
        /// 0.5 times 0.0254 is 0.0127; the target starts with this diameter, and Reset restores it.
        /// </summary>
        internal const double DEFAULT_TB_DIAMETER = (0.5 * 0.0254);
        #endregion

        Controller.SettingDescriptor[] _settings = new Ralronix.CLR.Controller.SettingDescriptor[1];
    
        public ShortRangeToolingBallTargetDescriptor()
        {
        	// The first argument, "Diameter", must match the case in
        	// ShortRangeToolingBallTarget.SetSettingValue. The default must stay a double to pass
        	// that method's type check, or Reset throws.
        	_settings[0] = new Controller.SettingDescriptor(
                "Diameter",
                Localizer.GetLocalStr("Diameter"),
                Localizer.GetLocalStr("DiameterDescription"),
                "Parameters",
                false,
                typeof(double),
                Controller.SettingDescriptor.SettingUnitType.Distance,
                DEFAULT_TB_DIAMETER);
        }

        #region ITargetDescriptor Members

        public string Name
        {
            // Name is a fixed string; only LocalizedName and Description depend on the localizer.
            get { return "ShortRangeToolingBall"; }
        }

        public string LocalizedName
        {
            get { return Localizer.GetLocalStr("ShortRangeToolingBallTargetName"); }
        }

        public string Description
        {
            get { return Localizer.GetLocalStr("ShortRangeToolingBallTargetDescription"); }
        }

        public int[] Version
        {
            get { return new int[] { 0, 1, 0, 1}; }
        }

        public Type TargetType
        {
            get { return typeof(Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn.ShortRangeToolingBallTarget); }
        }

        public Type[] InputGeometryType
        {
            get { return new Type[] { typeof(Controller.InputGeometryPointGroup) }; }
        }

        public Type[] OutputGeometryType
        {
            get { return new Type[] { typeof(Controller.PointOutputGeometry) }; }
        }

        public Controller.SettingDescriptor[] Settings
        {
            // Returned by reference, and the target's Reset reads its default from this same
            // array.
            get { return _settings; }
        }

        public Controller.ITarget CreateNewTargetInstance()
        {
            return new ShortRangeToolingBallTarget();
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
