using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// A line scan from point 1 to point 2 (radians, metres). DataRate is the sample rate
	/// (points per second), ScanRate the angular rate (radians per second). All fields go in
	/// the aux data.
	/// </summary>
	public class TxnClrScan : Txn
	{
		public TxnClrScan()
		{
			PVIParams = new MeasureInputParmsPatternMetrology();
		}

		public double Az1;
		public double El1;
		public double Range1;
		public double Az2;
		public double El2;
		public double Range2;
		public double Freq;
		public double TrackingValue;
		public double FocusValue;
		public double DataRate = 1000.0;
		public double ScanRate;
		public int Decimation;
		public int Stacking;
		public int FilterValue;
		public int Tracking;
		public int Focus;
		public int ScanType;
		public bool Doppler;
		public FilterType FilterType;
		public TargetType TargetType;
		public MeasureInputParmsPatternMetrology PVIParams;

		public override int AuxDataSize
		{
			get { return 11 * 8 + 9 * 4 + PVIParams.AuxDataSize; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackDouble(Az1);
			bp.PackDouble(El1);
			bp.PackDouble(Range1);
			bp.PackDouble(Az2);
			bp.PackDouble(El2);
			bp.PackDouble(Range2);
			bp.PackDouble(Freq);
			bp.PackDouble(TrackingValue);
			bp.PackDouble(FocusValue);
			bp.PackDouble(DataRate);
			bp.PackDouble(ScanRate);
			bp.PackInt(Decimation);
			bp.PackInt(Stacking);
			bp.PackInt(FilterValue);
			bp.PackInt(Tracking);
			bp.PackInt(Focus);
			bp.PackInt(ScanType);
			bp.PackBOOL(Doppler);
			bp.PackEnum((int)FilterType);
			bp.PackEnum((int)TargetType);
			PVIParams.PackAuxData(bp);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			Az1 = bu.UnpackDouble();
			El1 = bu.UnpackDouble();
			Range1 = bu.UnpackDouble();
			Az2 = bu.UnpackDouble();
			El2 = bu.UnpackDouble();
			Range2 = bu.UnpackDouble();
			Freq = bu.UnpackDouble();
			TrackingValue = bu.UnpackDouble();
			FocusValue = bu.UnpackDouble();
			DataRate = bu.UnpackDouble();
			ScanRate = bu.UnpackDouble();
			Decimation = bu.UnpackInt();
			Stacking = bu.UnpackInt();
			FilterValue = bu.UnpackInt();
			Tracking = bu.UnpackInt();
			Focus = bu.UnpackInt();
			ScanType = bu.UnpackInt();
			Doppler = bu.UnpackBOOL();
			FilterType = (FilterType)bu.UnpackEnum();
			TargetType = (TargetType)bu.UnpackEnum();
			PVIParams.UnpackAuxData(bu, nAuxSize - 11 * 8 - 9 * 4);
		}
	}

	/// <summary>
	/// Points measured by a running scan, pushed with the scan's TransID: each point, a second
	/// point (Point2; the same point when there is none) and its quality.
	/// </summary>
	public class TxnClrScanData : Txn
	{
		public MList<AzElRangeVectorQuality> ScanData = new MList<AzElRangeVectorQuality>();

		private const int c_nPointSize = 2 * 24 + 8;

		public override int AuxDataSize
		{
			get { return ScanData.Count * c_nPointSize; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			foreach (AzElRangeVectorQuality pt in ScanData)
			{
				bp.PackAzElRange(pt.Point);
				bp.PackAzElRange(pt.Point2);
				bp.PackDouble(pt.Quality);
			}
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			ScanData.Clear();
			for (int i = 0; i < nAuxSize / c_nPointSize; i++)
			{
				AzElRange pt = bu.UnpackAzElRange();
				AzElRange pt2 = bu.UnpackAzElRange();
				ScanData.Add(new AzElRangeVectorQuality(pt, pt2, bu.UnpackDouble()));
			}
		}
	}

	/// <summary>
	/// A section cut: the surface is followed from ScanStart to ScanEnd in the plane through
	/// PlanePoint with the normal PlaneNormal (a direction given as a point), points every
	/// MoveIncrementDist. All fields go in the aux data.
	/// </summary>
	public class TxnClrSectionCut : Txn
	{
		public AzElRange PlaneNormal = new AzElRange();
		public AzElRange PlanePoint = new AzElRange();
		public AzElRange ScanStart = new AzElRange();
		public AzElRange ScanEnd = new AzElRange();
		public double QualityThreshold;
		public float Spare1;
		public float MoveIncrementDist;
		public float ChordHeightLimit;
		public float MaxContigLowQual;
		public int MaxPointsToMeasure;
		public Compensation Compensation;

		public override int AuxDataSize
		{
			get { return 4 * 24 + 8 + 4 * 4 + 2 * 4; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackAzElRange(PlaneNormal);
			bp.PackAzElRange(PlanePoint);
			bp.PackAzElRange(ScanStart);
			bp.PackAzElRange(ScanEnd);
			bp.PackDouble(QualityThreshold);
			bp.PackFloat(Spare1);
			bp.PackFloat(MoveIncrementDist);
			bp.PackFloat(ChordHeightLimit);
			bp.PackFloat(MaxContigLowQual);
			bp.PackInt(MaxPointsToMeasure);
			bp.PackEnum((int)Compensation);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			PlaneNormal = bu.UnpackAzElRange();
			PlanePoint = bu.UnpackAzElRange();
			ScanStart = bu.UnpackAzElRange();
			ScanEnd = bu.UnpackAzElRange();
			QualityThreshold = bu.UnpackDouble();
			Spare1 = bu.UnpackFloat();
			MoveIncrementDist = bu.UnpackFloat();
			ChordHeightLimit = bu.UnpackFloat();
			MaxContigLowQual = bu.UnpackFloat();
			MaxPointsToMeasure = bu.UnpackInt();
			Compensation = (Compensation)bu.UnpackEnum();
		}
	}
}
