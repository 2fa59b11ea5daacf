namespace Ralronix.CLR.Core
{
	/// <summary>
	/// Kind of target a measurement request asks for (and its reply reports).
	/// </summary>
	public enum TargetType
	{
		TARGET_UNSET			= 0,
		Standard				= 1,
		OtherLO					= 2,
		FindFocus				= 3,
		Tb						= 4,
		TbFindFocus				= 5,
		Trihedral				= 6,
		Tri						= Trihedral,
		Scanlines				= 7,
		RetroReflStandard		= 8,
		UserPatternMetrology	= 9,
		JobTape					= 10,
		BoundingBox				= 11,
		Mirror					= 12,
		ReferenceArm			= 13,
		Edge					= 14,
		EdgeSearch				= 15,
		Hole					= 16,
		SVIntersection			= 17,
		SurfacePointEnhanced	= 18,
	}

	/// <summary>
	/// Configuration sets held by the instrument.
	/// </summary>
	public enum ConfigType
	{
		Compensation					= 1,
		SELF_TEST_CONSTANTS				= 2,
		CtScanParms						= 3,
		LINEARIZATION					= 4,
		E_CFG_CFG_RADAR_SYSTEM			= 5,
		E_CFG_CFG_CIRCLE_POINTING_MODEL	= 6,
		eRotationManual					= 7,
	}

	/// <summary>
	/// Which error compensation the instrument applies to positions and measurements.
	/// </summary>
	public enum Compensation
	{
		Unknown		= 0,
		MirrorOnly	= 1,
		AllOn		= 2,
	}

	/// <summary>
	/// Scanner axis (amplifier switching).
	/// </summary>
	public enum AxisType
	{
		Azimuth		= 0,
		Elevation	= 1,
	}

	/// <summary>
	/// Scan filter.
	/// </summary>
	public enum FilterType
	{
		FILTER_TYPE_STYLE	= 0,
	}

	/// <summary>
	/// Access level of the operator.
	/// </summary>
	public enum UserLevel
	{
		Operator	= 0,
		Service		= 1,
		Factory		= 2,
	}

	/// <summary>
	/// Chart data layout: X and Y pairs, all X then all Y, X only, Y only (against the index).
	/// XY and Line are the chart control's names for the same layouts.
	/// </summary>
	public enum ChartType
	{
		Paired		= 0,
		CustomXY	= 1,
		CustomX		= 2,
		CustomY		= 3,
		XY			= CustomXY,
		Line		= CustomY,
		XYMarker	= 4,
		LineMarker	= 5,
		LineReset	= 6,
	}

	/// <summary>
	/// Scan data models (TxnClrScan.ScanType).
	/// </summary>
	public static class ScanDataModel
	{
		public const int METROLOGY_AZ_EL_RANGE_QUALITY = 0;
		public const int NONMETROLOGY_AZ_EL_RANGE_QUALITY = 1;
		public const int NONMETROLOGY_REFLECTION_NOISE = 2;
	}
}
