using Obratec.Application.LaserEdge;
using Obratec.DataBinding;

namespace Obratec.Presenter.ProjectionController.PropertySyncs
{
	/// <summary>
	/// Binding sync that carries a unit setting between source and sink.
	/// </summary>
	public class ScalingBindingSync : BindingSync
	{
		private Units _units = Units.Feet;

		/// <summary>
		/// The units of the model's lengths; the view takes them in feet.
		/// </summary>
		public Units Units
		{
			get
			{
				return _units;
			}
			set
			{
				_units = value;
			}
		}

		/// <summary>
		/// Carries a length from model units to feet; null is carried as it is.
		/// </summary>
		protected override bool SourceToSink()
		{
			object value = SourceValue;
			SinkValue = value == null ? null : (object)UnitConverter.ToFeet(System.Convert.ToDouble(value), _units);
			return true;
		}

		protected override bool SinkToSource()
		{
			object value = SinkValue;
			SourceValue = value == null ? null : (object)UnitConverter.FromFeet(System.Convert.ToDouble(value), _units);
			return true;
		}
	}
}
