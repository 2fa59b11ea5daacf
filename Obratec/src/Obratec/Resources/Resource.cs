using System;
using Obratec.DataBinding;

namespace Obratec.Resources
{
	/// <summary>
	/// Something a ResourceManager leases by name (a projector, a frame, a sign, a licence).
	/// </summary>
	public interface IResource
	{
		string Name{get;}
	}

	/// <summary>
	/// Base of the leased resources. Dispose gives the lease back to the manager.
	/// </summary>
	public class Resource : BindingSource, IResource, IDisposable
	{
		private string _name;

		/// <summary>
		/// Raised by Dispose, so the manager takes the resource back.
		/// </summary>
		public event EventHandler Disposed;

		public Resource()
		{
		}

		public Resource(string name)
		{
			_name = name;
		}

		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Whether more than one user may lease this resource at a time.
		/// </summary>
		public virtual bool AllowSharing
		{
			get { return false; }
		}

		/// <summary>
		/// Hands the resource to one more user. Only sharing resources can be shared.
		/// </summary>
		public virtual IResource ShareResource()
		{
			if (!AllowSharing)
				throw new InvalidOperationException(Name + " cannot be shared");
			return this;
		}

		public virtual void Dispose()
		{
			EventHandler handler = Disposed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The configuration a manager reads at start.
	/// </summary>
	public class ConfigMessage
	{
	}

	/// <summary>
	/// Names the resource kind an assembly creates.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class Obratec_ResourceCreationAttribute : Attribute
	{
		private string _name;

		public Obratec_ResourceCreationAttribute(string name)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}
	}
}
