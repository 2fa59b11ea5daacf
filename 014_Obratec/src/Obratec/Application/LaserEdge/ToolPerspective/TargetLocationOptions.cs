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
				return 0;
			}
			set
			{
			}
		}

        /// <summary>
        /// Specify whether to use inverse retro or iterate algorithm for target locating.
        /// </summary>
        public bool InverseRetro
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
			}
		}

		/// <summary>
		/// Sensor threshold.
		/// </summary>
		public uint SensorThreshold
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
            }
        }

        /// <summary>
        /// Search step size in galvo click units.
        /// </summary>
        public ushort SearchStepSize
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
        /// Do fine search after bracket search.
        /// </summary>
        public bool FineSearch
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
        /// Bracket minimum box size in galvo click units.
        /// </summary>
        public ushort BracketMinBoxSize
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
        /// Bracket repeat setting.
        /// </summary>
        public ushort BracketRepeat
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
        /// Bracket step size setting.
        /// </summary>
        public ushort BracketStepSize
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
        /// Scan grid size.
        /// </summary>
        public ushort ScanGridSize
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
        /// Fine scan bracket size.
        /// </summary>
        public ushort FineScanBracketSize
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
        /// Scan margin.
        /// </summary>
        public ushort ScanMargin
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

        #region ICloneable Members

        public object Clone()
        {
            return null;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Each property is backed by one field. FineSearch is kept in _slowSearch and
        /// SearchStepSize in _searchStep.
        /// </summary>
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
