/*
 * Carries the result of a position move: the label and error inherited from ActionData, plus the
 * az/el/range point that was reached. X, Y and Z convert that point to Cartesian form through
 * ToAsiPoint3D on every read, so they follow whatever ActionData currently holds.
 */
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using System;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class MovePositionActionData : ActionData, IPointConverter
    {
        /// <summary>
        /// Internal, so results are only built inside this assembly, as the move actions do.
        /// </summary>
        internal MovePositionActionData(string label, AzElRangeQuality ap, ClrError errorCode, string errorString)
            : base(label, errorCode, errorString)
        {
            _actionPoint = ap;
        }

        #region Properties

        [Browsable(false)]
        public AzElRangeQuality ActionData
        {
            get { return _actionPoint; }
            set { _actionPoint = value; }
        }


        /// <summary>
        /// The x point
        /// </summary>

        [TypeConverter(typeof(Ralronix.CLR.Controller.Point3DConverter))]
        public double X { get { return _actionPoint.ToAsiPoint3D().X; } }


        [TypeConverter(typeof(Ralronix.CLR.Controller.Point3DConverter))]
        public double Y { get { return _actionPoint.ToAsiPoint3D().Y; } }


        [TypeConverter(typeof(Ralronix.CLR.Controller.Point3DConverter))]
        public double Z { get { return _actionPoint.ToAsiPoint3D().Z; } }


        [TypeConverter(typeof(Ralronix.CLR.Controller.LinearConverter))]
        public double Range { get { return _actionPoint.Range; } }


        [TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double Azimuth { get { return _actionPoint.Az; } }


        [TypeConverter(typeof(Ralronix.CLR.Controller.AngleConverter))]
        public double Elevation { get { return _actionPoint.El; } }

        #endregion Properties

        AzElRangeQuality _actionPoint;

        /// <summary>
        /// The setter discards the assigned value, so the point can only be changed through
        /// ActionData.
        /// </summary>
        [Browsable(false)]
        public AsiPoint3D ConverterPoint { get { return _actionPoint.ToAsiPoint3D(); } set { } }
    }
}
