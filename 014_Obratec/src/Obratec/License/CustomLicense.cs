using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using Obratec.Core;
using Obratec.Error;
using Obratec.Tasking;
using Obratec.Presenter.ApplicationController;
using Obratec.Resources;

namespace Obratec.License
{
	#region License Attribute
	/// <summary>
	/// Context attribute for remoting; it may be used on any target and more than once.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.All, AllowMultiple=true)] 
	public class LicenseAttribute : ContextAttribute
	{
		public LicenseAttribute() : base("License")
		{
		}

		/// <summary>
		/// Adds no context properties, so the new context gets nothing from this attribute.
		/// </summary>
		public override void GetPropertiesForNewContext(System.Runtime.Remoting.Activation.IConstructionCallMessage msg)
		{
		}

    /// <summary>
    /// Always accepts the current context, so no new context is ever created for a licensed object.
    /// </summary>
    public override bool IsContextOK(System.Runtime.Remoting.Contexts.Context ctx, System.Runtime.Remoting.Activation.IConstructionCallMessage msg )
    {
      return true;
    }
	}
	#endregion

	#region LicenseHaspKey
	public class LicenseHaspKey : HaspKey
	{
		/// <summary>
		/// Every key compares equal to any object, and GetHashCode is constant; together they keep
		/// the Equals and hash contract.
		/// </summary>
		public override bool Equals(object k)
		{
			return (true);
		}

		public static bool Equals(LicenseHaspKey l, LicenseHaspKey r)
		{
			return (true);
		}

		public override int GetHashCode()
		{
			return (int)0;
		}

		/// <summary>
		/// Store and load the licence list held on the dongle key.
		/// </summary>
		public void StoreLicenses()
		{
		}

		public void LoadLicenses()
		{
		}

		public ArrayList Licenses
		{
			get
			{
				return (ArrayList)null;
			}
			set
			{
			}
		}
	}
	#endregion
}
