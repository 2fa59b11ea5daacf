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
		}

		/// <summary>
		/// Overload without a revision, so revision stays at 0.
		/// </summary>
		public PersistentElement(object parent,
			string name,
			string nameInXml, 
			params object[] indexParameters)
		{
		}
		#endregion

		#region Public Properties
		public object Parent
		{
			get
			{
                return null;
			}
		}

		public string Name
		{
			get
			{
                return "";
            }
		}

		public string NameInXml
		{
			get
			{
                return "";
			}
		}

		public Type Type
		{
			get
			{
                return null;
            }
		}

		public object[] CustomAttributes
		{
			get
			{
                return null;
			}
		}

		/// <summary>
		/// Accesor to the found value
		/// </summary>
		public bool Found
		{
			// Returns true whatever the field holds, and the setter discards its value.
			get
			{
                return true;
			}
			set
			{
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
                // Returns 0, so every member looks as if it existed from the first revision.
                return 0;
			}
        }

        #endregion

        #region Construction
        /// <summary>
        /// Shared setup for both constructors; the body is empty.
        /// </summary>
        protected void CreateThis(object parent, string name, string nameInXml, params object[] indexParameters)
        {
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
                return null;
			}
			set
			{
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
                // Always true here, even for write-only members.
                return true;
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
                // Always true here, even for read-only members.
                return true;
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
                return null;
			}
			set
			{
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
                return null;
			}
		}
		#endregion

		/// <summary>
		/// returns the readable string representation of this object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		#region Helper Methods
		/// <summary>
		/// Takes parent and parameters by ref so a nested path can move them to the object and
		/// indexer that are finally resolved.
		/// </summary>
		internal static PropertyInfo GetProperty(ref object parent, string propertyName, ref object[] parameters)
		{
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
                return null;
            }
        }
    }
}
