/*
 * Checks that a string is a dotted-decimal IPv4 address by matching it against an anchored regular
 * expression.
 */
using System.Text.RegularExpressions;

namespace Ralronix.Core.Util
{
	/// <summary>
	/// Class performs validation of data
	/// </summary>
	public class Validation
	{
	    public static bool IsIpAddressValid(string ipAddress)
	    {
	        // Each octet accepts 0 to 255 with no leading zeros, so "01" fails; three
	        // octet-and-dot groups precede the last octet.
	        var pattern = "^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";

            // Regex.IsMatch throws ArgumentNullException when ipAddress is null.
            return Regex.IsMatch(ipAddress, pattern);
	    }
	}
}
