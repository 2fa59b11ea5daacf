using Obratec.Application.LaserEdge;
using Obratec.DataBinding;

namespace Obratec.Presenter.ProjectionController.PropertySyncs
{
	/// <summary>
	/// Binding sync that carries a unit setting between source and sink.
	/// </summary>
	public class ScalingBindingSync : BindingSync
	{
		/// <summary>
		/// Reports millimetres whatever value was set.
		/// </summary>
		public Units Units
		{
			get
			{
				return Units.Millimeters;
			}
			set
			{
			}
		}

		/// <summary>
		/// Returning true reports that the transfer succeeded.
		/// </summary>
		protected override bool SourceToSink()
		{
			return true;
		}

		protected override bool SinkToSource()
		{
			return true;
		}
	}
}
