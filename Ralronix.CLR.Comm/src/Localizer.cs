using System.Resources;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// Texts of this assembly for the current UI culture.
	/// </summary>
	internal static class Localizer
	{
		private static readonly ResourceManager _rm = new ResourceManager("Ralronix.CLR.Comm.Strings", typeof(Localizer).Assembly);

		public static object GetLocalStr(string key)
		{
			return _rm.GetString(key) ?? "<Missing String Table Entry>";
		}
	}
}
