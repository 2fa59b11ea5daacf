using System;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// The SynchronousCallWrapper works as an adapter between asynchronous transaction based and
	/// synchronous invocation model.
	/// You can use the SynchronousCallWrapper as you would use the standard controller (except the 
	/// registration for the events) - every call blocks until a result is returned or until the 
	/// specified timout has elapsed (the Timeout property).
	/// </summary>
	/// <remarks>
	/// For more elaborate details check the IClrController interface info and the standard controller.
	/// </remarks>
	public class SynchronousCallWrapper
	{
		/// <summary>
		/// The wrapper keeps one set of result fields and one transaction id for all calls, so it
		/// serves one request at a time. Each public call overwrites the state left by the previous
		/// one.
		/// </summary>
		internal SynchronousCallWrapper(ClrController controller)
		{
			_controller = controller;
		}
		/// <summary>
		/// A timeout value for the wrapper calls. It specifies how long the call should wait before
		/// returning failure (an exception is thrown).
		/// </summary>
		public int Timeout
		{
			get 
			{
				return _timeoutMS;
			}
			set
			{
				// Changes are refused while the session is busy, so a call that is already waiting
				// keeps the timeout it started with. With no controller yet, any value is
				// accepted.
				if(_controller!=null && _controller.Session.IsBusy)
					MError.Throw("CannotChangeTimeoutWhileBusy");
				
				_timeoutMS = value;
			}
		}
		/// <summary>
		/// Retrieves the active(in action) config of the specified type from the server.
		/// See the IClrController.GetConfig docs for more details.
		/// </summary>
		/// <param name="type">The type of the config to retrieve.</param>
		/// <returns>Retrieved config.</returns>
		public CfgGeneric GetConfig(ConfigType type)
		{
			// subscribe for events
			_controller.OnConfiguration+=new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(_controller_OnConfiguration);

			// The handler is attached before the request is sent, so a reply that arrives before
			// WaitOne is still recorded. The finally block detaches it on every path, including
			// throws.
			try
			{
				// activate the call
				_done.Reset();
				_idActive = _controller.GetConfig(type, false);
				// A negative return means the controller rejected the call and no transaction was
				// started. The value itself is the error code, so it is cast to ClrError for the
				// message.
				if(_idActive < 0)
					MError.Throw("GetConfigCallFailed", "ret", (ClrError)_idActive);

				// _done is an AutoResetEvent, so a successful wait consumes the signal and resets
				// it for the next call. The second argument is the exitContext flag of WaitOne.
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _cfg;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					// On timeout all pending controller work is stopped before throwing, so a late
					// reply cannot finish a request nobody is waiting for.
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				// unsubscribe from events
				_controller.OnConfiguration-=new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(_controller_OnConfiguration);
			}
			// The compiler cannot see that MError.Throw ends the method, so every path still needs
			// a return. Callers only get null here if Throw returns.
			return null;
		}

		/// <summary>
		/// Sets the new config. The result of the call is obviuosly success/fail and possibly an
		/// error.
		/// See the IClrController.SetConfig.
		/// </summary>
		/// <param name="cfg">The configuration to set.</param>
		public void SetConfig(CfgGeneric cfg)
		{
			// subscribe for events
			_controller.OnConfiguration+=new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(_controller_OnConfiguration);

			try
			{
				// activate the call
				_done.Reset();
				_idActive = _controller.SetConfig(cfg, false);
				if(_idActive < 0)
					MError.Throw("SetConfigCallFailed", "ret", (ClrError)_idActive);

				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				// unsubscribe from events
				_controller.OnConfiguration-=new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(_controller_OnConfiguration);
			}
		}

		private void _controller_OnConfiguration(object sender, ClrEventArgsTxn<TxnClrConfiguration> e)
		{
			// Replies for other transactions are ignored, so only the reply to the request now
			// awaited fills the result fields and releases the wait.
			if(e.TransID == _idActive)
			{
				if(e.Txn != null)
					_cfg = e.Txn.ConfigData;
				_success = e.Success;
				// A missing Error object is read as NoError, so _error is never null-dependent
				// when a failure is reported.
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				// The results are stored before Set, so the waiting thread reads the values of
				// this reply once it wakes.
				_done.Set();
			}
		}

		/// <summary>
		/// Obtains the cartesian position (range, azimuth and elevation of the last measured(gauged) point).
		/// You can get other info about that point (derivatives, time from dummy...) only using the OnPosition
		/// event.
		/// See the IClrControlle.GetPosition for more details.
		/// </summary>
		/// <returns>Retrieved position.</returns>
		public AzElRange GetPosition()
		{
			// GetPosition, SetPosition and AutoFocus all share this handler and _position. Which
			// request the reply belongs to is decided only by _idActive.
			_controller.OnPosition+=new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(_controller_OnPosition);

			try
			{
				_done.Reset();
				_idActive = _controller.GetPosition();
				if(_idActive < 0)
					MError.Throw("GetPositionCallFailed", "ret", (ClrError)_idActive);

				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _position;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnPosition-=new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(_controller_OnPosition);
			}
			return null;
		}


		/// <summary>
		/// Moves the scanner to the specified position (of the vector, actually). The returned position is the position that
		/// has been actually reached and is the same as the one returned with the same callback for GetPosition.
		/// See the IClrControlle.SetPosition for more details.
		/// </summary>
		/// <param name="aer">The position vecot to move to.</param>
		/// <returns>The actually reached position.</returns>
		public AzElRange SetPosition(AzElRange aer)
		{
			_controller.OnPosition+=new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(_controller_OnPosition);
			
			try
			{
				// The controller takes range first, while AzElRange is built from azimuth,
				// elevation, range in the handler. The argument order differs between the two.
				_done.Reset();
				_idActive = _controller.SetPosition(aer.Range, aer.Az, aer.El);
				if(_idActive < 0)
					MError.Throw("SetPositionCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _position;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnPosition-=new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(_controller_OnPosition);
			}
			return null;
		}

		private void _controller_OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
		{
			if(e.TransID == _idActive)
			{
				// A new AzElRange is made for each reply, so a position returned earlier is not
				// changed by later replies.
				if(e.Txn != null)
					_position = new AzElRange(e.Txn.Az, e.Txn.El, e.Txn.Range);
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Retrieves the current focus stage value. Both the min and max limits are handled as outgoing
		/// parameters. The returned value for each is 1LSB of D/A that the focus stage is driven with.
		/// See the IClrController.GetFocusStage for more details.
		/// </summary>
		/// <param name="min">The minimum allowed value of the stage.</param>
		/// <param name="max">The maximum allowed value of the stage.</param>
		/// <returns>The actual focus stage position.</returns>
		public int GetFocusStage()
		{
			// The limits are fetched as well but dropped. Only the current stage position is
			// returned.
			int min, max;
			return GetFocusStage(out min, out max);
		}

		public int GetFocusStage(out int min, out int max)
		{
			// The out values must be set on every path. They stay 0 unless the reply succeeds.
			min = max = 0;
			_controller.OnFocusStage+=new EventHandler<ClrEventArgsTxn<TxnClrFocusStage>>(_controller_OnFocusStage);
			
			try
			{
				_done.Reset();
				_idActive = _controller.GetFocusStage();
				if(_idActive < 0)
					MError.Throw("GetFocusStageCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
					{
						min = _focusStageMin;
						max = _focusStageMax;
						return _focusStageCurrent;
					}
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnFocusStage-=new EventHandler<ClrEventArgsTxn<TxnClrFocusStage>>(_controller_OnFocusStage);
			}
			// -1 matches the initial value of the focus stage fields, used where no stage position
			// was obtained.
			return -1;
		}

		/// <summary>
		/// Moves the focus stage position as specified (if possible). The returned value is the actual 
		/// focus stage position which will almost always be identical to the requested.
		/// See the IClrController.SetFocusStage for details.
		/// </summary>
		/// <param name="focusValue">The position to set the stage to.</param>
		/// <returns>The actual position.</returns>
		public int SetFocusStage(int focusValue)
		{
			_controller.OnFocusStage+=new EventHandler<ClrEventArgsTxn<TxnClrFocusStage>>(_controller_OnFocusStage);
			
			try
			{
				_done.Reset();
				_idActive = _controller.SetFocusStage(focusValue);
				if(_idActive < 0)
					MError.Throw("SetFocusStageCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _focusStageCurrent;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnFocusStage-=new EventHandler<ClrEventArgsTxn<TxnClrFocusStage>>(_controller_OnFocusStage);
			}
			return -1;
		}

		private void _controller_OnFocusStage(object sender, ClrEventArgsTxn<TxnClrFocusStage> e)
		{
			if(e.TransID == _idActive)
			{
				if(e.Txn != null)
				{
					_focusStageCurrent = e.Txn.CurrentFocus;
					_focusStageMin = e.Txn.MinFocus;
					_focusStageMax = e.Txn.MaxFocus;
				}
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Gauges a tooling ball. This is the same as the standard call but also returns the gauged point
		/// as the result (it can be obtained using OnMeasureTB callback, too).
		/// See the IClrController.MeasureToolingBall for details.
		/// </summary>
		/// <param name="radius">The ball radius.</param>
		/// <returns>The gauged ball center.</returns>
		public AzElRangeQuality MeasureToolingBall(double radius)
		{
			return MeasureToolingBall(radius, false);
		}

		/// <summary>
		/// Gauges a tooling ball. This is the same as the MeasureToolingBallFindFocus from the standard interface but also returns the gauged point
		/// as the result (it can be obtained using OnMeasureTB callback, too).
		/// See the IClrController.MeasureToolingBallFindFocus for details.
		/// </summary>
		/// <param name="radius">The ball radius.</param>
		/// <returns>The gauged ball center.</returns>
		public AzElRangeQuality MeasureToolingBallFindFocus(double radius)
		{
			return MeasureToolingBall(radius, true);
		}

		private AzElRangeQuality MeasureToolingBall(double radius, bool findFocus)
		{
			_controller.OnMeasuredToolingBall +=new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredToolingBall);
			
			try
			{
				// Both variants report through OnMeasuredToolingBall, so the same handler and
				// result field serve them.
				_done.Reset();
				_idActive = findFocus? _controller.MeasureToolingBallFindFocus(radius) :
										_controller.MeasureToolingBall(radius);

				if(_idActive < 0)
					MError.Throw("MeasureToolingBallCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _measurementPosition;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnMeasuredToolingBall-=new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredToolingBall);
			}
			return null;
		}

		private void _controller_OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			if(e.TransID == _idActive)
			{
 				if(e.Txn != null)
 					_measurementPosition = new AzElRangeQuality(e.Txn.Range1, e.Txn.Az1, e.Txn.El1, e.Txn.Quality);
 				// A tooling ball counts as successful only when the transaction succeeded and its
 				// quality is above 50. A quality of exactly 50 fails with the error from the
 				// reply.
 				_success = e.Success && e.Txn.Quality > 50; 
 				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;

				// For a completed measurement with quality below 50, the quality value itself
				// becomes the error code. For example, quality 30 is reported as (ClrError)30.
				if(e.Success && e.Txn.Quality < 50)
					_error = (ClrError)(e.Txn.Quality); 

				_done.Set();
			}
		}

		/// <summary>
		/// Gauges a surface. This is the same as the standard call but also returns the result (the gauged surface)
		/// as a return value.
		/// See the IClrController.MeasureSurface for details.
		/// </summary>
		/// <returns>The gauged point (position and quality).</returns>
		public AzElRangeQuality MeasureSurface()
		{
			// Standard, OtherLO and FindFocus all go through MeasureSurfaceEx. These overloads
			// only choose the target type and the shape of the result.
			TxnClrMeasure txn = this.MeasureSurface(TargetType.Standard);	
			// Only the first range, azimuth and elevation and the quality are kept.
			// MeasureSurfaceFullData returns the whole transaction.
			return new AzElRangeQuality(txn.Range1, txn.Az1, txn.El1, txn.Quality);
		}

		public TxnClrMeasure MeasureSurfaceFullData()
		{
			return this.MeasureSurface(TargetType.Standard);	
		}

		public TxnClrMeasure MeasureSurfaceOtherLOFullData()
		{
			return this.MeasureSurface(TargetType.OtherLO);	
		}

		public AzElRangeQuality MeasureSurfaceFindFocus()
		{
			TxnClrMeasure txn = this.MeasureSurface(TargetType.FindFocus);	
			return new AzElRangeQuality(txn.Range1, txn.Az1, txn.El1, txn.Quality);
		}
		
		/// <summary>
		/// _measurement is shared with MeasureMirror. Each call overwrites it, so a caller that
		/// keeps a returned transaction holds whatever object the reply delivered.
		/// </summary>
		private TxnClrMeasure MeasureSurface(TargetType targType)
		{
			_controller.OnMeasuredSurface +=new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
			
			try
			{
				_done.Reset();
				_idActive = _controller.MeasureSurfaceEx(targType);

				if(_idActive < 0)
					MError.Throw("MeasureSurfaceCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _measurement;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnMeasuredSurface-=new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
			}
			return null;
		}

		private void _controller_OnMeasuredSurface(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			if(e.TransID == _idActive)
			{
				// The transaction object from the event is stored as it is, not copied.
				_measurement = e.Txn;
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Gauges a mirror. This is the same as the standard call but also returns the result (the gauged surface)
		/// as a return value.
		/// See the IClrController.MeasureSurface for details.
		/// </summary>
		/// <returns>The gauged point (position and quality).</returns>
		public TxnClrMeasure MeasureMirror()
		{
			_controller.OnMeasuredMirror+=new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredMirror);
			
			try
			{
				_done.Reset();
				_idActive = _controller.MeasureMirror();
				if(_idActive < 0)
					MError.Throw("MeasureMirrorCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _measurement;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnMeasuredMirror-=new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredMirror);
			}
			return null;
		}

		private void _controller_OnMeasuredMirror(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			if(e.TransID == _idActive)
			{
				_measurement = e.Txn;
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Retrieves general info about the scanner. 
		/// See the IClrController.GetScannerInfo for details.
		/// </summary>
		/// <returns>The retrieved scanner info.</returns>
		public TxnClrScannerInfo GetScannerInfo()
		{
			_controller.OnScannerInfo +=new EventHandler<ClrEventArgsTxn<TxnClrScannerInfo>>(_controller_OnScannerInfo);
			
			try
			{
				_done.Reset();
				_idActive = _controller.GetScannerInfo();
				if(_idActive < 0)
					MError.Throw("GetScannerInfoCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _scannerInfo;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnScannerInfo-=new EventHandler<ClrEventArgsTxn<TxnClrScannerInfo>>(_controller_OnScannerInfo);
			}
			return null;
		}

		private void _controller_OnScannerInfo(object sender, ClrEventArgsTxn<TxnClrScannerInfo> e)
		{
			if(e.TransID == _idActive)
			{
				_scannerInfo = e.Txn;
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Sets the power amplifier for the specified axis (or for both axes) on or off.
		/// The returned value is success/fail and possibly an error.
		/// See the IClrController.SetAmplifier for more details.
		/// </summary>
		/// <param name="axis">The axis of interest.</param>
		/// <param name="on">If <code>true</code> the amplifier(s) will power up. Otherwise, they will power off.</param>
		public void SetAmplifier(AxisType axis, bool on)
		{
			_controller.OnSetAmplifier+=new EventHandler<ClrEventArgsTxn<TxnClrSetAmp>>(_controller_OnSetAmplifier);

			try
			{
				// activate the call
				_done.Reset();
				_idActive = _controller.SetAmplifier(axis, on);
				if(_idActive < 0)
					MError.Throw("SetAmplifierCallFailed", "ret", (ClrError)_idActive);

				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				// unsubscribe from events
				_controller.OnSetAmplifier-=new EventHandler<ClrEventArgsTxn<TxnClrSetAmp>>(_controller_OnSetAmplifier);
			}
		}
		private void _controller_OnSetAmplifier(object sender, ClrEventArgsTxn<TxnClrSetAmp> e)
		{
			if(e.TransID == _idActive)
			{
				// An amplifier reply carries no data. Only the outcome and error are recorded.
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Retrieves the current environment status. 
		/// See the IClrController.GetEnvironment for details.
		/// </summary>
		/// <returns>The retrieved environment status.</returns>
		public TxnClrEnvironment GetEnvironment()
		{
			_controller.OnEnvironment +=new EventHandler<ClrEventArgsTxn<TxnClrEnvironment>>(_controller_OnEnvironment);
			
			try
			{
				_done.Reset();
				_idActive = _controller.GetEnvironment();
				if(_idActive < 0)
					MError.Throw("GetEnvironmentCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _environment;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnEnvironment-=new EventHandler<ClrEventArgsTxn<TxnClrEnvironment>>(_controller_OnEnvironment);
			}
			return null;
		}

		private void _controller_OnEnvironment(object sender, ClrEventArgsTxn<TxnClrEnvironment> e)
		{
			if(e.TransID == _idActive)
			{
				_environment = e.Txn;
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Retrieves the current signal processing settings. 
		/// See the IClrController.GetSigProc for details.
		/// </summary>
		/// <returns>The retrieved signal processing settings.</returns>
		public TxnClrSigProc GetSigProc()
		{
			_controller.OnSigProc +=new EventHandler<ClrEventArgsTxn<TxnClrSigProc>>(_controller_OnSigProc);
			
			try
			{
				_done.Reset();
				_idActive = _controller.GetSigProc();
				if(_idActive < 0)
					MError.Throw("GetSigProcCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _sigProc;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnSigProc-=new EventHandler<ClrEventArgsTxn<TxnClrSigProc>>(_controller_OnSigProc);
			}
			return null;
		}

		/// <summary>
		/// Sets signal processing parameters.
		/// See the IClrController.SetSigProc for details.
		/// </summary>
		/// <param name="sigProc">The new signal processing settings.</param>
		/// <returns>Active signal processing settings (after the new are applied).</returns>
		public TxnClrSigProc SetSigProc(TxnClrSigProc sigProc)
		{
			// Get and Set share one handler, so the reply to SetSigProc gives the settings in
			// force after the change, not the ones passed in.
			_controller.OnSigProc +=new EventHandler<ClrEventArgsTxn<TxnClrSigProc>>(_controller_OnSigProc);
			
			try
			{
				_done.Reset();
				_idActive = _controller.SetSigProc(sigProc);
				if(_idActive < 0)
					MError.Throw("SetSigProcCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					if(_success)
						return _sigProc;
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnSigProc-=new EventHandler<ClrEventArgsTxn<TxnClrSigProc>>(_controller_OnSigProc);
			}
			return null;
		}

		private void _controller_OnSigProc(object sender, ClrEventArgsTxn<TxnClrSigProc> e)
		{
			if(e.TransID == _idActive)
			{
				_sigProc = e.Txn;
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}


		/// <summary>
		/// Retrieves the current focus limit settings. 
		/// See the IClrController.GetFocusLimits for details.
		/// </summary>
		/// <returns>The retrieved limits</returns>
		public double[] GetFocusLimits()
		{
			_controller.OnFocusLimits +=new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(_controller_OnFocusLimits);
			
			try
			{
				_done.Reset();
				_idActive = _controller.GetFocusLimits();
				if(_idActive < 0)
					MError.Throw("GetFocusLimitsCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					// The limits are returned as a new two-element array, index 0 = MinLimit and
					// index 1 = MaxLimit.
					if(_success)
						return new double[]{_focusLimits.MinLimit, _focusLimits.MaxLimit};
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnFocusLimits-=new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(_controller_OnFocusLimits);
			}
			return null;
		}

		/// <summary>
		/// Sets the focus limits.
		/// See the IClrController.SetFocusLimits for details.
		/// </summary>
		public double[] SetFocusLimits(double min, double max)
		{
			_controller.OnFocusLimits +=new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(_controller_OnFocusLimits);
			
			try
			{
				_done.Reset();
				_idActive = _controller.SetFocusLimits(min, max);
				if(_idActive < 0)
					MError.Throw("SetFocusLimitsCallFailed", "ret", (ClrError)_idActive);
				
				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					// The array holds the limits from the reply, which may differ from min and max
					// as passed in.
					if(_success)
						return new double[]{_focusLimits.MinLimit, _focusLimits.MaxLimit};
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnFocusLimits-=new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(_controller_OnFocusLimits);
			}
			return null;
		}

		private void _controller_OnFocusLimits(object sender, ClrEventArgsTxn<TxnClrFocusLimits> e)
		{
			if(e.TransID == _idActive)
			{
				_focusLimits = e.Txn;
				_success = e.Success;
				_error = e.Error==null? ClrError.NoError : e.Error.ErrorCode;
				_done.Set();
			}
		}

		/// <summary>
		/// Performs an auto focus operation.
		/// (See the IClrController.AutoFocus ionterface for details).
		/// </summary>
		public AzElRange AutoFocus()
		{
			// Auto focus reports its result as a position transaction, so it uses OnPosition and
			// _position like GetPosition.
			_controller.OnPosition+=new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(_controller_OnPosition);

			try
			{
				_done.Reset();
				_idActive = _controller.AutoFocus();

				if(_idActive < 0)
					MError.Throw("AutoFocusCallFailed", "ret", (ClrError)_idActive);

				bool received = _done.WaitOne(_timeoutMS, false);
				if(received)
				{
					// A copy is returned, so the caller's object is separate from the shared
					// _position field.
					if(_success)
						return new AzElRange(_position);
					else
						MError.Throw("TxnError", "error", _error);
				}
				else
				{
					_controller.StopAll();
					MError.Throw("Timeout");
				}
			}
			finally
			{
				_controller.OnPosition-=new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(_controller_OnPosition);
			}
			return null;
		}

		private ClrController _controller;
		private bool _success;
		private CfgGeneric _cfg;
		private AzElRange _position;
		private AzElRangeQuality _measurementPosition;
		private TxnClrMeasure _measurement;
		private TxnClrScannerInfo _scannerInfo;
		private TxnClrEnvironment _environment;
		private TxnClrSigProc _sigProc;
		private TxnClrFocusLimits _focusLimits;

		/// <summary>
		/// Five seconds per call unless Timeout is changed. The value is passed straight to
		/// WaitOne, so it is in milliseconds.
		/// </summary>
		private int _timeoutMS = 5000;

		private System.Threading.AutoResetEvent _done = new System.Threading.AutoResetEvent(false);
		/// <summary>
		/// -1 is never a valid transaction id, since negative ids are rejected right after each
		/// call. Until the first request, no reply matches it.
		/// </summary>
		private int _idActive = -1;
		private ClrError _error = ClrError.NoError;

		/// <summary>
		/// -1 marks the focus stage fields as not yet received from any reply.
		/// </summary>
		private int _focusStageCurrent = -1;
		private int _focusStageMin = -1;
		private int _focusStageMax = -1;
	}
}
