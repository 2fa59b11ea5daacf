using System;
using System.ComponentModel;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using Obratec.CoreLaser.Projection.Clipping;

using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.Interfaces;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;
using Obratec.Virtuoso;
using Obratec.Repository.Generic;
using Obratec.Repository.XmlRepository;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// PropertyHide removes the base Name from the grid. ClipperName is shown first, then Boundary.
    /// </summary>
    [TypeConverter(typeof(DynamicGridItemConverter))]
    [ReadOnlyTest("ReadOnlyObject")]
    [PropertyHide("Name")]
    [PropertyOrder("ClipperName","Boundary")]
    public class ManualClipper : CoreLaser.Projection.Clipping.ManualClipper, 
        IReadOnlyObject, 
        IPersistentElements,
        IPersistentVersion,
        IXmlSerializable
    {
        #region constructor and destructor

        public ManualClipper() : base()
        {
        }
        /// <summary>
        /// This builds a clipper around an existing boundary.
        /// </summary>
        public ManualClipper(ClippingBoundary cb)
        {
        }
        /// <summary>
        /// This sets the XML format version for all manual clippers.
        /// </summary>
        static ManualClipper()
        {
            version = 1;
        }
        #endregion

        #region events
        /// <summary>
        /// The handler is left out of binary serialization.
        /// </summary>
        [NonSerialized]
        EventHandler eventHandler;
        public event EventHandler PropertyChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// ClipListConverter shows the boundary as a list of planes in the grid.
        /// </summary>
        [TypeConverter(typeof(ClipListConverter))]
        public ClippingBoundary Boundary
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
        /// ClipperID is hidden from the grid. ClipperName is the label that users edit.
        /// </summary>
        [Browsable(false)]
        public override string ClipperID
        {
            get
            {
                return "";
            }
            set
            {
            }
        }


        public string ClipperName
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        #endregion

        #region IReadOnlyObject Members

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

        public override string ToString()
        {
            return "";
        }
        #region IXmlSerializable Members

        public void WriteXml(System.Xml.XmlWriter writer)
        {
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
        }

        #endregion

        #region IPersistentElements Members

        /// <summary>
        /// This sets the order of the XML elements for ClipperName and Boundary.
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

        private XmlRepository Rep;
        private Hashtable t;
        private static int version;
        bool readOnlyObject;

        string name;
        #endregion
    }
}
