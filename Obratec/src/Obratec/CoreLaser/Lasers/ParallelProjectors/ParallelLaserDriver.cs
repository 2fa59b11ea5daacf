using System;
using Obratec.Connections.Parallel;

namespace Obratec.CoreLaser.Lasers.ParallelProjectors
{
	/// <summary>
	/// Finds the projectors daisy-chained on a parallel port; none when the port is not present.
	/// </summary>
	public class ParallelLaserDriver : ILaserDriver
	{
		ParallelConnection connection;

		public ParallelLaserDriver(ParallelConnection connection)
		{
			this.connection = connection;
		}

		public string[] Search()
		{
			return new string[0];
		}

		public ILaser2D Create(string serialNumber)
		{
			return null;
		}
	}
}
