/*
 * Manages the COM references that a native worker structure holds on managed objects: the
 * controller, the user interface, a target object and several event handler objects. Each slot
 * stores an IUnknown pointer as a 32-bit integer, and zero means empty. A setter releases the old
 * reference before taking a new one from GetIUnknownForObject, so a slot filled through these
 * setters owns one reference. A getter turns a slot back into its managed object with
 * GetObjectForIUnknown. ReleaseWorker tears the worker down by releasing its references and then
 * deleting the worker itself, which must be the last use of the pointer.
 */
using System;
using System.Runtime.InteropServices;
internal unsafe partial class Module1
{
    internal static unsafe void ReleaseWorker(ClrInterfaceCPP.CWorker* worker)
    {
        // The shared keyboard hook is switched off before any slot is released, so it is already
        // disabled when the keyboard handler slot is cleared below.
        Ralronix.CLR.UI.ClrCtrls.KeyboardHookClr.Instance.Enabled = false;
        SetTargetInterface(worker, null);
        // The controller and user interface each get one Marshal.Release; their fields are not
        // read again in this method.
        IntPtr controller = new IntPtr((*worker).pController);
        System.Runtime.InteropServices.Marshal.Release(controller);
        IntPtr userInterface = new IntPtr((*worker).pUserInterface);
        System.Runtime.InteropServices.Marshal.Release(userInterface);
        // Passing null to a setter releases whatever that slot held and leaves it zero; a slot
        // that is already empty is skipped.
        SetEventHandlerSNR(worker, null);
        SetEventHandlerConnect(worker, null);
        SetEventHandlerRawPosition(worker, null);
        SetEventHandlerEnvironment(worker, null);
        SetEventHandlerOnKeyboardEvent(worker, null);
        // Indexed slots 0, 1 and 2 are cleared the same way, through SetEventHandler.
        for (int which = 0; which < 3; which++)
        {
            SetEventHandler(worker, which, null);
        }
        // Deleting the worker comes last because every step above dereferences worker; nothing may
        // touch the pointer after this call.
        delete((*worker).self);
    }

    internal static unsafe Ralronix.CLR.Common.ILog GetLog(ClrInterfaceCPP.CWorker* worker)
    {
        // The logger is looked up by a fixed category name.
        Ralronix.CLR.Common.ILog log = Ralronix.CLR.Common.LogManager.GetLogger("CallLog.ClrInterfaceCPP.ClrController.0");
        return log;
    }

    internal static unsafe Ralronix.CLR.Controller.ClrController GetController(ClrInterfaceCPP.CWorker* worker)
    {
        Ralronix.CLR.Controller.ClrController controller;
        controller = null;
        // Unlike the handler getters, this has no zero check, so pController must be set.
        // GetObjectForIUnknown throws on a null pointer, and the cast throws InvalidCastException
        // if the object behind the pointer is not a ClrController.
        IntPtr ptr = new IntPtr((*worker).pController);
        Ralronix.CLR.Controller.ClrController result;
        controller = (Ralronix.CLR.Controller.ClrController)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
        result = controller;
        return result;
    }

    internal static unsafe Ralronix.CLR.Controller.TargetCatalog GetTargetCatalog(ClrInterfaceCPP.CWorker* worker)
    {
        // Goes through GetController, so pController must be set here too.
        Ralronix.CLR.Controller.TargetCatalog catalog = GetController(worker).TargetCatalog;
        return catalog;
    }

    internal static unsafe Ralronix.CLR.UI.ClrCtrls.ClrUI GetUserInterface(ClrInterfaceCPP.CWorker* worker)
    {
        Ralronix.CLR.UI.ClrCtrls.ClrUI userInterface;
        userInterface = null;
        // Same conversion as GetController, applied to the user interface pointer, and likewise
        // without a zero check.
        IntPtr ptr = new IntPtr((*worker).pUserInterface);
        Ralronix.CLR.UI.ClrCtrls.ClrUI result;
        userInterface = (Ralronix.CLR.UI.ClrCtrls.ClrUI)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
        result = userInterface;
        return result;
    }

    internal static unsafe void SetTargetInterface(ClrInterfaceCPP.CWorker* worker, object target)
    {
        // Releasing first keeps the count balanced. Replacing object A with B drops A's single
        // reference and then takes one on B; passing null just leaves the slot empty.
        if ((*worker).pTargetInterface != 0)
        {
            IntPtr previous = new IntPtr((*worker).pTargetInterface);
            Marshal.Release(previous);
            (*worker).pTargetInterface = 0;
        }
        if (target != null)
        {
            // GetIUnknownForObject adds a reference, which the slot owns until the next call to
            // this method releases it.
            IntPtr ptr = Marshal.GetIUnknownForObject(target);
            (*worker).pTargetInterface = ptr.ToInt32();
        }
    }

