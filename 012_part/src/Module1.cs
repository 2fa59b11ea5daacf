internal partial class Module1
{
        /// <summary>
        /// True once __native_dllmain_reason holds any value other than uint.MaxValue (4294967295),
        /// which the other checks here treat as "not set".
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwd() { return (byte)((__native_dllmain_reason != 4294967295U)?1:0) != 0; }
        /// <summary>
        /// True only while __native_dllmain_reason is exactly 1; cwf is the matching test for 0,
        /// and cwh treats only these two values as the expected reasons.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwe() { return (byte)((__native_dllmain_reason == 1U) ?1:0) != 0; }
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwf() { return (byte)((__native_dllmain_reason == 0U) ?1:0) != 0; }
        /// <summary>
        /// Same "is it set" test as cwd, but for __native_vcclrit_reason instead of
        /// __native_dllmain_reason.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwg() { return (byte)((__native_vcclrit_reason != 4294967295U)?1:0) != 0; }
        /// <summary>
        /// True if any of three things holds: the DllMain reason was never set, the vcclrit reason
        /// was set, or the DllMain reason is set to something other than 0 or 1. For example, a
        /// DllMain reason of 1 with no vcclrit reason gives false.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwh() { return __native_dllmain_reason == 4294967295U || __native_vcclrit_reason != 4294967295U || (__native_dllmain_reason != 1U && __native_dllmain_reason != 0U); }
        /// <summary>
        /// Returns 0 whatever cookie holds. The KeepAlive call only boxes a constant and changes no
        /// state.
        /// </summary>
        internal static unsafe int cwi(void* cookie)
        {
            global::System.GC.KeepAlive(2147483647);
            return 0;
        }
        /// <summary>
        /// Combines two cases. Either cwj holds while ol is clear, or cwk holds while oo is clear
        /// and __native_startup_state still has its default value. cxd clears ol and oo and can
        /// reset that state, so it affects what this returns later.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwl() { return (cwj() && !ol) || (cwk() && !oo && __native_startup_state == default(__enative_startup_state)); }
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cwm() { return om; }
        /// <summary>
        /// Clearing od makes cxf skip all of its work, because cxf checks od != 0 before doing
        /// anything.
        /// </summary>
        internal static void cwo()
        {
            od = 0;
        }
        /// <summary>
        /// Resets nt so that the next cxf call can win its Interlocked.Exchange again and run the
        /// exit path one more time.
        /// </summary>
        internal static void cwp()
        {
            nt = 0;
        }
        internal static void cwq()
        {
            ny = false;
        }
        internal static void cwr()
        {
            og = default(e.Progress.State);
        }
        internal static void cws()
        {
            ob = default(e.Progress.State);
        }
        internal static void cwt()
        {
            oj = default(e.Progress.State);
        }
        internal static void cwu()
        {
            nw = default(e.Progress.State);
        }
        /// <summary>
        /// Puts the failure text into a's GCHandle before calling cwn, so cxn can later report this
        /// stage if cwn throws. cxa writes the same handle, so only the message stored last
        /// survives.
        /// </summary>
        internal static unsafe void cww(e.LanguageSupport* a)
        {
            cxm((h*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
            cwn();
        }
        /// <summary>
        /// Stores this stage's failure text, then registers cxf through hlk. If hlk throws, the
        /// text left in the handle names the registration step.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void cxa(e.LanguageSupport* a)
        {
            cxm((h*)a, "The C++ module failed to load during registration for the unload events.\n");
            hlk(new global::System.EventHandler(cxf));
        }
        internal static void cxc()
        {
            _app_exit_callback();
        }
        /// <summary>
        /// Runs _exit_callback and clears ol. The CRT is torn down with _cexit only when oy is set;
        /// then the startup state returns to its default and oy is cleared, so a second call cannot
        /// run _cexit twice. It clears oo last and always returns 0.
        /// </summary>
        internal static unsafe int cxd(void* cookie)
        {
            _exit_callback();
            ol = false;
            if (oy)
            {
                _cexit();
                __native_startup_state = default(__enative_startup_state);
                oy = false;
            }
            oo = false;
            return 0;
        }
        /// <summary>
        /// Handles the unload event. It does nothing unless od is nonzero, and the
        /// Interlocked.Exchange on nt lets only the first caller that finds nt at 0 through. That
        /// caller decrements op and runs _app_exit_callback. cxe runs only when the decrement
        /// brought op to zero, so the last user does the final teardown.
        /// </summary>
        [global::System.Runtime.ConstrainedExecution.PrePrepareMethod]
        [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
        internal static void cxf(object source, global::System.EventArgs arguments)
        {
            if ((od != 0) && (global::System.Threading.Interlocked.Exchange(ref nt, 1) == 0))
            {
                bool flag;
                // The decrement result is taken before the callback runs, so the callback cannot
                // change who counts as the last user.
                flag = global::System.Threading.Interlocked.Decrement(ref op) == 0;
                _app_exit_callback();
                if (flag)
                {
                    cxe();
                }
            }
        }
        /// <summary>
        /// Cleanup when loading fails: it undoes the op increment made in cxh and runs cxc, then
        /// cxe if op reached zero. Any exception thrown during this cleanup is passed to hlj
        /// together with the original innerException, so neither exception is dropped.
        /// </summary>
        [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void cxg(e.LanguageSupport* a, global::System.Exception innerException)
        {
            try
            {
                bool flag;
                flag = global::System.Threading.Interlocked.Decrement(ref op) == 0;
                cxc();
                if (flag)
                {
                    cxe();
                }
            }
            catch (global::System.Exception exception)
            {
                hlj(innerException, exception);
            }
        }
        /// <summary>
        /// Drives loading. It stores a generic failure text, increments op, then calls cxb. The
        /// flag shows whether the increment happened, so the catch path only undoes an increment
        /// that was made.
        /// </summary>
        [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void cxh(e.LanguageSupport* a)
        {
            bool flag = false;
            global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                cxm((h*)a, "The C++ module failed to load.\n");
                // The empty try with work in finally uses the constrained-region pattern. A thread
                // abort cannot land between incrementing op and setting flag, so the two always
                // agree.
                global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    global::System.Threading.Interlocked.Increment(ref op);
                    flag = true;
                }
                cxb(a);
            }
            catch (global::System.Exception exception)
            {
                // When flag is false the increment never happened, so skipping cxg keeps op from
                // being decremented below its true count.
                if (flag)
                {
                    cxg(a, exception);
                }
                // cxn reads whatever text was stored in a's handle last, either this method's
                // generic text or a later stage's text from cww or cxa, and hlh receives it with
                // the exception.
                hlh(cxn((h*)a), exception);
            }
        }
        /// <summary>
        /// Must run before cxm or cxn on the same object, because those read the handle value that
        /// cxk writes into the first four bytes of a.
        /// </summary>
        internal static unsafe e.LanguageSupport* cxi(e.LanguageSupport* a)
        {
            cxk((h*)a);
            return a;
        }
        /// <summary>
        /// Frees the handle made by cxi. After this, cxm and cxn on a would read the zero slot, so
        /// it has to come last.
        /// </summary>
        internal static unsafe void cxj(e.LanguageSupport* a)
        {
            cxl((h*)a);
        }
        /// <summary>
        /// Allocates a GCHandle with no target and stores its IntPtr, narrowed to int, in the first
        /// four bytes of a. Later, cxm sets the handle's target and cxn reads it back.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe h* cxk(h* a)
        {
            global::System.IntPtr local;
            local = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(null);
            *(int*)a = (int)local.ToPointer();
            return a;
        }
        /// <summary>
        /// Turns the stored int back into a GCHandle and frees it. It then zeroes the slot so the
        /// object no longer carries a handle value.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void cxl(h* a)
        {
            global::System.IntPtr local;
            global::System.Runtime.InteropServices.GCHandle local1;
            local = new global::System.IntPtr(*(int*)a);
            local1 = (global::System.Runtime.InteropServices.GCHandle)local;
            local1.Free();
            *(int*)a = 0;
        }
        /// <summary>
        /// Replaces the handle's target with t and returns a, so callers can chain the call. Each
        /// call overwrites the previous text.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe h* cxm(h* a, string t)
        {
            global::System.IntPtr local;
            global::System.Runtime.InteropServices.GCHandle local1;
            local = new global::System.IntPtr(*(int*)a);
            local1 = (global::System.Runtime.InteropServices.GCHandle)local;
            local1.Target = t;
            return a;
        }
        /// <summary>
        /// Returns the handle's current target as a string. This is the text set by the most recent
        /// cxm call on the same object.
        /// </summary>
        internal static unsafe string cxn(h* a)
        {
            global::System.IntPtr local;
            global::System.Runtime.InteropServices.GCHandle local1;
            local = new global::System.IntPtr(*(int*)a);
            local1 = (global::System.Runtime.InteropServices.GCHandle)local;
            return (string)local1.Target;
        }
        /// <summary>
        /// Converts a nonzero pf back into a GCHandle and returns it boxed. It returns null when pf
        /// is zero.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe global::System.ValueType cxp()
        {
            if (pf != null)
            {
                global::System.IntPtr local;
                local = new global::System.IntPtr(pf);
                return (global::System.ValueType)global::System.Runtime.InteropServices.GCHandle.FromIntPtr(local);
            }
            return null;
        }
        /// <summary>
        /// Clears pf before handing value to cxr.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void cxq(object value)
        {
            pf = 0;
            cxr(value);
        }
        /// <summary>
        /// True when cxs returns an object; cxv, cxz and cya all use this test.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cxu() { return (byte)((cxs() != null)?1:0) != 0; }
        /// <summary>
        /// Reference-counts a shared lock object. Only the first user, when cxs has no object yet,
        /// creates one through cxr and starts pg from 0. Every call then increments pg. Two calls
        /// from an empty state leave pg at 2 with one object.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void cxv()
        {
            if (!cxu())
            {
                object value;
                value = new object();
                pf = 0;
                cxr(value);
                pg = 0;
            }
            pg = pg + 1;
        }
        /// <summary>
        /// Undoes one cxv. When pg drops to 0, cxt runs, so each cxv needs exactly one matching cxw
        /// or cyc.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static void cxw()
        {
            pg = pg - 1;
            if (pg == 0)
            {
                cxt();
            }
        }
        /// <summary>
        /// Enters the monitor of the object from cxs. It assumes cxv already created that object,
        /// since Monitor.Enter throws on null.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static void cxx()
        {
            global::System.Threading.Monitor.Enter(cxs());
        }
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static void cxy()
        {
            global::System.Threading.Monitor.Exit(cxs());
        }
        /// <summary>
        /// Safe form of cxx: it enters the monitor only if the lock object exists and returns
        /// whether it did. The caller should call cya only when this returned true.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cxz()
        {
            bool r;
            r = false;
            if (cxu())
            {
                global::System.Threading.Monitor.Enter(cxs());
                r = true;
            }
            return r;
        }
        /// <summary>
        /// Counterpart of cxz. It exits the monitor only when the lock object exists and reports
        /// whether it did.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cya()
        {
            bool r;
            r = false;
            if (cxu())
            {
                global::System.Threading.Monitor.Exit(cxs());
                r = true;
            }
            return r;
        }
        /// <summary>
        /// Registers one more user with cxv, then reports whether the lock object now exists. The
        /// two atexit setup methods below check this before they allocate.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool cyb()
        {
            cxv();
            return cxu();
        }
        /// <summary>
        /// Same release step as cxw: when pg reaches 0, cxt runs.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static void cyc()
        {
            pg = pg - 1;
            if (pg == 0)
            {
                cxt();
            }
        }
        /// <summary>
        /// Runs only when cyb succeeds. It allocates a 128-byte unmanaged block, stores its encoded
        /// address in pd and copies it to pe, and sets pc to 32. Since 128 / 32 = 4, that is four
        /// bytes per entry. It returns 1 on success and 0 otherwise.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe int _initatexit_m()
        {
            int result;
            bool r;
            global::System.IntPtr local;
            result = 0;
            r = true;
            if (cyb() == r)
            {
                local = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
                pd = (delegate *<void>*)_encode_pointer(local.ToPointer());
                pe = pd;
                pc = 32;
                result = 1;
            }
            return result;
        }
        /// <summary>
        /// Same allocation as _initatexit_m, except the begin and end pointers start equal, giving
        /// an empty list of capacity 32. Unlike _initatexit_m, it returns 1 even when cyb fails.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe int _initatexit_app_domain()
        {
            bool r;
            global::System.IntPtr local;
            r = true;
            if (cyb() == r)
            {
                local = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
                __onexitbegin_app_domain = (delegate *<void>*)_encode_pointer(local.ToPointer());
                __onexitend_app_domain = __onexitbegin_app_domain;
                __exit_list_size_app_domain = 32;
            }
            return 1;
        }
        /// <summary>
        /// Gets the module that contains e.ThisModule; cye resolves method tokens against it.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static global::System.ModuleHandle cyd()
        {
            return typeof(global::e.ThisModule).Module.ModuleHandle;
        }
        /// <summary>
        /// Treats the incoming pointer value as a metadata method token. It resolves the token in
        /// this module, then returns the native entry point that GetFunctionPointer gives for it.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThrough]
        internal static unsafe delegate *<void*> cye(delegate *<void*> methodToken)
        {
            global::System.IntPtr local;
            global::System.RuntimeMethodHandle local1;
            global::System.ModuleHandle local2;
            local2 = cyd();
            local1 = local2.ResolveMethodHandle((int)methodToken);
            local = local1.GetFunctionPointer();
            return (delegate *<void*>)local.ToPointer();
        }
        /// <summary>
        /// Reads the message member stored 12 bytes into the exception object and passes it to hlo.
        /// cyn does the same for runtime_error.
        /// </summary>
        internal static unsafe sbyte* cyi(global::std.logic_error* a)
        {
            std.cq* message;
            message = (std.cq*)((nint)a + 12);
            return hlo(message);
        }
        internal static unsafe sbyte* cyn(global::std.runtime_error* a)
        {
            std.cq* message;
            message = (std.cq*)((nint)a + 12);
            return hlo(message);
        }
        /// <summary>
        /// Widens to double for Math.Abs and narrows back. fabsf, sqrtf, abs and sqrt all work this
        /// way, and sqrt of a negative input gives NaN.
        /// </summary>
        internal static float fabsf(float _X)
        {
            return (float)global::System.Math.Abs((double)_X);
        }
        internal static float sqrtf(float _X)
        {
            return (float)global::System.Math.Sqrt((double)_X);
        }
        internal static float abs(float _X)
        {
            return (float)global::System.Math.Abs((double)_X);
        }
        internal static float sqrt(float _X)
        {
            return (float)global::System.Math.Sqrt((double)_X);
        }
        /// <summary>
        /// Negates only values below zero, so -0.0 comes back as -0.0 and NaN comes back unchanged.
        /// </summary>
        internal static double iwos_Fabs(double a)
        {
            double result;
            result = ((a < 0.0)?(-a):(a));
            return result;
        }
        /// <summary>
        /// Copies only the four-byte value at offset 4 from b into a; other fields are left alone.
        /// </summary>
        internal static unsafe IwObject* cyx(IwObject* a, IwObject* b)
        {
            *(int*)((nint)a + 4) = *(int*)((nint)b + 4);
            return a;
        }
        /// <summary>
        /// Asks hxc for the object's size and passes the pointer with that size to iwos_Free. The
        /// context argument is ignored. ime does exactly the same.
        /// </summary>
        internal static unsafe void cza(void* ptr, IwContext* __unnamed001)
        {
            nint size;
            size = hxc((IwObject*)ptr);
            iwos_Free(ptr, size);
        }
        internal static unsafe void ime(void* ptr, IwContext* __unnamed001)
        {
            nint size;
            size = hxc((IwObject*)ptr);
            iwos_Free(ptr, size);
        }
        /// <summary>
        /// Stores the context pointer at offset 4, where czd reads it back. czc is identical.
        /// </summary>
        internal static unsafe void czb(IwObject* a, IwContext* cpContext)
        {
            *(int*)((nint)a + 4) = (int)cpContext;
        }
        internal static unsafe void czc(IwObject* a, IwContext* cpContext)
        {
            *(int*)((nint)a + 4) = (int)cpContext;
        }
        internal static unsafe IwContext* czd(IwObject* a)
        {
            return (IwContext*)*(int*)((nint)a + 4);
        }
        internal static unsafe void cze(IwObject* a)
        {
        }
        internal static unsafe void czf(IwObject* a, IwNotifyOperation eNotifyOperation, void* pData1, void* pData2)
        {
        }
        /// <summary>
        /// Always returns 11001; czh compares a requested value against that same constant.
        /// </summary>
        internal static unsafe int czg(IwObject* a)
        {
            return 11001;
        }
        /// <summary>
        /// Returns 1 only for 11001, the value czg reports, and 0 for any other ty.
        /// </summary>
        internal static unsafe int czh(IwObject* a, int ty)
        {
            return (ty == 11001)?1:0;
        }
        /// <summary>
        /// The IwContext getters and setters here each work on a fixed byte offset. 120 is the
        /// memory pool, 128 the callback, 132 the global cache, 136 the user data, and 112 and 116
        /// are two counters.
        /// </summary>
        internal static unsafe IwMemPool* czi(IwContext* a)
        {
            return (IwMemPool*)*(int*)((nint)a + 120);
        }
        internal static unsafe IwObject* czj(IwContext* a)
        {
            return (IwObject*)*(int*)((nint)a + 128);
        }
        internal static unsafe void czk(IwContext* a, IwObject* pCallback)
        {
            *(int*)((nint)a + 128) = (int)pCallback;
        }
        internal static unsafe IwObject* czl(IwContext* a)
        {
            return (IwObject*)*(int*)((nint)a + 132);
        }
        internal static unsafe void czm(IwContext* a, IwObject* pGlobalCache)
        {
            *(int*)((nint)a + 132) = (int)pGlobalCache;
        }
        internal static unsafe void* czn(IwContext* a)
        {
            return (void*)*(int*)((nint)a + 136);
        }
        internal static unsafe void czo(IwContext* a, void* pGlobalUserData)
        {
            *(int*)((nint)a + 136) = (int)pGlobalUserData;
        }
        internal static unsafe uint czp(IwContext* a)
        {
            return (uint)(*(int*)((nint)a + 112));
        }
        internal static unsafe void czq(IwContext* a, uint lMark)
        {
            *(int*)((nint)a + 112) = (int)lMark;
        }
        /// <summary>
        /// Adds one to the counter at offset 112 without bounds checks. czp reads it and czq
        /// overwrites it.
        /// </summary>
        internal static unsafe void czr(IwContext* a)
        {
            (*(int*)((nint)a + 112))++;
        }
        internal static unsafe uint czs(IwContext* a)
        {
            return (uint)(*(int*)((nint)a + 116));
        }
        internal static unsafe void czt(IwContext* a, uint lMark)
        {
            *(int*)((nint)a + 116) = (int)lMark;
        }
        /// <summary>
        /// Adds one to the counter at offset 116 that czs reads and czt sets.
        /// </summary>
        internal static unsafe void czu(IwContext* a)
        {
            (*(int*)((nint)a + 116))++;
        }
        /// <summary>
        /// Writes the flag to offset 4 of the context, the first slot czx copies.
        /// </summary>
        internal static unsafe void czv(IwContext* a, int bDoingBoolean)
        {
            *(int*)((nint)a + 4) = bDoingBoolean;
        }
        /// <summary>
        /// Copies 35 four-byte values, from offsets 4 through 140, from b to a. Offset 0 is not
        /// copied, so a keeps its own first four bytes.
        /// </summary>
        internal static unsafe IwContext* czx(IwContext* a, IwContext* b)
        {
            *(int*)((nint)a + 4) = *(int*)((nint)b + 4);
            *(int*)((nint)a + 8) = *(int*)((nint)b + 8);
            *(int*)((nint)a + 12) = *(int*)((nint)b + 12);
            *(int*)((nint)a + 16) = *(int*)((nint)b + 16);
            *(int*)((nint)a + 20) = *(int*)((nint)b + 20);
            *(int*)((nint)a + 24) = *(int*)((nint)b + 24);
            *(int*)((nint)a + 28) = *(int*)((nint)b + 28);
            *(int*)((nint)a + 32) = *(int*)((nint)b + 32);
            *(int*)((nint)a + 36) = *(int*)((nint)b + 36);
            *(int*)((nint)a + 40) = *(int*)((nint)b + 40);
            *(int*)((nint)a + 44) = *(int*)((nint)b + 44);
            *(int*)((nint)a + 48) = *(int*)((nint)b + 48);
            *(int*)((nint)a + 52) = *(int*)((nint)b + 52);
            *(int*)((nint)a + 56) = *(int*)((nint)b + 56);
            *(int*)((nint)a + 60) = *(int*)((nint)b + 60);
            *(int*)((nint)a + 64) = *(int*)((nint)b + 64);
            *(int*)((nint)a + 68) = *(int*)((nint)b + 68);
            *(int*)((nint)a + 72) = *(int*)((nint)b + 72);
            *(int*)((nint)a + 76) = *(int*)((nint)b + 76);
            *(int*)((nint)a + 80) = *(int*)((nint)b + 80);
            *(int*)((nint)a + 84) = *(int*)((nint)b + 84);
            *(int*)((nint)a + 88) = *(int*)((nint)b + 88);
            *(int*)((nint)a + 92) = *(int*)((nint)b + 92);
            *(int*)((nint)a + 96) = *(int*)((nint)b + 96);
            *(int*)((nint)a + 100) = *(int*)((nint)b + 100);
            *(int*)((nint)a + 104) = *(int*)((nint)b + 104);
            *(int*)((nint)a + 108) = *(int*)((nint)b + 108);
            *(int*)((nint)a + 112) = *(int*)((nint)b + 112);
            *(int*)((nint)a + 116) = *(int*)((nint)b + 116);
            *(int*)((nint)a + 120) = *(int*)((nint)b + 120);
            *(int*)((nint)a + 124) = *(int*)((nint)b + 124);
            *(int*)((nint)a + 128) = *(int*)((nint)b + 128);
            *(int*)((nint)a + 132) = *(int*)((nint)b + 132);
            *(int*)((nint)a + 136) = *(int*)((nint)b + 136);
            *(int*)((nint)a + 140) = *(int*)((nint)b + 140);
            return a;
        }
        /// <summary>
        /// Calls czw on the context with the values 1000, 200, 200 and 200.
        /// </summary>
        internal static unsafe void czy(IwContext* a)
        {
            czw(a, 1000, 200, 200, 200);
        }
        /// <summary>
        /// Always runs hpi. hpn runs only when bit 0 of b is set, so b = 1 or 3 runs both and b = 0
        /// or 2 runs only hpi. It returns a either way.
        /// </summary>
        internal static unsafe void* czz(IwContext* a, uint b)
        {
            hpi(a);
            if ((b & 1) != 0)
            {
                hpn(a);
            }
            return a;
        }
        /// <summary>
        /// Stores the context in the lock's first four bytes before calling hpj. dac reads that
        /// stored pointer back, so it must be called on the same lock object to pair with this
        /// call.
        /// </summary>
        internal static unsafe IwContextLock* dab(IwContextLock* a, IwContext* rContext)
        {
            *(int*)a = (int)rContext;
            hpj(rContext);
            return a;
        }
        internal static unsafe void dac(IwContextLock* a)
        {
            hpk((IwContext*)*(int*)a);
        }
        /// <summary>
        /// Same pattern as dab, pairing hpl here with hpm in dae through the stored context
        /// pointer.
        /// </summary>
        internal static unsafe IwContextMultiThread* dad(IwContextMultiThread* a, IwContext* rContext)
        {
            *(int*)a = (int)rContext;
            hpl(rContext);
            return a;
        }
        internal static unsafe void dae(IwContextMultiThread* a)
        {
            hpm((IwContext*)*(int*)a);
        }
        internal static unsafe IwVector2d* daf(IwVector2d* a)
        {
            return a;
        }
        internal static unsafe void dag(IwVector2d* a)
        {
        }
        internal static unsafe IwVector2d* daf(IwVector2d* a, double dX, double dY)
        {
            *(double*)a = dX;
            *(double*)((nint)a + 8) = dY;
            return a;
        }
        internal static unsafe IwVector2d* daf(IwVector2d* a, double* pVec)
        {
            *(double*)a = *(double*)pVec;
            *(double*)((nint)a + 8) = *(double*)((nint)pVec + 8);
            return a;
        }
        /// <summary>
        /// Squared length: x at offset 0, y at offset 8. For (3,4) it gives 25, and no square root
        /// is taken.
        /// </summary>
        internal static unsafe double dah(IwVector2d* a)
        {
            return (*(double*)((nint)a + 8)) * (*(double*)((nint)a + 8)) + (*(double*)a) * (*(double*)a);
        }
        /// <summary>
        /// Dot product of two 2D vectors; for (1,2) and (3,4) it gives 11.
        /// </summary>
        internal static unsafe double daj(IwVector2d* a, IwVector2d* crOther)
        {
            return (*(double*)((nint)crOther + 8)) * (*(double*)((nint)a + 8)) + (*(double*)crOther) * (*(double*)a);
        }
        /// <summary>
        /// Writes a - b into d and returns d. d may be the same memory as a or b, because each
        /// component is read before it is written.
        /// </summary>
        internal static unsafe IwVector2d* dal(IwVector2d* d, IwVector2d* a, IwVector2d* b)
        {
            *(double*)d = *(double*)a - *(double*)b;
            *(double*)((nint)d + 8) = (*(double*)((nint)a + 8)) - (*(double*)((nint)b + 8));
            return d;
        }
        /// <summary>
        /// Largest absolute component. For (3,-4) it returns 4.
        /// </summary>
        internal static unsafe double das(IwVector2d* a)
        {
            double r;
            r = iwos_Fabs(*(double*)a);
            if (iwos_Fabs(*(double*)((nint)a + 8)) > r)
            {
                r = iwos_Fabs(*(double*)((nint)a + 8));
            }
            return r;
        }
        internal static unsafe void dat(IwVector2d* a, double dX, double dY)
        {
            *(double*)a = dX;
            *(double*)((nint)a + 8) = dY;
        }
        /// <summary>
        /// Swaps x and y in place through a temporary, so (1,2) becomes (2,1).
        /// </summary>
        internal static unsafe void dau(IwVector2d* a)
        {
            double c;
            c = *(double*)a;
            *(double*)a = *(double*)((nint)a + 8);
            *(double*)((nint)a + 8) = c;
        }
        /// <summary>
        /// Component-wise product written into b: (2,3) and (4,5) give (8,15).
        /// </summary>
        internal static unsafe IwVector2d* dav(IwVector2d* a, IwVector2d* b, IwVector2d* crOther)
        {
            *(double*)b = (*(double*)crOther) * (*(double*)a);
            *(double*)((nint)b + 8) = (*(double*)((nint)crOther + 8)) * (*(double*)((nint)a + 8));
            return b;
        }
        internal static unsafe IwVector3d* dax(IwVector3d* a)
        {
            return a;
        }
        internal static unsafe void day(IwVector3d* a)
        {
        }
        internal static unsafe IwVector3d* dax(IwVector3d* a, double dX, double dY, double dZ)
        {
            *(double*)a = dX;
            *(double*)((nint)a + 8) = dY;
            *(double*)((nint)a + 16) = dZ;
            return a;
        }
        internal static unsafe IwVector3d* dax(IwVector3d* a, double* pVec)
        {
            *(double*)a = *(double*)pVec;
            *(double*)((nint)a + 8) = *(double*)((nint)pVec + 8);
            *(double*)((nint)a + 16) = *(double*)((nint)pVec + 16);
            return a;
        }
        [global::System.Runtime.CompilerServices.SpecialName]
        internal static unsafe IwVector3d* dax(IwVector3d* a, IwVector3d* crVector)
        {
            *(double*)a = *(double*)crVector;
            *(double*)((nint)a + 8) = *(double*)((nint)crVector + 8);
            *(double*)((nint)a + 16) = *(double*)((nint)crVector + 16);
            return a;
        }
        /// <summary>
        /// Copies x and y from the 2D vector and sets z to 0.0.
        /// </summary>
        internal static unsafe IwVector3d* dax(IwVector3d* a, IwVector2d* cr2DVector)
        {
            *(double*)a = *(double*)cr2DVector;
            *(double*)((nint)a + 8) = *(double*)((nint)cr2DVector + 8);
            *(double*)((nint)a + 16) = 0.0;
            return a;
        }
        /// <summary>
        /// Returns 1 when the squared length is below 1e-24, which means the length is below 1e-12.
        /// It returns 0 otherwise. For example, (1e-13,0,0) gives 1e-26, so the result is 1.
        /// </summary>
        internal static unsafe int daz(IwVector3d* a)
        {
            int r;
            r = 0;
            if ((*(double*)a) * (*(double*)a) + (*(double*)((nint)a + 8)) * (*(double*)((nint)a + 8)) + (*(double*)((nint)a + 16)) * (*(double*)((nint)a + 16)) < 1E-24)
            {
                r = 1;
            }
            return r;
        }
        /// <summary>
        /// Squared length of the 3D vector; for (1,2,2) it gives 9.
        /// </summary>
        internal static unsafe double dba(IwVector3d* a)
        {
            return (*(double*)((nint)a + 8)) * (*(double*)((nint)a + 8)) + (*(double*)a) * (*(double*)a) + (*(double*)((nint)a + 16)) * (*(double*)((nint)a + 16));
        }
        /// <summary>
        /// 3D dot product: (1,2,3) and (4,5,6) give 32.
        /// </summary>
        internal static unsafe double dbc(IwVector3d* a, IwVector3d* crOther)
        {
            return (*(double*)((nint)crOther + 8)) * (*(double*)((nint)a + 8)) + (*(double*)crOther) * (*(double*)a) + (*(double*)((nint)crOther + 16)) * (*(double*)((nint)a + 16));
        }
        /// <summary>
        /// Returns 0 for any inputs.
        /// </summary>
        internal static unsafe int dbd(IwVector3d* a, IwVector3d* b)
        {
            return 0;
        }
        /// <summary>
        /// Two-pointer overload: writes the negation of v into a, giving (-x,-y,-z).
        /// </summary>
        internal static unsafe IwVector3d* dal(IwVector3d* a, IwVector3d* v)
        {
            *(double*)a = -*(double*)v;
            *(double*)((nint)a + 8) = -*(double*)((nint)v + 8);
            *(double*)((nint)a + 16) = -*(double*)((nint)v + 16);
            return a;
        }
        internal static unsafe IwVector3d* dbf(IwVector3d* d, IwVector3d* a, IwVector3d* b)
        {
            *(double*)d = *(double*)a + *(double*)b;
            *(double*)((nint)d + 8) = *(double*)((nint)a + 8) + *(double*)((nint)b + 8);
            *(double*)((nint)d + 16) = *(double*)((nint)a + 16) + *(double*)((nint)b + 16);
            return d;
        }
        /// <summary>
        /// Three-pointer overload: d = a - b, component by component.
        /// </summary>
        internal static unsafe IwVector3d* dal(IwVector3d* d, IwVector3d* a, IwVector3d* b)
        {
            *(double*)d = *(double*)a - *(double*)b;
            *(double*)((nint)d + 8) = (*(double*)((nint)a + 8)) - (*(double*)((nint)b + 8));
            *(double*)((nint)d + 16) = (*(double*)((nint)a + 16)) - (*(double*)((nint)b + 16));
            return d;
        }
        internal static unsafe IwVector3d* dbg(IwVector3d* b, IwVector3d* a, double d)
        {
            *(double*)b = (*(double*)a) * d;
            *(double*)((nint)b + 8) = (*(double*)((nint)a + 8)) * d;
            *(double*)((nint)b + 16) = (*(double*)((nint)a + 16)) * d;
            return b;
        }
        internal static unsafe IwVector3d* dbg(IwVector3d* b, double d, IwVector3d* a)
        {
            *(double*)b = (*(double*)a) * d;
            *(double*)((nint)b + 8) = (*(double*)((nint)a + 8)) * d;
            *(double*)((nint)b + 16) = (*(double*)((nint)a + 16)) * d;
            return b;
        }
        /// <summary>
        /// Three-vector overload: cross product d = a × b. For a = (1,0,0) and b = (0,1,0), the z
        /// line gives 1*1 - 0*0 = 1, so d = (0,0,1). d must not share memory with a or b, because
        /// d.x is written before d.y and d.z read a and b again.
        /// </summary>
        internal static unsafe IwVector3d* dbg(IwVector3d* d, IwVector3d* a, IwVector3d* b)
        {
            *(double*)d = (*(double*)((nint)b + 16)) * (*(double*)((nint)a + 8)) - (*(double*)((nint)b + 8)) * (*(double*)((nint)a + 16));
            *(double*)((nint)d + 8) = (*(double*)b) * (*(double*)((nint)a + 16)) - (*(double*)((nint)b + 16)) * (*(double*)a);
            *(double*)((nint)d + 16) = (*(double*)((nint)b + 8)) * (*(double*)a) - (*(double*)b) * (*(double*)((nint)a + 8));
            return d;
        }
        /// <summary>
        /// Divides each component by d. No zero check is made, so d = 0 gives infinities or NaN in
        /// the usual floating-point way.
        /// </summary>
        internal static unsafe IwVector3d* dam(IwVector3d* b, IwVector3d* a, double d)
        {
            *(double*)b = (*(double*)a) / d;
            *(double*)((nint)b + 8) = (*(double*)((nint)a + 8)) / d;
            *(double*)((nint)b + 16) = (*(double*)((nint)a + 16)) / d;
            return b;
        }
        /// <summary>
        /// Largest absolute value among x, y and z; (1,-5,3) gives 5.
        /// </summary>
        internal static unsafe double dbj(IwVector3d* a)
        {
            double r;
            r = iwos_Fabs(*(double*)a);
            if (iwos_Fabs(*(double*)((nint)a + 8)) > r)
            {
                r = iwos_Fabs(*(double*)((nint)a + 8));
            }
            if (iwos_Fabs(*(double*)((nint)a + 16)) > r)
            {
                r = iwos_Fabs(*(double*)((nint)a + 16));
            }
            return r;
        }
        /// <summary>
        /// Squared distance between two points; (0,0,0) and (1,2,2) give 9.
        /// </summary>
        internal static unsafe double dbp(IwVector3d* a, IwVector3d* crOther)
        {
            return ((*(double*)((nint)a + 8)) - (*(double*)((nint)crOther + 8))) * ((*(double*)((nint)a + 8)) - (*(double*)((nint)crOther + 8))) + ((*(double*)a) - (*(double*)crOther)) * ((*(double*)a) - (*(double*)crOther)) + ((*(double*)((nint)a + 16)) - (*(double*)((nint)crOther + 16))) * ((*(double*)((nint)a + 16)) - (*(double*)((nint)crOther + 16)));
        }
        internal static unsafe IwVector3d* dbr(IwVector3d* a, IwVector3d* b, IwVector3d* crOther)
        {
            *(double*)b = (*(double*)crOther) * (*(double*)a);
            *(double*)((nint)b + 8) = (*(double*)((nint)crOther + 8)) * (*(double*)((nint)a + 8));
            *(double*)((nint)b + 16) = (*(double*)((nint)crOther + 16)) * (*(double*)((nint)a + 16));
            return b;
        }
        /// <summary>
        /// Computes b = a × crOtherPrime + crThisPrime × crOtherVector, one component per line.
        /// This is the product-rule form of the derivative of a × crOtherVector when the primed
        /// vectors are derivatives. b must not share memory with the inputs, because a is read
        /// again after b.x is written.
        /// </summary>
        internal static unsafe IwVector3d* dbt(IwVector3d* a, IwVector3d* b, IwVector3d* crOtherVector, IwVector3d* crThisPrime, IwVector3d* crOtherPrime)
        {
            *(double*)b = (*(double*)((nint)crOtherVector + 16)) * (*(double*)((nint)crThisPrime + 8)) + (*(double*)((nint)a + 8)) * (*(double*)((nint)crOtherPrime + 16)) - ((*(double*)((nint)crThisPrime + 16)) * (*(double*)((nint)crOtherVector + 8)) + (*(double*)((nint)crOtherPrime + 8)) * (*(double*)((nint)a + 16)));
            *(double*)((nint)b + 8) = (*(double*)((nint)a + 16)) * (*(double*)crOtherPrime) + (*(double*)((nint)crThisPrime + 16)) * (*(double*)crOtherVector) - ((*(double*)((nint)crOtherPrime + 16)) * (*(double*)a) + (*(double*)((nint)crOtherVector + 16)) * (*(double*)crThisPrime));
            *(double*)((nint)b + 16) = (*(double*)crThisPrime) * (*(double*)((nint)crOtherVector + 8)) + (*(double*)((nint)crOtherPrime + 8)) * (*(double*)a) - ((*(double*)((nint)a + 8)) * (*(double*)crOtherPrime) + (*(double*)crOtherVector) * (*(double*)((nint)crThisPrime + 8)));
            return b;
        }
        internal static unsafe void dbu(IwVector3d* a, double dX, double dY, double dZ)
        {
            *(double*)a = dX;
            *(double*)((nint)a + 8) = dY;
            *(double*)((nint)a + 16) = dZ;
        }
        /// <summary>
        /// Solves the 2x2 system a.x*X + a.y*Y = a.z and o.x*X + o.y*Y = o.z, where o is
        /// crOtherEquation. It writes X to offset 0 and Y to offset 8 of rSolutionValues. It
        /// returns 1000 when both unknowns are found and 1001 otherwise.
        /// </summary>
        internal static unsafe int dbv(IwVector3d* a, IwVector3d* crOtherEquation, IwVector2d* rSolutionValues)
        {
            int r;
            double fwork1, scale, fwork;
            r = 1001;
            fwork1 = (((*(double*)a) * (*(double*)((nint)crOtherEquation + 8)) - (*(double*)((nint)a + 8)) * (*(double*)crOtherEquation)));
            // The determinant a.x*o.y - a.y*o.x must reach 1e-24 in absolute value. Otherwise
            // nothing is written and 1001 is returned. For a = (1,1,3) and o = (1,-1,1), the
            // determinant is -2.
            if (iwos_Fabs(fwork1) >= 1E-24)
            {
                // Cramer's rule for Y. In the example, (1*1 - 1*3) / -2 = 1.
                fwork = ((((*(double*)a) * (*(double*)((nint)crOtherEquation + 16)) - (*(double*)crOtherEquation) * (*(double*)((nint)a + 16))) / fwork1));
                *(double*)((nint)rSolutionValues + 8) = fwork;
                // scale is |Y| but never below 1e-12, so the next test does not fail just because
                // Y is close to zero.
                scale = iwos_Fabs(fwork);
                if (1E-12 > scale)
                {
                    scale = 1E-12;
                }
                // Solves X from the first equation when its x coefficient is large enough relative
                // to |Y|. In the example, (3 - 1*1) / 1 = 2, so the result is X = 2, Y = 1.
                if (iwos_Fabs(*(double*)a) > scale * 1E-12)
                {
                    *(double*)rSolutionValues = ((*(double*)((nint)a + 16)) - (*(double*)((nint)a + 8)) * fwork) / (*(double*)a);
                    r = 1000;
                }
                else
                {
                    // Falls back to the second equation. If its x coefficient is also at most
                    // 1e-12, Y stays written but X does not, and 1001 is returned.
                    if (iwos_Fabs(*(double*)crOtherEquation) > 1E-12)
                    {
                        *(double*)rSolutionValues = ((*(double*)((nint)crOtherEquation + 16)) - fwork * (*(double*)((nint)crOtherEquation + 8))) / (*(double*)crOtherEquation);
                        r = 1000;
                    }
                }
            }
            return r;
        }
}
