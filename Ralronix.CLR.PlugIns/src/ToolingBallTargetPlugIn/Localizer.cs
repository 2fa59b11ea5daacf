/*
 * Looks up strings by key in the plug-in's resource table under the current UI culture, creating
 * the ResourceManager on first use.
 */
using System;
using System.Text;
using System.Resources;


namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
    class Localizer
    {
        private static ResourceManager s_resources;

        public static string GetLocalStr(string strID)
        {
            if (s_resources == null) s_resources = new ResourceManager("Ralronix.CLR.PlugIns.ExampleToolingBallTargetPlugIn.Properties.Resources", typeof(Localizer).Assembly);

            // Literal backslash-n sequences become newlines. A missing key, for which GetString
            // returns null, yields a fixed placeholder text instead of null.
            string retVal = s_resources.GetString(strID);
            if (retVal != null)
                retVal = retVal.Replace(@"\n", "\n");
            if (retVal == null)
                return "<Missing String Table Entry>";

            return retVal;
        }
    }
}