    internal static unsafe ClrInterfaceCPP.CEventHandlerSNR GetEventHandlerSNR(ClrInterfaceCPP.CWorker* worker)
    {
        ClrInterfaceCPP.CEventHandlerSNR result;
        ClrInterfaceCPP.CEventHandlerSNR handler;
        handler = null;
        // A zero slot means no handler is stored, so null is returned without calling
        // GetObjectForIUnknown.
        if ((*worker).pSNR != 0)
        {
            IntPtr ptr = new IntPtr((*worker).pSNR);
            ClrInterfaceCPP.CEventHandlerSNR found;
            // For a pointer obtained from GetIUnknownForObject on a managed object, this yields
            // that same managed object, and it adds no reference the caller must release.
            handler = (ClrInterfaceCPP.CEventHandlerSNR)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            found = handler;
            result = found;
        }
        else
        {
            result = null;
        }
        return result;
    }

    internal static unsafe void SetEventHandlerSNR(ClrInterfaceCPP.CWorker* worker, ClrInterfaceCPP.CEventHandlerSNR eventHandlerSNR)
    {
        // Example: if pSNR holds handler A and B is passed in, A's reference is released, the slot
        // is zeroed, and then B's pointer is stored.
        if ((*worker).pSNR != 0)
        {
            IntPtr previous = new IntPtr((*worker).pSNR);
            System.Runtime.InteropServices.Marshal.Release(previous);
            (*worker).pSNR = 0;
        }
        if (eventHandlerSNR != null)
        {
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject((object)eventHandlerSNR);
            (*worker).pSNR = unknown.ToInt32();
        }
    }

    /// <summary>
    /// The remaining getter and setter pairs repeat the SNR pattern, each for its own slot.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CEventHandlerConnect GetEventHandlerConnect(ClrInterfaceCPP.CWorker* worker)
    {
        ClrInterfaceCPP.CEventHandlerConnect result;
        ClrInterfaceCPP.CEventHandlerConnect handler;
        handler = null;
        if ((*worker).pOnConnect != 0)
        {
            IntPtr ptr = new IntPtr((*worker).pOnConnect);
            ClrInterfaceCPP.CEventHandlerConnect found;
            handler = (ClrInterfaceCPP.CEventHandlerConnect)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            found = handler;
            result = found;
        }
        else
        {
            result = null;
        }
        return result;
    }

    internal static unsafe void SetEventHandlerConnect(ClrInterfaceCPP.CWorker* worker, ClrInterfaceCPP.CEventHandlerConnect eventHandlerOnConnect)
    {
        if ((*worker).pOnConnect != 0)
        {
            IntPtr previous = new IntPtr((*worker).pOnConnect);
            System.Runtime.InteropServices.Marshal.Release(previous);
            (*worker).pOnConnect = 0;
        }
        if (eventHandlerOnConnect != null)
        {
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject((object)eventHandlerOnConnect);
            (*worker).pOnConnect = unknown.ToInt32();
        }
    }

    internal static unsafe ClrInterfaceCPP.CEventHandlerRawPosition GetEventHandlerRawPosition(ClrInterfaceCPP.CWorker* worker)
    {
        ClrInterfaceCPP.CEventHandlerRawPosition result;
        ClrInterfaceCPP.CEventHandlerRawPosition handler;
        handler = null;
        if ((*worker).pOnRawPosition != 0)
        {
            IntPtr ptr = new IntPtr((*worker).pOnRawPosition);
            ClrInterfaceCPP.CEventHandlerRawPosition found;
            handler = (ClrInterfaceCPP.CEventHandlerRawPosition)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            found = handler;
            result = found;
        }
        else
        {
            result = null;
        }
        return result;
    }

    internal static unsafe void SetEventHandlerRawPosition(ClrInterfaceCPP.CWorker* worker, ClrInterfaceCPP.CEventHandlerRawPosition eventHandlerRawPosition)
    {
        if ((*worker).pOnRawPosition != 0)
        {
            IntPtr previous = new IntPtr((*worker).pOnRawPosition);
            System.Runtime.InteropServices.Marshal.Release(previous);
            (*worker).pOnRawPosition = 0;
        }
        if (eventHandlerRawPosition != null)
        {
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject((object)eventHandlerRawPosition);
            (*worker).pOnRawPosition = unknown.ToInt32();
        }
    }

