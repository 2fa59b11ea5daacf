/*
 * Gives names to instrument and controller error codes; every value is negative, from -10000 down
 * to -10021, and most names are aliases that share one value.
 */
namespace Ralronix.CLR.Core
{
	/// <summary>
	/// Instrument and controller error codes (negative). Names that callers use for the same
	/// condition share one value.
	/// </summary>
	public enum ClrError
	{
		/// <summary>
		/// These nine names share one value, so Enum.ToString on it returns only one of them;
		/// compare values rather than names. The other groups of aliases behave the same way.
		/// </summary>
		NoError							= -10000,
		Success							= NoError,
		ClrNoError						= NoError,
		SUCCESS							= NoError,
		ERROR_OK						= NoError,
		E_NOERROR_CLR					= NoError,
		OperationCompletedSuccessfully	= NoError,
		ClrProgFinished					= NoError,
		TargetFinished					= NoError,

		AMBIGUOUS						= -10001,
		GeneralSWErrorException			= -10002,
		NOT_CONNECTED					= -10003,
		SEND_REQUEST_NOT_READY			= -10004,
		Planner							= -10005,
		ERR_ACT_ERROR_CIRCLESCAN_CIRCLEFIT	= -10006,
		ERROR_CALIBRATION_RELATIVE_MCM_FAILED	= -10007,

		UserAbort						= -10015,
		E_USERABORT						= UserAbort,
		UserCancelled					= UserAbort,
		TargetCancelled					= UserAbort,

		CLR_E_USER_STOP					= -10016,
		CLR_ERROR_ACTION_STOPPED		= CLR_E_USER_STOP,
		CLR_E_CLR_REQUEST_STOPPED		= CLR_E_USER_STOP,
		ClrErrorControllerStopped		= CLR_E_USER_STOP,
		ERROR_STOP						= CLR_E_USER_STOP,
		ERR_CONTROLLER_STOPPED			= CLR_E_USER_STOP,
		MeasureStop						= CLR_E_USER_STOP,
		Stopped							= CLR_E_USER_STOP,

		NoTarget						= -10020,
		InvalidRequest					= -10021,
	}
}
