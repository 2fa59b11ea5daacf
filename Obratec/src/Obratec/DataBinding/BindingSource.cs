using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Obratec.Logging;

namespace Obratec.DataBinding
{
	/// <summary>
	/// Base of the bindable objects: raises PropertyChanged with the path of what changed, reads
	/// and writes properties by dotted path, and forwards the changes of attached child properties
	/// as "Child.Path".
	/// </summary>
	[Serializable]
	public class BindingSource : IBindingSource
	{
		[NonSerialized]
		private ChangedEventHandler _propertyChanged;
		[NonSerialized]
		private Hashtable _childProperties;
		private bool _locked;

		public BindingSource()
		{
		}

		public event ChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		/// <summary>
		/// While locked, setters that call AssertIsNotLocked refuse to change the object.
		/// </summary>
		[Browsable(false)]
		public virtual bool Locked
		{
			get { return _locked; }
			set { _locked = value; }
		}

		public object this[string propertyPath]
		{
			get { return this[propertyPath, null]; }
			set { this[propertyPath, null] = value; }
		}

		/// <summary>
		/// Reads or writes the member at the dotted path; index holds the index parameters of its
		/// last part.
		/// </summary>
		public virtual object this[string propertyPath, object[] index]
		{
			get
			{
				object owner;
				string name;
				if (!Resolve(propertyPath, out owner, out name))
					return ((IBindingSource) owner)[name, index];
				return GetMember(owner, name, index);
			}
			set
			{
				object owner;
				string name;
				if (!Resolve(propertyPath, out owner, out name))
					((IBindingSource) owner)[name, index] = value;
				else
					SetMember(owner, name, index, value);
			}
		}

		/// <summary>
		/// Walks the path to the object holding its last part. Returns false when an inner binding
		/// source takes over the rest of the path (owner, name = that source and the rest).
		/// </summary>
		private bool Resolve(string propertyPath, out object owner, out string name)
		{
			owner = this;
			name = propertyPath;
			int dot = propertyPath.IndexOf('.');
			while (dot >= 0)
			{
				owner = GetMember(owner, name.Substring(0, dot), null);
				name = name.Substring(dot + 1);
				if (owner == null)
					throw new ArgumentException("No object at " + propertyPath, "propertyPath");
				if (owner is IBindingSource)
					return false;
				dot = name.IndexOf('.');
			}
			return true;
		}

		private static object GetMember(object owner, string name, object[] index)
		{
			PropertyInfo property = FindProperty(owner.GetType(), name, index);
			if (property != null)
				return property.GetValue(owner, index);
			FieldInfo field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (field != null)
				return field.GetValue(owner);
			throw new ArgumentException(owner.GetType().Name + " has no member " + name, "propertyPath");
		}

		private static void SetMember(object owner, string name, object[] index, object value)
		{
			PropertyInfo property = FindProperty(owner.GetType(), name, index);
			if (property != null)
			{
				property.SetValue(owner, value, index);
				return;
			}
			FieldInfo field = owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (field == null)
				throw new ArgumentException(owner.GetType().Name + " has no member " + name, "propertyPath");
			field.SetValue(owner, value);
		}

		/// <summary>
		/// The most derived public property of that name taking as many index parameters as given.
		/// </summary>
		private static PropertyInfo FindProperty(Type type, string name, object[] index)
		{
			int count = index == null ? 0 : index.Length;
			for (; type != null; type = type.BaseType)
			{
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (property.Name == name && property.GetIndexParameters().Length == count)
						return property;
				}
			}
			return null;
		}

		#region Change notification
		/// <summary>
		/// Calls each handler in turn; a handler that throws goes to OnHandlerException and the
		/// others are still called.
		/// </summary>
		protected virtual void RaiseChangedEvent(string propertyPath, EventArgs arguments)
		{
			ChangedEventHandler handlers = _propertyChanged;
			if (handlers == null)
				return;
			foreach (ChangedEventHandler handler in handlers.GetInvocationList())
			{
				try
				{
					handler(this, propertyPath, arguments);
				}
				catch (Exception exception)
				{
					OnHandlerException(handler, exception);
				}
			}
		}

		/// <summary>
		/// Logs the exception of a change handler.
		/// </summary>
		protected virtual void OnHandlerException(ChangedEventHandler handler, Exception exception)
		{
			new Log(GetType().ToString()).Error("Change handler " + handler.Method.Name + " failed", exception);
		}

		protected void NotifyPropertyChanged(string propertyPath)
		{
			RaiseChangedEvent(propertyPath, EventArgs.Empty);
		}

		protected void NotifySubscribers(string propertyPath, EventArgs arguments)
		{
			RaiseChangedEvent(propertyPath, arguments);
		}

		/// <summary>
		/// Throws when the object is locked.
		/// </summary>
		protected void AssertIsNotLocked()
		{
			if (Locked)
				throw new InvalidOperationException(GetType().Name + " is locked");
		}
		#endregion

		#region Child properties
		/// <summary>
		/// Forwards the changes of the binding source held by the named property as "name.path".
		/// </summary>
		protected void AttachChildProperty(string name)
		{
			IBindingSource child = GetMember(this, name, null) as IBindingSource;
			if (child == null)
				return;
			if (_childProperties == null)
				_childProperties = new Hashtable();
			_childProperties[child] = name;
			child.PropertyChanged += new ChangedEventHandler(Subproperty_PropertyChanged);
			IBindingList list = child as IBindingList;
			if (list != null)
				list.ListChanged += new ChangedEventHandler(Subproperty_PropertyChanged);
		}

		/// <summary>
		/// Stops forwarding the changes of the named property's current value.
		/// </summary>
		protected void DetachChildProperty(string name)
		{
			IBindingSource child = GetMember(this, name, null) as IBindingSource;
			if (child == null || _childProperties == null)
				return;
			_childProperties.Remove(child);
			child.PropertyChanged -= new ChangedEventHandler(Subproperty_PropertyChanged);
			IBindingList list = child as IBindingList;
			if (list != null)
				list.ListChanged -= new ChangedEventHandler(Subproperty_PropertyChanged);
		}

		/// <summary>
		/// Re-raises a change of an attached child property under the child's name.
		/// </summary>
		protected virtual void Subproperty_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			string name = _childProperties == null ? null : _childProperties[sender] as string;
			if (name != null)
				RaiseChangedEvent(propertyPath == null || propertyPath.Length == 0 ? name : name + "." + propertyPath, arguments);
		}
		#endregion
	}
}
