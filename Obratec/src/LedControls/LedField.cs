using Obratec.DataBinding;

using LedConnections;
using Obratec.Logging;

namespace LedControls
{
	/// <summary>
	/// Extra util information for the LEDS
	/// </summary>
	public abstract class LedField : BindingSource
	{
		/// <summary>
		/// LedField is abstract with a protected constructor, so only subclasses such as LedString,
		/// LedTime and LedSpeakerTone can create one.
		/// </summary>
		protected LedField()
		{
			myVisible = true;
		}

		#region FIELDS

		/// <summary>
		/// These fields are protected, so subclasses can read and write them directly and bypass
		/// the virtual properties.
		/// </summary>
		protected LedColor myColor;
		protected int mySize;
		protected bool myVisible;

		#endregion

		#region PROPERTIES
		/// <summary>
		/// Size of the text
		/// </summary>
		public virtual int Size
		{
			get{ return mySize; }
			set
			{
				mySize = value;
				NotifyPropertyChanged("Size");
			}
		}
		/// <summary>
		/// Color for the LEDS
		/// </summary>
		public virtual LedColor Color
		{
			get{ return myColor; }
			set
			{
				myColor = value;
				NotifyPropertyChanged("Color");
			}
		}
		/// <summary>
		/// allows to hide / Show the Line information
		/// </summary>
		public virtual bool Visible
		{
			get{ return myVisible; }
			set
			{
				myVisible = value;
				NotifyPropertyChanged("Visible");
			}
		}
		#endregion
	}
}
