/*
 * Converts protocol fields to and from a byte array through a moving position. BytePacker writes
 * each value at its position and advances by the value's size, and ByteUnpacker reads them back
 * the same way, so a reader must ask for the same fields, in the same order and sizes, that the
 * writer wrote, because nothing in the buffer marks where a field ends. BytePeeker reads an int at
 * an absolute offset and keeps no position. Byte order is whatever BitConverter uses on the host.
 */
using System;
using System.Text;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// Writes the protocol's binary fields (little-endian; BOOL, enum, uint, float 4 bytes,
	/// double 8 bytes, strings fixed-size ASCII NUL-padded) into a buffer of a given size.
	/// </summary>
	public class BytePacker
	{
		/// <summary>
		/// The new array is zero-filled and has a fixed size; a write past its end makes Array.Copy
		/// throw instead of growing the buffer.
		/// </summary>
		public BytePacker(int size)
		{
			_bytes = new byte[size];
		}

		/// <summary>
		/// Writes go straight into the caller's array from the offset on, so the caller sees each
		/// packed field in that array.
		/// </summary>
		public BytePacker(byte[] bytes, int offset)
		{
			_bytes = bytes;
			_nPos = offset;
		}

		public int Position
		{
			get { return _nPos; }
			// Setting the position lets a caller jump to a fixed offset; the bytes skipped keep
			// whatever they held before, which is zero in a new buffer.
			set { _nPos = value; }
		}

		public void PackInt(int n)
		{
			Put(BitConverter.GetBytes(n));
		}

		public void PackUInt(uint n)
		{
			Put(BitConverter.GetBytes(n));
		}

		public void PackEnum(int n)
		{
			PackInt(n);
		}

		public void PackBOOL(bool b)
		{
			PackInt(b ? 1 : 0);
		}

		public void PackFloat(float f)
		{
			Put(BitConverter.GetBytes(f));
		}

		public void PackDouble(double d)
		{
			Put(BitConverter.GetBytes(d));
		}

		/// <summary>
		/// At most n-1 bytes are copied, but the position always moves by n. For example, "ABCDEF"
		/// with n 4 copies "ABC" and advances 4. The last byte is left untouched, so it is a NUL
		/// only if the buffer held zero there. With n 0 the copy length becomes -1 and Array.Copy
		/// throws.
		/// </summary>
		public void PackString(string s, int n)
		{
			byte[] b = Encoding.ASCII.GetBytes(s ?? "");
			Array.Copy(b, 0, _bytes, _nPos, Math.Min(b.Length, n - 1));
			_nPos += n;
		}

		public void PackBytes(byte[] b)
		{
			Put(b);
		}

		public void PackAzElRange(AzElRange aer)
		{
			PackDouble(aer.Az);
			PackDouble(aer.El);
			PackDouble(aer.Range);
		}

		/// <summary>
		/// Returns the internal array itself, at its full size, whatever the current position.
		/// </summary>
		public byte[] Bytes()
		{
			return _bytes;
		}

		private void Put(byte[] b)
		{
			Array.Copy(b, 0, _bytes, _nPos, b.Length);
			_nPos += b.Length;
		}

		private byte[] _bytes;
		private int _nPos;
	}

	/// <summary>
	/// Reads the fields BytePacker writes, in the same order.
	/// </summary>
	public class ByteUnpacker
	{
		public ByteUnpacker(byte[] bytes)
			: this(bytes, 0)
		{
		}

		public ByteUnpacker(byte[] bytes, int offset)
		{
			_bytes = bytes;
			_nPos = offset;
		}

		public int UnpackInt()
		{
			int n = BitConverter.ToInt32(_bytes, _nPos);
			_nPos += 4;
			return n;
		}

		public uint UnpackUInt()
		{
			uint n = BitConverter.ToUInt32(_bytes, _nPos);
			_nPos += 4;
			return n;
		}

		public int UnpackEnum()
		{
			return UnpackInt();
		}

		public bool UnpackBOOL()
		{
			return UnpackInt() != 0;
		}

		public float UnpackFloat()
		{
			float f = BitConverter.ToSingle(_bytes, _nPos);
			_nPos += 4;
			return f;
		}

		public double UnpackDouble()
		{
			double d = BitConverter.ToDouble(_bytes, _nPos);
			_nPos += 8;
			return d;
		}

		/// <summary>
		/// Takes the bytes up to the first NUL within n, or all n if there is none, and always
		/// advances n. For example, 'A','B',0,'X' with n 4 gives "AB".
		/// </summary>
		public string UnpackString(int n)
		{
			int nLen = 0;
			while (nLen < n && _bytes[_nPos + nLen] != 0) nLen++;
			string s = Encoding.ASCII.GetString(_bytes, _nPos, nLen);
			_nPos += n;
			return s;
		}

		public AzElRange UnpackAzElRange()
		{
			double az = UnpackDouble();
			double el = UnpackDouble();
			// C# evaluates arguments from left to right, so the range is read last, after el,
			// matching the order in PackAzElRange.
			return new AzElRange(az, el, UnpackDouble());
		}

		public byte[] UnpackBytes(int n)
		{
			byte[] b = new byte[n];
			Array.Copy(_bytes, _nPos, b, 0, n);
			_nPos += n;
			return b;
		}

		private byte[] _bytes;
		private int _nPos;
	}

	/// <summary>
	/// Reads fields at fixed offsets without moving through the buffer.
	/// </summary>
	public class BytePeeker
	{
		public BytePeeker(byte[] bytes)
		{
			_bytes = bytes;
		}

		/// <summary>
		/// No position is kept, so header fields can be read in any order, even before the body is
		/// decoded.
		/// </summary>
		public int PeekInt(int offset)
		{
			return BitConverter.ToInt32(_bytes, offset);
		}

		public int PeekEnum(int offset)
		{
			return PeekInt(offset);
		}

		private byte[] _bytes;
	}
}
