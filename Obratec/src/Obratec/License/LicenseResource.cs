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
		private int userCount = 1;
		private bool expired;

		public LicenseResource(string name) : base(name)
		{
		}

		public override bool AllowSharing
		{
			get
			{
				return (!expired);
			}
		}

		/// <summary>
		/// Each user that shares the licence adds one.
		/// </summary>
		public override IResource ShareResource()
		{
			IResource resource = base.ShareResource();
			userCount++;
			return resource;
		}

		public int UserCount
		{
			get
			{
				return userCount;
			}
		}

		public int MaxUsers
		{
			get
			{
				return int.MaxValue;
			}
		}

		/// <summary>
		/// True once the licence is gone from its source.
		/// </summary>
		public bool Expired
		{
			get
			{
				return expired;
			}
			set
			{
				expired = value;
				NotifyPropertyChanged("Expired");
			}
		}

		/// <summary>
		/// One user gives the licence back; the last one returns it to the manager.
		/// </summary>
		public override void Dispose()
		{
			if (--userCount <= 0)
				base.Dispose();
		}
	}
	#endregion Class License
}
