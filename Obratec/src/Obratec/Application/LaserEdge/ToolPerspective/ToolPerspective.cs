/*
 * Holds one tool perspective's stored data (laser mount, clipper set, target set, laser position
 * and calibrator) together with transient display options, and exposes them to data binding and
 * the custom property grid. Setters of the display options raise NotifyPropertyChanged so bound
 * views follow, and replacing the clipper set or the laser mount starts a new, empty manual
 * clipper list. Persistence runs through two paths: GetPersistantData/SetPersistantData move the
 * whole instance, and PersistentElements maps five fixed keys to the stored members. Its setter
 * assigns them through the same setters, so their side effects still run. Two events, for
 * evaluating certification targets and for auto-calibration, are raised on demand and are skipped
 * when nobody subscribes.
 */
using System;
using System.Collections;
using Obratec.DataBinding;
using System.ComponentModel;
using Microsoft.DirectX;
using Obratec.Logging;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.CoreLaser.Projection.FocusMonitoring;
using Obratec.CoreLaser.Projection.Display3D;
using Obratec.CoreLaser.Targets;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Common;
using Obratec.Application.LaserEdge;
using Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes;
using Obratec.LaserEdge.CustomPropertyGrid.ExpandableList;
using Obratec.Application.LaserEdge.Tool;
using Obratec.Repository.XmlRepository;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
	/// <summary>
	/// Summary description for ToolPerspective.
	/// </summary>
	[Serializable()]
	[DisplayNameProperty("LaserMount")]
	//binds to inner property _laserMount so the property grid does not display property text above expandable item
	[TypeConverter(typeof(Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem.DynamicGridItemConverter))]
	public class ToolPerspective : BindingSource, IPersistentElements, IPersistentVersion
	{
		#region Member Definitions
		//these fields are stored
		private LaserPosition _laserPosition = null;
		/// <summary>
		/// Starts as an empty set rather than null, so Clippers and PersistentElements yield a set
		/// until a caller assigns something else.
		/// </summary>
		private Obratec.CoreLaser.Projection.Clipping.ClipperSet _clippers = new Obratec.CoreLaser.Projection.Clipping.ClipperSet();
		private LaserMount.LaserMount _laserMount = new Obratec.Application.LaserEdge.LaserMount.LaserMount();
		/// <summary>
		/// Iterated by SaveTargetGalvoLocationsAndState and RestoreTargetGalvoLocationsAndState,
		/// and replaced as a whole by the Targets setter.
		/// </summary>
		protected LaserTargetSet _targets = new LaserTargetSet();

		private bool _ignoreClipZones = false;
        /// <summary>
        /// Public field. The Calibrator property and MinimumTargetsForAlignment read it, and
        /// SetPersistantData and the PersistentElements setter fill it.
        /// </summary>
        public Calibrator _calibrator = null;
          
		//display options are transient
		private FocusMode _focusMode = FocusMode.relative;
		private double _focusSize = 0.15;
		private Obratec.CoreLaser.Projection.Clipping.ClipperSet _emptySet = new Obratec.CoreLaser.Projection.Clipping.ClipperSet();

		//events published
		private EventHandler _evaluateCertTargets;
		/// <summary>
		/// Delegate behind AutoCalibrating. Its add and remove accessors are synchronized on this
		/// instance.
		/// </summary>
		private EventHandler _autoCalibrating;

		//not freezable
		protected bool loadingData = true;

		/// <summary>
		/// Null until Clippers or LaserMount is first assigned, so ManualClippers can return null
		/// on a fresh instance.
		/// </summary>
		protected ManualClipperList manualClipperList = null;
		#endregion

        #region Constructors
        public ToolPerspective() {}
        #endregion

        #region Methods
		#region Public Methods
		/// <summary>
		/// Each target saves its own state. RestoreTargetGalvoLocationsAndState walks the same set
		/// and asks each target to restore it.
		/// </summary>
		public void SaveTargetGalvoLocationsAndState()
		{
			foreach (LaserTarget target in _targets)
				target.SaveTargetData();
		}

		public void RestoreTargetGalvoLocationsAndState()
		{
			foreach (LaserTarget target in _targets)
				target.RestoreTargetData();
		}
		#endregion
		#region Public Events
		public event EventHandler EvaluatingCertificationTargets
		{
			add
			{
				_evaluateCertTargets += value;
			}

			remove
			{
				_evaluateCertTargets -= value;
			}
		}

		/// <summary>
		/// Handlers run synchronously on the caller's thread. The null check lets the call pass
		/// quietly when no one has subscribed.
		/// </summary>
		public void EvaluateCertificationTargets()
		{
			if (_evaluateCertTargets == null)
				return;
			_evaluateCertTargets(this, EventArgs.Empty);
		}
		#endregion
		#endregion

		#region Public Properties
		#region Projector
		#region Perspective Properties
		[Browsable(false)]
		public virtual FocusMode FocusMode
		{
			get { return _focusMode; }
			set 
			{
				_focusMode = value;
				NotifyPropertyChanged("FocusMode");
			}
		}

		/// <summary>
		/// Passes straight through to the calibrator. With no calibrator the getter reports 0 and a
		/// value that is set is dropped.
		/// </summary>
		[TypeConverter(typeof (MinimumTargetConverter))]
		public virtual int MinimumTargetsForAlignment
		{
			get 
			{
				if (Calibrator != null)
				{
					Calibrator cal = this.Calibrator;
					return cal.MinimumTargetsForAlignment;
				}
				return 0;
			}
			set 
			{
				if (Calibrator != null)
				{
					Calibrator cal = this.Calibrator;
					cal.MinimumTargetsForAlignment = value;
				}
			}
		}

		[Browsable(false)]
		public virtual double FocusSize
		{
			get { return _focusSize; }
			set 
			{
				_focusSize = value;
				NotifyPropertyChanged("FocusSize");
			}
		}

		[Browsable(false)]
		public virtual bool IgnoreClipZones
		{
			get {return _ignoreClipZones;}
			set 
			{
				_ignoreClipZones = value;
				NotifyPropertyChanged("IgnoreClipZones");
			}
		}

		[TypeConverter(typeof(ExpandableListConverter))]
		[Editor(typeof(System.Drawing.Design.UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual Obratec.CoreLaser.Projection.Clipping.ClipperSet Clippers
		{
			// The new set is stored first, then the manual clipper list is recreated before the
			// notification, so listeners already see the empty list.
			get { return _clippers; }
			set 
			{
				_clippers = value;
				RecreateManualClipperList();
				NotifyPropertyChanged("Clippers");
			}
		}
		#endregion
		#endregion

		[Browsable(false)]
		public virtual LaserMount.LaserMount LaserMount
		{
			get 
			{
				return _laserMount;
			}

			// Acts only on a different reference, so assigning the same mount keeps the existing
			// manual clippers. This setter raises no property change.
			set 
			{
				if (_laserMount != value)
				{
					_laserMount = value;
					
					//recreate manual clipper targets
					RecreateManualClipperList();
				}
			                         
			}
		}
				
		[ReadOnlyTest("ReadOnlyObject")]
		[TypeConverter(typeof(ExpandableListConverter))]
		[Editor(typeof(System.Drawing.Design.UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual LaserTargetSet Targets
		{
			get { return _targets; }
			// Replaces the target set without raising a notification and without touching the
			// manual clipper list.
			set 
			{
				_targets = value;			
			}
		}
	
		
		/// <summary>
		/// Read-only here. Only SetPersistantData and the PersistentElements setter change it.
		/// </summary>
		[Browsable(false)]
		public virtual LaserPosition LaserPosition
		{
			get { return _laserPosition; }
		}

		[Browsable(false)]
		public virtual Obratec.Application.LaserEdge.LaserMount.Calibrator Calibrator
		{
			get { return _calibrator; }
		}
        #region Events
        /// <summary>
        /// The AutoCalibrating event is defined using explicit syntax
        /// so that we can make it synchronized.  Otherwise, threads
        /// could interfer with each other while adding or removing
        /// subscribers
        /// </summary>
        public event EventHandler AutoCalibrating
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add 
            {
                // The first subscriber is stored directly, and later ones are combined onto it.
                if (_autoCalibrating == null)
                {
                    _autoCalibrating = value;
                    return;
                }
                _autoCalibrating += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove                    
            {
                _autoCalibrating -= value;
            }
        }
        #endregion
        #endregion

		#region Public Methods
        /// <summary>
        /// Every subscriber runs synchronously, in subscription order, before this returns. With no
        /// subscribers it does nothing.
        /// </summary>
        public void AutoCalibrate()
        {
            if (_autoCalibrating == null) //nobody is listening
            {
                return;
            }
            _autoCalibrating(this, EventArgs.Empty);
          
        }
		#endregion

		#region IPersistentView Implementation
		
        //toolperspective
        public virtual ArrayList GetPersistantData(ArrayList dataList)
        {
            //the instance of Tool Perspective for serialization
            ToolPerspective toolPerspective = this;

            //No Transient Attributes are Defined for this object so Just add it as it is.
            dataList.Add(toolPerspective);

            // Returns the caller's list with this instance appended, so dataList must not be null.
            return dataList;
        }

        /// <summary>
        /// Throws InvalidCastException unless data is a ToolPerspective. LaserMount and Clippers
        /// are assigned first, so the manual clipper list ends up new and empty.
        /// </summary>
        public virtual void SetPersistantData(object data, Tool.Tool tool)
        {
            ToolPerspective toolPerspective = (ToolPerspective)data;
            this.LaserMount = toolPerspective.LaserMount;
            this.Clippers = toolPerspective.Clippers;
            this.Targets = toolPerspective.Targets;
            this._laserPosition = toolPerspective.LaserPosition;
            this._calibrator = toolPerspective.Calibrator;
        }

		#endregion 
		#region Public Properties
		#region Clipping
		[Browsable(false)]
		public ManualClipperList ManualClippers
		{
			get
			{
				return manualClipperList;
			}

			set
			{
				manualClipperList = value;
			}
		}
		#endregion
		#endregion


		#region Protected Methods

		/// <summary>
		/// A new mount or clipper set starts with no manual clippers of its own.
		/// </summary>
		protected void RecreateManualClipperList()
		{
			manualClipperList = new ManualClipperList();
		}


		#region Freezable
		[Browsable(false)]
		public string[] ElementOrder
		{
			//these are the (sub)elements that are frozen
			get 
			{ 
				// A new array on every call, with LaserMount as its only element.
				return new string[] {"LaserMount"};
			}
		}
		#endregion
		#endregion

        #region IPersistentElements Members

        /// <summary>
        /// Created on first read of PersistentElements and kept afterwards. The setter replaces it
        /// with the table it is given.
        /// </summary>
        private Hashtable persistentElements;

        [Browsable(false)]
        public virtual Hashtable PersistentElements
        {
            get
            {
                //needs to be initialized otherwise it'll throw an exception when we try and write it
                if (persistentElements == null)
                {
                    persistentElements = new Hashtable();
                }
                // Every read refreshes all five entries from the current members. The key
                // "Laserposition" must keep this exact casing to match the setter.
                persistentElements["LaserMount"] = this.LaserMount;
                persistentElements["Targets"] = this.Targets;
                persistentElements["Clippers"] = this.Clippers;
                persistentElements["Laserposition"] = this.LaserPosition;
                persistentElements["Calibrator"] = this.Calibrator;
                return persistentElements;
            }
            set
            {
                // A key missing from the table reads as null, so the matching member becomes null.
                this.persistentElements = value;
                this.LaserMount = (LaserMount.LaserMount)persistentElements["LaserMount"];
                this.Targets = (LaserTargetSet)persistentElements["Targets"];
                this.Clippers = ((Obratec.CoreLaser.Projection.Clipping.ClipperSet)persistentElements["Clippers"]);
                this._laserPosition = (LaserPosition)persistentElements["Laserposition"];
                this._calibrator = (Calibrator)persistentElements["Calibrator"];
            }
        }

        #endregion

        #region IPersistentVersion Members

        /// <summary>
        /// Static, so the value is shared by every instance; setting Version on one changes what
        /// all of them report.
        /// </summary>
        static int version = 1;
        [NonSerialized()]
        private Obratec.Logging.Log vtkLog;

        [Browsable(false)]
        public int Version
        {
            get
            {
                return ToolPerspective.version;
            }
            set
            {
                ToolPerspective.version = value;
            }
        }

        #endregion
	}

}
