/*
 * Static helpers that work on interop structures and native event objects through raw pointers.
 * Initializers reset measurement and test-result structures to fixed defaults and return the
 * pointer they were given, and two copy routines duplicate setting and target descriptions field
 * by field, sending string fields through biu. Handler getters and setters on CWorker tie each
 * event to a fixed slot index. Accessors hand out addresses of the message members inside a
 * CClrEventForwarder, and the message methods pack their arguments into two integers for an alj
 * call. Teardown runs in layers: a message pointer is cast to its event type, that event's
 * embedded base is located, and vj finishes on the shared mDeleted field.
 */
using System;

namespace ClrInterfaceCPP
{
  /// <summary>
  /// Module with initialization functions
  /// </summary>
  internal unsafe partial class Module1
  {
    /// <summary>
    /// Initialize structure for unit state feedback
    /// </summary>
    internal static ClrEnvironment* ui(ClrEnvironment* env)
    {
      // The structure is reinterpreted as a run of doubles and the first 15 are zeroed, so
      // ClrEnvironment must be at least 15 × 8 = 120 bytes long. Writing 0.0 sets all 8 bytes of
      // each slot to zero, so any field lying in those 120 bytes ends up zero whatever its type.
      Double* values = (Double*)env;
      for (int i = 0; i < 15; ++i) {
        values[i] = 0;
      }

      // Returning the argument lets a caller initialize the structure and use it in one
      // expression, the same pattern as the other initializers here.
      return env;
    }

    /// <summary>
    /// Initialize structure for focus limits
    /// </summary>
    internal static CFocusLimits* uj(CFocusLimits* self)
    {
      self->mMaxFocus = 0;
      self->mMinRange = 0;

      return self;
    }

    /// <summary>
    /// Initialize scan measurement for a single instrument
    /// </summary>
    internal static CScanMeasurement* uk(CScanMeasurement* self,
                                         Double azimuth,
                                         Double elevation,
                                         Double range,
                                         Double quality)
    {
      // Only the first-instrument fields take the arguments. The second-instrument angles and
      // range are zeroed so that a reused structure keeps no stale values from an earlier
      // two-instrument measurement.
      self->mAzimuth1 = azimuth;
      self->mElevation1 = elevation;
      self->mRange1 = range;
      self->mQuality1 = quality;
      self->mAzimuth2 = 0;
      self->mElevation2 = 0;
      self->mRange2 = 0;

      return self;
    }

    /// <summary>
    /// Initialize scan measurement for both instruments
    /// </summary>
    internal static CScanMeasurement* uk(CScanMeasurement* self,
                                         Double az1,
                                         Double el1,
                                         Double r1,
                                         Double az2,
                                         Double el2,
                                         Double r2,
                                         Double quality)
    {
      // The single quality value goes to mQuality1 because the structure has no second quality
      // field, so one quality covers both instruments.
      self->mAzimuth1 = az1;
      self->mElevation1 = el1;
      self->mRange1 = r1;
      self->mQuality1 = quality;
      self->mAzimuth2 = az2;
      self->mElevation2 = el2;
      self->mRange2 = r2;

      return self;
    }

    /// <summary>
    /// Initialize structure for unit self test results
    /// </summary>
    internal static CSelfTestResults* un(CSelfTestResults* self)
    {
      (self)->mSettleTime = -1;
      (self)->mAvgErrorInterferometerChord = -1;
      (self)->mNumBadPixels = 0;
      (self)->mMaxErrorInterferometerOffset = -1;
      (self)->mAvgErrorUplookOffset = -1;
      (self)->mMaxErrorUplookOffset = -1;
      (self)->mMaxErrorSphericalOffset = -1;
      (self)->mThreedTestPassed = (0);
      (self)->mEncoderTestPassed = (0);
      (self)->mPointingTestPassed = (0);
      (self)->mOverConstrainedTestPassed = (0);
      (self)->mSelfTestPassed = (0);

      // On return the settle time and every error figure are -1, while the bad pixel count and all
      // five pass bytes are 0, so a result that no test has written reports nothing as passed.
      return self;
    }
    
