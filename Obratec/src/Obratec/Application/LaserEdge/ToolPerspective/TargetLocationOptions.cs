/*
 * Groups the settings used when locating a target: search and bracket sizes, step sizes, scan
 * sizes, laser mode, sensor threshold and timeout. Every setter stores the value as given and
 * raises a property change named after the property. Clone copies every field into a new object
 * without raising notifications, and LaserTarget uses it whenever options pass from one target to
 * another.
 */
using System;

using Obratec.CoreLaser.Lasers;
using Obratec.DataBinding;
using Obratec.LaserEdge.CustomPropertyGrid.Interfaces;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// Target location options.
    /// </summary>
    public class TargetLocationOptions : BindingSource, ICloneable
    {
        #region Constructor
        /// <summary>
        /// All settings start at zero or false, so a SearchSize of 0 gives LaserTarget a search
        /// icon collapsed to a point.
        /// </summary>
        public TargetLocationOptions()
        {
        }
        #endregion

        #region Properties

		/// <summary>
		/// Timeout
		/// </summary>
		public int Timeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				// No range check is made; any int, including zero or a negative value, is stored.
				_timeout = value;
				NotifyPropertyChanged("Timeout");
			}
		}

        /// <summary>
        /// Specify whether to use inverse retro or iterate algorithm for target locating.
        /// </summary>
        public bool InverseRetro
        {
            get
            {
                return _inverseRetro;
            }
            set
            {
                _inverseRetro = value;
                NotifyPropertyChanged("InverseRetro");
            }
        }

		/// <summary>
		/// Laser projection mode.
		/// </summary>
		public LaserProjectionMode LaserMode
		{
			get
			{
				return _laserMode;
			}
			set
			{
				_laserMode = value;
				NotifyPropertyChanged("LaserMode");
			}
		}

		/// <summary>
		/// Sensor threshold.
		/// </summary>
		public uint SensorThreshold
		{
			get
			{
				return _sensorThreshold;
			}
			set
			{
				// As a uint it can hold 0 to 4294967295; no other limit is checked.
				_sensorThreshold = value;
				NotifyPropertyChanged("SensorThreshold");
			}
		}

        /// <summary>
        /// Distance of bracket spiral in millimeters.
        /// </summary>
        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
                NotifyPropertyChanged("Distance");
            }
        }

        /// <summary>
        /// Initial search size.
        /// </summary>
        public double SearchSize
        {
            get
            {
                return _searchSize;
            }
            set
            {
                // LaserTarget.SetSearchSizeIcon draws a square with this side length, centred on
                // the target.
                _searchSize = value;
                NotifyPropertyChanged("SearchSize");
            }
        }

        /// <summary>
        /// Search step size in galvo click units.
        /// </summary>
        public ushort SearchStepSize
        {
            get
            {
                return _searchStep;
            }
            set
            {
                // Like the other ushort settings, the type limits it to 0 to 65535, and nothing
                // else is checked.
                _searchStep = value;
                NotifyPropertyChanged("SearchStepSize");
            }
        }

        /// <summary>
        /// Do fine search after bracket search.
        /// </summary>
        public bool FineSearch
        {
            get
            {
                return _slowSearch;
            }
            set
            {
                // The property is FineSearch but its field is _slowSearch; Clone copies that
                // field.
                _slowSearch = value;
                NotifyPropertyChanged("FineSearch");
            }
        }

        /// <summary>
        /// Bracket minimum box size in galvo click units.
        /// </summary>
        public ushort BracketMinBoxSize
        {
            get
            {
                return _bracketMinBoxSize;
            }
            set
            {
                _bracketMinBoxSize = value;
                NotifyPropertyChanged("BracketMinBoxSize");
            }
        }

        /// <summary>
        /// Bracket repeat setting.
        /// </summary>
        public ushort BracketRepeat
        {
            get
            {
                return _bracketRepeat;
            }
            set
            {
                _bracketRepeat = value;
                NotifyPropertyChanged("BracketRepeat");
            }
        }

        /// <summary>
        /// Bracket step size setting.
        /// </summary>
        public ushort BracketStepSize
        {
            get
            {
                return _bracketStep;
            }
            set
            {
                _bracketStep = value;
                NotifyPropertyChanged("BracketStepSize");
            }
        }

        /// <summary>
        /// Scan grid size.
        /// </summary>
        public ushort ScanGridSize
        {
            get
            {
                return _scanGridSize;
            }
            set
            {
                _scanGridSize = value;
                NotifyPropertyChanged("ScanGridSize");
            }
        }

        /// <summary>
        /// Fine scan bracket size.
        /// </summary>
        public ushort FineScanBracketSize
        {
            get
            {
                return _fineScanBracketSize;
            }
            set
            {
                _fineScanBracketSize = value;
                NotifyPropertyChanged("FineScanBracketSize");
            }
        }

        /// <summary>
        /// Scan margin.
        /// </summary>
        public ushort ScanMargin
        {
            get
            {
                return _scanMargin;
            }
            set
            {
                _scanMargin = value;
                NotifyPropertyChanged("ScanMargin");
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// A copy of the options, without this object's listeners.
        /// </summary>
        public object Clone()
        {
            // Fields are copied directly, so no change notifications fire. A setting added to this
            // class must also be copied here, or clones will lose it.
            TargetLocationOptions copy = new TargetLocationOptions();
            copy._inverseRetro = _inverseRetro;
            copy._searchSize = _searchSize;
            copy._distance = _distance;
            copy._slowSearch = _slowSearch;
            copy._searchStep = _searchStep;
            copy._bracketStep = _bracketStep;
            copy._bracketRepeat = _bracketRepeat;
            copy._bracketMinBoxSize = _bracketMinBoxSize;
            copy._scanGridSize = _scanGridSize;
            copy._fineScanBracketSize = _fineScanBracketSize;
            copy._scanMargin = _scanMargin;
            copy._laserMode = _laserMode;
            copy._sensorThreshold = _sensorThreshold;
            copy._timeout = _timeout;
            return copy;
        }

        #endregion

        #region Data Members

        private bool _inverseRetro;
        private double _searchSize;
        private double _distance;
        private bool _slowSearch;
        private ushort _searchStep;
        private ushort _bracketStep;
        private ushort _bracketRepeat;
        private ushort _bracketMinBoxSize;
        private ushort _scanGridSize;
        private ushort _fineScanBracketSize;
        private ushort _scanMargin;
		private LaserProjectionMode _laserMode;
		private uint _sensorThreshold;
		private int _timeout;
        #endregion

    }
}
