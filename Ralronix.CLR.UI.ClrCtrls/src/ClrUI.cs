using System;
using System.Resources;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// The user interface side of one program: holds the window positions that every CLRFormBase
    /// restores and stores, and looks up the strings of this assembly's string table.
    /// </summary>
    public class ClrUI
    {
        private static ResourceManager s_resources;
        private WindowPositionList _windowPositionList;

        public ClrUI()
        {
            _windowPositionList = new WindowPositionList();
        }

        internal WindowPositionList WindowPositionList
        {
            get { return _windowPositionList; }
        }

        /// <summary>
        /// Same table and rules as CLRFormBase.GetLocalStr: a literal "\n" becomes a newline and
        /// an absent key gives "&lt;Missing String Table Entry&gt;". Never throws: without the
        /// table the key itself is returned (ChartCtrl calls it from field initializers).
        /// </summary>
        public static string GetLocalStr(string strID)
        {
            string str;
            try
            {
                if (s_resources == null)
                    s_resources = new ResourceManager("Ralronix.CLR.UI.ClrCtrls.Properties.Resources", typeof(ClrUI).Assembly);
                str = s_resources.GetString(strID);
            }
            catch (Exception)
            {
                return strID;
            }
            if (str != null)
                str = str.Replace("\\n", "\n");

            return (null != str) ? str : "<Missing String Table Entry>";
        }
    }
}
