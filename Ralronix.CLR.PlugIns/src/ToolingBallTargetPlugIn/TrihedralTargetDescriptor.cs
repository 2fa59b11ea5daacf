/*
 * Declares the trihedral target: a fixed name, a localized display name and description,
 * point-group input, and a factory for TrihedralTarget, with no output types and no settings.
 */
using System;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    class TrihedralTargetDescriptor : Controller.ITargetDescriptor
    {
        public TrihedralTargetDescriptor()
        {
        }

        #region ITargetDescriptor Members

        public string Name
        {
            get { return "TrihedralTarget"; }
        }

        public string LocalizedName
        {
            get { return Localizer.GetLocalStr("TrihedralTargetName"); }
        }

        public string Description
        {
            get { return Localizer.GetLocalStr("TrihedralTargetDescription"); }
        }

        public int[] Version
        {
            // This array and the input-type array are rebuilt on each read.
            get { return new int[] { 0, 0, 0, 9 }; }
        }

        public Type TargetType
        {
            get { return typeof(Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn.TrihedralTarget); }
        }

        public Type[] InputGeometryType
        {
            get { return new Type[] { typeof(Controller.InputGeometryPointGroup) }; }
        }

        public Type[] OutputGeometryType
        {
            // Both this property and Settings return null rather than an empty array, so callers
            // must check for null before iterating.
            get { return null; }
        }

        public Controller.SettingDescriptor[] Settings
        {
            get { return null; }
        }

        public Controller.ITarget CreateNewTargetInstance()
        {
            return new TrihedralTarget();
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
