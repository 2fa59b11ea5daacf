/*
 * Plain data for one laser target: name, tool location, galvo location, state, type flags, units,
 * image and position error, along with a link to the IToolTarget it came from. Coordinates are
 * copied as they come in, and Clone gives a copy with its own coordinates. None of the setters
 * raise notifications.
 */
using System;
using System.ComponentModel;

using Obratec.Application.LaserEdge.Methods;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Targets;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    [Serializable]
    public class LaserTargetData : ICloneable, ITarget
    {
        #region Constructor and Destructor
        /// <summary>
        /// Leaves every member at its default, including a null ToolTarget.
        /// </summary>
        public LaserTargetData()
        {

        }

        /// <summary>
        /// Data for a target of the given tool target, named and placed as it is.
        /// </summary>
        public LaserTargetData(IToolTarget toolTarget)
        {
            // Name and location are taken once, here. Later changes to the tool target reach this
            // object only when Name and ToolLocation are set again, as LaserTarget does.
            _toolTarget = toolTarget;
            _name = toolTarget.Name;
            ToolLocation = toolTarget.Location;
        }
        #endregion

        #region ITarget Members

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public TargetPositionError PositionError
        {
            get
            {
                return _targetError;
            }
            set
            {
                _targetError = value;
            }
        }

        [ReadOnly(true)]
        public ICoord3D ToolLocation
        {
            get
            {
                return _toolLocation;
            }
            set
            {
                // Stores a copy, or null; the getter returns that stored copy.
                _toolLocation = value == null ? null : new Coord3D(value);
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
                _units = value;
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
                _types = value;
            }
        }

        public ITargetImage Image
        {
            get
            {
                return _imageData;
            }
            set
            {
                _imageData = value;
            }
        }
        /// <summary>
        /// Set only by the constructor; there is no setter.
        /// </summary>
        public IToolTarget ToolTarget
        {
            get
            {
                return _toolTarget;
            }
        }
        [ReadOnly(true)]
        public ICoord2D GalvoLocation
        {
            get
            {
                return _galvoLocation;
            }
            set
            {
                // Stores a copy, or null, in the same way as ToolLocation.
                _galvoLocation = value == null ? null : new Coord2D(value);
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
                _state = value;
            }
        }

        #endregion

        #region Data members

        private string _name;
        private TargetState _state;
        private Coord3D _toolLocation;
        private Coord2D _galvoLocation;
        private ITargetImage _imageData;
        private TargetTypes _types;
        private Units _units;
        private TargetPositionError _targetError;
        private IToolTarget _toolTarget;
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Copies all copyable aspects.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone shares every reference, so the two coordinates are set again through
            // their setters, which copy them. The image and tool target references stay shared
            // between the original and the clone.
            LaserTargetData copy = (LaserTargetData)MemberwiseClone();
            copy.ToolLocation = _toolLocation;
            copy.GalvoLocation = _galvoLocation;
            return copy;
        }

        #endregion
    }
}
