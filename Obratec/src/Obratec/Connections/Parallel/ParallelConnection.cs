using System;

namespace Obratec.Connections.Parallel
{
	/// <summary>
	/// The base I/O addresses of the parallel ports.
	/// </summary>
	public enum Address : short
	{
		LPT1 = 0x378,
		LPT2 = 0x278,
		LPT3 = 0x3BC
	}

	/// <summary>
	/// A parallel port at a base I/O address. Port I/O is not open to a managed program here, so
	/// no projector is found on it.
	/// </summary>
	public class ParallelConnection
	{
		private short _address;

		public ParallelConnection(short address)
		{
			_address = address;
		}

		public short Address
		{
			get { return _address; }
		}
	}
}
