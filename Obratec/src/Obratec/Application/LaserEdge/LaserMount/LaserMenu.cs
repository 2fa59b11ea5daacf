using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Projection2D.Controls;

namespace Obratec.Application.LaserEdge.LaserMount
{
	/// <summary>
	/// Class to represent a 2D menu on the laser
	/// </summary>
	public class LaserMenu : Menu2D
	{
		//---------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="origin">the upper left corner based at 0,0</param>
		//---------------------------------------------------------------------
		public LaserMenu(ICoord2D origin):base(origin)
		{
		}
	}
}
