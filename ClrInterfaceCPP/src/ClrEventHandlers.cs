/*
 * Passes managed controller events on to native C++ event objects. Each handler class takes a
 * source (a controller or an action) and a pointer to a native event structure, and stores both.
 * Its constructor then attaches the handler's own methods to the source's events, so building the
 * object is the step that starts delivery. Because the source's event now holds a delegate to the
 * handler, the handler stays reachable for as long as the source is. The raw single-call position
 * handler also records whether it is attached, and can detach through Unregister or Dispose.
 */
using System;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Common;

#region Position Handler
partial class CEventHandlerPosition
{
    /// <summary>
    /// The garbage collector neither tracks nor moves the memory this raw pointer refers to, so it
    /// must stay valid for as long as events can arrive.
    /// </summary>
    unsafe ClrInterfaceCPP.CEventPosition* _pfn;
    MovePositionAction _move;
    public unsafe CEventHandlerPosition(MovePositionAction move, ClrInterfaceCPP.CEventPosition* pfn)
    {
		_pfn = pfn;
        _move = move;
        // Completion of the move action drives this handler, and the event's delegate to Callback
        // ties this object's lifetime to the action's.
        _move.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
	}
};

partial class CEventHandlerRawPositionSingleCall : IDisposable
{
    ClrController _controller;
    unsafe ClrInterfaceCPP.CEventPosition* _pfn;
    /// <summary>
    /// True only between the subscriptions in the constructor and the first Unregister call, which
    /// makes Unregister idempotent.
    /// </summary>
    bool _bRegistered = false;
    public unsafe CEventHandlerRawPositionSingleCall(ClrController controller, ClrInterfaceCPP.CEventPosition* pfn)
    {
        _pfn = pfn;
        _controller = controller;
        // Position updates and the stop notification are both routed here, so Unregister must
        // detach both together.
        controller.OnPosition += Callback;
        controller.OnStop += StopCallback;
        _bRegistered = true;
    }

    private void DisposeInternal()
    {
        Unregister();
    }

    public void Unregister()
    {
        // A second Unregister call, or Dispose after Unregister, finds the flag false and leaves
        // the controller untouched.
        if ( _bRegistered )
        {
            _controller.OnPosition -= Callback;
            _controller.OnStop -= StopCallback;
            _bRegistered = false;
        }
    }

    /// <summary>
    /// Only the explicit path (disposing true) detaches from the controller; with false, nothing
    /// happens.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeInternal();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // The object has already been released explicitly, so the runtime is told not to queue it
        // for finalization.
        GC.SuppressFinalize(this);
    }
};
#endregion Position Handler

#region Position Quality Handler
partial class CEventHandlerPositionQuality
{
	unsafe ClrInterfaceCPP.CEventPositionQuality* _pfn;
    Ralronix.CLR.Controller.Action _act;
    public unsafe CEventHandlerPositionQuality(Ralronix.CLR.Controller.Action act, ClrInterfaceCPP.CEventPositionQuality* pfn)
    {
        _pfn = pfn;
        _act = act;
        // Accepts any controller Action, not only a MovePositionAction, and hooks only its
        // completion event.
        _act.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
	}
};
#endregion Position Quality Handler

#region Transform Quality Handler
partial class CEventHandlerTransformQuality
{
	unsafe ClrInterfaceCPP.CEventTransformQuality* _pfn;
    Ralronix.CLR.Controller.Action _act;
    public unsafe CEventHandlerTransformQuality(Ralronix.CLR.Controller.Action act, ClrInterfaceCPP.CEventTransformQuality* pfn)
    {
        _pfn = pfn;
        _act = act;
        // Same shape as the position quality handler: one native pointer and one action, with only
        // completion hooked.
        _act.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
	}
};
#endregion Transform Quality Handler

#region Vector Quality Handler
partial class CEventHandlerVectorQuality
{
	unsafe ClrInterfaceCPP.CEventVectorQuality* _pfn;
    Ralronix.CLR.Controller.Action _act;
    public unsafe CEventHandlerVectorQuality(Ralronix.CLR.Controller.Action act, ClrInterfaceCPP.CEventVectorQuality* pfn)
    {
        _pfn = pfn;
        _act = act;
        _act.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
	}
};
#endregion Vector Quality Handler

#region Focus Limits Handler
partial class CEventHandlerFocusLimits
{
	unsafe ClrInterfaceCPP.CEventFocusLimits* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerFocusLimits(ClrController controller, ClrInterfaceCPP.CEventFocusLimits* pfn)
    {
        _pfn = pfn;
        _controller = controller;
        // Subscribes to the controller's own focus limits event rather than to a single action, so
        // it hears each such event the controller raises.
        _controller.OnFocusLimits += Callback;
	}
};
#endregion

#region Controller AutoFocus Handler
partial class CEventHandlerControllerAutoFocus
{
	unsafe ClrInterfaceCPP.CEventPosition* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerControllerAutoFocus(ClrController controller, ClrInterfaceCPP.CEventPosition* pfn)
    {
        _pfn = pfn;
        _controller = controller;
        // Hooks the controller's general OnPosition event, the same event the raw position handler
        // uses, so it receives each position update the controller raises.
        _controller.OnPosition += Callback;
	}
};