    internal static unsafe ClrInterfaceCPP.CEventHandlerEnvironment GetEventHandlerEnvironment(ClrInterfaceCPP.CWorker* worker)
    {
        ClrInterfaceCPP.CEventHandlerEnvironment result;
        ClrInterfaceCPP.CEventHandlerEnvironment handler;
        handler = null;
        // The environment handler is kept in the pManagerUpdate field, so that is the slot checked
        // and written here.
        if ((*worker).pManagerUpdate != 0)
        {
            IntPtr ptr = new IntPtr((*worker).pManagerUpdate);
            ClrInterfaceCPP.CEventHandlerEnvironment found;
            handler = (ClrInterfaceCPP.CEventHandlerEnvironment)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            found = handler;
            result = found;
        }
        else
        {
            result = null;
        }
        return result;
    }

    internal static unsafe void SetEventHandlerEnvironment(ClrInterfaceCPP.CWorker* worker, ClrInterfaceCPP.CEventHandlerEnvironment eventHandlerEnvironment)
    {
        if ((*worker).pManagerUpdate != 0)
        {
            IntPtr previous = new IntPtr((*worker).pManagerUpdate);
            System.Runtime.InteropServices.Marshal.Release(previous);
            (*worker).pManagerUpdate = 0;
        }
        if (eventHandlerEnvironment != null)
        {
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject((object)eventHandlerEnvironment);
            (*worker).pManagerUpdate = unknown.ToInt32();
        }
    }

    internal static unsafe ClrInterfaceCPP.CEventHandlerClass GetEventHandler(ClrInterfaceCPP.CWorker* worker, int nWhich)
    {
        ClrInterfaceCPP.CEventHandlerClass result;
        ClrInterfaceCPP.CEventHandlerClass handler;
        handler = null;
        // nWhich selects a slot through the worker's indexer; ReleaseWorker clears indices 0
        // through 2 with the setter below.
        if ((*worker)[nWhich] != 0)
        {
            IntPtr ptr = new IntPtr((*worker)[nWhich]);
            ClrInterfaceCPP.CEventHandlerClass found;
            handler = (ClrInterfaceCPP.CEventHandlerClass)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            found = handler;
            result = found;
        }
        else
        {
            result = null;
        }
        return result;
    }

    internal static unsafe void SetEventHandler(ClrInterfaceCPP.CWorker* worker, int nWhich, ClrInterfaceCPP.CEventHandlerClass eventHandler)
    {
        if ((*worker)[nWhich] != 0)
        {
            IntPtr previous = new IntPtr((*worker)[nWhich]);
            System.Runtime.InteropServices.Marshal.Release(previous);
            (*worker)[nWhich] = 0;
        }
        if (eventHandler != null)
        {
            // Each indexed slot owns its own reference, so setting one index does not release the
            // handlers at other indices.
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject((object)eventHandler);
            (*worker)[nWhich] = unknown.ToInt32();
        }
    }

    internal static unsafe ClrInterfaceCPP.CEventHandlerOnKeyboardEvent GetEventHandlerOnKeyboardEvent(ClrInterfaceCPP.CWorker* worker)
    {
        ClrInterfaceCPP.CEventHandlerOnKeyboardEvent result;
        ClrInterfaceCPP.CEventHandlerOnKeyboardEvent handler;
        handler = null;
        if ((*worker).pOnKeyboardEvent != 0)
        {
            IntPtr ptr = new IntPtr((*worker).pOnKeyboardEvent);
            ClrInterfaceCPP.CEventHandlerOnKeyboardEvent found;
            handler = (ClrInterfaceCPP.CEventHandlerOnKeyboardEvent)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            found = handler;
            result = found;
        }
        else
        {
            result = null;
        }
        return result;
    }

    internal static unsafe void SetEventHandlerOnKeyboardEvent(ClrInterfaceCPP.CWorker* worker, ClrInterfaceCPP.CEventHandlerOnKeyboardEvent eventHandlerOnKeyboardEvent)
    {
        // ReleaseWorker clears this slot only after the keyboard hook itself has been disabled.
        if ((*worker).pOnKeyboardEvent != 0)
        {
            IntPtr previous = new IntPtr((*worker).pOnKeyboardEvent);
            System.Runtime.InteropServices.Marshal.Release(previous);
            (*worker).pOnKeyboardEvent = 0;
        }
        if (eventHandlerOnKeyboardEvent != null)
        {
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject((object)eventHandlerOnKeyboardEvent);
            (*worker).pOnKeyboardEvent = unknown.ToInt32();
        }
    }
}
