using LedConnections;
using Obratec.Logging;
using Obratec.Xml;


namespace LedControls
{
	/// <summary>
	/// Class for the H.beep messages
	/// </summary>
	public class LedSpeakerTone : LedField
	{
		#region FIELDS

		private LedTones tone;
		private int frecuency;
		private int duration;
		private int repetitions;

		#endregion

		public LedSpeakerTone()
		{
		}

		#region PROPERTIES

		/// <summary>
		/// Kind of sound; Frecuency, Duration and Repetitions shape a Programmable one.
		/// </summary>
		public LedTones Tone
		{
			get { return tone; }
			set
			{
				tone = value;
				NotifyPropertyChanged("Tone");
			}
		}
		
		/// <summary>
		/// To set the frequcenty of the beep
		/// </summary>
		public int Frecuency
		{
			get { return frecuency; }
			set
			{
				frecuency = value;
				NotifyPropertyChanged("Frecuency");
			}
		}
		/// <summary>
		/// To set the duration of the sound
		/// </summary>
		public int Duration
		{
			get { return duration; }
			set
			{
				duration = value;
				NotifyPropertyChanged("Duration");
			}
		}
		/// <summary>
		/// To set the repetition that you want for the H.beep warning
		/// </summary>
		public int Repetitions
		{
			get { return repetitions; }
			set
			{
				repetitions = value;
				NotifyPropertyChanged("Repetitions");
			}
		}
		#endregion
	}
}
