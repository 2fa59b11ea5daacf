/*
 * Looks up strings in the assembly's Resources table, creating the ResourceManager on first call.
 * Literal backslash-n pairs become real newlines, and a missing key returns a fixed placeholder
 * instead of null.
 */
using System;
using System.Text;
using System.Resources;

namespace Ralronix.CLR.PlugIns.HoleTargetPlugIn
{
    class Localizer
    {
        private static ResourceManager s_resources;

        public static string GetLocalStr(string strID)
        {
            if (s_resources == null)
            {
                s_resources = new ResourceManager("Ralronix.CLR.PlugIns.HoleTargetPlugIn.Properties.Resources", typeof(Localizer).Assembly);
            }

            string str = s_resources.GetString(strID);

            if (str != null)
            {
                str = str.Replace("\\n", "\n");
            }

            return str == null ? "<Missing String Table Entry>" : str;
        }
    }
}
