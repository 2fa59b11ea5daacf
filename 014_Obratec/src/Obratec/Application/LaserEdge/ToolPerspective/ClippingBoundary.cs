using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.LaserEdge.CustomPropertyGrid.ExpandableList;
using Obratec.Logging;
using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.Repository.Generic;
using Obratec.Repository.XmlRepository;
using Obratec.Virtuoso;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// ExpandableListConverter shows the planes as a list that can be expanded in the grid.
    /// RefreshProperties.All redraws the whole grid after any change, so planes that are added or
    /// removed show up at once.
    /// </summary>
    [TypeConverter(typeof(ExpandableListConverter))]
    [Editor(typeof(System.Drawing.Design.UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public class ClippingBoundary : CoreLaser.Projection.Clipping.ClippingBoundary, IPersistentVersion, IXmlSerializable
    {
        #region constructor and distructors

        /// <summary>
        /// Constructor for a set of <b>ClippingPlane</b>s if nothing is set, thus the
        /// presumption is that no clipping of the target will occur.
        /// </summary>
        public ClippingBoundary()
        {
        }

        /// <summary>
        /// This wraps a core boundary so that it can be edited and persisted here.
        /// </summary>
        public ClippingBoundary(CoreLaser.Projection.Clipping.ClippingBoundary cb)
        {
        }
        /// <summary>
        /// This sets the XML format version for all boundaries. Raise it when the layout changes.
        /// </summary>
        static ClippingBoundary()
        {
            version = 1;
        }

        #endregion

        #region events, indexer, ToString

        public event EventHandler ListChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// The indexer returns the application-level ClippingPlane type, not the core type.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public ClippingPlane this[int index]
        {
            get { return null; }
        }


        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Commands

        /// <summary>
        /// Refresh is hidden from the grid. With RefreshProperties.All on it, setting it makes the
        /// grid re-read every row.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public bool Refresh
        {
            get { return true; }
            set { }
        }
        #endregion

        #region IClonable Members

        /// <summary>
        /// Clones this object into another
        /// </summary>
        /// <returns>object clone</returns>
        public override object Clone()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Add and Remove are overridden so that changes made through the base type pass through
        /// this class.
        /// </summary>
        public override int Add(CoreLaser.Projection.Clipping.ClippingPlane item)
        {
            return 0;
        }

        public override void Remove(CoreLaser.Projection.Clipping.ClippingPlane item)
        {
        }

        #region IXmlSerializable Members

        public void WriteXml(System.Xml.XmlWriter writer)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
        }

        #endregion

        /// <summary>
        /// The handler is left out of binary serialization, so listeners do not travel with a copy.
        /// </summary>
        [NonSerialized]
        EventHandler eventHandler;

        bool refresh;
        private XmlRepository Rep;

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

        /// <summary>
        /// This is the static format version shared by every boundary.
        /// </summary>
        private static int version;
        #endregion
    }
}
