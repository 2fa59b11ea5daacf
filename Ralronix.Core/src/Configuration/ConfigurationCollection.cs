using System;
using System.Configuration;
using System.Collections.ObjectModel;
using System.Xml;

namespace Ralronix.Core.Configuration
{
    /// <summary>
    /// Represents a configuration element whose elements are indexed in some way.
    /// </summary>
    /// <typeparam name="TContainer">The type this class should hold.</typeparam>
    public class ConfigurationIndexedElement<TContainer> : ConfigurationElement where TContainer : ConfigurationContainer, new()
    {
        /// <summary>
        /// The internal collection of a object.
        /// </summary>
        private static ConfigurationPropertyCollection m_properties;

        /// <summary>
        /// Static Constructor for <see cref="ConfigurationIndexedElement&lt;TContainer&gt;"/>
        /// </summary>
        static ConfigurationIndexedElement()
        {
            // Built once per closed generic type, so every element of one TContainer shares the
            // same property list.
            m_properties = new ConfigurationPropertyCollection();
            foreach (System.Reflection.FieldInfo field in typeof(TContainer).GetFields())
            {
                // All values are stored as text; converting to and from the member's real type is
                // done by ConfigurationContainer.
                m_properties.Add(new ConfigurationProperty(field.Name, typeof(String)));
            }
            foreach (System.Reflection.PropertyInfo prop in typeof(TContainer).GetProperties())
            {
                m_properties.Add(new ConfigurationProperty(prop.Name, typeof(String)));
            }

            // A TContainer member named ConfigIndex would make this Add fail, because property
            // names must be unique.
            m_properties.Add(new ConfigurationProperty("ConfigIndex", typeof(System.String)));
        }

        /// <summary>
        /// The container object that this configuration is holding.
        /// </summary>
        private TContainer m_container;
        /// <summary>
        /// Gets or sets the container object that this configuration element should keep.
        /// </summary>
        public TContainer Value
        {
            get { return m_container; }
            set{ m_container = value; }
        }

        /// <summary>
        /// Default Constructor for <see cref="ConfigurationIndexedElement&lt;TContainer&gt;"/>
        /// </summary>
        public ConfigurationIndexedElement()
        {
            // A fresh container per element, unlike ConfigurationSection and ConfigurationElement,
            // which share one static container per type.
            m_container = new TContainer();
        }

        /// <summary>
        /// Gets or sets the configuration index.
        /// </summary>
        public string Index
        {
            get { return (string)this["ConfigIndex"]; }
            set { this["ConfigIndex"] = value; }
        }

        /// <summary>
        /// Accepts unrecognized attributes without raising an error.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Returning true makes the parser ignore attributes that no longer match a member,
            // instead of throwing.
            return true;
        }

        /// <summary>
        /// Copies the attribute values read from the file into the container's fields and
        /// properties.
        /// </summary>
        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            m_container.ReadAttributes(true, name => ElementInformation.Properties[name].ValueOrigin == PropertyValueOrigin.SetHere ? (string)this[name] : null);
        }

        /// <summary>
        /// Copies the container's fields and properties into the attributes before they are
        /// written.
        /// </summary>
        protected override void PreSerialize(XmlWriter writer)
        {
            m_container.WriteAttributes(true, (name, text) => this[name] = text);
            base.PreSerialize(writer);
        }

        /// <summary>
        /// Gets the collection of properties.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return ConfigurationIndexedElement<TContainer>.m_properties;
            }
        }
    }

    /// <summary>
    /// A custom ConfigurationElementCollection that is used to hold multiple
    /// configuration objects in a global state.
    /// </summary>
    /// <typeparam name="TContainer">The class type to hold.</typeparam>
    public class ConfigurationElementCollection<TContainer> : ConfigurationElementCollection where TContainer : ConfigurationContainer, new()
    {
        /// <summary>
        /// Static, so all collections of the same TContainer share one Items list; loading one
        /// replaces what any other shows.
        /// </summary>
        private static Collection<TContainer> m_collection;
        static ConfigurationElementCollection()
        {
            m_collection = new Collection<TContainer>();
        }

        /// <summary>
        /// Gets the collection of <b>TContainer</b>.
        /// </summary>
        public Collection<TContainer> Items
        {
            get
            {
                return m_collection;
            }
        }

        /// <summary>
        /// Adds the specified configuration element to the collection.
        /// </summary>
        public void Add(TContainer e)
        {
            ConfigurationIndexedElement<TContainer> element = new ConfigurationIndexedElement<TContainer>();
            // Index is the position at insert time, for example "0", "1", "2"; it is the element
            // key, so it must be unique.
            element.Index = this.Count.ToString();
            element.Value = e;
            BaseAdd(element);
            m_collection.Add(e);
        }

        /// <summary>
        /// Clears the elements from the collection.
        /// </summary>
        public new void Clear()
        {
            BaseClear();
            m_collection.Clear();
        }

        /// <summary>
        /// The name used to identify this collection of elements in the configuration file
        /// </summary>
        protected override string ElementName
        {
            get
            {
                return "add";
            }
        }

        /// <summary>
        /// The collection type
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap writes each element as a plain "add" entry, with no clear or remove
                // directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Creates a new configuration element in the collection.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ConfigurationIndexedElement<TContainer>();
        }

        /// <summary>
        /// The primary key of an element.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            ConfigurationIndexedElement<TContainer> ce = (ConfigurationIndexedElement<TContainer>)element;
            return ce.Index;
        }
        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            // Items is rebuilt from the file after each load, so earlier in-memory edits are
            // discarded.
            m_collection.Clear();

            foreach(ConfigurationIndexedElement<TContainer> c in this)
            {
                m_collection.Add(c.Value);
            }
        }
        protected override void PreSerialize(System.Xml.XmlWriter writer)
        {
            base.PreSerialize(writer);

            // The stored elements are rebuilt from Items before writing, so Items, not the
            // elements, decides what is saved.
            BaseClear();

            ConfigurationIndexedElement<TContainer> element;
            foreach (TContainer container in m_collection)
            {
                element = new ConfigurationIndexedElement<TContainer>();
                element.Value = container;
                // Assigned before BaseAdd, so indexes run 0, 1, 2 in the order of Items.
                element.Index = this.Count.ToString();
                BaseAdd(element);
            }
        }
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            return true;
        }
    }
}
