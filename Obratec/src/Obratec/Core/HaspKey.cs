using System;
using hasp;

namespace Obratec.Core
{
	/// <summary>
	/// A licence dongle attached to this machine: its key id and the password it opens with.
	/// </summary>
	public class HaspKey
	{
		private int _keyId;
		private string _password;

		public HaspKey(int keyId, string password)
		{
			_keyId = keyId;
			_password = password;
		}

		public int KeyId
		{
			get { return _keyId; }
		}

		/// <summary>
		/// The key's memory.
		/// </summary>
		public byte[] Read()
		{
			return HaspDevice.ReadMemory(_keyId, _password);
		}

		public void Write(byte[] data)
		{
			HaspDevice.WriteMemory(_keyId, _password, data);
		}

		/// <summary>
		/// The ids of the dongles that open with the password.
		/// </summary>
		public static int[] Find(string password)
		{
			return HaspDevice.FindKeys(password);
		}
	}
}
