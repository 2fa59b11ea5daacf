/*
 * Describes a chart to display. The fixed main data holds the title, axis labels, Y range,
 * auto-scale flag and chart type, and the aux data holds float arrays laid out according to
 * ChartType. ChartType is unpacked with the main data, so UnpackMainData has to run before
 * UnpackAuxData for the aux data to be read with the right layout.
 */
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Comm
{
	public class TxnClrChart: Txn
	{
		/// <summary>
		/// Sums to 120; its terms follow the order of the fields that PackMainData writes.
		/// </summary>
		private const int c_nBinarySize = 32+32+32 + 8 + 8 + 4 +4;

		public TxnClrChart()
		{
		}

		public string Title
		{
			get
			{
				return _strTitle;
			}
			set
			{
				_strTitle = value;
			}
		}

		public string XLabel
		{
			get
			{
				return _strXLabel;
			}
			set
			{
				_strXLabel = value;
			}
		}

		public string YLabel
		{
			get
			{
				return _strYLabel;
			}
			set
			{
				_strYLabel = value;
			}
		}

		public double YMin
		{
			get
			{
				return _rYMin;
			}
			set
			{
				_rYMin = value;
			}
		}

		public double YMax
		{
			get
			{
				return _rYMax;
			}
			set
			{
				_rYMax = value;
			}
		}

		public bool AutoScale
		{
			get
			{
				return _bAutoScale;
			}
			set
			{
				_bAutoScale = value;
			}
		}

		public ChartType ChartType
		{
			get
			{
				return _typeChart;
			}
			set
			{
				_typeChart = value;
			}
		}

		public float[] X
		{
			get
			{
				return _arrX;
			}
			set
			{
				_arrX = value;
			}
		}

		public float[] Y
		{
			get
			{
				return _arrY;
			}
			set
			{
				_arrY = value;
			}
		}
		private string _strTitle;
		private string _strXLabel;
		private string _strYLabel;

		private double _rYMin;
		private double _rYMax;

		private bool _bAutoScale;
		private ChartType _typeChart;

		private float[] _arrX;
		private float[] _arrY;

		public override void PackMainData(BytePacker bp)
		{
			bp.PackString(Title, 32);
			bp.PackString(XLabel, 32);
			bp.PackString(YLabel, 32);
			bp.PackDouble(YMin);
			bp.PackDouble(YMax);
			bp.PackBOOL(AutoScale);
			bp.PackEnum((int)ChartType);
		}

		public override void UnpackMainData(ByteUnpacker bu)
		{
			Title = bu.UnpackString(32);
			XLabel = bu.UnpackString(32);
			YLabel = bu.UnpackString(32);
			YMin = bu.UnpackDouble();
			YMax = bu.UnpackDouble();
			AutoScale = bu.UnpackBOOL();
			ChartType = (ChartType)bu.UnpackEnum();
		}

		public override int AuxDataSize
		{
			get
			{
				// Size in bytes of the aux data that PackAuxData writes: a Paired or CustomXY
				// chart with 3 X and 3 Y values gives (3 + 3) * 4 = 24, and other chart types
				// carry none.
				switch (ChartType)
				{
					case ChartType.Paired:
					case ChartType.CustomXY:
						return (X.Length + Y.Length)*sizeof(float);
					case ChartType.CustomX:
						return X.Length * sizeof(float);
					case ChartType.CustomY:
						return Y.Length * sizeof(float);
					default:
						return 0;
				}
			}
		}

		public override void PackAuxData( BytePacker bp )
		{

			switch(ChartType)
			{
				// Paired interleaves the values as X0, Y0, X1, Y1 and loops over X's length, so Y
				// needs at least as many entries as X.
				case ChartType.Paired:
					for(int i = 0; i < X.Length; i++)
					{
						bp.PackFloat(X[i]);
						bp.PackFloat(Y[i]);
					}
					break;
				// CustomXY writes every X value first, then every Y value.
				case ChartType.CustomXY:
					for(int i = 0; i < X.Length; i++)
					{
						bp.PackFloat(X[i]);
					}
					for(int i = 0; i < Y.Length; i++)
					{
						bp.PackFloat(Y[i]);
					}
					break;
				case ChartType.CustomX:
					for(int i = 0; i < X.Length; i++)
					{
						bp.PackFloat(X[i]);
					}
					break;
				case ChartType.CustomY:
					for(int i = 0; i < Y.Length; i++)
					{
						bp.PackFloat(Y[i]);
					}
					break;
				default:
					break;
			}
		}

		public override void UnpackAuxData(ByteUnpacker bu, int nAuxSize)
		{
			switch(ChartType)
			{
				case ChartType.Paired:
					// Each pair takes 8 bytes, so 40 aux bytes give 5 pairs; any leftover under 8
					// bytes is not read.
					int nPairedSize = nAuxSize / (2*4);
					X = new float[nPairedSize];
					Y = new float[nPairedSize];
					for(int i = 0; i < nPairedSize; i++)
					{
						X[i] = bu.UnpackFloat();
						Y[i] = bu.UnpackFloat();
					}
					break;
				case ChartType.CustomXY:
					// The aux bytes are split evenly, so X and Y come back the same length: 40
					// bytes give 5 values each, read as all X and then all Y.
					int nCustomXY = nAuxSize / (2*4);
					X = new float[nCustomXY];
					Y = new float[nCustomXY];
					for(int i = 0; i < X.Length; i++)
					{
						X[i] = bu.UnpackFloat();
					}
					for(int i = 0; i < Y.Length; i++)
					{
						Y[i] = bu.UnpackFloat();
					}
					break;
				case ChartType.CustomX:
					// One float per 4 bytes, so 40 aux bytes give 10 values; the other array keeps
					// whatever it already held.
					int nCustomX = nAuxSize / 4;
					X = new float[nCustomX];
					for(int i = 0; i < X.Length; i++)
					{
						X[i] = bu.UnpackFloat();
					}
					break;
				case ChartType.CustomY:
					int nCustomY = nAuxSize / 4;
					Y = new float[nCustomY];
					for(int i = 0; i < Y.Length; i++)
					{
						Y[i] = bu.UnpackFloat();
					}
					break;
				// Other chart types have no aux data and leave both arrays as they were.
				default:
					break;
			}
		}
	}
}
