/*
 * Carries a version number as a transaction: major, minor and revision plus a beta or release
 * marker, packed as four consecutive fields. Versions compare field by field. Clone makes an
 * independent copy by packing this instance and unpacking the bytes into a new one.
 */
using System;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Comm
{
	public class TxnVersion: Txn, IComparable<TxnVersion>, ICloneable
	{
		#region Types
		public enum VersionType { Beta, Release };
		#endregion

		#region Construction
		/// <summary>
		/// 16 covers the four fields that PackMainData writes; Clone sizes its packer with it.
		/// </summary>
		private const int c_nBinarySize = 4 + 4 + 4 + 4;
		public TxnVersion()
		{
		}

		public TxnVersion(uint maj, uint min, uint rev, VersionType typ)
			: this()
		{
			MajorVersion	= maj;
			MinorVersion	= min;
			Revision		= rev;
			VerType			= typ;
		}
		#endregion

		#region Methods
		public override string ToString()
		{
			return string.Format("v{0}.{1}.{2} ({3})", MajorVersion, MinorVersion, Revision, VerType); 
		}

		public string ToStringShort()
		{
			return string.Format("v{0}.{1}.{2}", MajorVersion, MinorVersion, Revision);
		}
		#endregion

		#region Properties
		public uint MajorVersion
		{
			get { return _nMajorVer; }
			set { _nMajorVer = value; }
		}

		public uint MinorVersion
		{
			get { return _nMinorVer; }
			set { _nMinorVer = value; }
		}

		public uint Revision
		{
			get { return _nRev; }
			set { _nRev = value; }
		}

		public VersionType VerType
		{
			get { return _type; }
			set { _type = value; }
		}
		#endregion

		#region Data
		private uint _nMajorVer;
		private uint _nMinorVer;
		private uint _nRev;
		/// <summary>
		/// A new instance counts as Release until a type is set or unpacked.
		/// </summary>
		private VersionType _type = VersionType.Release;
		#endregion

		#region Coding
		public override void PackMainData(BytePacker bp)
		{
			bp.PackUInt(this.MajorVersion);
			bp.PackUInt(this.MinorVersion);
			bp.PackUInt(this.Revision);
			bp.PackEnum((int)this.VerType);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			this.MajorVersion = bu.UnpackUInt();
			this.MinorVersion = bu.UnpackUInt();
			this.Revision = bu.UnpackUInt();
			this.VerType = (VersionType)bu.UnpackEnum();
		}

		#endregion

		#region ICloneable Members
		public object Clone()
		{
			BytePacker bp = new BytePacker(c_nBinarySize);
			this.PackMainData(bp);

			TxnVersion other = new TxnVersion();
			ByteUnpacker bu = new ByteUnpacker(bp.Bytes());
			other.UnpackMainData(bu);
			return other;
		}

		#endregion

		#region IComparable<TxnVersion> Members
		public int CompareTo(TxnVersion other)
		{
			int i;

			// The most significant part is compared first, so 1.9.0 sorts before 2.0.0 even though
			// its minor number is larger.
			i = MajorVersion.CompareTo(other.MajorVersion);
			if (i != 0)
			{
				return i;
			}

			i = MinorVersion.CompareTo(other.MinorVersion);
			if (i != 0)
			{
				return i;
			}

			i = Revision.CompareTo(other.Revision);
			if (i != 0)
			{
				return i;
			}

			// Final tie-breaker: when the numbers are equal, Beta sorts before Release because it
			// is the lower enum value, so v2.1.0 Beta is less than v2.1.0 Release.
			return VerType.CompareTo(other.VerType);
		}
		#endregion
	}
	#region ClrHost

	/// <summary>
	/// Definition of a bitmask of host types.
	/// </summary>
	[FlagsAttribute()]
	public enum HostType
	{
		/// <summary>
		/// Zero has no bits set, so it cannot be tested with a bitwise AND; compare the whole value
		/// for equality instead.
		/// </summary>
		Available					= 0x0000, // 0000_0000_0000_0000
		Unavailable					= 0x0001, // 0000_0000_0000_0001
		Emulator					= 0x0002, // 0000_0000_0000_0010

		Clr100						= 0x0004, // 0000_0000_0000_0100
		Clr200						= 0x0008, // 0000_0000_0000_1000
		Clr250						= 0x0010, // 0000_0000_0001_0000
		Clr300						= 0x0020, // 0000_0000_0010_0000

		/// <summary>
		/// Flags can be combined, for example Emulator | Clr300 gives 0x0022.
		/// </summary>
		Proxy						= 0x0200,

		Undefined					= 0x0400,
		Initializing				= 0x0800,
		WarmingUp					= 0x1000,
	};

	#endregion
}
