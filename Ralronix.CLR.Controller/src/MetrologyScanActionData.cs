/*
 * Holds the result of one metrology scan line: the measured points with quality, the scan line
 * number, and the label and error passed on to ActionData. GetMeasurementPoints adds each scan
 * point, converted to AsiPoint3D, to the points the base class returns.
 */
namespace Ralronix.CLR.Controller
{
	using System.Drawing;
	using Ralronix.CLR.MathLibCS;
	using Ralronix.CLR.Comm;
	using Ralronix.CLR.Core;

	public class MetrologyScanActionData : ActionData 
	{
		MList<AzElRangeVectorQuality>	_actionPoints;
		int								_scanLineNumber;

		//Constructor
		internal MetrologyScanActionData(string label,int scanLineNumber,
										 MList<AzElRangeVectorQuality> ap,
										 ClrError errorCode, 
										 string errorString) : base( label, errorCode, errorString )
		{
			_actionPoints	= ap;
			_scanLineNumber	= scanLineNumber;
		}

		//Properties
		[System.ComponentModel.Browsable(true)]
		public MList<AzElRangeVectorQuality>	ScanData
		{
			get	{ return _actionPoints; }
			set	{ _actionPoints = value; } 
		}

		[System.ComponentModel.Browsable(true)]
		public int ScanLineNumber
		{
			get	{ return _scanLineNumber; }
			set	{ _scanLineNumber = value; } 
		}

		public override Ralronix.CLR.MathLibCS.AsiPoint3DCollection GetMeasurementPoints()
		{
			AsiPoint3DCollection datapoints = base.GetMeasurementPoints();
			// The loop throws a NullReferenceException if ScanData was set to null; an empty list
			// adds nothing.
			foreach (AzElRangeVectorQuality ap in _actionPoints)
			{
				datapoints.Add(ap.Point.ToAsiPoint3D());
			}
			return datapoints;
		}

	}// MetrologyScanActionData
}// Namespace
