/*
 * Describes the trihedral target to the plug-in host. It supplies a fixed identifier, a localized
 * name and description, InputGeometryPointGroup as the only accepted input and FrameOutputGeometry
 * as the output, and a factory that creates a TrihedralTarget.
 */
using System;
using Ralronix.CLR.Controller;
using System.Drawing;


namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{

    internal class TrihedralTargetDescriptor : ITargetDescriptor
    {

        public TrihedralTargetDescriptor()
        {

        }

        #region ITargetDescriptor Members

        public string Name { get { return "Trihedral"; } }


        public string LocalizedName { get { return Localizer.GetLocalStr("TrihedralTargetName"); } }

        public string Description { get { return Localizer.GetLocalStr("TrihedralTargetDescription"); } }

        public int[] Version { get { return new int[] { 1, 0, 0, 1 }; } }

        public Type TargetType { get { return typeof(TrihedralTarget); } }
        public Type[] InputGeometryType
        {
            get
            {
                Type[] input = { typeof(InputGeometryPointGroup) };
                return input;
            }
        }
        public Type[] OutputGeometryType
        {
            get
            {
                Type[] input = { typeof(FrameOutputGeometry) };
                return input;
            }
        }
        /// <summary>
        /// This target declares no settings and returns null rather than an empty array, so code
        /// that enumerates Settings must check for null first.
        /// </summary>
        public SettingDescriptor[] Settings { get { return null; } }

        public ITarget CreateNewTargetInstance()
        {
            return new TrihedralTarget();
        }
          

        public Icon TargetIcon
        {

            get { return null; }
        }

        #endregion

    }
}
