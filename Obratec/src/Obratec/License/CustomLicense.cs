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
		/// Gives the new context the licence property, whose sink checks the licence on each call.
		/// A refused call sets the object's LicenseLost property, where it has one.
		/// </summary>
		public override void GetPropertiesForNewContext(System.Runtime.Remoting.Activation.IConstructionCallMessage msg)
		{
			msg.ContextProperties.Add(new LicenseProperty("LicenseLost"));
		}

    /// <summary>
    /// Only a context that has the licence property will do, so a licensed object gets a new one.
    /// </summary>
    public override bool IsContextOK(System.Runtime.Remoting.Contexts.Context ctx, System.Runtime.Remoting.Activation.IConstructionCallMessage msg )
    {
      return ctx.GetProperty(Name) != null;
    }
	}
	#endregion

	#region LicenseHaspKey
	/// <summary>
	/// A dongle key holding licences: its memory lists one licence name per line.
	/// </summary>
	public class LicenseHaspKey : HaspKey
	{
		private ArrayList licenses = new ArrayList();

		public LicenseHaspKey(int keyId, string password) : base(keyId, password)
		{
		}

		/// <summary>
		/// Keys are equal when they are the same dongle.
		/// </summary>
		public override bool Equals(object k)
		{
			LicenseHaspKey key = k as LicenseHaspKey;
			return key != null && key.KeyId == KeyId;
		}

		public static bool Equals(LicenseHaspKey l, LicenseHaspKey r)
		{
			return (object)l == null ? (object)r == null : l.Equals(r);
		}

		public override int GetHashCode()
		{
			return KeyId;
		}

		/// <summary>
		/// Store and load the licence list held on the dongle key.
		/// </summary>
		public void StoreLicenses()
		{
			Write(System.Text.Encoding.UTF8.GetBytes(String.Join("\n", (string[])licenses.ToArray(typeof(string)))));
		}

		public void LoadLicenses()
		{
			licenses = new ArrayList();
			foreach (string line in System.Text.Encoding.UTF8.GetString(Read()).Split('\n'))
			{
				if (line.Trim().Length > 0)
					licenses.Add(line.Trim());
			}
		}

		public ArrayList Licenses
		{
			get
			{
				return licenses;
			}
			set
			{
				licenses = value;
			}
		}
	}
	#endregion
}
