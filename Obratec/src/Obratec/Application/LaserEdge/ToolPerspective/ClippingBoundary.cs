/*
 * Adapts the core clipping boundary so that every plane it holds is this namespace's
 * ClippingPlane, and every add or remove raises ListChanged. Core planes passed to Add, or to the
 * converting constructor, are wrapped in a new ClippingPlane, which is what lets the indexer and
 * Clone cast each stored item back to that type. Clone copies every plane, and the boundary reads
 * and writes XML through a new XmlRepository on each call.
 */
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
        /// Each plane goes through the overridden Add, so core planes are wrapped and ListChanged
        /// is raised once per plane, although no handler can be attached yet.
        /// </summary>
        public ClippingBoundary(CoreLaser.Projection.Clipping.ClippingBoundary cb)
        {
            foreach (CoreLaser.Projection.Clipping.ClippingPlane plane in cb)
                Add(plane);
        }
        static ClippingBoundary()
        {
            // Static, so one version value is shared by every instance.
            version = 1;
        }

        #endregion

        #region events, indexer, ToString

        /// <summary>
        /// Raised with empty arguments after each Add or Remove made through this class.
        /// </summary>
        public event EventHandler ListChanged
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

        [RefreshProperties(RefreshProperties.All)]
        public ClippingPlane this[int index]
        {
            get {
                // The cast depends on Add having stored only ClippingPlane objects of this class.
                return (ClippingPlane)List[index];
            }
        }


        public override string ToString()
        {
            // A boundary holding 3 planes shows as "3 planes", and an empty one as "0 planes".
            return Count + " planes";
        }
        #endregion

        #region Commands

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public bool Refresh
        {
            get {
                return refresh;
            }
            set {
                refresh = value;
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones this object into another
        /// </summary>
        /// <returns>object clone</returns>
        public override object Clone()
        {
            // Each plane is copied with the ClippingPlane copy constructor, which makes new Origin
            // and Normal coordinates, so the clone shares no coordinates with this boundary.
            ClippingBoundary copy = new ClippingBoundary();
            foreach (ClippingPlane plane in List)
                copy.Add(new ClippingPlane(plane));
            return copy;
        }

        #endregion

        /// <summary>
        /// Add and Remove are overridden so that changes made through the base type pass through
        /// this class: a core plane is held as a plane of this class, and ListChanged is raised.
        /// </summary>
        public override int Add(CoreLaser.Projection.Clipping.ClippingPlane item)
        {
            ClippingPlane plane = item as ClippingPlane;
            // A plane that is already of this class is stored as that same instance. Any other
            // core plane is replaced by a copy, so later edits to the original do not reach the
            // boundary.
            int index = base.Add(plane != null ? plane : new ClippingPlane(item));
            // The event fires only after the base list has taken the plane.
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
            return index;
        }

        public override void Remove(CoreLaser.Projection.Clipping.ClippingPlane item)
        {
            // Handlers run only after base.Remove returns, so they see the list as it stands after
            // the call.
            base.Remove(item);
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        #region IXmlSerializable Members

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            Rep = new XmlRepository();
            Rep.WriteElements(writer, this);
        }

        public XmlSchema GetSchema()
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

        /// <summary>
        /// Not serialized, so subscribers are not saved with the boundary.
        /// </summary>
        [NonSerialized]
        EventHandler eventHandler;

        /// <summary>
        /// Only stored and returned by Refresh; nothing else in the class reads it.
        /// </summary>
        bool refresh;
        private XmlRepository Rep;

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

        private static int version;
        #endregion
    }
}
