/*
 * Runs a front-and-back (flip) measurement of tooling balls on a worker thread and uses the
 * results to shift the controller's elevation home setting. BeginExecute starts MeasureTbs. For
 * each input point, MeasureTbs issues a position or measure command, stores the returned
 * transaction id in _nCurCmd, and blocks on _eventContinue until the matching OnPosition,
 * OnMeasuredToolingBall or OnConfiguration handler signals it. Each pair of readings is averaged
 * into one point sent through OnTargetProgress, and half the elevation disagreement is collected
 * in offset. After all points, the scan configuration is read, ElHome is moved by offset.Mean and
 * written back, and EndMeasTbs raises OnTargetFinished.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;

using Ralronix.CLR.Comm;
using Ralronix.CLR.Core;
using Ralronix.CLR.Controller;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn;

namespace Ralronix.CLR.PlugIns.FlipTestTargetPlugIn
{
	public class FlipTestTarget : ITarget
	{
		#region ITarget Public Members

        public event EventHandler<TargetStatusEventArgs> OnTargetStatus;

        public event EventHandler<TargetOutputGeometry> OnTargetProgress;

        public event EventHandler<TargetOutputGeometry> OnTargetFinished;

        /// <summary>
        /// Shared by all instances and created on first access of TargetDescriptor, so every
        /// instance reports the same descriptor object.
        /// </summary>
        private static FlipTestTargetDescriptor s_desc;

        public ITargetDescriptor TargetDescriptor
        {
            get
            {
                if ( s_desc == null )
                    s_desc = new FlipTestTargetDescriptor();

                return s_desc;
            }
        }
        public bool IsExecuting
        {
            get
            {
                return _bExecuting;
            }
        }

        /// <summary>
        /// Preconditions are that no run is active and InputGeometry is set. A previous worker is
        /// joined first unless the caller is that worker, since a thread joining itself would block
        /// forever. _eventContinue is reset so a signal left from an earlier run cannot release the
        /// first wait early. The method returns once the thread starts, and results arrive only
        /// through the events.
        /// </summary>
        public void BeginExecute(ClrController controller)
        {
            if ( _bExecuting )  
                throw new Exception(Localizer.GetLocalStr("AlreadyExecuting"));

            if ( _inputPoints == null ) 
                throw new Exception(Localizer.GetLocalStr("InvalidInput"));

            if ( _threadWorker != null && _threadWorker != Thread.CurrentThread )
                _threadWorker.Join();
            _eventContinue.Reset();

            _controller = controller;
            _bExecuting = true;
            _bKeepExecuting = true;
            _threadWorker = new Thread(new ThreadStart(MeasureTbs));
            _threadWorker.Start();
        }

        /// <summary>
        /// Does nothing unless a run is active. Clearing _bKeepExecuting and setting _eventContinue
        /// wakes the worker so it returns at its next check. The controller is then asked to stop
        /// the current command, and this call blocks up to 120 seconds for OnClrStop before
        /// reporting TargetCancelled. The worker's catch block skips its own report because
        /// _bKeepExecuting is already false.
        /// </summary>
        public void CancelExecution()
        {
            if ( !_bExecuting )
                return;

            try
            {
                _bKeepExecuting = false;
                _eventContinue.Set();
                _controller.OnStop += new EventHandler<ClrEventArgs>(OnClrStop);
                _controller.Stop(_nCurCmd);
                _eventStopped.WaitOne(TimeSpan.FromSeconds(120.0),true);
                EndMeasTbs((int)ClrError.TargetCancelled,Localizer.GetLocalStr("UserCancelled"));
            }
            finally
            {
                // Removed in finally so the stop handler is detached even if Stop or EndMeasTbs
                // throws.
                _controller.OnStop -= new EventHandler<ClrEventArgs>(OnClrStop);
                _bExecuting = false;
            }
        }

		/// <summary>
		/// Restores every setting listed by the descriptor to its default by going through
		/// SetSettingValue, so each default must pass that method's checks.
		/// </summary>
		public void Reset()
		{
			if ( _bExecuting )
				throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

			foreach (SettingDescriptor desc in TargetDescriptor.Settings)
				SetSettingValue(desc.Name,desc.DefaultValue);
		}
	
		public TargetInputGeometry InputGeometry
		{
			get
			{
				return _inputPoints;
			}
			set
			{
				if ( _bExecuting )
					throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

				// Null clears the input, which makes a later BeginExecute throw InvalidInput; any
				// other value must be an InputGeometryPointGroup or a subclass of it.
				if ( value != null )
				{
					if ( !typeof (InputGeometryPointGroup).IsAssignableFrom(value.GetType()) )
						throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryType"));

					_inputPoints = value as InputGeometryPointGroup;
				}
				else
					_inputPoints = null;
			}
		}

		public void SetSettingValue(string strName,object value)
		{
			if ( _bExecuting )
                throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

			switch(strName)
			{
				case "Diameter":
					// The value must be a boxed double: an int such as 1 is rejected while 1.0 is
					// accepted. Zero is allowed, and negatives are rejected with the same message.
					if ( !(value is double) )
                        throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
					double dValue = (double)value;
					if ( dValue < 0 )
                        throw new Exception(Localizer.GetLocalStr("DiameterPropMustBeDouble"));
					_rDiameter = dValue;
					break;

				default:
					throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
			}
		}

		public object GetSettingValue(string strName)
		{
			switch(strName)
			{
				case "Diameter":
					return _rDiameter;

				default:
					throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
			}
		}

		#endregion

        /// <summary>
        /// Stored as a diameter; MeasureToolingBall receives half of it, so the default 1.27E-2 is
        /// sent as 6.35E-3.
        /// </summary>
        private Double _rDiameter = 1.27E-2;
        private void SendStatus(String str)
        {
            if ( OnTargetStatus != null )
                OnTargetStatus(this, new TargetStatusEventArgs(str));
        }

        private InputGeometryPointGroup _inputPoints;

        /// <summary>
        /// Wraps one averaged point in its own PointOutputGeometry per call; nothing is built when
        /// no handler is attached.
        /// </summary>
        private void SendMeasurement(AzElRangeQuality ap)
        {
            if (OnTargetProgress != null)
            {
                PointOutputGeometry pog = new PointOutputGeometry();
                pog.Points.Add(ap);
                OnTargetProgress(this, pog);
            }
        }

        private ClrController _controller;

        private bool _bExecuting;

        /// <summary>
        /// Volatile because CancelExecution and EndMeasTbs clear it on other threads while the
        /// worker polls it between every step.
        /// </summary>
        private volatile bool _bKeepExecuting = true;
       
        private Thread _threadWorker;

        private AutoResetEvent _eventStopped = new AutoResetEvent(false);

        /// <summary>
        /// Released by the controller event handlers when the reply for _nCurCmd arrives; the
        /// worker waits on it after each command.
        /// </summary>
        private AutoResetEvent _eventContinue = new AutoResetEvent(false);

        /// <summary>
        /// Holds the transaction id of the pending command, or a negative error code once a command
        /// or its reply fails. Handlers compare it with e.TransID, so replies to other transactions
        /// are ignored.
        /// </summary>
        private int _nCurCmd = 0;
        /// <summary>
        /// Worker thread body. Handlers are attached before any command is sent so no reply can be
        /// missed, and they are detached in finally however the run ends.
        /// </summary>
        private void MeasureTbs()
        {
            try
            {
                _controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredToolingBall);
                _controller.OnConfiguration += new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnConfiguration);

                int i = 1;
                // Cleared so the elevation correction reflects only the points of this run.
                offset.Reset();

                foreach (AzElRange ap in _inputPoints.Points)
                {
                    if (!_bKeepExecuting)
                        return;

                    SendStatus(string.Format(Localizer.GetLocalStr("MovingToFrontTb"), i, _inputPoints.Points.Count));
                    // Each step follows the same pattern. It sends a command and treats a negative
                    // id as a failure, then waits up to 120 seconds for the reply, throwing
                    // TimeoutException if none comes. It rechecks _nCurCmd because the handler may
                    // have replaced it with an error code, then stops if the run was ended.
                    _nCurCmd = _controller.SetPosition(ap.Range, ap.Az, ap.El);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120.0), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    SendStatus(string.Format(Localizer.GetLocalStr("MovedToFrontTb"), i, _inputPoints.Points.Count));

                    // Cleared so that the next good reading is taken as the front one and the one
                    // after it as the back one.
                    _fronttbs = null;

                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuringFrontTb"), i, _inputPoints.Points.Count));
                    _nCurCmd = _controller.MeasureToolingBall(_rDiameter / 2);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120.0), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuredFrontTb"), i, _inputPoints.Points.Count));

                    // The back position turns the azimuth by half a turn and mirrors the elevation
                    // through -pi. Az 0.5 gives about -2.642, Az -0.5 gives about 2.642, and El
                    // 0.2 gives about -3.342.
                    double azback = (ap.Az < 0) ? ap.Az + Math.PI : ap.Az - Math.PI;
                    double elback = -Math.PI - ap.El;

                    SendStatus(string.Format(Localizer.GetLocalStr("MovingToBackTb"), i, _inputPoints.Points.Count));
                    _nCurCmd = _controller.SetPosition(ap.Range, azback, elback);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120.0), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    SendStatus(string.Format(Localizer.GetLocalStr("MovedToBackTb"), i, _inputPoints.Points.Count));


                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuringBackTb"), i, _inputPoints.Points.Count));
                    _nCurCmd = _controller.MeasureToolingBall(_rDiameter / 2);
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    if (!_eventContinue.WaitOne(TimeSpan.FromSeconds(120.0), true))
                        throw new TimeoutException();
                    if (_nCurCmd < 0)
                        EndMeasTbs(_nCurCmd, null);

                    if (!_bKeepExecuting)
                        return;

                    SendStatus(string.Format(Localizer.GetLocalStr("MeasuredBackTb"), i, _inputPoints.Points.Count));

                    i++;
                }

                // False makes OnConfiguration keep the configuration returned by GetConfig in
                // _cfgScanParms.
                _settingConfig = false;
                _nCurCmd = _controller.GetConfig(ConfigType.CtScanParms, true);
                _eventContinue.WaitOne(TimeSpan.FromSeconds(120.0), true);
                if (_nCurCmd < 0)
                    EndMeasTbs(_nCurCmd, null);

                if (!_bKeepExecuting)
                    return;

                // Invariant culture on both parse and format keeps the decimal separator
                // independent of the machine's locale. The R format writes a string that parses
                // back to the same double.
                double elhome = double.Parse( _cfgScanParms["Position","ElHome"], CultureInfo.InvariantCulture );

                // For example, ElHome 0.01 with offset.Mean 0.0005 is written back as 0.0105.
                elhome += offset.Mean;

                _cfgScanParms["Position", "ElHome"] = elhome.ToString("R", CultureInfo.InvariantCulture );

                // True tells OnConfiguration not to overwrite _cfgScanParms with the SetConfig
                // reply.
                _settingConfig = true;
                _nCurCmd = _controller.SetConfig(_cfgScanParms, false);
                _eventContinue.WaitOne(TimeSpan.FromSeconds(120.0), true);
                if (_nCurCmd < 0)
                    EndMeasTbs(_nCurCmd, null);

                if (!_bKeepExecuting)
                    return;

                SendStatus(string.Format(Localizer.GetLocalStr("CompletedMeasurement"), _inputPoints.Points.Count));

                EndMeasTbs(0, null);
            }
            catch (Exception ex1)
            {
                // A failure after a cancel or after an earlier EndMeasTbs is not reported again,
                // because both clear _bKeepExecuting.
                if (_bKeepExecuting)
                    EndMeasTbs((int)ClrError.TargetCancelled,ex1.Message);
            }
            finally
            {
                _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
                _controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(OnMeasuredToolingBall);
                _controller.OnConfiguration -= new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnConfiguration);
            }
        }

        /// <summary>
        /// Reports the end of a run. A code of 0 is described with the TargetFinished text and any
        /// other code with its own lookup text, unless str supplies a message. Clearing both flags
        /// ends the run and makes the worker return at its next check.
        /// </summary>
        private void EndMeasTbs(int n,string str)
        {
            if ( OnTargetFinished != null ) 
			{
				TargetOutputGeometry outputGeom = new TargetOutputGeometry();
				outputGeom.Error = (ClrError) n;

				if ( str == null )
					outputGeom.ErrorString = (n == (int) ClrError.Success ) ? ClrController.ErrorLookup(ClrError.TargetFinished) : ClrController.ErrorLookup((ClrError) n);
				else
					outputGeom.ErrorString = str;

				OnTargetFinished(this,outputGeom);
			}
			_bExecuting = false;
            _bKeepExecuting = false;
        }

        private void OnClrStop(object sender, ClrEventArgs e)
        {
            _eventStopped.Set();
        }

        /// <summary>
        /// A failed move replaces _nCurCmd with the controller's error code so the worker sees it
        /// after the wait; a successful move leaves the id as it is.
        /// </summary>
        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            if (_nCurCmd == e.TransID)
            {
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;

                _eventContinue.Set();
            }
        }

        private void OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            // Math.Max makes quality 0 give -1 and quality 30 give -30, so a rejected reading
            // always leaves a negative code.
            if (_nCurCmd == e.TransID)
            {
                // A reading with quality under 50 is not used, and its quality, made a negative
                // code, replaces the transaction id.
                if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;
                else if (e.Txn.Quality < 50)
                    _nCurCmd = -Math.Max(Math.Abs((int)e.Txn.Quality), 1);
                else
                {
                    // Each point yields two good readings: the first is kept as the front one, and
                    // the second is combined with it into one averaged point.
                    if (_fronttbs == null)
                        _fronttbs = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1);
                    else
                    {
                        AzElRange rangBack = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1);


                        double dAzFront = CorrectAngle( _fronttbs.Az );           // Az -pi to +pi

                        // Turning the back azimuth by pi brings it onto the front direction before
                        // both are normalised.
                        rangBack.Az += Math.PI;
                        double dAzBack = CorrectAngle( rangBack.Az );           // Az -pi to +pi

                        double dAzDif = CorrectAngle( dAzFront - dAzBack );     // should be 0

                        double dElFront = _fronttbs.El;                         // El -pi/2 to +pi/2
                        // Mirrors the back elevation through -pi so it is comparable with the
                        // front: a back reading of -pi-0.2 becomes 0.2.
                        double dElBack = -Math.PI - rangBack.El;                // El +pi/2 to +3pi/2

                        double dElDif = dElFront - dElBack;

                        // Half the front-back disagreement is the per-point elevation deviation;
                        // for a front of 0.201 and a mirrored back of 0.2 it is 0.0005.
                        double dElDevN = dElDif/2.0;

                        offset.AddValue(dElDevN);

                        double rAvgRange = (_fronttbs.Range + rangBack.Range)/2;
                        // Averaging through the normalised difference avoids the wrap at plus or
                        // minus pi. Back 3.0 and front -3.1 differ by about 0.183, so the average
                        // is about 3.092 instead of the plain mean of -0.05.
                        double rAvgAz = CorrectAngle(dAzBack + dAzDif/2);
                        double rAvgEl = ( dElFront + dElBack)/2;

                        SendMeasurement(new AzElRangeQuality(rAvgRange,rAvgAz,rAvgEl,e.Txn.Quality));
                    }
                }
                
                _eventContinue.Set();
            }
        }
        /// <summary>
        /// Brings an angle into (-pi, pi] by whole turns: 4.0 becomes about -2.283, and -pi becomes
        /// pi because the lower bound is excluded.
        /// </summary>
        private double CorrectAngle(double a1)
        {
            while ( a1 > Math.PI )
                a1 += -2*Math.PI;

            while (a1 <= -Math.PI )
                a1 += 2*Math.PI;

            return a1;
        }
        /// <summary>
        /// Collects one elevation half-difference per point for the current run.
        /// </summary>
        private AsiStat offset = new AsiStat();

        private AzElRange _fronttbs = null;

        private bool _settingConfig = false;   
        
        /// <summary>
        /// A failed reply stores its error code. A successful reply while setting only releases the
        /// worker, without storing its data.
        /// </summary>
        private void OnConfiguration(object sender, ClrEventArgsTxn<TxnClrConfiguration> e)
        {
            if (_nCurCmd == e.TransID)
            {
                if ((e.Success) && (!_settingConfig) )
                    _cfgScanParms = e.Txn.ConfigData;
                else if (!e.Success)
                    _nCurCmd = (int)e.Error.ErrorCode;

                _eventContinue.Set();
            }
        }
        private CfgGeneric _cfgScanParms;
	}

	#region Class FlipTestTargetDescriptor

	/// <summary>
	/// Describes the target to the host: its names, version, input and output geometry types, and
	/// the single Diameter setting with its default.
	/// </summary>
	class FlipTestTargetDescriptor : ITargetDescriptor
	{
        internal const double DEFAULT_TB_DIAMETER = 1.27E-2;

        private SettingDescriptor[] _settings = new SettingDescriptor[1];
		public FlipTestTargetDescriptor()
		{
			_settings[0] = new SettingDescriptor("Diameter",Localizer.GetLocalStr("Diameter"),Localizer.GetLocalStr("DiameterDescription"),"Parameters",false,typeof(double),SettingDescriptor.SettingUnitType.Distance,DEFAULT_TB_DIAMETER );
		}

        public string Name
        {
            get 
            { 
                return "FlipTest"; 
            }
        }

        public string LocalizedName
        {
            get 
            { 
                return Localizer.GetLocalStr("FlipTestTargetName"); 
            }
        }

        public string Description
        {
            get 
            { 
                return Localizer.GetLocalStr("FlipTestTargetDescription"); 
            }
        }

        public int[] Version
        {
            get
            {
                return new int[]{0, 1, 0, 1};
            }
        }
        public Type TargetType
        {
            get 
            { 
                return typeof (FlipTestTarget); 
            }
        }
        public Type[] InputGeometryType
        {
            get 
            { 
                return new Type[]{typeof (InputGeometryPointGroup)}; 
            }
        }

        public Type[] OutputGeometryType
        {
            get 
            { 
                return new Type[]{typeof (PointOutputGeometry)}; 
            }
        }

        public SettingDescriptor[] Settings
        {
            get { return _settings; }
        }

        public ITarget CreateNewTargetInstance()
        {
            return new FlipTestTarget();
        }

        public Icon TargetIcon
        {
            get { return null; }
        }
	}
	#endregion
}
