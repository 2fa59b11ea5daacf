using System;

namespace LedControls
{
	/// <summary>
	/// This class derives from System.EventArgs and contains
	/// the string value pertaining to this event. 
	/// </summary>
	[Serializable]
	public class ScanningEventArgs : EventArgs
	{
		/// <summary>
		/// The result has no setter, so the args cannot change after the event is raised.
		/// </summary>
		private bool myScanningResult;
		public ScanningEventArgs( bool result )
		{
			myScanningResult = result;
		}

		// accessor method
		public bool Found
		{
			get{ return myScanningResult; }
		}
	}
}
