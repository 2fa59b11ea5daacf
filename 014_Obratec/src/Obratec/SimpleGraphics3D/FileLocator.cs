using System.Windows.Forms;

using Obratec.Logging;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for FileLocator.
	/// </summary>
	public class FileLocator
	{
		public FileLocator()
		{

		}

		#region Useful routines

		/// <summary>
		/// Both outputs are set to null here.
		/// </summary>
		public static void SeperatePath(string fullName, out string fileName, out string path)
		{
			fileName = null;
			path = null;
		}
		#endregion

		/// <summary>
		/// Returns an empty string whether or not the file exists.
		/// </summary>
		public static string FindMediaFile(string path, string filename)
		{
			return "";
		}
		
		private static string AppendDirectorySeparator(string filename)
		{
			return "";
		}
	}

}
