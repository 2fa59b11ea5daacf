using System;
using System.Collections.Generic;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A list of 3D points, the input of the least squares fits.
	/// </summary>
	[Serializable]
	public class AsiPoint3DCollection : List<AsiPoint3D>
	{
	}
}
