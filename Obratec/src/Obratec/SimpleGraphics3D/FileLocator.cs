using System.IO;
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
		/// Splits a full name into the file name and its folder.
		/// </summary>
		public static void SeperatePath(string fullName, out string fileName, out string path)
		{
			fileName = Path.GetFileName(fullName);
			path = Path.GetDirectoryName(fullName);
		}
		#endregion

		/// <summary>
		/// The full name of the file in path, else in the program's folder; an empty string
		/// when it is in neither.
		/// </summary>
		public static string FindMediaFile(string path, string filename)
		{
			foreach (string folder in new string[] { path, System.Windows.Forms.Application.StartupPath })
			{
				if (folder != null && folder.Length > 0 && File.Exists(AppendDirectorySeparator(folder) + filename))
					return AppendDirectorySeparator(folder) + filename;
			}
			return "";
		}
		
		private static string AppendDirectorySeparator(string filename)
		{
			return filename.EndsWith(Path.DirectorySeparatorChar.ToString()) ? filename : filename + Path.DirectorySeparatorChar;
		}
	}

}
