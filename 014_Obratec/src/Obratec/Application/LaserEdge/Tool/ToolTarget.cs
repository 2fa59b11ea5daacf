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
    /// <summary>
    /// ReadOnlyTest names the ReadOnlyObject property, so the grid asks that property whether this
    /// target may be edited. PropertyOrder fixes the grid rows as Name, Location, then Units. A
    /// renamed property has to be renamed in these attribute strings too, because they are matched
    /// by name.
    /// </summary>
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

        /// <summary>
        /// The static constructor sets the shared format version once for every ToolTarget. Raise
        /// this number when the XML layout changes.
        /// </summary>
        static ToolTarget()
        {
            _Version = 1;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The delegate is kept in nameTestFunction so a name can be checked before it is accepted.
        /// </summary>
        public void SetNameTestingDelegate(TestTargetNameValid testDelegate)
        {
        }

        public override string ToString()
        {
            return "";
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
            }
        }

        public virtual string Name
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        [Browsable(false)]
        public virtual string UniqueID
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Location is hidden from the grid. TargetLocation is the read-only row that shows the
        /// stored coordinate instead.
        /// </summary>
        [Browsable(false)]
        public virtual ICoord3D Location
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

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
        /// This is an explicit IToolTarget implementation, so it is reached only through an
        /// IToolTarget reference. It can differ from the public virtual Name.
        /// </summary>
        string IToolTarget.Name
        {
            get { return ""; }
        }

        Coordinates.ICoord3D IToolTarget.Location
        {
            get { return null; }
        }

        #endregion

        /// <summary>
        /// This is the persistence hook for the repository. SetPersistantData is its counterpart,
        /// and the two should agree on which fields they carry.
        /// </summary>
        public System.Collections.ArrayList GetPersistantData(System.Collections.ArrayList dataList)
        {
            return null;
        }

        /// <summary>
        /// To persist the data in the XML file.
        /// </summary>
        /// <param name="data">data set which needs to be persisted.</param>
        public void SetPersistantData(object data)
        {
        }

        #region IReadOnlyObject Members
        /// <summary>
        /// This property is the one named in ReadOnlyTest above. It decides whether the whole
        /// object is editable in the grid.
        /// </summary>
        [Browsable(false)]
        public bool ReadOnlyObject
        {
            get
            {
                return true;
            }
            set
            {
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
        }

        #endregion

        #region IPersistentElements Members

        /// <summary>
        /// ElementOrder sets the sequence of the XML elements, which PersistentElements holds by
        /// key.
        /// </summary>
        [Browsable(false)]
        public string[] ElementOrder
        {
            get
            {
                return null;
            }
        }

        [Browsable(false)]
        public Hashtable PersistentElements
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        #endregion

        #region IPersistentVersion Members

        [Browsable(false)]
        public int Version
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
        #endregion

        #region class data

        /// <summary>
        /// The location is kept as text for persistence, next to the Coord3D held in _location.
        /// </summary>
        protected string LocationAsString;
        protected Hashtable t;
        private XmlRepository Rep;
        /// <summary>
        /// This version is static, so it is shared by all instances and set only in the static
        /// constructor.
        /// </summary>
        protected static int _Version;
        
        #endregion

        #region private data

        public TestTargetNameValid nameTestFunction;
        string _name;
        string _ID;
        Coord3D _location;
        Units _units;

        bool readOnlyObject;

        #endregion

    }
}
