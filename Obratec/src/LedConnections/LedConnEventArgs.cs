namespace LedConnections
{
	/// <summary>
	/// Resume the event information received for a LedConnection object
	/// </summary>
	public class LedConnEventArgs
	{
		/// <summary>
		/// This class does not derive from EventArgs, so it cannot be passed where an EventArgs is
		/// expected.
		/// </summary>
		private string _eventType;

		public LedConnEventArgs( string eventType )
		{
			_eventType = eventType;
		}

		/// <summary>
		/// "Connected", "Disconnected", "Lost" or "Recovered".
		/// </summary>
		public string EventType
		{
			get { return _eventType; }
		}
	}
}