    /// <summary>
    /// Initialize structure for LOS separation test results
    /// </summary>
    internal static CLOSeparationTestResults* uo(CLOSeparationTestResults* self)
    {
      (self)->mFirstGoodStation = -1;
      (self)->mLastGoodStation = -1;
      (self)->mNumSeparationsFound = 0;
      (self)->mMaxErrorMin2Max2 = -1;
      (self)->mMaxErrorMinMax = -1;
      (self)->mMaxErrorToBall1 = -1;
      (self)->mMaxErrorToBall4 = -1;
      (self)->mNumNoCurveThreshold = 0;
      (self)->mMaxErrorNoCurveMin2Max2 = -1;
      (self)->mMaxErrorNoCurveMinMax = -1;
      (self)->mMaxErrorNoCurveToBall1 = -1;
      (self)->mMaxErrorNoCurveToBall4 = -1;
      
      // Same scheme as un: both station indices and all eight error figures are -1, and the two
      // counts are 0.
      return self;
    }

    /// <summary>
    /// Copies every field of rh into lh in declaration order and returns lh, the destination.
    /// Scalars are plain value assignments; the (*&amp;x) form on those lines reads and writes the
    /// field itself.
    /// </summary>
    internal static CSettingDescription* ur(CSettingDescription* lh,
				      CSettingDescription* rh)
			       
    {
      // Each ATL.aj field is passed to biu as a pair of addresses, destination first, rather than
      // being assigned directly, so the way these string fields are copied is decided by biu.
      biu(&(lh->mDisplayName), &(rh->mDisplayName));
      biu(&(lh->mDescription), &(rh->mDescription));
      biu(&(lh->mToolTip), &(rh->mToolTip));
      biu(&(lh->mGroup), &(rh->mGroup));
      (*&(lh->mShow)) = (*&(rh->mShow));
      (*&(lh->mType)) = (*&(rh->mType));
      (*&(lh->mMin)) = (*&(rh->mMin));
      (*&(lh->mMax)) = (*&(rh->mMax));
      (*&(lh->mReadOnly)) = (*&(rh->mReadOnly));
      (*&(lh->mStep)) = (*&(rh->mStep));
      biu(&(lh->mValue), &(rh->mValue));
      
      // When lh and rh point to the same structure, the scalar assignments leave their values
      // unchanged; the string fields then depend on how biu handles identical addresses.
      return lh;
    }

    /// <summary>
    /// Copies all fields of one target description into another
    /// </summary>
    internal static CTargetDescription* uu(CTargetDescription* lh,
				     CTargetDescription* rh)
			      
    {
      // Same pattern as ur: all five ATL.aj fields, including mAuxText3 further down, go through
      // biu, while the integers and the flag byte are assigned.
      biu(&(lh->mDescriptor), &(rh->mDescriptor));
      biu(&(lh->mComment), &(rh->mComment));
      biu(&(lh->mAuxText1), &(rh->mAuxText1));
      biu(&(lh->mAuxText2), &(rh->mAuxText2));

      (*&(lh->mIndex)) = (*&(rh->mIndex));
      (*&(lh->mRedTarget)) = (*&(rh->mRedTarget));
      // A fixed-size buffer cannot be assigned as a whole in C#, so the camera dimensions are
      // copied one element at a time. The bound 4 matches the buffer's declared length.
      for (uint i = 0; i < 4; ++i) {
	(*&(lh->mCCDDimensions[i])) = (*&(rh->mCCDDimensions[i]));
      }
      biu(&(lh->mAuxText3), &(rh->mAuxText3));
      (*&(lh->mThreshold)) = (*&(rh->mThreshold));
      (*&(lh->mMaxEvenOddDifference)) = (*&(rh->mMaxEvenOddDifference));
      (*&(lh->mGrowthDirection)) = (*&(rh->mGrowthDirection));

      return lh;
    }

