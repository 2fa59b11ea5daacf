using System;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// Base of every transaction payload: 120 bytes of main data (zero-padded) and optional
	/// aux data after the frame header.
	/// </summary>
	public abstract class Txn
	{
		public virtual void PackMainData(BytePacker bp)
		{
		}

		public virtual void UnpackMainData(ByteUnpacker bu)
		{
		}

		public virtual int AuxDataSize
		{
			get { return 0; }
		}

		public virtual void PackAuxData(BytePacker bp)
		{
		}

		public virtual void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
		}
	}

	/// <summary>
	/// A frame of the instrument protocol. Layout (little-endian): HRESULT (error bit and
	/// ClrCode) at 0, TransID at 4, 8 reserved bytes, 120 bytes of main data at 16, aux byte
	/// count at 136, flags at 140, then the aux bytes.
	/// </summary>
	public abstract class ClrTransaction
	{
		public const int HeaderSize = 144;
		public const int MainDataOffset = 16;
		public const int MainDataSize = 120;
		public const int AuxCountOffset = 136;

		public int TransID
		{
			get { return _nTransID; }
			set { _nTransID = value; }
		}

		public ClrCode ClrCode
		{
			get { return _code; }
			set { _code = value; }
		}

		public bool Success
		{
			get { return _bSuccess; }
			set { _bSuccess = value; }
		}

		public abstract Txn Payload { get; }

		public static ClrCode ClrCodeFromHresult(int hr)
		{
			return (ClrCode)(hr & 0xFFFF);
		}

		public static bool SuccessFromHresult(int hr)
		{
			return hr >= 0;
		}

		public int Hresult
		{
			get { return (_bSuccess ? 0 : unchecked((int)0x80000000)) | ((int)_code & 0xFFFF); }
		}

		public byte[] ToBytes()
		{
			Txn txn = Payload;
			int nAux = txn.AuxDataSize;
			BytePacker bp = new BytePacker(HeaderSize + nAux);
			bp.PackInt(Hresult);
			bp.PackInt(_nTransID);
			bp.Position = MainDataOffset;
			txn.PackMainData(bp);
			if (bp.Position > AuxCountOffset)
			{
				throw new InvalidOperationException(txn.GetType().Name + " main data exceeds " + MainDataSize + " bytes");
			}
			bp.Position = AuxCountOffset;
			bp.PackInt(nAux);
			bp.PackInt(0);
			txn.PackAuxData(bp);
			return bp.Bytes();
		}

		private int _nTransID;
		private ClrCode _code;
		private bool _bSuccess = true;
	}

	public class ClrTransaction<T> : ClrTransaction where T : Txn, new()
	{
		public ClrTransaction(ClrCode code)
			: this(code, new T())
		{
		}

		public ClrTransaction(ClrCode code, T txn)
		{
			ClrCode = code;
			_txn = txn;
		}

		/// <summary>
		/// Decodes a received frame; the aux byte count is read from the header (the buffer
		/// may be longer).
		/// </summary>
		public ClrTransaction(byte[] buffer)
		{
			BytePeeker peek = new BytePeeker(buffer);
			int hr = peek.PeekInt(0);
			ClrCode = ClrCodeFromHresult(hr);
			Success = SuccessFromHresult(hr);
			TransID = peek.PeekInt(4);
			_txn = new T();
			_txn.UnpackMainData(new ByteUnpacker(buffer, MainDataOffset));
			int nAux = peek.PeekInt(AuxCountOffset);
			if (nAux > 0)
			{
				_txn.UnpackAuxData(new ByteUnpacker(buffer, HeaderSize), nAux);
			}
		}

		public T Transaction
		{
			get { return _txn; }
			set { _txn = value; }
		}

		public override Txn Payload
		{
			get { return _txn; }
		}

		private T _txn;
	}

	public class TxnEventArgs : EventArgs
	{
		public TxnEventArgs(ClrTransaction txn)
		{
			_txn = txn;
		}

		public ClrTransaction Txn
		{
			get { return _txn; }
		}

		private ClrTransaction _txn;
	}
}
