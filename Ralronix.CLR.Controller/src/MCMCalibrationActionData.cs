/*
 * Holds the result of a calibration action: two AzElRangeQuality lists, fs and bs, beside the
 * label and error details kept by ActionData. Both lists are grid-visible properties, and
 * GetMeasurementPoints flattens them into one 3D point collection.
 */
using Ralronix.CLR.Core;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
    public class MCMCalibrationActionData : ActionData
    {
        MList<AzElRangeQuality> _fsPoints;
        MList<AzElRangeQuality> _bsPoints;

        /// <summary>
        /// Internal, so only this assembly builds it; the label and error values go to the base,
        /// and the lists are stored as passed.
        /// </summary>
        internal MCMCalibrationActionData(string label, MList<AzElRangeQuality> fs, MList<AzElRangeQuality> bs, 
            ClrError errorCode, string errorString)
            : base(label, errorCode, errorString)
        {
            _fsPoints = fs;
            _bsPoints = bs;
        }
        /// <summary>
        /// This member is visible in the ActionData Grid.
        /// </summary>
        [Browsable(true)]
        public MList<AzElRangeQuality> FsPoints
        {
            get { return _fsPoints; }
            set { _fsPoints = value; }
        }
        /// <summary>
        /// This member is visible in the ActionData Grid.
        /// </summary>
        [Browsable(true)]
        public MList<AzElRangeQuality> BsPoints
        {
            get { return _bsPoints; }
            set { _bsPoints = value; }
        }

        /// <summary>
        /// Appends every fs point, then every bs point, to the base collection, each converted by
        /// ToAsiPoint3D. With 2 fs and 3 bs points, five entries follow the base ones. Neither list
        /// may be null, because foreach over null throws.
        /// </summary>
        public override AsiPoint3DCollection GetMeasurementPoints()
        {
            AsiPoint3DCollection pointCol = base.GetMeasurementPoints();
            foreach (AzElRangeQuality point in _fsPoints)
            {
                pointCol.Add(point.ToAsiPoint3D());
            }
            foreach (AzElRangeQuality point in _bsPoints)
            {
                pointCol.Add(point.ToAsiPoint3D());
            }
            return pointCol;
        }

    }
}
