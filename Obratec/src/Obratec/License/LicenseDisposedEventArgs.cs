using System;

namespace Obratec.License
{
	/// <summary>
	/// Summary description for LicenseDisposedEventArgs.
	/// </summary>
	[Serializable()]
	public class LicenseDisposedEventArgs : EventArgs
	{
		public LicenseDisposedEventArgs()
		{
		}		
	}
}
