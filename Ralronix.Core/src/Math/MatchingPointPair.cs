using System;

using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    /// <summary>
    /// Represents a single Match Point between two Photos.
    /// </summary>
    [Serializable]
    public class MatchingPointPair
    {
        private double _error;
        /// <summary>
        /// The accepted error.
        /// </summary>
        public double Error
        {
            get { return _error; }
            set { _error = value; }
        }

        private Coordinate _weight;
        /// <summary>
        /// The accepted weight of the tie point.
        /// </summary>
        public Coordinate Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        private Coordinate _location1;
        public Coordinate Location1
        {
            get { return _location1; }
            set { _location1 = value; }
        }
        
        private Coordinate _location2;
        public Coordinate Location2
        {
            get { return _location2; }
            set { _location2 = value; }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MatchingPointPair"/> class.
        /// </summary>
        /// <param name="location1">The left photo's coordinates.</param>
        /// <param name="location2">The right photo's coordinates.</param>
        public MatchingPointPair(Coordinate location1, Coordinate location2)
            : this(location1, location2, new Coordinate(1,1,1))
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="MatchingPointPair"/> class.
        /// </summary>
        /// <param name="location1">The left photo's coordinates.</param>
        /// <param name="location2">The right photo's coordinates.</param>
        public MatchingPointPair(Coordinate location1, Coordinate location2, Coordinate weigths)
        {
            _location1 = location1;
            _location2 = location2;
            _weight = weigths;
        }
    }
}
