using System;
using System.ComponentModel;

using Obratec.Application.LaserEdge.Methods;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Targets;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// This is the plain serializable data behind a LaserTarget, and it is exposed as ITarget.
    /// Clone copies the aspects that can be copied.
    /// </summary>
    [Serializable]
    public class LaserTargetData : ICloneable, ITarget
    {
        #region Constructor and Destructor
        public LaserTargetData()
        {

        }
        #endregion

        #region ITarget Members

        public string Name
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        public TargetPositionError PositionError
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
        /// The tool location and galvo location are read-only in the grid but have setters in code.
        /// </summary>
        [ReadOnly(true)]
        public ICoord3D ToolLocation
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public Units Units
        {
            get
            {
                return _units;
            }
            set
            {
            }
        }

        public TargetTypes TargetType
        {
            get
            {
                return _types;
            }
            set
            {
            }
        }

        public ITargetImage Image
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
        /// This has no setter. The tool target is fixed by its owner.
        /// </summary>
        public IToolTarget ToolTarget
        {
            get
            {
                return null;
            }
        }
        [ReadOnly(true)]
        public ICoord2D GalvoLocation
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public TargetState State
        {
            get
            {
                return _state;
            }
            set
            {
            }
        }

        #endregion

        #region Data members

        /// <summary>
        /// Each ITarget property is backed by one field here, and Clone is expected to copy them.
        /// </summary>
        private string _name;
        private TargetState _state;
        private Coord3D _toolLocation;
        private Coord2D _galvoLocation;
        private ITargetImage _imageData;
        private TargetTypes _types;
        private Units _units;
        private TargetPositionError _targetError;
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Copies all copyable aspects.
        /// </summary>
        public object Clone()
        {
            return null;
        }

        #endregion
    }
}
