internal unsafe partial class Module1
{
    /// <summary>
    /// Returns 1 when typeId is in the accepted set of five values and 0 otherwise; fwk falls back
    /// to this method, so changing the set also changes what an IwCPolyFace accepts.
    /// </summary>
    internal static int fvz(IwPolyFace* self, int typeId)
    {
        int result = ((18005 == typeId) ? 1 : ((16010 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
    /// <summary>
    /// Runs ikx on the face first, then frees its memory only when bit 0 of flags is set. With
    /// flags 0 the object is cleaned up but stays allocated, and with flags 1 it is released; in
    /// both cases the original pointer is returned, so callers must not dereference it after a
    /// flags-1 call.
    /// </summary>
    internal static void* fwc(IwPolyFace* self, uint flags)
    {
        ikx(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    /// <summary>
    /// Returns the pointer it was given, unchanged.
    /// </summary>
    internal static IwCPolyFace* fwh(IwCPolyFace* self)
    {
        return self;
    }
    /// <summary>
    /// Frees ptr through iwos_Free, passing hxc of the same pointer as the second argument; ptr
    /// must point at an object hxc can read, because hxc is evaluated before the free.
    /// </summary>
    internal static void fwi(void* ptr)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    /// <summary>
    /// Type id reported by an IwCPolyFace; fwk accepts this same value.
    /// </summary>
    internal static int fwj(IwCPolyFace* self)
    {
        return 18004;
    }
    /// <summary>
    /// Accepts 18004 directly and passes every other id to fvz, so the face-level ids also match.
    /// For example, typeId 16010 misses the first test, reaches fvz and returns 1, while 18005 also
    /// returns 1 through fvz.
    /// </summary>
    internal static int fwk(IwCPolyFace* self, int typeId)
    {
        return ((18004 != typeId) ? fvz((IwPolyFace*)self, typeId) : 1);
    }
    /// <summary>
    /// Same flag protocol as fwc, but the cleanup step is ils; only bit 0 of flags decides whether
    /// the memory is released.
    /// </summary>
    internal static void* fwn(IwCPolyFace* self, uint flags)
    {
        ils(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    /// <summary>
    /// Frees ptr with the size or context value hxc reads from the object itself, in that order.
    /// </summary>
    internal static void fwq(void* ptr)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    internal static int fwr(IwPolyShell* self)
    {
        return 18003;
    }
    /// <summary>
    /// Matches the value fwr returns plus the same four other ids fvz accepts after its own; any
    /// other value yields 0.
    /// </summary>
    internal static int fws(IwPolyShell* self, int typeId)
    {
        int result = ((18003 == typeId) ? 1 : ((16010 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
    /// <summary>
    /// Copies the shared topology part through ddw first, then the two words at offsets 44 and 48.
    /// The first word of the object is not touched here, and the caller gets self back so copies
    /// can be chained.
    /// </summary>
    internal static IwPolyShell* fwu(IwPolyShell* self, IwPolyShell* other)
    {
        ddw((IwTopology*)self, (IwTopology*)other);
        *(int*)((byte*)self + 44) = *(int*)((byte*)other + 44);
        *(int*)((byte*)self + 48) = *(int*)((byte*)other + 48);
        return self;
    }
    internal static void fwz(void* ptr)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    internal static int fxa(IwPolyRegion* self)
    {
        return 18002;
    }
    /// <summary>
    /// Same shape as fws, with the own-type value that fxa returns placed first.
    /// </summary>
    internal static int fxb(IwPolyRegion* self, int typeId)
    {
        int result = ((18002 == typeId) ? 1 : ((16010 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
    /// <summary>
    /// Identical copy sequence to fwu: ddw for the common part, then offsets 44 and 48 taken word
    /// for word from other.
    /// </summary>
    internal static IwPolyRegion* fxd(IwPolyRegion* self, IwPolyRegion* other)
    {
        ddw((IwTopology*)self, (IwTopology*)other);
        *(int*)((byte*)self + 44) = *(int*)((byte*)other + 44);
        *(int*)((byte*)self + 48) = *(int*)((byte*)other + 48);
        return self;
    }
    /// <summary>
    /// Reads the double stored at byte offset 136 of the brep.
    /// </summary>
    internal static double fxg(IwPolyBrep* self)
    {
        return *(double*)((byte*)self + 136);
    }
    /// <summary>
    /// Reads the flag word at offset 928, which fxj sets to 1; nothing here clears it.
    /// </summary>
    internal static int fxh(IwPolyBrep* self)
    {
        return *(int*)((byte*)self + 928);
    }
    /// <summary>
    /// Stores the pointer as a 32-bit int at offset 932, so the layout assumes pointers fit in four
    /// bytes; the list is only referenced, not copied.
    /// </summary>
    internal static void fxi(IwPolyBrep* self, km* pDeletedFaces)
    {
        *(int*)((byte*)self + 932) = (int)pDeletedFaces;
    }
    internal static void fxj(IwPolyBrep* self)
    {
        *(int*)((byte*)self + 928) = 1;
    }
    internal static int fxk(IwPolyBrep* self, sbyte* cOutputFileName, IwFileType eType)
    {
        return 1000;
    }
    /// <summary>
    /// Releases the object through iwos_Free; the overload below takes a context argument but
    /// ignores it and frees the same way.
    /// </summary>
    internal static void fxl(void* ptr)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    internal static void fxl(void* ptr, IwContext* context)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    internal static int fxm(IwPolyBrep* self)
    {
        return 18001;
    }
    /// <summary>
    /// Accepts the value fxm returns, 16050, 12060 and 11001; unlike the face, shell and region
    /// checks above, 16010 and 16001 are not accepted here.
    /// </summary>
    internal static int fxn(IwPolyBrep* self, int typeId)
    {
        int result = ((18001 == typeId) ? 1 : ((16050 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0)));
        return result;
    }
    /// <summary>
    /// Returns the count word at offset 24, reinterpreted as unsigned, so a negative stored value
    /// would come back as a large number.
    /// </summary>
    internal static uint fxx(IwTriangleBag* self)
    {
        return (uint)(*(int*)((byte*)self + 24));
    }
    /// <summary>
    /// Delegates to fxz with the fixed argument 1000.
    /// </summary>
    internal static void fya(IwTriangleBag* self)
    {
        fxz(self, 1000u);
    }
    /// <summary>
    /// Runs iik, then releases through cza rather than iwos_Free when bit 0 of flags is set;
    /// returns self either way.
    /// </summary>
    internal static void* fyb(IwTriangleBag* self, uint flags)
    {
        iik(self);
        if ((flags & 1u) != 0u)
        {
            cza(self);
        }
        return self;
    }
    /// <summary>
    /// Reads the owner pointer kept at offset 12 of the loop; fzc, fzq and fzp read the same offset
    /// from their own types.
    /// </summary>
    internal static IwPolyFace* fym(IwPolyLoop* self)
    {
        return (IwPolyFace*)(*(int*)((byte*)self + 12));
    }
    /// <summary>
    /// Reads the partner pointer at offset 44 and returns it, except when it points back to this
    /// same edge, in which case the result is null. fyy tests the same condition, so fyy returns 1
    /// exactly when this method returns null.
    /// </summary>
    internal static IwPolyEdge* fyn(IwPolyEdge* self)
    {
        int next = 0;
        uint partner = (uint)(*(int*)((byte*)self + 44));
        if ((int)partner != (int)self)
        {
            next = (int)partner;
        }
        return (IwPolyEdge*)next;
    }
    /// <summary>
    /// Copies the three doubles found 56 bytes into the vertex that fyq returns, field by field
    /// into result; result must point at writable storage of at least 24 bytes, and the caller's
    /// buffer is returned.
    /// </summary>
    internal static IwVector3d* fyo(IwPolyEdge* self, IwVector3d* result)
    {
        IwVector3d* point = (IwVector3d*)(*(int*)((byte*)self + 72) + 56);
        *(double*)result = *(double*)point;
        *(double*)((byte*)result + 8) = *(double*)((byte*)point + 8);
        *(double*)((byte*)result + 16) = *(double*)((byte*)point + 16);
        return result;
    }
    /// <summary>
    /// Reads the vertex pointer at offset 72, the same one fyo dereferences.
    /// </summary>
    internal static IwPolyVertex* fyq(IwPolyEdge* self)
    {
        return (IwPolyVertex*)(*(int*)((byte*)self + 72));
    }
    /// <summary>
    /// Returns 1 when the word at offset 44 holds this edge's own address, otherwise 0.
    /// </summary>
    internal static int fyy(IwPolyEdge* self)
    {
        int result = 0;
        if ((uint)(*(int*)((byte*)self + 44)) == (uint)self)
        {
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Fills rPolyLoops through dfi, treating the face as an owning topology; fzi, fzj, fzk and fzl
    /// do the same for edges, faces, shells and regions.
    /// </summary>
    internal static void fzb(IwPolyFace* self, kq* rPolyLoops)
    {
        dfi((IwOwningTopology*)self, (df*)rPolyLoops);
    }
    internal static IwPolyShell* fzc(IwPolyFace* self)
    {
        return (IwPolyShell*)(*(int*)((byte*)self + 12));
    }
    /// <summary>
    /// Returns the loop pointer at offset 44; it may be zero, since nothing here checks it.
    /// </summary>
    internal static IwPolyLoop* fzd(IwPolyFace* self)
    {
        return (IwPolyLoop*)(*(int*)((byte*)self + 44));
    }
    /// <summary>
    /// Reads the linked face pointer at offset 56, which fzf writes.
    /// </summary>
    internal static IwFace* fze(IwPolyFace* self)
    {
        return (IwFace*)(*(int*)((byte*)self + 56));
    }
    /// <summary>
    /// Overwrites the link at offset 56 without touching the previous face it pointed to.
    /// </summary>
    internal static void fzf(IwPolyFace* self, IwFace* pFace)
    {
        *(int*)((byte*)self + 56) = (int)pFace;
    }
    internal static void fzi(IwPolyLoop* self, kp* rPolyEdges)
    {
        dfi((IwOwningTopology*)self, (df*)rPolyEdges);
    }
    internal static void fzj(IwPolyShell* self, km* rPolyFaces)
    {
        dfi((IwOwningTopology*)self, (df*)rPolyFaces);
    }
    internal static void fzk(IwPolyRegion* self, ks* rPolyShells)
    {
        dfi((IwOwningTopology*)self, (df*)rPolyShells);
    }
    internal static void fzl(IwPolyBrep* self, kt* rPolyRegions)
    {
        dfi((IwOwningTopology*)self, (df*)rPolyRegions);
    }
    /// <summary>
    /// Unlike the other list getters, this one runs dfi on the object whose address is stored at
    /// offset 120 of the brep, not on the brep itself.
    /// </summary>
    internal static void fzm(IwPolyBrep* self, kr* rPolyVertices)
    {
        dfi((IwOwningTopology*)(*(int*)((byte*)self + 120)), (df*)rPolyVertices);
    }
    /// <summary>
    /// Same indirect pattern as fzm, using the object stored at offset 124.
    /// </summary>
    internal static void fzn(IwPolyBrep* self, ku* rCPolyFaces)
    {
        dfi((IwOwningTopology*)(*(int*)((byte*)self + 124)), (df*)rCPolyFaces);
    }
    internal static IwPolyBrep* fzp(IwPolyRegion* self)
    {
        return (IwPolyBrep*)(*(int*)((byte*)self + 12));
    }
    internal static IwPolyRegion* fzq(IwPolyShell* self)
    {
        return (IwPolyRegion*)(*(int*)((byte*)self + 12));
    }
    /// <summary>
    /// Ignores self and writes into result through ild with the fixed arguments 1 and 0, then
    /// returns the caller's buffer.
    /// </summary>
    internal static IwVector3d* fzv(IwTessCallback* self, IwVector3d* result, IwPolyFace* pPFace)
    {
        ild(pPFace, result, 1, 0);
        return result;
    }
    /// <summary>
    /// Copies the five words at offsets 4 to 20 and leaves the first word of self unchanged.
    /// </summary>
    internal static kv* fzx(kv* self, kv* other)
    {
        *(int*)((byte*)self + 4) = *(int*)((byte*)other + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)other + 8);
        *(int*)((byte*)self + 12) = *(int*)((byte*)other + 12);
        *(int*)((byte*)self + 16) = *(int*)((byte*)other + 16);
        *(int*)((byte*)self + 20) = *(int*)((byte*)other + 20);
        return self;
    }
    /// <summary>
    /// Same five-word copy as fzx, for kw.
    /// </summary>
    internal static kw* gac(kw* self, kw* other)
    {
        *(int*)((byte*)self + 4) = *(int*)((byte*)other + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)other + 8);
        *(int*)((byte*)self + 12) = *(int*)((byte*)other + 12);
        *(int*)((byte*)self + 16) = *(int*)((byte*)other + 16);
        *(int*)((byte*)self + 20) = *(int*)((byte*)other + 20);
        return self;
    }
    /// <summary>
    /// Same five-word copy as fzx, for kx.
    /// </summary>
    internal static kx* gah(kx* self, kx* other)
    {
        *(int*)((byte*)self + 4) = *(int*)((byte*)other + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)other + 8);
        *(int*)((byte*)self + 12) = *(int*)((byte*)other + 12);
        *(int*)((byte*)self + 16) = *(int*)((byte*)other + 16);
        *(int*)((byte*)self + 20) = *(int*)((byte*)other + 20);
        return self;
    }
    /// <summary>
    /// Reads offset 0x68, which lies inside the index buffer at offset 88 that gaq hands to gzu (88
    /// + 16).
    /// </summary>
    internal static uint gam(IwMesh* self)
    {
        return (uint)(*(int*)((byte*)self + 0x68));
    }
    /// <summary>
    /// Chooses the count by the flag gap returns. For example, with the word at 16 equal to 2,
    /// offset 36 holding 30 and offset 0x3C holding 12, the result is 30; with the flag at 0 it
    /// would be 12.
    /// </summary>
    internal static uint gan(IwMesh* self)
    {
        return (uint)((*(int*)((byte*)self + 16) != 0) ? (*(int*)((byte*)self + 36)) : (*(int*)((byte*)self + 0x3C)));
    }
    /// <summary>
    /// Same selection as gan, reading the same offsets.
    /// </summary>
    internal static uint gao(IwMesh* self)
    {
        return (uint)((*(int*)((byte*)self + 16) != 0) ? (*(int*)((byte*)self + 36)) : (*(int*)((byte*)self + 0x3C)));
    }
    internal static int gap(IwMesh* self)
    {
        return *(int*)((byte*)self + 16);
    }
    /// <summary>
    /// Passes the buffer embedded at offset 88 of the mesh to gzu along with the requested size.
    /// </summary>
    internal static void gaq(IwMesh* self, uint lIndexBufferSize)
    {
        gzu((kv*)((byte*)self + 88), lIndexBufferSize);
    }
    /// <summary>
    /// Passes the buffer embedded at offset 136 to haq along with the requested size.
    /// </summary>
    internal static void gar(IwMesh* self, uint lNormalBufferSize)
    {
        haq((kw*)((byte*)self + 136), lNormalBufferSize);
    }
    internal static int gas(IwMesh* self)
    {
        return 18009;
    }
    /// <summary>
    /// Only the value gas returns and 11001 match; no other id gives 1.
    /// </summary>
    internal static int gat(IwMesh* self, int typeId)
    {
        return ((18009 == typeId) ? 1 : ((11001 == typeId) ? 1 : 0));
    }
    /// <summary>
    /// Copies the mesh field by field from other, leaving the first word of self as it is and
    /// skipping offsets 0x2C, 0x58, 0x70 and 0x88. The buffers at 0x58 and 0x88 get their five
    /// following words copied just as fzx and gac copy theirs. After the fixed fields, a loop
    /// copies the block that starts at 0xA0.
    /// </summary>
    internal static IwMesh* gav(IwMesh* self, IwMesh* other)
    {
        *(int*)((byte*)self + 4) = *(int*)((byte*)other + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)other + 8);
        *(int*)((byte*)self + 12) = *(int*)((byte*)other + 12);
        *(int*)((byte*)self + 16) = *(int*)((byte*)other + 16);
        *(int*)((byte*)self + 0x18) = *(int*)((byte*)other + 0x18);
        *(int*)((byte*)self + 28) = *(int*)((byte*)other + 28);
        *(int*)((byte*)self + 0x20) = *(int*)((byte*)other + 0x20);
        *(int*)((byte*)self + 36) = *(int*)((byte*)other + 36);
        *(int*)((byte*)self + 0x28) = *(int*)((byte*)other + 0x28);
        *(int*)((byte*)self + 0x30) = *(int*)((byte*)other + 0x30);
        *(int*)((byte*)self + 52) = *(int*)((byte*)other + 52);
        *(int*)((byte*)self + 0x38) = *(int*)((byte*)other + 0x38);
        *(int*)((byte*)self + 60) = *(int*)((byte*)other + 60);
        *(int*)((byte*)self + 0x40) = *(int*)((byte*)other + 0x40);
        *(int*)((byte*)self + 0x44) = *(int*)((byte*)other + 0x44);
        *(int*)((byte*)self + 0x48) = *(int*)((byte*)other + 0x48);
        *(int*)((byte*)self + 0x4C) = *(int*)((byte*)other + 0x4C);
        *(int*)((byte*)self + 0x50) = *(int*)((byte*)other + 0x50);
        *(int*)((byte*)self + 0x54) = *(int*)((byte*)other + 0x54);
        *(int*)((byte*)self + 0x5C) = *(int*)((byte*)other + 0x5C);
        *(int*)((byte*)self + 0x60) = *(int*)((byte*)other + 0x60);
        *(int*)((byte*)self + 100) = *(int*)((byte*)other + 100);
        *(int*)((byte*)self + 0x68) = *(int*)((byte*)other + 0x68);
        *(int*)((byte*)self + 0x6C) = *(int*)((byte*)other + 0x6C);
        *(int*)((byte*)self + 0x74) = *(int*)((byte*)other + 0x74);
        *(int*)((byte*)self + 0x78) = *(int*)((byte*)other + 0x78);
        *(int*)((byte*)self + 0x7C) = *(int*)((byte*)other + 0x7C);
        *(int*)((byte*)self + 0x80) = *(int*)((byte*)other + 0x80);
        *(int*)((byte*)self + 0x84) = *(int*)((byte*)other + 0x84);
        *(int*)((byte*)self + 0x8C) = *(int*)((byte*)other + 0x8C);
        *(int*)((byte*)self + 0x90) = *(int*)((byte*)other + 0x90);
        *(int*)((byte*)self + 0x94) = *(int*)((byte*)other + 0x94);
        *(int*)((byte*)self + 0x98) = *(int*)((byte*)other + 0x98);
        *(int*)((byte*)self + 0x9C) = *(int*)((byte*)other + 0x9C);
        IwMesh* dest = (IwMesh*)((byte*)self + 0xA0);
        uint count;
        // Holds the byte distance from self to other, so each step reads the word at the same
        // position in other as dest occupies in self.
        int offset = (int)((byte*)other - (byte*)self);
        // Copies 100 words, that is 400 bytes, covering offsets 0xA0 through 0x22F; the do-while
        // runs at least once, and a count of zero would wrap instead of stopping.
        count = 100u;
        do
        {
            *(int*)dest = *(int*)((byte*)dest + offset);
            dest = (IwMesh*)((byte*)dest + 4);
            count--;
        }
        while (count > 0u);
        return self;
    }
    /// <summary>
    /// Calls gal with a zero count, the triangle list primitive type and a final 0.
    /// </summary>
    internal static void gaw(IwMesh* self)
    {
        gal(self, 0u, IWPRIMITIVETYPE.IW_TRIANGLELIST, 0);
    }
    /// <summary>
    /// Cleans up through gau, then releases through cza only when bit 0 of flags is set.
    /// </summary>
    internal static void* gax(IwMesh* self, uint flags)
    {
        gau(self);
        if ((flags & 1u) != 0u)
        {
            cza(self);
        }
        return self;
    }
    /// <summary>
    /// Same five-word copy as fzx, for kz.
    /// </summary>
    internal static kz* gbd(kz* self, kz* other)
    {
        *(int*)((byte*)self + 4) = *(int*)((byte*)other + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)other + 8);
        *(int*)((byte*)self + 12) = *(int*)((byte*)other + 12);
        *(int*)((byte*)self + 16) = *(int*)((byte*)other + 16);
        *(int*)((byte*)self + 20) = *(int*)((byte*)other + 20);
        return self;
    }
    internal static void gbi(void* ptr)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    internal static void gbi(void* ptr, IwContext* context)
    {
        iwos_Free(ptr, hxc((IwObject*)ptr));
    }
    /// <summary>
    /// Runs gbj on the container, then frees it through iwos_Free only when bit 0 of flags is set.
    /// </summary>
    internal static void* gbl(IwMeshContainer* self, uint flags)
    {
        gbj(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    /// <summary>
    /// Stores the projector list address at offset 252; gbq resets this slot to 0, so it must be
    /// called after gbq.
    /// </summary>
    internal static void gbo(IwPolygonToMESHOutput* self, la* pProjectors)
    {
        *(int*)((byte*)self + 252) = (int)pProjectors;
    }
    /// <summary>
    /// Stores the channel limit at offset 256; gbq also clears this slot, so call order matters in
    /// the same way.
    /// </summary>
    internal static void gbp(IwPolygonToMESHOutput* self, uint lMaxChannel)
    {
        *(int*)((byte*)self + 256) = (int)lMaxChannel;
    }
    /// <summary>
    /// Records the target mesh at offset 160 and runs iiq on it before setting the mode word at
    /// offset 8 to 6 and the flip flag at offset 200. It then zeroes the projector and channel
    /// slots that gbo and gbp write, and always returns 1000.
    /// </summary>
    internal static int gbq(IwPolygonToMESHOutput* self, IwMesh* pMesh, int bFlipNormals)
    {
        *(int*)((byte*)self + 160) = (int)pMesh;
        iiq(pMesh);
        *(int*)((byte*)self + 8) = 6;
        *(int*)((byte*)self + 200) = bFlipNormals;
        *(int*)((byte*)self + 252) = 0;
        *(int*)((byte*)self + 256) = 0;
        return 1000;
    }
    /// <summary>
    /// Stores the value at offset 188 with no range check.
    /// </summary>
    internal static void gbr(IwPolygonToMESHOutput* self, uint lParameterization)
    {
        *(int*)((byte*)self + 188) = (int)lParameterization;
    }
    internal static void gbw(IwPRCIOProgressListener* self)
    {
    }
    internal static void gbx(IwPRCIOProgressListener* self)
    {
    }
    internal static IwPRCIOProgressListener* gbz(IwPRCIOProgressListener* self, IwPRCIOProgressListener* other)
    {
        return self;
    }
    /// <summary>
    /// Hands the caller's list and the brep list embedded at offset 12 to fhn; gcc, gcd and gce do
    /// the same with the lists at 36, 60 and 84.
    /// </summary>
    internal static void gcb(IwPRCIO* self, dj* rBreps)
    {
        fhn(rBreps, (dj*)((byte*)self + 12));
    }
    internal static void gcc(IwPRCIO* self, kn* rPolyBreps)
    {
        gus(rPolyBreps, (kn*)((byte*)self + 36));
    }
    internal static void gcd(IwPRCIO* self, ky* rMeshes)
    {
        hcv(rMeshes, (ky*)((byte*)self + 60));
    }
    internal static void gce(IwPRCIO* self, di* rCurves)
    {
        fgk(rCurves, (di*)((byte*)self + 84));
    }
    /// <summary>
    /// Resets the six lists that sit 24 bytes apart, starting at offset 12, using the same steps
    /// for each. The storage pointer at +20 is freed only when it is nonzero and the word at +8 is
    /// zero. Then the words at +8, +20, +16 and +12 are all cleared, so a list with storage but a
    /// nonzero +8 word ends up with its pointer dropped and nothing freed.
    /// </summary>
    internal static void gcf(IwPRCIO* self)
    {
        dj* breps = (dj*)((byte*)self + 12);
        if (*(int*)((byte*)breps + 20) != 0 && *(int*)((byte*)breps + 8) == 0)
        {
            iwos_Free((void*)(*(int*)((byte*)breps + 20)), hxc((IwObject*)breps));
        }
        *(int*)((byte*)breps + 8) = 0;
        *(int*)((byte*)breps + 20) = 0;
        *(int*)((byte*)breps + 16) = 0;
        *(int*)((byte*)breps + 12) = 0;
        kn* polyBreps = (kn*)((byte*)self + 36);
        if (*(int*)((byte*)polyBreps + 20) != 0 && *(int*)((byte*)polyBreps + 8) == 0)
        {
            iwos_Free((void*)(*(int*)((byte*)polyBreps + 20)), hxc((IwObject*)polyBreps));
        }
        *(int*)((byte*)polyBreps + 8) = 0;
        *(int*)((byte*)polyBreps + 20) = 0;
        *(int*)((byte*)polyBreps + 16) = 0;
        *(int*)((byte*)polyBreps + 12) = 0;
        ky* meshes = (ky*)((byte*)self + 60);
        if (*(int*)((byte*)meshes + 20) != 0 && *(int*)((byte*)meshes + 8) == 0)
        {
            iwos_Free((void*)(*(int*)((byte*)meshes + 20)), hxc((IwObject*)meshes));
        }
        *(int*)((byte*)meshes + 8) = 0;
        *(int*)((byte*)meshes + 20) = 0;
        *(int*)((byte*)meshes + 16) = 0;
        *(int*)((byte*)meshes + 12) = 0;
        di* curves = (di*)((byte*)self + 84);
        if (*(int*)((byte*)curves + 20) != 0 && *(int*)((byte*)curves + 8) == 0)
        {
            iwos_Free((void*)(*(int*)((byte*)curves + 20)), hxc((IwObject*)curves));
        }
        *(int*)((byte*)curves + 8) = 0;
        *(int*)((byte*)curves + 20) = 0;
        *(int*)((byte*)curves + 16) = 0;
        *(int*)((byte*)curves + 12) = 0;
        dk* fifthList = (dk*)((byte*)self + 108);
        if (*(int*)((byte*)fifthList + 20) != 0 && *(int*)((byte*)fifthList + 8) == 0)
        {
            iwos_Free((void*)(*(int*)((byte*)fifthList + 20)), hxc((IwObject*)fifthList));
        }
        *(int*)((byte*)fifthList + 8) = 0;
        *(int*)((byte*)fifthList + 20) = 0;
        *(int*)((byte*)fifthList + 16) = 0;
        *(int*)((byte*)fifthList + 12) = 0;
        dd* sixthList = (dd*)((byte*)self + 132);
        if (*(int*)((byte*)sixthList + 20) != 0 && *(int*)((byte*)sixthList + 8) == 0)
        {
            iwos_Free((void*)(*(int*)((byte*)sixthList + 20)), hxc((IwObject*)sixthList));
        }
        *(int*)((byte*)sixthList + 8) = 0;
        *(int*)((byte*)sixthList + 20) = 0;
        *(int*)((byte*)sixthList + 16) = 0;
        *(int*)((byte*)sixthList + 12) = 0;
    }
    /// <summary>
    /// Runs gca, then releases through cza only when bit 0 of flags is set.
    /// </summary>
    internal static void* gch(IwPRCIO* self, uint flags)
    {
        gca(self);
        if ((flags & 1u) != 0u)
        {
            cza(self);
        }
        return self;
    }
    /// <summary>
    /// Returns a pointer into the settings object rather than a copy, so writes through it change
    /// the settings; it ends where the buffer from gck begins, 0x410 bytes (520 ushort values)
    /// later.
    /// </summary>
    internal static ushort* gcj(IwPRCImportSettings* self)
    {
        return (ushort*)((byte*)self + 4);
    }
    /// <summary>
    /// Returns the second embedded ushort buffer, at offset 0x414.
    /// </summary>
    internal static ushort* gck(IwPRCImportSettings* self)
    {
        return (ushort*)((byte*)self + 0x414);
    }
    /// <summary>
    /// Sets the first double to 1E+20 and the second to -1E+20, so the first is larger than the
    /// second. It then resets three identical 40-byte blocks at offsets 16, 56 and 96, each to an
    /// int of 100, an int of 0 and four zero doubles.
    /// </summary>
    internal static IwCurveInterval* gcr(IwCurveInterval* self)
    {
        *(double*)self = 1E+20;
        *(double*)((byte*)self + 8) = -1E+20;
        *(int*)((byte*)self + 16) = 100;
        *(int*)((byte*)self + 20) = 0;
        *(double*)((byte*)self + 24) = 0.0;
        *(double*)((byte*)self + 32) = 0.0;
        *(double*)((byte*)self + 40) = 0.0;
        *(double*)((byte*)self + 48) = 0.0;
        *(int*)((byte*)self + 56) = 100;
        *(int*)((byte*)self + 60) = 0;
        *(double*)((byte*)self + 64) = 0.0;
        *(double*)((byte*)self + 72) = 0.0;
        *(double*)((byte*)self + 80) = 0.0;
        *(double*)((byte*)self + 88) = 0.0;
        *(int*)((byte*)self + 96) = 100;
        *(int*)((byte*)self + 100) = 0;
        *(double*)((byte*)self + 104) = 0.0;
        *(double*)((byte*)self + 112) = 0.0;
        *(double*)((byte*)self + 120) = 0.0;
        *(double*)((byte*)self + 128) = 0.0;
        return self;
    }
    internal static void gcs(IwCurveInterval* self)
    {
    }
    /// <summary>
    /// Takes the first two doubles from crInterval instead of the ±1E+20 pair, and resets the three
    /// 40-byte blocks to the same values as the default form.
    /// </summary>
    internal static IwCurveInterval* gcr(IwCurveInterval* self, IwExtent1d* crInterval)
    {
        *(double*)self = *(double*)crInterval;
        *(double*)((byte*)self + 8) = *(double*)((byte*)crInterval + 8);
        *(int*)((byte*)self + 16) = 100;
        *(int*)((byte*)self + 20) = 0;
        *(double*)((byte*)self + 24) = 0.0;
        *(double*)((byte*)self + 32) = 0.0;
        *(double*)((byte*)self + 40) = 0.0;
        *(double*)((byte*)self + 48) = 0.0;
        *(int*)((byte*)self + 56) = 100;
        *(int*)((byte*)self + 60) = 0;
        *(double*)((byte*)self + 64) = 0.0;
        *(double*)((byte*)self + 72) = 0.0;
        *(double*)((byte*)self + 80) = 0.0;
        *(double*)((byte*)self + 88) = 0.0;
        *(int*)((byte*)self + 96) = 100;
        *(int*)((byte*)self + 100) = 0;
        *(double*)((byte*)self + 104) = 0.0;
        *(double*)((byte*)self + 112) = 0.0;
        *(double*)((byte*)self + 120) = 0.0;
        *(double*)((byte*)self + 128) = 0.0;
        return self;
    }
    /// <summary>
    /// Reads the curve pointer at offset 8, which gcv writes.
    /// </summary>
    internal static IwCurve* gcu(IwCurveClass* self)
    {
        return (IwCurve*)(*(int*)((byte*)self + 8));
    }
    internal static void gcv(IwCurveClass* self, IwCurve* cpCurve)
    {
        *(int*)((byte*)self + 8) = (int)cpCurve;
    }
    /// <summary>
    /// Copies the doubles at offsets 24 and 32 into the caller's result, then returns that buffer.
    /// </summary>
    internal static IwExtent1d* gcw(IwCurveClass* self, IwExtent1d* result)
    {
        *(double*)result = *(double*)((byte*)self + 24);
        *(double*)((byte*)result + 8) = *(double*)((byte*)self + 32);
        return result;
    }
    internal static double gcx(IwCurveClass* self)
    {
        return *(double*)((byte*)self + 16);
    }
    /// <summary>
    /// Writes the tolerance at offset 16 as given; gcx reads it back, and nothing here rejects zero
    /// or negative values.
    /// </summary>
    internal static void gcy(IwCurveClass* self, double dTolerance)
    {
        *(double*)((byte*)self + 16) = dTolerance;
    }
    /// <summary>
    /// Writes the flag word at offset 60, which gda returns.
    /// </summary>
    internal static void gcz(IwCurveClass* self, int bIsRayFire)
    {
        *(int*)((byte*)self + 60) = bIsRayFire;
    }
    internal static int gda(IwCurveClass* self)
    {
        return *(int*)((byte*)self + 60);
    }
    /// <summary>
    /// Returns the word at offset 56, which gdc writes.
    /// </summary>
    internal static int gdb(IwCurveClass* self)
    {
        return *(int*)((byte*)self + 56);
    }
    internal static void gdc(IwCurveClass* self, int bIgnoreTangency)
    {
        *(int*)((byte*)self + 56) = bIgnoreTangency;
    }
    /// <summary>
    /// Writes offset 64; nothing in this class reads that word back.
    /// </summary>
    internal static void gdd(IwCurveClass* self, int bDo3DRefinement)
    {
        *(int*)((byte*)self + 64) = bDo3DRefinement;
    }
    internal static int gde(IwCurveClass* self)
    {
        return 16200;
    }
    /// <summary>
    /// Only the value gde returns and 11001 match.
    /// </summary>
    internal static int gdf(IwCurveClass* self, int typeId)
    {
        return ((16200 == typeId) ? 1 : ((11001 == typeId) ? 1 : 0));
    }
    /// <summary>
    /// Runs ijw, then releases through cza only when bit 0 of flags is set.
    /// </summary>
    internal static void* gdi(IwCurveClass* self, uint flags)
    {
        ijw(self);
        if ((flags & 1u) != 0u)
        {
            cza(self);
        }
        return self;
    }
    internal static uint gdk(IwCurveClass* self)
    {
        return (uint)(*(int*)((byte*)self + 48));
    }
    internal static int gdo(IwFilletSideEdgeCurveClass* self, lb* crEdges, IwSurface* crSurface, int bUseProjection, IwSurface* pTempSurface)
    {
        return 1000;
    }
    /// <summary>
    /// Runs the base-class cleanup ijw on the same object.
    /// </summary>
    internal static void gdp(IwFilletSideEdgeCurveClass* self)
    {
        ijw((IwCurveClass*)self);
    }
    /// <summary>
    /// Delegates the copy to gdh on the base class.
    /// </summary>
    internal static IwFilletSideEdgeCurveClass* gdq(IwFilletSideEdgeCurveClass* self, IwFilletSideEdgeCurveClass* other)
    {
        gdh((IwCurveClass*)self, (IwCurveClass*)other);
        return self;
    }
    /// <summary>
    /// Same sequence as gdi: ijw first, then cza only when bit 0 of flags is set.
    /// </summary>
    internal static void* gdr(IwFilletSideEdgeCurveClass* self, uint flags)
    {
        ijw((IwCurveClass*)self);
        if ((flags & 1u) != 0u)
        {
            cza(self);
        }
        return self;
    }
    internal static int gdt(IwRegion* self)
    {
        return 16012;
    }
    /// <summary>
    /// Matches the value gdt returns plus 16010, 16001, 12060 and 11001.
    /// </summary>
    internal static int gdu(IwRegion* self, int typeId)
    {
        int result = ((16012 == typeId) ? 1 : ((16010 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
    /// <summary>
    /// Copies the shared topology part through ddw, then four words at offsets 44 to 56.
    /// </summary>
    internal static IwRegion* gdw(IwRegion* self, IwRegion* other)
    {
        ddw((IwTopology*)self, (IwTopology*)other);
        *(int*)((byte*)self + 44) = *(int*)((byte*)other + 44);
        *(int*)((byte*)self + 48) = *(int*)((byte*)other + 48);
        *(int*)((byte*)self + 52) = *(int*)((byte*)other + 52);
        *(int*)((byte*)self + 56) = *(int*)((byte*)other + 56);
        return self;
    }
    /// <summary>
    /// Runs ijm, then frees through iwos_Free only when bit 0 of flags is set.
    /// </summary>
    internal static void* gdx(IwRegion* self, uint flags)
    {
        ijm(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    internal static int gdz(IwShell* self)
    {
        return 16013;
    }
    internal static int gea(IwShell* self, int typeId)
    {
        int result = ((16013 == typeId) ? 1 : ((16010 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
    /// <summary>
    /// Like gdw, but copies only three words, at offsets 44 to 52, after ddw.
    /// </summary>
    internal static IwShell* gec(IwShell* self, IwShell* other)
    {
        ddw((IwTopology*)self, (IwTopology*)other);
        *(int*)((byte*)self + 44) = *(int*)((byte*)other + 44);
        *(int*)((byte*)self + 48) = *(int*)((byte*)other + 48);
        *(int*)((byte*)self + 52) = *(int*)((byte*)other + 52);
        return self;
    }
    /// <summary>
    /// Runs ihm, then frees only when bit 0 of flags is set.
    /// </summary>
    internal static void* ged(IwShell* self, uint flags)
    {
        ihm(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    internal static void gef(IwFace* self, sbyte* cOutputFileName)
    {
    }
    internal static int geg(IwFace* self)
    {
        return 16002;
    }
    /// <summary>
    /// Accepts the value geg returns, 16001, 12060 and 11001; 16010 is not in this set.
    /// </summary>
    internal static int geh(IwFace* self, int typeId)
    {
        int result = ((16002 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0)));
        return result;
    }
    /// <summary>
    /// Runs ilg, then frees only when bit 0 of flags is set.
    /// </summary>
    internal static void* gek(IwFace* self, uint flags)
    {
        ilg(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    internal static int gep(IwCFace* self)
    {
        return 16023;
    }
    /// <summary>
    /// Also accepts 16002, the id geh accepts first, as well as its own value from gep.
    /// </summary>
    internal static int geq(IwCFace* self, int typeId)
    {
        int result = ((16023 == typeId) ? 1 : ((16002 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
    /// <summary>
    /// Runs iht, then frees only when bit 0 of flags is set.
    /// </summary>
    internal static void* geu(IwCFace* self, uint flags)
    {
        iht(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    internal static int gew(IwLoop* self)
    {
        return 16003;
    }
    internal static int gex(IwLoop* self, int typeId)
    {
        int result = ((16003 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0)));
        return result;
    }
    /// <summary>
    /// Copies the topology part through ddw, then the single word at offset 44.
    /// </summary>
    internal static IwLoop* gez(IwLoop* self, IwLoop* other)
    {
        ddw((IwTopology*)self, (IwTopology*)other);
        *(int*)((byte*)self + 44) = *(int*)((byte*)other + 44);
        return self;
    }
    /// <summary>
    /// Runs iix, then frees only when bit 0 of flags is set.
    /// </summary>
    internal static void* gfa(IwLoop* self, uint flags)
    {
        iix(self);
        if ((flags & 1u) != 0u)
        {
            iwos_Free(self, hxc((IwObject*)self));
        }
        return self;
    }
    internal static int gfd(IwEdge* self)
    {
        return 16016;
    }
    /// <summary>
    /// Matches the value gfd returns plus 16010, 16001, 12060 and 11001.
    /// </summary>
    internal static int gfe(IwEdge* self, int typeId)
    {
        int result = ((16016 == typeId) ? 1 : ((16010 == typeId) ? 1 : ((16001 == typeId) ? 1 : ((12060 == typeId || 11001 == typeId) ? 1 : 0))));
        return result;
    }
}
