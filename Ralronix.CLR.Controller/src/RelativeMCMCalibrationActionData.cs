/*
 * Holds the result of a relative calibration action: fs and bs points grouped into nested lists, a
 * confidence value, and the label and error details kept by ActionData. GetMeasurementPoints
 * flattens both nested lists, group by group, into one 3D point collection after the base entries.
 */
using Ralronix.CLR.Core;
using System.ComponentModel;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
    public class RelativeMCMCalibrationActionData : ActionData
    {
        /// <summary>
        /// Each inner list is one group of points, and flattening keeps both the group order and
        /// the point order.
        /// </summary>
        MList<MList<AzElRangeQuality>> _fsPoints;
        MList<MList<AzElRangeQuality>> _bsPoints;
        /// <summary>
        /// Stored exactly as given, since nothing here checks its range.
        /// </summary>
        double _confidence;

        internal RelativeMCMCalibrationActionData(string label, MList<MList<AzElRangeQuality>> fs, MList<MList<AzElRangeQuality>> bs, double confidence, ClrError errorCode, string errorString)
            : base(label, errorCode, errorString)
        {
            _fsPoints = fs;
            _bsPoints = bs;
            _confidence = confidence;
        }
        /// <summary>
        /// This member is visible in the ActionData Grid.
        /// </summary>
        [Browsable(true)]
        public MList<MList<AzElRangeQuality>> FsPoints
        {
            get { return _fsPoints; }
            set { _fsPoints = value; }
        }
        /// <summary>
        /// This member is visible in the ActionData Grid.
        /// </summary>
        [Browsable(true)]
        public MList<MList<AzElRangeQuality>> BsPoints
        {
            get { return _bsPoints; }
            set { _bsPoints = value; }
        }
        /// <summary>
        /// This member is visible in the ActionData Grid.
        /// </summary>
        [Browsable(true)]
        public double Confidence
        {
            get { return _confidence; }
            set { _confidence = value; }
        }

        /// <summary>
        /// Walks the fs groups in order, then the bs groups, appending each point's ToAsiPoint3D
        /// result. For fs groups of 2 and 1 points and one bs group of 3, six entries follow the
        /// base ones. Neither outer list nor any group may be null, because foreach over null
        /// throws.
        /// </summary>
        public override AsiPoint3DCollection GetMeasurementPoints()
        {
            AsiPoint3DCollection pointCol = base.GetMeasurementPoints();
            foreach (MList<AzElRangeQuality> group in _fsPoints)
            {
                foreach (AzElRangeQuality point in group)
                {
                    pointCol.Add(point.ToAsiPoint3D());
                }
            }
            foreach (MList<AzElRangeQuality> group in _bsPoints)
            {
                foreach (AzElRangeQuality point in group)
                {
                    pointCol.Add(point.ToAsiPoint3D());
                }
            }
            return pointCol;
        }

    }
}
