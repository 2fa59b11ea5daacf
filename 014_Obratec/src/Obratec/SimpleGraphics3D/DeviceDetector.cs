using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Diagnostics;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for DeviceDetector.
	/// </summary>
	public class DeviceDetector
	{
		public DeviceDetector()
		{
		}
		#region Graphics Card routines

		/// <summary>
		/// Returns null; callers must check before enumerating.
		/// </summary>
		public static AdapterListCollection GetAdapters()
		{
			return null;
		}

		/// <summary>
		/// Returns an empty string for every adapter and device type.
		/// </summary>
		public static string GetCapbilities(int ordnumber, DeviceType type)
		{
			string texts = "";
			return texts;
		}

		/// <summary>
		/// Method used to gather the directx diagnositic information.
		/// </summary>
		/// <returns>array consisting of name and diag information</returns>
		public static string[] Diagnose()
		{
			return null;
		}

		/// <summary>
		/// whql selects whether WHQL driver data is gathered, which can be slow.
		/// </summary>
		public static string DiagnoseContainer(string name, bool whql)
		{
			return "";
		}

		private static string GetDiagnoseData(string parent, Container root)
		{
			return "";
		}

		#endregion
	}
}
