using System;
using System.Runtime.InteropServices;

namespace ClrInterfaceCPP
{
  /// <summary>
  /// Structure defining focus limits
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CFocusLimits
  {
    public Double  mMaxFocus;    // maximum focus step value
    public Double  mMinRange;    // minimum range value (mm)
  }

  /// <summary>
  /// Structure defining scan line measurement
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CScanMeasurement
  {
    /// <summary>
    /// Field order and types must match the native layout exactly, since the struct is sequential
    /// and shared by pointer with native code.
    /// </summary>
    public double mAzimuth1;       // 1st instrument azimuth (rad)
    public double mElevation1;     // 1st instrument elevation (rad)
    public double mRange1;         // 1st instrument range (mm)
    public double mQuality1;       // 1st instrument quality
    public double mAzimuth2;       // 2nd instrument azimuth (rad)
    public double mElevation2;     // 2nd instrument elevation (rad)
    public double mRange2;         // 2nd instrument range (mm)
  }

  /// <summary>
  /// Results of unit self test
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CSelfTestResults
  {
    /// <summary>
    /// Init sets every double here to -1 and the pass flags to 0, so -1 marks a result the self
    /// test has not produced.
    /// </summary>
    public double mSettleTime;		// the total settle time in seconds taken by the self test
    public double mAvgErrorInterferometerChord;  // error relative to the expected result ( ignore if < 0)
    public UInt32 mNumBadPixels;				  // number of bad dark pixels in the camera
    public double mMaxErrorInterferometerOffset; // error in calculated station offsets for interferometer
    public double mAvgErrorUplookOffset;
    public double mMaxErrorUplookOffset;

    public double mMaxErrorSphericalOffset;
    /// <summary>
    /// Pass flags are single bytes rather than bool so the size matches the native layout; nonzero
    /// means passed.
    /// </summary>
    public Byte mThreedTestPassed;
    public Byte mEncoderTestPassed;
    public Byte mPointingTestPassed;
    public Byte mOverConstrainedTestPassed;
    public Byte mSelfTestPassed;
  };

  /// <summary>
  /// Results of LOS Separation Self Test
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CLOSeparationTestResults
  {
    /// <summary>
    /// Station indices start at -1 after init, meaning no good station has been found yet.
    /// </summary>
    public int mFirstGoodStation;
    public int mLastGoodStation;
    public int mNumSeparationsFound;
    public double mMaxErrorMin2Max2;
    public double mMaxErrorMinMax;
    public double mMaxErrorToBall1;
    public double mMaxErrorToBall4;

    public int mNumNoCurveThreshold;
    public double mMaxErrorNoCurveMin2Max2;
    public double mMaxErrorNoCurveMinMax;
    public double mMaxErrorNoCurveToBall1;
    public double mMaxErrorNoCurveToBall4;
  };

  /// <summary>
  /// Results of UI Setting query or set value request
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CSettingDescription
  {
    /// <summary>
    /// String fields are native string objects, so they are copied through biu rather than by plain
    /// assignment.
    /// </summary>
    public ATL.aj mDisplayName;      // display string in UI
    public ATL.aj mDescription;      // description string in UI
    public ATL.aj mToolTip;          // tooltip string in UI

    public ATL.aj mGroup;            // group name in UI
    public Byte mShow;               // controls UI field display
    public Int32 mType;              // editor type
    public Int32 mMin;               // minimum bound
    public Int32 mMax;               // maximum bound
    public Byte mReadOnly;           // UI item is read-only
    /// <summary>
    /// R8 pins mStep to an 8-byte double in the marshalled layout.
    /// </summary>
    [MarshalAs(UnmanagedType.R8)]
    public Double mStep;             // up-down step distance

    public ATL.aj mValue;            // value string
  };
  /// <summary>
  /// Target Descriptor implementation
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public unsafe struct CTargetDescription
  {
    public ATL.aj mDescriptor;       // target descriptor string idenitfying probe tip, SMR geometry, or other

    public ATL.aj mComment;          // user comment

    public ATL.aj mAuxText1;
    public ATL.aj mAuxText2;

    public UInt32 mIndex;            // index into target descriptor database
    public Byte mRedTarget;    // use Red or Blue laser
    /// <summary>
    /// Fixed buffer keeps the four camera dimensions inline so the struct size matches the native
    /// record; copy it element by element.
    /// </summary>
    public fixed UInt32 mCCDDimensions[4];  // camera dimensions
    public ATL.aj mAuxText3;
    public UInt32 mThreshold;        // measurement threshold (only relevant for blue laser) 

    public UInt32 mMaxEvenOddDifference;  // reject point if the nominal center of the even and odd chord is too different
    public UInt32 mGrowthDirection;   // point growth threshold in x and y (10,6)
  };
}
