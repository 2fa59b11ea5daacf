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
		/// A literal 0 converts implicitly to any enum type, so this yields LedTones' zero value.
		/// </summary>
		public LedTones Tone
		{
			get { return 0; }
			set { }
		}
		
		/// <summary>
		/// To set the frequcenty of the beep
		/// </summary>
		public int Frecuency
		{
			get { return 0; }
			set { }
		}
		/// <summary>
		/// To set the duration of the sound
		/// </summary>
		public int Duration
		{
			get { return 0; }
			set { }
		}
		/// <summary>
		/// To set the repetition that you want for the H.beep warning
		/// </summary>
		public int Repetitions
		{
			get { return 0; }
			set { }
		}
		#endregion
	}
}
