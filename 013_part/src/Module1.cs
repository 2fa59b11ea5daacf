/*
 * Works on native objects by raw byte offsets from a 32-bit layout, where pointers and GCHandle
 * values are stored as 4-byte ints. Clone, Create and Add helpers allocate a block with @new, fill
 * it through a short-named helper, and free it with delete only if that helper throws. The Add
 * helpers then append the copy to a CObArray embedded at offset 4 of the owner, and the Count
 * getters read that array's size. The vtGPS and vtProjection wrappers keep a GCHandle int that
 * points to a managed interactor; their methods resolve it and forward calls. Freeing that handle
 * zeroes the slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using MiraTro;

internal partial class Module1
{
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.w* AssignString(ATL.w* p0, ATL.w* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyString(ATL.w* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.w* ConstructString(ATL.w* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void FreeBlock(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* GetStringBuffer(ATL.aa* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.w* ConstructStringFromCString(ATL.w* p0, ATL.aa* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.w* AssignString(ATL.w* p0, ushort* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyCString(ATL.aa* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.IAtlStringMgr* AfxGetStringManager();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.aa* ConstructCString(ATL.aa* p0, ATL.IAtlStringMgr* p1);

	/// <summary>
	/// WinINet connection check: the first argument receives the connection flags, and a nonzero
	/// return means a connection exists.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int InternetGetConnectedState(uint* p0, uint p1);

	/// <summary>
	/// Used by the ElementAt helpers as the out-of-range path, in place of returning a pointer.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowInvalidArgException();

	/// <summary>
	/// Stores the element at the given index and grows the array when the index is past its end.
	/// The Add helpers pass the current size so that each call appends.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObArraySetAtGrow(CObArray* p0, int p1, CObject* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObArraySetSize(CObArray* p0, int p1, int p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObArrayRemoveAt(CObArray* p0, int p1, int p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObArrayDestroy(CObArray* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CObArray* ObArrayConstruct(CObArray* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.w* ConstructString(ATL.w* p0, ATL.w* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ATL.w* ConstructString(ATL.w* p0, ushort* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CRuntimeClass* GetBaseRuntimeClass();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void StringArraySetAtGrow(CStringArray* p0, int p1, ushort* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ushort* GetCStringText(ATL.aa* p0);

	/// <summary>
	/// Copies field by field instead of copying raw memory. The CString fields at 4 and 16 go
	/// through AssignString so each object keeps its own string data, and only the double at 8 and
	/// the byte at 20 are copied as plain bits.
	/// </summary>
	internal unsafe static void CopyDetectorRayStatus(DetectorRayStatus* b, DetectorRayStatus* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		*(double*)((byte*)b + 8) = *(double*)((byte*)source + 8);
		AssignString((ATL.w*)((byte*)b + 16), (ATL.w*)((byte*)source + 16));
		*(byte*)((byte*)b + 20) = *(byte*)((byte*)source + 20);
	}

	internal unsafe static DetectorRayStatus* CloneDetectorRayStatus(DetectorRayStatus* b)
	{
		// 24 bytes covers the layout written by the copy routine above, which runs from the string
		// at 4 to the byte at 20.
		DetectorRayStatus* status = (DetectorRayStatus*)@new(24u);
		// Set only after qs returns. If qs throws, the flag stays false and the finally block
		// frees the half-built block; otherwise the block belongs to the caller.
		bool constructed = false;
		DetectorRayStatus* result = null;
		try
		{
			// If @new returns null, qs is skipped and null comes back with nothing freed.
			if (status != null)
			{
				result = qs(status, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(status);
			}
		}
		return result;
	}

	internal unsafe static void DumpObject(CObject* b, CDumpContext* dc)
	{
	}

	internal unsafe static void AssertValidObject(CObject* b)
	{
	}

	internal unsafe static void SerializeObject(CObject* b, CArchive* ar)
	{
	}

	/// <summary>
	/// Copies no fields and only returns the destination, so assignment through this interface type
	/// leaves the target unchanged.
	/// </summary>
	internal unsafe static IvtGPS* AssignIvtGPS(IvtGPS* b, IvtGPS* i)
	{
		return b;
	}

	/// <summary>
	/// Copies no handle. It reads the GPSInteractor from the source's handle at offset 4 and stores
	/// it as the target of the destination's own handle. Both wrappers then point at the same
	/// managed object while each keeps a separate handle to free.
	/// </summary>
	internal unsafe static vtGPS* AssignVtGPS(vtGPS* b, vtGPS* i)
	{
		nint sourcePtr = new nint(*(int*)((byte*)i + 4));
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		GPSInteractor target = (GPSInteractor)sourceHandle.Target;
		nint targetPtr = new nint(*(int*)((byte*)b + 4));
		GCHandle targetHandle = (GCHandle)targetPtr;
		targetHandle.Target = target;
		return b;
	}

	internal unsafe static IvtGPS* CreateGPS()
	{
		// 8 bytes holds the wrapper's first word plus the GCHandle int at offset 4 that the other
		// GPS helpers read.
		vtGPS* b = (vtGPS*)@new(8u);
		bool constructed = false;
		vtGPS* i = null;
		try
		{
			if (b != null)
			{
				// re receives the fresh block. The result is returned as the interface pointer, or
				// null if @new failed.
				i = re(b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(b);
			}
		}
		return (IvtGPS*)i;
	}

	/// <summary>
	/// Does nothing when the handle's target is null; otherwise it opens the interactor's
	/// diagnostic form.
	/// </summary>
	internal unsafe static void ShowGPSDiagnostics(vtGPS* b)
	{
		nint ptr = new nint(*(int*)((byte*)b + 4));
		GCHandle handle = (GCHandle)ptr;
		if (handle.Target != null)
		{
			nint ptr2 = new nint(*(int*)((byte*)b + 4));
			GCHandle handle2 = (GCHandle)ptr2;
			((GPSInteractor)handle2.Target).ShowDiagnosticForm();
		}
	}

	/// <summary>
	/// Releases the handle stored in the first word and writes 0 back. Converting that 0 to a
	/// GCHandle throws, so the Get helpers must not run on this slot afterwards.
	/// </summary>
	internal unsafe static void FreeGPSHandle(ag* b)
	{
		nint ptr = new nint(*(int*)b);
		GCHandle handle = (GCHandle)ptr;
		handle.Free();
		*(int*)b = 0;
	}

	/// <summary>
	/// Turns the stored int back into a GCHandle and returns its target, which is null if the
	/// target was cleared.
	/// </summary>
	internal unsafe static GPSInteractor GetGPSInteractor(ag* b)
	{
		nint ptr = new nint(*(int*)b);
		GCHandle handle = (GCHandle)ptr;
		return (GPSInteractor)handle.Target;
	}

	internal unsafe static GPSInteractor GetGPSInteractorTarget(ag* b)
	{
		nint ptr = new nint(*(int*)b);
		GCHandle handle = (GCHandle)ptr;
		return (GPSInteractor)handle.Target;
	}

	/// <summary>
	/// The CObArray element count lives at offset 8 and the data pointer at offset 4, the same
	/// layout ElementAt relies on.
	/// </summary>
	internal unsafe static int GetObArraySize(CObArray* b)
	{
		return *(int*)((byte*)b + 8);
	}

	/// <summary>
	/// Each DestroyArray overload treats its argument as a CObArray and only calls ObArrayDestroy.
	/// Whether the stored elements are freed depends on that native call.
	/// </summary>
	internal unsafe static void DestroyArray(al* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static GPSDetectorStatus* CloneGPSDetectorStatus(GPSDetectorStatus* b)
	{
		// 40 bytes is the block size passed to rx for this status type.
		GPSDetectorStatus* status = (GPSDetectorStatus*)@new(40u);
		bool constructed = false;
		GPSDetectorStatus* result = null;
		try
		{
			if (status != null)
			{
				result = rx(status, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(status);
			}
		}
		return result;
	}

	internal unsafe static void DestroyArray(aq* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static GPSFrameStatus* CloneGPSFrameStatus(GPSFrameStatus* b)
	{
		// 96 bytes is the block size passed to sh for this frame status type.
		GPSFrameStatus* status = (GPSFrameStatus*)@new(96u);
		bool constructed = false;
		GPSFrameStatus* result = null;
		try
		{
			if (status != null)
			{
				result = sh(status, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(status);
			}
		}
		return result;
	}

	internal unsafe static void DestroyArray(aw* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static void DestroyArray(ax* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static void DestroyArray(ay* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static void DestroyArray(bc* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static GPSTransmitterStatus* CloneGPSTransmitterStatus(GPSTransmitterStatus* b)
	{
		// 104 bytes is the block size passed to tk for this transmitter status type.
		GPSTransmitterStatus* status = (GPSTransmitterStatus*)@new(104u);
		bool constructed = false;
		GPSTransmitterStatus* result = null;
		try
		{
			if (status != null)
			{
				result = tk(status, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(status);
			}
		}
		return result;
	}

	/// <summary>
	/// The CString at 4 is assigned through AssignString; the five doubles from 8 to 40 are copied
	/// directly, which fits the 48-byte block CloneProjectorParams allocates.
	/// </summary>
	internal unsafe static void CopyProjectorParams(iLSMidProjectorParams* b, iLSMidProjectorParams* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		*(double*)((byte*)b + 8) = *(double*)((byte*)source + 8);
		*(double*)((byte*)b + 16) = *(double*)((byte*)source + 16);
		*(double*)((byte*)b + 24) = *(double*)((byte*)source + 24);
		*(double*)((byte*)b + 32) = *(double*)((byte*)source + 32);
		*(double*)((byte*)b + 40) = *(double*)((byte*)source + 40);
	}

	internal unsafe static iLSMidProjectorParams* CloneProjectorParams(iLSMidProjectorParams* b)
	{
		// Same allocate, construct and free-on-throw pattern; 48 bytes ends just after the last
		// double at 40.
		iLSMidProjectorParams* projectorParams = (iLSMidProjectorParams*)@new(48u);
		bool constructed = false;
		iLSMidProjectorParams* result = null;
		try
		{
			if (projectorParams != null)
			{
				result = tu(projectorParams, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(projectorParams);
			}
		}
		return result;
	}

	internal unsafe static void DestroyArray(bg* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Strings at 4 and 12 go through AssignString, the int at 8 and the six doubles from 16 to 56
	/// are plain copies.
	/// </summary>
	internal unsafe static void CopyTransform(iLSmidTransform* b, iLSmidTransform* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		*(int*)((byte*)b + 8) = *(int*)((byte*)source + 8);
		AssignString((ATL.w*)((byte*)b + 12), (ATL.w*)((byte*)source + 12));
		*(double*)((byte*)b + 16) = *(double*)((byte*)source + 16);
		*(double*)((byte*)b + 24) = *(double*)((byte*)source + 24);
		*(double*)((byte*)b + 32) = *(double*)((byte*)source + 32);
		*(double*)((byte*)b + 40) = *(double*)((byte*)source + 40);
		*(double*)((byte*)b + 48) = *(double*)((byte*)source + 48);
		*(double*)((byte*)b + 56) = *(double*)((byte*)source + 56);
	}

	internal unsafe static void DestroyArray(bj* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Strings at 4, 96 and 100 are assigned through AssignString; the eleven doubles from 8 to 88
	/// are plain copies.
	/// </summary>
	internal unsafe static void CopyCalReportItem(LLCalReportItem* b, LLCalReportItem* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		*(double*)((byte*)b + 8) = *(double*)((byte*)source + 8);
		*(double*)((byte*)b + 16) = *(double*)((byte*)source + 16);
		*(double*)((byte*)b + 24) = *(double*)((byte*)source + 24);
		*(double*)((byte*)b + 32) = *(double*)((byte*)source + 32);
		*(double*)((byte*)b + 40) = *(double*)((byte*)source + 40);
		*(double*)((byte*)b + 48) = *(double*)((byte*)source + 48);
		*(double*)((byte*)b + 56) = *(double*)((byte*)source + 56);
		*(double*)((byte*)b + 64) = *(double*)((byte*)source + 64);
		*(double*)((byte*)b + 72) = *(double*)((byte*)source + 72);
		*(double*)((byte*)b + 80) = *(double*)((byte*)source + 80);
		*(double*)((byte*)b + 88) = *(double*)((byte*)source + 88);
		AssignString((ATL.w*)((byte*)b + 96), (ATL.w*)((byte*)source + 96));
		AssignString((ATL.w*)((byte*)b + 100), (ATL.w*)((byte*)source + 100));
	}

	internal unsafe static void DestroyArray(bm* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static void DestroyArray(bo* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// The two clipping-plane fields at 4 and 8 hold vector pointers as ints, so the stored values
	/// are cast back to pointers. This differs from DestroyProjPoint, which passes addresses of
	/// embedded vectors.
	/// </summary>
	internal unsafe static void DestroyClippingPlane(LLProjClippingPlane* b)
	{
		DestroyVector((ProjVector*)*(int*)((byte*)b + 4));
		DestroyVector((ProjVector*)*(int*)((byte*)b + 8));
	}

	internal unsafe static void DestroyArray(br* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Appends a heap copy of cp rather than cp itself, so the caller keeps ownership of its own
	/// plane. The returned index is the copy's position.
	/// </summary>
	internal unsafe static int AddClippingPlane(LLProjClippingPlanes* b, LLProjClippingPlane* cp)
	{
		// 12 bytes matches the plane layout: a first word plus two vector pointers at 4 and 8.
		LLProjClippingPlane* plane = (LLProjClippingPlane*)@new(12u);
		bool constructed = false;
		LLProjClippingPlane* copy = null;
		try
		{
			if (plane != null)
			{
				copy = vr(plane, cp);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(plane);
			}
		}
		// The planes array is embedded at offset 4 of the owner, so its size field sits at owner
		// offset 12; GetClippingPlaneCount reads that same word.
		br* planes = (br*)((byte*)b + 4);
		// The current size becomes the new index. With 3 planes the copy goes to index 3,
		// SetAtGrow grows the size to 4, and 3 is returned.
		int index = *(int*)((byte*)planes + 8);
		ObArraySetAtGrow((CObArray*)planes, index, (CObject*)copy);
		return index;
	}

	/// <summary>
	/// Offset 12 is the embedded array at 4 plus its size field at 8.
	/// </summary>
	internal unsafe static int GetClippingPlaneCount(LLProjClippingPlanes* b)
	{
		return *(int*)((byte*)b + 12);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetPointFlag(LLProjPoint* b)
	{
		// The byte at 72 sits right after the two 32-byte vectors at 8 and 40, inside the 80-byte
		// point block.
		return *(byte*)((byte*)b + 72) != 0;
	}

	/// <summary>
	/// The vectors are embedded in the point, so their addresses are passed rather than pointer
	/// values read from the fields.
	/// </summary>
	internal unsafe static void DestroyProjPoint(LLProjPoint* b)
	{
		DestroyVector((ProjVector*)((byte*)b + 8));
		DestroyVector((ProjVector*)((byte*)b + 40));
	}

	internal unsafe static void DestroyArray(bu* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	internal unsafe static int AddPoint(LLProjPolyLine* b, LLProjPoint* pt)
	{
		// 80 bytes holds the two embedded vectors (8 to 72) and the flag byte at 72.
		LLProjPoint* point = (LLProjPoint*)@new(80u);
		bool constructed = false;
		LLProjPoint* copy = null;
		try
		{
			if (point != null)
			{
				copy = wk(point, pt);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(point);
			}
		}
		// Same append as AddClippingPlane: the array is at offset 4, and its size at array offset
		// 8 gives the next index.
		bu* points = (bu*)((byte*)b + 4);
		int index = *(int*)((byte*)points + 8);
		ObArraySetAtGrow((CObArray*)points, index, (CObject*)copy);
		return index;
	}

	internal unsafe static int GetPointCount(LLProjPolyLine* b)
	{
		return *(int*)((byte*)b + 12);
	}

	internal unsafe static void DestroyArray(bw* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Appends a 24-byte copy of ln made by wv, leaving the caller's polyline untouched, and
	/// returns the copy's index.
	/// </summary>
	internal unsafe static int AddPolyLine(LLProjPolyLines* b, LLProjPolyLine* ln)
	{
		LLProjPolyLine* line = (LLProjPolyLine*)@new(24u);
		bool constructed = false;
		LLProjPolyLine* copy = null;
		try
		{
			if (line != null)
			{
				copy = wv(line, ln);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(line);
			}
		}
		bw* lines = (bw*)((byte*)b + 4);
		int index = *(int*)((byte*)lines + 8);
		ObArraySetAtGrow((CObArray*)lines, index, (CObject*)copy);
		return index;
	}

	/// <summary>
	/// Returns the embedded array's size, read at owner offset 12.
	/// </summary>
	internal unsafe static int GetPolyLineCount(LLProjPolyLines* b)
	{
		return *(int*)((byte*)b + 12);
	}

	/// <summary>
	/// The four tool-cal point flags are single bytes at offsets 12 to 15 of the 16-byte point.
	/// Each setter copies the caller's bool byte, and each getter treats any nonzero byte as true.
	/// </summary>
	internal unsafe static void SetDriftPoint(LLProjToolCalPoint* b, bool* isDriftPt)
	{
		*(byte*)((byte*)b + 12) = *(byte*)isDriftPt;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsDriftPoint(LLProjToolCalPoint* b)
	{
		return *(byte*)((byte*)b + 12) != 0;
	}

	internal unsafe static void SetAutoLocPoint(LLProjToolCalPoint* b, bool* isAutoLocPt)
	{
		*(byte*)((byte*)b + 13) = *(byte*)isAutoLocPt;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAutoLocPoint(LLProjToolCalPoint* b)
	{
		return *(byte*)((byte*)b + 13) != 0;
	}

	internal unsafe static void SetIgnore(LLProjToolCalPoint* b, bool* _ignore)
	{
		*(byte*)((byte*)b + 14) = *(byte*)_ignore;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIgnored(LLProjToolCalPoint* b)
	{
		return *(byte*)((byte*)b + 14) != 0;
	}

	internal unsafe static void SetCertificationPoint(LLProjToolCalPoint* b, bool* isCertificationPt)
	{
		*(byte*)((byte*)b + 15) = *(byte*)isCertificationPt;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsCertificationPoint(LLProjToolCalPoint* b)
	{
		return *(byte*)((byte*)b + 15) != 0;
	}

	internal unsafe static CObject* CreateToolCal()
	{
		LLProjToolCal* b = (LLProjToolCal*)@new(32u);
		bool constructed = false;
		LLProjToolCal* i = null;
		try
		{
			if (b != null)
			{
				i = yl(b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(b);
			}
		}
		return (CObject*)i;
	}

	/// <summary>
	/// Returns the shared base runtime class rather than one specific to this type.
	/// </summary>
	internal unsafe static CRuntimeClass* GetToolCalRuntimeClass()
	{
		return GetBaseRuntimeClass();
	}

	internal unsafe static void DestroyArray(bx* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Uses the two-argument yl with the source b, unlike CreateToolCal, which calls yl on the
	/// fresh block alone.
	/// </summary>
	internal unsafe static LLProjToolCal* CloneToolCal(LLProjToolCal* b)
	{
		LLProjToolCal* toolCal = (LLProjToolCal*)@new(32u);
		bool constructed = false;
		LLProjToolCal* result = null;
		try
		{
			if (toolCal != null)
			{
				result = yl(toolCal, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(toolCal);
			}
		}
		return result;
	}

	/// <summary>
	/// Appends a 16-byte copy made by zj, so the caller's point stays separate from the stored one.
	/// </summary>
	internal unsafe static int AddToolCalPoint(LLProjToolCal* b, LLProjToolCalPoint* pt)
	{
		LLProjToolCalPoint* point = (LLProjToolCalPoint*)@new(16u);
		bool constructed = false;
		LLProjToolCalPoint* copy = null;
		try
		{
			if (point != null)
			{
				copy = zj(point, pt);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(point);
			}
		}
		// The array sits at offset 4; its size at array offset 8 is the index the copy receives.
		bx* points = (bx*)((byte*)b + 4);
		int index = *(int*)((byte*)points + 8);
		ObArraySetAtGrow((CObArray*)points, index, (CObject*)copy);
		return index;
	}

	internal unsafe static int GetToolCalPointCount(LLProjToolCal* b)
	{
		return *(int*)((byte*)b + 12);
	}

	/// <summary>
	/// Unlike AddToolCalPoint, stores the caller's pointer itself, so the array then refers to
	/// newElement directly.
	/// </summary>
	internal unsafe static int AddToArray(bx* b, LLProjToolCalPoint* newElement)
	{
		int index = *(int*)((byte*)b + 8);
		ObArraySetAtGrow((CObArray*)b, index, (CObject*)newElement);
		return index;
	}

	/// <summary>
	/// Returns the address of a slot, not the element. With 4-byte slots, index 2 and a data
	/// pointer of 1000 give address 1008.
	/// </summary>
	internal unsafe static LLProjToolCalPoint** ElementAt(bx* b, int nIndex)
	{
		// Valid indexes run from 0 to size minus 1. A negative index or one equal to the size at
		// offset 8 goes to AfxThrowInvalidArgException, and the null return is reached only if
		// that call returns.
		if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 8))
		{
			return (LLProjToolCalPoint**)(nIndex * 4 + *(int*)((byte*)b + 4));
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal unsafe static CObject* CreateToolCalPoint()
	{
		LLProjToolCalPoint* b = (LLProjToolCalPoint*)@new(16u);
		bool constructed = false;
		LLProjToolCalPoint* i = null;
		try
		{
			if (b != null)
			{
				i = zj(b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(b);
			}
		}
		return (CObject*)i;
	}

	internal unsafe static CRuntimeClass* GetToolCalPointRuntimeClass()
	{
		return GetBaseRuntimeClass();
	}

	/// <summary>
	/// The vector pointer for a tool-cal point is stored as an int at offset 8 and cast back before
	/// DestroyVector.
	/// </summary>
	internal unsafe static void DestroyToolCalPoint(LLProjToolCalPoint* b)
	{
		DestroyVector((ProjVector*)*(int*)((byte*)b + 8));
	}

	internal unsafe static void DestroyArray(ca* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Appends a 32-byte copy of v made by aek and returns its index.
	/// </summary>
	internal unsafe static int AddVector(LLProjVectorArray* b, ProjVector* v)
	{
		ProjVector* vector = (ProjVector*)@new(32u);
		bool constructed = false;
		ProjVector* copy = null;
		try
		{
			if (vector != null)
			{
				copy = aek(vector, v);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(vector);
			}
		}
		ca* vectors = (ca*)((byte*)b + 4);
		int index = *(int*)((byte*)vectors + 8);
		ObArraySetAtGrow((CObArray*)vectors, index, (CObject*)copy);
		return index;
	}

	/// <summary>
	/// Passes the three coordinates by value to the four-argument aek, so the new vector does not
	/// depend on the caller's doubles after this call.
	/// </summary>
	internal unsafe static int AddVector(LLProjVectorArray* b, double* x, double* y, double* z)
	{
		ProjVector* vector = (ProjVector*)@new(32u);
		bool constructed = false;
		ProjVector* created = null;
		try
		{
			if (vector != null)
			{
				created = aek(vector, *x, *y, *z);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(vector);
			}
		}
		ca* vectors = (ca*)((byte*)b + 4);
		int index = *(int*)((byte*)vectors + 8);
		ObArraySetAtGrow((CObArray*)vectors, index, (CObject*)created);
		return index;
	}

	/// <summary>
	/// Reads the size of the vector array embedded at offset 4, found at owner offset 12.
	/// </summary>
	internal unsafe static int GetVectorCount(LLProjVectorArray* b)
	{
		return *(int*)((byte*)b + 12);
	}

	/// <summary>
	/// Same slot arithmetic and range check as the tool-cal point ElementAt, with 4-byte slots that
	/// each hold a vector pointer.
	/// </summary>
	internal unsafe static ProjVector** ElementAt(ca* b, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 8))
		{
			return (ProjVector**)(nIndex * 4 + *(int*)((byte*)b + 4));
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal unsafe static void DestroyArray(cc* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Copies the string at 4, the double at 8 and the string at 16. Unlike CopyDetectorRayStatus,
	/// there is no byte field at 20.
	/// </summary>
	internal unsafe static void CopyMonumentDetectorStatus(MonumentDetectorStatus* b, MonumentDetectorStatus* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		*(double*)((byte*)b + 8) = *(double*)((byte*)source + 8);
		AssignString((ATL.w*)((byte*)b + 16), (ATL.w*)((byte*)source + 16));
	}

	internal unsafe static MonumentDetectorStatus* CloneMonumentDetectorStatus(MonumentDetectorStatus* b)
	{
		MonumentDetectorStatus* status = (MonumentDetectorStatus*)@new(24u);
		bool constructed = false;
		MonumentDetectorStatus* result = null;
		try
		{
			if (status != null)
			{
				result = aan(status, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(status);
			}
		}
		return result;
	}

	/// <summary>
	/// The strings at 4 and 8 are assigned; the four flag bytes at 12 to 15 are plain copies,
	/// filling the 16-byte block CloneCalWare allocates.
	/// </summary>
	internal unsafe static void CopyCalWare(ProjCalWare* b, ProjCalWare* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		AssignString((ATL.w*)((byte*)b + 8), (ATL.w*)((byte*)source + 8));
		*(byte*)((byte*)b + 12) = *(byte*)((byte*)source + 12);
		*(byte*)((byte*)b + 13) = *(byte*)((byte*)source + 13);
		*(byte*)((byte*)b + 14) = *(byte*)((byte*)source + 14);
		*(byte*)((byte*)b + 15) = *(byte*)((byte*)source + 15);
	}

	internal unsafe static ProjCalWare* CloneCalWare(ProjCalWare* b)
	{
		ProjCalWare* calWare = (ProjCalWare*)@new(16u);
		bool constructed = false;
		ProjCalWare* result = null;
		try
		{
			if (calWare != null)
			{
				result = aas(calWare, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(calWare);
			}
		}
		return result;
	}

	internal unsafe static void DestroyArray(cd* b)
	{
		ObArrayDestroy((CObArray*)b);
	}

	/// <summary>
	/// Copies only the four flag bytes at 4 to 7; the handle slot at 8 exists only in vtProjection
	/// and is handled by the next method.
	/// </summary>
	internal unsafe static IvtProjection* AssignIvtProjection(IvtProjection* b, IvtProjection* i)
	{
		*(byte*)((byte*)b + 4) = *(byte*)((byte*)i + 4);
		*(byte*)((byte*)b + 5) = *(byte*)((byte*)i + 5);
		*(byte*)((byte*)b + 6) = *(byte*)((byte*)i + 6);
		*(byte*)((byte*)b + 7) = *(byte*)((byte*)i + 7);
		return b;
	}

	/// <summary>
	/// Copies the four flags, then makes the destination's handle target the same
	/// ProjectionInteractor as the source's. The handle ints stay distinct, so each wrapper frees
	/// its own.
	/// </summary>
	internal unsafe static vtProjection* AssignVtProjection(vtProjection* b, vtProjection* i)
	{
		*(byte*)((byte*)b + 4) = *(byte*)((byte*)i + 4);
		*(byte*)((byte*)b + 5) = *(byte*)((byte*)i + 5);
		*(byte*)((byte*)b + 6) = *(byte*)((byte*)i + 6);
		*(byte*)((byte*)b + 7) = *(byte*)((byte*)i + 7);
		nint sourcePtr = new nint(*(int*)((byte*)i + 8));
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		ProjectionInteractor target = (ProjectionInteractor)sourceHandle.Target;
		nint targetPtr = new nint(*(int*)((byte*)b + 8));
		GCHandle targetHandle = (GCHandle)targetPtr;
		targetHandle.Target = target;
		return b;
	}

	internal unsafe static IvtProjection* CreateProjection()
	{
		// 12 bytes holds the first word, the four flags at 4 to 7 and the GCHandle int at 8.
		vtProjection* b = (vtProjection*)@new(12u);
		bool constructed = false;
		vtProjection* i = null;
		try
		{
			if (b != null)
			{
				i = abi(b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(b);
			}
		}
		return (IvtProjection*)i;
	}

	/// <summary>
	/// The flags at offsets 4, 5, 6 and 7 select which of the four interactor events (ReadyEvent,
	/// status change, projection done, cal points sent) get a handler removed. Detaching comes
	/// before ShutDown, and both steps are skipped when the handle's target is null.
	/// </summary>
	internal unsafe static void DestroyProjection(vtProjection* b)
	{
		nint ptr = new nint(*(int*)((byte*)b + 8));
		GCHandle handle = (GCHandle)ptr;
		if (handle.Target != null)
		{
			if (*(byte*)((byte*)b + 4) != 0)
			{
				CEventHandler cEventHandler = new CEventHandler(0);
				nint ptr2 = new nint(*(int*)((byte*)b + 8));
				GCHandle handle2 = (GCHandle)ptr2;
				((ProjectionInteractor)handle2.Target).ReadyEvent -= new ReadyHandler(cEventHandler.Callback);
			}
			if (*(byte*)((byte*)b + 5) != 0)
			{
				CProjStatEventHandler cProjStatEventHandler = new CProjStatEventHandler(0);
				nint ptr3 = new nint(*(int*)((byte*)b + 8));
				GCHandle handle3 = (GCHandle)ptr3;
				((ProjectionInteractor)handle3.Target).OnProjectionStatusChange -= new ProjectionStatusHandler(cProjStatEventHandler.Callback);
			}
			if (*(byte*)((byte*)b + 6) != 0)
			{
				CContextListChangeEventHandler cContextListChangeEventHandler = new CContextListChangeEventHandler(0);
				nint ptr4 = new nint(*(int*)((byte*)b + 8));
				GCHandle handle4 = (GCHandle)ptr4;
				((ProjectionInteractor)handle4.Target).OnProjectionDone -= new DisplayListChangeHandler(cContextListChangeEventHandler.Callback);
			}
			if (*(byte*)((byte*)b + 7) != 0)
			{
				CCalPtsSentEventHandler cCalPtsSentEventHandler = new CCalPtsSentEventHandler(0);
				nint ptr5 = new nint(*(int*)((byte*)b + 8));
				GCHandle handle5 = (GCHandle)ptr5;
				((ProjectionInteractor)handle5.Target).OnCalPtsSent -= new CalPtsSentHandler(cCalPtsSentEventHandler.Callback);
			}
		}
		// Reads the handle again, so ShutDown runs on whatever target the handle holds after the
		// detaching.
		nint ptr6 = new nint(*(int*)((byte*)b + 8));
		GCHandle handle6 = (GCHandle)ptr6;
		if (handle6.Target != null)
		{
			nint ptr7 = new nint(*(int*)((byte*)b + 8));
			GCHandle handle7 = (GCHandle)ptr7;
			((ProjectionInteractor)handle7.Target).ShutDown();
		}
	}

	/// <summary>
	/// Has no null check, unlike the other forwarders, so the handle must already hold a live
	/// interactor.
	/// </summary>
	internal unsafe static void ConnectAndInitialize(vtProjection* b, [MarshalAs(UnmanagedType.U1)] bool allowNetworkProjectors)
	{
		nint ptr = new nint(*(int*)((byte*)b + 8));
		GCHandle handle = (GCHandle)ptr;
		((ProjectionInteractor)handle.Target).ConnectAndInitialize(allowNetworkProjectors);
	}

	/// <summary>
	/// Returns false without a target; otherwise it returns the interactor's result for context
	/// index idx.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetupDisplayContext(vtProjection* b, int idx)
	{
		nint ptr = new nint(*(int*)((byte*)b + 8));
		GCHandle handle = (GCHandle)ptr;
		if (handle.Target == null)
		{
			return false;
		}
		nint ptr2 = new nint(*(int*)((byte*)b + 8));
		GCHandle handle2 = (GCHandle)ptr2;
		return ((ProjectionInteractor)handle2.Target).SetupDisplayContext(idx);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SendToolCal(vtProjection* b, ATL.w* projector, LLProjToolCal* ptSet)
	{
		DestroyString(projector);
		return false;
	}

	/// <summary>
	/// Returns 0 when no interactor is attached, which callers cannot tell apart from an interactor
	/// that reports zero contexts.
	/// </summary>
	internal unsafe static int GetNumberOfContexts(vtProjection* b)
	{
		nint ptr = new nint(*(int*)((byte*)b + 8));
		GCHandle handle = (GCHandle)ptr;
		if (handle.Target == null)
		{
			return 0;
		}
		nint ptr2 = new nint(*(int*)((byte*)b + 8));
		GCHandle handle2 = (GCHandle)ptr2;
		return ((ProjectionInteractor)handle2.Target).GetNumberOfContexts();
	}

	/// <summary>
	/// Returns false both when no interactor is attached and when the interactor's clear reports
	/// false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ClearAllProjection(vtProjection* b)
	{
		nint ptr = new nint(*(int*)((byte*)b + 8));
		GCHandle handle = (GCHandle)ptr;
		if (handle.Target == null)
		{
			return false;
		}
		nint ptr2 = new nint(*(int*)((byte*)b + 8));
		GCHandle handle2 = (GCHandle)ptr2;
		return ((ProjectionInteractor)handle2.Target).ClearAllProjection();
	}

	/// <summary>
	/// Same release as FreeGPSHandle: frees the handle stored in the first word and writes 0 back,
	/// so reading the slot again through a GCHandle conversion throws.
	/// </summary>
	internal unsafe static void FreeHandle(ce* b)
	{
		nint ptr = new nint(*(int*)b);
		GCHandle handle = (GCHandle)ptr;
		handle.Free();
		*(int*)b = 0;
	}

	/// <summary>
	/// Each slot is 4 bytes and is returned as a CString address. Indexes outside 0 to size minus 1
	/// go to AfxThrowInvalidArgException.
	/// </summary>
	internal unsafe static ATL.w* ElementAt(CStringArray* b, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((byte*)b + 8))
		{
			return (ATL.w*)(nIndex * 4 + *(int*)((byte*)b + 4));
		}
		AfxThrowInvalidArgException();
		return null;
	}

	/// <summary>
	/// Copies the three doubles at 8, 16 and 24 and leaves the first 8 bytes of the destination as
	/// they are.
	/// </summary>
	internal unsafe static void CopyVector(ProjVector* b, ProjVector* pv)
	{
		*(double*)((byte*)b + 8) = *(double*)((byte*)pv + 8);
		*(double*)((byte*)b + 16) = *(double*)((byte*)pv + 16);
		*(double*)((byte*)b + 24) = *(double*)((byte*)pv + 24);
	}

	/// <summary>
	/// Scales each coordinate in place by the same factor: (1, 2, 3) with factor 2 becomes (2, 4,
	/// 6), and a factor of 0 zeroes the vector.
	/// </summary>
	internal unsafe static void ScaleVector(ProjVector* b, double* scaleFactor)
	{
		*(double*)((byte*)b + 8) = *scaleFactor * *(double*)((byte*)b + 8);
		*(double*)((byte*)b + 16) = *(double*)((byte*)b + 16) * *scaleFactor;
		*(double*)((byte*)b + 24) = *(double*)((byte*)b + 24) * *scaleFactor;
	}

	internal unsafe static void DestroyVector(ProjVector* b)
	{
	}

	/// <summary>
	/// Strings at 4 and 8 are assigned; the byte at 12 and the doubles at 16, 24 and 32 are plain
	/// copies, ending inside the 40-byte block CloneTransmitterPair allocates.
	/// </summary>
	internal unsafe static void CopyTransmitterPair(GPSTransmitterPair* b, GPSTransmitterPair* source)
	{
		AssignString((ATL.w*)((byte*)b + 4), (ATL.w*)((byte*)source + 4));
		AssignString((ATL.w*)((byte*)b + 8), (ATL.w*)((byte*)source + 8));
		*(byte*)((byte*)b + 12) = *(byte*)((byte*)source + 12);
		*(double*)((byte*)b + 16) = *(double*)((byte*)source + 16);
		*(double*)((byte*)b + 24) = *(double*)((byte*)source + 24);
		*(double*)((byte*)b + 32) = *(double*)((byte*)source + 32);
	}

	internal unsafe static GPSTransmitterPair* CloneTransmitterPair(GPSTransmitterPair* b)
	{
		// Allocates 40 bytes and hands the block and source to aeq, freeing the block only if aeq
		// throws; a null from @new yields null.
		GPSTransmitterPair* pair = (GPSTransmitterPair*)@new(40u);
		bool constructed = false;
		GPSTransmitterPair* result = null;
		try
		{
			if (pair != null)
			{
				result = aeq(pair, b);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(pair);
			}
		}
		return result;
	}
}
