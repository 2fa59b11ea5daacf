using System;
using System.Runtime.InteropServices;
using Ralronix.CLR.Core;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Comm;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;




namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Access class for video
    /// </summary>
    class VideoAccess
    {
        // private members
        private ClrController _controller = null;
        private CfgGeneric _cfgGeneric;
        /// <summary>
        /// -1 marks a camera value not yet received from the controller.
        /// </summary>
        private int _cameraModel = -1;
        private double _cameraFocus = -1;
        private double _cameraZoom = -1;
        private bool _cpmEnabled;
        private bool _videoON = false;
        private bool _isInverted = false;
        private double _currentAz;
        private double _currentEl;
        private double _currentRange;
        private bool _startedSuccessfully;
        /// <summary>
        /// Auto-reset: one Set releases a single wait and the handle then returns to unsignalled.
        /// </summary>
        private EventWaitHandle _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        private int _endGroupTid = 0;

        #region DLL Functions
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void PauseVideo();
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern int StartVideo(IntPtr handle, bool flipHorizontal, bool invertedScanner);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void CloseVideo();
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetRotation(double rotation);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetVideoMode(bool silentVideo, int DirectX);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void ClearLines();
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void AddLine(long x1, long y1, long x2, long y2);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetRotationOffset(double offSet);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetVideoFrame(bool rotated);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void ShowVideoConfigDlg();
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern int ImagePtsToAzElDelta(double imageAz, double imageEl, double zoom, double focus, double goalPixelX,
            double goalPixelY, ref double deltaAz, ref double deltaEl, bool fromCapture);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern int AzElDeltaToImagePts(ref double dX, ref double dY,
            double az, double el, double azDelta, double elDelta,
            double zoom, double range, bool fromCapture);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern int FindCrosshairCenter(double range, double az, double el);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetCameraState(double zoom, double focus);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern int SetCrosshair(int id);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void MoveTo(long x, long y);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void LineTo(long x, long y);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetCrosshairColor(float r, float g, float b);
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetCircularPointingModel([MarshalAs(UnmanagedType.LPStr)]string cpm);
        #endregion

        #region Properties

        #region Public Properties

        public int CameraModel
        {
            get { return _cameraModel; }
        }

        public double CameraZoom
        {
            get { return _cameraZoom; }
        }

        public double CameraFocus
        {
            get { return _cameraFocus; }
        }

        public bool VideoOn
        {
            get { return _videoON; }
        }

        public bool IsInverted
        {
            get { return _isInverted; }
        }

        public ClrController Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        #endregion

        #endregion

        #region Public Methods

        public bool InitializeVideo(ClrController controller)
        {
            var v = false;

            _controller = null;
            _controller = controller;

            if (null != _controller)
            {
                v = true;
                _controller.OnConfiguration += OnConfiguration;
                _controller.OnPosition += OnPosition;
                _controller.OnCameraFocus += OnCameraFocus;
                _controller.OnCameraZoom += OnCameraZoom;
                _controller.OnGroupDone += _controller_OnGroupDone;
                _controller.OnCameraZoomFactor += _controller_OnCameraZoomFactor;
            }

            return v;
        }

        void _controller_OnCameraZoomFactor(object sender, ClrEventArgsTxn<TxnClrCameraZoomFactor> e)
        {
            if (e.Success)
            {
               // A successful zoom-factor change is followed by a zoom query. OnCameraZoom then
               // stores the new zoom and re-centres the crosshair.
               _controller.GetCameraZoom();
            }
        }

        void _controller_OnGroupDone(object sender, ClrEventArgs e)
        {
            if (e.TransID == _endGroupTid)
            {
                _eventWaitHandle.Set();

                if (null != _controller)
                {
                    // The handler detaches itself after the first matching group, so it signals
                    // the wait handle at most once per subscription.
                    _controller.OnGroupDone -= _controller_OnGroupDone;
                }
            }
        }

        /// <summary>
        /// Method to set up video window
        /// </summary>
        /// <param name="videoWindowHandle"></param>
        /// <param name="flipHorizontal"></param>
        /// <param name="invertedScanner"></param>
        /// <returns></returns>
        public int StartVideoSteam(IntPtr videoWindowHandle, bool flipHorizontal, bool invertedScanner) 
        {
            int result = 0;

            if (null == _controller)
            {
                return -10008;
            }

            try
            {
                // Only a positive StartVideo result marks the stream as started. Otherwise the
                // flags stay false and the method returns -10002.
                if (StartVideo(videoWindowHandle, flipHorizontal, invertedScanner) > 0)
                {
                    // The 180° offset is set before the configuration is loaded. That way
                    // OnConfiguration can replace it with 0.0 for camera model 1; reversing the
                    // two calls would leave 180 in place for that model.
                    SetRotationOffset(180);
                    // This runs synchronously and can hold the calling thread for up to 25 s while
                    // the configuration group completes.
                    InitializeVideoConfigurations();
                    _startedSuccessfully = true;

                    // Get the crosshair color from preferences and use it.
                    var colorName = _controller.Session.Prefs.CrosshairColor;
                    // Color.FromName gives R, G and B of 0 for a name it does not know. The byte
                    // values 0–255 are passed as floats.
                    var color = Color.FromName(colorName);
                    SetCrosshairColor(color.R, color.G, color.B);
                    _videoON = true;
                    _isInverted = invertedScanner;
                }
                else
                {
                    result = (int)ClrError.GeneralSWErrorException;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Video failed to start. Reason: {0}",ex.Message) );
                result = (int)ClrError.GeneralSWErrorException;
            }
            
            return result;
        }

        public void StopVideoStream()
        {
            if (_startedSuccessfully)
            {
                CloseVideo();
                _startedSuccessfully = false;
            }

            // _controller is used without a null check, so InitializeVideo must have succeeded
            // before this is called. OnConfiguration and OnGroupDone are not detached here.
            _controller.OnPosition -= OnPosition;
            _controller.OnCameraFocus -= OnCameraFocus;
            _controller.OnCameraZoom -= OnCameraZoom;
            _controller.OnCameraZoomFactor -= _controller_OnCameraZoomFactor;

            _videoON = false;
        }

        /// <summary>
        /// Sets the rotation of the video display to match the current antenna position
        /// </summary>
        /// <param name="currentAzimuth"></param>
        public void SetVideoRotation(double currentAzimuth)
        {
            // The position is in radians, but SetRotation takes degrees; for example, π/2 becomes
            // 90.
            double rotation = RadiansToDegrees(currentAzimuth);
            SetRotation(rotation);            
        }

        /// <summary>
        /// Sets the video stream mode
        /// </summary>
        /// <param name="silentVideo"></param>
        /// <param name="directX"></param>
        public void SetVideoStreamMode(bool silentVideo, int directX)
        {
            SetVideoMode(silentVideo, directX);
        }

        /// <summary>
        /// Clears any added lines originally intended for CPM alignment.
        /// </summary>
        public void ClearVideoLines()
        {
            ClearLines();
        }

        /// <summary>
        /// Adds a line in the video display from the supplied cordinates.
        /// </summary>
        public void AddVideoLine(long x1, long y1, long x2, long y2)
        {
            AddLine(x1, y1, x2, y2);    
        }

        /// <summary>
        /// Sets the rotation offset for the video display.
        /// </summary>
        /// <param name="offset"></param>
        public void SetVideoRotationOffset(double offset)
        {
            SetRotationOffset(offset);
        }

        /// <summary>
        /// Gets a still frame from the running video stream.
        /// </summary>
        /// <param name="rotated"></param>
        /// <returns></returns>
        public IntPtr GetFrameFromVideo(bool rotated)
        {
            return GetVideoFrame(rotated);
        }

        /// <summary>
        /// Display the video configuration dialog.
        /// </summary>
        public void DisplayVideoConfigDialog()
        {
            ShowVideoConfigDlg();
        }

        /// <summary>
        /// Updates the antenna position.
        /// </summary>
        /// <param name="goalPixelX"></param>
        /// <param name="goalPixelY"></param>
        public int VideoImagePtsToAzElDelta(double goalPixelX, double goalPixelY)
        {
            double deltaAz = double.NaN;
            double deltaEl = double.NaN;

            // Use the ranging focus when there is a CPM - otherwise
            // use the camera focus
            double focus = _cameraFocus;
            // With the pointing model enabled, the measured range is passed in the focus argument
            // instead of the camera focus.
            if (_cpmEnabled)
            {
                focus = _currentRange;
            }

            // Changed the azimuth calculation to reflect the returned position's calculation instead of the possible user's
            // entered value.
            // by Adding the curent az = (desireAz - currentAz) + CurrentAz to calculate the differential delta base on the user request and move that value 
            // to the current az
            var az = RadiansToDegrees(_currentAz);
            var el = RadiansToDegrees(_currentEl);

            bool diffFound = (ImagePtsToAzElDelta(
                            az,
                            el,
                            _cameraZoom, focus,
                            goalPixelX, goalPixelY,
                            ref deltaAz, ref deltaEl,
                            false) != 0);

            // The instrument is moved only when the native call returns non-zero and the pointing
            // model is enabled. The method always returns 0 either way.
            if (diffFound)
            {
                if (_cpmEnabled)
                {
                    /* Radar antenna direction near zenith can rotate around by 180 degrees
                     * in center of reflector when near zenith. Causes strange results when using
                     * crosshair for antenna pointing.
                     * When extending new Position, always extend along the longer route around sphere
                     * towards destination. If new position is behind, then destination is almost
                     * backwards around sphere.
                     * (el = 90, az = 0) and (el= 90, az = 180) is same direction pointing to Zenith.
                     * In center of reflector, 90 degree change in elevation is same as 180 degree change in azimuth.
                     * Otherwise we use h = r*c (arc length = height times constant) to calculate distance.
                     * The actual change along elevation axis corresponding to 90 degree change
                     * around elevation axis is not the same. It is the variable c, and is largest
                     * at zenith and smallest at horizon.
                     * End result of all this hullaballo is that when we calculate the deltaValues
                     * for az and el, they are correct for changing a little in azimuth and a
                     * little in elevation. But not the same for the elevation if you just change
                     * the elevation position by a little.
                     * When the pointing model is used (CPM) we calculate the correct values
                     * the first time, but the model does not "move" with antenna position after
                     * changes are made to the position. 
                     * Therefore the azimuth and elevation correction values are "rotated"
                     * along with the CPM model. */

                    double tmpA = DegreesToRadians(deltaAz);
                    double tmpE = DegreesToRadians(deltaEl);

                    /* Part of correction. Rotates the CPM model along with the antenna
                     * around the sphere. */
                    double angle = (Math.PI / 2.0 - _currentEl) / 2.0;
                    double sinR = Math.Sin(2.0 * angle);
                    bool rotation = (sinR >= 0.0);

                    if (!rotation)
                    {
                        tmpA = -tmpA;
                        tmpE = -tmpE;
                    }

                    /* Normal calls to extend position. */
                    _controller.SetPosition(_currentRange, (_currentAz + tmpA), (_currentEl + tmpE));
                }
            }
            return 0;
        }

        public int VideoAzElDeltaToImagePts(ref double dX, ref double dY, double az, double el, double azDelta, double elDelta,
            double zoom, double range, bool fromCapture)
        {
            return AzElDeltaToImagePts(ref dX, ref dY, az, el, azDelta, elDelta, zoom, range, fromCapture);
        }

        public int FindVideoCrosshairCenter(double range, double az, double el)
        {
            return FindCrosshairCenter(range, az, el);
        }

        public void SetVideoCameraState(double zoom, double focus)
        {
            SetCameraState(zoom, focus);
        }

        public int SetVideoCrosshair(int id)
        {
            return SetCrosshair(id);
        }

        public void MoveToVideoPoint(long x, long y)
        {
            MoveTo(x, y);
        }

        public void LineToVideoPoint(long x, long y)
        {
            LineTo(x, y);
        }

        public void SetVideoCrosshairColor(float r, float g, float b)
        {
            SetCrosshairColor(r, g, b);
        }

        #endregion

        #region Event Handlers

        private void OnConfiguration(object sender, ClrEventArgsTxn<TxnClrConfiguration> e)
        {
            if (e.Success)
            {
                /* Store configuration from Controller for use in this model. */
                _cfgGeneric = e.Txn.ConfigData;

                if (_cfgGeneric.ConfigType == ConfigType.E_CFG_CFG_RADAR_SYSTEM)
                {
                    string valueString = _cfgGeneric[null, "CameraModel"];
                    int value = 0;
                    bool res = int.TryParse(valueString, out value);
                    if (res)
                    {
                        _cameraModel = value;

                        // Camera model 1 overrides the 180° offset applied in StartVideoSteam.
                        if (1 == _cameraModel)
                        {
                            /* Does not need an offset. Default for it is 0.0. */
                            SetRotationOffset(0.0);
                        }
                    }
                }

                if (_cfgGeneric.ConfigType == ConfigType.E_CFG_CFG_CIRCLE_POINTING_MODEL)
                {
                    string strEnable = _cfgGeneric["CirclePointingModel", "Enable"];
                    bool tmpb = false;
                    bool res = false;

                    // _cpmEnabled changes only when Enable parses as a bool. An unparsable value
                    // leaves the previous setting. The model is sent only when the parsed value is
                    // true.
                    res = bool.TryParse(strEnable, out tmpb);

                    if (tmpb)
                    {
                        string dDX = _cfgGeneric["CirclePointingModel", "dDX"];
                        string dZdX = _cfgGeneric["CirclePointingModel", "dZdX"];
                        string dThetaX = _cfgGeneric["CirclePointingModel", "dThetaX"];
                        string dPhiX = _cfgGeneric["CirclePointingModel", "dPhiX"];
                        string dAX = _cfgGeneric["CirclePointingModel", "dAX"];
                        string dBX = _cfgGeneric["CirclePointingModel", "dBX"];
                        string dCX = _cfgGeneric["CirclePointingModel", "dCX"];

                        string dDY = _cfgGeneric["CirclePointingModel", "dDY"];
                        string dZdY = _cfgGeneric["CirclePointingModel", "dZdY"];
                        string dThetaY = _cfgGeneric["CirclePointingModel", "dThetaY"];
                        string dPhiY = _cfgGeneric["CirclePointingModel", "dPhiY"];
                        string dAY = _cfgGeneric["CirclePointingModel", "dAY"];
                        string dBY = _cfgGeneric["CirclePointingModel", "dBY"];
                        string dCY = _cfgGeneric["CirclePointingModel", "dCY"];

                        string dRotation = _cfgGeneric["CirclePointingModel", "dRotation"];

                        // The native model string has 16 comma-separated fields in this order:
                        // Enable, seven X terms, seven Y terms, then rotation.
                        string cpmString = strEnable + "," +
                                            dDX + "," + dZdX + "," + dThetaX + "," + dPhiX + "," +
                                            dAX + "," + dBX + "," + dCX + "," +

                                            dDY + "," + dZdY + "," + dThetaY + "," + dPhiY + "," +
                                            dAY + "," + dBY + "," + dCY + "," +

                                            dRotation;

                        SetCircularPointingModel(cpmString);
                    }

                    if (res)
                    {
                        _cpmEnabled = tmpb;
                    }

                    // The handler detaches only after the pointing-model configuration. A
                    // radar-system configuration arriving first in the same group is still
                    // handled.
                    _controller.OnConfiguration -= OnConfiguration;
                }
            }
        }

        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            if (e.Success)
            {
                _currentAz = e.Txn.Az;
                _currentEl = e.Txn.El;
                _currentRange = e.Txn.Range;

                /* NOTE: It seems that being within the range 1 to 5 allows us to get an image but not displaying any garbage on the screen.  Range = 0 seems
                 * to make it get a positions as range is the only value that seems to change constantly during normal operations.
                 * All values outside of range 0 results in messed up images.
                 */
                if (e.Txn.Range != 0)
                {
                    var az = RadiansToDegrees(_currentAz);

                    // Need to move the crosshair before we flip the image.
                    SetRotation(az);

                    var el = RadiansToDegrees(_currentEl);
                    Trace.WriteLine(string.Format("Current az: {0} Range: {1} Elevation: {2}", _currentAz, _currentRange, _currentEl));

                    if (_startedSuccessfully)
                    {
                        FindCrosshairCenter(_currentRange, az, el);
                    }
                    else
                    {
                        Debug.Write("Video display not initiated successfully yet");
                    }
                }
                else
                {
                    Debug.Write("Range is equal to 0");
                }
            }
        }

        private void OnCameraFocus(object sender, ClrEventArgsTxn<TxnClrCameraFocus> e)
        {
            if (e.Success)
            {
                _cameraFocus = e.Txn.CameraFocus;
            }
        }

        private void OnCameraZoom(object sender, ClrEventArgsTxn<TxnClrCameraZoom> e)
        {
            if (e.Success)
            {
                _cameraZoom = e.Txn.CameraZoom;

                // This uses the last stored focus, which is still -1 if no focus reply has arrived
                // yet.
                SetCameraState(_cameraZoom, _cameraFocus);

                var az = RadiansToDegrees(_currentAz);
                var el = RadiansToDegrees(_currentEl);

                FindCrosshairCenter(_currentRange, az, el);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts an angle from radians to degrees.
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        private double RadiansToDegrees(double radians)
        {
            return radians * (180.0 / Math.PI);
        }

        private double DegreesToRadians(double degrees)
        {
            // 57.29578 approximates 180/π, so 90 gives about 1.5708. The result is not the exact
            // inverse of RadiansToDegrees.
            return degrees / 57.29578;
        }
       
        private int InitializeVideoConfigurations()
        {
            if (null != _controller)
            {
                // Any stale signal left in the auto-reset handle is cleared first, so the wait
                // below only ends for this group.
                _eventWaitHandle.Reset();

                _controller.StartGroup();

                _controller.GetConfig(ConfigType.E_CFG_CFG_RADAR_SYSTEM, true);
                _controller.GetConfig(ConfigType.E_CFG_CFG_CIRCLE_POINTING_MODEL, true);
                _controller.GetPosition();
                _controller.GetCameraFocus();
                _controller.GetCameraZoom();

                // The group-done handler compares each TransID with this value to tell this
                // group's end from others.
                _endGroupTid = _controller.EndGroup();
                // The wait blocks the caller for up to 25000 ms. It ends early only when
                // _controller_OnGroupDone sees _endGroupTid. The result of WaitOne is not checked,
                // so the method continues the same way on timeout.
                _eventWaitHandle.WaitOne(25000, false);

                _videoON = true;
            }
            return 0;
        }

        #endregion
    }
}
