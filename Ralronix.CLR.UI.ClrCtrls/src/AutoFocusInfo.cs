namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Fixed-size arrays hold the autofocus setup. Their lengths are always the maxima; nNumLO and
    /// nNumAFEntry are separate counts.
    /// </summary>
    class AutoFocusInfo
    {
        public const int AF_MAX_LO = 6;       /* Maximum number of Local Oscillator when calibrate */
        public const int AF_MAX_TABLE = 22;   /* Maximum Section of Auto Focus Table */
        public const int AF_MAX_CONST = 3;
        public const float AF_MAX_RANGE = 24.0f;
  
        public int nNumLO;                           /* Number of Local Oscillators */
        public float[] fLOLen = new float[AF_MAX_LO];  /* length of Local Oscillator */
        public float fRefLen;                        /* Length of a Reference Pattern Piece */
        public float fRefMix;                        /* Mixer Frenquency of a Reference Pattern Piece */
        public float[] fAFConst = new float[AF_MAX_CONST]; /* Auto-focus constant */
        public float fSampleFreq;                    /* CLR Sample Frequency */
        public float fDecimation;                    /* CLR Decimation Frequency */
        public float fBandWidth;                     /* A/D BandWidth */
        public float fExclusionFreq;                 /* Picomotor exclusion frequency */

        public int nNumAFEntry;              // Number of AF Table Entry
        public AutoFocusEntry[] AFTable = new AutoFocusEntry[AF_MAX_TABLE];  /* Auto Focus Table Entry */

        public AutoFocusInfo()
        {
            // Every slot is filled, so no AFTable entry is ever null, whatever nNumAFEntry says.
            for (int i = 0; i < AF_MAX_TABLE; i++)
            {
                AFTable[i] = new AutoFocusEntry();
            }
        }
    }

    /// <summary>
    /// A plain field holder for one row of AFTable. It has no validation.
    /// </summary>
    internal class AutoFocusEntry
    {
        public float fMaxRange;
        public int nRegionCheck;
        public int nLOPri;
        public int nSideLOPri;

        public int nLOSec;
        public int nSideLOSec;

        public int nAmbiguityLO;
    }
}
