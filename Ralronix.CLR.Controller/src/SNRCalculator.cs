using System;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Results of an SNR calculation
	/// </summary>
	public class SNREventArgs : EventArgs
	{
		///<summary>SNR</summary>
		public float SNR;
		///<summary>PeakValue</summary>
		public float PeakValue;
		///<summary>PeakValueIndex</summary>
		public int PeakValueIndex;
		///<summary>DataCount</summary>
		public int DataCount;
		///<summary>MeasuredRange</summary>
		public double MeasuredRange;
	}

	/// <summary>
	/// SNR Calculator
	/// </summary>
  internal class SNRCalculator
  {
    public const string	CHART_NAME_FFT				= "IR Power (P-U)";
    /// <summary>
    /// These arrays are static and reused across calls, so concurrent calls would corrupt each
    /// other. They are reallocated whenever nBins changes.
    /// </summary>
    private static float[]	_arrMaxs    = new float[4];
    private static int[]	_arrMaxNdx  = new int[4];

    ///<summary>CalcSNR</summary>
    ///<param name="data">data to calculate</param>
		///<param name="strChartXAxisLabel">chart label</param>
		///<param name="nBins">nBins</param>
    internal static SNREventArgs CalcSNR(float[] data,String strChartXAxisLabel, int nBins)
    {
      SNREventArgs e = new SNREventArgs();
      // On invalid input, an empty result with zero fields is returned rather than throwing.
      if (data == null || data.Length < nBins) return e;	// bail out

      if (nBins < 2) return e;

      e.DataCount = data.Length;

      // The last bin also takes the remainder. For example, with 10 values and 3 bins, the bins
      // cover indices 0-2, 3-5 and 6-9.
      int binSize = data.Length/nBins;
      if (_arrMaxs.Length != nBins)
      {
        _arrMaxs = new float[nBins];
        _arrMaxNdx = new int[nBins];
      }
      
      for (int idx=0;idx<nBins;idx++)
      {
        int startNdx = idx*binSize;
        int stopNdx = (idx != nBins-1) ? (idx+1)*binSize : data.Length;

        _arrMaxs[idx] = data[startNdx];
        _arrMaxNdx[idx] = startNdx;

        for (int j=startNdx+1;j<stopNdx;j++)
        {
          if (data[j] > _arrMaxs[idx])
          {
            _arrMaxs[idx] = data[j];
            _arrMaxNdx[idx] = j;
          }
        }
      }

      // sort them
      Array.Sort<float,int>(_arrMaxs,_arrMaxNdx);

      // peak val is largest
      e.PeakValue = _arrMaxs[nBins-1];
      e.PeakValueIndex = _arrMaxNdx[nBins-1];
      
      // subtract the smallest
      e.SNR = _arrMaxs[nBins-1] - _arrMaxs[0];

      if (strChartXAxisLabel != null)
      {
        // Try parsing the "kHz (n m)" string.
        int	nMeterStart = strChartXAxisLabel.IndexOf("kHz (");
        // For example, "100 kHz (12.5 m)" gives "12.5". If parsing fails, MeasuredRange is left at
        // 0.
        int nMeterEnd = strChartXAxisLabel.IndexOf(" m)");
        if (nMeterStart >= 0 && nMeterEnd >= 0)
        {
          nMeterStart += 5;	// add 5 to skip past "kHz ("
          string strMeters = strChartXAxisLabel.Substring(nMeterStart, nMeterEnd - nMeterStart);
          double.TryParse(strMeters, out e.MeasuredRange);
        }
      }
      return e;
    }
  }
}
