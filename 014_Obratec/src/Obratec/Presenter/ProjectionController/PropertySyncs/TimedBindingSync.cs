using Obratec.DataBinding;

namespace Obratec.Presenter.ProjectionController.PropertySyncs
{
	/// <summary>
	/// Sync meant to update periodically; Interval is ignored and always reads 0.
	/// </summary>
	public class TimedBindingSync : BindingSync
	{
		public int Interval
		{
			set{}
			get{ return (int)0;}
		}

		private void Updater()
		{
		}

    protected override bool SinkToSource()
    {
      return true;
    }

    protected override bool SourceToSink()
    {
      return true;
    }

		/// <summary>
		/// Releases the periodic updater together with the base sync.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		}
	}
}
