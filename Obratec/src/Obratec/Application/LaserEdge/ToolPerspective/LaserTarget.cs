/*
 * Represents one target as a laser sees it. It links a ToolTarget, the point on the tool, to a
 * LaserTargetData that holds the galvo location, state, type flags, image and position error, and
 * to the options used to locate the target. The tool target and the location options are attached
 * as child properties, and when the tool target reports a change, its name and location are copied
 * into the data. Setting or clearing the certification and drift flags is checked by test
 * delegates that a LaserTargetSet installs. The class also keeps a one-step snapshot of galvo
 * location and state, builds icons for drawing, and persists itself as a key table.
 */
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
            _toolTarget = toolTarget;
            // The data starts with the tool target's current name and location.
            _targetData = new LaserTargetData(toolTarget);
            _locationOptions = new TargetLocationOptions();
            // New targets are displayed by default.
            _displayLocation = true;
            // Attaching the tool target is what lets Subproperty_PropertyChanged see it as the
            // sender and keep the data's name and location in step.
            AttachChildProperty("ToolTarget");
            AttachChildProperty("LocationOptions");
        }

        /// <summary>
        /// Creates a new, unnamed ToolTarget, so ToString gives null until that target is named.
        /// </summary>
        public LaserTarget()
            : this(new ToolTarget())
        {
        }

        static LaserTarget()
        {
            // Static, so every LaserTarget shares one version value.
            version = 1;
        }
        #endregion

        #region Public Methods

        public void ClearSavedTargetState()
        {
            // After this, RestoreTargetData does nothing until SaveTargetData is called again.
            _storedGalvoLocation = null;
            _storedTargetState = TargetState.Unknown;
        }

        public void SaveTargetData()
        {
            // The galvo location is copied, so later moves of the target do not alter the
            // snapshot.
            _storedGalvoLocation = GalvoLocation == null ? null : new Coord2D(GalvoLocation);
            _storedTargetState = State;
        }

        public void RestoreTargetData()
        {
            // The saved location decides whether anything is restored: a snapshot taken while
            // GalvoLocation was null restores neither the location nor the state.
            if (_storedGalvoLocation == null)
                return;
            // Restoring goes through the setters, so both changes are announced; the snapshot is
            // kept and can be restored again.
            GalvoLocation = _storedGalvoLocation;
            State = _storedTargetState;
        }

        /// <summary>
        /// With scale 200 the points are (-200,0), (200,0), (0,0), (0,200), (0,-200): one path
        /// across, back to the centre, then up and down. The label is the tool target's name at the
        /// time of the call, so a later rename does not change the icon.
        /// </summary>
        public void SetFixedIcon()
        {
            // A cross of fixed size.
            Icon = new TextIcon2D(ToString(), GetPolygon2D(new double[] {-1, 1, 0, 0, 0}, new double[] {0, 0, 0, 1, -1}, scale));
        }

        /// <summary>
        /// The laser is passed in so the icon size can follow the search size for that laser: the
        /// icon is a square of the search size (galvo units) around the target.
        /// </summary>
        public void SetSearchSizeIcon(ILaser2D laser)
        {
            // With SearchSize 10, half is 5 and the path runs (-5,-5), (5,-5), (5,5), (-5,5) and
            // back to (-5,-5) at scale 1; a SearchSize of 0 collapses the square to a point.
            double half = _locationOptions.SearchSize / 2;
            Icon = new TextIcon2D(ToString(), GetPolygon2D(new double[] {-half, half, half, -half, -half}, new double[] {-half, -half, half, half, -half}, 1.0));
        }

        /// <summary>
        /// Pairs xValues[i] with yValues[i], multiplies both by scale and returns a single polygon.
        /// The point count comes from xValues, so yValues must be at least as long.
        /// </summary>
        Polygon2D[] GetPolygon2D(double[] xValues, double[] yValues, double scale)
        {
            ICoord2D[] points = new ICoord2D[xValues.Length];
            for (int i = 0; i < points.Length; i++)
                points[i] = new Coord2D(xValues[i] * scale, yValues[i] * scale);
            return new Polygon2D[] {new Polygon2D(points)};
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only; only the constructor and a PersistentElements load set the tool target.
        /// </summary>
        [ReadOnly(true)]
        public virtual ToolTarget ToolTarget
        {
            get
            {
                return _toolTarget;
            }
        }
        
        /// <summary>
        /// State, GalvoLocation, TargetTypes, PositionError and ImageData all live in the
        /// LaserTargetData, so replacing that object, as a PersistentElements load does, replaces
        /// them too.
        /// </summary>
        [ReadOnly(true)]
        public virtual TargetState State
        {
            get
            {
                return _targetData.State;
            }
            set
            {
                _targetData.State = value;
                NotifyPropertyChanged("State");
            }
        }
        
        [Browsable(false)]
        public virtual ICoord2D GalvoLocation
        {
            get
            {
                return _targetData.GalvoLocation;
            }
            set
            {
                // The data stores a copy of the location, or null; the getter returns that stored
                // copy.
                _targetData.GalvoLocation = value;
                NotifyPropertyChanged("GalvoLocation");
            }
        }
        
        [ReadOnly(true)]
        public virtual Coord2D GalvoPosition
        {
            get
            {
                // Returns a new copy on every read, so edits to it cannot move the target; null
                // while no galvo location is set.
                return _targetData.GalvoLocation == null ? null : new Coord2D(_targetData.GalvoLocation);
            }
        }
        
        [Browsable(false)]
        public virtual Image Image
        {
            get
            {
                // Null when there is no image data; otherwise GetImage is called on every read.
                return _targetData.Image == null ? null : _targetData.Image.GetImage();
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
                return _targetData.Image;
            }
            set
            {
                _targetData.Image = value;
                NotifyPropertyChanged("ImageData");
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
                return _targetData.TargetType;
            }
            set
            {
                _targetData.TargetType = value;
                NotifyPropertyChanged("TargetTypes");
            }
        }

        /// <summary>
        /// Make this target a certification target.
        /// </summary>
        public bool CertificationTarget
        {
            get
            {
                // True when the Certification bit is among the type flags.
                return (TargetTypes & TargetTypes.Certification) != 0;
            }
            set
            {
                // The delegate is asked with the requested value before any change, and if it
                // refuses, the flags stay as they were. A LaserTargetSet's delegate accepts true
                // and accepts false only while enough other certification targets remain.
                if (certificationTestFunction != null && !certificationTestFunction(value, this))
                    throw new ArgumentException("The target set needs this certification target", "value");
                // Only the Certification bit changes: with Certification and Drift both set,
                // clearing gives Drift alone.
                TargetTypes = value ? TargetTypes | TargetTypes.Certification : TargetTypes & ~TargetTypes.Certification;
            }
        }
        
        /// <summary>
        /// Make this target a drift target.
        /// </summary>
        public bool DriftTarget
        {
            get
            {
                return (TargetTypes & TargetTypes.Drift) != 0;
            }
            set
            {
                // The same rule as CertificationTarget, using the drift delegate and the Drift
                // bit.
                if (driftTestFunction != null && !driftTestFunction(value, this))
                    throw new ArgumentException("The target set needs this drift target", "value");
                TargetTypes = value ? TargetTypes | TargetTypes.Drift : TargetTypes & ~TargetTypes.Drift;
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
                return _targetData.PositionError;
            }
            set
            {
                _targetData.PositionError = value;
                NotifyPropertyChanged("PositionError");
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
                return _displayLocation;
            }
            set
            {
                _displayLocation = value;
                NotifyPropertyChanged("DisplayLocation");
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
                return _targetIcon;
            }
            set
            {
                _targetIcon = value;
                NotifyPropertyChanged("Icon");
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
                return _locationOptions;
            }
            set
            {
                // The old options are detached before the swap and the new ones attached after it,
                // so only the current options object stays attached as a child.
                DetachChildProperty("LocationOptions");
                _locationOptions = value;
                AttachChildProperty("LocationOptions");
                NotifyPropertyChanged("LocationOptions");
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Locate this target.
        /// </summary>
        public virtual void Locate()
        {
            // Only raises Locating and does no searching itself; with no subscribers, nothing
            // happens.
            if (_locatingEvent != null)
                _locatingEvent(this, EventArgs.Empty);
        }

        [NonSerialized]
        Log vtkLog;
        public event EventHandler Locating
        {
            add
            {
                _locatingEvent += value;
            }
            remove
            {
                _locatingEvent -= value;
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
                // Returns the live data object, not a copy, so changes made through it bypass this
                // class's notifications.
                return _targetData;
            }
        }
        #endregion

        protected override void Subproperty_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
            // A renamed or moved tool target renames or moves this target's data.
            if (sender == _toolTarget)
            {
                // Name and location are copied from the tool target on any of its changes,
                // whatever the property path; the base handler then passes the change on.
                _targetData.Name = _toolTarget.Name;
                _targetData.ToolLocation = _toolTarget.Location;
            }
            base.Subproperty_PropertyChanged(sender, propertyPath, arguments);
        }
        public System.Collections.ArrayList GetPersistantData(System.Collections.ArrayList dataList)
        {
            // The copy shares this target's ToolTarget instance, while the data and options are
            // cloned. Its fields are set directly, so no notifications fire.
            LaserTarget laserTarget = new LaserTarget(_toolTarget);
            laserTarget._targetData = (LaserTargetData)_targetData.Clone();
            laserTarget._locationOptions = (TargetLocationOptions)_locationOptions.Clone();
            laserTarget._displayLocation = _displayLocation;
            dataList.Add(laserTarget);
            return dataList;
        }

        /// <summary>
        /// To persist the data in the XML file.
        /// </summary>
        /// <param name="data">data set which needs to be persisted.</param>
        public void SetPersistantData(object data)
        {
            LaserTarget laserTarget = (LaserTarget)data;
            // Values pass through setters, so each change is announced; the TargetTypes setter
            // does not consult the drift or certification delegates. The tool target, image,
            // position error and icon are not copied.
            TargetTypes = laserTarget.TargetTypes;
            GalvoLocation = laserTarget.GalvoLocation;
            State = laserTarget.State;
            DisplayLocation = laserTarget.DisplayLocation;
            // Cloned so that the two targets never share one options object.
            LocationOptions = (TargetLocationOptions)laserTarget.LocationOptions.Clone();
        }

        public override string ToString()
        {
            // An empty string when there is no tool target.
            return _toolTarget == null ? "" : _toolTarget.Name;
        }

        #region class data

        private string LocationAsString;
        private string sep;
        private Hashtable t;
        private XmlRepository Rep;

        #endregion

        #region Test Functions

        /// <summary>
        /// LaserTargetSet installs its IsValidDriftSetting here when a target is attached to the
        /// set. The field is public, so it can also be assigned directly.
        /// </summary>
        public TestDriftSettingValid driftTestFunction;

        public void SetDriftTestingDelegate(
            TestDriftSettingValid testDelegate)
        {
            driftTestFunction = testDelegate;
        }

        /// <summary>
        /// LaserTargetSet installs its IsValidCertificationTargetSetting here in the same way.
        /// </summary>
        public TestCertificationSettingValid certificationTestFunction;

        public void SetCertificationTestingDelegate(
            TestCertificationSettingValid testDelegate)
        {
            certificationTestFunction = testDelegate;
        }
        #endregion

        #region Data members
        /// <summary>
        /// Used only by SetFixedIcon, where it sets each arm of the cross to 200 units.
        /// </summary>
        private const int scale = 200;

        private TextIcon2D _targetIcon;
        private bool _displayLocation;
        private LaserTargetData _targetData;
        private TargetLocationOptions _locationOptions;
        private ToolTarget _toolTarget;
        /// <summary>
        /// The snapshot is not serialized, so it is not kept when the target is serialized.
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
                // The same keys that PersistentElements reads and writes.
                return new string[] {"ToolTarget", "TargetTypes", "GalvoLocation", "State", "DisplayLocation", "LocationOptions"};
            }
        }

        [Browsable(false)]
        public Hashtable PersistentElements
        {
            get
            {
                t = new Hashtable();
                // The tool target goes in as the object itself, not a copy.
                t["ToolTarget"] = _toolTarget;
                t["TargetTypes"] = TargetTypes;
                t["GalvoLocation"] = GalvoLocation;
                t["State"] = State;
                t["DisplayLocation"] = _displayLocation;
                t["LocationOptions"] = _locationOptions;
                return t;
            }
            set
            {
                t = value;
                // Order matters here. The old tool target is detached, the new one assigned, and a
                // fresh LaserTargetData built from it before anything else is set, because the
                // setters below write into _targetData and values set into the old data would be
                // lost. The new data also drops any image and position error held before.
                DetachChildProperty("ToolTarget");
                _toolTarget = (ToolTarget)t["ToolTarget"];
                _targetData = new LaserTargetData(_toolTarget);
                AttachChildProperty("ToolTarget");
                TargetTypes = (TargetTypes)t["TargetTypes"];
                GalvoLocation = (ICoord2D)t["GalvoLocation"];
                State = (TargetState)t["State"];
                DisplayLocation = (bool)t["DisplayLocation"];
                // Set through the setter, so the previous options are detached and the loaded ones
                // attached.
                LocationOptions = (TargetLocationOptions)t["LocationOptions"];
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
                // Static, so this changes the version for every LaserTarget.
                version = value;
            }
        }

        private static int version;
        #endregion
    }
}
