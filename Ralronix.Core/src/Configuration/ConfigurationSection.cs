/*
 * Maps the public fields of a container class onto the string attributes of a configuration
 * section or element, and converts each field value to and from attribute text. When loading, the
 * framework first fills the registered string properties. PostDeserialize then passes each
 * attribute found in the file to the container's ReadAttributes, which converts it with
 * DeserializeAttribute and stores it in the field. When saving, PreSerialize runs WriteAttributes,
 * which turns every field into text with SerializeAttribute, before the base class writes.
 * Collections are flattened into one string, with "@@" after each item and "$$" between a key and
 * its value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Reflection;

namespace Ralronix.Core.Configuration
{
    /// <summary>
    /// Represents an Application Configuration file section.
    /// </summary>
    /// <typeparam name="TContainer">The class type to hold in the section.</typeparam>
    public class ConfigurationSection<TContainer> : ConfigurationSection 
        where TContainer : ConfigurationContainer, new()
    {
        /// <summary>
        /// The internal collection of a object.
        /// </summary>
        private static ConfigurationPropertyCollection m_properties;
        /// <summary>
        /// This is static, so every ConfigurationSection of the same TContainer shares this one
        /// container through Value. Setting Value on one instance replaces the container for all of
        /// them.
        /// </summary>
        private static TContainer m_container;

        /// <summary>
        /// Registers one string-typed property for each public field of the container, named after
        /// the field, so each field can be stored as attribute text. The container's properties are
        /// not registered, which matches the withProperties=false calls below.
        /// </summary>
        static ConfigurationSection()
        {
            m_container = new TContainer();
            m_properties = new ConfigurationPropertyCollection();
            foreach (FieldInfo field in m_container.GetType().GetFields())
            {
                m_properties.Add(new ConfigurationProperty(field.Name, typeof(string)));
            }
        }

        /// <summary>
        /// Default Constructor for <see cref="ConfigurationSection&lt;TContainer&gt;"/>
        /// </summary>
        public ConfigurationSection()
        {
            // Makes the configuration system write this section on save even when it reports no
            // changes, since changes made only on the container are not tracked by it.
            SectionInformation.ForceSave = true;
        }

        /// <summary>
        /// Gets or sets the underlying container field.
        /// </summary>
        public TContainer Value
        {
            get { return m_container; }
            set { m_container = value; }
        }

        /// <summary>
        /// The collection of properties associated with this container.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return m_properties;
            }
        }

        /// <summary>
        /// Accepts unrecognized attributes without raising an error.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            return true;
        }

        /// <summary>
        /// Copies the attribute values read from the file into the container's fields.
        /// </summary>
        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            // The base class has already filled the string properties. Only attributes whose
            // origin is SetHere, meaning present in this file's element, are passed on. For the
            // rest the lambda returns null, and ReadAttributes then leaves the field at its
            // current value instead of overwriting it with a default.
            m_container.ReadAttributes(false, name => ElementInformation.Properties[name].ValueOrigin == PropertyValueOrigin.SetHere ? (string)this[name] : null);
        }

        /// <summary>
        /// Copies the container's fields into the attributes before they are written.
        /// </summary>
        protected override void PreSerialize(System.Xml.XmlWriter writer)
        {
            // Fields are copied into the attribute properties before base.PreSerialize runs, so
            // the write sees current container values. A null field becomes an empty attribute.
            m_container.WriteAttributes(false, (name, text) => this[name] = text);
            base.PreSerialize(writer);
        }
    }
    
    /// <summary>
    /// Represents an Application Configuration file element.
    /// </summary>
    /// <typeparam name="TContainer">The class type to hold in the section.</typeparam>
    public class ConfigurationElement<TContainer> : ConfigurationElement where TContainer : ConfigurationContainer, new()
    {
        /// <summary>
        /// The internal collection of a object.
        /// </summary>
        private static ConfigurationPropertyCollection m_properties;
        /// <summary>
        /// Shared by every instance of the same closed type, as in ConfigurationSection.
        /// </summary>
        private static TContainer m_container;

        static ConfigurationElement()
        {
            m_container = new TContainer();
            m_properties = new ConfigurationPropertyCollection();
            foreach (FieldInfo field in m_container.GetType().GetFields())
            {
                m_properties.Add(new ConfigurationProperty(field.Name, typeof(string)));
            }
        }

        /// <summary>
        /// Gets or sets the underlying container field.
        /// </summary>
        public TContainer Value
        {
            get { return m_container; }
            set { m_container = value; }
        }

        public ConfigurationElement()
        {
        }

        /// <summary>
        /// Accepts unrecognized attributes without raising an error.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            return true;
        }

        /// <summary>
        /// Copies the attribute values read from the file into the container's fields.
        /// </summary>
        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            // Same rule as the section: an attribute absent from the file gives null and leaves
            // its field unchanged.
            m_container.ReadAttributes(false, name => ElementInformation.Properties[name].ValueOrigin == PropertyValueOrigin.SetHere ? (string)this[name] : null);
        }

        /// <summary>
        /// Copies the container's fields into the attributes before they are written.
        /// </summary>
        protected override void PreSerialize(System.Xml.XmlWriter writer)
        {
            m_container.WriteAttributes(false, (name, text) => this[name] = text);
            base.PreSerialize(writer);
        }

        /// <summary>
        /// The collection of properties associated with this container.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return m_properties;
            }
        }
    }

    /// <summary>
    /// Base for the data classes held by the configuration wrappers. Its public fields, plus its
    /// public properties when withProperties is true, are what become attributes.
    /// </summary>
    public abstract class ConfigurationContainer
    {
        protected const string ArraySeparator = "@@";
        /// <summary>
        /// Sits between a dictionary key and its value within one entry, giving "a$$1@@" for key a
        /// and value 1.
        /// </summary>
        protected const string KeyPairSeparator = "$$";

        public ConfigurationContainer() { }

        /// <summary>
        /// Sets each public field (and, with withProperties, each settable public property) from
        /// the attribute text read gives for its name. A member whose text is null, or whose text
        /// does not convert to its type, keeps its value.
        /// </summary>
        internal void ReadAttributes(bool withProperties, Func<string, string> read)
        {
            // Fields are set before properties, so where a property and a field hold the same
            // data, the property's text is applied last.
            foreach (FieldInfo field in GetType().GetFields())
            {
                object value = ReadAttribute(field.Name, field.FieldType, read);
                if (value != null)
                    field.SetValue(this, value);
            }
            if (!withProperties)
                return;
            foreach (PropertyInfo prop in GetType().GetProperties())
            {
                // Read-only properties and indexers are skipped, since an indexer has no single
                // value to set.
                if (!prop.CanWrite || prop.GetIndexParameters().Length > 0)
                    continue;
                object value = ReadAttribute(prop.Name, prop.PropertyType, read);
                if (value != null)
                    prop.SetValue(this, value, null);
            }
        }

        private object ReadAttribute(string name, Type type, Func<string, string> read)
        {
            // read returns null when the attribute was not in the file, which stops here and keeps
            // the member's value.
            string text = read(name);
            if (text == null)
                return null;
            object value = DeserializeAttribute(name, text, type);
            // IsInstanceOfType is false for null, so failed conversions end here. A parsed value
            // of another type is also dropped: a Collection<int> field receives a List<int> from
            // ParseArray and keeps its old value, while a List<int> field takes it.
            return type.IsInstanceOfType(value) ? value : null;
        }

        /// <summary>
        /// Hands the attribute text of each public field (and, with withProperties, each readable
        /// public property) to write.
        /// </summary>
        internal void WriteAttributes(bool withProperties, Action<string, string> write)
        {
            foreach (FieldInfo field in GetType().GetFields())
            {
                // Every public field is written, including null ones, which SerializeAttribute
                // turns into an empty string.
                write(field.Name, SerializeAttribute(field.Name, field.GetValue(this)));
            }
            if (!withProperties)
                return;
            foreach (PropertyInfo prop in GetType().GetProperties())
            {
                if (!prop.CanRead || prop.GetIndexParameters().Length > 0)
                    continue;
                write(prop.Name, SerializeAttribute(prop.Name, prop.GetValue(this, null)));
            }
        }

        /// <summary>
        /// Returns null when no branch fits the type, or when conversion throws one of the caught
        /// exception types. ReadAttribute treats null as "keep the old value". Derived containers
        /// can override this to handle more types.
        /// </summary>
        public virtual object DeserializeAttribute(string attributeName, string attribute, System.Type type)
        {
            object deserializedObj = null;
            try
            {
                // Types implementing a generic ITextSerializable interface, matched by name only,
                // bypass all other branches and parse themselves.
                if (type.GetInterface("ITextSerializable`1") == null)
                {
                    // The attribute name is checked before the type, so these two names are read
                    // as Base64 bytes. ReadAttribute accepts the resulting byte[] only for a
                    // byte[] member.
                    if (attributeName == "CorrectionData" || attributeName == "DataBytes")
                    {
                        deserializedObj = Convert.FromBase64String(attribute);
                    }
                    else if (type.IsArray)
                    {
                        // Arrays are read item by item as their declared element type.
                        Type elementType = type.GetElementType();
                        // ParseArray is generic, so it is closed over the element type through
                        // reflection. For an int[] field it returns a List<int>.
                        var arrayMethod = GetType().GetMethod("ParseArray").MakeGenericMethod(elementType);
                        var items = (System.Collections.ICollection)arrayMethod.Invoke(this, new object[] { attributeName, attribute });
                        // The list is copied into a real array of the element type so that
                        // ReadAttribute's type check passes for array fields. Items that failed to
                        // parse are already missing, so "1@@x@@3@@" gives a two-element int[].
                        Array array = Array.CreateInstance(elementType, items.Count);
                        items.CopyTo(array, 0);
                        deserializedObj = array;
                    }
                    else if (type == typeof(string))
                    {
                        deserializedObj = attribute;
                    }
                    else if (type == typeof(bool))
                    {
                        // bool and double use the invariant culture, which matches the invariant
                        // double text that SerializeAttribute writes.
                        deserializedObj = Convert.ToBoolean(attribute, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (type == typeof(double))
                    {
                        deserializedObj = Convert.ToDouble(attribute, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (type == typeof(byte))
                    {
                        // Out-of-range text, such as "300" for a byte, throws OverflowException,
                        // which is caught below and yields null.
                        deserializedObj = Convert.ToByte(attribute);
                    }
                    else if (type == typeof(char))
                    {
                        deserializedObj = Convert.ToChar(attribute);
                    }
                    else if (type == typeof(float))
                    {
                        // float and the integer types convert with the current culture, the same
                        // culture that the plain ToString in SerializeAttribute uses when writing
                        // them.
                        deserializedObj = Convert.ToSingle(attribute);
                    }
                    else if (type == typeof(int))
                    {
                        deserializedObj = Convert.ToInt32(attribute);
                    }
                    else if (type == typeof(short))
                    {
                        deserializedObj = Convert.ToInt16(attribute);
                    }
                    else if (type == typeof(long))
                    {
                        deserializedObj = Convert.ToInt64(attribute);
                    }
                    else if (type == typeof(uint))
                    {
                        deserializedObj = Convert.ToUInt32(attribute);
                    }
                    else if (type == typeof(ushort))
                    {
                        deserializedObj = Convert.ToUInt16(attribute);
                    }
                    else if (type == typeof(ulong))
                    {
                        deserializedObj = Convert.ToUInt64(attribute);
                    }
                    else if (type.IsEnum)
                    {
                        // Enum names match case-insensitively. An unknown name throws
                        // ArgumentException, which is caught and yields null.
                        deserializedObj = Enum.Parse(type, attribute, true);
                    }
                    else if (type == typeof(Common.Mathematics.Coordinate))
                    {
                        deserializedObj = Common.Mathematics.Coordinate.FromString(attribute);
                    }
                    else if (type == typeof(Common.Mathematics.Transform))
                    {
                        deserializedObj = Common.Mathematics.Transform.FromString(attribute);
                    }
                    else if (type.GetInterface("IDictionary") != null)
                    {
                        // Dictionaries are tested before the collection branch because they also
                        // implement ICollection. A non-generic dictionary has no type arguments
                        // and yields null.
                        Type[] genTypes = type.GetGenericArguments();
                        if (genTypes.Length > 0)
                        {
                            var method = GetType().GetMethod("ParseDictionary");
                            method = method.MakeGenericMethod(genTypes);
                            deserializedObj = method.Invoke(this, new object[] { attributeName, attribute });
                        }
                    }
                    else if (type.GetInterface("IEnumerable") != null && type.GetInterface("ICollection") != null)
                    {
                        // A generic collection is parsed with its type argument as the element
                        // type.
                        Type[] genTypes = type.GetGenericArguments();
                        if (genTypes.Length > 0)
                        {
                            var method = GetType().GetMethod("ParseArray");
                            method = method.MakeGenericMethod(genTypes);
                            deserializedObj = method.Invoke(this, new object[] { attributeName, attribute });
                        }
                        else
                        {
                            // A non-generic collection is read as a list of strings.
                            deserializedObj = ParseArray<string>(attributeName, attribute);
                        }
                    }
                }
                else
                {
                    // Looks for a public parameterless constructor. If none exists, the plain
                    // Exception below is thrown, which none of the catch clauses handles, so it
                    // reaches the caller.
                    System.Reflection.ConstructorInfo cInfo = type.GetConstructor(new Type[] { });
                    if (cInfo == null)
                    {
                        throw new Exception("Type: " + type.Name + "implements ITextSerializable but doesn't have a public default constructor. ITextSerializable objects must have a public default constructor in order to be deserialized.");
                    }

                    var readMethod = type.GetMethod("Read");
                    // Read is called on a fresh instance, and its return value, not the instance
                    // itself, becomes the result.
                    deserializedObj = readMethod.Invoke(cInfo.Invoke(new object[] { }), new object[] { attribute });
                }
            }
            catch (InvalidCastException)
            { }
            catch (ArgumentException)
            { }
            catch (FormatException)
            { }
            catch (OverflowException)
            { }

            return deserializedObj;
        }

        public virtual string SerializeAttribute(string attribute, object fieldValue)
        {
            string attributeString = String.Empty;
            // null becomes an empty string. Reading it back leaves a string field empty, makes
            // numeric conversions fail so they keep their old value, and gives empty collections.
            if (fieldValue == null)
            {
                return attributeString;
            }

            // The order mirrors DeserializeAttribute: self-serializing types come first, then the
            // two Base64 names, so a byte[] under those names is not written as a list.
            if (fieldValue.GetType().GetInterface("ITextSerializable`1") != null)
            {
                var method = fieldValue.GetType().GetMethod("Write");
                attributeString = (string)method.Invoke(fieldValue, new object[] { });
            }
            else if (attribute == "CorrectionData" || attribute == "DataBytes")
            {
                attributeString = Convert.ToBase64String((byte[])fieldValue);
            }
            else if (fieldValue.GetType() == typeof(double))
            {
                // Only double is written with the invariant culture; other numbers, bools and
                // enums use their plain ToString.
                attributeString = ((double)fieldValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (fieldValue.GetType().GetInterface("IDictionary") != null)
            {
                // Dictionaries come before the collection test because they also implement
                // ICollection. For example, a Dictionary<string,int> holding a=1 and b=2 becomes
                // "a$$1@@b$$2@@".
                attributeString = ToString(fieldValue as System.Collections.IDictionary);
            }
            else if (fieldValue.GetType().GetInterface("IEnumerable") != null && fieldValue.GetType().GetInterface("ICollection") != null)
            {
                // Reached only for types that are both IEnumerable and ICollection, so a string
                // falls through to ToString instead of being written character by character.
                attributeString = ToString(fieldValue as System.Collections.IEnumerable);
            }
            else
            {
                attributeString = fieldValue.ToString();
            }

            return attributeString;
        }

        public System.Collections.Generic.ICollection<ElementType> ParseArray<ElementType>(string attributeName, string input)
        {
            // RemoveEmptyEntries drops the empty piece after the last "@@" and any empty items. So
            // "1@@2@@" yields two entries, and an empty string yields an empty list.
            var tempArray = input.Split(new string[] { ArraySeparator }, StringSplitOptions.RemoveEmptyEntries);
            var resultArray = new System.Collections.Generic.List<ElementType>(tempArray.Length);

            foreach (var entry in tempArray)
            {
                if (!String.IsNullOrEmpty(entry))
                {
                    // Each item is converted as ElementType, with the member's name passed
                    // through. Items that come back null are left out, so the result can be
                    // shorter than the number of items in the text.
                    object element = DeserializeAttribute(attributeName, entry, typeof(ElementType));
                    if (element != null)
                    {
                        resultArray.Add((ElementType)element);
                    }
                }
            }

            return resultArray;
        }

        public System.Collections.Generic.Dictionary<TKey, TValue> ParseDictionary<TKey, TValue>(string attributeName, string input)
        {       
            var dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>();
            var pairStringArray = input.Split(new string[] { ArraySeparator }, StringSplitOptions.RemoveEmptyEntries);
 
            foreach (var pairString in pairStringArray)
            {
                // Brackets at either end of a piece are trimmed, so "[a$$1]" reads the same as
                // "a$$1".
                var pairTrimmed = pairString.Trim(new char[] { '[', ']' });
                // Splitting into at most two parts keeps any text after the first "$$" together as
                // the value. With RemoveEmptyEntries, an entry with an empty key or value, such as
                // "a$$", yields one part and is skipped.
                var pair = pairTrimmed.Split(new string[] { KeyPairSeparator }, 2, StringSplitOptions.RemoveEmptyEntries);

                if (pair.Length == 2)
                {
                    object key = DeserializeAttribute(attributeName, pair[0], typeof(TKey));
                    object value = DeserializeAttribute(attributeName, pair[1], typeof(TValue));
                    if (key != null && value != null)
                    {
                        // Add throws on a repeated key. Because ParseDictionary is invoked through
                        // reflection from DeserializeAttribute, that exception arrives wrapped in
                        // TargetInvocationException, which is not among the caught types.
                        dictionary.Add((TKey)key, (TValue)value);
                    }
                }
            }

            return dictionary;
        }

        public string ToString(System.Collections.IEnumerable arrayToOutput)
        {
            if (arrayToOutput == null)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();

            foreach (object o in arrayToOutput)
            {
                // Items are written with an empty attribute name, so the Base64 name rule never
                // applies to them. Each item is followed by "@@", giving "1@@2@@3@@" for {1, 2, 3}
                // and an empty string for an empty list.
                sb.AppendFormat("{0}{1}", SerializeAttribute("", o), ArraySeparator);
            }

            return sb.ToString();
        }

        public string ToString(System.Collections.IDictionary data)
        {
            if (data == null)
            {
                return String.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (object k in data.Keys)
            {
                object o = data[k];
                // Each entry is written as key, "$$", value, "@@". A null value becomes empty
                // text, and ParseDictionary skips that entry when reading.
                sb.AppendFormat("{0}{1}{2}{3}", SerializeAttribute("", k), KeyPairSeparator, SerializeAttribute("", o), ArraySeparator);
            }

            return sb.ToString();
        }
    }
}
