/*
 * Turns a byte stream into typed CLR transactions. After Stream is set, each DataAvailable call
 * reads what it can into one shared buffer: first a fixed-size header, then as many aux bytes as
 * the header declares. When a transaction is complete, CreateTxn picks its concrete type from the
 * header's HRESULT and, for some codes, from a target type, and FireTxn raises
 * OnParsedTransaction. The parser keeps the version numbers only to pass them to the configuration
 * factory. Reset and DataAvailable lock the same object, so a reset cannot interleave with a read.
 */
using System;
using System.IO;
using Ralronix.CLR.Core;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.Comm
{
	public class TransactionParser
	{
		public TransactionParser(uint maj, uint min, uint rev)
		{
			// The buffer starts at header size and is replaced only when a transaction's aux data
			// needs more room; it never shrinks, so later transactions reuse the larger array.
			_txnBuffer = new byte[ClrTransaction.HeaderSize];

			_majorVersion = maj;
			_minorVersion = min;
			_revisionVersion = rev;
		}

		public void SetVersionInfo(uint maj, uint min, uint rev)
		{
			_majorVersion = maj;
			_minorVersion = min;
			_revisionVersion = rev;
		}

		public void Reset()
		{
			lock (this)
			{
				_nBufferPos = 0;
				_state = State.ReadingTxn;
			}
		}

		/// <summary>
		/// Sets the stream to read from and resets the parser.
		/// </summary>
		public Stream Stream
		{
			set
			{
				_stm = value;
				Reset();
			}
		}

		public event EventHandler<TxnEventArgs> OnParsedTransaction;

		private static readonly ILog _log = LogManager.GetLogger();
		private Stream _stm;
		/// <summary>
		/// Bytes of the current transaction already in _txnBuffer, header first and then aux; it
		/// runs from 0 up to HeaderSize plus _nAuxByteCount.
		/// </summary>
		private int _nBufferPos;
		private byte[] _txnBuffer;
		private int _nAuxByteCount;
		private State _state;
		private uint _majorVersion;
		private uint _minorVersion;
		private uint _revisionVersion;

		private enum State { ReadingTxn, ReadingAux };

		/// <summary>
		/// Reads from the stream what is available. Once a complete
		/// Txn (including its aux data, if any) has been read,
		/// OnParsedTransaction is fired.
		/// </summary>
		public void DataAvailable()
		{
			lock (this)
			{
				if (_state == State.ReadingTxn)
				{
					// Asks only for the bytes still missing from the header, so a short read
					// leaves a partial header for the next call, and a read of 0 changes nothing.
					int nRead = _stm.Read(_txnBuffer, _nBufferPos, ClrTransaction.HeaderSize - _nBufferPos);
					_nBufferPos += nRead;

					if (_nBufferPos == ClrTransaction.HeaderSize)
					{
						BytePeeker peek = new BytePeeker(_txnBuffer);
						_nAuxByteCount = peek.PeekInt(ClrTransaction.AuxCountOffset);

						// Rejects a negative count and any count that would overflow once
						// HeaderSize is added, since that sum sizes the buffer and bounds the
						// reads below.
						if (_nAuxByteCount < 0 || _nAuxByteCount > int.MaxValue - ClrTransaction.HeaderSize)
						{
							int nBadCount = _nAuxByteCount;
							// State is cleared before the throw so the next call reads a fresh
							// header instead of resuming the rejected one.
							_nBufferPos = 0;
							_nAuxByteCount = 0;
							_state = State.ReadingTxn;
							throw new InvalidDataException(string.Format("Invalid aux byte count {0}", nBadCount));
						}

						// With no aux data the transaction is already complete; the state stays
						// ReadingTxn, so the ReadingAux block below is skipped.
						if (_nAuxByteCount == 0)
						{
							FireTxn();

							_nBufferPos = 0;
						}
						else
						{
							// Example: an aux count of 100 needs HeaderSize + 100 bytes, and the
							// header already read is copied into the new array so it is kept.
							if(_txnBuffer.Length < _nAuxByteCount + ClrTransaction.HeaderSize)
							{
								byte[] bytes = new Byte[_nAuxByteCount + ClrTransaction.HeaderSize];
								Array.Copy(_txnBuffer, bytes, ClrTransaction.HeaderSize);
								_txnBuffer = bytes;
							}

							_state = State.ReadingAux;
						}
					}
				}

				// This is not an else: a header that has just finished with aux data falls
				// straight through, so the same call starts reading aux bytes.
				if (_state == State.ReadingAux)
				{
					// Requests only what remains up to HeaderSize plus the aux count, so bytes of
					// the next transaction stay in the stream.
					int nRead = _stm.Read(_txnBuffer, _nBufferPos, _nAuxByteCount + ClrTransaction.HeaderSize - _nBufferPos);
					_nBufferPos += nRead;

					if (_nBufferPos == ClrTransaction.HeaderSize + _nAuxByteCount)
					{
						FireTxn();

						_nBufferPos = 0;
						_nAuxByteCount = 0;

						_state = State.ReadingTxn;
					}
				}
			}
		}
		
		void FireTxn()
		{
			ClrTransaction txn = CreateTxn();
			if (_log.IsDebugEnabled)
			{
				_log.DebugFormat("Received {0}", txn.ClrCode.ToString());
			}

			// Try to fire
			if (OnParsedTransaction != null)
			{
				OnParsedTransaction(this, new TxnEventArgs(txn));
			}
		}

		private ClrTransaction CreateTxn()
		{
			// Get Txn
			BytePeeker peek = new BytePeeker(_txnBuffer);
			// The first int of the header is an HRESULT that carries both the success flag and the
			// transaction code.
			int nHRESULT = peek.PeekInt(0);

			// Determine Error Status and Txn
			ClrCode eTxnType = ClrTransaction.ClrCodeFromHresult(nHRESULT);

			// Any failure HRESULT produces an error transaction, whatever its code.
			if (!ClrTransaction.SuccessFromHresult(nHRESULT))
			{
				return new ClrTransaction<TxnError>(_txnBuffer);
			}

			switch (eTxnType)
			{
				case ClrCode.Version:
					return new ClrTransaction<TxnVersion>(_txnBuffer);
				case ClrCode.GetClrConfig:
				case ClrCode.ClrConfig:
					// Configuration transactions go through a factory that also receives the
					// version numbers this parser holds.
					return TxnClrConfiguration.CreateTxn(_txnBuffer, _majorVersion, _minorVersion, _revisionVersion);
				case ClrCode.ClrStatus:
				case ClrCode.QueryClrStatus:
				case ClrCode.MoveTo:
				case ClrCode.MoveToCompleted:
				case ClrCode.Initialize:
				case ClrCode.InitializeCompleted:
					return new ClrTransaction<TxnClrPosition>(_txnBuffer);

				case ClrCode.GetTargetData:
					// The concrete measure type depends on a target type read from byte offset 84
					// of the buffer; any target type not listed falls back to the plain measure
					// transaction.
					switch ((TargetType)peek.PeekEnum(16 * 5 + 4))
					{
						case TargetType.Trihedral:
							return new ClrTransaction<TxnClrMeasureTrihedral>(_txnBuffer);
						case TargetType.Scanlines:
							return new ClrTransaction<TxnClrMeasure<MeasureInputParmsScanlines, MeasureSpiralData>>(_txnBuffer);
						case TargetType.RetroReflStandard:
							return new ClrTransaction<TxnClrMeasure<MeasureInputParmsUser, MeasureAuxRetroReflectorData>>(_txnBuffer);
						case TargetType.UserPatternMetrology:
							return new ClrTransaction<TxnClrMeasure<MeasureInputParmsPatternMetrology, MeasureAuxUserPatternMetrologyData>>(_txnBuffer);
						default:
							return new ClrTransaction<TxnClrMeasure>(_txnBuffer);
					}	// End: switch (TargetType)

				case ClrCode.Measure:
					switch ((TargetType)peek.PeekEnum(16 * 5 + 4))
					{
						case TargetType.JobTape:
							return new ClrTransaction<TxnClrMeasure<MeasureInputParmsTape, MeasureAuxTapeData>>(_txnBuffer);
						default:
							return new ClrTransaction<TxnClrMeasure>(_txnBuffer);
					}	// End: switch (TargetType)

				case ClrCode.MeasureScan:
				case ClrCode.MeasureScan_Completed:
					return new ClrTransaction<TxnClrScan>(_txnBuffer);

				case ClrCode.SectionCut:
					return new ClrTransaction<TxnClrSectionCut>(_txnBuffer);

				case ClrCode.CameraAutoFocus:
					return new ClrTransaction<TxnClrCameraAutoFocus>(_txnBuffer);

				case ClrCode.FocusLimits:
				case ClrCode.FocusLimitsCompleted:
					return new ClrTransaction<TxnClrFocusLimits>(_txnBuffer);

				case ClrCode.Linearization:
				case ClrCode.PerformCameraLinearization:
					return new ClrTransaction<TxnClrLinearization>(_txnBuffer);

				case ClrCode.ConfigIdList:
					return new ClrTransaction<TxnConfigIds>(_txnBuffer);

				case ClrCode.RedLaserOn:
				case ClrCode.RedLaserOff:
					return new ClrTransaction<TxnLaserIntensity>(_txnBuffer);

				case ClrCode.EnableRedLaserFocus:
					return new ClrTransaction<TxnClrEnableRedLaserFocus>(_txnBuffer);

				case ClrCode.GetEnvironment:
				case ClrCode.EnvironmentData:
					return new ClrTransaction<TxnClrEnvironment>(_txnBuffer);

				case ClrCode.SetCameraFocus:
				case ClrCode.CameraFocusStatus:
					return new ClrTransaction<TxnClrCameraFocus>(_txnBuffer);
				case ClrCode.SetCameraZoom:
				case ClrCode.CameraZoomStatus:
					return new ClrTransaction<TxnClrCameraZoom>(_txnBuffer);
				case ClrCode.CameraZoomFactorData:
					return new ClrTransaction<TxnClrCameraZoomFactor>(_txnBuffer);
				case ClrCode.SetFocus:
				case ClrCode.SetFocusCompleted:
				case ClrCode.QueryFocusStage:
				case ClrCode.FocusStageStatus:
					return new ClrTransaction<TxnClrFocusStage>(_txnBuffer);
				case ClrCode.ScannerInfo:
					return new ClrTransaction<TxnClrScannerInfo>(_txnBuffer);
				case ClrCode.EnableScanFocus:
				case ClrCode.FocusScanStatus:
					return new ClrTransaction<TxnClrSigProc>(_txnBuffer);
				case ClrCode.Stare:
					return new ClrTransaction<TxnClrChart>(_txnBuffer);
				case ClrCode.StareScanData:
					return new ClrTransaction<TxnClrStareScanData>(_txnBuffer);
				case ClrCode.ScanData:
					return new ClrTransaction<TxnClrScanData>(_txnBuffer);
				case ClrCode.EnableExtendedProbes:
				case ClrCode.DisableExtendedProbes:
					return new ClrTransaction<TxnClrExtProbes>(_txnBuffer);
				case ClrCode.EmbeddedDiskSpaceRequest:
					return new ClrTransaction<TxnClrEmbeddedDiskSpace>(_txnBuffer);
				case ClrCode.DisplayText:
					return new ClrTransaction<TxnClrText>(_txnBuffer);
				case ClrCode.GenerateScanReport:
				case ClrCode.ScanReportStatus:
					return new ClrTransaction<TxnClrGenerateSR>(_txnBuffer);
				// A code with no listed case still yields a transaction, as TxnUnknown.
				default:
					return new ClrTransaction<TxnUnknown>(_txnBuffer);
			}	// End: switch (eTxnType)
		}
	}
}