    /// <summary>
    /// Initialize event-handling function for OnDisconnect event
    /// </summary>
    internal static CEventHandlerClass uw(CWorker* self)
            
    {
      // Slot 0 holds the OnDisconnect handler, and ux writes the same slot. Each getter and its
      // setter must use the same index, or a handler that was set would never be read back.
      CEventHandlerClass handler = bgi(self, 0);
      return handler;
    }
    /// <summary>
    /// Set event-handling function for OnDisconnect event
    /// </summary>
    internal static void ux(CWorker* self,
		      CEventHandlerClass eventHandlerOnDisconnect)
			   
    {
      bgj(self, 0, eventHandlerOnDisconnect);
    }
    /// <summary>
    /// Initialize event-handling function for OnAvailable event
    /// </summary>
    internal static CEventHandlerClass uy(CWorker* self)
            
    {
      // Slot 1 is OnAvailable, read here and written by uz.
      CEventHandlerClass handler = bgi(self, 1);
      return handler;
    }
    /// <summary>
    /// Set event-handling function for OnAvailable event
    /// </summary>
    internal static void uz(CWorker* self,
		      CEventHandlerClass eventHandlerOnAvailable)
			   
    {
      bgj(self, 1, eventHandlerOnAvailable);
    }
    /// <summary>
    /// Initialize event-handling function for OnBusy event
    /// </summary>
    internal static CEventHandlerClass va(CWorker* self)
            
    {
      // Slot 2 is OnBusy, paired with vb.
      CEventHandlerClass handler = bgi(self, 2);
      return handler;
    }
    /// <summary>
    /// Set event-handling function for OnBusy event
    /// </summary>
    internal static void vb(CWorker* self,
		      CEventHandlerClass eventHandlerOnBusy)
			   
    {
      bgj(self, 2, eventHandlerOnBusy);
    }

    /// <summary>
    /// Stores the forwarder pointer and the message id exactly as given, without checking either,
    /// and returns lh.
    /// </summary>
    internal static CEventHandlerBase* vc(CEventHandlerBase* lh, UInt32 msg,
					CClrEventForwarder* forwarder)
    {
      lh->mForwarder = (CClrEventForwarder*)(forwarder);
      lh->mMsg = (msg);
      return lh;
    }
    internal static CEventHandlerBaseWithProgress* vd(CEventHandlerBaseWithProgress* lh, UInt32 msg, UInt32 msgProgress, CClrEventForwarder* forwarder)
      
