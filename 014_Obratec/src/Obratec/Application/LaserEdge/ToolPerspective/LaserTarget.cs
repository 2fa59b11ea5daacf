using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Obratec.Application.LaserEdge.Methods;
using Obratec.Application.LaserEdge.Tool;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Projection.Projection2D;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.Interfaces;
using Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder;
using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.Logging;
using Obratec.Repository.Generic;
using Obratec.Repository.XmlRepository;
using Canvas2D = Obratec.CoreLaser.Projection.Projection2D.Progressive2D;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// The grid shows Name, ToolTarget, GalvoLocation, State and TargetTypes in that order, matched
    /// by name. ReadOnlyTest ties editing to ReadOnlyObject.
    /// </summary>
    [Serializable]
    [DisplayNameProperty("Name")]
    [TypeConverter( typeof(DynamicGridItemConverter))]
    [ReadOnlyTest("ReadOnlyObject")]
    [PropertyOrder("Name","ToolTarget","GalvoLocation","State","TargetTypes")]
    public class LaserTarget : BindingSource, IReadOnlyObject, IPersistentElements, IPersistentVersion, IXmlSerializable
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toolTarget">parent tool target</param>
        public LaserTarget(ToolTarget toolTarget)
        {
        }

        /// <summary>
        /// The parameterless constructor hands the main constructor a new ToolTarget. That way a
        /// LaserTarget built for XML or for binding is never without a tool target.
        /// </summary>
        public LaserTarget()
            : this(new ToolTarget())
        {
        }

        /// <summary>
        /// This sets the XML format version for all laser targets.
        /// </summary>
        static LaserTarget()
        {
            version = 1;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// ClearSavedTargetState, SaveTargetData and RestoreTargetData work on _storedGalvoLocation
        /// and _storedTargetState. Save before restoring, or there is nothing to restore.
        /// </summary>
        public void ClearSavedTargetState()
        {
        }

        public void SaveTargetData()
        {

        }

        public void RestoreTargetData()
        {

        }

        public void SetFixedIcon()
        {
        }

        /// <summary>
        /// The laser is passed in so the icon size can follow the search size for that laser.
        /// </summary>
        public void SetSearchSizeIcon(ILaser2D laser)
        {
        }

        /// <summary>
        /// The x and y arrays are paired by index, so they should be the same length. The scale
        /// factor is applied to the points.
        /// </summary>
        Polygon2D[] GetPolygon2D(double[] xValues, double[] yValues, double scale)
        {
            return null;
        }
        #endregion

        #region Properties

        [ReadOnly(true)]
        public virtual ToolTarget ToolTarget
        {
            get
            {
                return null;
            }
        }
        
        [ReadOnly(true)]
        public virtual TargetState State
        {
            get
            {
                return default(TargetState);
            }
            set
            {
            }
        }
        
        [Browsable(false)]
        public virtual ICoord2D GalvoLocation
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
        /// GalvoPosition is the read-only grid row for the galvo coordinate. GalvoLocation itself
        /// is hidden from the grid.
        /// </summary>
        [ReadOnly(true)]
        public virtual Coord2D GalvoPosition
        {
            get
            {
                return default(Coord2D);
            }
        }
        
        [Browsable(false)]
        public virtual Image Image
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Access to the images that will represent the laser target in the AssetView tool.
        /// </summary>
        [Browsable(false)]
        [Obsolete("This property has been provided for data binding only.")]
        public ITargetImage ImageData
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
        /// TargetTypes
        /// </summary>
        [Browsable(false)]
        public virtual TargetTypes TargetTypes
        {
            get
            {
                return default(TargetTypes);
            }
            set
            {
             
            }
        }

        /// <summary>
        /// Make this target a certification target.
        /// </summary>
        public bool CertificationTarget
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        
        /// <summary>
        /// Make this target a drift target.
        /// </summary>
        public bool DriftTarget
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        
        /// <summary>
        /// Position error settings.
        /// </summary>
        [Browsable(false)]
        public virtual TargetPositionError PositionError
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
        /// Display the target at this location.
        /// </summary>
        [Browsable(false)]
        public virtual bool DisplayLocation
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Display the target as this icon.
        /// </summary>
        [Browsable(false)]
        public virtual TextIcon2D Icon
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
        /// Options for target locating.
        /// </summary>
        [Browsable(false)]
        public virtual TargetLocationOptions LocationOptions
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

        #region events
        /// <summary>
        /// Locate this target.
        /// </summary>
        public virtual void Locate()
        {
        }

        [NonSerialized]
        Log vtkLog;
        /// <summary>
        /// Locating is the event for a locate request. It is stored in _locatingEvent.
        /// </summary>
        public event EventHandler Locating
        {
            add
            {
            }
            remove
            {
            }
        }

        #endregion

        #region LaserTarget interface

        /// <summary>
        /// Access to underlying data.
        /// </summary>
        [Browsable(false)]
        public LaserTargetData Data
        {
            get
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// This override picks up changes in bound sub-objects, such as the location options, so
        /// they can be passed on through this target's binding.
        /// </summary>
        protected override void Subproperty_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
        }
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

        public override string ToString()
        {
            return "";
        }

        #region class data

        private string LocationAsString;
        private string sep;
        private Hashtable t;
        private XmlRepository Rep;

        #endregion

        #region Test Functions

        /// <summary>
        /// The set assigns the drift and certification delegates so that each target can ask the
        /// set whether a change keeps the set valid.
        /// </summary>
        public TestDriftSettingValid driftTestFunction;

        public void SetDriftTestingDelegate(
            TestDriftSettingValid testDelegate)
        {
        }

        public TestCertificationSettingValid certificationTestFunction;

        public void SetCertificationTestingDelegate(
            TestCertificationSettingValid testDelegate)
        {
        }
        #endregion

        #region Data members
        /// <summary>
        /// This is a fixed scale used when icon polygons are built.
        /// </summary>
        private const int scale = 200;

        private TextIcon2D _targetIcon;
        private bool _displayLocation;
        private LaserTargetData _targetData;
        private TargetLocationOptions _locationOptions;
        private ToolTarget _toolTarget;
        /// <summary>
        /// The stored galvo location and state are left out of binary serialization. A copy does
        /// not bring back saved state.
        /// </summary>
        [NonSerialized]
        private Coord2D _storedGalvoLocation;
        [NonSerialized]
        private TargetState _storedTargetState;

        private EventHandler _locatingEvent;

        bool readOnlyObject;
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

        private static int version;
        #endregion
    }
}
