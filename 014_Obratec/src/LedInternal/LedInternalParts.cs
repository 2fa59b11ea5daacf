using System;
using LedControls;
using LedConnections;

namespace LedInternal
{
	/// <summary>
	/// Runs one queued sign command.
	/// </summary>
	public delegate void ExecutionMethod(LedCommand command);

	/// <summary>
	/// Announces the result of a line frame's scan for its sign.
	/// </summary>
	public delegate void IntScanningHandler(IntScanEventArgs arguments);

	/// <summary>
	/// Announces that a sign's link went up or down.
	/// </summary>
	public delegate void LedDisplayConnectionChangeHandler(LedDisplay sender, IntEventArgs arguments);

	public partial class MessageQueue
	{
		/// <summary>
		/// Marks the queue stopped after a command failed.
		/// </summary>
		public void Stop()
		{
			_stopped = true;
		}
	}

	/// <summary>
	/// Line frame of protocol 1; it speaks as the Alpha frame does.
	/// </summary>
	public class BetaLineFrame : AlphaLineFrame
	{
		public BetaLineFrame(LedDisplay sign) : base(sign)
		{
		}
	}

	public partial class AlphaString
	{
		public AlphaString(ref ILedConnection connection, LedString stringcontrol, AlphaProtocol protocol)
			: base(ref connection, stringcontrol)
		{
			myProtocol = protocol;
		}
	}

	public partial class AlphaBlank
	{
		public AlphaBlank(ref ILedConnection connection, int size, AlphaProtocol protocol)
			: base(ref connection, size)
		{
			myProtocol = protocol;
		}
	}

	public partial class AlphaTextFrame
	{
		public AlphaTextFrame(ref LedLine linecontrol, ref ILedConnection connection, AlphaProtocol protocol)
			: base(ref linecontrol, ref connection)
		{
			myProtocol = protocol;
		}
	}
}
