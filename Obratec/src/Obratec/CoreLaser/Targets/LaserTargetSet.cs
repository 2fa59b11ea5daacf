using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Targets
{
	/// <summary>
	/// The targets of one laser. Changes made between BeginUpdate and EndUpdate are reported
	/// once, at the last EndUpdate.
	/// </summary>
	[Serializable]
	public class LaserTargetSet : BindingList
	{
		int		updateCount;
		bool	changed;

		public LaserTargetSet() : base()
		{
		}

		public new ILaserTarget this[int index]
		{
			get { return base[index] as ILaserTarget; }
		}

		public void BeginUpdate()
		{
			updateCount++;
		}

		public void EndUpdate()
		{
			if (updateCount > 0 && --updateCount == 0 && changed)
			{
				changed = false;
				RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
			}
		}

		protected override void RaiseListChangedEvent(EventArgs arguments)
		{
			if (updateCount > 0)
			{
				changed = true;
				return;
			}
			base.RaiseListChangedEvent(arguments);
		}
	}

	/// <summary>
	/// Targets that are located again from time to time to see whether the laser moved. A target
	/// drifted when the beam, pointed where the target was last found, misses it by more than
	/// AllowedTargetDrift (feet).
	/// </summary>
	[Serializable]
	public class DriftTargetSet : LaserTargetSet
	{
		double allowedTargetDrift = 0.0025;

		public event DriftedEventHandler TargetDrifted;

		public double AllowedTargetDrift
		{
			get { return allowedTargetDrift; }
			set { allowedTargetDrift = value; }
		}

		/// <summary>
		/// Locates every target once. Returns false when one drifted (TargetDrifted is raised
		/// with them) or could not be found.
		/// </summary>
		public bool DriftCheck()
		{
			ArrayList drifted = new ArrayList();
			foreach (ILaserTarget target in this)
			{
				if (target.GalvoLocation == null)
					continue;
				Coord2D expected = new Coord2D(target.GalvoLocation);
				try
				{
					target.Locate();
				}
				catch (Exception)
				{
					drifted.Add(target);
					continue;
				}
				double counts = (new Coord2D(target.GalvoLocation) - expected).Magnitude;
				double gain = target.Laser.Parameters["Galvo Gain Y"].Value;
				ParallelProjectorTarget located = target as ParallelProjectorTarget;
				double range = located != null ? located.Locator.Search.ProjectingDistance : 10.0;
				// Counts to milliradians to feet at the target's range.
				if (counts / gain / 1000.0 * range > allowedTargetDrift)
					drifted.Add(target);
			}
			if (drifted.Count > 0 && TargetDrifted != null)
				TargetDrifted(this, new DriftedEventArgs(drifted.ToArray(typeof(ILaserTarget)) as ILaserTarget[]));
			return drifted.Count == 0;
		}
	}
}
