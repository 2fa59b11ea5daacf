using System;
using System.IO;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;

namespace Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming
{
	/// <summary>
	/// Reads dynamic timing (.dyn) files; the reader is MiraTro.DynamicTimingTable.
	/// </summary>
	public class DynamicTimingTable
	{
		public static DynTimingData Load(StreamReader reader)
		{
			return MiraTro.DynamicTimingTable.Load(reader);
		}
	}
}
