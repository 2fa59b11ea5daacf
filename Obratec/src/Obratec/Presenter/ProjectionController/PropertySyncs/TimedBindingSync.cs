using Obratec.DataBinding;

namespace Obratec.Presenter.ProjectionController.PropertySyncs
{
	/// <summary>
	/// Sync that copies the source's value to the sink every Interval milliseconds (0 = not at
	/// all), for values that change without notice.
	/// </summary>
	public class TimedBindingSync : BindingSync
	{
		private int _interval;
		private System.Threading.Timer _timer;

		public int Interval
		{
			set
			{
				_interval = value;
				if (_timer == null)
					_timer = new System.Threading.Timer(new System.Threading.TimerCallback(Updater));
				_timer.Change(value > 0 ? value : System.Threading.Timeout.Infinite, value > 0 ? value : System.Threading.Timeout.Infinite);
			}
			get{ return _interval;}
		}

		private void Updater(object state)
		{
			Synchronize(true);
		}

    protected override bool SinkToSource()
    {
      SourceValue = SinkValue;
      return true;
    }

    protected override bool SourceToSink()
    {
      SinkValue = SourceValue;
      return true;
    }

		/// <summary>
		/// Releases the periodic updater together with the base sync.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_timer != null)
				_timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
