using System;

namespace Obratec.CoreLaser.Targets.ParallelProjectorLocators
{
	/// <summary>
	/// How a projector searches for a target: a box SearchSize feet wide at ProjectingDistance
	/// feet, scanned finely with SlowScan.
	/// </summary>
	[Serializable]
	public class SearchParameters
	{
		double	searchSize			= 0.5;
		bool	slowScan;
		double	projectingDistance	= 10;

		public double SearchSize
		{
			get { return searchSize; }
			set { searchSize = value; }
		}

		public bool SlowScan
		{
			get { return slowScan; }
			set { slowScan = value; }
		}

		public double ProjectingDistance
		{
			get { return projectingDistance; }
			set { projectingDistance = value; }
		}
	}

	/// <summary>
	/// The search a target is located with.
	/// </summary>
	[Serializable]
	public class TargetLocator
	{
		SearchParameters search = new SearchParameters();

		public SearchParameters Search
		{
			get { return search; }
		}
	}
}
