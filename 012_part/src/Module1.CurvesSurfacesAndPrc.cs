/*
 * Gives raw-pointer accessors, type-identity checks, assignment helpers and teardown wrappers for
 * a family of curve and surface objects, plus converters from A3D data records into Iw values.
 * Every accessor reads or writes a field at a fixed byte offset from self, so each offset must
 * match the object layout used by the rest of the program; related types share offsets (ellipse,
 * parabola and hyperbola keep placement at 40 and interval at 112, and revolved surfaces add their
 * own fields from 240). Each IsKindOf tests a fixed chain of numeric ids, sometimes handing off to
 * a parent's IsKindOf, and every chain ends by accepting 11001. Assign helpers run a shared base
 * copy (ehc or ekr) before copying subtype fields, and each deleting destructor runs its teardown
 * call before the conditional release.
 */
using System;
using System.Runtime.CompilerServices;

internal partial class Module1
{
    /// <summary>
    /// Returns 1 for 14036 or any id in the tail 14001, 12060, 11001, else 0; unlike
    /// IwLine_IsKindOf it does not accept 14033. Example: 12060 fails the first two tests, reaches
    /// the inner branch and yields 1; 500 yields 0.
    /// </summary>
    internal static unsafe int IwOffsetCurve_IsKindOf(IwOffsetCurve* self, int typeId)
    {
        int result;
        if (14036==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (14001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                // The 12060 test is inverted, so the comparison with 11001 runs only when the id
                // is not 12060; a match on either one gives true.
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    /// <summary>
    /// The root point is stored inline at offset 40, so the returned pointer aliases self: writes
    /// through it change the line, and it is valid only while self is. The next field starts at 64,
    /// which leaves 24 bytes, room for three 8-byte components.
    /// </summary>
    internal static unsafe IwVector3d* IwLine_GetRootPoint(IwLine* self)
    {
        return (IwVector3d*)((long)self+40L);
    }

    /// <summary>
    /// The direction is inline at 64 and is followed by the interval at 88, the same 24-byte
    /// spacing as the root point.
    /// </summary>
    internal static unsafe IwVector3d* IwLine_GetDirection(IwLine* self)
    {
        return (IwVector3d*)((long)self+64L);
    }

    /// <summary>
    /// The interval holds two 8-byte values from 88 up to 104, where the scale starts.
    /// </summary>
    internal static unsafe IwExtent1d* IwLine_GetInterval(IwLine* self)
    {
        return (IwExtent1d*)((long)self+88L);
    }

    /// <summary>
    /// Returns the scale by value, so changing the result has no effect on the line.
    /// </summary>
    internal static unsafe double IwLine_GetScale(IwLine* self)
    {
        return *(double*)((long)self+104L);
    }

    /// <summary>
    /// Copies the 16-byte interval at offset 88 into caller-owned output and returns output so
    /// calls can be chained; self is not modified.
    /// </summary>
    internal static unsafe IwExtent1d* IwLine_CopyInterval(IwLine* self, IwExtent1d* output)
    {
        // The second 8 bytes are moved as a raw 64-bit integer, which carries the stored double
        // over bit for bit; target only holds the destination address.
        ulong target;
        *(double*)output = *(double*)((long)self+88L);
        *(long*)(target=(ulong)output+8UL) = *(long*)((long)self+88L+8L);
        return output;
    }

    /// <summary>
    /// The degree is the constant 1 whatever the object's state, just as IsPlanar is 1 and
    /// IsRational is 0 below.
    /// </summary>
    internal static unsafe uint IwLine_GetDegree(IwLine* self)
    {
        return 1U;
    }

    internal static unsafe int IwLine_IsPlanar(IwLine* self)
    {
        return 1;
    }

    internal static unsafe int IwLine_IsRational(IwLine* self)
    {
        return 0;
    }

    internal static unsafe int IwLine_GetTypeId(IwLine* self)
    {
        return 14010;
    }

    /// <summary>
    /// Tests its own id 14010, then 14033, then the tail 14001, 12060, 11001. Example: 14033 sets
    /// inner to 1, so the result is 1.
    /// </summary>
    internal static unsafe int IwLine_IsKindOf(IwLine* self, int typeId)
    {
        int result;
        if (14010==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (14033==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (14001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    internal static unsafe int IwConic_GetTypeId(IwConic* self)
    {
        return 14020;
    }

    /// <summary>
    /// Accepts 14020 and the 14001, 12060, 11001 tail, but not 14033. IwEllipse_IsKindOf below does
    /// not include 14020 in its chain.
    /// </summary>
    internal static unsafe int IwConic_IsKindOf(IwConic* self, int typeId)
    {
        int result;
        if (14020==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (14001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    /// <summary>
    /// The mode is the 4-byte int at offset 4, returned unchanged.
    /// </summary>
    internal static unsafe int IwPolarConversion_GetMode(IwPolarConversion* self)
    {
        return *(int*)((long)self+4L);
    }

    /// <summary>
    /// The placement is inline at 40 and the interval at 112. IwParabola and IwHyperbola use the
    /// same two offsets, so their accessors read the same bytes.
    /// </summary>
    internal static unsafe IwAxis2Placement* IwEllipse_GetPlacement(IwEllipse* self)
    {
        return (IwAxis2Placement*)((long)self+40L);
    }

    internal static unsafe IwExtent1d* IwEllipse_GetInterval(IwEllipse* self)
    {
        return (IwExtent1d*)((long)self+112L);
    }

    internal static unsafe uint IwEllipse_GetDegree(IwEllipse* self)
    {
        return 2U;
    }

    /// <summary>
    /// The interval's lower bound at 112 and its upper bound at 120 are the two halves that
    /// GetInterval and CopyInterval expose.
    /// </summary>
    internal static unsafe double IwEllipse_GetIntervalMin(IwEllipse* self)
    {
        return *(double*)((long)self+112L);
    }

    internal static unsafe double IwEllipse_GetIntervalMax(IwEllipse* self)
    {
        return *(double*)((long)self+120L);
    }

    /// <summary>
    /// The major radius is at 128 and the minor radius at 136. IwCircle_GetRadius reads the same
    /// 128 slot.
    /// </summary>
    internal static unsafe double IwEllipse_GetMajorRadius(IwEllipse* self)
    {
        return *(double*)((long)self+128L);
    }

    internal static unsafe double IwEllipse_GetMinorRadius(IwEllipse* self)
    {
        return *(double*)((long)self+136L);
    }

    /// <summary>
    /// Works like IwLine_CopyInterval but reads from offset 112: one double copy and then a raw
    /// 8-byte copy into output.
    /// </summary>
    internal static unsafe IwExtent1d* IwEllipse_CopyInterval(IwEllipse* self, IwExtent1d* output)
    {
        ulong target;
        *(double*)output = *(double*)((long)self+112L);
        *(long*)(target=(ulong)output+8UL) = *(long*)((long)self+112L+8L);
        return output;
    }

    internal static unsafe int IwEllipse_IsPlanar(IwEllipse* self)
    {
        return 1;
    }

    internal static unsafe int IwEllipse_GetTypeId(IwEllipse* self)
    {
        return 14022;
    }

    /// <summary>
    /// The chain is 14022, then 14033, then the 14001, 12060, 11001 tail. Example: 14001 reaches
    /// baseResult = 1 and the method returns 1.
    /// </summary>
    internal static unsafe int IwEllipse_IsKindOf(IwEllipse* self, int typeId)
    {
        int result;
        if (14022==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (14033==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (14001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    /// <summary>
    /// Reads the slot at 128 that IwEllipse_GetMajorRadius also reads, so for a circle object both
    /// calls return the same number.
    /// </summary>
    internal static unsafe double IwCircle_GetRadius(IwCircle* self)
    {
        return *(double*)((long)self+128L);
    }

    internal static unsafe int IwCircle_GetTypeId(IwCircle* self)
    {
        return 14021;
    }

    /// <summary>
    /// Accepts 14021, then defers to IwEllipse_IsKindOf, so a circle also answers 1 for 14022,
    /// 14033, 14001, 12060 and 11001. Example: 14022 fails the first test, and the ellipse check
    /// returns 1.
    /// </summary>
    internal static unsafe int IwCircle_IsKindOf(IwCircle* self, int typeId)
    {
        int result;
        if (14021==typeId)
        {
            result = 1;
        }
        else
        {
            result = IwEllipse_IsKindOf((IwEllipse*)self, typeId);
        }
        return result;
    }

    /// <summary>
    /// The whole copy is handed to ehc with both pointers seen as IwEllipse, so this method copies
    /// no field of its own. It returns self so assignments can be chained.
    /// </summary>
    internal static unsafe IwCircle* IwCircle_Assign(IwCircle* self, IwCircle* other)
    {
        ehc((IwEllipse*)self, (IwEllipse*)other);
        return self;
    }

    /// <summary>
    /// Uses the same layout as the ellipse: the placement is inline at 40 and the interval at 112.
    /// </summary>
    internal static unsafe IwAxis2Placement* IwParabola_GetPlacement(IwParabola* self)
    {
        return (IwAxis2Placement*)((long)self+40L);
    }

    internal static unsafe IwExtent1d* IwParabola_GetInterval(IwParabola* self)
    {
        return (IwExtent1d*)((long)self+112L);
    }

    /// <summary>
    /// Same two-step 16-byte copy from offset 112 as the ellipse and hyperbola versions.
    /// </summary>
    internal static unsafe IwExtent1d* IwParabola_CopyInterval(IwParabola* self, IwExtent1d* output)
    {
        ulong target;
        *(double*)output = *(double*)((long)self+112L);
        *(long*)(target=(ulong)output+8UL) = *(long*)((long)self+112L+8L);
        return output;
    }

    /// <summary>
    /// The focal distance sits at 128, the slot the ellipse layout uses for its major radius.
    /// </summary>
    internal static unsafe double IwParabola_GetFocalDistance(IwParabola* self)
    {
        return *(double*)((long)self+128L);
    }

    internal static unsafe int IwParabola_IsPlanar(IwParabola* self)
    {
        return 1;
    }

    internal static unsafe int IwParabola_GetTypeId(IwParabola* self)
    {
        return 14023;
    }

    /// <summary>
    /// The chain is 14023, then 14033, then the shared 14001, 12060, 11001 tail.
    /// </summary>
    internal static unsafe int IwParabola_IsKindOf(IwParabola* self, int typeId)
    {
        int result;
        if (14023==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (14033==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (14001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    internal static unsafe IwAxis2Placement* IwHyperbola_GetPlacement(IwHyperbola* self)
    {
        return (IwAxis2Placement*)((long)self+40L);
    }

    internal static unsafe IwExtent1d* IwHyperbola_GetInterval(IwHyperbola* self)
    {
        return (IwExtent1d*)((long)self+112L);
    }

    /// <summary>
    /// The major radius is at 128 and the minor radius at 136, the same offsets as in IwEllipse.
    /// </summary>
    internal static unsafe double IwHyperbola_GetMajorRadius(IwHyperbola* self)
    {
        return *(double*)((long)self+128L);
    }

    internal static unsafe double IwHyperbola_GetMinorRadius(IwHyperbola* self)
    {
        return *(double*)((long)self+136L);
    }

    internal static unsafe IwExtent1d* IwHyperbola_CopyInterval(IwHyperbola* self, IwExtent1d* output)
    {
        ulong target;
        *(double*)output = *(double*)((long)self+112L);
        *(long*)(target=(ulong)output+8UL) = *(long*)((long)self+112L+8L);
        return output;
    }

    internal static unsafe int IwHyperbola_IsPlanar(IwHyperbola* self)
    {
        return 1;
    }

    internal static unsafe int IwHyperbola_GetTypeId(IwHyperbola* self)
    {
        return 14024;
    }

    /// <summary>
    /// The chain is 14024, then 14033, then the shared curve tail.
    /// </summary>
    internal static unsafe int IwHyperbola_IsKindOf(IwHyperbola* self, int typeId)
    {
        int result;
        if (14024==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (14033==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (14001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    /// <summary>
    /// The form is the 4-byte int at offset 28, cast to the enum. SetForm writes this slot and
    /// IwBSplineSurface_Assign copies it.
    /// </summary>
    internal static unsafe IwBSplineSurfaceForm IwBSplineSurface_GetForm(IwBSplineSurface* self)
    {
        return (IwBSplineSurfaceForm)(*(int*)((long)self+28L));
    }

    /// <summary>
    /// The value is stored without any range check, so any int cast to the enum lands in the slot.
    /// </summary>
    internal static unsafe void IwBSplineSurface_SetForm(IwBSplineSurface* self, IwBSplineSurfaceForm eBSplineSurfaceForm)
    {
        *(int*)((long)self+28L) = (int)eBSplineSurfaceForm;
    }

    internal static unsafe int IwBSplineSurface_GetTypeId(IwBSplineSurface* self)
    {
        return 15002;
    }

    /// <summary>
    /// Surface chains use 15001 where curve chains use 14001: here the chain is 15002, 15001, then
    /// 12060 and 11001.
    /// </summary>
    internal static unsafe int IwBSplineSurface_IsKindOf(IwBSplineSurface* self, int typeId)
    {
        int result;
        if (15002==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (15001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    /// <summary>
    /// Copies seven 4-byte fields, offsets 4 through 28, from other into self; bytes 0 to 3 of self
    /// are left as they were. If self and other are the same object, each write stores the value
    /// just read, so nothing changes.
    /// </summary>
    internal static unsafe IwBSplineSurface* IwBSplineSurface_Assign(IwBSplineSurface* self, IwBSplineSurface* other)
    {
        *(int*)((long)self+4L) = *(int*)((long)other+4L);
        *(int*)((long)self+8L) = *(int*)((long)other+8L);
        *(int*)((long)self+12L) = *(int*)((long)other+12L);
        *(int*)((long)self+16L) = *(int*)((long)other+16L);
        *(int*)((long)self+20L) = *(int*)((long)other+20L);
        *(int*)((long)self+24L) = *(int*)((long)other+24L);
        *(int*)((long)self+28L) = *(int*)((long)other+28L);
        return self;
    }

    /// <summary>
    /// The degree is the constant 3, and IsRational below is the constant 0.
    /// </summary>
    internal static unsafe uint IwCrvOnSurf_GetDegree(IwCrvOnSurf* self)
    {
        return 3U;
    }

    /// <summary>
    /// The UV curve pointer is kept in the 4-byte slot at 48 and the base surface in the one at 52.
    /// The matching setters convert through int the same way, so getter and setter must agree on
    /// that width.
    /// </summary>
    internal static unsafe IwCurve* IwCrvOnSurf_GetUVCurve(IwCrvOnSurf* self)
    {
        return (IwCurve*)(*(int*)((long)self+48L));
    }

    internal static unsafe IwSurface* IwCrvOnSurf_GetBaseSurface(IwCrvOnSurf* self)
    {
        return (IwSurface*)(*(int*)((long)self+52L));
    }

    internal static unsafe int IwCrvOnSurf_IsRational(IwCrvOnSurf* self)
    {
        return 0;
    }

    /// <summary>
    /// Overwrites the slot at 48 and makes no call on the value it replaces. A null cpUVCurve is
    /// stored as given.
    /// </summary>
    internal static unsafe void IwCrvOnSurf_SetUVCurve(IwCrvOnSurf* self, IwCurve* cpUVCurve)
    {
        *(int*)((long)self+48L) = (int)cpUVCurve;
    }

    internal static unsafe void IwCrvOnSurf_SetBaseSurface(IwCrvOnSurf* self, IwSurface* cpBaseSurface)
    {
        *(int*)((long)self+52L) = (int)cpBaseSurface;
    }

    /// <summary>
    /// The accuracy is a double at 40, just before the pointer slots at 48 and 52.
    /// </summary>
    internal static unsafe void IwCrvOnSurf_SetAccuracy(IwCrvOnSurf* self, double dAccuracy)
    {
        *(double*)((long)self+40L) = dAccuracy;
    }

    internal static unsafe int IwCrvOnSurf_GetTypeId(IwCrvOnSurf* self)
    {
        return 15210;
    }

    /// <summary>
    /// Accepts 15210, then falls back on the curve ids 14033, 14001, 12060 and 11001, not the
    /// surface ids.
    /// </summary>
    internal static unsafe int IwCrvOnSurf_IsKindOf(IwCrvOnSurf* self, int typeId)
    {
        int result;
        if (15210==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (14033==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (14001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    internal static unsafe int IwIsoCurve_GetTypeId(IwIsoCurve* self)
    {
        return 15200;
    }

    /// <summary>
    /// Accepts 15200, then the 14001, 12060, 11001 tail; 14033 is not in this chain.
    /// </summary>
    internal static unsafe int IwIsoCurve_IsKindOf(IwIsoCurve* self, int typeId)
    {
        int result;
        if (15200==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (14001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    internal static unsafe int IwPlane_GetTypeId(IwPlane* self)
    {
        return 15011;
    }

    /// <summary>
    /// Also accepts 15002, the id IwBSplineSurface_GetTypeId returns, before the 15001, 12060,
    /// 11001 tail. Example: 15002 sets inner to 1.
    /// </summary>
    internal static unsafe int IwPlane_IsKindOf(IwPlane* self, int typeId)
    {
        int result;
        if (15011==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (15002==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (15001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    /// <summary>
    /// The plane's placement is inline at 32, not at 40 as for the curves above.
    /// </summary>
    internal static unsafe IwAxis2Placement* IwPlane_GetPlacement(IwPlane* self)
    {
        return (IwAxis2Placement*)((long)self+32L);
    }

    /// <summary>
    /// The layout read here puts the offset distance at 16, the allow-extension flag at 24, and the
    /// base and auxiliary surface pointers in 4-byte slots at 32 and 36.
    /// </summary>
    internal static unsafe double IwOffsetSurface_GetOffsetDistance(IwOffsetSurface* self)
    {
        return *(double*)((long)self+16L);
    }

    internal static unsafe IwSurface* IwOffsetSurface_GetBaseSurface(IwOffsetSurface* self)
    {
        return (IwSurface*)(*(int*)((long)self+32L));
    }

    internal static unsafe IwSurface* IwOffsetSurface_GetAuxiliarySurface(IwOffsetSurface* self)
    {
        return (IwSurface*)(*(int*)((long)self+36L));
    }

    /// <summary>
    /// Returns 3 for either parameter direction; paramType is not read.
    /// </summary>
    internal static unsafe uint IwOffsetSurface_GetDegree(IwOffsetSurface* self, IwSurfParamType paramType)
    {
        return 3U;
    }

    internal static unsafe void IwOffsetSurface_SetOffsetDistance(IwOffsetSurface* self, double dOffsetDistance)
    {
        *(double*)((long)self+16L) = dOffsetDistance;
    }

    /// <summary>
    /// The flag is stored as given, with no change to 0 or 1, so any nonzero value is kept as it
    /// is.
    /// </summary>
    internal static unsafe void IwOffsetSurface_SetAllowExtension(IwOffsetSurface* self, int bAllowExtension)
    {
        *(int*)((long)self+24L) = bAllowExtension;
    }

    /// <summary>
    /// Does not change which surface is the base. It reads the pointer already held at 32 and
    /// copies pSurface's 4-byte fields at offsets 4, 8 and 12 into that existing object, so the
    /// slot must already hold a surface and pSurface must be non-null. Bytes 0 to 3 and anything
    /// past 16 are not copied.
    /// </summary>
    internal static unsafe void IwOffsetSurface_AssignBaseSurface(IwOffsetSurface* self, IwSurface* pSurface)
    {
        IwSurface* baseSurface = (IwSurface*)(*(int*)((long)self+32L));
        *(int*)((long)baseSurface+4L) = *(int*)((long)pSurface+4L);
        *(int*)((long)baseSurface+8L) = *(int*)((long)pSurface+8L);
        *(int*)((long)baseSurface+12L) = *(int*)((long)pSurface+12L);
    }

    internal static unsafe int IwOffsetSurface_GetTypeId(IwOffsetSurface* self)
    {
        return 15400;
    }

    /// <summary>
    /// Accepts 15400, then the 15001, 12060, 11001 tail, without 15002.
    /// </summary>
    internal static unsafe int IwOffsetSurface_IsKindOf(IwOffsetSurface* self, int typeId)
    {
        int result;
        if (15400==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (15001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    /// <summary>
    /// hmj runs on every call. cza runs only when bit 0 of flags is set: flags 1 or 3 call it, 0 or
    /// 2 do not. Self is returned either way.
    /// </summary>
    internal static unsafe void* IwOffsetSurface_DeletingDestructor(IwOffsetSurface* self, uint flags)
    {
        hmj((IwOffsetSurface*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Always returns 0 here; IwCylinder_IsCylinder returns 1.
    /// </summary>
    internal static unsafe int IwSurfOfRevolution_IsCylinder(IwSurfOfRevolution* self)
    {
        return 0;
    }

    /// <summary>
    /// The revolution layout read here puts the profile state at 32, the profile curve slot at 36,
    /// the placement inline at 48, the axis state at 152 and the seam state at 160.
    /// </summary>
    internal static unsafe int IwSurfOfRevolution_GetProfileState(IwSurfOfRevolution* self)
    {
        return *(int*)((long)self+32L);
    }

    internal static unsafe int IwSurfOfRevolution_GetSeamState(IwSurfOfRevolution* self)
    {
        return *(int*)((long)self+160L);
    }

    internal static unsafe IwBSplineCurve* IwSurfOfRevolution_GetProfileCurve(IwSurfOfRevolution* self)
    {
        return (IwBSplineCurve*)(*(int*)((long)self+36L));
    }

    internal static unsafe int IwSurfOfRevolution_GetTypeId(IwSurfOfRevolution* self)
    {
        return 15020;
    }

    /// <summary>
    /// The chain is 15020, then 15002, 15001, 12060, 11001. Cone, cylinder, sphere, torus and
    /// cutter checks all end up here.
    /// </summary>
    internal static unsafe int IwSurfOfRevolution_IsKindOf(IwSurfOfRevolution* self, int typeId)
    {
        int result;
        if (15020==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (15002==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (15001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    internal static unsafe int IwSurfOfRevolution_GetAxisState(IwSurfOfRevolution* self)
    {
        return *(int*)((long)self+152L);
    }

    internal static unsafe IwAxis2Placement* IwSurfOfRevolution_GetPlacement(IwSurfOfRevolution* self)
    {
        return (IwAxis2Placement*)((long)self+48L);
    }

    /// <summary>
    /// Cone-specific fields follow the revolution layout: the radius at 240, the angle at 248 and
    /// the orientation int at 256.
    /// </summary>
    internal static unsafe int IwCone_GetOrientation(IwCone* self)
    {
        return *(int*)((long)self+256L);
    }

    internal static unsafe int IwCone_GetTypeId(IwCone* self)
    {
        return 15012;
    }

    /// <summary>
    /// Accepts 15012, otherwise answers as a surface of revolution. Example: 15020 returns 1
    /// through the fallback.
    /// </summary>
    internal static unsafe int IwCone_IsKindOf(IwCone* self, int typeId)
    {
        int result;
        if (15012==typeId)
        {
            result = 1;
        }
        else
        {
            result = IwSurfOfRevolution_IsKindOf((IwSurfOfRevolution*)self, typeId);
        }
        return result;
    }

    /// <summary>
    /// ekr copies the shared revolution part first, then the cone's own radius, angle and
    /// orientation are copied in that order.
    /// </summary>
    internal static unsafe IwCone* IwCone_Assign(IwCone* self, IwCone* other)
    {
        ekr((IwSurfOfRevolution*)self, (IwSurfOfRevolution*)other);
        *(double*)((long)self+240L) = *(double*)((long)other+240L);
        *(double*)((long)self+248L) = *(double*)((long)other+248L);
        *(int*)((long)self+256L) = *(int*)((long)other+256L);
        return self;
    }

    /// <summary>
    /// Counts the cone as cylindrical when the absolute value of the angle at 248 is below 1e-12.
    /// Example: 5e-13 gives 1, -1e-9 gives 0, and exactly 0 gives 1. The tolerance is absolute, not
    /// scaled by any size.
    /// </summary>
    internal static unsafe int IwCone_IsCylindrical(IwCone* self)
    {
        double halfAngle = *(double*)((long)self+248L);
        double magnitude;
        if (halfAngle<0.0)
        {
            magnitude = (0.0-halfAngle);
        }
        else
        {
            magnitude = halfAngle;
        }
        int result;
        // The comparison is strict, so a magnitude of exactly 1e-12 counts as not cylindrical.
        if (magnitude<1E-12)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static unsafe double IwCone_GetRadius(IwCone* self)
    {
        return *(double*)((long)self+240L);
    }

    internal static unsafe double IwCone_GetTopRadius(IwCone* self)
    {
        // The angle is stored in degrees and is converted with π/180 before Math.Tan. The top
        // radius is the height that GetMaxHeight also returns (ibd) times tan(angle), plus the
        // base radius at 240. Example: radius 2, ibd 10 and angle 45 give 10·1+2 = 12. Angles near
        // ±90 make tan very large.
        double angle = *(double*)((long)self+248L)*3.1415926535897931/180.0;
        return ibd((IwCone*)self)*Math.Tan(angle)+(*(double*)((long)self+240L));
    }

    /// <summary>
    /// Paired with GetMaxHeight, this makes the height range 0 to ibd(self).
    /// </summary>
    internal static unsafe double IwCone_GetMinHeight(IwCone* self)
    {
        return 0.0;
    }

    internal static unsafe double IwCone_GetMaxHeight(IwCone* self)
    {
        return ibd((IwCone*)self);
    }

    /// <summary>
    /// The radius is read from 240, the same slot the cone uses.
    /// </summary>
    internal static unsafe double IwCylinder_GetRadius(IwCylinder* self)
    {
        return *(double*)((long)self+240L);
    }

    internal static unsafe int IwCylinder_IsCylinder(IwCylinder* self)
    {
        return 1;
    }

    internal static unsafe int IwCylinder_GetTypeId(IwCylinder* self)
    {
        return 15013;
    }

    /// <summary>
    /// Accepts 15013, also accepts the cone id 15012 directly, then falls back on the revolution
    /// chain. A cylinder therefore answers 1 for the cone id, while IwCone_IsKindOf does not accept
    /// 15013.
    /// </summary>
    internal static unsafe int IwCylinder_IsKindOf(IwCylinder* self, int typeId)
    {
        int result;
        if (15013==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (15012==typeId)
            {
                inner = 1;
            }
            else
            {
                inner = IwSurfOfRevolution_IsKindOf((IwSurfOfRevolution*)self, typeId);
            }
            result = inner;
        }
        return result;
    }

    /// <summary>
    /// Identical to IwCone_Assign: ekr first, then the fields at 240, 248 and 256.
    /// </summary>
    internal static unsafe IwCylinder* IwCylinder_Assign(IwCylinder* self, IwCylinder* other)
    {
        ekr((IwSurfOfRevolution*)self, (IwSurfOfRevolution*)other);
        *(double*)((long)self+240L) = *(double*)((long)other+240L);
        *(double*)((long)self+248L) = *(double*)((long)other+248L);
        *(int*)((long)self+256L) = *(int*)((long)other+256L);
        return self;
    }

    /// <summary>
    /// The orientation is an int at 248 and the radius a double at 240; there is no angle field as
    /// in the cone.
    /// </summary>
    internal static unsafe int IwSphere_GetOrientation(IwSphere* self)
    {
        return *(int*)((long)self+248L);
    }

    internal static unsafe double IwSphere_GetRadius(IwSphere* self)
    {
        return *(double*)((long)self+240L);
    }

    internal static unsafe int IwSphere_GetTypeId(IwSphere* self)
    {
        return 15014;
    }

    internal static unsafe int IwSphere_IsKindOf(IwSphere* self, int typeId)
    {
        int result;
        if (15014==typeId)
        {
            result = 1;
        }
        else
        {
            result = IwSurfOfRevolution_IsKindOf((IwSurfOfRevolution*)self, typeId);
        }
        return result;
    }

    /// <summary>
    /// After ekr, copies the double at 240 and the int at 248, which matches the sphere accessors.
    /// </summary>
    internal static unsafe IwSphere* IwSphere_Assign(IwSphere* self, IwSphere* other)
    {
        ekr((IwSurfOfRevolution*)self, (IwSurfOfRevolution*)other);
        *(double*)((long)self+240L) = *(double*)((long)other+240L);
        *(int*)((long)self+248L) = *(int*)((long)other+248L);
        return self;
    }

    /// <summary>
    /// The major radius is at 240 and the minor radius at 248, both doubles. IwTorus_Assign copies
    /// both.
    /// </summary>
    internal static unsafe double IwTorus_GetMajorRadius(IwTorus* self)
    {
        return *(double*)((long)self+240L);
    }

    internal static unsafe double IwTorus_GetMinorRadius(IwTorus* self)
    {
        return *(double*)((long)self+248L);
    }

    internal static unsafe int IwTorus_GetTypeId(IwTorus* self)
    {
        return 15015;
    }

    internal static unsafe int IwTorus_IsKindOf(IwTorus* self, int typeId)
    {
        int result;
        if (15015==typeId)
        {
            result = 1;
        }
        else
        {
            result = IwSurfOfRevolution_IsKindOf((IwSurfOfRevolution*)self, typeId);
        }
        return result;
    }

    internal static unsafe IwTorus* IwTorus_Assign(IwTorus* self, IwTorus* other)
    {
        ekr((IwSurfOfRevolution*)self, (IwSurfOfRevolution*)other);
        *(double*)((long)self+240L) = *(double*)((long)other+240L);
        *(double*)((long)self+248L) = *(double*)((long)other+248L);
        return self;
    }

    internal static unsafe int IwSurfOfExtrusion_GetTypeId(IwSurfOfExtrusion* self)
    {
        return 15030;
    }

    /// <summary>
    /// The chain is 15030, then 15002, 15001, 12060, 11001.
    /// </summary>
    internal static unsafe int IwSurfOfExtrusion_IsKindOf(IwSurfOfExtrusion* self, int typeId)
    {
        int result;
        if (15030==typeId)
        {
            result = 1;
        }
        else
        {
            int inner;
            if (15002==typeId)
            {
                inner = 1;
            }
            else
            {
                int baseResult;
                if (15001==typeId)
                {
                    baseResult = 1;
                }
                else
                {
                    bool isBase;
                    if (12060!=typeId)
                    {
                        isBase = (typeId==11001);
                    }
                    else
                    {
                        isBase = true;
                    }
                    baseResult = (isBase ? 1 : 0);
                }
                inner = baseResult;
            }
            result = inner;
        }
        return result;
    }

    /// <summary>
    /// Returns the 4-byte value at 120 as a plain int; unlike the curve accessors, it is not turned
    /// into a pointer.
    /// </summary>
    internal static unsafe int IwSurfOfExtrusion_GetProfile(IwSurfOfExtrusion* self)
    {
        return *(int*)((long)self+120L);
    }

    /// <summary>
    /// Always 0.0; no field is read.
    /// </summary>
    internal static unsafe double IwSurfOfExtrusion_GetStartDistance(IwSurfOfExtrusion* self)
    {
        return 0.0;
    }

    /// <summary>
    /// Copies three doubles from the inline vector at 64 into output. CopyOrigin does the same from
    /// 40, so the origin fills 40 to 63 and the direction fills 64 to 87.
    /// </summary>
    internal static unsafe IwVector3d* IwSurfOfExtrusion_CopyDirection(IwSurfOfExtrusion* self, IwVector3d* output)
    {
        *(double*)output = *(double*)((long)self+64L);
        ulong target;
        *(double*)(target=(ulong)output+8UL) = *(double*)((long)self+64L+8L);
        *(double*)(target=(ulong)output+16UL) = *(double*)((long)self+64L+16L);
        return output;
    }

    internal static unsafe IwVector3d* IwSurfOfExtrusion_CopyOrigin(IwSurfOfExtrusion* self, IwVector3d* output)
    {
        *(double*)output = *(double*)((long)self+40L);
        ulong target;
        *(double*)(target=(ulong)output+8UL) = *(double*)((long)self+40L+8L);
        *(double*)(target=(ulong)output+16UL) = *(double*)((long)self+40L+16L);
        return output;
    }

    internal static unsafe int IwTangentField_GetTypeId(IwTangentField* self)
    {
        return 15211;
    }

    /// <summary>
    /// Accepts 15211, then defers to IwCrvOnSurf_IsKindOf, which accepts 15210, 14033, 14001, 12060
    /// and 11001.
    /// </summary>
    internal static unsafe int IwTangentField_IsKindOf(IwTangentField* self, int typeId)
    {
        int result;
        if (15211==typeId)
        {
            result = 1;
        }
        else
        {
            result = IwCrvOnSurf_IsKindOf((IwCrvOnSurf*)self, typeId);
        }
        return result;
    }

    /// <summary>
    /// Same pattern as the other deleting destructors: hnv always runs, and cza runs only when
    /// flags has bit 0 set.
    /// </summary>
    internal static unsafe void* IwTangentField_DeletingDestructor(IwTangentField* self, uint flags)
    {
        hnv((IwTangentField*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    internal static unsafe int IwSurfaceCurve_GetTypeId(IwSurfaceCurve* self)
    {
        return 15300;
    }

    /// <summary>
    /// Accepts 15300, then the curve tail 14001, 12060, 11001.
    /// </summary>
    internal static unsafe int IwSurfaceCurve_IsKindOf(IwSurfaceCurve* self, int typeId)
    {
        int result;
        if (15300==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (14001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    internal static unsafe void* IwSurfaceCurve_DeletingDestructor(IwSurfaceCurve* self, uint flags)
    {
        htr((IwSurfaceCurve*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// The extended curve is kept in the 4-byte slot at 32, which SetExtendedCurve writes; the edge
    /// arc length is a double at 24.
    /// </summary>
    internal static unsafe IwBSplineCurve* IwFilletLaw_GetExtendedCurve(IwFilletLaw* self)
    {
        return (IwBSplineCurve*)(*(int*)((long)self+32L));
    }

    /// <summary>
    /// The base law reports 0; IwLinearFilletLaw_IsLinear below reports 1.
    /// </summary>
    internal static unsafe int IwFilletLaw_IsLinear(IwFilletLaw* self)
    {
        return 0;
    }

    internal static unsafe void IwFilletLaw_SetEdgeArcLength(IwFilletLaw* self, double dEdgeArcLength)
    {
        *(double*)((long)self+24L) = dEdgeArcLength;
    }

    internal static unsafe void IwFilletLaw_SetExtendedCurve(IwFilletLaw* self, IwBSplineCurve* pExtended)
    {
        *(int*)((long)self+32L) = (int)pExtended;
    }

    internal static unsafe void* IwFilletLaw_DeletingDestructor(IwFilletLaw* self, uint flags)
    {
        hno((IwFilletLaw*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    internal static unsafe int IwLinearFilletLaw_IsLinear(IwLinearFilletLaw* self)
    {
        return 1;
    }

    /// <summary>
    /// Runs the same hno teardown as the base law, on self seen as IwFilletLaw. The deleting
    /// variant below adds the conditional cza.
    /// </summary>
    internal static unsafe void IwLinearFilletLaw_Destructor(IwLinearFilletLaw* self)
    {
        hno((IwFilletLaw*)self);
    }

    internal static unsafe void* IwLinearFilletLaw_DeletingDestructor(IwLinearFilletLaw* self, uint flags)
    {
        hno((IwFilletLaw*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// iey is the teardown here; the bit-0 test on flags decides whether cza follows.
    /// </summary>
    internal static unsafe void* IwBSplineFilletLaw_DeletingDestructor(IwBSplineFilletLaw* self, uint flags)
    {
        iey((IwBSplineFilletLaw*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Copies the 4-byte fields at offsets 4 and 8 from other into self, leaves bytes 0 to 3 of
    /// self alone, and returns self.
    /// </summary>
    internal static unsafe dz* dz_Assign(dz* self, dz* other)
    {
        *(int*)((long)self+4L) = *(int*)((long)other+4L);
        *(int*)((long)self+8L) = *(int*)((long)other+8L);
        return self;
    }

    /// <summary>
    /// Returns 1001 without writing rTsectPnt or rDeltaPnt, so callers must not read those after
    /// this return.
    /// </summary>
    internal static unsafe int IwSurfaceIntersector_EvaluatePoint(IwSurfaceIntersector* self, IwVector2d* aUVValues, IwVector2d* aUVValuesDelta, IwTsectPnt* rTsectPnt, IwTsectPnt* rDeltaPnt)
    {
        return 1001;
    }

    /// <summary>
    /// Passes dph the address of the member stored inline at offset 276 inside the intersector, not
    /// a pointer read from that slot, and reinterprets the result as IwTsectPnt*.
    /// </summary>
    internal static unsafe IwTsectPnt* IwSurfaceIntersector_AllocateTsectPnt(IwSurfaceIntersector* self)
    {
        return (IwTsectPnt*)dph((IwMemBlockMgr*)((long)self+276L));
    }

    /// <summary>
    /// The cross-seam flag is an int at 252, stored as given.
    /// </summary>
    internal static unsafe void IwSurfaceIntersector_SetAllowCurveCrossSeam(IwSurfaceIntersector* self, int bAllowCurveCrossSeam)
    {
        *(int*)((long)self+252L) = bAllowCurveCrossSeam;
    }

    /// <summary>
    /// The extension distance is a double at 216, stored with no range check.
    /// </summary>
    internal static unsafe void IwSurfaceIntersector_SetExtensionDistance(IwSurfaceIntersector* self, double dExtensionDistance)
    {
        *(double*)((long)self+216L) = dExtensionDistance;
    }

    /// <summary>
    /// The two flags sit side by side: surface 1 at 168, surface 2 at 172.
    /// </summary>
    internal static unsafe void IwSurfaceIntersector_SetUseSurfaceEdges(IwSurfaceIntersector* self, int bUseSurface1Edges, int bUseSurface2Edges)
    {
        *(int*)((long)self+168L) = bUseSurface1Edges;
        *(int*)((long)self+172L) = bUseSurface2Edges;
    }

    /// <summary>
    /// enz runs first. When bit 0 of flags is set, the release step here calls delete rather than
    /// cza.
    /// </summary>
    internal static unsafe void* IwSurfaceIntersector_DeletingDestructor(IwSurfaceIntersector* self, uint flags)
    {
        enz((IwSurfaceIntersector*)self);
        if (0U!=(flags & 1U))
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    internal static unsafe int IwSTEPSurface_GetTypeId(IwSTEPSurface* self)
    {
        return 15410;
    }

    /// <summary>
    /// Accepts 15410, then 15001, 12060, 11001; 15002 is not in this chain.
    /// </summary>
    internal static unsafe int IwSTEPSurface_IsKindOf(IwSTEPSurface* self, int typeId)
    {
        int result;
        if (15410==typeId)
        {
            result = 1;
        }
        else
        {
            int baseResult;
            if (15001==typeId)
            {
                baseResult = 1;
            }
            else
            {
                bool isBase;
                if (12060!=typeId)
                {
                    isBase = (typeId==11001);
                }
                else
                {
                    isBase = true;
                }
                baseResult = (isBase ? 1 : 0);
            }
            result = baseResult;
        }
        return result;
    }

    internal static unsafe void* IwSTEPSurface_DeletingDestructor(IwSTEPSurface* self, uint flags)
    {
        hmd((IwSTEPSurface*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    internal static unsafe int IwCutterSurface_GetTypeId(IwCutterSurface* self)
    {
        return 15420;
    }

    /// <summary>
    /// Accepts 15420, otherwise defers to the revolution chain.
    /// </summary>
    internal static unsafe int IwCutterSurface_IsKindOf(IwCutterSurface* self, int typeId)
    {
        int result;
        if (15420==typeId)
        {
            result = 1;
        }
        else
        {
            result = IwSurfOfRevolution_IsKindOf((IwSurfOfRevolution*)self, typeId);
        }
        return result;
    }

    /// <summary>
    /// After ekr, copies an int at 240 and a double at 248, the reverse of the sphere's types at
    /// those offsets.
    /// </summary>
    internal static unsafe IwCutterSurface* IwCutterSurface_Assign(IwCutterSurface* self, IwCutterSurface* other)
    {
        ekr((IwSurfOfRevolution*)self, (IwSurfOfRevolution*)other);
        *(int*)((long)self+240L) = *(int*)((long)other+240L);
        *(double*)((long)self+248L) = *(double*)((long)other+248L);
        return self;
    }

    /// <summary>
    /// idy always runs; cza follows only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* IwCutterSurface_DeletingDestructor(IwCutterSurface* self, uint flags)
    {
        idy((IwCutterSurface*)self);
        if (0U!=(flags & 1U))
        {
            cza((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Reads components at offsets 8, 16 and 24 of the A3D record, skipping its first 8 bytes, and
    /// multiplies each by dUnitScaleFactor. Example: (1, 2, 3) with factor 10 gives (10, 20, 30).
    /// Unlike ConvertVector3d, there is no iwos_CleanUpNoise step.
    /// </summary>
    internal static unsafe IwVector3d* IwPRCGeomConversion_ConvertScaledVector3d(IwPRCGeomConversion* self, IwVector3d* output, A3DVector3dData* data, double dUnitScaleFactor)
    {
        *(double*)output = *(double*)((long)data+8L)*dUnitScaleFactor;
        ulong target;
        *(double*)(target=(ulong)output+8UL) = *(double*)((long)data+16L)*dUnitScaleFactor;
        *(double*)(target=(ulong)output+16UL) = *(double*)((long)data+24L)*dUnitScaleFactor;
        return output;
    }

    /// <summary>
    /// Sets each component whose magnitude is below 1e-12 to exactly 0. Example: (3e-13, -2.5)
    /// becomes (0, -2.5). The test is strict, so 1e-12 itself is kept.
    /// </summary>
    internal static unsafe IwVector2d* IwPRCGeomConversion_ConvertVector2d(IwPRCGeomConversion* self, IwVector2d* output, A3DVector2dData* data)
    {
        double x = *(double*)((long)data+8L);
        double y = *(double*)((long)data+16L);
        double absX;
        if (x<0.0)
        {
            absX = (0.0-x);
        }
        else
        {
            absX = x;
        }
        double absY;
        // x is reset only after absX is worked out from it, and y's magnitude is taken from the
        // original y, so each snap depends on its own component only.
        if (absX<1E-12)
        {
            x = 0.0;
        }
        if (y<0.0)
        {
            absY = (0.0-y);
        }
        else
        {
            absY = y;
        }
        if (absY<1E-12)
        {
            y = 0.0;
        }
        *(double*)output = x;
        ulong target;
        *(double*)(target=(ulong)output+8UL) = y;
        return output;
    }

    internal static unsafe IwVector3d* IwPRCGeomConversion_ConvertVector3d(IwPRCGeomConversion* self, IwVector3d* output, A3DVector3dData* data)
    {
        // Passes each component through iwos_CleanUpNoise on its own, in x, y, z order, before
        // writing all three to output.
        double x = iwos_CleanUpNoise(*(double*)((long)data+8L));
        double y = iwos_CleanUpNoise(*(double*)((long)data+16L));
        double z = iwos_CleanUpNoise(*(double*)((long)data+24L));
        *(double*)output = x;
        ulong target;
        *(double*)(target=(ulong)output+8UL) = y;
        *(double*)(target=(ulong)output+16UL) = z;
        return output;
    }

    /// <summary>
    /// Maps 0 to 2 and 1 to 1; any other byte value, from 2 to 255, leaves the default 0.
    /// </summary>
    internal static unsafe IwOrTy IwPRCGeomConversion_ConvertOrientation(IwPRCGeomConversion* self, byte m_ucOrientation)
    {
        IwOrTy result = (IwOrTy)0;
        int orientation = (int)m_ucOrientation;
        if (orientation!=0)
        {
            if (orientation==1)
            {
                result = (IwOrTy)1;
            }
        }
        else
        {
            result = (IwOrTy)2;
        }
        return result;
    }

    /// <summary>
    /// Subtracts 1 before the switch, so A3D values 1 to 5 map to 0 to 4. Example: 3 becomes case 2
    /// and yields 2. An input of 0 becomes -1, and values of 6 and up miss every case; both give
    /// the default 5.
    /// </summary>
    internal static unsafe IwBSplineCurveForm IwPRCGeomConversion_ConvertCurveForm(IwPRCGeomConversion* self, A3DEBSplineCurveForm eCrvForm)
    {
        IwBSplineCurveForm result = (IwBSplineCurveForm)5;
        switch ((int)eCrvForm-1)
        {
        case 0:
            result = (IwBSplineCurveForm)0;
            break;
        case 1:
            result = (IwBSplineCurveForm)1;
            break;
        case 2:
            result = (IwBSplineCurveForm)2;
            break;
        case 3:
            result = (IwBSplineCurveForm)3;
            break;
        case 4:
            result = (IwBSplineCurveForm)4;
            break;
        }
        return result;
    }

    internal static unsafe IwBSplineSurfaceForm IwPRCGeomConversion_ConvertSurfaceForm(IwPRCGeomConversion* self, A3DEBSplineSurfaceForm eSrfForm)
    {
        // Values 0 to 10 map to themselves, and anything else gives 9. Because 9 also maps to 9,
        // an out-of-range input cannot be told apart from 9 afterwards.
        IwBSplineSurfaceForm result = (IwBSplineSurfaceForm)9;
        switch (eSrfForm)
        {
        case (A3DEBSplineSurfaceForm)0:
            result = (IwBSplineSurfaceForm)0;
            break;
        case (A3DEBSplineSurfaceForm)1:
            result = (IwBSplineSurfaceForm)1;
            break;
        case (A3DEBSplineSurfaceForm)2:
            result = (IwBSplineSurfaceForm)2;
            break;
        case (A3DEBSplineSurfaceForm)3:
            result = (IwBSplineSurfaceForm)3;
            break;
        case (A3DEBSplineSurfaceForm)4:
            result = (IwBSplineSurfaceForm)4;
            break;
        case (A3DEBSplineSurfaceForm)5:
            result = (IwBSplineSurfaceForm)5;
            break;
        case (A3DEBSplineSurfaceForm)6:
            result = (IwBSplineSurfaceForm)6;
            break;
        case (A3DEBSplineSurfaceForm)7:
            result = (IwBSplineSurfaceForm)7;
            break;
        case (A3DEBSplineSurfaceForm)8:
            result = (IwBSplineSurfaceForm)8;
            break;
        case (A3DEBSplineSurfaceForm)9:
            result = (IwBSplineSurfaceForm)9;
            break;
        case (A3DEBSplineSurfaceForm)10:
            result = (IwBSplineSurfaceForm)10;
            break;
        }
        return result;
    }

    /// <summary>
    /// A plain cast with no check, so the two enums must share numeric values for this to hold.
    /// </summary>
    internal static unsafe IwKnotType IwPRCGeomConversion_ConvertKnotType(IwPRCGeomConversion* self, A3DEKnotType eKnotType)
    {
        return (IwKnotType)eKnotType;
    }

    /// <summary>
    /// Returns 1001 without writing rNurbsUVDomain or rpNewSurface, so callers must not read them
    /// after this return.
    /// </summary>
    internal static unsafe int IwPRCGeomConversion_ConvertAnalyticSurface(IwPRCGeomConversion* self, IwBSplineSurface* pAnalytics, int bSwapUV, int bIsSTEPSurface, IwExtent2d* rNurbsUVDomain, IwSurface** rpNewSurface)
    {
        return 1001;
    }

    /// <summary>
    /// Returns 12040. cy, cz, da, db and dc below return the same id.
    /// </summary>
    internal static unsafe int cx_GetTypeId(cx* self)
    {
        return 12040;
    }

    /// <summary>
    /// Accepts only 12040 or 11001; unlike the curve and surface chains above, 12060 is not
    /// accepted. The five methods below have the same logic.
    /// </summary>
    internal static unsafe int cx_IsKindOf(cx* self, int typeId)
    {
        bool isBase;
        if (12040!=typeId)
        {
            isBase = (typeId==11001);
        }
        else
        {
            isBase = true;
        }
        return (isBase ? 1 : 0);
    }

    /// <summary>
    /// Same id as cx_GetTypeId.
    /// </summary>
    internal static unsafe int cy_GetTypeId(cy* self)
    {
        return 12040;
    }

    /// <summary>
    /// Same two-id test as cx_IsKindOf.
    /// </summary>
    internal static unsafe int cy_IsKindOf(cy* self, int typeId)
    {
        bool isBase;
        if (12040!=typeId)
        {
            isBase = (typeId==11001);
        }
        else
        {
            isBase = true;
        }
        return (isBase ? 1 : 0);
    }

    /// <summary>
    /// Same id as cx_GetTypeId.
    /// </summary>
    internal static unsafe int cz_GetTypeId(cz* self)
    {
        return 12040;
    }

    /// <summary>
    /// Same two-id test as cx_IsKindOf.
    /// </summary>
    internal static unsafe int cz_IsKindOf(cz* self, int typeId)
    {
        bool isBase;
        if (12040!=typeId)
        {
            isBase = (typeId==11001);
        }
        else
        {
            isBase = true;
        }
        return (isBase ? 1 : 0);
    }

    /// <summary>
    /// Same id as cx_GetTypeId.
    /// </summary>
    internal static unsafe int da_GetTypeId(da* self)
    {
        return 12040;
    }

    /// <summary>
    /// Same two-id test as cx_IsKindOf.
    /// </summary>
    internal static unsafe int da_IsKindOf(da* self, int typeId)
    {
        bool isBase;
        if (12040!=typeId)
        {
            isBase = (typeId==11001);
        }
        else
        {
            isBase = true;
        }
        return (isBase ? 1 : 0);
    }

    /// <summary>
    /// Same id as cx_GetTypeId.
    /// </summary>
    internal static unsafe int db_GetTypeId(db* self)
    {
        return 12040;
    }

    /// <summary>
    /// Same two-id test as cx_IsKindOf.
    /// </summary>
    internal static unsafe int db_IsKindOf(db* self, int typeId)
    {
        bool isBase;
        if (12040!=typeId)
        {
            isBase = (typeId==11001);
        }
        else
        {
            isBase = true;
        }
        return (isBase ? 1 : 0);
    }

    /// <summary>
    /// Same id as cx_GetTypeId.
    /// </summary>
    internal static unsafe int dc_GetTypeId(dc* self)
    {
        return 12040;
    }

    /// <summary>
    /// Same two-id test as cx_IsKindOf.
    /// </summary>
    internal static unsafe int dc_IsKindOf(dc* self, int typeId)
    {
        bool isBase;
        if (12040!=typeId)
        {
            isBase = (typeId==11001);
        }
        else
        {
            isBase = true;
        }
        return (isBase ? 1 : 0);
    }
}