#endregion Controller AutoFocus Handler

#region UserScan Handler
partial class CEventHandlerUserScan
{
	unsafe ClrInterfaceCPP.CEventScan* _pfn;
    UserScanAction _usa;
    public unsafe CEventHandlerUserScan(UserScanAction usa, ClrInterfaceCPP.CEventScan* pfn)
    {
        _pfn = pfn;
        _usa = usa;
        // Progress and completion go to separate methods, so partial updates and the final result
        // are handled independently.
        _usa.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
        _usa.OnActionProgress += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(ProgressCallback);
	}
};
#endregion UserScan Handler

#region FastMetrology Handler
partial class CEventHandlerFastMetrology
{
	unsafe ClrInterfaceCPP.CEventScan* _pfn;
    FastMetrologyAction _usa;
    public unsafe CEventHandlerFastMetrology(FastMetrologyAction usa, ClrInterfaceCPP.CEventScan* pfn)
    {
        _pfn = pfn;
        _usa = usa;
        _usa.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
        // Same two-event wiring as the user scan handler, with Progress as the progress target.
        _usa.OnActionProgress += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Progress);
	}
};
#endregion FastMetrology Handler

#region TrackTape Handler
partial class CEventHandlerTrackTape
{
	unsafe ClrInterfaceCPP.CEventScan* _pfn;
    TrackTapeAction _usa;
    public unsafe CEventHandlerTrackTape(TrackTapeAction usa, ClrInterfaceCPP.CEventScan* pfn)
    {
        _pfn = pfn;
        _usa = usa;
        // Only completion is hooked; this handler is not told of progress from the track tape
        // action.
        _usa.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
	}
};
#endregion TrackTape Handler

#region SectionCut Handler
partial class CEventHandlerSectionCut
{
	unsafe ClrInterfaceCPP.CEventScan* _pfn;
    SectionCutAction _usa;
    public unsafe CEventHandlerSectionCut(SectionCutAction usa, ClrInterfaceCPP.CEventScan* pfn)
    {
        _pfn = pfn;
        _usa = usa;
        _usa.OnActionComplete += new System.EventHandler<Ralronix.CLR.Controller.ActionDataEventArgs>(Callback);
	}
};
#endregion SectionCut Handler

#region Controller Home Handler
partial class CEventHandlerHome
{
	unsafe ClrInterfaceCPP.CEventHome* _pfn;
    ClrController _controller;
    /// <summary>
    /// The home, shutdown, red laser and camera handlers below all follow one pattern: a single
    /// controller event, attached in the constructor.
    /// </summary>
    public unsafe CEventHandlerHome(ClrController controller, ClrInterfaceCPP.CEventHome* pfn)
    {
         _pfn = pfn;
        _controller = controller;
        _controller.OnHomed += Callback;
     }
};
#endregion Controller Home Handler

#region Controller Shutdown Handler
partial class CEventHandlerShutdown
{
	unsafe ClrInterfaceCPP.CEventStatus* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerShutdown(ClrController controller, ClrInterfaceCPP.CEventStatus* pfn)
    {
         _pfn = pfn;
        _controller = controller;
        _controller.OnShutdownComplete += Callback;
     }
};
#endregion Controller Shutdown Handler

#region Controller Red Laser Intensity Handler
partial class CEventHandlerRedLaserIntensity
{
	unsafe ClrInterfaceCPP.CEventRedLaserIntensity* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerRedLaserIntensity(ClrController controller, ClrInterfaceCPP.CEventRedLaserIntensity* pfn)
    {
         _pfn = pfn;
        _controller = controller;
        _controller.OnRedLaserIntensity += Callback;
     }
};
#endregion Controller Red Laser Intensity Handler

#region Controller Camera Focus Handler
partial class CEventHandlerCameraFocus
{
	unsafe ClrInterfaceCPP.CEventCameraFocus* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerCameraFocus(ClrController controller, ClrInterfaceCPP.CEventCameraFocus* pfn)
    {
        _pfn = pfn;
        _controller = controller;
        // Camera focus, zoom and autofocus-enable each have their own controller event, so each
        // needs its own handler instance to be reported.
        _controller.OnCameraFocus += Callback;
     }
};
#endregion Controller Camera Focus Handler

#region Controller Camera Zoom Handler
partial class CEventHandlerCameraZoom
{
	unsafe ClrInterfaceCPP.CEventCameraZoom* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerCameraZoom(ClrController controller, ClrInterfaceCPP.CEventCameraZoom* pfn)
    {
        _pfn = pfn;
        _controller = controller;
        _controller.OnCameraZoom += Callback;
     }
};
#endregion Controller Camera Zoom Handler

#region Controller Camera AutoFocus Handler
partial class CEventHandlerCameraAutoFocus
{
	unsafe ClrInterfaceCPP.CEventCameraAutoFocus* _pfn;
    ClrController _controller;
    public unsafe CEventHandlerCameraAutoFocus(ClrController controller, ClrInterfaceCPP.CEventCameraAutoFocus* pfn)
    {
        _pfn = pfn;
        _controller = controller;
        _controller.OnCameraAutoFocusEnable += Callback;
     }
};
#endregion Controller Camera AutoFocus Handler
