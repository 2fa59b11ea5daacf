/*
 * Connects a native controller to the managed controller and to the shared keyboard hook, and
 * supplies raw-pointer helpers over native vectors and a deque of scan measurements, scan lines
 * and azimuth/elevation/range records. The native controller holds ints at offsets 916 and 920,
 * which are passed to bgk, bgl, bfw and yy. aed uses them to swap the keyboard subscription, and
 * aee uses them to copy the live connection's host name, IP text and port into caller buffers. The
 * vector helpers read a begin pointer at offset 4, an end-of-data pointer at offset 8 and an
 * end-of-storage pointer at offset 12, and turn byte spans into counts by dividing by the element
 * stride (56, 128, 24 or 16). Checked iterators keep their owning container at offset 0 and their
 * element pointer at offset 4. Indexing, iterator building and iterator comparison report bad
 * input through _invalid_parameter_noinfo before they use the pointer.
 */
using ClrInterfaceCPP;
using Ralronix.CLR.UI.ClrCtrls;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1 
{
    /// <summary>
    /// Forwards to the two-argument acz with false as the extra argument and returns its answer
    /// unchanged; the U1 marshalling makes the bool cross to native callers as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool acz(ClrInterfaceCPP.ClrController* l) {
        bool fullAddressArray = acz(l, false);
        return fullAddressArray;
    }

    /// <summary>
    /// Rebinds the native keyboard callback for controller l. The handler stored under the int at
    /// offset 916 is unsubscribed first, then replaced either by a new wrapper that is subscribed,
    /// or by null, which leaves the controller with no subscription. Calling it twice with the same
    /// callback therefore leaves exactly one subscription, not two.
    /// </summary>
    internal static unsafe void aed(ClrInterfaceCPP.ClrController* l, ClrInterfaceCPP.CEventKeyboardEvent* eventcallback) {
        KeyboardHookClr hook = null;
        ClrInterfaceCPP.CEventHandlerOnKeyboardEvent handler = null;
        // A callback pointer of -1 is a sentinel: the callback actually used is the pointer that
        // yy returns for the int at offset 920 of the controller.
        if ((int) eventcallback == -1)
        {
            eventcallback = (ClrInterfaceCPP.CEventKeyboardEvent*) Module1.yy(*(int*) ((ulong) l + 920UL));
        }
        // All controllers subscribe to this one shared hook instance, so each controller must
        // remove only its own handler and never clear the event as a whole.
        hook = KeyboardHookClr.Instance;
        // The int at offset 916 is the key under which bgk reads and bgl stores this controller's
        // handler; null means nothing is subscribed yet.
        handler = Module1.bgk(*(int*) ((ulong) l + 916UL));
        if (handler != null)
        {
            // Delegate removal matches on target object and method, so a new delegate over the
            // same handler instance's Callback detaches the subscription added earlier. This must
            // run before bgl overwrites the slot, or the old handler would stay subscribed with no
            // reference left to remove it.
            hook.OnKeyboardEvent -= new EventHandler<KeyboardClrEventArgs>(handler.Callback);
        }
        if (eventcallback != null)
        {
            // The wrapper pairs the shared hook with the native callback pointer and is stored
            // under the controller's key before anything subscribes to it.
            Module1.bgl(*(int*) ((ulong) l + 916UL), new ClrInterfaceCPP.CEventHandlerOnKeyboardEvent(hook, eventcallback));
            // Subscribes the instance read back from bgk rather than a local one, so the
            // delegate's target is the same object the next call to aed finds at its lookup and
            // can unsubscribe.
            hook.OnKeyboardEvent += new EventHandler<KeyboardClrEventArgs>(Module1.bgk(*(int*) ((ulong) l + 916UL)).Callback);
        }
        else
        {
            // With a null callback the slot is cleared, so the next call finds no handler and
            // skips the unsubscribe step.
            Module1.bgl(*(int*) ((ulong) l + 916UL), null);
        }
    }

    /// <summary>
    /// Copies the live connection's host name, IP text and port into caller-supplied buffers and
    /// returns true only when the session is connected. When it is not connected, none of the
    /// outputs are written and the method returns false, so callers must check the result before
    /// reading the buffers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aee(ClrInterfaceCPP.ClrController* l, ushort* hostname, int nhostnameHintLen, int* port, ushort* ipaddress, int nipHintLen) {
        ushort* hostnameTmp = null;
        Ralronix.CLR.Controller.ClrController ctrl = null;
        string connectedHost = null;
        bool connected = false;
        // bfw resolves the managed controller from the same offset-916 key used by the keyboard
        // code, so both paths see the same per-controller slot.
        ctrl = Module1.bfw(*(int*) ((ulong) l + 916UL));
        // Connected is read once and that single reading decides both whether the outputs are
        // filled and what is returned.
        connected = ctrl.Session.Connection.Connected;
        bool fullAddress;
        if (connected)
        {
            // Writes the port through the caller's pointer; port[0] is the same slot as *port.
            port[0] = ctrl.Session.Host.Port;
            connectedHost = ctrl.Session.Connection.ConnectedHostName;
            // StringToHGlobalAuto yields a UTF-16 copy on Windows, matching the ushort buffers the
            // caller passes in, and the copy lives in unmanaged memory that must be freed
            // explicitly.
            IntPtr buffer = Marshal.StringToHGlobalAuto(connectedHost);
            hostnameTmp = (ushort*) buffer.ToPointer();
            // Asks wcsncpy for at most one character less than the caller's hint, so for a hint of
            // 64 at most 63 characters of the host name are copied and the last slot of the buffer
            // is left for the terminator.
            Module1.wcsncpy(hostname, hostnameTmp, (uint) (nhostnameHintLen - 1));
            buffer = new IntPtr((void*) hostnameTmp);
            // The temporary block is freed right after the copy and before buffer is reassigned at
            // the next allocation; reversing that order would lose the only handle to the first
            // block.
            Marshal.FreeHGlobal(buffer);
            // The IP text is taken from the session host's IPAddr rather than from the connection,
            // so it can differ in form from the host name copied above.
            connectedHost = ctrl.Session.Host.IPAddr.ToString();
            buffer = Marshal.StringToHGlobalAuto(connectedHost);
            hostnameTmp = (ushort*) buffer.ToPointer();
            // Same bounded copy as for the host name, limited by nipHintLen - 1 characters.
            Module1.wcsncpy(ipaddress, hostnameTmp, (uint) (nipHintLen - 1));
            buffer = new IntPtr((void*) hostnameTmp);
            Marshal.FreeHGlobal(buffer);
        }
        // The result is just the connected flag captured earlier, independent of what was copied.
        fullAddress = connected;
        return fullAddress;
    }

    /// <summary>
    /// Tears down one measurement vector through afc: its elements are destroyed, its block
    /// released and its three pointers zeroed.
    /// </summary>
    internal static unsafe void aek(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        Module1.afc(l);
        return;
    }

    /// <summary>
    /// Element count of a measurement vector: the byte distance from begin (offset 4) to end of
    /// data (offset 8) divided by the 56-byte element size. A null begin means nothing was ever
    /// allocated and gives 0. Example: begin 0x1000, end 0x10A8 is 168 bytes, so 3 elements.
    /// </summary>
    internal static unsafe uint ael(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = (*(int*) ((ulong) l + 8UL) - *(int*) ((ulong) l + 4UL)) / 56;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// Tears down a vector of measurement vectors through afm, which also empties every inner
    /// vector.
    /// </summary>
    internal static unsafe void aeo(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l) {
        Module1.afm(l);
        return;
    }

    /// <summary>
    /// Forwards the deque to afq.
    /// </summary>
    internal static unsafe void aeq(std.deque<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        Module1.afq(l);
        return;
    }

    /// <summary>
    /// Element count for a CScanLine vector; the shift by 7 divides the byte span by 128, the same
    /// stride aes uses. Example: a 384-byte span gives 3 lines.
    /// </summary>
    internal static unsafe uint aer(std.vector<ClrInterfaceCPP.CScanLine, std.allocator<ClrInterfaceCPP.CScanLine>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = (*(int*) ((ulong) l + 8UL) - *(int*) ((ulong) l + 4UL)) >> 7;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// Bounds-checked element address: any _Pos at or past the count from aer is reported through
    /// _invalid_parameter_noinfo, and otherwise the result is begin plus _Pos * 128. Example: _Pos
    /// 2 gives begin + 256.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanLine* aes(std.vector<ClrInterfaceCPP.CScanLine, std.allocator<ClrInterfaceCPP.CScanLine>>* l, uint _Pos) {
        ClrInterfaceCPP.CScanLine* fullAddressArray;
        if (_Pos >= Module1.aer(l))
        {
            _invalid_parameter_noinfo();
        }
        fullAddressArray = (ClrInterfaceCPP.CScanLine*) (*(int*) ((ulong) l + 4UL) + (int) (_Pos * 128u));
        return fullAddressArray;
    }

    /// <summary>
    /// Element count for a CAzElRange vector. The divisor 24 matches the three doubles ua writes at
    /// offsets 0, 8 and 16. Example: a 72-byte span holds 3 records.
    /// </summary>
    internal static unsafe uint aet(std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = (*(int*) ((ulong) l + 8UL) - *(int*) ((ulong) l + 4UL)) / 24;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// Bounds-checked CAzElRange address at begin + _Pos * 24; for example _Pos 3 lands 72 bytes
    /// past begin. An index equal to the count is rejected as well.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CAzElRange* aeu(std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>* l, uint _Pos) {
        ClrInterfaceCPP.CAzElRange* fullAddressArray;
        if (_Pos >= Module1.aet(l))
        {
            _invalid_parameter_noinfo();
        }
        fullAddressArray = (ClrInterfaceCPP.CAzElRange*) (*(int*) ((ulong) l + 4UL) + (int) (_Pos * 24u));
        return fullAddressArray;
    }

    /// <summary>
    /// Count of inner vectors in a vector of CAzElRange vectors. Subtraction binds tighter than
    /// &gt;&gt;, so this is (end - begin) &gt;&gt; 4, dividing by the 16-byte size of each inner
    /// vector.
    /// </summary>
    internal static unsafe uint aev(std.vector<std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>, std.allocator<std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = *(int*) ((ulong) l + 8UL) - *(int*) ((ulong) l + 4UL) >> 4;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// Bounds-checked address of the inner vector at _Pos, using the 16-byte stride that aev counts
    /// with; _Pos 1 is begin + 16.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>* aew(std.vector<std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>, std.allocator<std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>>>* l, uint _Pos) {
        std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>* fullAddressArray;
        if (_Pos >= Module1.aev(l))
        {
            _invalid_parameter_noinfo();
        }
        fullAddressArray = (std.vector<ClrInterfaceCPP.CAzElRange, std.allocator<ClrInterfaceCPP.CAzElRange>>*) (*(int*) ((ulong) l + 4UL) + (int) (_Pos * 16u));
        return fullAddressArray;
    }

    /// <summary>
    /// Capacity rather than size: it measures to end of storage at offset 12 instead of end of data
    /// at offset 8. aja compares against this to decide whether new contents fit without
    /// reallocating.
    /// </summary>
    internal static unsafe uint aex(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = (*(int*) ((ulong) l + 12UL) - *(int*) ((ulong) l + 4UL)) / 56;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// Fills caller storage p with a checked iterator at begin (offset 4) owned by l; agh validates
    /// the position and sets the owner.
    /// </summary>
    internal static unsafe std.vector_it_t* aey(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.vector_it_t* p) {
        Module1.agh(p, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL), (std._Container_base*) l);
        std.vector_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Const iterator at end of data (offset 8). agh's range check accepts a pointer equal to end,
    /// so this one-past-the-end position is legal.
    /// </summary>
    internal static unsafe std.vector_const_it_t* aez(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.vector_const_it_t* p) {
        Module1.agi(p, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 8UL), (std._Container_base*) l);
        std.vector_const_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Mutable end iterator, built the same way as the const one above.
    /// </summary>
    internal static unsafe std.vector_it_t* aez(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.vector_it_t* p) {
        Module1.agh(p, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 8UL), (std._Container_base*) l);
        std.vector_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Gives an emptied vector fresh storage for _Capacity measurements. All three pointers are
    /// zeroed first, so a zero request leaves an empty vector and returns false. Any existing block
    /// is not released here, so the caller must free it beforehand, as aja does. On success begin
    /// and end of data both sit at the new block and end of storage is 56 * _Capacity bytes
    /// further: a request of 10 spans 560 bytes.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool afb(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, uint _Capacity) {
        *(int*) ((ulong) l + 4UL) = 0;
        *(int*) ((ulong) l + 8UL) = 0;
        *(int*) ((ulong) l + 12UL) = 0;
        bool fullAddressArray;
        if (_Capacity == 0)
        {
            fullAddressArray = false;
        }
        else
        {
            // afr returns the limit from agu. A request above it calls afu instead of allocating,
            // and the pointers stay zero.
            if (Module1.afr(l) < _Capacity)
            {
                Module1.afu();
            }
            else
            {
                *(int*) ((ulong) l + 4UL) = (int) Module1.afw((std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l, _Capacity);
                *(int*) ((ulong) l + 8UL) = *(int*) ((ulong) l + 4UL);
                *(int*) ((ulong) l + 12UL) = *(int*) ((ulong) l + 4UL) + (int) _Capacity * 56;
            }
            // Any nonzero request returns true, including one that took the afu path and left the
            // vector with no storage.
            fullAddressArray = true;
        }
        return fullAddressArray;
    }

    /// <summary>
    /// Destroys the live elements from begin to end of data, then releases the whole block. The
    /// pointers are zeroed afterwards in both branches, so a second call sees a null begin and
    /// releases nothing twice.
    /// </summary>
    internal static unsafe void afc(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        if (*(int*) ((ulong) l + 4UL) != 0)
        {
            Module1.afs(l, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 8UL));
            // The capacity count passed here is (end of storage - begin) / 56, but afv passes only
            // the pointer on to delete.
            Module1.afv((std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL), (uint) ((*(int*) ((ulong) l + 12UL) - *(int*) ((ulong) l + 4UL)) / 56));
        }
        *(int*) ((ulong) l + 4UL) = 0;
        *(int*) ((ulong) l + 8UL) = 0;
        *(int*) ((ulong) l + 12UL) = 0;
        return;
    }

    /// <summary>
    /// Fills _Count slots starting at _Ptr with copies of _Val through ahp and returns the slot
    /// just past them. Example: _Count 4 returns _Ptr + 224.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* afd(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, ClrInterfaceCPP.CScanMeasurement* _Ptr, uint _Count, ClrInterfaceCPP.CScanMeasurement* _Val) {
        Module1.ahp(_Ptr, _Count, _Val, (std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l);
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = (ClrInterfaceCPP.CScanMeasurement*) ((int) _Ptr + (int) (_Count * 56u));
        return fullAddressArray;
    }

    /// <summary>
    /// Initialises the allocator part of a vector from _Al through aff and returns l. aff returns
    /// its first argument and reads nothing from _Al, so no allocator state is copied.
    /// </summary>
    internal static unsafe std._Vector_val<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* afe(std._Vector_val<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.allocator<ClrInterfaceCPP.CScanMeasurement>* _Al) {
        Module1.aff((std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l, _Al);
        return l;
    }

    /// <summary>
    /// Allocator no-op: it returns l untouched, because the allocator holds no state to set up.
    /// </summary>
    internal static unsafe std.allocator<ClrInterfaceCPP.CScanMeasurement>* aff(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l) {
        return l;
    }

    /// <summary>
    /// The two-pointer form ignores p and returns l, so copying one allocator into another changes
    /// nothing.
    /// </summary>
    [SpecialName]
    internal static unsafe std.allocator<ClrInterfaceCPP.CScanMeasurement>* aff(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l, std.allocator<ClrInterfaceCPP.CScanMeasurement>* p) {
        return l;
    }

    /// <summary>
    /// Capacity of the vector of measurement vectors, measured to end of storage (offset 12) and
    /// shifted by 4 for 16-byte elements.
    /// </summary>
    internal static unsafe uint afg(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = *(int*) ((ulong) l + 12UL) - *(int*) ((ulong) l + 4UL) >> 4;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// Checked begin iterator for the outer vector, validated against its owner l by agl.
    /// </summary>
    internal static unsafe std.vector_vector_it_t* afh(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector_vector_it_t* p) {
        Module1.agl(p, (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 4UL), (std._Container_base*) l);
        std.vector_vector_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Const end iterator for the outer vector; the end pointer at offset 8 passes agl's inclusive
    /// upper bound.
    /// </summary>
    internal static unsafe std.vector_vector_const_it_t* afi(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector_vector_const_it_t* p) {
        Module1.agm(p, (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 8UL), (std._Container_base*) l);
        std.vector_vector_const_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Mutable end iterator for the outer vector.
    /// </summary>
    internal static unsafe std.vector_vector_it_t* afi(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector_vector_it_t* p) {
        Module1.agl(p, (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 8UL), (std._Container_base*) l);
        std.vector_vector_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Count of inner vectors, measured to end of data (offset 8) in 16-byte steps. A 48-byte span
    /// gives 3.
    /// </summary>
    internal static unsafe uint afj(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l) {
        int size;
        if (*(int*) ((ulong) l + 4UL) == 0)
        {
            size = 0;
        }
        else
        {
            size = *(int*) ((ulong) l + 8UL) - *(int*) ((ulong) l + 4UL) >> 4;
        }
        uint fullAddressArray = (uint) size;
        return fullAddressArray;
    }

    /// <summary>
    /// The outer-vector counterpart of afb. It zeroes the pointers, returns false for zero, calls
    /// aga when the request exceeds agv's limit, and otherwise takes storage from agc with end of
    /// storage 16 * _Capacity bytes past begin. Any old storage must already be freed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool afl(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, uint _Capacity) {
        *(int*) ((ulong) l + 4UL) = 0;
        *(int*) ((ulong) l + 8UL) = 0;
        *(int*) ((ulong) l + 12UL) = 0;
        bool fullAddressArray;
        if (_Capacity == 0)
        {
            fullAddressArray = false;
        }
        else
        {
            if (Module1.afx(l) < _Capacity)
            {
                Module1.aga();
            }
            else
            {
                *(int*) ((ulong) l + 4UL) = (int) Module1.agc((std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l, _Capacity);
                *(int*) ((ulong) l + 8UL) = *(int*) ((ulong) l + 4UL);
                *(int*) ((ulong) l + 12UL) = *(int*) ((ulong) l + 4UL) + (int) _Capacity * 16;
            }
            fullAddressArray = true;
        }
        return fullAddressArray;
    }

    /// <summary>
    /// Destroys each inner vector through afy and then releases the outer block. Along the chain
    /// ahw → ajd → ajw → ajx → aek → afc, every inner vector frees its own measurements before the
    /// array holding it goes away.
    /// </summary>
    internal static unsafe void afm(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l) {
        if (*(int*) ((ulong) l + 4UL) != 0)
        {
            Module1.afy(l, (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 4UL), (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 8UL));
            Module1.agb((std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l, (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 4UL), (uint) (*(int*) ((ulong) l + 12UL) - *(int*) ((ulong) l + 4UL) >> 4));
        }
        *(int*) ((ulong) l + 4UL) = 0;
        *(int*) ((ulong) l + 8UL) = 0;
        *(int*) ((ulong) l + 12UL) = 0;
        return;
    }

    /// <summary>
    /// Fills _Count inner-vector slots from _Val through ahq and returns the slot just past them:
    /// _Ptr + _Count * 16.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* afn(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr, uint _Count, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Val) {
        Module1.ahq(_Ptr, _Count, _Val, (std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l);
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) ((int) _Ptr + (int) (_Count * 16u));
        return fullAddressArray;
    }

    /// <summary>
    /// Sets up the allocator part of an outer vector. Like afe, it returns l unchanged.
    /// </summary>
    internal static unsafe std._Vector_val<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* afo(std._Vector_val<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* _Al) {
        Module1.afp((std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l, _Al);
        return l;
    }

    /// <summary>
    /// Stateless allocator: it returns l as is.
    /// </summary>
    internal static unsafe std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* afp(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l) {
        return l;
    }

    /// <summary>
    /// The copy form ignores p and returns l.
    /// </summary>
    [SpecialName]
    internal static unsafe std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* afp(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* p) {
        return l;
    }

    /// <summary>
    /// Const begin iterator for a measurement vector, checked against owner l.
    /// </summary>
    internal static unsafe std.vector_const_it_t* aey(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.vector_const_it_t* p) {
        Module1.agi(p, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL), (std._Container_base*) l);
        std.vector_const_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Largest element count the measurement allocator reports, taken from agu.
    /// </summary>
    internal static unsafe uint afr(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        uint fullAddressArray = Module1.agu((std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Destroys the measurements in [_First, _Last) by handing the range and this vector's
    /// allocator to ahr.
    /// </summary>
    internal static unsafe void afs(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, ClrInterfaceCPP.CScanMeasurement* _First, ClrInterfaceCPP.CScanMeasurement* _Last) {
        Module1.ahr(_First, _Last, (std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l);
        return;
    }

    /// <summary>
    /// Releases a measurement block. The element count arg1 plays no part: only the pointer goes to
    /// delete.
    /// </summary>
    internal static unsafe void afv(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l, ClrInterfaceCPP.CScanMeasurement* _Ptr, uint arg1) {
        delete((void*) _Ptr);
        return;
    }

    /// <summary>
    /// Obtains raw storage for _Count measurements from ahv; no elements are constructed here.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* afw(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l, uint _Count) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = Module1.ahv(_Count, 0);
        return fullAddressArray;
    }

    /// <summary>
    /// Const begin iterator for the outer vector, validated by agm through agl.
    /// </summary>
    internal static unsafe std.vector_vector_const_it_t* afh(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector_vector_const_it_t* p) {
        Module1.agm(p, (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 4UL), (std._Container_base*) l);
        std.vector_vector_const_it_t* fullAddressArray = p;
        return fullAddressArray;
    }

    /// <summary>
    /// Largest inner-vector count, taken from agv.
    /// </summary>
    internal static unsafe uint afx(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l) {
        uint fullAddressArray = Module1.agv((std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Destroys the inner vectors in [_First, _Last) through ahw, which empties each one in place.
    /// </summary>
    internal static unsafe void afy(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _First, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Last) {
        Module1.ahw(_First, _Last, (std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l);
        return;
    }

    /// <summary>
    /// Releases an outer block through delete. As with afv, the count arg1 is not used.
    /// </summary>
    internal static unsafe void agb(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr, uint arg1) {
        delete((void*) _Ptr);
        return;
    }

    /// <summary>
    /// Obtains raw storage for _Count inner vectors from aia.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* agc(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l, uint _Count) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = Module1.aia(_Count, 0);
        return fullAddressArray;
    }

    /// <summary>
    /// Returns true exactly when the int at offset 16 of the deque is zero and false otherwise,
    /// normalised to a one-byte bool for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool agd(std.deque<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        int fullAddressArray;
        if (*(int*) ((ulong) l + 16UL) == 0)
        {
            fullAddressArray = 1;
        }
        else
        {
            fullAddressArray = 0;
        }
        bool result = fullAddressArray != 0;
        return result;
    }

    /// <summary>
    /// Releases a block of measurement pointers through delete. The count arg1 is not used.
    /// </summary>
    internal static unsafe void agf(std.allocator_rebind_ptr<ClrInterfaceCPP.CScanMeasurement>* l, ClrInterfaceCPP.CScanMeasurement** _Ptr, uint arg1) {
        delete((void*) _Ptr);
        return;
    }

    /// <summary>
    /// Destroying a pointer slot goes to aib, which does nothing, so pointer arrays need no
    /// per-slot cleanup.
    /// </summary>
    internal static unsafe void agg(std.allocator_rebind_ptr<ClrInterfaceCPP.CScanMeasurement>* l, ClrInterfaceCPP.CScanMeasurement** _Ptr) {
        Module1.aib(_Ptr);
        return;
    }

    /// <summary>
    /// Builds a checked measurement iterator in l. agr first zeroes the owner field, and then the
    /// position must lie inside the owner: non-null, with begin &lt;= _Ptr &lt;= end of data
    /// compared as unsigned addresses. The upper bound is inclusive so that end iterators are
    /// accepted. Example: for begin 0x2000 and end 0x20E0, _Ptr 0x20E0 passes and 0x20E8 is
    /// reported. Afterwards offset 0 holds the owner and offset 4 holds the element pointer.
    /// </summary>
    internal static unsafe std.vector_it_t* agh(std.vector_it_t* l, ClrInterfaceCPP.CScanMeasurement* _Ptr, std._Container_base* _Pvector) {
        Module1.agr((std._Ranit<ClrInterfaceCPP.CScanMeasurement>*) l);
        if (_Pvector == null || (uint) (*(int*) ((ulong) _Pvector + 4UL)) > (uint) _Ptr || !((uint) _Ptr <= (uint) (*(int*) ((ulong) _Pvector + 8UL))))
        {
            _invalid_parameter_noinfo();
        }
        *(int*) l = (int) _Pvector;
        *(int*) ((ulong) l + 4UL) = (int) _Ptr;
        std.vector_it_t* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// A const iterator has the same two-field layout, so it is built by agh through a cast and
    /// returned as l.
    /// </summary>
    internal static unsafe std.vector_const_it_t* agi(std.vector_const_it_t* l, ClrInterfaceCPP.CScanMeasurement* _Ptr, std._Container_base* _Pvector) {
        Module1.agh((std.vector_it_t*) l, _Ptr, _Pvector);
        return l;
    }

    /// <summary>
    /// Distance between a const and a mutable iterator, computed by agw on the shared layout.
    /// </summary>
    internal static unsafe int agk(std.vector_const_it_t* l, std.vector_it_t* _Right) {
        int fullAddressArray = Module1.agw((std.vector_it_t*) l, _Right);
        return fullAddressArray;
    }

    /// <summary>
    /// Same construction as agh for iterators over the outer vector, with identical owner and
    /// inclusive-range checks.
    /// </summary>
    internal static unsafe std.vector_vector_it_t* agl(std.vector_vector_it_t* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr, std._Container_base* _Pvector) {
        Module1.ags((std._Ranit<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l);
        if (_Pvector == null || (uint) (*(int*) ((ulong) _Pvector + 4UL)) > (uint) _Ptr || !((uint) _Ptr <= (uint) (*(int*) ((ulong) _Pvector + 8UL))))
        {
            _invalid_parameter_noinfo();
        }
        *(int*) l = (int) _Pvector;
        *(int*) ((ulong) l + 4UL) = (int) _Ptr;
        std.vector_vector_it_t* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Const outer iterator, built by agl through a cast.
    /// </summary>
    internal static unsafe std.vector_vector_const_it_t* agm(std.vector_vector_const_it_t* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr, std._Container_base* _Pvector) {
        Module1.agl((std.vector_vector_it_t*) l, _Ptr, _Pvector);
        return l;
    }

    /// <summary>
    /// Distance for outer iterators, computed by agy.
    /// </summary>
    internal static unsafe int ago(std.vector_vector_const_it_t* l, std.vector_vector_it_t* _Right) {
        int fullAddressArray = Module1.agy((std.vector_vector_it_t*) l, _Right);
        return fullAddressArray;
    }

    /// <summary>
    /// Resets the iterator base by writing 0 to its first int, so a fresh iterator never carries a
    /// stale owner.
    /// </summary>
    internal static unsafe std._Ranit<ClrInterfaceCPP.CScanMeasurement>* agr(std._Ranit<ClrInterfaceCPP.CScanMeasurement>* l) {
        Module1.akq((std._Iterator_base*) l);
        return l;
    }

    /// <summary>
    /// Same base reset for outer-vector iterators.
    /// </summary>
    internal static unsafe std._Ranit<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* ags(std._Ranit<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l) {
        Module1.akq((std._Iterator_base*) l);
        return l;
    }

    /// <summary>
    /// Destroying one measurement calls aic, which is empty, so destroying a measurement runs no
    /// code.
    /// </summary>
    internal static unsafe void agt(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l, ClrInterfaceCPP.CScanMeasurement* _Ptr) {
        Module1.aic(_Ptr);
        return;
    }

    /// <summary>
    /// The comparison 0 &lt; result is true for this nonzero constant, so the method always returns
    /// 76695844 and the fallback 1 is never chosen.
    /// </summary>
    internal static unsafe uint agu(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l) {
        uint result = 76695844u;
        uint fullAddressArray;
        if (0 < result)
        {
            fullAddressArray = result;
        }
        else
        {
            fullAddressArray = 1;
        }
        uint fullAddress = fullAddressArray;
        return fullAddress;
    }

    /// <summary>
    /// Same shape as agu: 268435455 is positive, so it is returned every time.
    /// </summary>
    internal static unsafe uint agv(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l) {
        uint result = 268435455u;
        uint fullAddressArray;
        if (0 < result)
        {
            fullAddressArray = result;
        }
        else
        {
            fullAddressArray = 1;
        }
        uint fullAddress = fullAddressArray;
        return fullAddress;
    }

    /// <summary>
    /// Signed element distance between two measurement iterators. Both must name the same nonzero
    /// owner at offset 0, or the CRT handler is invoked. The result is (l.ptr - _Right.ptr) / 56,
    /// negative when l lies earlier. Example: 0x2070 - 0x2000 = 112 bytes gives 2.
    /// </summary>
    internal static unsafe int agw(std.vector_it_t* l, std.vector_it_t* _Right) {
        if (*(int*) l == 0 || *(int*) l != *(int*) _Right)
        {
            _invalid_parameter_noinfo();
        }
        int fullAddressArray = (*(int*) ((ulong) l + 4UL) - *(int*) ((ulong) _Right + 4UL)) / 56;
        return fullAddressArray;
    }

    /// <summary>
    /// Moves a const iterator by _Off elements through aha, which receives it as a mutable iterator
    /// because the layouts match, and returns l so calls can be chained.
    /// </summary>
    internal static unsafe std.vector_const_it_t* agx(std.vector_const_it_t* l, int _Off) {
        Module1.aha((std.vector_it_t*) l, _Off);
        std.vector_const_it_t* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Outer-vector counterpart of agw: it needs the same owner check and divides the byte gap by
    /// 16 through the shift.
    /// </summary>
    internal static unsafe int agy(std.vector_vector_it_t* l, std.vector_vector_it_t* _Right) {
        if (*(int*) l == 0 || *(int*) l != *(int*) _Right)
        {
            _invalid_parameter_noinfo();
        }
        int fullAddressArray = *(int*) ((ulong) l + 4UL) - *(int*) ((ulong) _Right + 4UL) >> 4;
        return fullAddressArray;
    }

    /// <summary>
    /// Moves a const outer iterator by _Off through ahb and returns l.
    /// </summary>
    internal static unsafe std.vector_vector_const_it_t* agz(std.vector_vector_const_it_t* l, int _Off) {
        Module1.ahb((std.vector_vector_it_t*) l, _Off);
        std.vector_vector_const_it_t* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Forwards the iterator range and destination to aih, with l acting as the measurement
    /// allocator, and returns aih's result.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* ahn(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.vector_it_t _First, std.vector_it_t _Last, ClrInterfaceCPP.CScanMeasurement* _Ptr) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = Module1.aih(_First, _Last, _Ptr, (std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Outer-vector counterpart, forwarding to aii.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* aho(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector_vector_it_t _First, std.vector_vector_it_t _Last, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = Module1.aii(_First, _Last, _Ptr, (std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Raw-pointer range form, forwarding to ain with l as the allocator.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* ahs(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, ClrInterfaceCPP.CScanMeasurement* _First, ClrInterfaceCPP.CScanMeasurement* _Last, ClrInterfaceCPP.CScanMeasurement* _Ptr) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = Module1.ain(_First, _Last, _Ptr, (std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Raw-pointer range form for inner vectors, forwarding to ait.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* ahx(std.vector<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _First, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Last, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = Module1.ait(_First, _Last, _Ptr, (std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Empty destroy step for a pointer slot, reached through agg.
    /// </summary>
    internal static unsafe void aib(ClrInterfaceCPP.CScanMeasurement** _Ptr) {
        return;
    }

    /// <summary>
    /// Empty destroy step for one measurement, reached through agt.
    /// </summary>
    internal static unsafe void aic(ClrInterfaceCPP.CScanMeasurement* _Ptr) {
        return;
    }

    /// <summary>
    /// Another entry point into afq for the deque, the same as aeq.
    /// </summary>
    internal static unsafe void aie(std.deque<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l) {
        Module1.afq(l);
        return;
    }

    /// <summary>
    /// Initialises the deque map's pointer allocator from _Al through aiz, which ignores _Al and
    /// returns l.
    /// </summary>
    internal static unsafe std._Deque_map<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* aig(std._Deque_map<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.allocator<ClrInterfaceCPP.CScanMeasurement>* _Al) {
        Module1.aiz((std.allocator_rebind_ptr<ClrInterfaceCPP.CScanMeasurement>*) l, _Al);
        return l;
    }

    /// <summary>
    /// Returns an empty tag value and uses neither argument. Only the tag's type matters, as an
    /// overload selector such as the last parameter of ahr.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag aij(ClrInterfaceCPP.CScanMeasurement** l, ClrInterfaceCPP.CScanMeasurement** p) {
        std._Nonscalar_ptr_iterator_tag fullAddressArray;
        fullAddressArray = default(std._Nonscalar_ptr_iterator_tag);
        return fullAddressArray;
    }

    /// <summary>
    /// The same tag result for pointers to inner vectors; the arguments are unused.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag ail(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** p) {
        std._Nonscalar_ptr_iterator_tag fullAddressArray;
        fullAddressArray = default(std._Nonscalar_ptr_iterator_tag);
        return fullAddressArray;
    }

    /// <summary>
    /// Steps through the measurements 56 bytes at a time until _First reaches _Last, calling agt on
    /// each. _Last must be reachable from _First in whole 56-byte steps, or the loop never meets
    /// it. An empty range does nothing.
    /// </summary>
    internal static unsafe void ahr(ClrInterfaceCPP.CScanMeasurement* _First, ClrInterfaceCPP.CScanMeasurement* _Last, std.allocator<ClrInterfaceCPP.CScanMeasurement>* _Al, std._Nonscalar_ptr_iterator_tag arg3) {
        while (_First != _Last)
        {
            Module1.agt(_Al, _First);
            _First = (ClrInterfaceCPP.CScanMeasurement*) ((int) _First + 56);
        }
        return;
    }

    /// <summary>
    /// Unwraps a pointer-to-pointer through the tagged overload of aio, which simply dereferences
    /// _It.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* aio(ClrInterfaceCPP.CScanMeasurement** _It) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray;
        fullAddressArray = Module1.aio(_It, default(std._Unchanged_checked_iterator_base_type_tag));
        return fullAddressArray;
    }

    /// <summary>
    /// Category query: it returns the caller's tag storage l unchanged and ignores both pointers.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* aiq(std.random_access_iterator_tag* l, ClrInterfaceCPP.CScanMeasurement** p, ClrInterfaceCPP.CScanMeasurement** s) {
        std.random_access_iterator_tag* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Returns the undefined-move tag for measurement pointers; the argument is unused.
    /// </summary>
    internal static unsafe std._Undefined_move_tag air(ClrInterfaceCPP.CScanMeasurement** l) {
        std._Undefined_move_tag fullAddressArray;
        fullAddressArray = default(std._Undefined_move_tag);
        return fullAddressArray;
    }

    /// <summary>
    /// Walks the inner vectors in 16-byte steps and destroys each one in place through ajd. The
    /// chain passes flag 0 to ajx, so each vector's contents are released but the vector object
    /// itself is not deleted, because it lives inside the outer block.
    /// </summary>
    internal static unsafe void ahw(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _First, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Last, std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* _Al, std._Nonscalar_ptr_iterator_tag arg3) {
        while (_First != _Last)
        {
            Module1.ajd(_Al, _First);
            _First = (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) ((int) _First + 16);
        }
        return;
    }

    /// <summary>
    /// Unwraps an inner-vector pointer through the tagged aiu, which returns *_It.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* aiu(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** _It) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray;
        fullAddressArray = Module1.aiu(_It, default(std._Unchanged_checked_iterator_base_type_tag));
        return fullAddressArray;
    }

    /// <summary>
    /// Assigns *_Val to every inner vector in [_First, _Last) through aja, one 16-byte step at a
    /// time. Each target must already be a constructed vector, because aja may free its old
    /// storage.
    /// </summary>
    internal static unsafe void aiv(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _First, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Last, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Val) {
        while (_First != _Last)
        {
            Module1.aja(_First, _Val);
            _First = (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) ((int) _First + 16);
        }
        return;
    }

    /// <summary>
    /// Category query for inner-vector pointers; it returns l unchanged.
    /// </summary>
    internal static unsafe std.random_access_iterator_tag* aiw(std.random_access_iterator_tag* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** p, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** s) {
        std.random_access_iterator_tag* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Inner vectors get the swap-move tag. ajr, which takes this tag, moves each one with akc.
    /// </summary>
    internal static unsafe std._Swap_move_tag aix(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** l) {
        std._Swap_move_tag fullAddressArray;
        fullAddressArray = default(std._Swap_move_tag);
        return fullAddressArray;
    }

    /// <summary>
    /// Allocator conversion no-op: it ignores p and returns l.
    /// </summary>
    internal static unsafe std.allocator_rebind_ptr<ClrInterfaceCPP.CScanMeasurement>* aiz(std.allocator_rebind_ptr<ClrInterfaceCPP.CScanMeasurement>* l, std.allocator<ClrInterfaceCPP.CScanMeasurement>* p) {
        return l;
    }

    /// <summary>
    /// Copy-assigns the measurements of _Right into l and returns l. There are four cases:
    /// self-assignment does nothing; an empty source calls aje on l; a source no longer than l
    /// overwrites in place and destroys the leftover tail; a source within l's capacity overwrites
    /// l's current elements and constructs the rest after them; anything larger frees l's storage
    /// and reallocates exactly the source size.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* aja(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Right) {
        ClrInterfaceCPP.CScanMeasurement* mid;
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray;
        // Self-assignment is skipped: otherwise the reallocation branch would free l's storage,
        // which is also the storage of _Right, before copying from it.
        if (l != _Right)
        {
            // An empty source is handed to aje, whatever l currently holds.
            if (Module1.ael(_Right) == 0)
            {
                Module1.aje(l);
            }
            else
            {
                // The source fits within l's live elements, so no construction or allocation is
                // needed.
                if (Module1.ael(_Right) <= Module1.ael(l))
                {
                    // ajs copies the source over l's first elements and returns the slot after the
                    // last one written, which is the new logical end.
                    ClrInterfaceCPP.CScanMeasurement* newLast = Module1.ajs((ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) _Right + 4UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) _Right + 8UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL));
                    // Destroys the surplus old elements from the new end up to the old end of
                    // data. Example: l holds 5 and _Right holds 3, so slots 3 and 4 are destroyed.
                    Module1.afs(l, newLast, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 8UL));
                    *(int*) ((ulong) l + 8UL) = *(int*) ((ulong) l + 4UL) + (int) Module1.ael(_Right) * 56;
                }
                else
                {
                    // The source is longer than l but within l's capacity from aex, so the
                    // existing block is reused.
                    if (Module1.ael(_Right) <= Module1.aex(l))
                    {
                        // mid marks the source element that matches l's current size. Example: l
                        // holds 2 and _Right holds 4, so mid is _Right's begin + 112, the first
                        // source element with no constructed slot waiting in l.
                        mid = (ClrInterfaceCPP.CScanMeasurement*) (*(int*) ((ulong) _Right + 4UL) + (int) (Module1.ael(l) * 56u));
                        // Copies the first part of the source over l's existing elements; their
                        // count equals l's size, so nothing is overrun.
                        Module1.ajs((ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) _Right + 4UL), mid, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL));
                        *(int*) ((ulong) l + 8UL) = (int) Module1.ajt(l, mid, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) _Right + 8UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 8UL));
                    }
                    else
                    {
                        // The source exceeds l's capacity. The old elements are destroyed and
                        // their block released first, because afb zeroes the three pointers
                        // without freeing anything.
                        if (*(int*) ((ulong) l + 4UL) != 0)
                        {
                            Module1.afs(l, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 8UL));
                            Module1.afv((std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL), (uint) ((*(int*) ((ulong) l + 12UL) - *(int*) ((ulong) l + 4UL)) / 56));
                        }
                        // afb returns false only for a zero request, which the empty-source branch
                        // has already excluded. Once storage is in place, ajt constructs every
                        // source element from l's new begin and sets end of data to the slot after
                        // the last one.
                        if (Module1.afb(l, Module1.ael(_Right)))
                        {
                            *(int*) ((ulong) l + 8UL) = (int) Module1.ajt(l, (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) _Right + 4UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) _Right + 8UL), (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL));
                        }
                    }
                }
            }
        }
        // Returns l in every branch, including self-assignment, so assignments can be chained.
        fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Constructs one measurement at _Ptr from _Val through aju; l is not used.
    /// </summary>
    internal static unsafe void ajb(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l, ClrInterfaceCPP.CScanMeasurement* _Ptr, ClrInterfaceCPP.CScanMeasurement* _Val) {
        Module1.aju(_Ptr, _Val);
        return;
    }

    /// <summary>
    /// Constructs one inner vector at _Ptr from _Val through ajv.
    /// </summary>
    internal static unsafe void ajc(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Val) {
        Module1.ajv(_Ptr, _Val);
        return;
    }

    /// <summary>
    /// Destroys one inner vector in place through ajw; l is not used.
    /// </summary>
    internal static unsafe void ajd(std.allocator<std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>>* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr) {
        Module1.ajw(_Ptr);
        return;
    }

    /// <summary>
    /// Iterator inequality: the negation of ajh, so it inherits ajh's requirement that both
    /// iterators share one owner.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ajg(std.vector_it_t* l, std.vector_it_t* _Right) {
        int fullAddressArray;
        if (!Module1.ajh(l, _Right))
        {
            fullAddressArray = 1;
        }
        else
        {
            fullAddressArray = 0;
        }
        bool result = fullAddressArray != 0;
        return result;
    }

    /// <summary>
    /// Iterator equality. Both must have the same nonzero owner at offset 0, or the CRT handler is
    /// invoked, and then only the element pointers at offset 4 are compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ajh(std.vector_it_t* l, std.vector_it_t* _Right) {
        if (*(int*) l == 0 || *(int*) l != *(int*) _Right)
        {
            _invalid_parameter_noinfo();
        }
        int fullAddressArray;
        if (*(int*) ((ulong) l + 4UL) == *(int*) ((ulong) _Right + 4UL))
        {
            fullAddressArray = 1;
        }
        else
        {
            fullAddressArray = 0;
        }
        bool result = fullAddressArray != 0;
        return result;
    }

    /// <summary>
    /// Extracts the raw element pointer from a checked iterator; the chain ajy → akf reads the
    /// field at offset 4.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* aji(std.vector_it_t* _It) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray;
        fullAddressArray = Module1.ajy(_It, default(std._Different_checked_iterator_base_type_tag));
        return fullAddressArray;
    }

    /// <summary>
    /// Tag result for an iterator and pointer pair; neither argument is used.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag ajj(std.vector_it_t* l, ClrInterfaceCPP.CScanMeasurement** p) {
        std._Nonscalar_ptr_iterator_tag fullAddressArray;
        fullAddressArray = default(std._Nonscalar_ptr_iterator_tag);
        return fullAddressArray;
    }

    /// <summary>
    /// Raw pointer of an outer iterator, read by ajz → akg from offset 4.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* ajl(std.vector_vector_it_t* _It) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray;
        fullAddressArray = Module1.ajz(_It, default(std._Different_checked_iterator_base_type_tag));
        return fullAddressArray;
    }

    /// <summary>
    /// Tag result for outer iterators; the arguments are unused.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag ajm(std.vector_vector_it_t* l, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** p) {
        std._Nonscalar_ptr_iterator_tag fullAddressArray;
        fullAddressArray = default(std._Nonscalar_ptr_iterator_tag);
        return fullAddressArray;
    }

    /// <summary>
    /// Forwards the copy to aka; both tag arguments only selected this overload and are ignored.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* ajo(ClrInterfaceCPP.CScanMeasurement* _First, ClrInterfaceCPP.CScanMeasurement* _Last, ClrInterfaceCPP.CScanMeasurement* _Dest, std.allocator<ClrInterfaceCPP.CScanMeasurement>* _Al, std._Undefined_move_tag arg4, std._Range_checked_iterator_tag arg5) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = Module1.aka(_First, _Last, _Dest, _Al);
        return fullAddressArray;
    }

    /// <summary>
    /// Tag overload that returns the pointer stored in *_It.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* aio(ClrInterfaceCPP.CScanMeasurement** _It, std._Unchanged_checked_iterator_base_type_tag arg1) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray;
        fullAddressArray = *_It;
        return fullAddressArray;
    }

    /// <summary>
    /// Tag overload for inner vectors that returns *_It.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* aiu(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>** _It, std._Unchanged_checked_iterator_base_type_tag arg1) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray;
        fullAddressArray = *_It;
        return fullAddressArray;
    }

    /// <summary>
    /// Moves inner vectors backwards. _Last and _Dest each step down 16 bytes, and akc moves the
    /// element at _Last into the slot at _Dest. Working from the back keeps the source intact when
    /// the destination overlaps it further up in memory. It returns the lowest destination slot:
    /// moving 3 vectors into an area ending at D returns D - 48.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* ajr(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _First, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Last, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Dest, std.forward_iterator_tag arg3, std._Swap_move_tag arg4, std._Range_checked_iterator_tag arg5) {
        while (_First != _Last)
        {
            _Last = (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) ((int) _Last - 16);
            _Dest = (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) ((int) _Dest - 16);
            Module1.akc(_Dest, _Last);
        }
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = _Dest;
        return fullAddressArray;
    }

    /// <summary>
    /// Copy-constructs [_First, _Last) into raw storage at _Ptr through aka, with l as the
    /// allocator, and returns the slot after the last constructed element. aja stores that value as
    /// the new end of data.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* ajt(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, ClrInterfaceCPP.CScanMeasurement* _First, ClrInterfaceCPP.CScanMeasurement* _Last, ClrInterfaceCPP.CScanMeasurement* _Ptr) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = Module1.aka(_First, _Last, _Ptr, (std.allocator<ClrInterfaceCPP.CScanMeasurement>*) l);
        return fullAddressArray;
    }

    /// <summary>
    /// Empties a vector in place by calling ajx with flag 0, so the storage holding the vector
    /// object is kept.
    /// </summary>
    internal static unsafe void ajw(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Ptr) {
        Module1.ajx(_Ptr, 0);
        return;
    }

    /// <summary>
    /// Always empties l through aek first. The object itself is deleted only when bit 0 of p is
    /// set: p 1 deletes it, while p 0 (the ajw path) leaves it. l is returned either way, so after
    /// a delete the result must not be used.
    /// </summary>
    internal static unsafe void* ajx(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* l, uint p) {
        Module1.aek(l);
        if ((p & 1) != 0)
        {
            delete((void*) l);
        }
        void* fullAddressArray = (void*) l;
        return fullAddressArray;
    }

    /// <summary>
    /// Reads the element pointer through akf; the tag only selects this overload.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* ajy(std.vector_it_t* _It, std._Different_checked_iterator_base_type_tag arg1) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = Module1.akf(_It);
        return fullAddressArray;
    }

    /// <summary>
    /// Reads the inner-vector pointer through akg.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* ajz(std.vector_vector_it_t* _It, std._Different_checked_iterator_base_type_tag arg1) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = Module1.akg(_It);
        return fullAddressArray;
    }

    /// <summary>
    /// Moves one inner vector into another through ake.
    /// </summary>
    internal static unsafe void akc(std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Left, std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* _Right) {
        Module1.ake(_Left, _Right);
        return;
    }

    /// <summary>
    /// Returns the element pointer at offset 4 as is, with no owner or range check.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CScanMeasurement* akf(std.vector_it_t* l) {
        ClrInterfaceCPP.CScanMeasurement* fullAddressArray = (ClrInterfaceCPP.CScanMeasurement*) *(int*) ((ulong) l + 4UL);
        return fullAddressArray;
    }

    /// <summary>
    /// Returns the inner-vector pointer at offset 4, unchecked.
    /// </summary>
    internal static unsafe std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* akg(std.vector_vector_it_t* l) {
        std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>* fullAddressArray = (std.vector<ClrInterfaceCPP.CScanMeasurement, std.allocator<ClrInterfaceCPP.CScanMeasurement>>*) *(int*) ((ulong) l + 4UL);
        return fullAddressArray;
    }

    /// <summary>
    /// Measurement allocators always compare equal, so storage obtained through one can be released
    /// through another.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool akj(std.allocator<ClrInterfaceCPP.CScanMeasurement>* l, std.allocator<ClrInterfaceCPP.CScanMeasurement>* p) {
        bool result = true;
        bool fullAddressArray = result;
        return fullAddressArray;
    }

    /// <summary>
    /// Swaps the two pointer slots through a temporary; the measurements they point to are neither
    /// touched nor copied.
    /// </summary>
    internal static unsafe void akk(ClrInterfaceCPP.CScanMeasurement** _Left, ClrInterfaceCPP.CScanMeasurement** _Right) {
        ClrInterfaceCPP.CScanMeasurement* temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
        return;
    }

    /// <summary>
    /// The placement form of delete does nothing, because placement new allocated nothing.
    /// </summary>
    internal static unsafe void delete(void* l, void* p) {
        return;
    }

    /// <summary>
    /// Placement new returns _Where unchanged and ignores the size; the caller owns the memory.
    /// </summary>
    internal static unsafe void* @new(uint arg0, void* _Where) {
        void* fullAddressArray = _Where;
        return fullAddressArray;
    }

    /// <summary>
    /// Returns the string manager supplied by MFC's AfxGetStringManager.
    /// </summary>
    internal static unsafe ATL.IAtlStringMgr* ako() {
        ATL.IAtlStringMgr* fullAddressArray = AfxGetStringManager();
        return fullAddressArray;
    }

    /// <summary>
    /// Hands the lock to bin.
    /// </summary>
    internal static unsafe void akp(CSingleLock* l) {
        Module1.bin(l);
        return;
    }

    /// <summary>
    /// Zeroes the first int of the iterator base, clearing its owner link, and returns l. agr and
    /// ags depend on this before agh or agl fill the fields.
    /// </summary>
    internal static unsafe std._Iterator_base* akq(std._Iterator_base* l) {
        *(int*) l = 0;
        std._Iterator_base* fullAddressArray = l;
        return fullAddressArray;
    }

    /// <summary>
    /// Returns the character pointer of the string stored 12 bytes into the logic_error, as
    /// produced by biq.
    /// </summary>
    internal static unsafe sbyte* aks(std.logic_error* l) {
        sbyte* fullAddressArray = Module1.biq((std.basic_string<sbyte, std.char_traits<sbyte>, std.allocator<sbyte>>*) ((ulong) l + 12UL));
        return fullAddressArray;
    }

    /// <summary>
    /// Passes p straight to delete.
    /// </summary>
    internal static unsafe void aky(void* p) {
        delete(p);
        return;
    }

    /// <summary>
    /// Empty body: the archive is ignored.
    /// </summary>
    internal static unsafe void akz(CObject* l, CArchive* ar) {
        return;
    }

    /// <summary>
    /// Empty body: there is nothing to check.
    /// </summary>
    internal static unsafe void ala(CObject* l) {
        return;
    }

    /// <summary>
    /// Empty body: nothing is written to the dump context.
    /// </summary>
    internal static unsafe void alb(CObject* l, CDumpContext* dc) {
        return;
    }

    /// <summary>
    /// The timeout is ignored; the call goes to the one-argument alc, so waiting behaves the same
    /// whatever dwTimeout is.
    /// </summary>
    internal static unsafe int alc(CCriticalSection* l, uint dwTimeout) {
        int fullAddressArray = Module1.alc(l);
        return fullAddressArray;
    }

    /// <summary>
    /// Returns 1 whatever the arguments; the int written through s is never touched.
    /// </summary>
    internal static unsafe int ald(CSyncObject* l, int p, int* s) {
        int fullAddressArray = 1;
        return fullAddressArray;
    }

    /// <summary>
    /// Leaves the critical section embedded at offset 8 of the CCriticalSection and reports success
    /// with 1. The calling thread must own that section.
    /// </summary>
    internal static unsafe int ale(CCriticalSection* l) {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*) ((ulong) l + 8UL));
        int fullAddressArray = 1;
        return fullAddressArray;
    }

    /// <summary>
    /// Fills a 24-byte CAzElRange in place: azimuth at 0, elevation at 8 and range at 16. This is
    /// the layout aet and aeu step through, and l is returned so construction can be chained.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CAzElRange* ua(ClrInterfaceCPP.CAzElRange* l, double azimuth, double elevation, double range) {
        *(double*) l = azimuth;
        *(double*) ((ulong) l + 8UL) = elevation;
        *(double*) ((ulong) l + 16UL) = range;
        return l;
    }

    /// <summary>
    /// Fills the first 24 bytes through ua, then puts quality at offset 24, so a CAzElRangeQuality
    /// spans 32 bytes.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CAzElRangeQuality* ub(ClrInterfaceCPP.CAzElRangeQuality* l, double azimuth, double elevation, double range, double quality) {
        Module1.ua((ClrInterfaceCPP.CAzElRange*) l, azimuth, elevation, range);
        *(double*) ((ulong) l + 24UL) = quality;
        return l;
    }

    /// <summary>
    /// The two CAzElRange arguments are passed to uc, and quality goes to offset 48, twice the
    /// 24-byte CAzElRange size.
    /// </summary>
    internal static unsafe ClrInterfaceCPP.CVectorQuality* ud(ClrInterfaceCPP.CVectorQuality* l, ClrInterfaceCPP.CAzElRange p1, ClrInterfaceCPP.CAzElRange p2, double quality) {
        Module1.uc((ClrInterfaceCPP.CAzElRangePair*) l, p1, p2);
        *(double*) ((ulong) l + 48UL) = quality;
        return l;
    }
}
