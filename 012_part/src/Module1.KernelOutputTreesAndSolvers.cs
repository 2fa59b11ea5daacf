internal partial class Module1 {
    /// <summary>
    /// Widens the box to cover rPoint. For each of three axes it takes the dot product of the point
    /// with that axis's direction, which is three doubles at 8 + 24*axis, and stretches the
    /// matching low/high pair at 80 + 16*axis. For direction (1,0,0), range [2,5] and a point with
    /// x = 7, the projection is 7, so high becomes 7 and low stays 2. Directions are used as
    /// stored, so ranges are in units of those vectors.
    /// </summary>
    internal static unsafe void PseudoBoxAddPoint(IwPseudoBox* box, IwVector3d* rPoint) {
        double* point = (double*)rPoint;
        for (int axis = 0; axis < 3; axis++) {
            double* direction = (double*)((nint)box + 8 + axis * 24);
            double* range = (double*)((nint)box + 80 + axis * 16);
            double projection = direction[1] * point[1] + direction[0] * point[0] + direction[2] * point[2];
            // The two bounds are tested separately rather than with else. When low exceeds high
            // (an inverted range), a single projection can move both bounds at once.
            if (projection < range[0]) {
                range[0] = projection;
            }
            if (projection > range[1]) {
                range[1] = projection;
            }
        }
    }
    /// <summary>
    /// Returns 1 only when the point's projection on each of the three directions lies within the
    /// stored range, grown by d3dTolerance on both sides. The first axis that fails returns 0, and
    /// later axes are not examined. It reads the same offsets PseudoBoxAddPoint writes.
    /// </summary>
    internal static unsafe int PseudoBoxContainsPoint(IwPseudoBox* box, IwVector3d* crPoint, double d3dTolerance) {
        double* point = (double*)crPoint;
        for (int axis = 0; axis < 3; axis++) {
            double* direction = (double*)((nint)box + 8 + axis * 24);
            double* range = (double*)((nint)box + 80 + axis * 16);
            double projection = direction[1] * point[1] + direction[0] * point[0] + direction[2] * point[2];
            // The tolerance widens the range. With range [0, 1] and tolerance 0.1, a projection of
            // 1.05 gives 0.95, which is not above 1, so the axis passes. A projection of 1.2 gives
            // 1.1 and fails. A negative tolerance would shrink the range instead.
            if (projection + d3dTolerance < range[0] || projection - d3dTolerance > range[1]) {
                return 0;
            }
        }
        return 1;
    }
    internal static unsafe IwPolarBoxState PolarBoxGetState(IwPolarBox* box) {
        // Reads the int at offset 104 and casts it to IwPolarBoxState with no range check, so any
        // stored int comes back as it is.
        return (IwPolarBoxState)(*(int*)((nint)box + 104));
    }
    internal static unsafe IwPolygonOutputCallback* PolygonOutputCallbackMakeCopy(IwPolygonOutputCallback* callback, IwContext* crContext) {
        IwPolygonOutputCallback* copy = (IwPolygonOutputCallback*)@new(112u);
        bool constructed = false;
        IwPolygonOutputCallback* result;
        try {
            result = copy != null ? dub(copy, callback) : null;
            constructed = true;
        } finally {
            if (!constructed) {
                delete((void*)copy);
            }
        }
        return result;
    }
    /// <summary>
    /// Stores the face pointer in the 4-byte slot at 104. PolygonOutputCallbackGetCurrentFace reads
    /// the same slot, and nothing else here checks or clears it.
    /// </summary>
    internal static unsafe void PolygonOutputCallbackSetCurrentFace(IwPolygonOutputCallback* callback, IwFace* pFace) {
        *(int*)((nint)callback + 104) = (int)pFace;
    }
    internal static unsafe IwFace* PolygonOutputCallbackGetCurrentFace(IwPolygonOutputCallback* callback) {
        return (IwFace*)*(int*)((nint)callback + 104);
    }
    /// <summary>
    /// Like OnStart, OnFaceReplaced, OnFaceDone and OnFinish below, this ignores every argument and
    /// returns the constant 1000, so callers get the same value whatever the face or state.
    /// </summary>
    internal static unsafe int PolygonOutputCallbackOnFace(IwPolygonOutputCallback* callback, IwFace* pFace) {
        return 1000;
    }
    internal static unsafe int PolygonOutputCallbackOnStart(IwPolygonOutputCallback* callback) {
        return 1000;
    }
    internal static unsafe int PolygonOutputCallbackOnFaceReplaced(IwPolygonOutputCallback* callback, IwFace* pFace, IwFace* pOrigFace) {
        return 1000;
    }
    internal static unsafe int PolygonOutputCallbackOnFaceDone(IwPolygonOutputCallback* callback, int bFailedFaceTess) {
        return 1000;
    }
    internal static unsafe int PolygonOutputCallbackOnFinish(IwPolygonOutputCallback* callback) {
        return 1000;
    }
    /// <summary>
    /// The normals flag is the int at 24 and is stored unchanged, so a nonzero value such as 5
    /// reads back as 5, not as 1.
    /// </summary>
    internal static unsafe void PolygonOutputCallbackSetGenerateNormals(IwPolygonOutputCallback* callback, int bGenerateNormals) {
        *(int*)((nint)callback + 24) = bGenerateNormals;
    }
    internal static unsafe int PolygonOutputCallbackGetGenerateNormals(IwPolygonOutputCallback* callback) {
        return *(int*)((nint)callback + 24);
    }
    /// <summary>
    /// Smoothing group (int at 100) and material id (int at 96) are cast between uint and int on
    /// the way in and out, so the full 32-bit pattern survives a set followed by a get.
    /// </summary>
    internal static unsafe uint PolygonOutputCallbackGetSmoothingGroup(IwPolygonOutputCallback* callback) {
        return (uint)(*(int*)((nint)callback + 100));
    }
    internal static unsafe uint PolygonOutputCallbackGetMaterialId(IwPolygonOutputCallback* callback) {
        return (uint)(*(int*)((nint)callback + 96));
    }
    internal static unsafe void PolygonOutputCallbackSetSmoothingGroup(IwPolygonOutputCallback* callback, uint lSmooth) {
        *(int*)((nint)callback + 100) = (int)lSmooth;
    }
    internal static unsafe void PolygonOutputCallbackSetMaterialId(IwPolygonOutputCallback* callback, uint lMatID) {
        *(int*)((nint)callback + 96) = (int)lMatID;
    }
    /// <summary>
    /// Argument order does not match the layout: shaded mode goes to 36, flat shading to 32 and
    /// hidden line to 40. All three are written on every call, so changing one means restating the
    /// other two.
    /// </summary>
    internal static unsafe void PolygonOutputCallbackSetDisplayModes(IwPolygonOutputCallback* callback, int bShadedMode, int bFlatShading, int bHiddenLine) {
        *(int*)((nint)callback + 36) = bShadedMode;
        *(int*)((nint)callback + 32) = bFlatShading;
        *(int*)((nint)callback + 40) = bHiddenLine;
    }
    /// <summary>
    /// Uses the same uint-through-int round trip as the smoothing group; nothing here bounds the
    /// value.
    /// </summary>
    internal static unsafe uint PolygonOutputCallbackGetMinFanTriangles(IwPolygonOutputCallback* callback) {
        return (uint)(*(int*)((nint)callback + 12));
    }
    internal static unsafe void PolygonOutputCallbackSetMinFanTriangles(IwPolygonOutputCallback* callback, uint lMinFanTriangles) {
        *(int*)((nint)callback + 12) = (int)lMinFanTriangles;
    }
    /// <summary>
    /// The output type at 8 is cast to and from the enum without validation.
    /// </summary>
    internal static unsafe IwPolygonOutputType PolygonOutputCallbackGetOutputType(IwPolygonOutputCallback* callback) {
        return (IwPolygonOutputType)(*(int*)((nint)callback + 8));
    }
    internal static unsafe void PolygonOutputCallbackSetOutputType(IwPolygonOutputCallback* callback, IwPolygonOutputType eOutputType) {
        *(int*)((nint)callback + 8) = (int)eOutputType;
    }
    /// <summary>
    /// These are the totals PolygonSlaOutputOutputPolygons adds to: polygons at 20 and points at
    /// 16. Nothing in this file resets them.
    /// </summary>
    internal static unsafe uint PolygonOutputCallbackGetPolygonCount(IwPolygonOutputCallback* callback) {
        return (uint)(*(int*)((nint)callback + 20));
    }
    internal static unsafe uint PolygonOutputCallbackGetPointCount(IwPolygonOutputCallback* callback) {
        return (uint)(*(int*)((nint)callback + 16));
    }
    /// <summary>
    /// Calls dvb on both objects viewed as IwPolygonOutputCallback, then copies the three ints at
    /// 112, 116 and 120 from source. It returns output itself.
    /// </summary>
    internal static unsafe IwPolygonDXFOutput* PolygonDxfOutputAssign(IwPolygonDXFOutput* output, IwPolygonDXFOutput* source) {
        dvb((IwPolygonOutputCallback*)output, (IwPolygonOutputCallback*)source);
        *(int*)((nint)output + 112) = *(int*)((nint)source + 112);
        *(int*)((nint)output + 116) = *(int*)((nint)source + 116);
        *(int*)((nint)output + 120) = *(int*)((nint)source + 120);
        return output;
    }
    /// <summary>
    /// After dvb, copies four ints (offsets 112 through 124), then 2566 16-bit units starting at
    /// 128. The copied region therefore ends at byte 128 + 2 * 2566 = 5260. The buffer is copied in
    /// full, element by element, with no stop at a zero unit.
    /// </summary>
    internal static unsafe IwWavefrontOBJOutput* WavefrontObjOutputAssign(IwWavefrontOBJOutput* output, IwWavefrontOBJOutput* source) {
        dvb((IwPolygonOutputCallback*)output, (IwPolygonOutputCallback*)source);
        for (int offset = 112; offset <= 124; offset += 4) {
            *(int*)((nint)output + offset) = *(int*)((nint)source + offset);
        }
        ushort* targetText = (ushort*)((nint)output + 128);
        ushort* sourceText = (ushort*)((nint)source + 128);
        for (uint index = 0u; index < 2566u; index++) {
            targetText[index] = sourceText[index];
        }
        return output;
    }
    /// <summary>
    /// Adds the int at offset 12 of rPolygonVertexCounts to the polygon total at 20, and the int at
    /// offset 12 of rPolygon3DPoints to the point total at 16. These are the slots GetPolygonCount
    /// and GetPointCount read. No other argument is used, and the result is always 1000.
    /// </summary>
    internal static unsafe int PolygonSlaOutputOutputPolygons(IwPolygonSLAOutput* output, cx* rPolygonVertexCounts, cx* rPolygonVertexIndices, dc* rPolygon3DPoints, dc* rSurfaceNormals, jo* rPolygonUVPoints, IwSurface* pSurface, dd* rEdgeVisibility) {
        *(int*)((nint)output + 20) = *(int*)((nint)output + 20) + *(int*)((nint)rPolygonVertexCounts + 12);
        *(int*)((nint)output + 16) = *(int*)((nint)output + 16) + *(int*)((nint)rPolygon3DPoints + 12);
        return 1000;
    }
    /// <summary>
    /// Calls dvo and, only when bit 0 of flags is set, also passes the object to delete; either way
    /// it returns the same pointer. The other Destroy methods in this file follow this flag rule,
    /// with GlobalSolverDestroy also using delete and the rest using cza.
    /// </summary>
    internal static unsafe void* PolygonSlaOutputDestroy(IwPolygonSLAOutput* output, uint flags) {
        dvo(output);
        if ((flags & 1u) != 0u) {
            delete((void*)output);
        }
        return (void*)output;
    }
    /// <summary>
    /// Same pattern as the DXF assignment with one more int: offsets 112 through 124 are copied
    /// after dvb.
    /// </summary>
    internal static unsafe IwPolygonSLPOutput* PolygonSlpOutputAssign(IwPolygonSLPOutput* output, IwPolygonSLPOutput* source) {
        dvb((IwPolygonOutputCallback*)output, (IwPolygonOutputCallback*)source);
        *(int*)((nint)output + 112) = *(int*)((nint)source + 112);
        *(int*)((nint)output + 116) = *(int*)((nint)source + 116);
        *(int*)((nint)output + 120) = *(int*)((nint)source + 120);
        *(int*)((nint)output + 124) = *(int*)((nint)source + 124);
        return output;
    }
    /// <summary>
    /// Copies the ints at 4, 8 and 12; the first four bytes of the target are left as they were.
    /// </summary>
    internal static unsafe IwCacheObj* CacheObjAssign(IwCacheObj* cache, IwCacheObj* source) {
        *(int*)((nint)cache + 4) = *(int*)((nint)source + 4);
        *(int*)((nint)cache + 8) = *(int*)((nint)source + 8);
        *(int*)((nint)cache + 12) = *(int*)((nint)source + 12);
        return cache;
    }
    /// <summary>
    /// Calls iap, then passes the memory to cza only if bit 0 of flags is set. A call with flags 0
    /// leaves the block in place.
    /// </summary>
    internal static unsafe void* CacheMgrDestroy(IwCacheMgr* manager, uint flags) {
        iap(manager);
        if ((flags & 1u) != 0u) {
            cza((void*)manager);
        }
        return (void*)manager;
    }
    /// <summary>
    /// Sets the three doubles from offset 8 to 1e+20 and the next three to -1e+20, so the first
    /// triple starts above the second. Any coordinate below 1e+20 compares lower than the first
    /// triple, and any above -1e+20 compares higher than the second.
    /// </summary>
    internal static unsafe IwObjectList* ObjectListInit(IwObjectList* list) {
        double* extent = (double*)((nint)list + 8);
        for (int index = 0; index < 3; index++) {
            extent[index] = 1e+20;
            extent[index + 3] = -1e+20;
        }
        return list;
    }
    internal static unsafe void ObjectListDispose(IwObjectList* list) {
    }
    /// <summary>
    /// Zeroes four ints at 0 through 12 and sets the six doubles at 16 through 63 to the same
    /// inverted 1e+20 / -1e+20 pattern as ObjectListInit. It then zeroes the ints at 64, 68 and 72.
    /// These writes cover bytes 0 to 75 with no gaps.
    /// </summary>
    internal static unsafe IwTreeNode* TreeNodeInit(IwTreeNode* node) {
        for (int offset = 0; offset <= 12; offset += 4) {
            *(int*)((nint)node + offset) = 0;
        }
        double* extent = (double*)((nint)node + 16);
        for (int index = 0; index < 3; index++) {
            extent[index] = 1e+20;
            extent[index + 3] = -1e+20;
        }
        for (int offset = 64; offset <= 72; offset += 4) {
            *(int*)((nint)node + offset) = 0;
        }
        return node;
    }
    internal static unsafe void TreeNodeDispose(IwTreeNode* node) {
    }
    /// <summary>
    /// Root node and owner are pointers held in the ints at 32 and 36, returned without a null
    /// check.
    /// </summary>
    internal static unsafe IwTreeNode* TreeGetRootNode(IwTree* tree) {
        return (IwTreeNode*)*(int*)((nint)tree + 32);
    }
    internal static unsafe IwObject* TreeGetOwner(IwTree* tree) {
        return (IwObject*)*(int*)((nint)tree + 36);
    }
    /// <summary>
    /// The three tree settings are plain stores with no validation: max elements at 8, min size
    /// ratio at 16 and node reduction at 24.
    /// </summary>
    internal static unsafe void TreeSetMaxElementsPerNode(IwTree* tree, uint lMaxElementsPerNode) {
        *(int*)((nint)tree + 8) = (int)lMaxElementsPerNode;
    }
    internal static unsafe void TreeSetMinSizeRatio(IwTree* tree, double dMinSizeRatio) {
        *(double*)((nint)tree + 16) = dMinSizeRatio;
    }
    internal static unsafe void TreeSetNodeReduction(IwTree* tree, double dNodeReduction) {
        *(double*)((nint)tree + 24) = dNodeReduction;
    }
    /// <summary>
    /// The tree reports 12200 as its id. TreeIsKindOf accepts that id and also 11001, which every
    /// IsKindOf method in this file accepts.
    /// </summary>
    internal static unsafe int TreeGetTypeId(IwTree* tree) {
        return 12200;
    }
    internal static unsafe int TreeIsKindOf(IwTree* tree, int typeId) {
        return (typeId == 12200 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Calls hsg first, then cza only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* TreeDestroy(IwTree* tree, uint flags) {
        hsg(tree);
        if ((flags & 1u) != 0u) {
            cza((void*)tree);
        }
        return (void*)tree;
    }
    /// <summary>
    /// Stores the distance at 64 and its square at 72 in one call, so the pair agrees; for 0.5 the
    /// square is 0.25. Writing either slot by other means would leave them out of step.
    /// </summary>
    internal static unsafe void GlobalSolverSetAtDistance(IwGlobalSolver* solver, double dAtDistance) {
        *(double*)((nint)solver + 64) = dAtDistance;
        *(double*)((nint)solver + 72) = dAtDistance * dAtDistance;
    }
    /// <summary>
    /// Keeps only the pointer, in the int at 84; the array itself is not copied here.
    /// </summary>
    internal static unsafe void GlobalSolverSetSolutions(IwGlobalSolver* solver, IwSolutionArray* pSolutions) {
        *(int*)((nint)solver + 84) = (int)pSolutions;
    }
    internal static unsafe void GlobalSolverSetOperation(IwGlobalSolver* solver, IwSolverOperationType eSolverOp) {
        *(int*)((nint)solver + 8) = (int)eSolverOp;
    }
    internal static unsafe void GlobalSolverSetSolutionRequested(IwGlobalSolver* solver, IwSolutionRequestedType eSolReq) {
        *(int*)((nint)solver + 20) = (int)eSolReq;
    }
    /// <summary>
    /// Tolerance at 48 and best answer at 56 are plain stores; unlike SetAtDistance, neither is
    /// squared here.
    /// </summary>
    internal static unsafe void GlobalSolverSetTolerance(IwGlobalSolver* solver, double d3DTolerance) {
        *(double*)((nint)solver + 48) = d3DTolerance;
    }
    internal static unsafe void GlobalSolverSetBestAnswerSoFarSq(IwGlobalSolver* solver, double dBestAnswerSoFarSq) {
        *(double*)((nint)solver + 56) = dBestAnswerSoFarSq;
    }
    /// <summary>
    /// Tree and variable counts land in the ints at 24 and 28, cast from uint.
    /// </summary>
    internal static unsafe void GlobalSolverSetNumTrees(IwGlobalSolver* solver, uint lNumTrees) {
        *(int*)((nint)solver + 24) = (int)lNumTrees;
    }
    internal static unsafe void GlobalSolverSetNumVariables(IwGlobalSolver* solver, uint lNumVariables) {
        *(int*)((nint)solver + 28) = (int)lNumVariables;
    }
    internal static unsafe void GlobalSolverSetOperationCategory(IwGlobalSolver* solver, IwOperationCategory eOperationCategory) {
        *(int*)((nint)solver + 12) = (int)eOperationCategory;
    }
    /// <summary>
    /// Copies nine ints from 8 to 40, then four doubles from 48 to 72: tolerance, best answer,
    /// distance and its square, so the pair stays consistent. It then copies the ints at 80 and 84.
    /// Bytes 0 to 7 and 44 to 47 are not copied. The int at 84 holds the solution array pointer, so
    /// after assignment both solvers refer to the same array.
    /// </summary>
    internal static unsafe IwGlobalSolver* GlobalSolverAssign(IwGlobalSolver* solver, IwGlobalSolver* source) {
        for (int offset = 8; offset <= 40; offset += 4) {
            *(int*)((nint)solver + offset) = *(int*)((nint)source + offset);
        }
        for (int offset = 48; offset <= 72; offset += 8) {
            *(double*)((nint)solver + offset) = *(double*)((nint)source + offset);
        }
        *(int*)((nint)solver + 80) = *(int*)((nint)source + 80);
        *(int*)((nint)solver + 84) = *(int*)((nint)source + 84);
        return solver;
    }
    /// <summary>
    /// Calls ien, then delete when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* GlobalSolverDestroy(IwGlobalSolver* solver, uint flags) {
        ien(solver);
        if ((flags & 1u) != 0u) {
            delete((void*)solver);
        }
        return (void*)solver;
    }
    /// <summary>
    /// Returns the target untouched and copies nothing from source. OdeIntegFuncEvalObjAssign,
    /// EvalFunctionObjectAssign and EvalNFunctionsObjectAssign behave the same.
    /// </summary>
    internal static unsafe IwIntegFuncEvalObj* IntegFuncEvalObjAssign(IwIntegFuncEvalObj* evaluator, IwIntegFuncEvalObj* source) {
        return evaluator;
    }
    internal static unsafe void IntegratorDispose(IwIntegrator* integrator) {
    }
    /// <summary>
    /// Stores the evaluator pointer in the first four bytes, zeroes the double at 8 and the int at
    /// 48, and leaves all other bytes as they were. The evaluator is referenced, not copied.
    /// </summary>
    internal static unsafe IwIntegrator* IntegratorInit(IwIntegrator* integrator, IwIntegFuncEvalObj* crFunctionEvaluator) {
        *(int*)integrator = (int)crFunctionEvaluator;
        *(double*)((nint)integrator + 8) = 0d;
        *(int*)((nint)integrator + 48) = 0;
        return integrator;
    }
    internal static unsafe IwODEIntegFuncEvalObj* OdeIntegFuncEvalObjAssign(IwODEIntegFuncEvalObj* evaluator, IwODEIntegFuncEvalObj* source) {
        return evaluator;
    }
    internal static unsafe IwEvalFunctionObject* EvalFunctionObjectAssign(IwEvalFunctionObject* evaluator, IwEvalFunctionObject* source) {
        return evaluator;
    }
    /// <summary>
    /// Stores the accuracy at 40 and returns 1000 whatever the value, so zero or negative accuracy
    /// is not rejected here.
    /// </summary>
    internal static unsafe int LocalSolve1dSetDesiredAccuracy(IwLocalSolve1d* solver, double dDesiredAccuracy) {
        *(double*)((nint)solver + 40) = dDesiredAccuracy;
        return 1000;
    }
    internal static unsafe void LocalSolve1dSetAlgorithm(IwLocalSolve1d* solver, IwLocalSolverAlgorithmType eLocalSolverAlg) {
        *(int*)((nint)solver + 32) = (int)eLocalSolverAlg;
    }
    /// <summary>
    /// The 1d getters read the double at 192, the iteration count at 200, the evaluation count at
    /// 204 and the termination reason at 208. Nothing here checks whether a solve has run, so they
    /// return whatever those slots hold.
    /// </summary>
    internal static unsafe double LocalSolve1dGetResult(IwLocalSolve1d* solver) {
        return *(double*)((nint)solver + 192);
    }
    internal static unsafe IwTerminationReasonType LocalSolve1dGetTerminationReason(IwLocalSolve1d* solver) {
        return (IwTerminationReasonType)(*(int*)((nint)solver + 208));
    }
    internal static unsafe uint LocalSolve1dGetIterations(IwLocalSolve1d* solver) {
        return (uint)(*(int*)((nint)solver + 200));
    }
    internal static unsafe uint LocalSolve1dGetEvaluations(IwLocalSolve1d* solver) {
        return (uint)(*(int*)((nint)solver + 204));
    }
    internal static unsafe IwEvalNFunctionsObject* EvalNFunctionsObjectAssign(IwEvalNFunctionsObject* evaluator, IwEvalNFunctionsObject* source) {
        return evaluator;
    }
    /// <summary>
    /// The Nd setters store straight into their slots: step cutting at 52, desired accuracy at 16,
    /// acceptable accuracy at 24 and maximum iterations at 32. No check relates desired accuracy to
    /// acceptable accuracy.
    /// </summary>
    internal static unsafe void LocalSolveNdSetStepCutting(IwLocalSolveNd* solver, int bStepCuttingEnabled) {
        *(int*)((nint)solver + 52) = bStepCuttingEnabled;
    }
    internal static unsafe void LocalSolveNdSetDesiredAccuracy(IwLocalSolveNd* solver, double dDesiredAccuracy) {
        *(double*)((nint)solver + 16) = dDesiredAccuracy;
    }
    internal static unsafe void LocalSolveNdSetAcceptableAccuracy(IwLocalSolveNd* solver, double dAcceptableAccuracy) {
        *(double*)((nint)solver + 24) = dAcceptableAccuracy;
    }
    internal static unsafe void LocalSolveNdSetMaximumIterations(IwLocalSolveNd* solver, uint lMaximumItterations) {
        *(int*)((nint)solver + 32) = (int)lMaximumItterations;
    }
    /// <summary>
    /// Writes the handler type at 44 and its hit limit at 48 together, so the limit is restated
    /// whenever the handler is set.
    /// </summary>
    internal static unsafe void LocalSolveNdSetBoundaryHandler(IwLocalSolveNd* solver, IwBoundaryHandlerType eBoundaryHandler, uint lMaxBoundaryHits) {
        *(int*)((nint)solver + 44) = (int)eBoundaryHandler;
        *(int*)((nint)solver + 48) = (int)lMaxBoundaryHits;
    }
    /// <summary>
    /// The Nd result is the double at 64, and the termination reason is the int at 72.
    /// </summary>
    internal static unsafe double LocalSolveNdGetResult(IwLocalSolveNd* solver) {
        return *(double*)((nint)solver + 64);
    }
    internal static unsafe IwTerminationReasonType LocalSolveNdGetTerminationReason(IwLocalSolveNd* solver) {
        return (IwTerminationReasonType)(*(int*)((nint)solver + 72));
    }
    /// <summary>
    /// Both overloads, one taking 16-bit characters and one 8-bit, ignore their arguments and
    /// return 1001.
    /// </summary>
    internal static unsafe int SurfaceWriteToFile(IwSurface* surface, ushort* cOutputFileName, int bSkipHeaderWrite, int bNewFile) {
        return 1001;
    }
    internal static unsafe int SurfaceWriteToFile(IwSurface* surface, sbyte* cOutputFileName, int bSkipHeaderWrite, int bNewFile) {
        return 1001;
    }
    /// <summary>
    /// Surface id is 15001. SurfaceIsKindOf also accepts 12060 and 11001, and
    /// PeriodicSurfaceIsKindOf accepts all three plus its own 15042.
    /// </summary>
    internal static unsafe int SurfaceGetTypeId(IwSurface* surface) {
        return 15001;
    }
    internal static unsafe int SurfaceIsKindOf(IwSurface* surface, int typeId) {
        return (typeId == 15001 || typeId == 12060 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Copies the ints at 4, 8 and 12, leaving the first four bytes alone. Offset 12 is the owner
    /// slot that SurfaceGetOwner and SurfaceSetOwner use, so the target takes the source's owner.
    /// </summary>
    internal static unsafe IwSurface* SurfaceAssign(IwSurface* surface, IwSurface* source) {
        *(int*)((nint)surface + 4) = *(int*)((nint)source + 4);
        *(int*)((nint)surface + 8) = *(int*)((nint)source + 8);
        *(int*)((nint)surface + 12) = *(int*)((nint)source + 12);
        return surface;
    }
    /// <summary>
    /// Ignores its arguments, writes nothing to rSolutions and returns 1001.
    /// </summary>
    internal static unsafe int SurfaceGlobalPointSolve(IwSurface* surface, IwExtent2d* crUVDomain, IwSolverOperationType eSolverOperation, IwVector3d* crTestPoint, IwVector3d* cpOptInteriorPointingVector, double dDistanceTolerance, double* cpdOptTargetDistance, IwSolutionRequestedType eSolutionRequested, IwSolutionArray* rSolutions) {
        return 1001;
    }
    /// <summary>
    /// Forwards every argument unchanged to hxu and returns its result.
    /// </summary>
    internal static unsafe int SurfaceEvaluatePoint(IwSurface* surface, IwVector2d* crUV, int bUFromLeft, int bVFromLeft, IwVector3d* rPoint, IwVector3d* rDU, IwVector3d* rDV) {
        return hxu(surface, crUV, bUFromLeft, bVFromLeft, rPoint, rDU, rDV);
    }
    internal static unsafe IwObject* SurfaceGetOwner(IwSurface* surface) {
        return (IwObject*)*(int*)((nint)surface + 12);
    }
    /// <summary>
    /// Always reports that an owner is allowed; SurfaceSetOwner stores any pointer, null included,
    /// at 12.
    /// </summary>
    internal static unsafe int SurfaceCanHaveOwner(IwSurface* surface) {
        return 1;
    }
    internal static unsafe void SurfaceSetOwner(IwSurface* surface, IwObject* pNewOwner) {
        *(int*)((nint)surface + 12) = (int)pNewOwner;
    }
    /// <summary>
    /// Returns 0 for every vector.
    /// </summary>
    internal static unsafe int SurfaceCheckDirection(IwSurface* surface, IwVector3d* crVector) {
        return 0;
    }
    /// <summary>
    /// Returns 1001 and writes to none of its output pointers, so rbNeedsMoreIntersections and the
    /// curve arrays keep whatever the caller put in them.
    /// </summary>
    internal static unsafe int SurfaceIntersectWithPlane(IwSurface* surface, IwContext* crContext, IwExtent2d* crUVDomain, IwPlane* crOtherPlane, IwExtent2d* crOtherUVDomain, int* bUseSurfaceEdges, double* pdOpt3DApproximationTol, double* pdOptAngleTolRadians, int* rbNeedsMoreIntersections, dh* pOpt3DCurves, dh* pOptSurface1UVCurves, dh* pOptSurface2UVCurves, du* pOptCurveTypes, cz* pOptDeviations) {
        return 1001;
    }
    /// <summary>
    /// Periodicity flags are the ints at 56 (U) and 60 (V), returned as stored.
    /// </summary>
    internal static unsafe int PeriodicSurfaceIsPeriodicInU(IwPeriodicSurface* surface) {
        return *(int*)((nint)surface + 56);
    }
    internal static unsafe int PeriodicSurfaceIsPeriodicInV(IwPeriodicSurface* surface) {
        return *(int*)((nint)surface + 60);
    }
    /// <summary>
    /// Returns 0 and leaves reSingularDirection unwritten.
    /// </summary>
    internal static unsafe int PeriodicSurfaceIsSingular(IwPeriodicSurface* surface, IwVector2d* crUVToTest, IwSurfParamType* reSingularDirection) {
        return 0;
    }
    internal static unsafe int PeriodicSurfaceGetTypeId(IwPeriodicSurface* surface) {
        return 15042;
    }
    internal static unsafe int PeriodicSurfaceIsKindOf(IwPeriodicSurface* surface, int typeId) {
        return (typeId == 15042 || typeId == 15001 || typeId == 12060 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Both overloads copy only the ints at 4 and 8; the first four bytes of the target and
    /// anything after offset 12 are left untouched.
    /// </summary>
    internal static unsafe dv* CopyArrayHeader(dv* array, dv* source) {
        *(int*)((nint)array + 4) = *(int*)((nint)source + 4);
        *(int*)((nint)array + 8) = *(int*)((nint)source + 8);
        return array;
    }
    internal static unsafe dw* CopyArrayHeader(dw* array, dw* source) {
        *(int*)((nint)array + 4) = *(int*)((nint)source + 4);
        *(int*)((nint)array + 8) = *(int*)((nint)source + 8);
        return array;
    }
    /// <summary>
    /// Returns an address 464 bytes inside the patch rather than a copy, so it is valid only while
    /// the patch is.
    /// </summary>
    internal static unsafe void* BezierPatchGetData(IwBezierPatch* patch) {
        return (void*)((nint)patch + 464);
    }
    /// <summary>
    /// Calls htq, then cza when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* AltSrfCacheDestroy(IwAltSrfCache* cache, uint flags) {
        htq(cache);
        if ((flags & 1u) != 0u) {
            cza((void*)cache);
        }
        return (void*)cache;
    }
    /// <summary>
    /// Tessellation algorithm at 16 and the boundary-curves flag at 992 are plain stores; the
    /// flag's getter reads the same int back.
    /// </summary>
    internal static unsafe void SurfaceCacheSetTessAlgorithm(IwSurfaceCache* cache, IwTessAlgorithmType eTessAlg) {
        *(int*)((nint)cache + 16) = (int)eTessAlg;
    }
    internal static unsafe void SurfaceCacheSetProcessBoundaryCurves(IwSurfaceCache* cache, int bProcessBoundaryCurves) {
        *(int*)((nint)cache + 992) = bProcessBoundaryCurves;
    }
    internal static unsafe int SurfaceCacheGetProcessBoundaryCurves(IwSurfaceCache* cache) {
        return *(int*)((nint)cache + 992);
    }
    /// <summary>
    /// Patch count is the int at 200. The U list, V list and surface are pointers stored in the
    /// ints at 88, 92 and 48.
    /// </summary>
    internal static unsafe uint SurfaceCacheGetPatchCount(IwSurfaceCache* cache) {
        return (uint)(*(int*)((nint)cache + 200));
    }
    internal static unsafe jp* SurfaceCacheGetUList(IwSurfaceCache* cache) {
        return (jp*)*(int*)((nint)cache + 88);
    }
    internal static unsafe jp* SurfaceCacheGetVList(IwSurfaceCache* cache) {
        return (jp*)*(int*)((nint)cache + 92);
    }
    internal static unsafe IwSurface* SurfaceCacheGetSurface(IwSurfaceCache* cache) {
        return (IwSurface*)*(int*)((nint)cache + 48);
    }
    /// <summary>
    /// Unlike the list getters, this reads no stored pointer. It returns the address 680 bytes into
    /// the cache, so the planes live inside the cache object.
    /// </summary>
    internal static unsafe IwPatchBoundaryBoundingPlanes* SurfaceCacheGetBoundaryPlanes(IwSurfaceCache* cache) {
        return (IwPatchBoundaryBoundingPlanes*)((nint)cache + 680);
    }
    /// <summary>
    /// Own id is 15100; SurfaceCacheIsKindOf accepts it and 11001.
    /// </summary>
    internal static unsafe int SurfaceCacheGetTypeId(IwSurfaceCache* cache) {
        return 15100;
    }
    internal static unsafe int SurfaceCacheIsKindOf(IwSurfaceCache* cache, int typeId) {
        return (typeId == 15100 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Calls hlt, then cza when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* SurfaceCacheDestroy(IwSurfaceCache* cache, uint flags) {
        hlt(cache);
        if ((flags & 1u) != 0u) {
            cza((void*)cache);
        }
        return (void*)cache;
    }
    /// <summary>
    /// Always writes 1 through rbPointIsOk and returns 1000, so every UV point is reported
    /// acceptable. The pointer is written without a null check.
    /// </summary>
    internal static unsafe int SurfaceCacheCheckUVPoint(IwSurfaceCache* cache, IwVector2d* crUVPoint, int* rbPointIsOk) {
        *rbPointIsOk = 1;
        return 1000;
    }
    /// <summary>
    /// The two flags are the ints at 40 and 44, and the three indices are the ints at 48, 52 and
    /// 56. These are the five slots OffsetMapAttributeAssign copies.
    /// </summary>
    internal static unsafe int OffsetMapAttributeGetFirstFlag(IwOffsetMapAttribute* attribute) {
        return *(int*)((nint)attribute + 40);
    }
    internal static unsafe int OffsetMapAttributeGetSecondFlag(IwOffsetMapAttribute* attribute) {
        return *(int*)((nint)attribute + 44);
    }
    internal static unsafe uint OffsetMapAttributeGetFirstIndex(IwOffsetMapAttribute* attribute) {
        return (uint)(*(int*)((nint)attribute + 48));
    }
    internal static unsafe uint OffsetMapAttributeGetSecondIndex(IwOffsetMapAttribute* attribute) {
        return (uint)(*(int*)((nint)attribute + 52));
    }
    internal static unsafe uint OffsetMapAttributeGetThirdIndex(IwOffsetMapAttribute* attribute) {
        return (uint)(*(int*)((nint)attribute + 56));
    }
    /// <summary>
    /// Own id is 14200; OffsetMapAttributeIsKindOf adds 12070 and 11001.
    /// </summary>
    internal static unsafe int OffsetMapAttributeGetTypeId(IwOffsetMapAttribute* attribute) {
        return 14200;
    }
    internal static unsafe int OffsetMapAttributeIsKindOf(IwOffsetMapAttribute* attribute, int typeId) {
        return (typeId == 14200 || typeId == 12070 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Calls dqp on both objects viewed as IwAttribute, then copies the five ints from 40 to 56.
    /// </summary>
    internal static unsafe IwOffsetMapAttribute* OffsetMapAttributeAssign(IwOffsetMapAttribute* attribute, IwOffsetMapAttribute* source) {
        dqp((IwAttribute*)attribute, (IwAttribute*)source);
        for (int offset = 40; offset <= 56; offset += 4) {
            *(int*)((nint)attribute + offset) = *(int*)((nint)source + offset);
        }
        return attribute;
    }
    /// <summary>
    /// Own id is 14038; CompositeCurveRegionIsKindOf adds 12060 and 11001.
    /// </summary>
    internal static unsafe int CompositeCurveRegionGetTypeId(IwCompositeCurveRegion* region) {
        return 14038;
    }
    internal static unsafe int CompositeCurveRegionIsKindOf(IwCompositeCurveRegion* region, int typeId) {
        return (typeId == 14038 || typeId == 12060 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Calls edq, then cza when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* CompositeCurveRegionDestroy(IwCompositeCurveRegion* region, uint flags) {
        edq(region);
        if ((flags & 1u) != 0u) {
            cza((void*)region);
        }
        return (void*)region;
    }
    /// <summary>
    /// Curve count at 20 and state at 28 both lie in the range CompositeCurveAssign copies.
    /// </summary>
    internal static unsafe uint CompositeCurveGetCurveCount(IwCompositeCurve* curve) {
        return (uint)(*(int*)((nint)curve + 20));
    }
    internal static unsafe int CompositeCurveGetState(IwCompositeCurve* curve) {
        return *(int*)((nint)curve + 28);
    }
    internal static unsafe int CompositeCurveGetTypeId(IwCompositeCurve* curve) {
        return 14032;
    }
    internal static unsafe int CompositeCurveIsKindOf(IwCompositeCurve* curve, int typeId) {
        return (typeId == 14032 || typeId == 14001 || typeId == 12060 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Copies seven ints, offsets 4 through 28, leaving the first four bytes of the target as they
    /// were.
    /// </summary>
    internal static unsafe IwCompositeCurve* CompositeCurveAssign(IwCompositeCurve* curve, IwCompositeCurve* source) {
        for (int offset = 4; offset <= 28; offset += 4) {
            *(int*)((nint)curve + offset) = *(int*)((nint)source + offset);
        }
        return curve;
    }
    /// <summary>
    /// Calls ieg, then cza when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* CompositeCurveDestroy(IwCompositeCurve* curve, uint flags) {
        ieg(curve);
        if ((flags & 1u) != 0u) {
            cza((void*)curve);
        }
        return (void*)curve;
    }
    /// <summary>
    /// Returns the address 176 bytes into the span. The embedded pseudo box starts at 48, and the
    /// box fields PseudoBoxAddPoint touches end 128 bytes in, at span offset 176, so this block
    /// begins right after them.
    /// </summary>
    internal static unsafe void* BezierSpanGetData(IwBezierSpan* span) {
        return (void*)((nint)span + 176);
    }
    /// <summary>
    /// When the int at 8 is zero, hsf is called on the span first. Either way the returned address
    /// is the box embedded at 48, the same one BezierSpanInit passes to dts.
    /// </summary>
    internal static unsafe IwPseudoBox* BezierSpanGetPseudoBox(IwBezierSpan* span) {
        if (*(int*)((nint)span + 8) == 0) {
            hsf(span);
        }
        return (IwPseudoBox*)((nint)span + 48);
    }
    /// <summary>
    /// Hands only the embedded box to dts; no other span field is written here.
    /// </summary>
    internal static unsafe IwBezierSpan* BezierSpanInit(IwBezierSpan* span) {
        dts((IwPseudoBox*)((nint)span + 48));
        return span;
    }
    /// <summary>
    /// Span count is the int at 156. The tree, curve and span list are pointers in the ints at 16,
    /// 20 and 48, and the aux-data flag is stored at 280.
    /// </summary>
    internal static unsafe uint CurveCacheGetSpanCount(IwCurveCache* cache) {
        return (uint)(*(int*)((nint)cache + 156));
    }
    internal static unsafe IwTree* CurveCacheGetTree(IwCurveCache* cache) {
        return (IwTree*)*(int*)((nint)cache + 16);
    }
    internal static unsafe IwCurve* CurveCacheGetCurve(IwCurveCache* cache) {
        return (IwCurve*)*(int*)((nint)cache + 20);
    }
    internal static unsafe void CurveCacheSetComputeAuxData(IwCurveCache* cache, int bComputeAuxData) {
        *(int*)((nint)cache + 280) = bComputeAuxData;
    }
    internal static unsafe jp* CurveCacheGetSpanList(IwCurveCache* cache) {
        return (jp*)*(int*)((nint)cache + 48);
    }
    internal static unsafe int CurveCacheGetTypeId(IwCurveCache* cache) {
        return 14100;
    }
    internal static unsafe int CurveCacheIsKindOf(IwCurveCache* cache, int typeId) {
        return (typeId == 14100 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Calls hrz, then cza when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* CurveCacheDestroy(IwCurveCache* cache, uint flags) {
        hrz(cache);
        if ((flags & 1u) != 0u) {
            cza((void*)cache);
        }
        return (void*)cache;
    }
    /// <summary>
    /// Always writes [0, 1] into the caller's buffer, whatever the curve, and returns that buffer.
    /// </summary>
    internal static unsafe IwExtent1d* HermiteCurveGetNaturalInterval(IwHermiteCurve* curve, IwExtent1d* interval) {
        *(double*)interval = 0d;
        *(double*)((nint)interval + 8) = 1d;
        return interval;
    }
    internal static unsafe int HermiteCurveGetTypeId(IwHermiteCurve* curve) {
        return 14034;
    }
    internal static unsafe int HermiteCurveIsKindOf(IwHermiteCurve* curve, int typeId) {
        return (typeId == 14034 || typeId == 14001 || typeId == 12060 || typeId == 11001) ? 1 : 0;
    }
    /// <summary>
    /// Copies the two doubles at 56 and 64 into interval. The direction (24 to 47) and offset
    /// distance (48) sit just before them.
    /// </summary>
    internal static unsafe IwExtent1d* OffsetCurveGetInterval(IwOffsetCurve* curve, IwExtent1d* interval) {
        *(double*)interval = *(double*)((nint)curve + 56);
        *(double*)((nint)interval + 8) = *(double*)((nint)curve + 56 + 8);
        return interval;
    }
    /// <summary>
    /// Copies the three doubles starting at 24 into the caller's vector, as stored, and returns it.
    /// </summary>
    internal static unsafe IwVector3d* OffsetCurveGetDirection(IwOffsetCurve* curve, IwVector3d* direction) {
        *(double*)direction = *(double*)((nint)curve + 24);
        *(double*)((nint)direction + 8) = *(double*)((nint)curve + 24 + 8);
        *(double*)((nint)direction + 16) = *(double*)((nint)curve + 24 + 16);
        return direction;
    }
    internal static unsafe double OffsetCurveGetOffsetDistance(IwOffsetCurve* curve) {
        return *(double*)((nint)curve + 48);
    }
    internal static unsafe int OffsetCurveGetTypeId(IwOffsetCurve* curve) {
        return 14036;
    }
}
