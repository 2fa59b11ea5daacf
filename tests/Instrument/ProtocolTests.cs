/*
 * Checks the protocol rules the session relies on, mostly as byte round trips. Transactions built
 * in code are turned into bytes with ToBytes and read back. Parse feeds those bytes to a
 * TransactionParser through a ChunkStream that caps each read, calling DataAvailable until every
 * byte is consumed and collecting each transaction from the parser's event. The other tests pin
 * the response-flag bits of codes, the version order, the message format of MError, and the round
 * trip of configuration text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Common;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Xunit;

namespace Ralronix.Tests.Instrument
{
	/// <summary>
	/// Rules the session rests on: frame parsing, the code aliases Session casts by, the
	/// version order, the error helpers.
	/// </summary>
	public class ProtocolTests
	{
		private static List<ClrTransaction> Parse(byte[] bytes, int chunk)
		{
			List<ClrTransaction> txns = new List<ClrTransaction>();
			// Built with the same three arguments the configuration test passes to CreateTxn.
			TransactionParser parser = new TransactionParser(5, 1, 5);
			parser.OnParsedTransaction += (s, e) => txns.Add(e.Txn);
			ChunkStream stm = new ChunkStream(bytes, chunk);
			parser.Stream = stm;
			while (stm.Position < stm.Length)
			{
				parser.DataAvailable();
			}
			return txns;
		}

		/// <summary>
		/// Hands out at most chunk bytes per read, like a socket.
		/// </summary>
		private class ChunkStream : MemoryStream
		{
			private readonly int _chunk;
			public ChunkStream(byte[] b, int chunk) : base(b) { _chunk = chunk; }
			/// <summary>
			/// Each read is capped at _chunk bytes. For example, with chunk 50 a request for 144
			/// bytes returns at most 50.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, _chunk)); }
		}

		[Fact]
		public void ParserSplitsFramesWithAuxDataAndErrors()
		{
			ClrTransaction<TxnClrScanData> scan = new ClrTransaction<TxnClrScanData>(ClrCode.ScanData);
			scan.TransID = 7;
			for (int i = 0; i < 3; i++)
			{
				// Point i has range 4+i and quality 90+i, so the third point has range 6 and
				// quality 92, as checked below.
				AzElRange p = new AzElRange(0.1 * i, -0.2, 4.0 + i);
				scan.Transaction.ScanData.Add(new AzElRangeVectorQuality(p, p, 90 + i));
			}
			// With Success false, the frame carries a TxnError payload under the Measure code
			// instead of a measurement.
			ClrTransaction<TxnError> err = new ClrTransaction<TxnError>(ClrCode.Measure, new TxnError(ClrError.CLR_E_USER_STOP, "stopped"));
			err.Success = false;
			err.TransID = 8;
			ClrTransaction<TxnClrPosition> pos = new ClrTransaction<TxnClrPosition>(ClrCode.ClrStatus);
			pos.Transaction.Az = 1.25;
			pos.TransID = 9;

			MemoryStream all = new MemoryStream();
			foreach (ClrTransaction t in new ClrTransaction[] { scan, err, pos })
			{
				byte[] b = t.ToBytes();
				all.Write(b, 0, b.Length);
			}
			// With 50-byte reads, frames are split across calls, so the parser must keep partial
			// frames between calls to DataAvailable.
			List<ClrTransaction> txns = Parse(all.ToArray(), 50);

			Assert.Equal(3, txns.Count);
			TxnClrScanData data = ((ClrTransaction<TxnClrScanData>)txns[0]).Transaction;
			Assert.Equal(7, txns[0].TransID);
			Assert.Equal(3, data.ScanData.Count);
			Assert.Equal(6.0, data.ScanData[2].Point.Range);
			Assert.Equal(92.0, data.ScanData[2].Quality);
			ClrTransaction<TxnError> e = Assert.IsType<ClrTransaction<TxnError>>(txns[1]);
			Assert.False(e.Success);
			Assert.Equal(ClrCode.Measure, e.ClrCode);
			Assert.Equal(ClrError.CLR_E_USER_STOP, e.Transaction.ErrorCode);
			Assert.Equal("stopped", e.Transaction.ErrorString);
			Assert.Equal(1.25, ((ClrTransaction<TxnClrPosition>)txns[2]).Transaction.Az);

			byte[] bad = new ClrTransaction<TxnUnknown>(ClrCode.GROUP).ToBytes();
			// The aux count field is overwritten with -1, and the parser must reject the frame
			// with InvalidDataException.
			BitConverter.GetBytes(-1).CopyTo(bad, ClrTransaction.AuxCountOffset);
			Assert.Throws<InvalidDataException>(() => Parse(bad, 144));
		}

		/// <summary>
		/// Session casts the replies it checks by its upper-case names to the payload types the
		/// parser builds for the parser's names; a mismatch throws on the reader thread.
		/// </summary>
		[Theory]
		[InlineData(ClrCode.VERSION, typeof(TxnVersion))]
		[InlineData(ClrCode.CONFIG, typeof(TxnClrConfiguration))]
		[InlineData(ClrCode.LINEARIZATION, typeof(TxnClrLinearization))]
		[InlineData(ClrCode.ENVIRONMENT, typeof(TxnClrEnvironment))]
		[InlineData(ClrCode.FLIP_TEST_ENVIRONMENT, typeof(TxnClrEnvironment))]
		[InlineData(ClrCode.EXT_PROBES, typeof(TxnClrExtProbes))]
		[InlineData(ClrCode.FLIP_TEST_EXT_PROBES, typeof(TxnClrExtProbes))]
		[InlineData(ClrCode.CLR_TEXT, typeof(TxnClrText))]
		public void SessionNamesParseToTheTypesSessionCasts(ClrCode code, Type payload)
		{
			// The payload is empty, so the parser can only choose the payload type from the code.
			ClrTransaction txn = Parse(new ClrTransaction<TxnUnknown>(code).ToBytes(), 144)[0];
			Assert.Equal(typeof(ClrTransaction<>).MakeGenericType(payload), txn.GetType());
		}

		[Fact]
		public void RepliesOfTheConnectBatchEndTheBusyState()
		{
			// Sent and compared by the same name, so the value itself carries the reply flag.
			foreach (ClrCode c in new[] { ClrCode.VERSION, ClrCode.CONFIG, ClrCode.END_GROUP, ClrCode.FLIP_TEST_ENVIRONMENT, ClrCode.FLIP_TEST_EXT_PROBES })
			{
				Assert.NotEqual(0, (int)(c & ClrCode.RESPONSE_FLAG));
			}
			// Pushed messages must not end a request.
			foreach (ClrCode c in new[] { ClrCode.ScanData, ClrCode.ENVIRONMENT, ClrCode.CLR_TEXT, ClrCode.USB_FULL })
			{
				Assert.Equal(0, (int)(c & ClrCode.RESPONSE_FLAG));
			}
			Assert.Equal(4364, (int)(ClrCode.POSITION | ClrCode.RESPONSE_FLAG));
			Assert.Equal(4356, (int)ClrCode.MoveToCompleted);
		}

		[Fact]
		public void VersionOrderPutsBetaBeforeRelease()
		{
			TxnVersion required = new TxnVersion(5, 1, 4, TxnVersion.VersionType.Beta);
			Assert.True(new TxnVersion(5, 1, 4, TxnVersion.VersionType.Release).CompareTo(required) > 0);
			Assert.True(new TxnVersion(5, 1, 3, TxnVersion.VersionType.Release).CompareTo(required) < 0);
			Assert.True(new TxnVersion(4, 9, 9, TxnVersion.VersionType.Release).CompareTo(required) < 0);
			// Numbers are compared first, and for equal numbers Beta ranks below Release; equal
			// number and type compare as 0.
			Assert.Equal(0, new TxnVersion(5, 1, 4, TxnVersion.VersionType.Beta).CompareTo(required));
		}

		[Fact]
		public void MErrorThrowsWithKeyAndValuesAndDismissSwallows()
		{
			Exception ex = Assert.ThrowsAny<Exception>(() => MError.Throw("GetConfigCallFailed", "ret", ClrError.NOT_CONNECTED));
			// The message is the key followed by name=value pairs in parentheses, with the enum
			// value written by its name.
			Assert.Equal("GetConfigCallFailed (ret=NOT_CONNECTED)", ex.Message);
			IOException inner = new IOException("disk");
			Exception outer = Assert.ThrowsAny<Exception>(() => MError.Cascade("RestoreFailed", inner, "cabFile", "a.cab"));
			Assert.Same(inner, outer.InnerException);
			// Cascade with only an exception throws that same instance again.
			Assert.Same(inner, Assert.ThrowsAny<Exception>(() => MError.Cascade(inner)));
			// Dismiss returns without throwing.
			MError.Dismiss("ignored", inner);
		}

		[Fact]
		public void ConfigurationTextKeepsSectionsAndSelfTestConstants()
		{
			CfgCompensation cfg = new CfgCompensation();
			cfg.SelfTestConstants = new SelfTestConstants { MirrorOffset = 1.5e-5, OffsetDeltaThreshold = 1e-4 };
			// The indexer takes a section and a key; a null section stores a key outside any
			// section.
			cfg["Position", "ElHome"] = "0.25";
			cfg[null, "Model"] = "X";

			TxnClrConfiguration txn = new TxnClrConfiguration { Type = ConfigType.SELF_TEST_CONSTANTS, ConfigData = cfg };
			ClrTransaction<TxnClrConfiguration> back = TxnClrConfiguration.CreateTxn(
				new ClrTransaction<TxnClrConfiguration>(ClrCode.GetClrConfig, txn).ToBytes(), 5, 1, 5);
			CfgCompensation read = Assert.IsType<CfgCompensation>(back.Transaction.ConfigData);
			Assert.Equal(ConfigType.SELF_TEST_CONSTANTS, read.ConfigType);
			Assert.Equal(1.5e-5, read.SelfTestConstants.MirrorOffset);
			// Section and key lookups ignore case, and a missing key reads as null.
			Assert.Equal("0.25", read["position", "elhome"]);
			Assert.Equal("X", read[null, "Model"]);
			Assert.Null(read["Position", "Missing"]);
		}
	}
}
