namespace Ralronix.CLR.Core
{
	/// <summary>
	/// Transaction codes of the instrument protocol (low 16 bits of a frame's HRESULT word).
	/// A final reply carries the request's code with RESPONSE_FLAG set and the request's
	/// TransID; pushed messages (scan data, text, disk full, environment) carry no flag.
	/// Codes that a caller sends and compares under the same name hold the flag already.
	/// The upper-case names are the session's names for the same values.
	/// </summary>
	public enum ClrCode
	{
		UNDEFINED					= 0x0000,
		RESPONSE_FLAG				= 0x1000,

		Initialize					= 0x0101,
		InitializeCompleted			= 0x1101,
		MoveTo						= 0x0104,
		MoveToCompleted				= 0x1104,
		QueryClrStatus				= 0x010C,
		ClrStatus					= 0x110C,
		STOP						= 0x0112,
		GROUP						= 0x0120,
		END_GROUP					= 0x1121,
		Version						= 0x1122,
		GetClrConfig				= 0x1123,
		ClrConfig					= 0x1124,
		GetEnvironment				= 0x1125,
		EnvironmentData				= 0x0126,
		EnableExtendedProbes		= 0x1127,
		DisableExtendedProbes		= 0x1128,
		Linearization				= 0x1129,
		PerformCameraLinearization	= 0x112A,

		GetTargetData				= 0x1130,
		Measure						= 0x1131,
		MeasureScan					= 0x0132,
		MeasureScan_Completed		= 0x1132,
		SectionCut					= 0x1133,
		ScanData					= 0x0134,
		StareScanData				= 0x0135,
		Stare						= 0x0136,
		DisplayText					= 0x0137,
		USB_FULL					= 0x0138,
		SENSOR_STATUS				= 0x0139,
		INTENSITY					= 0x013A,
		LD_CAL						= 0x013B,

		FocusLimits					= 0x0140,
		FocusLimitsCompleted		= 0x1140,
		SetFocus					= 0x0141,
		SetFocusCompleted			= 0x1141,
		QueryFocusStage				= 0x0142,
		FocusStageStatus			= 0x1142,
		ScannerInfo					= 0x1143,
		EnableScanFocus				= 0x0144,
		FocusScanStatus				= 0x1144,
		SetCameraFocus				= 0x0145,
		CameraFocusStatus			= 0x1145,
		SetCameraZoom				= 0x0146,
		CameraZoomStatus			= 0x1146,
		CameraZoomFactorData		= 0x0147,
		CameraAutoFocus				= 0x1148,
		ConfigIdList				= 0x1149,
		RedLaserOn					= 0x114A,
		RedLaserOff					= 0x114B,
		EnableRedLaserFocus			= 0x114C,
		EmbeddedDiskSpaceRequest	= 0x114D,
		GenerateScanReport			= 0x014E,
		ScanReportStatus			= 0x114E,
		SetAmplifier				= 0x014F,

		// The session's names
		VERSION						= Version,
		POSITION					= QueryClrStatus,
		CONFIG						= GetClrConfig,
		LINEARIZATION				= Linearization,
		ENVIRONMENT					= EnvironmentData,
		FLIP_TEST_ENVIRONMENT		= GetEnvironment,
		EXT_PROBES					= DisableExtendedProbes,
		FLIP_TEST_EXT_PROBES		= EnableExtendedProbes,
		CLR_TEXT					= DisplayText,
	}
}
