using LedConnections;

namespace LedControls
{
	/// <summary>
	/// To display a specific time on a LED line
	/// </summary>
	public class LedTime : LedField
	{
		#region FIELDS

		private int hour;
		private int minutes;
		private LedTimeFormat format;

		#endregion

		public LedTime()
		{
		}

		#region PROPERTIES

		/// <summary>
		/// To set the hour of display
		/// </summary>
		public int Hour
		{
			// Hour and Minutes are plain ints, and no range is enforced in this class.
			get { return hour; }
			set
			{
				hour = value;
				NotifyPropertyChanged("Hour");
			}
		}
		/// <summary>
		/// To set the display minutes
		/// </summary>
		public int Minutes
		{
			get { return minutes; }
			set
			{
				minutes = value;
				NotifyPropertyChanged("Minutes");
			}
		}
		/// <summary>
		/// If you want to show the clock in 24 hrs or 12 hrs
		/// </summary>
		public LedTimeFormat Format
		{
			get { return format; }
			set
			{
				format = value;
				NotifyPropertyChanged("Format");
			}
		}
		#endregion
	}
}
