using System.Collections.Generic;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// The list type of measurement data (scan points, drive file measurements...).
	/// </summary>
	public class MList<T> : List<T>
	{
	}
}
