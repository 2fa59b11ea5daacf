internal partial class Module1
{
    /// <summary>
    /// Lays out fixed-size native records, forwards controller events to a window as messages,
    /// bridges a native target to a managed worker, and implements the vector, iterator and
    /// allocator helpers that hold scan data. Every field is read or written at a fixed byte
    /// offset, and pointers are stored as 32-bit ints, so the layouts assume 4-byte pointers. An
    /// event handler copies its payload into an object addressed by an int in the message object,
    /// then sends or posts the handler's message id to the window held by the forwarder. Vectors
    /// keep first, last and end pointers at offsets 4, 8 and 12; sizes and capacities are pointer
    /// differences divided by the element size, and checked index or iterator helpers call
    /// _invalid_parameter_noinfo when a position or container does not match. A CTarget keeps an
    /// IUnknown for its managed worker at offset 8: ann creates it, anq and ans fetch the worker
    /// through it to call the target, and ano releases it.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CFrameQuality* uf(ClrInterfaceCPP.CFrameQuality* self, ClrInterfaceCPP.CAzElRange* pt, double alpha, double beta, double gamma, double quality)
    {
        // The CFrame base is filled by ue first, and quality is stored after it at offset 48, so
        // the CFrame part spans the bytes before that offset.
        ue((ClrInterfaceCPP.CFrame*)self, *pt, alpha, beta, gamma);
        *(double*)((nint)self + 48) = quality;
        return self;
    }
    
    /// <summary>
    /// Packs two floats at 0 and 4, two ints at 8 and 12, and a double at 16, so the record needs
    /// at least 24 bytes. Returns self so the call can be used like a constructor.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CSNRInfo* uh(ClrInterfaceCPP.CSNRInfo* self, float fSNR, float fPeakValue, int nPeakValueIndex, int nDataCount, double rMeasuredRange)
    {
        *(float*)self = fSNR;
        *(float*)((nint)self + 4) = fPeakValue;
        *(int*)((nint)self + 8) = nPeakValueIndex;
        *(int*)((nint)self + 12) = nDataCount;
        *(double*)((nint)self + 16) = rMeasuredRange;
        return self;
    }
    
    /// <summary>
    /// Stores min at offset 0 and max at offset 8 without comparing them, so a reversed pair is
    /// kept as given.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CFocusLimits* uj(ClrInterfaceCPP.CFocusLimits* self, double min, double max)
    {
        *(double*)self = min;
        *(double*)((nint)self + 8) = max;
        return self;
    }
    
    /// <summary>
    /// Reads the window handle from offset 572 as a 32-bit value. A zero there means no window is
    /// attached, which is why the four dispatch helpers below test for null before messaging.
    /// </summary>
    internal unsafe static HWND__* alh(ClrInterfaceCPP.CClrEventForwarder* self)
    {
        HWND__* RetVal = (HWND__*)(*(int*)((nint)self + 572));
        return RetVal;
    }
    
    /// <summary>
    /// The handler's first field points to its forwarder, and the message id sits at offset 4.
    /// SendMessage blocks until the window procedure has handled the message. When the forwarder
    /// has no window, nothing is sent.
    /// </summary>
    internal unsafe static void ali(ClrInterfaceCPP.CEventHandlerBase* handler, uint wParam, int lParam)
    {
        HWND__* hwnd = alh(*(ClrInterfaceCPP.CClrEventForwarder**)handler);
        if (hwnd != null)
        {
            SendMessage(hwnd, (uint)(*(int*)((nint)handler + 4)), wParam, lParam);
        }
    }
    
    /// <summary>
    /// Same lookup as ali, but PostMessageW only queues the message and returns at once. Its result
    /// is discarded.
    /// </summary>
    internal unsafe static void alj(ClrInterfaceCPP.CEventHandlerBase* handler, uint wParam, int lParam)
    {
        HWND__* hwnd = alh(*(ClrInterfaceCPP.CClrEventForwarder**)handler);
        if (hwnd != null)
        {
            PostMessageW(hwnd, (uint)(*(int*)((nint)handler + 4)), wParam, lParam);
        }
    }
    
    /// <summary>
    /// The progress variant keeps its message id at offset 8 rather than 4, so it cannot share
    /// ali's read even though the forwarder lookup is identical.
    /// </summary>
    internal unsafe static void alk(ClrInterfaceCPP.CEventHandlerBaseWithProgress* handler, uint wParam, int lParam)
    {
        HWND__* hwnd = alh(*(ClrInterfaceCPP.CClrEventForwarder**)handler);
        if (hwnd != null)
        {
            SendMessage(hwnd, (uint)(*(int*)((nint)handler + 8)), wParam, lParam);
        }
    }
    
    /// <summary>
    /// Posting counterpart of alk: the forwarder is looked up the same way, the id is read from
    /// offset 8, and the message is queued without waiting.
    /// </summary>
    internal unsafe static void all(ClrInterfaceCPP.CEventHandlerBaseWithProgress* handler, uint wParam, int lParam)
    {
        HWND__* hwnd = alh(*(ClrInterfaceCPP.CClrEventForwarder**)handler);
        if (hwnd != null)
        {
            PostMessageW(hwnd, (uint)(*(int*)((nint)handler + 8)), wParam, lParam);
        }
    }
    
    /// <summary>
    /// The preferences are copied into the object whose address is the int at self+20 before the
    /// message is posted. This way the receiver finds the new values already in place when it
    /// handles the message.
    /// </summary>
    internal unsafe static void alm(ClrInterfaceCPP.CClrEventConnectMsg* self, ClrInterfaceCPP.CConnectPrefs* pPrefs)
    {
        ahd(*(int*)((nint)self + 20) + 56, pPrefs);
        // The handler is embedded at offset 12 of the message object. Both wParam and lParam are 0
        // because the payload travels through the shared object, not through the message.
        alj((ClrInterfaceCPP.CEventHandlerBase*)((nint)self + 12), 0, 0);
    }
    
    /// <summary>
    /// Same copy-then-post order as alm. Here the environment is written at offset 96 of the object
    /// referenced at self+20.
    /// </summary>
    internal unsafe static void alo(ClrInterfaceCPP.CClrEventEnvironmentMsg* self, ClrInterfaceCPP.ClrEnvironment* pEnv)
    {
        ahe(*(int*)((nint)self + 20) + 96, pEnv);
        alj((ClrInterfaceCPP.CEventHandlerBase*)((nint)self + 12), 0, 0);
    }
    
    internal unsafe static void alu(ClrInterfaceCPP.CClrEventScanWithProgressMsg* self, int scanLine, std.q* pts)
    {
        for (uint i = 0; i < ael(pts); i++)
        {
            ame(*(int*)((nint)self + 24) + 860, ama(pts, i));
        }
        all((ClrInterfaceCPP.CEventHandlerBaseWithProgress*)((nint)self + 12), (uint)scanLine, (int)ael(pts));
    }
    
    /// <summary>
    /// The measurements are appended only when succeeded is true, but the message is always posted.
    /// wParam is 1 or 0 for success, and lParam is the point count even on failure.
    /// </summary>
    internal unsafe static void alv(ClrInterfaceCPP.CClrEventScanNoProgressMsg* self, std.q* pts, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool succeeded)
    {
        if (succeeded)
        {
            for (uint i = 0; i < ael(pts); i++)
            {
                ame(*(int*)((nint)self + 20) + 860, ama(pts, i));
            }
        }
        alj((ClrInterfaceCPP.CEventHandlerBase*)((nint)self + 12), (uint)(succeeded? 1: 0), (int)(ael(pts)));
    }
    
    /// <summary>
    /// Checked index into a vector of 56-byte CScanMeasurement elements, with the range taken from
    /// ael. For example, index 2 gives first+112.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CScanMeasurement* ama(std.q* self, uint _Pos)
    {
        if ((_Pos >= ael(self)))
        {
            _invalid_parameter_noinfo();
        }
        ClrInterfaceCPP.CScanMeasurement* RetVal = (ClrInterfaceCPP.CScanMeasurement*)(*(int*)((nint)self + 4) + (int)(_Pos * 56));
        return RetVal;
    }
    
    /// <summary>
    /// Copy assignment: the leading byte is copied, then the two 16-byte vectors at offsets 4 and
    /// 20 are assigned through aja. The result is self, which allows chained assignment.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CMcmCalibrationData* amf(ClrInterfaceCPP.CMcmCalibrationData* self, ClrInterfaceCPP.CMcmCalibrationData* other)
    {
        *(byte*)self = *(byte*)other;
        aja((std.q*)((nint)self + 4), (std.q*)((nint)other + 4));
        aja((std.q*)((nint)self + 20), (std.q*)((nint)other + 20));
        ClrInterfaceCPP.CMcmCalibrationData* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Copies the leading byte, assigns the two std.al vectors at offsets 4 and 20 through amh,
    /// then copies the double at offset 40.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CRelativeMcmCalibrationData* amg(ClrInterfaceCPP.CRelativeMcmCalibrationData* self, ClrInterfaceCPP.CRelativeMcmCalibrationData* other)
    {
        *(byte*)self = *(byte*)other;
        amh((std.al*)((nint)self + 4), (std.al*)((nint)other + 4));
        amh((std.al*)((nint)self + 20), (std.al*)((nint)other + 20));
        *(double*)((nint)self + 40) = *(double*)((nint)other + 40);
        ClrInterfaceCPP.CRelativeMcmCalibrationData* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Vector assignment for 16-byte std.q elements. It picks the cheapest of four paths: clear,
    /// overwrite and trim, overwrite and extend within capacity, or free and reallocate.
    /// Self-assignment falls through and returns self unchanged.
    /// </summary>
    internal unsafe static std.al* amh(std.al* self, std.al* _Right)
    {
        std.q* mid;
        std.al* result;
        if (((nint)self != (nint)_Right))
        {
            // An empty source just clears self through aml, and any capacity is kept.
            if ((afj(_Right) == 0))
            {
                aml(self);
            }
            else
            {
                // The source fits in the existing elements. Its elements are assigned over self's,
                // the surplus from newLast to the old last is destroyed, and last is set to first
                // + n*16. For example, self size 5 and source size 3 give last = first+48.
                if ((afj(_Right) <= afj(self)))
                {
                    std.q* newLast = amt(*(int*)((nint)_Right + 4), *(int*)((nint)_Right + 8), *(int*)((nint)self + 4));
                    afy(self, newLast, *(int*)((nint)self + 8));
                    *(int*)((nint)self + 8) = *(int*)((nint)self + 4) + (int)afj(_Right) * 16;
                }
                else
                {
                    // The source fits in the capacity reported by afg. The first afj(self)
                    // elements are assigned in place and the rest are constructed after self's
                    // last. For example, with self size 2, capacity 4 and source size 3, mid is
                    // source.first+32, two elements are assigned, one is constructed, and last
                    // moves forward by 16.
                    if ((afj(_Right) <= afg(self)))
                    {
                        mid = (std.q*)(*(int*)((nint)_Right + 4) + (int)(afj(self) * 16));
                        amt(*(int*)((nint)_Right + 4), mid, *(int*)((nint)self + 4));
                        *(int*)((nint)self + 8) = (int)amu(self, mid, (std.q*)(*(int*)((nint)_Right + 8)), (std.q*)(*(int*)((nint)self + 8)));
                    }
                    else
                    {
                        // Not enough capacity: the existing elements are destroyed, and the
                        // storage is freed with its capacity in elements, (end-first)>>4.
                        if ((*(int*)((nint)self + 4) != 0))
                        {
                            afy(self, *(int*)((nint)self + 4), *(int*)((nint)self + 8));
                            agb((std.ao*)self, *(int*)((nint)self + 4), (uint)(*(int*)((nint)self + 12) - *(int*)((nint)self + 4) >> 4));
                        }
                        // The contents are copied only if afl obtains storage for the source size.
                        // Otherwise self stays empty.
                        if (afl(self, afj(_Right)))
                        {
                            *(int*)((nint)self + 8) = (int)amu(self, (std.q*)(*(int*)((nint)_Right + 4)), (std.q*)(*(int*)((nint)_Right + 8)), (std.q*)(*(int*)((nint)self + 4)));
                        }
                    }
                }
            }
        }
        result = self;
        return result;
    }
    
    internal unsafe static uint ami(std.am* self)
    {
        uint RetVal = (uint)(*(int*)((nint)self + 16));
        return RetVal;
    }
    
    internal unsafe static uint amo(std.am* self)
    {
        uint RetVal = agu((std.an*)((nint)self + 1));
        return RetVal;
    }
    
    /// <summary>
    /// Allocates room for _Count element pointers through amy. self holds no state and is not read.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CScanMeasurement** amq(std.at* self, uint _Count)
    {
        ClrInterfaceCPP.CScanMeasurement** RetVal = amy(_Count, 0);
        return RetVal;
    }
    
    /// <summary>
    /// Inequality is the negation of ams, so it inherits the same container checks.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool amr(std.n* self, std.n* _Right)
    {
        int RetVal;
        if (!ams(self, _Right))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Equality of two checked iterators. Both must refer to the same non-null container, stored in
    /// their first field, or _invalid_parameter_noinfo is reported. After that, only the positions
    /// at offset 4 are compared.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool ams(std.n* self, std.n* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal;
        if ((*(int*)((nint)self + 4) == *(int*)((nint)_Right + 4)))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Constructs copies of [_First, _Last) at _Ptr through ana, passing self as the allocator. It
    /// returns the end of the constructed range, which amh stores as the new last.
    /// </summary>
    internal unsafe static std.q* amu(std.al* self, std.q* _First, std.q* _Last, std.q* _Ptr)
    {
        std.q* RetVal = ana(_First, _Last, _Ptr, (std.ao*)self);
        return RetVal;
    }
    
    /// <summary>
    /// Forwards to the tagged overload, which unwraps the iterator to its raw pointer.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CScanMeasurement** anb(ClrInterfaceCPP.CScanMeasurement*** _It)
    {
        std._Unchanged_checked_iterator_base_type_tag unnamedTag = new std._Unchanged_checked_iterator_base_type_tag();
        ClrInterfaceCPP.CScanMeasurement** RetVal = anb(_It, unnamedTag);
        return RetVal;
    }
    
    /// <summary>
    /// Returns an empty tag only. Its type selects the scalar-pointer copy path, and neither
    /// argument is read.
    /// </summary>
    internal unsafe static std._Scalar_ptr_iterator_tag anc(ClrInterfaceCPP.CScanMeasurement*** self, ClrInterfaceCPP.CScanMeasurement*** other)
    {
        std._Scalar_ptr_iterator_tag RetVal;
        RetVal = new std._Scalar_ptr_iterator_tag();
        return RetVal;
    }
    
    /// <summary>
    /// Element pointers are 4 bytes, so the byte count is _Count*4. memmove_s allows source and
    /// destination to overlap. For example, 3 pointers move 12 bytes and the result is _Dest+3. A
    /// count of 0 copies nothing and returns _Dest.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CScanMeasurement** ane(ClrInterfaceCPP.CScanMeasurement** _First, ClrInterfaceCPP.CScanMeasurement** _Last, ClrInterfaceCPP.CScanMeasurement** _Dest, std.at* param0, std._Scalar_ptr_iterator_tag param1, std._Range_checked_iterator_tag param2)
    {
        uint _Count = (uint)(int)((nint)_Last - (nint)_First >> 2);
        ClrInterfaceCPP.CScanMeasurement** RetVal;
        ClrInterfaceCPP.CScanMeasurement** _Last_Perm = (ClrInterfaceCPP.CScanMeasurement**)((nint)_Dest + (int)(_Count * 4));
        if ((_Count > 0))
        {
            memmove_s((void*)_Dest, _Count * 4, (void*)_First, _Count * 4);
        }
        RetVal = _Last_Perm;
        return RetVal;
    }
    
    /// <summary>
    /// The tags only select this overload. The fill itself is done by ani.
    /// </summary>
    internal unsafe static void anf(ClrInterfaceCPP.CScanMeasurement** _First, uint _Count, ClrInterfaceCPP.CScanMeasurement** _Val, std.at* param0, std._Scalar_ptr_iterator_tag param1, std._Range_checked_iterator_tag param2)
    {
        ani(_First, _Count, _Val);
    }
    
    /// <summary>
    /// Raw pointers need no destruction, so this range destroy does nothing.
    /// </summary>
    internal unsafe static void amx(ClrInterfaceCPP.CScanMeasurement** _First, ClrInterfaceCPP.CScanMeasurement** _Last, std.at* _Al, std._Scalar_ptr_iterator_tag param3)
    {
    }
    
    /// <summary>
    /// Copy for non-scalar 16-byte elements: each element is assigned with aja, not block-copied.
    /// The result is one past the last destination element, and an empty range returns _Dest
    /// unchanged.
    /// </summary>
    internal unsafe static std.q* ang(std.q* _First, std.q* _Last, std.q* _Dest, std.forward_iterator_tag param3, std._Nonscalar_ptr_iterator_tag param4, std._Range_checked_iterator_tag param5)
    {
        while (((nint)_First != (nint)_Last))
        {
            aja(_Dest, _First);
            _Dest = (std.q*)((nint)_Dest + 16);
            _First = (std.q*)((nint)_First + 16);
        }
        std.q* RetVal = _Dest;
        return RetVal;
    }
    
    /// <summary>
    /// The iterator is a raw pointer here, so unwrapping reads the stored pointer value.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CScanMeasurement** anb(ClrInterfaceCPP.CScanMeasurement*** _It, std._Unchanged_checked_iterator_base_type_tag param1)
    {
        ClrInterfaceCPP.CScanMeasurement** RetVal = (ClrInterfaceCPP.CScanMeasurement**)(*(int*)_It);
        return RetVal;
    }
    
    /// <summary>
    /// Only returns self. The iterator argument is not read.
    /// </summary>
    internal unsafe static std.random_access_iterator_tag* anj(std.random_access_iterator_tag* self, ClrInterfaceCPP.CScanMeasurement*** iter)
    {
        std.random_access_iterator_tag* RetVal;
        RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Writes the same pointer value into _Count consecutive 4-byte slots. A count of 0 writes
    /// nothing.
    /// </summary>
    internal unsafe static void ank(ClrInterfaceCPP.CScanMeasurement** _First, uint _Count, ClrInterfaceCPP.CScanMeasurement** _Val, 
        std._Range_checked_iterator_tag param3)
    {
        while ((0 < _Count))
        {
            *(int*)_First = *(int*)_Val;
            _Count = _Count - 1;
            _First = (ClrInterfaceCPP.CScanMeasurement**)((nint)_First + 4);
        }
    }
    
    /// <summary>
    /// Thin wrapper that returns SendMessageW's result. Callers in this file ignore it.
    /// </summary>
    internal unsafe static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        int RetVal = SendMessageW(hWnd, Msg, wParam, lParam);
        return RetVal;
    }
    
    /// <summary>
    /// The geometry type is stored as an int at offset 4 and cast to the enum without any range
    /// check.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.TargetInputGeometryType anl(ClrInterfaceCPP.CTargetInputGeom* self)
    {
        ClrInterfaceCPP.TargetInputGeometryType RetVal = (ClrInterfaceCPP.TargetInputGeometryType)(*(int*)((nint)self + 4));
        return RetVal;
    }
    
    /// <summary>
    /// Creates the managed worker around this native object and stores its IUnknown pointer at
    /// offset 8. GetIUnknownForObject returns a referenced pointer, and that reference keeps the
    /// worker reachable until ano releases it. anq and ans depend on this field, so they need ann
    /// to have run first.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CTarget* ann(ClrInterfaceCPP.CTarget* self)
    {
        ClrInterfaceCPP.CTargetWorker __targetManaged = null;
        __targetManaged = new ClrInterfaceCPP.CTargetWorker(self);
        System.IntPtr __targetUnmanaged = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(__targetManaged);
        *(int*)((nint)self + 8) = (int)__targetUnmanaged.ToPointer();
        return self;
    }
    
    /// <summary>
    /// Releases the reference taken in ann. A zero field means ann never stored a pointer, so
    /// nothing is released.
    /// </summary>
    internal unsafe static void ano(ClrInterfaceCPP.CTarget* self)
    {
        if ((*(int*)((nint)self + 8) != 0))
        {
            System.IntPtr unmanagedPtr = new System.IntPtr(*(int*)((nint)self + 8));
            System.Runtime.InteropServices.Marshal.Release(unmanagedPtr);
        }
    }
    
    /// <summary>
    /// The managed controller comes from bfw using the int at offset 916 of the native controller.
    /// The worker is recovered from the IUnknown stored by ann. The target's BeginExecute then
    /// receives that controller.
    /// </summary>
    internal unsafe static void anq(ClrInterfaceCPP.CTarget* self, ClrInterfaceCPP.ClrController* pController)
    {
        Ralronix.CLR.Controller.ITarget __target;
        ClrInterfaceCPP.CTargetWorker __targetManaged;
        Ralronix.CLR.Controller.ClrController __controllerManaged = null;
        __targetManaged = null;
        __target = null;
        __controllerManaged = bfw(*(int*)((nint)pController + 916));
        System.IntPtr __targetUnmanaged = new System.IntPtr(*(int*)((nint)self + 8));
        __targetManaged = (ClrInterfaceCPP.CTargetWorker)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(__targetUnmanaged);
        __target = __targetManaged.GetTarget();
        __target.BeginExecute(__controllerManaged);
    }
    
    /// <summary>
    /// Does nothing. The CTarget fields are not touched.
    /// </summary>
    internal unsafe static void anr(ClrInterfaceCPP.CTarget* self)
    {
    }
    
    /// <summary>
    /// Recovers the worker the same way as anq and calls Reset on its target. No controller is
    /// needed for this.
    /// </summary>
    internal unsafe static void ans(ClrInterfaceCPP.CTarget* self)
    {
        Ralronix.CLR.Controller.ITarget __target;
        ClrInterfaceCPP.CTargetWorker __targetManaged = null;
        __target = null;
        System.IntPtr __targetUnmanaged = new System.IntPtr(*(int*)((nint)self + 8));
        __targetManaged = (ClrInterfaceCPP.CTargetWorker)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(__targetUnmanaged);
        __target = __targetManaged.GetTarget();
        __target.Reset();
    }
    
    /// <summary>
    /// Destruction is all done in aor.
    /// </summary>
    internal unsafe static void aoc(std.ah* self)
    {
        aor(self);
    }
    
    /// <summary>
    /// Checked index into 24-byte CAzElRange elements, with the range taken from aet. For example,
    /// index 3 gives first+72.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CAzElRange* bjp(std.ah* self, uint _Pos)
    {
        if ((_Pos >= aet(self)))
        {
            _invalid_parameter_noinfo();
        }
        ClrInterfaceCPP.CAzElRange* RetVal = (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 4) + (int)(_Pos * 24));
        return RetVal;
    }
    
    /// <summary>
    /// Size of a vector of 48-byte pairs: (last-first)/48. A null first pointer yields 0 without
    /// reading last.
    /// </summary>
    internal unsafe static uint aof(std.co* self)
    {
        int count;
        if ((*(int*)((nint)self + 4) == 0))
        {
            count = 0;
        }
        else
        {
            count = (*(int*)((nint)self + 8) - *(int*)((nint)self + 4)) / 48;
        }
        uint RetVal = (uint)count;
        return RetVal;
    }
    
    /// <summary>
    /// Checked index using aof as the bound. For example, index 1 gives first+48.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CAzElRangePair* aog(std.co* self, uint _Pos)
    {
        if ((_Pos >= aof(self)))
        {
            _invalid_parameter_noinfo();
        }
        ClrInterfaceCPP.CAzElRangePair* RetVal = (ClrInterfaceCPP.CAzElRangePair*)(*(int*)((nint)self + 4) + (int)(_Pos * 48));
        return RetVal;
    }
    
    /// <summary>
    /// Checked index into a vector whose elements are 16-byte std.ah vectors.
    /// </summary>
    internal unsafe static std.ah* bjq(std.ai* self, uint _Pos)
    {
        if ((_Pos >= aev(self)))
        {
            _invalid_parameter_noinfo();
        }
        std.ah* RetVal = (std.ah*)(*(int*)((nint)self + 4) + (int)(_Pos * 16));
        return RetVal;
    }
    
    /// <summary>
    /// Capacity, not size: the difference uses end at offset 12. For example, first=1000 and
    /// end=1072 give 3 elements of 24 bytes.
    /// </summary>
    internal unsafe static uint aol(std.ah* self)
    {
        int count;
        if ((*(int*)((nint)self + 4) == 0))
        {
            count = 0;
        }
        else
        {
            count = (*(int*)((nint)self + 12) - *(int*)((nint)self + 4)) / 24;
        }
        uint RetVal = (uint)count;
        return RetVal;
    }
    
    /// <summary>
    /// Builds a checked iterator at first. aon does the same at last, and the two bound a full
    /// traversal.
    /// </summary>
    internal unsafe static std.ck* aom(std.ah* self, std.ck* iter)
    {
        aqe(iter, (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 4)), (std._Container_base*)self);
        std.ck* RetVal = iter;
        return RetVal;
    }
    
    /// <summary>
    /// The iterator for last is allowed because aqu accepts a position equal to last.
    /// </summary>
    internal unsafe static std.ck* aon(std.ah* self, std.ck* iter)
    {
        aqe(iter, (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 8)), (std._Container_base*)self);
        std.ck* RetVal = iter;
        return RetVal;
    }
    
    /// <summary>
    /// Gives self fresh storage. All three pointers are zeroed first so they are valid on every
    /// path. A zero capacity returns false and allocates nothing. A capacity above apm calls app
    /// instead of allocating. Otherwise last starts at first and end is first + capacity*24, so
    /// capacity 4 gives end = first+96.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool aoq(std.ah* self, uint _Capacity)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
        bool RetVal;
        if ((_Capacity == 0))
        {
            RetVal = false;
        }
        else
        {
            if ((apm(self) < _Capacity))
            {
                app();
            }
            else
            {
                *(int*)((nint)self + 4) = (int)apr((std.cs*)self, _Capacity);
                *(int*)((nint)self + 8) = *(int*)((nint)self + 4);
                *(int*)((nint)self + 12) = *(int*)((nint)self + 4) + (int)_Capacity * 24;
            }
            RetVal = true;
        }
        return RetVal;
    }
    
    /// <summary>
    /// Destroys [first, last), then frees the storage with its capacity in elements. The pointers
    /// are zeroed afterwards, so a second call finds first null and skips both steps.
    /// </summary>
    internal unsafe static void aor(std.ah* self)
    {
        if ((*(int*)((nint)self + 4) != 0))
        {
            apn(self, (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 4)), (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 8)));
            apq((std.cs*)self, (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 4)), (uint)((*(int*)((nint)self + 12) - *(int*)((nint)self + 4)) / 24));
        }
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
    }
    
    /// <summary>
    /// Fill-constructs _Count copies of *_Val at _Ptr through arm and returns the address just past
    /// them, _Ptr + _Count*24.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CAzElRange* aos(std.ah* self, ClrInterfaceCPP.CAzElRange* _Ptr, uint _Count, ClrInterfaceCPP.CAzElRange* _Val)
    {
        arm(_Ptr, _Count, _Val, (std.cs*)self);
        ClrInterfaceCPP.CAzElRange* RetVal = (ClrInterfaceCPP.CAzElRange*)((nint)_Ptr + (int)(_Count * 24));
        return RetVal;
    }
    
    /// <summary>
    /// Building the allocator copies no state, because aou ignores its source.
    /// </summary>
    internal unsafe static std.cy* aot(std.cy* self, std.cs* _Al)
    {
        aou((std.cs*)self, _Al);
        return self;
    }
    
    /// <summary>
    /// The allocator holds no data, so construction only returns self.
    /// </summary>
    internal unsafe static std.cs* aou(std.cs* self)
    {
        std.cs* RetVal = self;
        return RetVal;
    }
    
    internal unsafe static std.cs* aou(std.cs* self, std.cs* other)
    {
        std.cs* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Capacity of the pair vector, using end at offset 12 and the 48-byte element size.
    /// </summary>
    internal unsafe static uint aov(std.co* self)
    {
        int count;
        if ((*(int*)((nint)self + 4) == 0))
        {
            count = 0;
        }
        else
        {
            count = (*(int*)((nint)self + 12) - *(int*)((nint)self + 4)) / 48;
        }
        uint RetVal = (uint)count;
        return RetVal;
    }
    
    /// <summary>
    /// The begin and end iterators for pairs are built through the checked aqi, in the same way as
    /// the CAzElRange iterators.
    /// </summary>
    internal unsafe static std.cl* aow(std.co* self, std.cl* iter)
    {
        aqi(iter, (ClrInterfaceCPP.CAzElRangePair*)(*(int*)((nint)self + 4)), (std._Container_base*)self);
        std.cl* RetVal = iter;
        return RetVal;
    }
    
    internal unsafe static std.cl* aox(std.co* self, std.cl* iter)
    {
        aqi(iter, (ClrInterfaceCPP.CAzElRangePair*)(*(int*)((nint)self + 8)), (std._Container_base*)self);
        std.cl* RetVal = iter;
        return RetVal;
    }
    
    /// <summary>
    /// Fill-constructs 48-byte pairs through aro and returns _Ptr + _Count*48.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CAzElRangePair* apa(std.co* self, ClrInterfaceCPP.CAzElRangePair* _Ptr, uint _Count, ClrInterfaceCPP.CAzElRangePair* _Val)
    {
        aro(_Ptr, _Count, _Val, (std.ct*)self);
        ClrInterfaceCPP.CAzElRangePair* RetVal = (ClrInterfaceCPP.CAzElRangePair*)((nint)_Ptr + (int)(_Count * 48));
        return RetVal;
    }
    
    /// <summary>
    /// Allocator copies from here to apl carry no state and just return self.
    /// </summary>
    internal unsafe static std.ct* apb(std.ct* self, std.ct* other)
    {
        std.ct* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Capacity of the vector of 16-byte std.ah elements. The &gt;&gt;4 divides the byte span by
    /// 16.
    /// </summary>
    internal unsafe static uint apc(std.ai* self)
    {
        int count;
        if ((*(int*)((nint)self + 4) == 0))
        {
            count = 0;
        }
        else
        {
            count = *(int*)((nint)self + 12) - *(int*)((nint)self + 4) >> 4;
        }
        uint RetVal = (uint)count;
        return RetVal;
    }
    
    /// <summary>
    /// Checked begin and end iterators over the std.ah elements, built through aqm.
    /// </summary>
    internal unsafe static std.cm* apd(std.ai* self, std.cm* iter)
    {
        aqm(iter, (std.ah*)(*(int*)((nint)self + 4)), (std._Container_base*)self);
        std.cm* RetVal = iter;
        return RetVal;
    }
    
    internal unsafe static std.cm* ape(std.ai* self, std.cm* iter)
    {
        aqm(iter, (std.ah*)(*(int*)((nint)self + 8)), (std._Container_base*)self);
        std.cm* RetVal = iter;
        return RetVal;
    }
    
    /// <summary>
    /// Fill-constructs inner vectors through arq and returns _Ptr + _Count*16.
    /// </summary>
    internal unsafe static std.ah* aph(std.ai* self, std.ah* _Ptr, uint _Count, std.ah* _Val)
    {
        arq(_Ptr, _Count, _Val, (std.cu*)self);
        std.ah* RetVal = (std.ah*)((nint)_Ptr + (int)(_Count * 16));
        return RetVal;
    }
    
    internal unsafe static std.cu* api(std.cu* self, std.cu* other)
    {
        std.cu* RetVal = self;
        return RetVal;
    }
    
    internal unsafe static std.cv* apj(std.cv* self, std.cv* other)
    {
        std.cv* RetVal = self;
        return RetVal;
    }
    
    internal unsafe static std.cw* apk(std.cw* self, std.cw* other)
    {
        std.cw* RetVal = self;
        return RetVal;
    }
    
    internal unsafe static std.cx* apl(std.cx* self, std.cx* other)
    {
        std.cx* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// The maximum element count comes from the allocator through aqq. aoq compares requested
    /// capacities against it.
    /// </summary>
    internal unsafe static uint apm(std.ah* self)
    {
        uint RetVal = aqq((std.cs*)self);
        return RetVal;
    }
    
    /// <summary>
    /// Destroys each element in [_First, _Last) through arr. The storage itself is not freed here.
    /// </summary>
    internal unsafe static void apn(std.ah* self, ClrInterfaceCPP.CAzElRange* _First, ClrInterfaceCPP.CAzElRange* _Last)
    {
        arr(_First, _Last, (std.cs*)self);
    }
    
    /// <summary>
    /// Frees the block with delete. The element count is not used.
    /// </summary>
    internal unsafe static void apq(std.cs* self, ClrInterfaceCPP.CAzElRange* _Ptr, uint param2)
    {
        delete((void*)_Ptr);
    }
    
    /// <summary>
    /// Allocates room for _Count CAzElRange elements through arv.
    /// </summary>
    internal unsafe static ClrInterfaceCPP.CAzElRange* apr(std.cs* self, uint _Count)
    {
        ClrInterfaceCPP.CAzElRange* RetVal = arv(_Count, 0);
        return RetVal;
    }
    
    /// <summary>
    /// The same maximum, destroy, free and allocate helpers as above, here for 48-byte pairs and,
    /// from apy on, for 16-byte inner vectors.
    /// </summary>
    internal unsafe static uint aps(std.co* self)
    {
        uint RetVal = aqr((std.ct*)self);
        return RetVal;
    }
    
    internal unsafe static void apt(std.co* self, ClrInterfaceCPP.CAzElRangePair* _First, ClrInterfaceCPP.CAzElRangePair* _Last)
    {
        arw(_First, _Last, (std.ct*)self);
    }
    
    internal unsafe static void apw(std.ct* self, ClrInterfaceCPP.CAzElRangePair* _Ptr, uint param2)
    {
        delete((void*)_Ptr);
    }
    
    internal unsafe static ClrInterfaceCPP.CAzElRangePair* apx(std.ct* self, uint _Count)
    {
        ClrInterfaceCPP.CAzElRangePair* RetVal = asa(_Count, 0);
        return RetVal;
    }
    
    internal unsafe static uint apy(std.ai* self)
    {
        uint RetVal = aqs((std.cu*)self);
        return RetVal;
    }
    
    internal unsafe static void apz(std.ai* self, std.ah* _First, std.ah* _Last)
    {
        asb(_First, _Last, (std.cu*)self);
    }
    
    internal unsafe static void aqc(std.cu* self, std.ah* _Ptr, uint param2)
    {
        delete((void*)_Ptr);
    }
    
    internal unsafe static std.ah* aqd(std.cu* self, uint _Count)
    {
        std.ah* RetVal = asf(_Count, 0);
        return RetVal;
    }
    
    /// <summary>
    /// The iterator is initialised through aqu, which checks the position against the container.
    /// </summary>
    internal unsafe static std.ck* aqe(std.ck* self, ClrInterfaceCPP.CAzElRange* _Ptr, std._Container_base* _Pvector)
    {
        aqu((std.cn*)self, _Ptr, _Pvector);
        return self;
    }
    
    /// <summary>
    /// Element distance, computed by the checked aqv.
    /// </summary>
    internal unsafe static int aqg(std.ck* self, std.cn* _Right)
    {
        int RetVal = aqv((std.cn*)self, _Right);
        return RetVal;
    }
    
    /// <summary>
    /// Inequality is the negation of the checked aqw.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool aqh(std.cn* self, std.cn* _Right)
    {
        int RetVal;
        if (!aqw(self, _Right))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Same construction, difference and inequality helpers as above, here for the pair iterators.
    /// </summary>
    internal unsafe static std.cl* aqi(std.cl* self, ClrInterfaceCPP.CAzElRangePair* _Ptr, std._Container_base* _Pvector)
    {
        aqy((std.dd*)self, _Ptr, _Pvector);
        return self;
    }
    
    internal unsafe static int aqk(std.cl* self, std.dd* _Right)
    {
        int RetVal = aqz((std.dd*)self, _Right);
        return RetVal;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool aql(std.dd* self, std.dd* _Right)
    {
        int RetVal;
        if (!ara(self, _Right))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Same helpers again, for iterators over the inner std.ah vectors.
    /// </summary>
    internal unsafe static std.cm* aqm(std.cm* self, std.ah* _Ptr, std._Container_base* _Pvector)
    {
        arc((std.de*)self, _Ptr, _Pvector);
        return self;
    }
    
    internal unsafe static int aqo(std.cm* self, std.de* _Right)
    {
        int RetVal = ard((std.de*)self, _Right);
        return RetVal;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool aqp(std.de* self, std.de* _Right)
    {
        int RetVal;
        if (!are(self, _Right))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Returns a fixed maximum count. That value times the 24-byte element size stays below 2^32,
    /// and aqr (48 bytes) and aqs (16 bytes) follow the same pattern.
    /// </summary>
    internal unsafe static uint aqq(std.cs* self)
    {
        uint maxCount;
        maxCount = 178956970;
        uint result;
        if ((0 < maxCount))
        {
            result = maxCount;
        }
        else
        {
            result = 1;
        }
        uint RetVal = result;
        return RetVal;
    }
    
    internal unsafe static uint aqr(std.ct* self)
    {
        uint maxCount;
        maxCount = 89478485;
        uint result;
        if ((0 < maxCount))
        {
            result = maxCount;
        }
        else
        {
            result = 1;
        }
        uint RetVal = result;
        return RetVal;
    }
    
    internal unsafe static uint aqs(std.cu* self)
    {
        uint maxCount;
        maxCount = 268435455;
        uint result;
        if ((0 < maxCount))
        {
            result = maxCount;
        }
        else
        {
            result = 1;
        }
        uint RetVal = result;
        return RetVal;
    }
    
    /// <summary>
    /// Moves the iterator by _Off elements through ari, which can be negative, and returns the same
    /// iterator.
    /// </summary>
    internal unsafe static std.ck* aqt(std.ck* self, int _Off)
    {
        ari((std.cn*)self, _Off);
        std.ck* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// The iterator base is initialised through arf before the check. The container must be
    /// non-null and _Ptr must lie in [first, last]; including last lets an end iterator be built.
    /// The bounds are compared as unsigned values. The container is then stored at offset 0 and the
    /// position at offset 4.
    /// </summary>
    internal unsafe static std.cn* aqu(std.cn* self, ClrInterfaceCPP.CAzElRange* _Ptr, std._Container_base* _Pvector)
    {
        arf((std.df*)self);
        if (((_Pvector == null) 
                    || (((uint)(*(int*)((nint)_Pvector + 4))) > (uint)(int)_Ptr) 
                    || !(((uint)(int)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)self = (int)_Pvector;
        *(int*)((nint)self + 4) = (int)_Ptr;
        return self;
    }
    
    /// <summary>
    /// Distance in 24-byte elements. Both iterators must share a non-null container. For example,
    /// positions 72 bytes apart give 3.
    /// </summary>
    internal unsafe static int aqv(std.cn* self, std.cn* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal = (*(int*)((nint)self + 4) - *(int*)((nint)_Right + 4)) / 24;
        return RetVal;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool aqw(std.cn* self, std.cn* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal;
        if ((*(int*)((nint)self + 4) == *(int*)((nint)_Right + 4)))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Advances a pair iterator by _Off elements through arj.
    /// </summary>
    internal unsafe static std.cl* aqx(std.cl* self, int _Off)
    {
        arj((std.dd*)self, _Off);
        std.cl* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Same bounds rule as aqu, applied to the pair vector.
    /// </summary>
    internal unsafe static std.dd* aqy(std.dd* self, ClrInterfaceCPP.CAzElRangePair* _Ptr, std._Container_base* _Pvector)
    {
        arg((std.dg*)self);
        if (((_Pvector == null) 
                    || (((uint)(*(int*)((nint)_Pvector + 4))) > (uint)(int)_Ptr) 
                    || !(((uint)(int)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)self = (int)_Pvector;
        *(int*)((nint)self + 4) = (int)_Ptr;
        return self;
    }
    
    /// <summary>
    /// Distance in 48-byte pairs. For example, positions 96 bytes apart give 2.
    /// </summary>
    internal unsafe static int aqz(std.dd* self, std.dd* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal = (*(int*)((nint)self + 4) - *(int*)((nint)_Right + 4)) / 48;
        return RetVal;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool ara(std.dd* self, std.dd* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal;
        if ((*(int*)((nint)self + 4) == *(int*)((nint)_Right + 4)))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Advances an iterator over inner vectors through ark.
    /// </summary>
    internal unsafe static std.cm* arb(std.cm* self, int _Off)
    {
        ark((std.de*)self, _Off);
        std.cm* RetVal = self;
        return RetVal;
    }
    
    /// <summary>
    /// Same bounds rule, for iterators over the std.ah elements.
    /// </summary>
    internal unsafe static std.de* arc(std.de* self, std.ah* _Ptr, std._Container_base* _Pvector)
    {
        arh((std.dh*)self);
        if (((_Pvector == null) 
                    || (((uint)(*(int*)((nint)_Pvector + 4))) > (uint)(int)_Ptr) 
                    || !(((uint)(int)_Ptr <= (uint)(*(int*)((nint)_Pvector + 8))))))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)self = (int)_Pvector;
        *(int*)((nint)self + 4) = (int)_Ptr;
        return self;
    }
    
    /// <summary>
    /// The &gt;&gt;4 turns a byte difference into a count of 16-byte elements. The shift is
    /// arithmetic, so a negative difference stays negative.
    /// </summary>
    internal unsafe static int ard(std.de* self, std.de* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal = *(int*)((nint)self + 4) - *(int*)((nint)_Right + 4) >> 4;
        return RetVal;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal unsafe static bool are(std.de* self, std.de* _Right)
    {
        if (((*(int*)self == 0) 
                    || (*(int*)self != *(int*)_Right)))
        {
            _invalid_parameter_noinfo();
        }
        int RetVal;
        if ((*(int*)((nint)self + 4) == *(int*)((nint)_Right + 4)))
        {
            RetVal = 1;
        }
        else
        {
            RetVal = 0;
        }
        bool RetVal2 = (RetVal != 0);
        return RetVal2;
    }
    
    /// <summary>
    /// Each iterator kind is first initialised as a plain iterator base through akq, before any
    /// position is stored.
    /// </summary>
    internal unsafe static std.df* arf(std.df* self)
    {
        akq((std._Iterator_base*)self);
        return self;
    }
    
    internal unsafe static std.dg* arg(std.dg* self)
    {
        akq((std._Iterator_base*)self);
        return self;
    }
    
    internal unsafe static std.dh* arh(std.dh* self)
    {
        akq((std._Iterator_base*)self);
        return self;
    }
    
    /// <summary>
    /// Overload of aom that builds a std.cn iterator at first, again through the bounds check in
    /// aqu.
    /// </summary>
    internal unsafe static std.cn* aom(std.ah* self, std.cn* iter)
    {
        aqu(iter, (ClrInterfaceCPP.CAzElRange*)(*(int*)((nint)self + 4)), (std._Container_base*)self);
        std.cn* RetVal = iter;
        return RetVal;
    }
}
