using System;
using System.Collections;
using Obratec.Resources;


namespace Obratec.License
{
	/// <summary>
	/// Supplies licences from one source; Changes lists the pending differences raised through
	/// Changed.
	/// </summary>
	public interface ILicenseHandler : IDisposable
	{
		event LicensesChangedEventHandler Changed;
		/// <summary>
		/// Write-only, so the password cannot be read back through this interface.
		/// </summary>
		string Password { set; }
		string Name { get; }
		ArrayList Available { get; set; }
		ArrayList Changes { get; }
		string[] SourceAddresses { get; }
	}

	/// <summary>
	/// Add and Remove mark pending changes; Available and Invalid describe current state.
	/// </summary>
	public enum LicenseStatus
	{
		Add,Remove,Available, Invalid
	}

	#region Class LicenseResource
	/// <summary>
	/// A shareable licence that is leased through LicenseManager; MaxUsers caps concurrent users.
	/// </summary>
	public class LicenseResource : Resource
	{
		public override bool AllowSharing
		{
			get
			{
				return (true);
			}
		}

		public int UserCount
		{
			get
			{
				return (int)0;
			}
		}

		public int MaxUsers
		{
			get
			{
				return (int)0;
			}
		}

		/// <summary>
		/// The setter ignores its value and the getter always reports expired.
		/// </summary>
		public bool Expired
		{
			get
			{
				return (bool)true;
			}
			set
			{
			}
		}

		public void Dispose()
		{
		}
	}
	#endregion Class License
}
