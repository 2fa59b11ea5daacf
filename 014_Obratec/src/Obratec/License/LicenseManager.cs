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
		#region Resource Events
		private void OnLicensesChanged(object sender, EventArgs e)
		{
		}
		#endregion

		/// <summary>
		/// Returns null, so base code must handle a missing configuration.
		/// </summary>
		protected override ConfigMessage ReadConfig()
		{
			return (ConfigMessage) null;
		}

		private void Resource_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
		}
		#region Abstract

		protected override IResource CreateResource(string name)
		{
			return (IResource)null;
		}
		#endregion

		private void AddResource(string name)
		{
			return;
		}

		private void RemoveResource(string name)
		{
			return;
		}

		/// <summary>
		/// Returns null for every name; callers must check before use.
		/// </summary>
		public Resource Lease(string resourceName)
		{
			return (Resource)null;
		}
	}
}
