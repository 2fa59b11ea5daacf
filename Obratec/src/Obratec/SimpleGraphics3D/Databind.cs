using Obratec.DataBinding;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for Databind.
	/// </summary>
	public class Databind
	{
		#region Public static variables
		/// <summary>
		/// Static switch shared by the whole process, not per view.
		/// </summary>
		public static bool Using = false;
		#endregion
	}
}
