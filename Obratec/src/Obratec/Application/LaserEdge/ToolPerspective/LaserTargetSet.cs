using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;
using Obratec.LaserEdge.CustomPropertyGrid.ExpandableList;
using Obratec.Logging;
using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.Interfaces;
using Obratec.LaserEdge.CustomPropertyGrid.GridListAttributes;
using Obratec.Repository.Generic;
using Obratec.Repository.XmlRepository;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// A type safe collection of laser targets.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableListConverter))]
    [ReadOnlyTest("ReadOnlyObject")]
    public class LaserTargetSet : BindingList, IReadOnlyObject, IPersistentVersion, IXmlSerializable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new collection of laser targets.
        /// </summary>
        public LaserTargetSet()
        {
        }

        /// <summary>
        /// This sets the XML format version for all target sets.
        /// </summary>
        static LaserTargetSet()
        {
            version = 1;
        }

        #endregion

        #region Events

        /// <summary>
        /// Signal that the targets have drifted from their original positions.
        /// </summary>
        public event DriftedEventHandler TargetDrifted
        {
            add
            {
                _targetDrifted += value;
            }
            remove
            {
                _targetDrifted -= value;
            }
        }

        /// <summary>
        /// Raise the drifted event.
        /// </summary>
        /// <param name="arguments">Event arguments.</param>
        [Obsolete("This property has been provided for data binding only.")]
        public void RaiseDriftedEvent(DriftedEventArgs arguments)
        {
            if (_targetDrifted != null)
                _targetDrifted(this, arguments);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Integer indexed access to the collection.
        /// </summary>
        public LaserTarget this[int index]
        {
            get
            {
                return (LaserTarget)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// Indexer for access by name.
        /// </summary>
        /// <param name="targetName">Name of the target.</param>
        /// <returns>The named target, or null if target is missing.</returns>
        public LaserTarget this[string targetName]
        {
            get
            {
                foreach (LaserTarget target in this)
                {
                    if (target.ToString() == targetName)
                        return target;
                }
                return null;
            }
        }

        #endregion

        #region method overrides
        /// <summary>
        /// This runs for each item that is attached. It is where a target gets hooked to the set,
        /// including its validation delegates.
        /// </summary>
        protected override void AttachChildItem(object item)
        {
            LaserTarget target = (LaserTarget)item;
            target.SetDriftTestingDelegate(new Methods.TestDriftSettingValid(IsValidDriftSetting));
            target.SetCertificationTestingDelegate(new Methods.TestCertificationSettingValid(IsValidCertificationTargetSetting));
            base.AttachChildItem(item);
        }

        /// <summary>
        /// Changes in child targets come through here, so they can be passed on as changes of the
        /// list.
        /// </summary>
        protected override void SubItem_Changed(IBindingSource sender, string path, EventArgs arguments)
        {
            base.SubItem_Changed(sender, path, arguments);
        }

        /// <summary>
        /// Add is overridden so that every item added goes through this class's handling.
        /// </summary>
        public override int Add(object item)
        {
            if (!(item is LaserTarget))
                throw new ArgumentException("Only laser targets belong in a laser target set", "item");
            return base.Add(item);
        }

        /// <summary>
        /// Checks to validate drift setting for target: a target may stop being a drift target
        /// only while the others keep at least minimumDriftTargets.
        /// </summary>
        /// <param name="driftSetting">value to be set for target</param>
        /// <param name="target">target on which a change is to made</param>
        /// <returns></returns>
        public bool IsValidDriftSetting(bool driftSetting, object target)
        {
            if (driftSetting)
                return true;
            int others = 0;
            foreach (LaserTarget laserTarget in this)
            {
                if (laserTarget != target && laserTarget.DriftTarget)
                    others++;
            }
            return others >= minimumDriftTargets;
        }

        /// <summary>
        /// Checks to validate certification target setting for target: a target may stop being a
        /// certification target only while the others keep at least minimumCalibrationTargets.
        /// </summary>
        /// <param name="certSetting">value to be set for target</param>
        /// <param name="target">target on which a change is to made</param>
        /// <returns></returns>
        public bool IsValidCertificationTargetSetting(bool certSetting, object target)
        {
            if (certSetting)
                return true;
            int others = 0;
            foreach (LaserTarget laserTarget in this)
            {
                if (laserTarget != target && laserTarget.CertificationTarget)
                    others++;
            }
            return others >= minimumCalibrationTargets;
        }

        #endregion

        #region Class Data

        /// <summary>
        /// These are the least numbers of drift and calibration targets the set must keep.
        /// </summary>
        int minimumDriftTargets;
        int minimumCalibrationTargets;
        private DriftedEventHandler _targetDrifted;

        bool readOnlyObject;
        #endregion

        #region IReadOnlyObject Members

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
            object targets = this;
            Rep.CommonReadXml(reader, null, ref targets, null);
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

        private XmlRepository Rep;
        private static int version;
        #endregion
    }
}
