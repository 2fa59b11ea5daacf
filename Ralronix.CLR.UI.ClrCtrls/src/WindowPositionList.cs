/*
========================================================================================
CLASS:      WindowPositionList

DESCRIPTION: 

Class to manage window positions.
*/
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;


namespace Ralronix.CLR.UI.ClrCtrls
{
    #region WindowPositionList
    /// <summary>
    /// Summary description for WindowPositionList.
    /// </summary>
    internal class WindowPositionList
    {
        #region Data
        /// <summary>
        /// Cache of window rectangles keyed by window name, filled from the registry when the list
        /// is built and written back by Store.
        /// </summary>
        Dictionary<string, WindowPositionInfo> _dict = null;
        #endregion

        #region Constructor
        public WindowPositionList()
        { 
            _dict = Load();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens or creates the key under the current user and tries every value name in it. Values
        /// that do not parse as four comma-separated integers are left out, so a bad entry is
        /// dropped rather than failing the whole load.
        /// </summary>
        Dictionary<string, WindowPositionInfo> Load()
        {
            Dictionary<string, WindowPositionInfo> dict = new Dictionary<string, WindowPositionInfo>();
           
            RegistryKey rk =
                        Registry.CurrentUser.CreateSubKey("Software\\Ralronix\\CLR\\Windows");

            string[] valueNames = rk.GetValueNames();
            WindowPositionInfo wi;
            foreach (string valueName in valueNames)
            {
                wi = new WindowPositionInfo();

                if (wi.Load(rk, valueName))
                {
                    dict.Add(valueName, wi);
                }
            }

            return dict;
        }

        /// <summary>
        /// A name with no saved entry gives a rectangle of all zeros, so callers can check for zero
        /// width or height to tell that no position was stored.
        /// </summary>
        public Rectangle GetWindowPosition(string strName)
        {
            if (_dict.ContainsKey(strName))
            {
                return _dict[strName].WindowRect;
            }
            else
            {
                return new Rectangle(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// A new entry replaces any existing one for the same name. With bStoreToReg false, the
        /// change stays in memory until Store writes the whole cache.
        /// </summary>
        public void StoreWindowPosition(string strName, Rectangle rect, bool bStoreToReg)
        {
            WindowPositionInfo wi = new WindowPositionInfo(strName, rect);

            if (_dict.ContainsKey(strName))
            {
                _dict[strName] = wi;
            }
            else
            {
                _dict.Add(strName, wi);
            }

            if (bStoreToReg)
            {
                // Writes only this entry, through its own key open and close.
                wi.Store();
            }
        }

        /// <summary>
        /// Writes every cached entry through one opened key, which is then closed.
        /// </summary>
        public void Store()
        {
            RegistryKey rk =
                        Registry.CurrentUser.CreateSubKey("Software\\Ralronix\\CLR\\Windows");
            if (rk != null)
            {
                foreach (WindowPositionInfo wi in _dict.Values)
                {
                    wi.Store(rk);
                }

                rk.Close();
            }
        }
        #endregion

    }
    #endregion


    #region WindowPositionInfo
    /*
    ========================================================================================
        CLASS:  WindowPositionInfo

        DESCRIPTION: 

        Class to hold window positions.
     */

    // A window position to save to registry
    internal class WindowPositionInfo
    {
        public Rectangle WindowRect = new Rectangle(0, 0, 0, 0);
        public string WindowName = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="str">window name</param>
        /// <param name="rect">window position</param>
        public WindowPositionInfo(string str, Rectangle rect)
        {
            WindowName = str;
            WindowRect = rect;
        }

        public WindowPositionInfo()
        {            
        }

        /// <summary>
        /// Opens the key itself for a single write, so one entry can be saved without the list.
        /// </summary>
        public void Store()
        {
            RegistryKey rk =
                        Registry.CurrentUser.CreateSubKey("Software\\Ralronix\\CLR\\Windows");
            if (rk != null)
            {
                Store(rk);
                rk.Close();
            }
        }

        /// <summary>
        /// Fills this instance from one registry value and returns false if rk is null, the value
        /// is not a string, or its format is wrong. On false, WindowName and WindowRect keep their
        /// earlier values.
        /// </summary>
        public bool Load(RegistryKey rk, string strValueName)
        {
            if (rk != null)
            {
                string strTmp = rk.GetValue(strValueName) as string;
                if (strTmp != null)
                {
                    string[] starr = strTmp.Split(new char[] { ',' });
                    int x, y, w, h;
                    // Each check runs only if the one before it passed. For example, "1,2,3" fails
                    // the length test, while "23,198,903,639" gives the rectangle x 23, y 198,
                    // width 903, height 639.
                    if (starr.Length != 4 || !int.TryParse(starr[0], out x) || !int.TryParse(starr[1], out y) || !int.TryParse(starr[2], out w) || !int.TryParse(starr[3], out h))
                    {
                        return false;
                    }

                    WindowName = strValueName;
                    WindowRect = new Rectangle(x, y, w, h);
                    return true;
                }
            }

            return false;
        }

        public void Store(RegistryKey rk)
        {
            // Save to Registry
            // Example: -PanelDimensions reg_sz "23,198,903,639"
            if (rk != null && WindowName != null && WindowName.Length > 0)
            {
                // Written as Left, Top, Width, Height, which is the same order Load reads back as
                // x, y, w, h, so a stored rectangle loads again unchanged.
                rk.SetValue(WindowName, String.Format("{0},{1},{2},{3}", WindowRect.Left, WindowRect.Top, WindowRect.Width, WindowRect.Height));
            }
        }
    }
    #endregion
}
