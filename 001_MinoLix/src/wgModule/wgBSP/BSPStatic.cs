/*
 * Bridges a native BSP geometry engine into Unity. InitModule looks up the engine's exported
 * functions by name and stores them in static delegates. It also gives the engine function
 * pointers to static callbacks. Managed code drives the engine through the static wrappers: model
 * start, update and destroy, brush creation and transforms, and builder attribute data. The engine
 * reports mesh data and polygons back through the callbacks, each of which carries the native
 * model pointer. PostInit maps that pointer to a BaseModel with its MeshFactory and PolygonFactory
 * in the singleton instance's Models dictionary, and every callback looks the pointer up there
 * before forwarding. Destroy removes the mapping before telling the engine to destroy the model,
 * and UnInitModule unregisters the callbacks before dropping the delegates.
 */
namespace wgModule.wgBSP
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// The native entry points, callbacks and callback delegates are static, but the model map
    /// belongs to the instance, so the static callbacks reach it through
    /// LibraryInitializer&lt;BSPStatic&gt;.Instance().
    /// </summary>
    public class BSPStatic : LibraryInitializer<BSPStatic>
    {
        /// <summary>
        /// These are the engine's setter exports, which receive callback function pointers. Each
        /// stays null when InitModule cannot find its export, and all are set back to null by
        /// UnInitModule.
        /// </summary>
        private static SetOnCreateMeshFailed wgBSPSetOnCreateMeshFailed { get; set; }
        private static SetOnMeshCreated wgBSPSetOnMeshCreated { get; set; }
        private static SetInsertVertex wgBSPSetInsertVertex { get; set; }
        private static SetInsertVertexIndex wgBSPSetInsertVertexIndex { get; set; }
        private static SetReset wgBSPSetReset { get; set; }
        private static SetInsertNormal wgBSPSetInsertNormal { get; set; }
        private static SetInsertTangent wgBSPSetInsertTangent { get; set; }
        private static SetInsertBinormal wgBSPSetInsertBinormal { get; set; }
        private static SetInsertUV wgBSPSetInsertUV { get; set; }
        private static SetInsertMaterial wgBSPSetInsertMaterial { get; set; }
        private static SetPostSetting wgBSPSetPostSetting { get; set; }
        private static SetOnPolygonCreated wgBSPSetOnPolygonCreated { get; set; }

        /// <summary>
        /// UnInitModule never clears these fields, so the callback delegates remain reachable even
        /// after the engine has been told to drop their pointers.
        /// </summary>
        private static CB_OnCreateMeshFailed cbOnCreateMeshFailed;
        private static CB_OnMeshCreated cbOnMeshCreated;
        private static CB_InsertVertex cbInsertVertex;
        private static CB_InsertVertexIndex cbInsertVertexIndex;
        private static CB_Reset cbReset;
        private static CB_InsertNormal cbInsertNormal;
        private static CB_InsertTangent cbInsertTangent;
        private static CB_InsertBinormal cbInsertBinormal;
        private static CB_InsertUV cbInsertUV;
        private static CB_InsertMaterial cbInsertMaterial;
        private static CB_PostSetting cbPostSetting;
        private static CB_OnPolygonCreated cbOnPolygonCreated;

        /// <summary>
        /// Each wrapper below checks its delegate first, so an unresolved export turns the call
        /// into a no-op. Wrappers that return a pointer yield IntPtr.Zero instead, so callers must
        /// treat zero as "no native object".
        /// </summary>
        private static ModelStartDelegate wgBSPModelStart { get; set; }
        /// <summary>
        /// Returns IntPtr.Zero before InitModule, after UnInitModule, or when the wgBSPModelStart
        /// export was not found.
        /// </summary>
        public static IntPtr ModelStart(Matrix4x4 matrix, int vDirection)
        {
            if (wgBSPModelStart != null)
                return wgBSPModelStart.Invoke(matrix, vDirection);

            return IntPtr.Zero;
        }
        private static ModelUpdateDelegate wgBSPModelUpdate { get; set; }
        public static void ModelUpdate(IntPtr data)
        {
            if (wgBSPModelUpdate != null)
                wgBSPModelUpdate.Invoke(data);
        }
        private static ModelOnDestroyDelegate wgBSPModelOnDestroy { get; set; }
        public static void ModelOnDestroy(IntPtr data)
        {
            if (wgBSPModelOnDestroy != null)
                wgBSPModelOnDestroy.Invoke(data);
        }

        private static BrushCreateDelegate wgBSPBrushCreate { get; set; }
        /// <summary>
        /// MarshalAs on a plain managed method has no effect. The string is marshalled as a
        /// null-terminated ANSI string only because BrushCreateDelegate's own parameter carries the
        /// same attribute.
        /// </summary>
        public static IntPtr BrushCreate(IntPtr model, int siblingIndex, int builderType, int brushType, [MarshalAs(UnmanagedType.LPStr)] string brushName)
        {
            if (wgBSPBrushCreate != null)
                return wgBSPBrushCreate.Invoke(model, siblingIndex, builderType, brushType, brushName);

            return IntPtr.Zero;
        }
        private static BrushOnDestroyDelegate wgBSPBrushOnDestroy { get; set; }
        public static void BrushOnDestroy(IntPtr model, IntPtr brush)
        {
            if (wgBSPBrushOnDestroy != null)
                wgBSPBrushOnDestroy.Invoke(model, brush);
        }
        private static BrushEnableDelegate wgBSPBrushEnable { get; set; }
        public static void BrushEnable(IntPtr brush, bool bEnable)
        {
            if (wgBSPBrushEnable != null)
                wgBSPBrushEnable.Invoke(brush, bEnable);
        }
        private static BrushSetTypeDelegate wgBSPBrushSetType { get; set; }
        public static void BrushSetType(IntPtr brush, int brushType)
        {
            if (wgBSPBrushSetType != null)
                wgBSPBrushSetType.Invoke(brush, brushType);
        }
        private static BrushSetPositionDelegate wgBSPBrushSetPosition { get; set; }
        public static void BrushSetPosition(IntPtr model, IntPtr brush, Vector3 position)
        {
            if (wgBSPBrushSetPosition != null)
                wgBSPBrushSetPosition.Invoke(model, brush, position);
        }
        private static BrushSetRotationDelegate wgBSPBrushSetRotation { get; set; }
        public static void BrushSetRotation(IntPtr model, IntPtr brush, Quaternion rotation)
        {
            if (wgBSPBrushSetRotation != null)
                wgBSPBrushSetRotation.Invoke(model, brush, rotation);
        }
        private static BrushSetScaleDelegate wgBSPBrushSetScale { get; set; }
        public static void BrushSetScale(IntPtr model, IntPtr brush, Vector3 scale)
        {
            if (wgBSPBrushSetScale != null)
                wgBSPBrushSetScale.Invoke(model, brush, scale);
        }

        private static BuilderApplyDataDelegate wgBSPBuilderApplyData { get; set; }
        /// <summary>
        /// attrData is an unmanaged buffer owned by the caller. Builder.ApplyData allocates it from
        /// the attribute struct and frees it right after this call returns.
        /// </summary>
        public static void BuilderApplyData(IntPtr modelData, IntPtr brushData, IntPtr attrData)
        {
            if (wgBSPBuilderApplyData != null)
                wgBSPBuilderApplyData.Invoke(modelData, brushData, attrData);
        }
        private static BuilderApplyDefaultDelegate wgBSPBuilderApplyDefault { get; set; }
        /// <summary>
        /// Builder.InitData reads attrData back into its struct after this call, so any defaults
        /// the engine writes into the buffer reach the managed attributes.
        /// </summary>
        public static void BuilderApplyDefault(IntPtr modelData, int builderType, IntPtr attrData)
        {
            if (wgBSPBuilderApplyDefault != null)
                wgBSPBuilderApplyDefault.Invoke(modelData, builderType, attrData);
        }

        /// <summary>
        /// Besides explicit calls, the finalizer invokes this. After UnInitModule the delegate is
        /// null and this does nothing.
        /// </summary>
        private static CleanupDelegate wgBSPCleanup { get; set; }
        public static void Cleanup()
        {
            if (wgBSPCleanup != null)
                wgBSPCleanup.Invoke();
        }

        /// <summary>
        /// A lookup entry counts only when all three references are set. Otherwise GetData returns
        /// an all-null value, which is what each callback's data.model != null test checks.
        /// </summary>
        private struct ModelData
        {
            public BaseModel model;
            public MeshFactory meshFactory;
            public PolygonFactory polyFactory;
        };

        /// <summary>
        /// The attribute marks the static method so ahead-of-time builds such as IL2CPP emit a
        /// native-callable entry for it. Its typeof must name the delegate type whose pointer
        /// InitModule hands to the engine.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(CB_OnCreateMeshFailed))]
        private static void OnCreateMeshFailed(IntPtr model, int error)
        {
            // Exceptions must not propagate back into the native caller, so every callback catches
            // them, logs the message and returns normally.
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                // The model is null when the pointer was never registered through PostInit or was
                // already removed by Destroy, so late or stray callbacks are silently dropped.
                if (data.model != null)
                {
                    data.meshFactory.OnCreateMeshFailed(data.model, error);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnCreateMeshFailed exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_OnMeshCreated))]
        private static void OnMeshCreated(IntPtr model)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.OnMeshCreated(data.model);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnMeshCreated exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_InsertVertex))]
        private static void OnInsertVertex(IntPtr model, float x, float y, float z)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.OnInsertVertex(data.model, x, y, z);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertVertex exception : " + ex.Message);
            }
        }

        [AOT.MonoPInvokeCallback(typeof(CB_InsertVertexIndex))]
        private static void OnInsertVertexIndex(IntPtr model, int nIndex)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.OnInsertVertexIndex(data.model, nIndex);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertVertexIndex exception : " + ex.Message);
            }
        }
        /// <summary>
        /// This is registered as the CB_Reset callback. It forwards to the factory's Reset for the
        /// registered model and is unrelated to any other reset of this class.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(CB_Reset))]
        private static void Reset(IntPtr model)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.Reset(data.model);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Reset exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_InsertNormal))]
        private static void OnInsertNormal(IntPtr model, float x, float y, float z)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
					data.meshFactory.OnInsertNormal(data.model, x, y, z);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertNormal exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_InsertTangent))]
        private static void OnInsertTangent(IntPtr model, float x, float y, float z)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.OnInsertTangent(data.model, x, y, z);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertTangent exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_InsertBinormal))]
        private static void OnInsertBinormal(IntPtr model, float x, float y, float z)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
					data.meshFactory.OnInsertBinormal(data.model, x, y, z);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertBinormal exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_InsertUV))]
        private static void OnInsertUV(IntPtr model, float u, float v)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.OnInsertUV(data.model, u, v);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertUV exception : " + ex.Message);
            }
        }
        /// <summary>
        /// pszMatName is marshalled from a native char pointer by the CB_InsertMaterial delegate's
        /// attribute. The start index and triangle count pass through unchanged.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(CB_InsertMaterial))]
        private static void OnInsertMaterial(IntPtr model, [MarshalAs(UnmanagedType.LPStr)] string pszMatName, uint nStartIndex, uint nTriangleCount, int nSurfFlags)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    // A null material name makes DefaultCoding throw; the catch below logs it and
                    // the material is skipped.
                    string name = DefaultCoding(pszMatName);

                    data.meshFactory.OnInsertMaterial(data.model, name, nStartIndex, nTriangleCount, nSurfFlags);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnInsertMaterial exception : " + ex.Message);
            }
        }
        [AOT.MonoPInvokeCallback(typeof(CB_PostSetting))]
        private static void OnPostSetting(IntPtr model)
        {
            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    data.meshFactory.OnPostSetting(data.model);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnPostSetting exception : " + ex.Message);
            }
        }
        /// <summary>
        /// The native side passes pointers to values that are both read and written. The polygon
        /// factory may change the UVs, UV mode, smoothing mask, material id, flags and material
        /// name, and these are written back only when it returns true. Any other path returns
        /// false.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(CB_OnPolygonCreated))]
        private static bool OnPolygonCreated(IntPtr model, int siblingIndex, [MarshalAs(UnmanagedType.LPStr)] string pszBrushName, [MarshalAs(UnmanagedType.LPStr)] string pszItemName, Vector3 normal, uint count, IntPtr points, IntPtr uvs, IntPtr uvMode, IntPtr smoothingMask, IntPtr materialId, IntPtr polyFlags, IntPtr pszMaterialName, int matNameLength)
        {
            // This rejects the call before any memory is read when any value pointer is zero,
            // there are no points, or the name buffer has no room. matNameLength must be at least
            // 1 because the copy below reserves one byte.
            if (count < 1 ||
                matNameLength < 1 ||
                points == IntPtr.Zero ||
                uvs == IntPtr.Zero ||
                uvMode == IntPtr.Zero ||
                smoothingMask == IntPtr.Zero ||
                materialId == IntPtr.Zero ||
                polyFlags == IntPtr.Zero ||
                pszMaterialName == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                ModelData data = LibraryInitializer<BSPStatic>.Instance().GetData(model);

                if (data.model != null)
                {
                    string brushName = DefaultCoding(pszBrushName);
                    string itemName = DefaultCoding(pszItemName);

                    // points and uvs are both read with the same count, so the native arrays must
                    // each hold count entries.
                    Vector3[] rawPoints = PritaDex.Utility.StaticFuncs.ReadPtrToObjectsArray<Vector3>(points, (int)count);
                    Vector2[] rawUvs = PritaDex.Utility.StaticFuncs.ReadPtrToObjectsArray<Vector2>(uvs, (int)count);
                    // Each value is read at its own width: one byte for the UV mode and four bytes
                    // for each of the other three.
                    byte rawUvMode = System.Runtime.InteropServices.Marshal.ReadByte(uvMode);
                    int rawSmoothingMask = System.Runtime.InteropServices.Marshal.ReadInt32(smoothingMask);
                    int rawMaterialId = System.Runtime.InteropServices.Marshal.ReadInt32(materialId);
                    // The flags are read as a signed int and reinterpreted as uint. For example,
                    // 0x80000000 reads as -2147483648 and becomes 2147483648, and the int cast at
                    // 364 writes the same bits back.
                    uint rawPolyFlags = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(polyFlags);
                    // rawMatName starts empty. If the factory leaves it empty, zero bytes are
                    // copied and the native name buffer is not written.
                    string rawMatName = "";
                    bool rStatus = data.polyFactory.OnPolygonCreated(data.model, siblingIndex, brushName, itemName, normal, rawPoints, rawUvs, ref rawUvMode, ref rawSmoothingMask, ref rawMaterialId, ref rawPolyFlags, ref rawMatName);

                    if (rStatus)
                    {
                        {
                            // Only the UVs are copied back; the points are not. rawUvs is passed
                            // by value, so only in-place element edits by the factory reach this
                            // copy.
                            byte[] bytes = PritaDex.Utility.StaticFuncs.StructArrayBytes(rawUvs);
                            Marshal.Copy(bytes, 0, uvs, bytes.Length);
                        }
                        System.Runtime.InteropServices.Marshal.WriteByte(uvMode, 0, rawUvMode);
                        System.Runtime.InteropServices.Marshal.WriteInt32(smoothingMask, 0, rawSmoothingMask);
                        System.Runtime.InteropServices.Marshal.WriteInt32(materialId, 0, rawMaterialId);
                        System.Runtime.InteropServices.Marshal.WriteInt32(polyFlags, 0, (int)rawPolyFlags);
                        {
                            // The name is re-encoded to UTF-8 and then copied up to matNameLength
                            // - 1 bytes. For example, a 20-byte name with matNameLength 16 copies
                            // 15 bytes, while a 10-byte name copies all 10. The byte after the
                            // copied ones is not written here.
                            byte[] bytes = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.UTF8, System.Text.Encoding.Default.GetBytes(rawMatName));
                            Marshal.Copy(bytes, 0, pszMaterialName, bytes.Length < matNameLength ? bytes.Length : (matNameLength - 1));
                        }
                    }

                    return rStatus;
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("OnPolygonCreated exception : " + ex.Message);
            }

            // This is reached when the model pointer is not registered or an exception was logged.
            return false;
        }

        /// <summary>
        /// Keys are the native pointers that the engine passes as model to callbacks, and that
        /// PostInit and Destroy take as innerData.
        /// </summary>
        private Dictionary<IntPtr, ModelData> Models = new Dictionary<IntPtr, ModelData>();

        /// <summary>
        /// On a miss, TryGetValue overwrites ret with a default value. A stored entry is returned
        /// only if all three references are non-null; otherwise the nulls are set explicitly.
        /// </summary>
        private ModelData GetData(IntPtr data)
        {
            ModelData ret = new ModelData();

            if (Models.TryGetValue(data, out ret))
            {
                if (ret.model != null && ret.meshFactory != null && ret.polyFactory != null)
                    return ret;
            }

            ret.model = null;
            ret.meshFactory = null;
            ret.polyFactory = null;

            return ret;
        }

        /// <summary>
        /// This encodes the string as UTF-8, converts those bytes to Encoding.Default and decodes
        /// them again. When Default is UTF-8 the string comes back unchanged; otherwise characters
        /// Default cannot represent are replaced by its fallback. A null input throws in
        /// UTF8.GetBytes.
        /// </summary>
        private static string DefaultCoding([MarshalAs(UnmanagedType.LPStr)] string pszName)
        {
            byte[] bytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Default, System.Text.Encoding.UTF8.GetBytes(pszName));
            return System.Text.Encoding.Default.GetString(bytes);
        }

        /// <summary>
        /// Each block resolves one setter, creates and stores its callback delegate, and registers
        /// the pointer only if the setter exists. A missing setter leaves that callback
        /// unregistered, but its delegate is still created.
        /// </summary>
        public override void InitModule()
        {
            {
                wgBSPSetOnCreateMeshFailed = GetDelegate<SetOnCreateMeshFailed>("wgBSPSetOnCreateMeshFailed");
                // Only the function pointer is passed to native code; the delegate is also held by
                // a static field, which keeps it alive for the engine.
                CB_OnCreateMeshFailed callback = cbOnCreateMeshFailed = new CB_OnCreateMeshFailed(OnCreateMeshFailed);
                if (wgBSPSetOnCreateMeshFailed != null)
                    wgBSPSetOnCreateMeshFailed(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetOnMeshCreated = GetDelegate<SetOnMeshCreated>("wgBSPSetOnMeshCreated");
                CB_OnMeshCreated callback = cbOnMeshCreated = new CB_OnMeshCreated(OnMeshCreated);
                if (wgBSPSetOnMeshCreated != null)
                    wgBSPSetOnMeshCreated(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetInsertVertex = GetDelegate<SetInsertVertex>("wgBSPSetInsertVertex");
                CB_InsertVertex callback = cbInsertVertex = new CB_InsertVertex(OnInsertVertex);
                if (wgBSPSetInsertVertex != null)
                    wgBSPSetInsertVertex(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
				wgBSPSetInsertVertexIndex = GetDelegate<SetInsertVertexIndex>("wgBSPSetInsertVertexIndex");
                CB_InsertVertexIndex callback = cbInsertVertexIndex = new CB_InsertVertexIndex(OnInsertVertexIndex);
                if (wgBSPSetInsertVertexIndex != null)
                    wgBSPSetInsertVertexIndex(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetReset = GetDelegate<SetReset>("wgBSPSetReset");
                CB_Reset callback = cbReset = new CB_Reset(Reset);
                if (wgBSPSetReset != null)
                    wgBSPSetReset(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetInsertNormal = GetDelegate<SetInsertNormal>("wgBSPSetInsertNormal");
                CB_InsertNormal callback = cbInsertNormal = new CB_InsertNormal(OnInsertNormal);
                if (wgBSPSetInsertNormal != null)
                    wgBSPSetInsertNormal(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetInsertTangent = GetDelegate<SetInsertTangent>("wgBSPSetInsertTangent");
                CB_InsertTangent callback = cbInsertTangent = new CB_InsertTangent(OnInsertTangent);
                if (wgBSPSetInsertTangent != null)
                    wgBSPSetInsertTangent(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetInsertBinormal = GetDelegate<SetInsertBinormal>("wgBSPSetInsertBinormal");
                CB_InsertBinormal callback = cbInsertBinormal = new CB_InsertBinormal(OnInsertBinormal);
                if (wgBSPSetInsertBinormal != null)
                    wgBSPSetInsertBinormal(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetInsertUV = GetDelegate<SetInsertUV>("wgBSPSetInsertUV");
                CB_InsertUV callback = cbInsertUV = new CB_InsertUV(OnInsertUV);
                if (wgBSPSetInsertUV != null)
                    wgBSPSetInsertUV(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetInsertMaterial = GetDelegate<SetInsertMaterial>("wgBSPSetInsertMaterial");
                CB_InsertMaterial callback = cbInsertMaterial = new CB_InsertMaterial(OnInsertMaterial);
                if (wgBSPSetInsertMaterial != null)
                    wgBSPSetInsertMaterial(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetPostSetting = GetDelegate<SetPostSetting>("wgBSPSetPostSetting");
                CB_PostSetting callback = cbPostSetting = new CB_PostSetting(OnPostSetting);
                if (wgBSPSetPostSetting != null)
                    wgBSPSetPostSetting(Marshal.GetFunctionPointerForDelegate(callback));
            }
            {
                wgBSPSetOnPolygonCreated = GetDelegate<SetOnPolygonCreated>("wgBSPSetOnPolygonCreated");
                CB_OnPolygonCreated callback = cbOnPolygonCreated = new CB_OnPolygonCreated(OnPolygonCreated);
                if (wgBSPSetOnPolygonCreated != null)
                    wgBSPSetOnPolygonCreated(Marshal.GetFunctionPointerForDelegate(callback));
            }
            // Exports not found remain null, which makes the matching wrappers no-ops.
            wgBSPModelStart = GetDelegate<ModelStartDelegate>("wgBSPModelStart");
            wgBSPModelUpdate = GetDelegate<ModelUpdateDelegate>("wgBSPModelUpdate");
            wgBSPModelOnDestroy = GetDelegate<ModelOnDestroyDelegate>("wgBSPModelOnDestroy");
            wgBSPBrushCreate = GetDelegate<BrushCreateDelegate>("wgBSPBrushCreate");
            wgBSPBrushOnDestroy = GetDelegate<BrushOnDestroyDelegate>("wgBSPBrushOnDestroy");
            wgBSPBrushEnable = GetDelegate<BrushEnableDelegate>("wgBSPBrushEnable");
            wgBSPBrushSetType = GetDelegate<BrushSetTypeDelegate>("wgBSPBrushSetType");
            wgBSPBrushSetPosition = GetDelegate<BrushSetPositionDelegate>("wgBSPBrushSetPosition");
            wgBSPBrushSetRotation = GetDelegate<BrushSetRotationDelegate>("wgBSPBrushSetRotation");
            wgBSPBrushSetScale = GetDelegate<BrushSetScaleDelegate>("wgBSPBrushSetScale");
            wgBSPBuilderApplyData = GetDelegate<BuilderApplyDataDelegate>("wgBSPBuilderApplyData");
            wgBSPBuilderApplyDefault = GetDelegate<BuilderApplyDefaultDelegate>("wgBSPBuilderApplyDefault");
            wgBSPCleanup = GetDelegate<CleanupDelegate>("wgBSPCleanup");
        }
        /// <summary>
        /// The finalizer runs on the garbage collector's finalizer thread at an unspecified time.
        /// It calls Cleanup, calls UnInit once for each entry still in Models, then empties the
        /// map.
        /// </summary>
        ~BSPStatic()
        {
            Cleanup();

            for (int i = 0; i < Models.Count; i++)
            {
                UnInit();
            }

            Models.Clear();
        }

        /// <summary>
        /// Callbacks are unregistered by passing IntPtr.Zero through each setter. This has to
        /// happen before the setters themselves are nulled further down, because the setters are
        /// the only way to reach the engine.
        /// </summary>
        public override void UnInitModule()
        {
            if(wgBSPSetOnCreateMeshFailed != null )
                wgBSPSetOnCreateMeshFailed(System.IntPtr.Zero);
            if (wgBSPSetOnMeshCreated != null)
                wgBSPSetOnMeshCreated(System.IntPtr.Zero);
            if (wgBSPSetInsertVertex != null)
                wgBSPSetInsertVertex(System.IntPtr.Zero);
            if (wgBSPSetInsertVertexIndex != null)
                wgBSPSetInsertVertexIndex(System.IntPtr.Zero);
            if (wgBSPSetReset != null)
                wgBSPSetReset(System.IntPtr.Zero);
            if (wgBSPSetInsertNormal != null)
                wgBSPSetInsertNormal(System.IntPtr.Zero);
            if (wgBSPSetInsertTangent != null)
                wgBSPSetInsertTangent(System.IntPtr.Zero);
            if (wgBSPSetInsertBinormal != null)
                wgBSPSetInsertBinormal(System.IntPtr.Zero);
            if (wgBSPSetInsertUV != null)
                wgBSPSetInsertUV(System.IntPtr.Zero);
            if (wgBSPSetInsertMaterial != null)
                wgBSPSetInsertMaterial(System.IntPtr.Zero);
            if (wgBSPSetPostSetting != null)
                wgBSPSetPostSetting(System.IntPtr.Zero);
            if (wgBSPSetOnPolygonCreated != null)
                wgBSPSetOnPolygonCreated(System.IntPtr.Zero);

            // From here on, every wrapper is a no-op or returns IntPtr.Zero until InitModule runs
            // again.
            wgBSPModelStart = null;
            wgBSPModelUpdate = null;
            wgBSPModelOnDestroy = null;
            wgBSPBrushCreate = null;
            wgBSPBrushOnDestroy = null;
            wgBSPBrushEnable = null;
            wgBSPBrushSetType = null;
            wgBSPBrushSetPosition = null;
            wgBSPBrushSetRotation = null;
            wgBSPBrushSetScale = null;
            wgBSPBuilderApplyData = null;
            wgBSPBuilderApplyDefault = null;
            wgBSPCleanup = null;

            wgBSPSetOnCreateMeshFailed = null;
            wgBSPSetOnMeshCreated = null;
            wgBSPSetInsertVertex = null;
            wgBSPSetInsertVertexIndex = null;
            wgBSPSetReset = null;
            wgBSPSetInsertNormal = null;
            wgBSPSetInsertTangent = null;
            wgBSPSetInsertBinormal = null;
            wgBSPSetInsertUV = null;
            wgBSPSetInsertMaterial = null;
            wgBSPSetPostSetting = null;
            wgBSPSetOnPolygonCreated = null;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if innerData is already registered, so a pointer
        /// must be registered once and removed through Destroy before it is reused. Callbacks that
        /// arrive before this call find no entry and are ignored.
        /// </summary>
        public void PostInit(IntPtr innerData, BaseModel model, MeshFactory meshFact, PolygonFactory polyFact)
        {
            ModelData data = new ModelData();

            data.model = model;
            data.meshFactory = meshFact;
            data.polyFactory = polyFact;

            Models.Add(innerData, data);
        }

        /// <summary>
        /// The mapping is removed first, so any callbacks the engine raises while destroying the
        /// model find no entry and do nothing. Removing an absent key returns false without
        /// throwing. UnInit runs even when an exception was logged.
        /// </summary>
        public void Destroy(System.IntPtr innerData)
        {
            try
            {
                Models.Remove(innerData);
                ModelOnDestroy(innerData);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("BSPStatic.Destroy exception: " + ex.Message);
            }
            UnInit();
        }

        /// <summary>
        /// Setter signatures: each takes a callback function pointer, and IntPtr.Zero is what
        /// UnInitModule passes to unregister.
        /// </summary>
        public delegate void SetOnCreateMeshFailed(IntPtr callback);
        public delegate void SetOnMeshCreated(IntPtr callback);
        public delegate void SetInsertVertex(IntPtr callback);
        public delegate void SetInsertVertexIndex(IntPtr callback);
        public delegate void SetReset(IntPtr callback);
        public delegate void SetInsertNormal(IntPtr callback);
        public delegate void SetInsertTangent(IntPtr callback);
        public delegate void SetInsertBinormal(IntPtr callback);
        public delegate void SetInsertUV(IntPtr callback);
        public delegate void SetInsertMaterial(IntPtr callback);
        public delegate void SetPostSetting(IntPtr callback);
        public delegate void SetOnPolygonCreated(IntPtr callback);

        /// <summary>
        /// These must match the native exports. Matrix4x4, Vector3 and Quaternion are blittable
        /// float structs passed by value.
        /// </summary>
        public delegate IntPtr ModelStartDelegate(Matrix4x4 matrix, int vDirection);
        public delegate void ModelUpdateDelegate(IntPtr data);
        public delegate void ModelOnDestroyDelegate(IntPtr data);

        public delegate IntPtr BrushCreateDelegate(IntPtr model, int siblingIndex, int builderType, int brushType, [MarshalAs(UnmanagedType.LPStr)] string brushName);
        public delegate void BrushOnDestroyDelegate(IntPtr model, IntPtr brush);
        /// <summary>
        /// With default marshalling, bEnable crosses to native code as a 4-byte Win32 BOOL.
        /// </summary>
        public delegate void BrushEnableDelegate(IntPtr brush, bool bEnable);
        public delegate void BrushSetTypeDelegate(IntPtr brush, int brushType);
        public delegate void BrushSetPositionDelegate(IntPtr model, IntPtr brush, Vector3 position);
        public delegate void BrushSetRotationDelegate(IntPtr model, IntPtr brush, Quaternion rotation);
        public delegate void BrushSetScaleDelegate(IntPtr model, IntPtr brush, Vector3 scale);

        public delegate void BuilderApplyDataDelegate(IntPtr modelData, IntPtr brushData, IntPtr attrData);
        public delegate void BuilderApplyDefaultDelegate(IntPtr modelData, int builderType, IntPtr attrData);

        public delegate void CleanupDelegate();

        /// <summary>
        /// Native code calls through these signatures via pointers from
        /// Marshal.GetFunctionPointerForDelegate. The bool returned by CB_OnPolygonCreated goes
        /// back to native code as a 4-byte BOOL by default.
        /// </summary>
        public delegate void CB_OnCreateMeshFailed(IntPtr model, int error);
        public delegate void CB_OnMeshCreated(IntPtr model);
        public delegate void CB_InsertVertex(IntPtr model, float x, float y, float z);
        public delegate void CB_InsertVertexIndex(IntPtr model, int nIndex);
        public delegate void CB_Reset(IntPtr model);
        public delegate void CB_InsertNormal(IntPtr model, float x, float y, float z);
        public delegate void CB_InsertTangent(IntPtr model, float x, float y, float z);
        public delegate void CB_InsertBinormal(IntPtr model, float x, float y, float z);
        public delegate void CB_InsertUV(IntPtr model, float u, float v);
        public delegate void CB_InsertMaterial(IntPtr model, [MarshalAs(UnmanagedType.LPStr)] string pszMatName, uint nStartIndex, uint nTriangleCount, int nSurfFlags);
        public delegate void CB_PostSetting(IntPtr model);
        public delegate bool CB_OnPolygonCreated(IntPtr model, int siblingIndex, [MarshalAs(UnmanagedType.LPStr)] string pszBrushName, [MarshalAs(UnmanagedType.LPStr)] string pszItemName, Vector3 normal, uint count, IntPtr points, IntPtr uvs, IntPtr uvMode, IntPtr smoothingMask, IntPtr materialId, IntPtr polyFlags, IntPtr pszMaterialName, int matNameLength);
    }
}
