// Stand-in for the HASP licence dongle and its programming interface (namespace hasp). There is
// no dongle here: every search finds no key and every access to a key fails with KeyNotFound, so
// the licence check that sits on it refuses every licence.
using System;

namespace hasp
{
	public enum HaspStatus
	{
		Ok = 0,
		KeyNotFound = 7
	}

	/// <summary>
	/// Thrown when a key cannot be used.
	/// </summary>
	public class HaspException : Exception
	{
		private HaspStatus _status;

		public HaspException(HaspStatus status) : base("HASP: " + status)
		{
			_status = status;
		}

		public HaspStatus Status
		{
			get { return _status; }
		}
	}

	/// <summary>
	/// The dongles attached to this machine.
	/// </summary>
	public sealed class HaspDevice
	{
		private HaspDevice()
		{
		}

		/// <summary>
		/// The ids of the keys that open with this password: none, no key is attached.
		/// </summary>
		public static int[] FindKeys(string password)
		{
			return new int[0];
		}

		/// <summary>
		/// The memory of a key: fails, no key is attached.
		/// </summary>
		public static byte[] ReadMemory(int keyId, string password)
		{
			throw new HaspException(HaspStatus.KeyNotFound);
		}

		/// <summary>
		/// Writes the memory of a key: fails, no key is attached.
		/// </summary>
		public static void WriteMemory(int keyId, string password, byte[] data)
		{
			throw new HaspException(HaspStatus.KeyNotFound);
		}
	}
}
