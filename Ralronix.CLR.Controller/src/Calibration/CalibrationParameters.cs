using System;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// A proposed compensation: the error model's parameters and how well the readings agree
	/// through them (RMS of front minus back, m).
	/// </summary>
	public class CalibrationParameters
	{
		public TMapper Mapper = new TMapper();
		public double Rms;
	}

	/// <summary>
	/// A tooling ball reading, its reading from the other side (null if none), and the point it
	/// gives through a proposed compensation.
	/// </summary>
	public class CalibrationControlPt
	{
		public CalDriveFileMeasurement UnComp;
		public CalDriveFileMeasurement Partner;
		public AsiPoint3D Point;
	}
}
