using System;

namespace LedControls
{
	/// <summary>
	/// This class derives from System.EventArgs and contains
	/// the string value pertaining to this event. 
	/// </summary>
	[Serializable]
	public class ConnectEventArgs : EventArgs
	{
		/// <summary>
		/// The value is typed as object, so receivers must cast it to whatever type the raiser
		/// passed.
		/// </summary>
		private object _value;
		public ConnectEventArgs( object value )
		{
			_value = value;
		}

		// accessor method
		public object Value
		{
			get{ return _value; }
		}
	}

	/// <summary>
	/// Event arguments for property requests
	/// </summary>
	[Serializable]
	public class GetPropEventArg : EventArgs
	{
		/// <summary>
		/// GetPropEventArg carries no data; the event itself is the request.
		/// </summary>
		public GetPropEventArg()
		{
		}
	}
}
