using System;
using System.Drawing;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;


namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    /// <summary>
    /// This class is a basic descriptor class for the BackSideToolingBallTarget.
    /// </summary>
    class BackSideToolingBallTargetDescriptor : ITargetDescriptor
    {
        /// <summary>
        /// The default diameter is used both by the target field and by the setting descriptor, so
        /// Reset brings it back to this same value.
        /// </summary>
        internal const double DEFAULT_TB_DIAMETER = 0.0127;
        /// <summary>
        /// The array holds exactly one setting, "Diameter". Its name must match the case labels in
        /// BackSideToolingBallTarget's get and set methods.
        /// </summary>
        private SettingDescriptor[] _settings = new SettingDescriptor[1];

        public BackSideToolingBallTargetDescriptor()
        {
            // Create new setting descriptor
            _settings[0] = new SettingDescriptor("Diameter", Localizer.GetLocalStr("Diameter"),
				Localizer.GetLocalStr("DiameterDescription"), "Parameters", false, typeof(double), SettingDescriptor.SettingUnitType.Distance, DEFAULT_TB_DIAMETER);
        }

        /// <summary>
        /// This property returns the internal name of the guided measurement. Names must be 32 characters or fewer and cannot content spaces
        /// </summary>
		public string Name { get { return "BackSideToolingBall"; } }

        /// <summary>
        /// This property returns the localized name of the guided measurement. Names must be 32 characters or fewer and cannot content spaces
        /// </summary>
		public string LocalizedName { get { return Localizer.GetLocalStr("BackSideToolingBallTargetName"); } }

        /// <summary>
        /// This property returns a description of the guided measurement. This should be a few sentences describing what the guided measurement does.
        /// </summary>
		public string Description { get { return Localizer.GetLocalStr("BackSideToolingBallTargetDescription"); } }

        /// <summary>
        /// This property returns the version of the guided measurement. Major, Minor, Build, Patch
        /// </summary>
		public int[] Version { get { return new int[] { 0, 1, 0, 1 }; } }

        /// <summary>
        /// This property returns the type of the guided measurement. 
        /// </summary>
		public Type TargetType { get { return typeof(BackSideToolingBallTarget); } }

        /// <summary>
        /// This property returns the type that the guided measurement requires as input to be used properly.
        /// </summary>
		public Type[] InputGeometryType {
			get {
			    // A new array is returned on every call, so callers can change it without
			    // affecting the descriptor.
			    return new[] { typeof(InputGeometryPointGroup) };
			}
		}

        /// <summary>
        /// This property returns the type that the guided measurement outputs from its progress events. This can be new classes if new information is needed.
        /// </summary>
		public Type[] OutputGeometryType {
			get {
                return new[] { typeof(PointOutputGeometry) };
			}
		}

        /// <summary>
        /// This property return the list of setting descriptors that apply to this target.
        /// </summary>
		public SettingDescriptor[] Settings { get { return _settings; } }

        /// <summary>
        /// This property can be used to create a new instance of the target that this descriptor represents
        /// </summary>
		public ITarget CreateNewTargetInstance() { return new BackSideToolingBallTarget(); }

        /// <summary>
        /// This property should return an icon file to be used for this target. Not implemented.
        /// </summary>
		public Icon TargetIcon { get { return null; }  }
    }
}
