using System;
using System.Threading;

namespace Obratec.Application.LaserEdge.LaserMount
{
	public partial class AutomaticLaserCursor
	{
		private Timer _timer;

		//---------------------------------------------------------------------
		/// <summary>
		/// Shows the cursor for TimeOut seconds; then it is taken down and Dropped is raised.
		/// </summary>
		//---------------------------------------------------------------------
		private void StartTimer()
		{
			Displaying = true;
			if (_timer != null)
				_timer.Dispose();
			_timer = new Timer(new TimerCallback(TimerElapsed), null, _timeout * 1000, Timeout.Infinite);
		}

		private void TimerElapsed(object state)
		{
			Displaying = false;
			if (Dropped != null)
				Dropped(this, EventArgs.Empty);
		}
	}
}
