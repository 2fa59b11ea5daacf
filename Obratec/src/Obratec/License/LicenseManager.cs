using System;
using Obratec.Core;
using Obratec.Error;
using Obratec.Repository.XmlRepository;
using Obratec.Presenter.ApplicationController;
using Obratec.DataBinding;
using Obratec.Resources;

namespace Obratec.License
{
	/// <summary>
	/// This class manages Licensing
	/// </summary>
	public class LicenseManager : ResourceManager
	{
		private static LicenseManager current;
		private ILicenseHandler handler;
		private System.Collections.Hashtable leased = new System.Collections.Hashtable();

		/// <summary>
		/// Offers the licences the handler finds, as they come and go.
		/// </summary>
		public LicenseManager(ILicenseHandler handler)
		{
			this.handler = handler;
			handler.Changed += new LicensesChangedEventHandler(OnLicensesChanged);
			OnLicensesChanged(handler, EventArgs.Empty);
			current = this;
		}

		/// <summary>
		/// The licence manager that licensed components are checked against: the last one made.
		/// </summary>
		public static LicenseManager Current
		{
			get { return current; }
		}

		#region Resource Events
		/// <summary>
		/// Brings the offered licences in line with what the handler has available.
		/// </summary>
		private void OnLicensesChanged(object sender, EventArgs e)
		{
			System.Collections.ArrayList available = handler.Available;
			foreach (string name in Resources.Available)
			{
				if (!available.Contains(name))
					RemoveResource(name);
			}
			foreach (string name in available)
				AddResource(name);
		}
		#endregion

		/// <summary>
		/// Returns null, so base code must handle a missing configuration.
		/// </summary>
		protected override ConfigMessage ReadConfig()
		{
			return (ConfigMessage) null;
		}

		/// <summary>
		/// An expired licence is no longer leased.
		/// </summary>
		private void Resource_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			LicenseResource resource = (LicenseResource)sender;
			if (propertyPath == "Expired" && resource.Expired)
				leased.Remove(resource.Name);
		}
		#region Abstract

		protected override IResource CreateResource(string name)
		{
			LicenseResource resource = new LicenseResource(name);
			resource.PropertyChanged += new ChangedEventHandler(Resource_PropertyChanged);
			leased[name] = resource;
			return resource;
		}
		#endregion

		private void AddResource(string name)
		{
			Resources.Add(name);
		}

		/// <summary>
		/// The licence is no longer offered, and a lease of it expires.
		/// </summary>
		private void RemoveResource(string name)
		{
			Resources.Remove(name);
			LicenseResource resource = leased[name] as LicenseResource;
			if (resource != null)
				resource.Expired = true;
		}

		/// <summary>
		/// The licence of that name, or null when none is available.
		/// </summary>
		public Resource Lease(string resourceName)
		{
			return base.Lease(resourceName) as Resource;
		}
	}
}
