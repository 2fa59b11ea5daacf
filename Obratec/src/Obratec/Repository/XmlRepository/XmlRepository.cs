using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using Obratec.Store;
using Obratec.Logging;
using Obratec.Coordinates;

namespace Obratec.Repository.XmlRepository
{
	/// <summary>
	/// This class can read and write Xml titled with nodes as Class names
	/// and containing elements with name and value as attributes.
	/// </summary>
	public class XmlRepository
	{
		public XmlRepository()
		{
		}

		#region Constants
		/// <summary>
		/// Node name for an element
		/// </summary>
		public const string ElementName = "element";

		/// <summary>
		/// Attribute name for type in an element
		/// </summary>
		public const string TypeAttributeName = "type";

		/// <summary>
		/// Node name for Version element
		/// </summary>
		public const string VersionName = "Version";

		/// <summary>
		/// Node name for XmlVersion element
		/// </summary>
		public const string XmlVersionName = "XmlVersion";

		/// <summary>
		/// The XmlVersion this repository writes; files of a later one are refused.
		/// </summary>
		public const int CurrentXmlVersion = 1;

		/// <summary>
		/// Culture built from the empty name, the invariant culture, so numbers are written and
		/// read with '.' whatever the machine locale; false ignores user overrides.
		/// </summary>
		public static CultureInfo numberFormat = new CultureInfo("", false);
		#endregion 


