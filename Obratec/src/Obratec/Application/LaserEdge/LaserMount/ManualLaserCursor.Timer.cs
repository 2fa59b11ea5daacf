using System;
using System.Threading;

namespace Obratec.Application.LaserEdge.LaserMount
{
	public partial class ManualLaserCursor
	{
		private Timer _timer;

		//---------------------------------------------------------------------
		/// <summary>
		/// Drops the cursor where it stands, kept within the galvo bounds: Dropped is raised on
		/// a timer thread, after Drop has returned.
		/// </summary>
		//---------------------------------------------------------------------
		private void StartTimer()
		{
			if (_timer != null)
				_timer.Dispose();
			_timer = new Timer(new TimerCallback(TimerElapsed), null, 0, Timeout.Infinite);
		}

		private void TimerElapsed(object state)
		{
			Location = KeepInBounds(Location);
			if (Dropped != null)
				Dropped(this, EventArgs.Empty);
		}
	}
}
