/*
 * Declares the native functions this managed class calls, plus helpers that zero fixed-layout
 * native structs in place. The static fields are value types kept at fixed addresses. Each extern
 * method is a P/Invoke binding with a stated calling convention. ThisCall ones receive the native
 * object as p0, while Cdecl and StdCall ones are plain functions. Several names are overloaded and
 * told apart only by pointer types. The Init helpers write zero to known fields by byte offset and
 * return the same pointer, and the larger ones reuse the smaller on their leading bytes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.IO.Ports;
using System.Windows.Forms;
using System.Resources;

unsafe partial class Module1
{
    #region Local variables

    /// <summary>
    /// FixedAddressValueType keeps each of these static value-type fields at one address for its
    /// lifetime, so a pointer taken to it stays valid even though it lives in the managed heap.
    /// </summary>
    [FixedAddressValueType]
    internal static int initCount;
    [FixedAddressValueType]
    internal static b.Progress.State nativeState;
    [FixedAddressValueType]
    internal static bool domainFlag;
    [FixedAddressValueType]
    internal static b.Progress.State appDomainState;
    [FixedAddressValueType]
    internal static int uninitCount;
    [FixedAddressValueType]
    internal static b.Progress.State vtableState;
    [FixedAddressValueType]
    internal static b.Progress.State processState;
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static b.eg moduleSupport;
    [FixedAddressValueType]
    internal static void* __onexitbegin_app_domain;
    [FixedAddressValueType]
    internal static void* __onexitend_app_domain;
    #endregion Local variables

    #region Local functions

    /// <summary>
    /// Each DllImport declaration here sets SetLastError = true, so the runtime saves the thread's
    /// last Win32 error as soon as the native call returns, and Marshal.GetLastWin32Error reads
    /// that saved copy. With ThisCall, p0 is passed as the native this pointer.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.ak* big(
        std.ak* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bih(
        std.ak* p0);

    /// <summary>
    /// This bii takes an sbyte*, a pointer to 8-bit characters, while the overload below takes a
    /// second std.aw*. The pointer type at the call site decides which native function is bound.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.aw* bii(
        std.aw* p0,
        sbyte* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bij(
        void* p0);

    /// <summary>
    /// One of three bik overloads, told apart only by what follows p0: an sbyte** here, a
    /// std.exception* or nothing below.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.exception* bik(
        std.exception* p0,
        sbyte** p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bil(
        ATL.cb* p0);

    /// <summary>
    /// Returns MFC's global string manager, an ATL IAtlStringMgr that allocates and frees string
    /// buffers.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.IAtlStringMgr* AfxGetStringManager();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.cb* bim(
        ATL.cb* p0,
        ATL.IAtlStringMgr* p1);

    /// <summary>
    /// Throws MFC's out-of-memory exception as a native C++ exception, so the call does not return
    /// normally.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowMemoryException();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bin(
        CSingleLock* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bio(
        CSingleLock* p0,
        uint p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern CSingleLock* bip(
        CSingleLock* p0,
        CSyncObject* p1,
        int p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.aw* bii(
        std.aw* p0,
        std.aw* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* biq(
        std.aw* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bir(
        std.exception* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.exception* bik(
        std.exception* p0,
        std.exception* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bis(
        std.aw* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.exception* bik(
        std.exception* p0);

    /// <summary>
    /// Reports an invalid CRT argument without details; what follows depends on the
    /// invalid-parameter handler in effect.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// Raises a native C++ exception from the object at p0, described by the throw info at p1. It
    /// does not return.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _CxxThrowException(
        void* p0,
        _s__ThrowInfo* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __CxxUnregisterExceptionObject(
        void* p0,
        int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxDetectRethrow(
        void* p0);

    /// <summary>
    /// Registration and unregistration of a caught C++ exception object are meant to be paired
    /// around a handler, with __CxxDetectRethrow telling whether that exception is being thrown
    /// again.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxRegisterExceptionObject(
        void* p0,
        void* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxExceptionFilter(
        void* p0,
        void* p1,
        int p2,
        void* p3);

    /// <summary>
    /// Fills p2 bytes starting at p0 with the low byte of p1 and returns p0. For example, p1 = 0
    /// and p2 = 24 clears 24 bytes.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memset(
        void* p0,
        int p1,
        uint p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* bit(
        ATL.cb* p0);

    /// <summary>
    /// ushort* here is a UTF-16 code unit pointer. wcscpy copies up to and including the
    /// terminating zero with no length bound, so the destination must already be large enough.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* wcscpy(
        ushort* p0,
        ushort* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.aj* biu(
        ATL.aj* p0,
        ushort* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.aj* biv(
        ATL.aj* p0,
        ushort* p1);

    /// <summary>
    /// Copies at most p2 characters. If the source is shorter, the rest is padded with zeros. If it
    /// has p2 or more characters, no terminator is written: p2 = 3 with the source "abcdef" leaves
    /// "abc" unterminated.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* wcsncpy(
        ushort* p0,
        ushort* p1,
        uint p2);

    /// <summary>
    /// A critical section must go through InitializeCriticalSection before any Enter or Leave, and
    /// DeleteCriticalSection only after the last use. Enter blocks while another thread owns it,
    /// may be re-entered by the owner, and each Enter needs a matching Leave on the same thread.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void EnterCriticalSection(
        _RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LeaveCriticalSection(
        _RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void biw(
        CSyncObject* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DeleteCriticalSection(
        _RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern CSyncObject* bix(
        CSyncObject* p0,
        ushort* p1);

    /// <summary>
    /// Must run once on the structure before EnterCriticalSection or LeaveCriticalSection touch it.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void InitializeCriticalSection(
        _RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void delete(
        void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(
        uint p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.aj* biu(
        ATL.aj* p0,
        ATL.aj* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.aj* biv(
        ATL.aj* p0,
        ATL.aj* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void biy(
        ATL.aj* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.aj* biv(
        ATL.aj* p0);

    /// <summary>
    /// A second big overload taking a ushort* string; the one above takes only the object pointer.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.ak* big(
        std.ak* p0,
        ushort* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.ak* biz(
        std.ak* p0,
        std.ak* p1);

    /// <summary>
    /// Copies p3 bytes from p2 into p0, whose capacity is p1 bytes, and copes with overlapping
    /// ranges. It returns zero on success and nonzero when an argument is rejected, for example p1
    /// = 8 with p3 = 10.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int memmove_s(
        void* p0,
        uint p1,
        void* p2,
        uint p3);

    /// <summary>
    /// Queues the message for the window's thread and returns at once, nonzero if queuing
    /// succeeded.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int PostMessageW(
        HWND__ * p0,
        uint p1,
        uint p2,
        int p3);

    /// <summary>
    /// Unlike PostMessageW, this waits until the target window procedure has handled the message
    /// and returns that procedure's result.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SendMessageW(
        HWND__ * p0,
        uint p1,
        uint p2,
        int p3);

    /// <summary>
    /// Suspends the calling thread for p0 milliseconds; 0 gives up the rest of its time slice.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(
        uint p0);

    /// <summary>
    /// Has no DllImport. MethodImplOptions.Unmanaged marks the body as native code, and PreserveSig
    /// keeps the signature exactly as declared.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _getFiberPtrId();

    /// <summary>
    /// Reports a CRT runtime error with code p0 and ends the process, so it does not return.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(
        int p0);

    /// <summary>
    /// Sets up the stack buffer-overrun check value; it has to run before any function guarded by
    /// that value uses it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    /// <summary>
    /// With no MarshalAs or CharSet given, String and Exception arguments go through the runtime's
    /// default marshaling for DllImport.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bja(
        String p0,
        Exception p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bja(
        String p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bjb();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bjc(
        Exception p0,
        Exception p1);

    /// <summary>
    /// The EventHandler is passed to native code as a function pointer. The delegate must stay
    /// referenced on the managed side for as long as native code may call it, or it can be
    /// collected.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bjd(
        EventHandler p0);

    /// <summary>
    /// Runs the registered exit handlers and CRT cleanup without ending the process.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __FrameUnwindFilter(
        _EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Ends the process abnormally and never returns.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// _decode_pointer reverses _encode_pointer, so decoding an encoded p gives back p.
    /// _encoded_null returns the encoded form of null, for comparing a stored encoded pointer
    /// against empty.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encode_pointer(
        void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _decode_pointer(
        void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encoded_null();

    /// <summary>
    /// Zeroes the three doubles of a CAzElRange at byte offsets 0, 8 and 16, covering 24 bytes.
    /// Only those bytes are written, and there is no null check, so l must point to at least 24
    /// writable bytes.
    /// </summary>
    internal static ClrInterfaceCPP.CAzElRange* InitAzElRange(
        ClrInterfaceCPP.CAzElRange* l)
    {
        *(double*)(&*l) = 0;
        *(double*)((byte*)l + 8) = 0;
        *(double*)((byte*)l + 16) = 0;
        // Returning l lets a call be nested inside another expression, and the caller gets the
        // same pointer back.
        return l;
    }

    /// <summary>
    /// Zeroes a CAzElRangeQuality: the embedded range in bytes 0 to 23, then one more double at
    /// offset 24, 32 bytes in all.
    /// </summary>
    internal static ClrInterfaceCPP.CAzElRangeQuality* InitAzElRangeQuality(
        ClrInterfaceCPP.CAzElRangeQuality* l)
    {
        // The cast depends on a CAzElRange sitting at offset 0 of CAzElRangeQuality.
        InitAzElRange(
            (ClrInterfaceCPP.CAzElRange *)&*l);
        *(double*)((byte*)l + 24) = 0;
        return l;
    }

    /// <summary>
    /// Zeroes two consecutive CAzElRange values at offsets 0 and 24, so bytes 0 to 47 end up zero.
    /// </summary>
    internal static ClrInterfaceCPP.CAzElRangePair* InitAzElRangePair(
        ClrInterfaceCPP.CAzElRangePair* l)
    {
        InitAzElRange(
            (ClrInterfaceCPP.CAzElRange *)&*l);
        // The second range starts at 24 because one CAzElRange spans three 8-byte doubles.
        InitAzElRange(
            (ClrInterfaceCPP.CAzElRange *)((byte*)l + 24));
        return l;
    }

    /// <summary>
    /// Clears the pair in bytes 0 to 47, then the double at offset 48, covering 56 bytes.
    /// </summary>
    internal static ClrInterfaceCPP.CVectorQuality* InitVectorQuality(
        ClrInterfaceCPP.CVectorQuality* l)
    {
        InitAzElRangePair(
            (ClrInterfaceCPP.CAzElRangePair *)&*l);
        *(double*)((byte*)l + 48) = 0;
        return l;
    }

    /// <summary>
    /// Clears a CFrame: the leading range in bytes 0 to 23, then doubles at 24, 32 and 40, covering
    /// 48 bytes.
    /// </summary>
    internal static ClrInterfaceCPP.CFrame* InitFrame(
        ClrInterfaceCPP.CFrame* l)
    {
        InitAzElRange(
            (ClrInterfaceCPP.CAzElRange *)&*l);
        *(double*)((byte*)l + 24) = 0;
        *(double*)((byte*)l + 32) = 0;
        *(double*)((byte*)l + 40) = 0;
        return l;
    }

    /// <summary>
    /// Clears the 48-byte frame through InitFrame, then the double at offset 48.
    /// </summary>
    internal static ClrInterfaceCPP.CFrameQuality* InitFrameQuality(
        ClrInterfaceCPP.CFrameQuality* l)
    {
        InitFrame(
            (ClrInterfaceCPP.CFrame *)&*l);
        *(double*)((byte*)l + 48) = 0;
        return l;
    }

    /// <summary>
    /// Zeroes three single bytes at offsets 0, 1 and 2; any bytes after them are left as they were.
    /// </summary>
    internal static ClrInterfaceCPP.CConnectPrefs* InitConnectPrefs(
        ClrInterfaceCPP.CConnectPrefs* l)
    {
        *(sbyte*)(&*l) = 0;
        *(sbyte*)((byte*)l + 1) = 0;
        *(sbyte*)((byte*)l + 2) = 0;
        return l;
    }

    /// <summary>
    /// Fields differ in width here: floats at 0 and 4, ints at 8 and 12, and a double at 16, so 24
    /// bytes are written.
    /// </summary>
    internal static ClrInterfaceCPP.CSNRInfo* InitSnrInfo(
        ClrInterfaceCPP.CSNRInfo* l)
    {
        *(float*)(&*l) = 0;
        *(float*)((byte*)l + 4) = 0;
        *(int*)((byte*)l + 8) = 0;
        *(int*)((byte*)l + 12) = 0;
        *(double*)((byte*)l + 16) = 0;
        return l;
    }

    #endregion Local functions
}
