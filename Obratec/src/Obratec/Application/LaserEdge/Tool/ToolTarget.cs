/*
 * Holds a named point on the tool: its name, an identifier, a 3D location and its units. Setting
 * any of these through its property raises a change notification. A name testing delegate,
 * installed with SetNameTestingDelegate, can refuse a name before it is stored. The location is
 * kept as the object's own copy, and setting it raises a changed event that carries the offset
 * from the old location. For persistence the four values are offered two ways: as a copied object
 * through GetPersistantData and SetPersistantData, and as a key table whose keys follow
 * ElementOrder, which ReadXml and WriteXml pass to a new XmlRepository on each call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Obratec.Application.LaserEdge.Methods;
using Obratec.Csg;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Logging;
using Obratec.LaserEdge;
using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.Interfaces;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;
using Obratec.Repository.Generic;
using Obratec.Repository.XmlRepository;
using Obratec.CoreLaser.Targets;

namespace Obratec.Application.LaserEdge.Tool
{
    [Serializable]
    [DisplayNameProperty("Name")]
    [TypeConverter( typeof(DynamicGridItemConverter))]
    [ReadOnlyTest("ReadOnlyObject")]
    [PropertyOrder("Name","Location","Units")]
    /// <summary>
    /// Implementation of the ToolTarget class
    /// </summary>
    public class ToolTarget : BindingSource, IReadOnlyObject, IPersistentElements, IPersistentVersion, IXmlSerializable, IToolTarget
    {
        #region Creation and Destruction

        public ToolTarget()
        {
        }

        static ToolTarget()
        {
            // The version is static, so every ToolTarget shares it; setting Version on any
            // instance changes it for all of them.
            _Version = 1;
        }

        #endregion

        #region Methods

        /// <summary>
        /// With no delegate every name is accepted; with one, the Name setter asks it first,
        /// passing the candidate name and this target.
        /// </summary>
        public void SetNameTestingDelegate(TestTargetNameValid testDelegate)
        {
            nameTestFunction = testDelegate;
        }

        public override string ToString()
        {
            // Returns the stored name as is, which is null until a name is set.
            return _name;
        }
        #endregion
    
        #region Properties

        [Browsable(false)]
        public virtual Units Units
        {
            get
            {
                return _units;
            }
            set
            {
                _units = value;
                NotifyPropertyChanged("Units");
            }
        }

        /// <summary>
        /// A name the name testing delegate refuses (empty, or another target's) is refused with
        /// an ArgumentException.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The check runs before the store, so a refused name leaves the old name in place
                // and raises no notification.
                if (nameTestFunction != null && !nameTestFunction(value, this))
                    throw new ArgumentException("The target name '" + value + "' is not valid", "value");
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Browsable(false)]
        public virtual string UniqueID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
                NotifyPropertyChanged("UniqueID");
            }
        }

        /// <summary>
        /// The getter returns the stored instance, not a copy, so edits made to it directly skip
        /// the setter and its event.
        /// </summary>
        [Browsable(false)]
        public virtual ICoord3D Location
        {
            get
            {
                return _location;
            }
            set
            {
                // The change is raised with the offset from the old location.
                if (_location != value)
                {
                    // Before any location has been set, the offset is measured from a default
                    // Coord3D. The test above compares references, so passing back the very
                    // instance the getter returned changes nothing and raises no event.
                    Coord3D oldLocation = _location == null ? new Coord3D() : _location;
                    // A copy is stored, so later edits to the caller's object do not move the
                    // target.
                    _location = new Coord3D(value);
                    // Keeps a comma separated X,Y,Z text form, written with the repository's
                    // number format; only this setter assigns it.
                    LocationAsString = _location.X.ToString(XmlRepository.numberFormat) + "," + _location.Y.ToString(XmlRepository.numberFormat) + "," + _location.Z.ToString(XmlRepository.numberFormat);
                    // Listeners receive the new location minus the old one: a move from (1, 2, 3)
                    // to (4, 2, 3) passes (3, 0, 0).
                    RaiseChangedEvent("Location", new Coord3DChangeEventArgs(_location - oldLocation));
                }
            }
        }

        /// <summary>
        /// A read-only view of the same stored Coord3D that Location returns.
        /// </summary>
        [ReadOnly(true)]
        public virtual Coord3D TargetLocation
        {
            get
            {
                return _location;
            }
        }
        #endregion

        #region IToolTarget Members

        /// <summary>
        /// The explicit IToolTarget members read the fields directly, so they return the same
        /// values as the public properties.
        /// </summary>
        string IToolTarget.Name
        {
            get { return _name; }
        }

        Coordinates.ICoord3D IToolTarget.Location
        {
            get { return _location; }
        }

        #endregion

        public System.Collections.ArrayList GetPersistantData(System.Collections.ArrayList dataList)
        {
            // The copy is filled field by field, so name, ID and units skip the name test and
            // raise no notifications; the location goes through the setter and is copied.
            ToolTarget toolTarget = new ToolTarget();
            toolTarget._name = _name;
            toolTarget._ID = _ID;
            toolTarget._units = _units;
            if (_location != null)
                toolTarget.Location = _location;
            // The new object is appended to the caller's list, and that same list is returned.
            dataList.Add(toolTarget);
            return dataList;
        }

        /// <summary>
        /// To persist the data in the XML file.
        /// </summary>
        /// <param name="data">data set which needs to be persisted.</param>
        public void SetPersistantData(object data)
        {
            ToolTarget toolTarget = (ToolTarget)data;
            // Values go through the setters here, so the name test can throw and each change is
            // announced. If the name is refused, the ID, units and location are not applied, and a
            // null location leaves the current one in place.
            Name = toolTarget.Name;
            UniqueID = toolTarget.UniqueID;
            Units = toolTarget.Units;
            if (toolTarget.Location != null)
                Location = toolTarget.Location;
        }

        #region IReadOnlyObject Members
        [Browsable(false)]
        public bool ReadOnlyObject
        {
            get
            {
                return readOnlyObject;
            }
            set
            {
                readOnlyObject = value;
            }
        }
        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Writes the object into an XML file.
        /// </summary>
        /// <param name="writer">XmlWriter where to write the data to.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // A new XmlRepository is created for every write and every read and kept in Rep.
            Rep = new XmlRepository();
            Rep.WriteElements(writer, this);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the XML structure of the object from the XmlReader.
        /// </summary>
        /// <param name="reader">XmlReader containing the XML structure to read from.</param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            Rep = new XmlRepository();
            object target = this;
            Rep.CommonReadXml(reader, null, ref target, null);
        }

        #endregion

        #region IPersistentElements Members

        [Browsable(false)]
        public string[] ElementOrder
        {
            get
            {
                // Returns a new array on each call; the names match the keys that
                // PersistentElements uses.
                return new string[] {"Name", "UniqueID", "Location", "Units"};
            }
        }

        [Browsable(false)]
        public Hashtable PersistentElements
        {
            get
            {
                // Builds a fresh table on every read and also keeps it in t; the location entry is
                // the stored instance, not a copy.
                t = new Hashtable();
                t["Name"] = _name;
                t["UniqueID"] = _ID;
                t["Location"] = _location;
                t["Units"] = _units;
                return t;
            }
            set
            {
                t = value;
                // Name, ID and units are written straight to the fields, bypassing the name test
                // and notifications. Only a non-null location goes through the setter and raises
                // its event.
                _name = (string)t["Name"];
                _ID = (string)t["UniqueID"];
                if (t["Location"] != null)
                    Location = (ICoord3D)t["Location"];
                _units = (Units)t["Units"];
            }
        }

        #endregion

        #region IPersistentVersion Members

        [Browsable(false)]
        public int Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
            }
        }
        #endregion

        #region class data

        protected string LocationAsString;
        protected Hashtable t;
        private XmlRepository Rep;
        protected static int _Version;
        
        #endregion

        #region private data

        /// <summary>
        /// Public, so it can be assigned directly as well as through SetNameTestingDelegate.
        /// </summary>
        public TestTargetNameValid nameTestFunction;
        string _name;
        string _ID;
        Coord3D _location;
        Units _units;

        bool readOnlyObject;

        #endregion

    }
}
