using System;
using System.Collections;
using Obratec.DataBinding;

namespace Obratec.Resources
{
	/// <summary>
	/// The names of the resources a manager can lease. Available changes raise "Available".
	/// </summary>
	public class ResourceCollection : BindingSource
	{
		private ArrayList _names = new ArrayList();

		public string[] Available
		{
			get
			{
				lock (_names)
				{
					return (string[]) _names.ToArray(typeof(string));
				}
			}
		}

		public bool Contains(string name)
		{
			lock (_names)
			{
				return _names.Contains(name);
			}
		}

		public void Add(string name)
		{
			lock (_names)
			{
				if (_names.Contains(name))
					return;
				_names.Add(name);
			}
			NotifyPropertyChanged("Available");
		}

		public void Remove(string name)
		{
			lock (_names)
			{
				if (!_names.Contains(name))
					return;
				_names.Remove(name);
			}
			NotifyPropertyChanged("Available");
		}
	}

	/// <summary>
	/// Leases resources by name. Names become available through Resources (which raises
	/// "Resources.Available" here); Lease creates the resource through CreateResource, or shares
	/// the one already leased when it allows sharing. A disposed resource is taken back.
	/// </summary>
	public abstract class ResourceManager : BindingSource, IDisposable
	{
		private ResourceCollection _resources = new ResourceCollection();
		private Hashtable _leased = new Hashtable();
		private ArrayList _multicastConnections = new ArrayList();

		protected ResourceManager()
		{
			AttachChildProperty("Resources");
		}

		public ResourceCollection Resources
		{
			get { return _resources; }
		}

		/// <summary>
		/// The connections on which resources announce themselves.
		/// </summary>
		public IList MulticastConnections
		{
			get { return _multicastConnections; }
		}

		/// <summary>
		/// The resource of that name, or null when no such resource is available or it is leased
		/// and cannot be shared.
		/// </summary>
		public virtual object Lease(string name)
		{
			lock (_leased)
			{
				if (name == null || !_resources.Contains(name))
					return null;
				Resource leased = _leased[name] as Resource;
				if (leased != null)
					return leased.AllowSharing ? leased.ShareResource() : null;
				IResource resource = CreateResource(name);
				leased = resource as Resource;
				if (leased != null)
				{
					_leased[name] = leased;
					leased.Disposed += new EventHandler(Resource_Disposed);
				}
				return resource;
			}
		}

		private void Resource_Disposed(object sender, EventArgs e)
		{
			Resource resource = (Resource) sender;
			lock (_leased)
			{
				if (resource.Name != null && _leased[resource.Name] == resource)
					_leased.Remove(resource.Name);
			}
			resource.Disposed -= new EventHandler(Resource_Disposed);
		}

		protected abstract IResource CreateResource(string name);

		protected virtual ConfigMessage ReadConfig()
		{
			return null;
		}

		public virtual void Dispose()
		{
			foreach (object connection in _multicastConnections)
			{
				if (connection is IDisposable)
					((IDisposable) connection).Dispose();
			}
			_multicastConnections.Clear();
			DetachChildProperty("Resources");
		}
	}
}