    { 
      // The embedded base is set up first through vc, and the progress message id is added
      // afterwards. A handler with progress therefore carries two ids and one forwarder.
      vc(&(lh->@base), msg, forwarder);
      lh->mMsgProgress = (msgProgress);
      return lh;
    }
    internal static void vf(CClrEventNoArgs* self)
    {
      // A no-argument event still goes through alj, using two zero values.
      alj(&(self->mEvent), 0, 0);
    }
    internal static void vh(CEventNoArgs* self)
    {
      CEventNoArgs* baseEvent;
      // A null self stays null. Otherwise the address of the embedded @base is taken, and the
      // casts only change the pointer's type before vj receives it. The teardown methods below
      // repeat this exact shape for each event type.
      if (self != null) {
	baseEvent = (CEventNoArgs*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    
    internal static CEventBase* vi(CEventBase* lh)
    {
      // vi and vj act on the same mDeleted field. vi, which returns lh like the other
      // initializers, passes the field's address to biv, and vj passes it to biy.
      biv(&(lh->mDeleted));
      return lh;
    }

    internal static void vj(CEventBase* self)
    {
      // Every teardown chain in this class ends here. The field address is taken from self without
      // any null check of its own.
      biy(&(self->mDeleted));
    }
    internal static void vl(CClrEventStatusMsg* self, Boolean succeeded)
    {
      // A true result becomes 1 and false becomes 0 in the first argument, with 0 as the second.
      // For example, succeeded = true gives alj(..., 1, 0).
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), 0);
    }
    internal static void vn(CEventStatus* self)
    {
      CEventStatus* baseEvent;
      if (self != null) {
	baseEvent = (CEventStatus*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void vq(CEventConnect* self)
    {
      CEventConnect* baseEvent;
      if (self != null) {
	baseEvent = (CEventConnect*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void vt(CEventSNRMsg* self)
    {
      CEventSNRMsg* baseEvent;
      if (self != null) {
	baseEvent = (CEventSNRMsg*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void vw(CEventEnvironmentMsg* self)
    {
      CEventEnvironmentMsg* baseEvent;
      if (self != null) {
	baseEvent = (CEventEnvironmentMsg*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void vz(CEventPosition* self)
    {
      CEventPosition* baseEvent;
      if (self != null) {
	baseEvent = (CEventPosition*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wc(CEventPositionQuality* self)
    {
      CEventPositionQuality* baseEvent;
      if (self != null) {
	baseEvent = (CEventPositionQuality*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wf(CEventVectorQuality* self)
    {
      CEventVectorQuality* baseEvent;
      if (self != null) {
	baseEvent = (CEventVectorQuality*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wi(CEventTransformQuality* self)
    {
      CEventTransformQuality* baseEvent;
      if (self != null) {
	baseEvent = (CEventTransformQuality*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wl(CEventFocusLimits* self)
    {
      CEventFocusLimits* baseEvent;
      if (self != null) {
	baseEvent = (CEventFocusLimits*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wn(CClrEventHomeMsg* self,
		      Boolean succeeded,
		      Boolean bFlipTestRequested)
			   
    {
      // Both flags become 0 or 1. A failed home with a flip test requested gives alj(..., 0, 1).
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), bFlipTestRequested ? 1 : 0);
    }
    internal static void wp(CEventHome* self)
    {
      CEventHome* baseEvent;
      if (self != null) {
	baseEvent = (CEventHome*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wr(CClrEventRedLaserIntensityMsg* self,
		      Int32 intensity,
		      Boolean succeeded)
			   
    {
      // The intensity passes through unchanged as the second value. For example, a successful set
      // to 40 gives alj(..., 1, 40).
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), intensity);
    }
    internal static void wt(CEventRedLaserIntensity* self)
    {
      CEventRedLaserIntensity* baseEvent;
      if (self != null) {
	baseEvent = (CEventRedLaserIntensity*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wv(CClrEventCameraFocusMsg* self,
		      Double focus,
		      Boolean succeeded)
			   
    {
      // The focus is narrowed to float, widened back to double and truncated toward zero into an
      // Int32. So 12.7 gives 12 and -3.9 gives -3. Because float holds 24 significant bits,
      // 16777217.0 comes through as 16777216.
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), (Int32)(Double)((float)(focus)));
    }
    internal static void wx(CEventCameraFocus* self)
    {
      CEventCameraFocus* baseEvent;
      if (self != null) {
	baseEvent = (CEventCameraFocus*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void wz(CClrEventCameraZoomMsg* self,
		      Double zoom,
		      Boolean succeeded)
			   
    {
      // Same float round trip and truncation as the focus message, so a zoom of 2.5 is sent as 2
      // and any fractional part is lost.
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), (Int32)(Double)((float)(zoom)));
    }
    internal static void xb(CEventCameraZoom* self)
    {
      CEventCameraZoom* baseEvent;
      if (self != null) {
	baseEvent = (CEventCameraZoom*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void xd(CClrEventFocusTypeMsg* self,
		      ClrFocusType focusType,
		      Boolean succeeded)
			   
    {
      // The focus type is sent as its underlying integer value.
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), (Int32)(focusType));
    }
    internal static void xf(CEventFocusType* self)
    {
      CEventFocusType* baseEvent;
      if (self != null) {
	baseEvent = (CEventFocusType*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void xh(CClrEventCameraAutoFocusMsg* self,
		      Boolean enabled,
		      Boolean succeeded)
			   
    {
      // The enabled flag fills the second slot as 1 or 0, after the success flag.
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), enabled ? 1 : 0);
    }
    internal static void xj(CEventCameraAutoFocus* self)
    {
      CEventCameraAutoFocus* baseEvent;
      if (self != null) {
	baseEvent = (CEventCameraAutoFocus*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void xl(CClrEventScanWithProgressMsg* self,
		      std.q* pts,
		      Boolean succeeded)
			   
    {
      // The second value is whatever ael returns for pts, cast to Int32.
      alj(&(self->mEvent), (UInt32)(succeeded ? (uint)(1) : (uint)(0)), (Int32)(ael(pts)));
    }
    internal static void xn(CEventScan* self)
    {
      CEventScan* baseEvent;
      if (self != null) {
	baseEvent = (CEventScan*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void xp(CClrEventScanNoProgressMsg* self,
		      Int32 scanLine,
		      std.q* pts)
			   
    {
    }
    internal static void xs(CEventMcmCalibration* self)
    {
      CEventMcmCalibration* baseEvent;
      if (self != null) {
	baseEvent = (CEventMcmCalibration*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void xv(CEventRelativeMcmCalibration* self)
    {
      CEventRelativeMcmCalibration* baseEvent;
      if (self != null) {
	baseEvent = (CEventRelativeMcmCalibration*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static void xx(CClrEventKeyboardMsg* self,
		      KeyboardAction eAction)
			   
    {
      // Here the first argument is the keyboard action's integer value, not a success flag. In the
      // default unchecked context, the cast to UInt32 turns a negative value such as -1 into
      // 4294967295.
      alj(&(self->mEvent), (UInt32)(Int32)(eAction), 0);
    }
    internal static void xz(CEventKeyboardEvent* self)
    {
      CEventKeyboardEvent* baseEvent;
      if (self != null) {
	baseEvent = (CEventKeyboardEvent*)(&(self->@base));
      } else {
	baseEvent = null;
      }
      vj((CEventBase*)baseEvent);
    }
    internal static CClrEventStatusMsg* yb(CClrEventForwarder* self)
            
    {
      // Each accessor from here returns the address of one member of the forwarder, cast to the
      // message type. No copy is made, so the pointer is only usable while the forwarder's memory
      // is.
      CClrEventStatusMsg* msg = (CClrEventStatusMsg*)(&(self->OnStatusMsg));
      return msg;
    }
    internal static CClrEventConnectMsg* yc(CClrEventForwarder* self)
    {
      CClrEventConnectMsg* msg = (CClrEventConnectMsg*)(&(self->OnConnectMsg));
      return msg;
    }
    internal static CClrEventNoArgs* yd(CClrEventForwarder* self)
            
    {
      // yd, ye and yf return the same type for three different members (laser on, laser off and
      // shutdown), so the type alone does not say which member a pointer refers to.
      CClrEventNoArgs* msg = (CClrEventNoArgs*)(&(self->OnLaserOnMsg));
      return msg;
    }
    internal static CClrEventNoArgs* ye(CClrEventForwarder* self)
            
    {
      CClrEventNoArgs* msg = (CClrEventNoArgs*)(&(self->OnLaserOffMsg));
      return msg;
    }
    internal static CClrEventNoArgs* yf(CClrEventForwarder* self)
    {
      CClrEventNoArgs* msg = (CClrEventNoArgs*)(&(self->OnShutdownMsg));
      return msg;
    }
    internal static CClrEventSNRMsg* yg(CClrEventForwarder* self)
    {
      CClrEventSNRMsg* msg = (CClrEventSNRMsg*)(&(self->OnSNRMsg));
      return msg;
    }
    internal static CClrEventEnvironmentMsg* yh(CClrEventForwarder* self)
      
    {
      CClrEventEnvironmentMsg* msg = (CClrEventEnvironmentMsg*)(&(self->OnEnvironmentMsg));
      return msg;
    }
    internal static CClrEventPositionMsg* yi(CClrEventForwarder* self)
      
    {
      CClrEventPositionMsg* msg = (CClrEventPositionMsg*)(&(self->OnPositionMsg));
      return msg;
    }
    internal static CClrEventPositionMsg* yj(CClrEventForwarder* self)
      
    {
      // yi and yj both return CClrEventPositionMsg*, one for OnPositionMsg and one for
      // OnHemisphericalMsg, so zf serves as the teardown for both.
      CClrEventPositionMsg* msg = (CClrEventPositionMsg*)(&(self->OnHemisphericalMsg));
      return msg;
    }
    internal static CClrEventSingleMeasurementMsg* yk(CClrEventForwarder* self)
      
    {
      CClrEventSingleMeasurementMsg* msg = (CClrEventSingleMeasurementMsg*)(&(self->OnSinglePositionQualityMsg));
      return msg;
    }
    internal static CClrEventVectorMeasurementMsg* yl(CClrEventForwarder* self)
      
    {
      CClrEventVectorMeasurementMsg* msg = (CClrEventVectorMeasurementMsg*)(&(self->OnVectorQualityMsg));
      return msg;
    }
    internal static CClrEventFrameMeasurementMsg* ym(CClrEventForwarder* self)
      
    {
      CClrEventFrameMeasurementMsg* msg = (CClrEventFrameMeasurementMsg*)(&(self->OnTransformQualityMsg));
      return msg;
    }
    internal static CClrEventFocusLimitsMsg* yn(CClrEventForwarder* self)
      
    {
      CClrEventFocusLimitsMsg* msg = (CClrEventFocusLimitsMsg*)(&(self->OnFocusLimitsMsg));
      return msg;
    }
    internal static CClrEventHomeMsg* yo(CClrEventForwarder* self)
            
    {
      CClrEventHomeMsg* msg = (CClrEventHomeMsg*)(&(self->OnHomeMsg));
      return msg;
    }
    internal static CClrEventRedLaserIntensityMsg* yp(CClrEventForwarder* self)
      
    {
      CClrEventRedLaserIntensityMsg* msg = (CClrEventRedLaserIntensityMsg*)(&(self->OnRedLaserIntensityMsg));
      return msg;
    }
    internal static CClrEventCameraFocusMsg* yq(CClrEventForwarder* self)
            
    {
      CClrEventCameraFocusMsg* msg = (CClrEventCameraFocusMsg*)(&(self->OnCameraFocusMsg));
      return msg;
    }
    internal static CClrEventCameraZoomMsg* yr(CClrEventForwarder* self)
      
    {
      CClrEventCameraZoomMsg* msg = (CClrEventCameraZoomMsg*)(&(self->OnCameraZoomMsg));
      return msg;
    }
    internal static CClrEventFocusTypeMsg* ys(CClrEventForwarder* self)
      
    {
      CClrEventFocusTypeMsg* msg = (CClrEventFocusTypeMsg*)(&(self->OnFocusTypeMsg));
      return msg;
    }
    internal static CClrEventCameraAutoFocusMsg* yt(CClrEventForwarder* self)
      
    {
      CClrEventCameraAutoFocusMsg* msg = (CClrEventCameraAutoFocusMsg*)(&(self->OnCameraAutoFocusMsg));
      return msg;
    }
    internal static CClrEventScanWithProgressMsg* yu(CClrEventForwarder* self)
      
    {
      CClrEventScanWithProgressMsg* msg = (CClrEventScanWithProgressMsg*)(&(self->OnScanMsg));
      return msg;
    }
    internal static CClrEventScanNoProgressMsg* yv(CClrEventForwarder* self)
            
    {
      // The scan-complete member has the no-progress message type, while OnScanMsg in yu has the
      // with-progress type.
      CClrEventScanNoProgressMsg* msg = (CClrEventScanNoProgressMsg*)(&(self->OnScanCompleteMsg));
      return msg;
    }
    internal static CClrEventMcmCalibrationMsg* yw(CClrEventForwarder* self)
      
    {
      CClrEventMcmCalibrationMsg* msg = (CClrEventMcmCalibrationMsg*)(&(self->OnMcmExpectedMsg));
      return msg;
    }
    internal static CClrEventRelativeMcmCalibrationMsg* yx(CClrEventForwarder* self)
      
    {
      CClrEventRelativeMcmCalibrationMsg* msg = (CClrEventRelativeMcmCalibrationMsg*)(&(self->OnRelativeMcmExpectedMsg));
      return msg;
    }
    internal static CClrEventKeyboardMsg* yy(CClrEventForwarder* self)
            
    {
      CClrEventKeyboardMsg* msg = (CClrEventKeyboardMsg*)(&(self->OnKeyboardMsg));
      return msg;
    }
    internal static void yz(CClrEventForwarder* self, HWND__* sendTo)
    {
      // Stores the window handle as given, replacing any earlier one, with no null check.
      self->mSendTo = sendTo;
    }
    internal static void za(CClrEventStatusMsg* self)
    {
      // Each method from here casts the message pointer straight to its event type and runs that
      // event's teardown. The cast reinterprets memory without conversion, so each message must
      // begin with the layout of that event type.
      vn((CEventStatus*)self);
    }
    internal static void zb(CClrEventConnectMsg* self)
    {
      vq((CEventConnect*)self);
    }
    internal static void zc(CClrEventNoArgs* self)
    {
      // The no-argument message uses vh, so the laser on, laser off and shutdown members share one
      // teardown.
      vh((CEventNoArgs*)self);
    }
    internal static void zd(CClrEventSNRMsg* self)
    {
      vt((CEventSNRMsg*)self);
    }
    internal static void ze(CClrEventEnvironmentMsg* self)
    {
      vw((CEventEnvironmentMsg*)self);
    }
    internal static void zf(CClrEventPositionMsg* self)
    {
      vz((CEventPosition*)self);
    }
    internal static void zg(CClrEventSingleMeasurementMsg* self)
      
    {
      // Position quality is the event type behind the single-measurement message.
      wc((CEventPositionQuality*)self);
    }
    internal static void zh(CClrEventVectorMeasurementMsg* self)
      
    {
      wf((CEventVectorQuality*)self);
    }
    internal static void zi(CClrEventFrameMeasurementMsg* self)
      
    {
      wi((CEventTransformQuality*)self);
    }
    internal static void zj(CClrEventFocusLimitsMsg* self)
    {
      wl((CEventFocusLimits*)self);
    }
    internal static void zk(CClrEventHomeMsg* self)
    {
      wp((CEventHome*)self);
    }
    internal static void zl(CClrEventRedLaserIntensityMsg* self)
      
    {
      wt((CEventRedLaserIntensity*)self);
    }
    internal static void zm(CClrEventCameraFocusMsg* self)
            
    {
      wx((CEventCameraFocus*)self);
    }
    internal static void zn(CClrEventCameraZoomMsg* self)
    {
      xb((CEventCameraZoom*)self);
    }
    internal static void zo(CClrEventFocusTypeMsg* self)
    {
      xf((CEventFocusType*)self);
    }
    internal static void zp(CClrEventCameraAutoFocusMsg* self)
            
    {
      xj((CEventCameraAutoFocus*)self);
    }
    internal static void zq(CClrEventScanWithProgressMsg* self)
      
    {
      xn((CEventScan*)self);
    }
    internal static void zr(CClrEventScanNoProgressMsg* self)
      
    {
      // The no-progress scan message is also cast to CEventScan and torn down through xn, the same
      // path zq uses for the with-progress message.
      xn((CEventScan*)self);
    }
    internal static void zs(CClrEventMcmCalibrationMsg* self)
            
    {
      // The calibration message goes through xs, which finds the CEventMcmCalibration base and
      // ends in vj.
      xs((CEventMcmCalibration*)self);
    }
  }
}
