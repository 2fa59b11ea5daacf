/*
 * Holds an empty class whose private constructor stops instances being created outside it.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace Ralronix.CLR.Common
{
    public class PlatformUtility
    {
        PlatformUtility()
        {
        }
    };
}