		#region NumberFormat Property
		/// <summary>
		/// Property to set the number format that XmlRepository is using for
		/// Convert.ToDouble and Convert.ToSingle. This is important to Double-Precision
		/// coordinate systems and fractional values.
		/// </summary>
		public CultureInfo NumberFormat
		{
			get
			{
				return numberFormat;
			}
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Helper method to determine if an element is a complex element: one that is written
		/// as a node of its own rather than as a value.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		protected bool IsComplexNode(object o)
		{
			return o != null && !IsSimpleType(o.GetType());
		}
		/// <summary>
		/// Helper method to determine if an element is a complex element
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		protected bool IsNotEmptyComplexNode(object o)
		{
			if (!IsComplexNode(o))
				return false;
			if (o is IPersistentElements)
				return ((IPersistentElements)o).PersistentElements.Count > 0;
			return (o is IList && ((IList)o).Count > 0) || Members(o).Count > 0;
		}

		/// <summary>
		/// Checks that the reader stands on a start tag named inName (any name when inName is
		/// null) and resolves its type attribute; null when there is none.
		/// </summary>
		protected Type ReadStartElementAndType(XmlReader r, string inName)
		{
			r.MoveToContent();
			if (r.NodeType != XmlNodeType.Element || (inName != null && r.LocalName != inName))
				throw new XmlRepositoryException("Expected element " + inName + ", found " + r.Name);
			string typeName = r.GetAttribute(TypeAttributeName);
			return typeName == null ? null : ResolveType(typeName, null);
		}
		#endregion

		#region Database Read Methods

		/// <summary>
		/// Reads XML either from the contained xmlReader or from the contained
		/// file.
		///
		/// The nameInXML param is set to the name of the root element and assigned
		/// to the root element object.
		///
		/// The objToFill contains the optional object to fill.  When objToFill
		/// is set to null the function will return the object created.  The ref
		/// allows us to save the version numbers as set into the object, which
		/// can be retrieved later with GetXmlVersionNumbers.  This is
		/// different from Save(), where the Version and XmlVersion will come
		/// from the input object rather than from the Save parameters.
		///
		/// It's up to the calling routine to ensure that the created/passed in
		/// object is compatible with the abilities of the meta data file.
		/// </summary>
		public object CommonReadXml(string filename, string nameInXML, ref object objToFill, ArrayList elementObjectTypes)
		{
			using (XmlTextReader r = new XmlTextReader(filename))
			{
				return CommonReadXml(r, nameInXML, ref objToFill, elementObjectTypes);
			}
		}

		/// <summary>
		/// Read XML for export/import to/from a floppy.
		/// </summary>
		public object CommonReadXml(Stream s, string nameInXML, ref object objToFill, ArrayList elementObjectTypes)
		{
			return CommonReadXml(new XmlTextReader(s), nameInXML, ref objToFill, elementObjectTypes);
		}

		/// <summary>
		/// reads given xml from the XmlReader
		/// </summary>
		public object CommonReadXml(XmlReader r, string nameInXML, ref object objToFill, ArrayList elementObjectTypes)
		{
			Type type = ReadStartElementAndType(r, nameInXML);
			if (objToFill == null)
			{
				if (type == null)
					throw new XmlRepositoryException("No type given for " + r.Name);
				objToFill = Activator.CreateInstance(type, true);
			}
			ReadElements(r, objToFill, elementObjectTypes);
			return objToFill;
		}

		/// <summary>
		/// Reads a single root element and everything below it from the
		/// xmlReader.
		///
		/// objectConstructParams may be null if there aren't any parameters.
		/// </summary>
		public object CommonReadXml(XmlReader r, PersistentElement bindingElement, ArrayList elementObjectTypes)
		{
			object o = bindingElement.Value;
			CommonReadXml(r, bindingElement.NameInXml, ref o, elementObjectTypes);
			bindingElement.Value = o;
			bindingElement.Found = true;
			return o;
		}
        #endregion
        #region Conversion Methods

        /// <summary>
        /// Converts a string to a value of the desired type.  This is the reciprocal of ValueToString.
        /// </summary>
        public object StringToValue(string st, Type desiredType)
		{
			if (st == null)
				return null;
			if (desiredType == typeof(string))
				return st;
			if (desiredType.IsEnum)
				return Enum.Parse(desiredType, st);
			if (typeof(ICoord3D).IsAssignableFrom(desiredType) || typeof(ICoord2D).IsAssignableFrom(desiredType))
			{
				string[] parts = st.Split(',');
				if (parts.Length == 3)
					return new Coord3D(Convert.ToDouble(parts[0], numberFormat), Convert.ToDouble(parts[1], numberFormat), Convert.ToDouble(parts[2], numberFormat));
				return new Coord2D(Convert.ToDouble(parts[0], numberFormat), Convert.ToDouble(parts[1], numberFormat));
			}
			if (desiredType == typeof(Type))
				return ResolveType(st, null);
			return Convert.ChangeType(st, desiredType, numberFormat);
		}
        #endregion
		#region Database Write Routines

		/// <summary>
		/// Writes Xml either from the contained XmlWriter or to the contained
		/// file.
		/// </summary>
		public void CommonWriteXml(Stream s, string inName, object o)
		{
			XmlTextWriter w = new XmlTextWriter(s, System.Text.Encoding.UTF8);
			w.Formatting = Formatting.Indented;
			w.WriteStartDocument();
			CommonWriteXml(w, inName, o);
			w.WriteEndDocument();
			w.Flush();
		}

		/// <summary>
		/// Writes Xml to the file.
		/// </summary>
		public void CommonWriteXml(string filename, string inName, object o)
		{
			using (FileStream s = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				CommonWriteXml(s, inName, o);
			}
		}

        /// <summary>
        /// Helper functions to determine if an element is a complex element
        /// or has at least one complex element inside it.
        /// </summary>
        /// 
        /// <returns></returns>
        protected bool ContainsComplex(IPersistentElements o)
        {
            foreach (object value in o.PersistentElements.Values)
            {
                if (IsComplexNode(value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Helper routine to determine if all mandatory fields in the fields/methods hashtable
        /// were found: the PersistentElements introduced up to classRevision.
        /// </summary>
        public bool AllMandatoryFieldsFound(Hashtable ht, int classRevision, int foundCount)
        {
            int mandatory = 0;
            int found = 0;
            foreach (PersistentElement pe in ht.Values)
            {
                if (pe.Revision <= classRevision)
                {
                    mandatory++;
                    if (pe.Found)
                        found++;
                }
            }
            return found == mandatory && foundCount >= mandatory;
        }

        /// <summary>
		/// Writes Xml to the XmlWriter.
		/// </summary>
		public void CommonWriteXml(XmlWriter w, string inName, object o)
		{
			w.WriteStartElement(inName);
			w.WriteAttributeString(TypeAttributeName, TypeName(o.GetType()));
			WriteElements(w, o);
			w.WriteEndElement();
		}

		/// <summary>
		/// Writes one member as an element carrying name and value attributes.
		/// </summary>
		private void WritePersistantElement(XmlWriter w, PersistentElement pe)
		{
			WriteValue(w, pe.NameInXml, pe.Value, pe.Type);
		}
		/// <summary>
		/// Writes the Version and XmlVersion nodes, then the items of a list, then each member
		/// (the IPersistentElements in ElementOrder first, or the public read/write properties).
		/// </summary>
		public void WriteElements(XmlWriter w, object o)
		{
			if (o is IPersistentVersion)
				w.WriteElementString(VersionName, ((IPersistentVersion)o).Version.ToString(numberFormat));
			w.WriteElementString(XmlVersionName, CurrentXmlVersion.ToString(numberFormat));
			IPersistentElements persistent = o as IPersistentElements;
			if (persistent != null)
			{
				Hashtable ht = persistent.PersistentElements;
				ArrayList keys = new ArrayList();
				if (persistent.ElementOrder != null)
				{
					foreach (string key in persistent.ElementOrder)
					{
						if (ht.ContainsKey(key))
							keys.Add(key);
					}
				}
				ArrayList rest = new ArrayList();
				foreach (string key in ht.Keys)
				{
					if (!keys.Contains(key))
						rest.Add(key);
				}
				rest.Sort();
				keys.AddRange(rest);
				foreach (string key in keys)
					WriteValue(w, key, ht[key], typeof(object));
				return;
			}
			if (o is IList)
			{
				foreach (object item in (IList)o)
				{
					if (IsComplexNode(item))
						CommonWriteXml(w, item.GetType().Name, item);
				}
			}
			foreach (PersistentElement pe in Members(o))
				WritePersistantElement(w, pe);
		}

		private void WriteValue(XmlWriter w, string name, object value, Type declaredType)
		{
			if (IsComplexNode(value))
			{
				CommonWriteXml(w, name, value);
				return;
			}
			w.WriteStartElement(ElementName);
			w.WriteAttributeString("name", name);
			if (value != null)
				w.WriteAttributeString("value", ValueToString(value));
			w.WriteAttributeString(TypeAttributeName, TypeName(value != null ? value.GetType() : declaredType));
			w.WriteEndElement();
		}

		/// <summary>
		/// Reads the nodes below the start tag the reader stands on into o, and the end tag; the
		/// items of a list are added as they are read, the members are set at the end. A Version
		/// newer than o's own or an XmlVersion newer than this repository's is refused, and so is
		/// a node that lacks one of o's members.
		/// </summary>
		public void ReadElements(XmlReader r, object o, ArrayList elementObjectTypes)
		{
			string nodeName = r.LocalName;
			bool empty = r.IsEmptyElement;
			Hashtable values = new Hashtable();
			int fileVersion = -1;
			r.ReadStartElement();
			if (!empty)
			{
				r.MoveToContent();
				while (r.NodeType != XmlNodeType.EndElement)
				{
					string name = r.LocalName;
					if (name == VersionName)
						fileVersion = Convert.ToInt32(r.ReadElementString(), numberFormat);
					else if (name == XmlVersionName)
					{
						int xmlVersion = Convert.ToInt32(r.ReadElementString(), numberFormat);
						if (xmlVersion > CurrentXmlVersion)
							throw new XmlRepositoryException(nodeName + ": XmlVersion " + xmlVersion + " is unknown");
					}
					else if (name == ElementName)
					{
						values[r.GetAttribute("name")] = StringToValue(r.GetAttribute("value"), ResolveType(r.GetAttribute(TypeAttributeName), elementObjectTypes));
						r.Skip();
					}
					else
					{
						object child = null;
						CommonReadXml(r, name, ref child, elementObjectTypes);
						if (IsMember(o, name))
							values[name] = child;
						else
							((IList)o).Add(child);
					}
					r.MoveToContent();
				}
				r.ReadEndElement();
			}

			IPersistentVersion versioned = o as IPersistentVersion;
			if (versioned != null && fileVersion > versioned.Version)
				throw new XmlRepositoryException(nodeName + ": version " + fileVersion + " is unknown, the newest known is " + versioned.Version);

			IPersistentElements persistent = o as IPersistentElements;
			if (persistent != null)
			{
				Hashtable ht = persistent.PersistentElements;
				foreach (DictionaryEntry entry in values)
					ht[entry.Key] = entry.Value;
				persistent.PersistentElements = ht;
				return;
			}
			Hashtable members = new Hashtable();
			int foundCount = 0;
			foreach (PersistentElement pe in Members(o))
			{
				members[pe.NameInXml] = pe;
				if (values.ContainsKey(pe.NameInXml))
				{
					// A member that stays null is left alone (some setters refuse null).
					if (values[pe.NameInXml] != null || pe.Value != null)
						pe.Value = values[pe.NameInXml];
					pe.Found = true;
					foundCount++;
				}
			}
			if (!AllMandatoryFieldsFound(members, Math.Max(fileVersion, 0), foundCount))
				throw new XmlRepositoryException(nodeName + ": mandatory fields are missing");
		}

		private bool IsMember(object o, string name)
		{
			if (o is IPersistentElements)
				return ((IPersistentElements)o).PersistentElements.ContainsKey(name);
			foreach (PersistentElement pe in Members(o))
			{
				if (pe.NameInXml == name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The public read/write properties of o without index, but for Version, those of the
		/// binding base classes and those whose type cannot be read back (arrays, interfaces and
		/// classes without a parameterless constructor).
		/// </summary>
		protected ArrayList Members(object o)
		{
			ArrayList members = new ArrayList();
			foreach (System.Reflection.PropertyInfo property in o.GetType().GetProperties())
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
					&& property.Name != VersionName && property.DeclaringType.Namespace != typeof(Obratec.DataBinding.BindingSource).Namespace
					&& IsReadable(property.PropertyType))
					members.Add(new PersistentElement(o, property.Name, property.Name));
			}
			return members;
		}

		private static bool IsReadable(Type t)
		{
			if (IsSimpleType(t))
				return true;
			return !t.IsArray && !t.IsAbstract && !t.IsInterface
				&& t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private static bool IsSimpleType(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
				|| typeof(ICoord3D).IsAssignableFrom(t) || typeof(ICoord2D).IsAssignableFrom(t) || typeof(Type).IsAssignableFrom(t);
		}

		private static string TypeName(Type t)
		{
			return t.FullName + ", " + t.Assembly.GetName().Name;
		}

		private static Type ResolveType(string typeName, ArrayList elementObjectTypes)
		{
			Type type = Type.GetType(typeName);
			if (type != null)
				return type;
			string fullName = typeName.Split(',')[0].Trim();
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(fullName);
				if (type != null)
					return type;
			}
			if (elementObjectTypes != null)
			{
				foreach (Type known in elementObjectTypes)
				{
					if (known.FullName == fullName)
						return known;
				}
			}
			throw new XmlRepositoryException("Unknown type " + typeName);
		}

		/// <summary>
		/// Converts a value to its string.  This is the reciprocal of StringToValue.
		/// </summary>
		private static string ValueToString(object value)
		{
			ICoord3D coord3D = value as ICoord3D;
			if (coord3D != null)
				return coord3D.X.ToString("R", numberFormat) + "," + coord3D.Y.ToString("R", numberFormat) + "," + coord3D.Z.ToString("R", numberFormat);
			ICoord2D coord2D = value as ICoord2D;
			if (coord2D != null)
				return coord2D.X.ToString("R", numberFormat) + "," + coord2D.Y.ToString("R", numberFormat);
			if (value is double)
				return ((double)value).ToString("R", numberFormat);
			if (value is float)
				return ((float)value).ToString("R", numberFormat);
			if (value is Type)
				return TypeName((Type)value);
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, numberFormat);
			return value.ToString();
		}
		#endregion

	}

	#region XmlRepositoryException
	/// <summary>
	/// Raised for XML repository failures.
	/// </summary>
	public class XmlRepositoryException: Exception
	{
		public XmlRepositoryException(string message) : base(message)
		{
		}
	}
	#endregion
}
