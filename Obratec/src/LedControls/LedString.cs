using System.Drawing;
using System.Threading;

using Obratec.Xml;


using LedConnections;

namespace LedControls
{
	/// <summary>
	/// LED text (Header to write  as the LED Display buffer)
	/// </summary>
	public class LedString : LedField 
	{
		#region FIELDS

		private string myText;
        /// <summary>
        /// The mutex is protected, so subclasses must use this same instance to stay serialized
        /// with this class.
        /// </summary>
        protected Mutex _syncMutex; // void reading/writing the same memory from different threads

		#endregion

		#region PROPERTIES

		public LedString( string text )
		{
			_syncMutex = new Mutex();
			myText = text;
		}

		/// <summary>
		/// Text
		/// </summary>
		public string Text
		{
			get { return myText; }
			set
			{
				_syncMutex.WaitOne();
				try
				{
					myText = value;
				}
				finally
				{
					_syncMutex.ReleaseMutex();
				}
				NotifyPropertyChanged("Text");
			}
		}
		/// <summary>
		/// Character places the text takes on the sign: the length of the text, or more when a
		/// larger size is set to leave room for longer text.
		/// </summary>
		public override int Size
		{
			// Size overrides LedField.Size, so callers holding a LedField reference get this
			// version.
			get { return myText.Length > mySize ? myText.Length : mySize; }
			set { base.Size = value; }
		}
		#endregion
	}
}
