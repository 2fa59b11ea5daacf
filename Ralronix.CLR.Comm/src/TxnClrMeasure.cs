using System.Collections.Generic;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// A measurement request and its reply. Az1/El1/Range1 (and Az2/El2/Range2) are the given
	/// points of the request and the measured points of the reply; TargetType selects the
	/// kind of measurement. Main data: 8 doubles, Compensation at 64, TargetType at 68.
	/// </summary>
	public class TxnClrMeasure : Txn
	{
		public double Az1;
		public double El1;
		public double Range1;
		public double Az2;
		public double El2;
		public double Range2;
		public double Quality;
		public double Radius;
		public Compensation Compensation;
		public TargetType TargetType;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(Az1);
			bp.PackDouble(El1);
			bp.PackDouble(Range1);
			bp.PackDouble(Az2);
			bp.PackDouble(El2);
			bp.PackDouble(Range2);
			bp.PackDouble(Quality);
			bp.PackDouble(Radius);
			bp.PackEnum((int)Compensation);
			bp.PackEnum((int)TargetType);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Az1 = bu.UnpackDouble();
			El1 = bu.UnpackDouble();
			Range1 = bu.UnpackDouble();
			Az2 = bu.UnpackDouble();
			El2 = bu.UnpackDouble();
			Range2 = bu.UnpackDouble();
			Quality = bu.UnpackDouble();
			Radius = bu.UnpackDouble();
			Compensation = (Compensation)bu.UnpackEnum();
			TargetType = (TargetType)bu.UnpackEnum();
		}
	}

	/// <summary>
	/// A measurement with input parameters and aux results, both carried (in that order) in
	/// the aux data through their own aux coding.
	/// </summary>
	public class TxnClrMeasure<TIn, TAux> : TxnClrMeasure
		where TIn : Txn, new()
		where TAux : Txn, new()
	{
		public TIn InputParms = new TIn();
		public TAux AuxData = new TAux();

		public override int AuxDataSize
		{
			get { return InputParms.AuxDataSize + AuxData.AuxDataSize; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			InputParms.PackAuxData(bp);
			AuxData.PackAuxData(bp);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			InputParms.UnpackAuxData(bu, nAuxSize);
			AuxData.UnpackAuxData(bu, nAuxSize - InputParms.AuxDataSize);
		}
	}

	public class MeasureSpiralData : Txn
	{
	}

	public class MeasureAuxTapeData : Txn
	{
	}

	public class MeasureAuxRetroReflectorData : Txn
	{
	}

	/// <summary>
	/// The path of a pattern metrology measurement.
	/// </summary>
	public class MeasureAuxUserPatternMetrologyData : Txn
	{
		public List<AzElRange> Points = new List<AzElRange>();

		public override int AuxDataSize
		{
			get { return 4 + Points.Count * 24; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackInt(Points.Count);
			foreach (AzElRange aer in Points)
			{
				bp.PackAzElRange(aer);
			}
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			int n = bu.UnpackInt();
			Points.Clear();
			for (int i = 0; i < n; i++)
			{
				Points.Add(bu.UnpackAzElRange());
			}
		}
	}

	/// <summary>
	/// Search parameters of single measurements: tolerance and clearance of edge and hole
	/// searches (m), search box (m), samples per point, a count (iterations, scan lines or
	/// points, by measurement) and whether a retro-reflector is spherical.
	/// </summary>
	public class MeasureInputParmsUser : Txn
	{
		public double Tolerance;
		public double Clearance;
		public double BoxSize;
		public int Stacking;
		public int Count;
		public bool Spherical;

		public override int AuxDataSize
		{
			get { return 3 * 8 + 3 * 4; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackDouble(Tolerance);
			bp.PackDouble(Clearance);
			bp.PackDouble(BoxSize);
			bp.PackInt(Stacking);
			bp.PackInt(Count);
			bp.PackBOOL(Spherical);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			Tolerance = bu.UnpackDouble();
			Clearance = bu.UnpackDouble();
			BoxSize = bu.UnpackDouble();
			Stacking = bu.UnpackInt();
			Count = bu.UnpackInt();
			Spherical = bu.UnpackBOOL();
		}
	}

	/// <summary>
	/// Spiral scan around the point Az1/El1/Range1.
	/// </summary>
	public class MeasureInputParmsScanlines : Txn
	{
		public double LineSpacing;
		public double PointSpacing;
		public double RadialOffset;
		public double StartAngle;
		public double TerminationRadius;
		public int Stacking;
		public bool Doppler;

		public override int AuxDataSize
		{
			get { return 5 * 8 + 2 * 4; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackDouble(LineSpacing);
			bp.PackDouble(PointSpacing);
			bp.PackDouble(RadialOffset);
			bp.PackDouble(StartAngle);
			bp.PackDouble(TerminationRadius);
			bp.PackInt(Stacking);
			bp.PackBOOL(Doppler);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			LineSpacing = bu.UnpackDouble();
			PointSpacing = bu.UnpackDouble();
			RadialOffset = bu.UnpackDouble();
			StartAngle = bu.UnpackDouble();
			TerminationRadius = bu.UnpackDouble();
			Stacking = bu.UnpackInt();
			Doppler = bu.UnpackBOOL();
		}
	}

	/// <summary>
	/// Pattern metrology settings: search box (m) and stacking per point, points per segment.
	/// </summary>
	public class MeasureInputParmsPatternMetrology : Txn
	{
		public double BoxDimension;
		public int Stacking;
		public int PointsPerSegment;

		public override int AuxDataSize
		{
			get { return 8 + 2 * 4; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackDouble(BoxDimension);
			bp.PackInt(Stacking);
			bp.PackInt(PointsPerSegment);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			BoxDimension = bu.UnpackDouble();
			Stacking = bu.UnpackInt();
			PointsPerSegment = bu.UnpackInt();
		}
	}

	/// <summary>
	/// Tape tracking (points off and on the tape are Az1.. and Az2..): start and end of the
	/// track, and the tape's size and sampling limits.
	/// </summary>
	public class MeasureInputParmsTape : Txn
	{
		public AzElRange Start = new AzElRange();
		public AzElRange End = new AzElRange();
		public double Tolerance;
		public int Stacking;
		public double Width;
		public double Thickness;
		public double MaxSpacing;
		public double MinSpacing;
		public double MaxChordHeight;
		public int NumBsplinePoints;
		public double MinIntersectionAngle;

		public override int AuxDataSize
		{
			get { return 2 * 24 + 7 * 8 + 2 * 4; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackAzElRange(Start);
			bp.PackAzElRange(End);
			bp.PackDouble(Tolerance);
			bp.PackInt(Stacking);
			bp.PackDouble(Width);
			bp.PackDouble(Thickness);
			bp.PackDouble(MaxSpacing);
			bp.PackDouble(MinSpacing);
			bp.PackDouble(MaxChordHeight);
			bp.PackInt(NumBsplinePoints);
			bp.PackDouble(MinIntersectionAngle);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			Start = bu.UnpackAzElRange();
			End = bu.UnpackAzElRange();
			Tolerance = bu.UnpackDouble();
			Stacking = bu.UnpackInt();
			Width = bu.UnpackDouble();
			Thickness = bu.UnpackDouble();
			MaxSpacing = bu.UnpackDouble();
			MinSpacing = bu.UnpackDouble();
			MaxChordHeight = bu.UnpackDouble();
			NumBsplinePoints = bu.UnpackInt();
			MinIntersectionAngle = bu.UnpackDouble();
		}
	}

	/// <summary>
	/// Trihedral (three-plane corner) measurement: origin and orientation of its frame.
	/// TargetType sits at main-data offset 68 as in TxnClrMeasure.
	/// </summary>
	public class TxnClrMeasureTrihedral : Txn
	{
		public double Az;
		public double El;
		public double Range;
		public double Alpha;
		public double Beta;
		public double Gamma;
		public double Quality;
		public int ReferenceNumber;
		public Compensation Compensation;
		public TargetType TargetType = TargetType.Trihedral;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(Az);
			bp.PackDouble(El);
			bp.PackDouble(Range);
			bp.PackDouble(Alpha);
			bp.PackDouble(Beta);
			bp.PackDouble(Gamma);
			bp.PackDouble(Quality);
			bp.PackInt(ReferenceNumber);
			bp.PackInt(0);
			bp.PackEnum((int)Compensation);
			bp.PackEnum((int)TargetType);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Az = bu.UnpackDouble();
			El = bu.UnpackDouble();
			Range = bu.UnpackDouble();
			Alpha = bu.UnpackDouble();
			Beta = bu.UnpackDouble();
			Gamma = bu.UnpackDouble();
			Quality = bu.UnpackDouble();
			ReferenceNumber = bu.UnpackInt();
			bu.UnpackInt();
			Compensation = (Compensation)bu.UnpackEnum();
			TargetType = (TargetType)bu.UnpackEnum();
		}
	}
}
