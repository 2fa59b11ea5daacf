using System;
using System.Reflection;
using Obratec.Logging;
using Obratec.DataBinding;

namespace Obratec.Repository.XmlRepository
{
	/// <summary>
	/// Summary description for PersistentElement.
	/// </summary>
	public class PersistentElement: MarshalByRefObject, IBindingMember
	{
		#region Instance Variables
		// reflection info
		private PropertyInfo _propertyInfo = null;
		/// <summary>
		/// Either this field or the property info is used, depending on whether the member is a
		/// field or a property.
		/// </summary>
		private FieldInfo _fieldInfo = null;
		/// <summary>
		/// Element name written in XML, which may differ from the member name.
		/// </summary>
		private string _nameInXml;
		private object _parent = null;
		/// <summary>
		/// Index arguments for indexed properties; empty for plain members.
		/// </summary>
		private object[] _parameters;

		private BindingEventSet _bindingEvents = null;

		/// <summary>
		/// Set during reading when the element appears in the XML; checked against the mandatory
		/// fields afterwards.
		/// </summary>
		protected bool found = false;
		/// <summary>
		/// Class revision in which the member was introduced; older files may lack it.
		/// </summary>
		protected int revision = 0;
		#endregion

		#region Construction
		/// <summary>
		/// Overload that takes the revision in which this member first appears.
		/// </summary>
		public PersistentElement(object parent,
					string name,
					string nameInXml, 
					int inRevision,
					params object[] indexParameters)
		{
			CreateThis(parent, name, nameInXml, indexParameters);
			revision = inRevision;
		}

		/// <summary>
		/// Overload without a revision, so revision stays at 0.
		/// </summary>
		public PersistentElement(object parent,
			string name,
			string nameInXml, 
			params object[] indexParameters)
		{
			CreateThis(parent, name, nameInXml, indexParameters);
		}
		#endregion

		#region Public Properties
		public object Parent
		{
			get
			{
				return _parent;
			}
		}

		public string Name
		{
			get
			{
				return _propertyInfo != null ? _propertyInfo.Name : _fieldInfo.Name;
			}
		}

		public string NameInXml
		{
			get
			{
				return _nameInXml;
			}
		}

		public Type Type
		{
			get
			{
				return _propertyInfo != null ? _propertyInfo.PropertyType : _fieldInfo.FieldType;
			}
		}

		public object[] CustomAttributes
		{
			get
			{
				return _propertyInfo != null ? _propertyInfo.GetCustomAttributes(true) : _fieldInfo.GetCustomAttributes(true);
			}
		}

		/// <summary>
		/// Accesor to the found value
		/// </summary>
		public bool Found
		{
			get
			{
				return found;
			}
			set
			{
				found = value;
			}
		}

		/// <summary>
		/// Accessor to the revision number at which this parameter
		/// was introduced to the class.
		/// </summary>
		public int Revision
		{
			get
			{
				return revision;
			}
        }

        #endregion

        #region Construction
        /// <summary>
        /// Shared setup for both constructors: binds to the property (a dotted name reaches
        /// into sub-objects) or else the field of that name.
        /// </summary>
        protected void CreateThis(object parent, string name, string nameInXml, params object[] indexParameters)
        {
            _parameters = indexParameters == null ? new object[0] : indexParameters;
            _propertyInfo = GetProperty(ref parent, name, ref _parameters);
            if (_propertyInfo == null)
            {
                _fieldInfo = parent.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (_fieldInfo == null)
                    throw new ArgumentException(parent.GetType().Name + " has no member " + name, "name");
            }
            _parent = parent;
            _nameInXml = nameInXml == null ? name : nameInXml;
        }

        #endregion
        #region Binding Implementation
        /// <summary>
		/// Gets or sets the value of the associated field or property.
		/// </summary>
		/// <value>
		/// The <see cref="PropertyInfo"/>'s or <see cref="FieldInfo"/>'s value accessor.
		/// </value>
		public object Value
		{
			get
			{
				if (_propertyInfo != null)
					return _propertyInfo.GetValue(_parent, _parameters.Length == 0 ? null : _parameters);
				return _fieldInfo.GetValue(_parent);
			}
			set
			{
				if (_propertyInfo != null)
					_propertyInfo.SetValue(_parent, value, _parameters.Length == 0 ? null : _parameters);
				else
					_fieldInfo.SetValue(_parent, value);
			}
		}



		/// <summary>
		/// Gets a value indicating whether the property is readable.
		/// </summary>
		/// <value>
		/// True when the property is readable; otherwise false.
		/// </value>
		public bool CanRead
		{
			get
			{
				return _propertyInfo == null || _propertyInfo.CanRead;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property is writable.
		/// </summary>
		/// <value>
		/// True when the property is writable; otherwise false.
		/// </value>
		public bool CanWrite
		{
			get
			{
				return _propertyInfo != null ? _propertyInfo.CanWrite : !_fieldInfo.IsInitOnly;
			}
		}

		/// <summary>
		/// Gets the parameters, if any, that are passed in when executing the ValueAccessor.
		/// </summary>
		/// <value>
		/// Gets an array containing the index parameters.
		/// </value>
		public object[] IndexParameters
		{
			get
			{
				return _parameters;
			}
			set
			{
				_parameters = value == null ? new object[0] : value;
			}
		}

		/// <summary>
		/// Gets the signature of the argument list that should be passed into our
		/// get and set accessors.
		/// </summary>
		/// <value>
		/// Returns an array containing the parameters for the index accessors.
		/// </value>
		public ParameterInfo[] IndexParameterInfo
		{
			get
			{
				return _propertyInfo != null ? _propertyInfo.GetIndexParameters() : new ParameterInfo[0];
			}
		}
		#endregion

		/// <summary>
		/// returns the readable string representation of this object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return _nameInXml + "=" + Value;
		}

		#region Helper Methods
		/// <summary>
		/// Takes parent and parameters by ref so a nested path can move them to the object and
		/// indexer that are finally resolved.
		/// </summary>
		internal static PropertyInfo GetProperty(ref object parent, string propertyName, ref object[] parameters)
		{
			int dot = propertyName.IndexOf('.');
			while (dot >= 0)
			{
				object[] none = new object[0];
				parent = GetProperty(ref parent, propertyName.Substring(0, dot), ref none).GetValue(parent, null);
				propertyName = propertyName.Substring(dot + 1);
				dot = propertyName.IndexOf('.');
			}
			for (Type type = parent.GetType(); type != null; type = type.BaseType)
			{
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (property.Name == propertyName && property.GetIndexParameters().Length == parameters.Length)
						return property;
				}
			}
			return null;
		}

		/// <summary>
		/// Returning null gives this remoted object an infinite lease, so it is not collected while
		/// proxies still hold it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
        }
        #endregion

        public BindingEventSet Events
        {
            get
            {
                if (_bindingEvents == null)
                    _bindingEvents = new BindingEventSet();
                return _bindingEvents;
            }
        }
    }
}
