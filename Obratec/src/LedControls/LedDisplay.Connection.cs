using System;
using LedInternal;
using LedConnections;

namespace LedControls
{
	/// <summary>
	/// The members through which a LineFrame reaches its sign and the sign's link.
	/// </summary>
	public partial class LedDisplay
	{
		/// <summary>
		/// How the sign is linked.
		/// </summary>
		public enum ConnectMode
		{
			Serial,
			Network
		}

		/// <summary>
		/// 0 while the link to the hardware is up.
		/// </summary>
		internal int _Connected = 1;
		private int _ledProtocol;
		private ILedConnection _ledConnection;

		/// <summary>
		/// Raised by the sign's link when it goes up or down.
		/// </summary>
		public event LedDisplayConnectionChangeHandler ConnectionChange;

		/// <summary>
		/// The protocol number LedSinksFactory picks the line frame by: 0 Alpha, 1 Beta.
		/// </summary>
		public int LedProtocol
		{
			get { return _ledProtocol; }
			set { _ledProtocol = value; }
		}

		/// <summary>
		/// The sign's address on its link (the same as Address).
		/// </summary>
		public int LedAddress
		{
			get { return Address; }
		}

		public ILedConnection LedConnection
		{
			get { return _ledConnection; }
			set { _ledConnection = value; }
		}
	}
}
