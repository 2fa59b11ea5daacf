namespace LedControls
{
	#region Events and Arguments
	#region Scanning

	#endregion
	#region ConnectEvent

	#endregion
	#region DiplayMode
	#endregion
	#endregion

	#region Event Helperclasses
	#endregion
	#region Constants
	#endregion
}
