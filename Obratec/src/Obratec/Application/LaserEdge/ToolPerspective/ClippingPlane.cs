/*
 * Wraps a core clipping plane, defined by an origin point and a normal, so that edits can be
 * watched and saved. Setting Origin or Normal stores the value in the base plane, records its text
 * form and raises PropertyChanged. ClippingBoundary uses the copy constructor to turn core planes
 * into this type. The two coordinates are also offered as a key table whose keys follow
 * ElementOrder, for the XML repository.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

using Obratec.Coordinates;
using MiraTro;

using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.Interfaces;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.Logging;
using Obratec.LaserEdge;
using Obratec.Repository.Generic;
using Obratec.Repository.XmlRepository;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
	/// A class that combines both a point and normal for a clipping plane
	/// </summary>
    [ReadOnlyTest("ReadOnlyObject")]
    [TypeConverter( typeof(DynamicGridItemConverter))]
    [PropertyOrder("Origin","Normal")]
    public class ClippingPlane : CoreLaser.Projection.Clipping.ClippingPlane, 
        IReadOnlyObject, 
        IPersistentElements,
        IPersistentVersion,
        IXmlSerializable
    {
        #region constructor and destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ClippingPlane()
        {
        }

        /// <summary>
        /// Constructor, builds with a given point and normal
        /// </summary>
        public ClippingPlane(CoreLaser.Projection.Clipping.ClippingPlane cp)
        {
            // Both coordinates are copied and go through the overridden setters, so the new plane
            // shares no Coord3D with the source.
            Origin = new Coord3D(cp.Origin);
            Normal = new Coord3D(cp.Normal);
        }
        static ClippingPlane()
        {
            // Static, so all planes share one version number.
            version = 1;
        }

        #endregion

        #region properties

		[TypeConverter(typeof(Coord3DTypeConverter))]
	    public override Coord3D Origin
	    {
		    get
		    {
		        return base.Origin;
		    }
		    set
		    {
		        // The base value is set first, so the text form and any handler see the new
		        // origin.
		        base.Origin = value;
		        OriginAsString = value.ToString();
		        if (eventHandler != null)
		            eventHandler(this, EventArgs.Empty);
		    }
	    }

		[TypeConverter(typeof(Coord3DTypeConverter))]
	    public override Coord3D Normal
	    {
		    get
		    {
		        return base.Normal;
		    }
		    set
		    {
		        base.Normal = value;
		        // The normal is stored as given; nothing in this class scales it to unit length.
		        NormalAsString = value.ToString();
		        // Each coordinate set raises its own event, so loading PersistentElements raises
		        // two in a row.
		        if (eventHandler != null)
		            eventHandler(this, EventArgs.Empty);
		    }
	    }
        #endregion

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

        public void WriteXml(System.Xml.XmlWriter writer)
        {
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

        #region events
        [NonSerialized]
        Log vtkLog;
        /// <summary>
        /// Not serialized, so subscribers are not saved with the plane.
        /// </summary>
        [NonSerialized]
        EventHandler eventHandler;
        /// <summary>
        /// Raised with empty arguments after Origin or Normal is set; the arguments do not say
        /// which of the two changed.
        /// </summary>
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

        #region IPersistentElements Members

        [Browsable(false)]
        public string[] ElementOrder
        {
            get
            {
                // The same names as the PersistentElements keys.
                return new string[] {"Origin", "Normal"};
            }
        }

        [Browsable(false)]
        public Hashtable PersistentElements
        {
            get
            {
                // Builds a fresh table on every read, holding whatever instances the base getters
                // return.
                t = new Hashtable();
                t["Origin"] = Origin;
                t["Normal"] = Normal;
                return t;
            }
            set
            {
                t = value;
                // Origin is set before Normal, each through its setter, so the two events fire in
                // that order.
                Origin = (Coord3D)t["Origin"];
                Normal = (Coord3D)t["Normal"];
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
                version = value;
            }
        }
        #endregion

        #region Data members
        bool readOnlyObject;
        private XmlRepository Rep;
        string OriginAsString, NormalAsString, sep;
        private Hashtable t;
        private static int version;

		#endregion
	}
}
