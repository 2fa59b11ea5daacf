using System;
using System.Text;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// A transaction without payload (GROUP, END_GROUP, replies of unknown codes).
	/// </summary>
	public class TxnUnknown : Txn
	{
	}

	/// <summary>
	/// The payload of a failed reply: the error code, and its text in the aux data.
	/// </summary>
	public class TxnError : Txn
	{
		public TxnError()
		{
		}

		public TxnError(ClrError err, string str)
		{
			_err = err;
			_str = str;
		}

		public ClrError ErrorCode
		{
			get { return _err; }
			set { _err = value; }
		}

		public string ErrorString
		{
			get { return _str; }
			set { _str = value; }
		}

		public override void PackMainData(BytePacker bp)
		{
			bp.PackEnum((int)_err);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			_err = (ClrError)bu.UnpackEnum();
		}

		public override int AuxDataSize
		{
			get { return Encoding.ASCII.GetByteCount(_str ?? ""); }
		}

		public override void PackAuxData(BytePacker bp)
		{
			bp.PackBytes(Encoding.ASCII.GetBytes(_str ?? ""));
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			_str = Encoding.ASCII.GetString(bu.UnpackBytes(nAuxSize));
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", _str, (int)_err);
		}

		private ClrError _err;
		private string _str;
	}

	/// <summary>
	/// STOP request: the TransID of the transaction to end.
	/// </summary>
	public class TxnStop : Txn
	{
		public TxnStop()
		{
		}

		public TxnStop(int transIdToStop)
		{
			TransIdToStop = transIdToStop;
		}

		public int TransIdToStop;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackInt(TransIdToStop);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			TransIdToStop = bu.UnpackInt();
		}
	}

	/// <summary>
	/// Beam position (radians, metres). As a MoveTo request, Speed is the slew rate in degrees
	/// per second (0: full speed).
	/// </summary>
	public class TxnClrPosition : Txn
	{
		public double Az;
		public double El;
		public double Range;
		public double Speed;
		public Compensation Compensation;

		public void Init()
		{
			Az = El = Range = Speed = 0.0;
			Compensation = Compensation.Unknown;
		}

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(Az);
			bp.PackDouble(El);
			bp.PackDouble(Range);
			bp.PackDouble(Speed);
			bp.PackEnum((int)Compensation);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Az = bu.UnpackDouble();
			El = bu.UnpackDouble();
			Range = bu.UnpackDouble();
			Speed = bu.UnpackDouble();
			Compensation = (Compensation)bu.UnpackEnum();
		}
	}

	/// <summary>
	/// Red laser intensity request/reply.
	/// </summary>
	public class TxnLaserIntensity : Txn
	{
	}

	/// <summary>
	/// A configuration set: its type, whether the stored (file) copy is meant, and the set
	/// itself as INI text in the aux data.
	/// </summary>
	public class TxnClrConfiguration : Txn
	{
		public ConfigType Type;
		public bool File;
		public CfgGeneric ConfigData;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackEnum((int)Type);
			bp.PackBOOL(File);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Type = (ConfigType)bu.UnpackEnum();
			File = bu.UnpackBOOL();
		}

		public override int AuxDataSize
		{
			get { return ConfigData == null ? 0 : Encoding.ASCII.GetByteCount(ConfigData.Text); }
		}

		public override void PackAuxData(BytePacker bp)
		{
			if (ConfigData != null) bp.PackBytes(Encoding.ASCII.GetBytes(ConfigData.Text));
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			ConfigData = CreateConfig(Type, 0, 0, 0);
			ConfigData.Text = Encoding.ASCII.GetString(bu.UnpackBytes(nAuxSize));
		}

		/// <summary>
		/// The configuration class of a type; its ConfigType is the type it was read as.
		/// </summary>
		public static CfgGeneric CreateConfig(ConfigType type, uint maj, uint min, uint rev)
		{
			CfgGeneric cfg;
			switch (type)
			{
				case ConfigType.Compensation:
				case ConfigType.SELF_TEST_CONSTANTS:
					cfg = new CfgCompensation(maj, min, rev);
					break;
				case ConfigType.LINEARIZATION:
					cfg = new CfgLinearization();
					break;
				default:
					cfg = new CfgGeneric();
					break;
			}
			cfg.ConfigType = type;
			return cfg;
		}

		/// <summary>
		/// Decodes a configuration frame for the given firmware version.
		/// </summary>
		public static ClrTransaction<TxnClrConfiguration> CreateTxn(byte[] buffer, uint maj, uint min, uint rev)
		{
			ClrTransaction<TxnClrConfiguration> txn = new ClrTransaction<TxnClrConfiguration>(buffer);
			CfgCompensation cfg = txn.Transaction.ConfigData as CfgCompensation;
			if (cfg != null)
			{
				cfg.MajorVersion = maj;
				cfg.MinorVersion = min;
				cfg.Revision = rev;
			}
			return txn;
		}
	}

	public class TxnClrLinearization : Txn
	{
		public double CurDeviation;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(CurDeviation);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			CurDeviation = bu.UnpackDouble();
		}
	}

	/// <summary>
	/// Environment readings (degrees Celsius).
	/// </summary>
	public class TxnClrEnvironment : Txn
	{
		public double TemperatureAir;
		public double TemperatureHead;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(TemperatureAir);
			bp.PackDouble(TemperatureHead);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			TemperatureAir = bu.UnpackDouble();
			TemperatureHead = bu.UnpackDouble();
		}
	}

	public class TxnClrExtProbes : Txn
	{
	}

	/// <summary>
	/// Text sent by the instrument for its log: what to do with it, the file name (relative
	/// to the local log folder) and the text in the aux data.
	/// </summary>
	public class TxnClrText : Txn
	{
		public enum LogAction { LogToWindow, AppendToFile, WriteToFile };

		public LogAction Action;
		public string Filename;
		public byte[] TextData;

		public string Text
		{
			get { return TextData == null ? null : Encoding.ASCII.GetString(TextData); }
			set { TextData = value == null ? null : Encoding.ASCII.GetBytes(value); }
		}

		public override void PackMainData(BytePacker bp)
		{
			bp.PackEnum((int)Action);
			bp.PackString(Filename, 112);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Action = (LogAction)bu.UnpackEnum();
			Filename = bu.UnpackString(112);
		}

		public override int AuxDataSize
		{
			get { return TextData == null ? 0 : TextData.Length; }
		}

		public override void PackAuxData(BytePacker bp)
		{
			if (TextData != null) bp.PackBytes(TextData);
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			TextData = bu.UnpackBytes(nAuxSize);
		}
	}

	/// <summary>
	/// Range limits of the focus (metres).
	/// </summary>
	public class TxnClrFocusLimits : Txn
	{
		public double MinLimit;
		public double MaxLimit;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(MinLimit);
			bp.PackDouble(MaxLimit);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			MinLimit = bu.UnpackDouble();
			MaxLimit = bu.UnpackDouble();
		}
	}

	/// <summary>
	/// Focus stage position and its limits (motor steps).
	/// </summary>
	public class TxnClrFocusStage : Txn
	{
		public int CurrentFocus;
		public int MinFocus;
		public int MaxFocus;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackInt(CurrentFocus);
			bp.PackInt(MinFocus);
			bp.PackInt(MaxFocus);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			CurrentFocus = bu.UnpackInt();
			MinFocus = bu.UnpackInt();
			MaxFocus = bu.UnpackInt();
		}
	}

	public class TxnClrScannerInfo : Txn
	{
		public string SerialNumber;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackString(SerialNumber, 32);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			SerialNumber = bu.UnpackString(32);
		}
	}

	/// <summary>
	/// Signal processing settings: scan focus on or off.
	/// </summary>
	public class TxnClrSigProc : Txn
	{
		public bool ScanFocusEnabled;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackBOOL(ScanFocusEnabled);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			ScanFocusEnabled = bu.UnpackBOOL();
		}
	}

	/// <summary>
	/// Switches the amplifier of an axis.
	/// </summary>
	public class TxnClrSetAmp : Txn
	{
		public AxisType Axis;
		public bool On;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackEnum((int)Axis);
			bp.PackBOOL(On);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Axis = (AxisType)bu.UnpackEnum();
			On = bu.UnpackBOOL();
		}
	}

	public class TxnClrCameraFocus : Txn
	{
		public double CameraFocus;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(CameraFocus);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			CameraFocus = bu.UnpackDouble();
		}
	}

	public class TxnClrCameraZoom : Txn
	{
		public double CameraZoom;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(CameraZoom);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			CameraZoom = bu.UnpackDouble();
		}
	}

	public class TxnClrCameraZoomFactor : Txn
	{
		public double ZoomFactor;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackDouble(ZoomFactor);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			ZoomFactor = bu.UnpackDouble();
		}
	}

	public class TxnClrCameraAutoFocus : Txn
	{
	}

	public class TxnConfigIds : Txn
	{
	}

	public class TxnClrEnableRedLaserFocus : Txn
	{
	}

	public class TxnClrStareScanData : Txn
	{
	}

	public class TxnClrEmbeddedDiskSpace : Txn
	{
	}

	public class TxnClrGenerateSR : Txn
	{
	}
}
