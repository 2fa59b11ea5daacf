/*
 * Wraps the core manual clipper so it can be edited in the property grid and saved to XML. The
 * clipper holds its own editable ClippingBoundary and listens to that boundary's ListChanged
 * event. On each change it copies the planes into the core boundary that does the clipping, then
 * raises PropertyChanged. ClipperName, ClipperID and Boundary pass through PersistentElements in
 * ElementOrder's sequence, and XmlRepository reads and writes them.
 */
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
            // The boundary is created and subscribed here, so edits to its plane list reach the
            // core boundary from the start.
            _boundary = new ClippingBoundary();
            _boundary.ListChanged += new EventHandler(Boundary_ListChanged);
        }
        /// <summary>
        /// This builds a clipper around an existing boundary. The core boundary that clips
        /// follows its planes.
        /// </summary>
        public ManualClipper(ClippingBoundary cb)
        {
            // A boundary must exist before Boundary is assigned, because the setter first
            // unsubscribes from the current one.
            _boundary = new ClippingBoundary();
            _boundary.ListChanged += new EventHandler(Boundary_ListChanged);
            Boundary = cb;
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
                eventHandler += value;
            }
            remove
            {
                eventHandler -= value;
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
                return _boundary;
            }
            set
            {
                // Unsubscribing stops the old boundary from driving this clipper, and a new
                // delegate to the same method and target matches the one added earlier. The new
                // value must not be null, because the subscription two lines down would then fail.
                _boundary.ListChanged -= new EventHandler(Boundary_ListChanged);
                _boundary = value;
                _boundary.ListChanged += new EventHandler(Boundary_ListChanged);
                // The handler is called directly because assigning a boundary raises no
                // ListChanged. The call copies the new boundary's planes into the core boundary at
                // once.
                Boundary_ListChanged(_boundary, EventArgs.Empty);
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
                return base.ClipperID;
            }
            set
            {
                base.ClipperID = value;
                // ClipperID and ClipperName both go through RaisePropertyChanged, so listeners get
                // the same event with empty arguments and no property name.
                RaisePropertyChanged();
            }
        }


        public string ClipperName
        {
            get
            {
                return _clipperName;
            }
            set
            {
                _clipperName = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// The planes of the boundary go to the core boundary that clips.
        /// </summary>
        private void Boundary_ListChanged(object sender, EventArgs e)
        {
            // The core boundary is cleared and refilled rather than patched, so it always matches
            // _boundary plane for plane and in the same order. For example, after one of three
            // planes is removed, the core boundary holds the remaining two.
            base.Boundary.Clear();
            foreach (CoreLaser.Projection.Clipping.ClippingPlane plane in _boundary)
                base.Boundary.Add(plane);
            RaisePropertyChanged();
        }

        private void RaisePropertyChanged()
        {
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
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

        public override string ToString()
        {
            // A clipper with no name shows as an empty string instead of null.
            return _clipperName == null ? "" : _clipperName;
        }
        #region IXmlSerializable Members

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // A new repository is built for each write and each read, and it works on this object
            // through its IPersistentElements members.
            Rep = new XmlRepository();
            Rep.WriteElements(writer, this);
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            Rep = new XmlRepository();
            object o = this;
            Rep.CommonReadXml(reader, null, ref o, null);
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
                return new string[] {"ClipperName", "ClipperID", "Boundary"};
            }
        }

        [Browsable(false)]
        public Hashtable PersistentElements
        {
            get
            {
                t = new Hashtable();
                t["ClipperName"] = ClipperName;
                t["ClipperID"] = ClipperID;
                t["Boundary"] = Boundary;
                return t;
            }
            set
            {
                t = value;
                // The values are applied in this order. Boundary goes through its setter, which
                // resynchronizes the core boundary, and each of the three assignments raises
                // PropertyChanged.
                ClipperName = (string)t["ClipperName"];
                ClipperID = (string)t["ClipperID"];
                Boundary = (ClippingBoundary)t["Boundary"];
            }
        }

        #endregion

        #region IPersistentVersion Members
        [Browsable(false)]
        public int Version
        {
            get
            {
                return version;
            }
            set
            {
                // The version is static, so setting it on one clipper changes it for every
                // ManualClipper.
                version = value;
            }
        }
        #endregion

        #region class data

        private XmlRepository Rep;
        private Hashtable t;
        private ClippingBoundary _boundary;
        private string _clipperName;
        private static int version;
        bool readOnlyObject;

        string name;
        #endregion
    }
}
