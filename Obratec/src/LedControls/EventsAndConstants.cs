namespace LedControls
{
	#region Events and Arguments
	#region Scanning
	/// <summary>
	/// Announces the result of a scan for the sign hardware.
	/// </summary>
	public delegate void LedScanningHandler(ScanningEventArgs e);
	#endregion
	#region ConnectEvent
	/// <summary>
	/// Announces that the sign was connected to or disconnected from its hardware.
	/// </summary>
	public delegate void ConnectedHandler(object sender, ConnectEventArgs e);
	#endregion
	#region DiplayMode
	/// <summary>
	/// How a sign brings its text on; sent to the sign as a byte.
	/// </summary>
	public enum LedDisplayMode : byte
	{
		Rotate,
		Hold,
		Flash,
		RollUp,
		RollDown,
		RollLeft,
		RollRight,
		WipeUp,
		WipeDown,
		WipeLeft,
		WipeRight,
		Scroll,
		Automatic
	}
	#endregion
	#endregion

	#region Event Helperclasses
	/// <summary>
	/// An empty run of a line: Size character places that show nothing.
	/// </summary>
	public class LedBlank : LedField
	{
		public LedBlank(int size)
		{
			mySize = size;
		}
	}
	#endregion
	#region Constants
	/// <summary>
	/// Text colours of a sign.
	/// </summary>
	public enum LedColor : byte
	{
		Red,
		Green,
		Amber,
		DimRed,
		DimGreen,
		Brown,
		Orange,
		Yellow,
		Rainbow1,
		Rainbow2,
		ColorMix,
		AutoColor
	}

	public enum LedCharacterSet
	{
		Normal,
		Wide,
		Fancy
	}

	/// <summary>
	/// Character heights in dots.
	/// </summary>
	public enum LedFontHeight
	{
		Five,
		Seven,
		Ten,
		Fifteen,
		TwentyFour
	}

	public enum LedTimeFormat
	{
		Hours12,
		Hours24
	}

	public enum LedTones
	{
		On,
		Off,
		Beep,
		Programmable
	}
	#endregion
}
