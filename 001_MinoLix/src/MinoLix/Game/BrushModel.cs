/*
 * Keeps a CSG model in step with its child brushes by queueing three kinds of requests and
 * draining them from Update only while no rebuild is running: rebuild commands, show/hide
 * requests, and per-polygon material changes. Update ticks the build job and calls
 * OnBuildComplete. That method runs the callbacks of the batch that started the build, clears the
 * busy flag and marks the hitable-polygon caches stale. A material change is applied without a
 * rebuild: the polygon's vertices are appended to a mesh for the new material, and its old
 * triangles are collapsed to degenerate ones. Finished meshes get the "BSP" layer and a fresh
 * collider, and transparent-material meshes have their colliders turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Sellelia.SabreCSG;

using UnityEngine;
using UnityEngine.Rendering;

namespace MinoLix.Game
{
    public class BrushModel : CSGModelBase
    {
        /// <summary>
        /// Models whose modelVersion is below this value have their brush caches rebuilt once in
        /// Start, and modelVersion is then raised to it.
        /// </summary>
        protected const int MODEL_VERSION = 1;
        protected int modelVersion = 0;
        public Guid m_guid = Guid.NewGuid();

        /// <summary>
        /// True from the moment a queued batch starts building until OnBuildComplete; while it is
        /// set, Update starts no new batch and applies no show/hide or material request.
        /// </summary>
        protected bool m_bUpdating = false;
        /// <summary>
        /// Commands queued by MarkDirty and not yet started; UpdateCommandAsync moves them all into
        /// m_arrUpdatingCommand as one batch.
        /// </summary>
        protected List<BspModelCommand> m_arrUpdateCommand = new List<BspModelCommand>();
        /// <summary>
        /// The batch being built; OnBuildComplete invokes each callback in it with whether the
        /// build changed anything, then clears it.
        /// </summary>
        protected List<BspModelCommand> m_arrUpdatingCommand = new List<BspModelCommand>();
        protected List<ShowHideCommand> m_arrShowCommand = new List<ShowHideCommand>();
        /// <summary>
        /// Pending material changes keyed by polygon, so a second request for the same polygon
        /// replaces the first; Update applies them one at a time.
        /// </summary>
        protected Dictionary<FlagPolygon, Material> m_arrChangeMaterialCommand = new Dictionary<FlagPolygon, Material>();
        /// <summary>
        /// Stays true until a build reports Changed, and MarkNew sets it again; IsNew returns it.
        /// </summary>
        protected bool m_bFirstBuild = true;
        List<FlagPolygon> m_hitableFlagPolys = new List<FlagPolygon>();
        List<Sellelia.SabreCSG.Polygon> m_hitablePolys = new List<Sellelia.SabreCSG.Polygon>();
        /// <summary>
        /// Dirty flag shared by both hitable caches; set by MarkHitablePolysDirty and cleared only
        /// in GetHitablePolys.
        /// </summary>
        bool m_bUpdateHitablePolygon = true;

        protected override void Start()
        {
            base.Start();
            // Collision meshes and geometry optimisation are turned off here; colliders come from
            // ApplyModelAttributes instead, one per visual mesh.
            buildSettings.GenerateCollisionMeshes = false;
            buildSettings.OptimizeGeometry = false;
            if (modelVersion < MODEL_VERSION)
            {
                // Only active child brushes are gathered.
                brushes = new List<Brush>(transform.GetComponentsInChildren<Brush>(false));
                List<BrushCache> brushCaches = new List<BrushCache>();
                for (int i = 0; i < brushes.Count; i++)
                {
                    if (brushes[i] != null)
                    {
                        brushes[i].RecachePolygons(true);
                        brushCaches.Add(brushes[i].BrushCache);
                    }
                    else
                    {
                        // The null placeholder keeps brushCaches the same length and order as
                        // brushes.
                        brushCaches.Add(null);
                    }
                }
                // Intersections are computed in a second pass so that every cache is already
                // recached when another cache compares against it.
                for (int i = 0; i < brushCaches.Count; i++)
                {
                    if (brushCaches[i] != null)
                    {
                        brushCaches[i].RecalculateIntersections(brushCaches, false);
                    }
                }
                modelVersion = MODEL_VERSION;
            }
        }
        public bool ContainsCommand(FlagPolygon flagPolygon)
        {
            return m_arrChangeMaterialCommand.ContainsKey(flagPolygon);
        }
        /// <summary>
        /// True only when a queued change exists for the polygon and its target is a temporary
        /// (transparent or cover) material.
        /// </summary>
        public bool ContainsTempCommand(FlagPolygon flagPolygon)
        {
            Material material = null;
            if (m_arrChangeMaterialCommand.TryGetValue(flagPolygon, out material))
            {
                if (FlagPolygon.IsTemporaryMaterial(material))
                {
                    return true;
                }
            }
            return false;
        }
        public override void OnBuildComplete(BuildResult buildResult)
        {
            base.OnBuildComplete(buildResult);
            // On a changed build the meshes are new, so shadows are turned off again and the
            // colliders of both transparent materials are disabled.
            if (buildResult == BuildResult.Changed)
            {
                m_bUpdating = false;
                m_bFirstBuild = false;
                EnableShadow(false);
                DisableCollider(DefaultProperty.TRANS_MATERIAL);
                DisableCollider(DefaultProperty.FULL_TRANS_MATERIAL);
            }

            // Callbacks get true only for BuildResult.Changed; Unchanged and other results pass
            // false.
            for (int i = 0; i < m_arrUpdatingCommand.Count; ++i)
            {
                if (m_arrUpdatingCommand[i].cbOnComplete != null)
                {
                    m_arrUpdatingCommand[i].cbOnComplete(this, buildResult == BuildResult.Changed);
                }
            }
            // The busy flag is also cleared for an unchanged build, as long as a batch was
            // waiting, so the next queued batch can start.
            if (m_arrUpdatingCommand.Count > 0)
            {
                m_bUpdating = false;
            }
            m_arrUpdatingCommand.Clear();
            MarkHitablePolysDirty();
        }
        protected override void Update()
        {
            // The build job is stepped one Tick per frame in play mode and released once it
            // reports anything other than Incomplete.
            if (Application.isPlaying && buildJob != null)
            {
                BuildResult result = buildJob.Tick();
                if (result != BuildResult.Incomplete)
                {
                    OnBuildComplete(result);
                    buildJob = null;
                }
            }

            // Starting a batch sets m_bUpdating at once, so the checks below skip show and
            // material requests in the same frame.
            if (!m_bUpdating && m_arrUpdateCommand.Count > 0)
            {
                StartCoroutine(UpdateCommandAsync());
            }
            // Show/hide waits until no rebuild is queued or running.
            if (!m_bUpdating && m_arrUpdateCommand.Count == 0 && m_arrShowCommand.Count > 0)
            {
                // Only the newest show/hide request is applied, then the list is cleared.
                bool bShow = m_arrShowCommand[m_arrShowCommand.Count - 1].bShow;
                m_arrShowCommand.Clear();
                ShowExcutor(bShow);
            }

            if (!m_bUpdating && m_arrChangeMaterialCommand.Count > 0)
            {
                // Collects commands to drop: those whose polygon has lost its brush and those
                // whose change failed; they are discarded, not retried.
                List<FlagPolygon> arrErrCmd = new List<FlagPolygon>();
                foreach (var kv in m_arrChangeMaterialCommand)
                {
                    if (kv.Key.Brush != null)
                    {
                        // At most one change succeeds per frame; breaking right after Remove also
                        // stops the foreach from going on over the changed dictionary. Failures
                        // seen before the success are still dropped below.
                        if (PrivateChangePolygonMaterial(kv.Key, kv.Value))
                        {
                            m_arrChangeMaterialCommand.Remove(kv.Key);
                            break;
                        }
                        arrErrCmd.Add(kv.Key);
                    }
                    else
                    {
                        arrErrCmd.Add(kv.Key);
                    }
                }
                foreach (var item in arrErrCmd)
                {
                    m_arrChangeMaterialCommand.Remove(item);
                }
                MarkHitablePolysDirty();
            }
        }
        
        /// <summary>
        /// Read by YieldMaterialChanging to keep a coroutine waiting until the material queue is
        /// empty.
        /// </summary>
        public bool IsChangingMaterial()
        {
            return m_arrChangeMaterialCommand.Count > 0;
        }

        /// <summary>
        /// Merges every queued command into a single build. One command with bRebuild set makes the
        /// whole batch a full rebuild; for example, three commands flagged false, true, false give
        /// bRebuild true.
        /// </summary>
        IEnumerator UpdateCommandAsync()
        {
            m_bUpdating = true;

            bool bRebuild = false;
            for (int i = 0; i < m_arrUpdateCommand.Count; ++i)
            {
                bRebuild |= m_arrUpdateCommand[i].bRebuild;
                if (bRebuild)
                {
                    break;
                }
            }

            m_arrUpdatingCommand.Clear();
            m_arrUpdatingCommand.AddRange(m_arrUpdateCommand);
            m_arrUpdateCommand.Clear();

            // 更新
            yield return UpdateModel(bRebuild);
        }
        IEnumerator UpdateModel(bool bRebuild)
        {
            // With no active child brush left, the model is passed to DestroyObject on the
            // BrushManager found (or created) under this object's name. OnBuildComplete is then
            // called with Unchanged, so the batch callbacks still run and get false.
            Brush[] brushes = transform.GetComponentsInChildren<Brush>(false);
            if (null == brushes || brushes.Length == 0)
            {
                CsgModelFactory.Get(gameObject.name).DestroyObject(gameObject);
                OnBuildComplete(BuildResult.Unchanged);
                yield break;
            }

            // 暂定是加载的时候编译模型
            yield return BuildAsync(bRebuild, true);
        }
        /// <summary>
        /// Prepares a finished material mesh object. Any existing collider is replaced with a new
        /// one bound to this mesh, so its collision matches the current triangles.
        /// </summary>
        protected virtual void ApplyModelAttributes(GameObject newGameObject,Mesh mesh)
        {
            newGameObject.layer = LayerMask.NameToLayer("BSP");

            MeshCollider meshCollider = newGameObject.GetComponent<MeshCollider>();
            if (meshCollider != null)
            {
                UnityEngine.GameObject.DestroyImmediate(meshCollider);
                meshCollider = null;
            }
            meshCollider = newGameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = mesh;
          
            // 材质半透明时禁用碰撞
            MeshRenderer render = newGameObject.GetComponent<MeshRenderer>();
            // A renderer whose material name marks it as temporary keeps its new collider
            // disabled; every other renderer gets an enabled collider.
            if (render != null && FlagPolygon.IsTemporaryMaterial(render.material))
            {
                meshCollider.enabled = false;
            }
            else
            {
                meshCollider.enabled = true;
            }

            EnableShadow(false);
        }
        public override void OnFinalizeVisualMesh(GameObject newGameObject, Mesh mesh)
        {
            base.OnFinalizeVisualMesh(newGameObject, mesh);
            ApplyModelAttributes(newGameObject, mesh);
        }

        public bool IsNew()
        {
            return m_bFirstBuild;
        }

        #region 外部方法(Brush指令)

        /// <summary>
        /// Queues a rebuild request for the next idle frame. Several calls made before that frame
        /// become one build, and each callback runs when that build completes.
        /// </summary>
        public void MarkDirty(bool bRebuild, OnBspBuildComplete callback = null)
        {
            BspModelCommand cmd;
            cmd = new BspModelCommand();
            cmd.bRebuild = bRebuild;
            cmd.cbOnComplete = callback;
            m_arrUpdateCommand.Add(cmd);
        }
        /// <summary>
        /// Queues the request; Update applies the newest one once the model is idle. A show
        /// request for an inactive model, which gets no Update, is applied at once.
        /// </summary>
        public void Show(bool bShow)
        {
            // An inactive object gets no Update, so a show request is applied at once.
            if (bShow && !gameObject.activeSelf)
            {
                m_arrShowCommand.Clear();
                ShowExcutor(true);
                return;
            }
            m_arrShowCommand.Add(new ShowHideCommand { bShow = bShow });
        }
        /// <summary>
        /// Calls SetActive only when the state actually differs.
        /// </summary>
        void ShowExcutor(bool bShow)
        {
            if (bShow)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }
        }
        public void MarkNew()
        {
            m_bFirstBuild = true;
        }
        /// <summary>
        /// Builds a thick-surface brush from data as a child of this model at local origin, and
        /// returns its game object. It returns null, leaving outPolys empty, when generation yields
        /// no polygon. outPolys holds the same polygon objects handed to the brush, so the material
        /// set below shows through it too.
        /// </summary>
        public GameObject CreateThickSurfaceBrush<T>(BrushData data, out List<Sellelia.SabreCSG.Polygon> outPolys) where T : PrimitiveBrush
        {
            outPolys = new List<Sellelia.SabreCSG.Polygon>();
            List<Sellelia.SabreCSG.Polygon> polys = BrushFactory.GenerateThickSurface(
                data.m_FacePoints,
                data.m_fThickness,
                data.m_vBase,
                data.m_vV, data.m_bUseUV, data.m_bSetSideUV,
                data.m_uvQua, data.m_uvScale,
                CGMath.Vector2ToVector3(data.m_v2Normals, 0), data.m_UVBasePointDistance);
            if (polys.Count < 1)
            {
                return null;
            }
            outPolys.AddRange(polys);

            for (int i = 0; i < polys.Count; ++i)
            {
                // An empty data material falls back to the model's default material.
                polys[i].Material = !data.m_Material.IsEmpty()? data.m_Material.material : GetDefaultMaterial();
            }

            // create
            GameObject brushGameObject;
            if (!string.IsNullOrEmpty(data.name))
            {
                brushGameObject = new GameObject(data.name);
            }
            else
            {
                // An empty data name falls back to "Brush".
                brushGameObject = new GameObject("Brush");
            }
            brushGameObject.transform.parent = transform;
            brushGameObject.transform.localPosition = Vector3.zero;

            // add primitive brush
            T primitiveBrush = brushGameObject.AddComponent<T>();
            primitiveBrush.BrushType = PrimitiveBrushType.ThickSurface;
            primitiveBrush.SetThickFace(data.m_FacePoints, data.m_fThickness);

            primitiveBrush.SetPolygons(polys.ToArray());
            primitiveBrush.Mode = data.m_eCsgMode;
            return brushGameObject;
        }

        #endregion

        #region 多边形材质方法

        /// <summary>
        /// Only queues the change; Update performs it through PrivateChangePolygonMaterial once the
        /// model is idle. Polygons without a brush are ignored.
        /// </summary>
        public void ChangePolygonMaterial(FlagPolygon flagPolygon, Material destinationMaterial)
        {
            if (flagPolygon == null || flagPolygon.Brush == null)
                return;
         
            m_arrChangeMaterialCommand[flagPolygon] = destinationMaterial;
        }
        /// <summary>
        /// True when any valid, built entry in the visual polygon index points at this mesh.
        /// </summary>
        internal bool IsBuiltMesh(Mesh mesh)
        {
            for (int i = 0; i < BuildContext.VisualPolygonIndex.Length; i++)
            {
                PolygonEntry entry = BuildContext.VisualPolygonIndex[i];
                if (PolygonEntry.IsValidAndBuilt(entry))
                {
                    if (entry.BuiltMesh == mesh)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Moves one polygon to the mesh of its new material without rebuilding the model. It
        /// returns false, leaving only the master polygon's material changed, when the polygon has
        /// no valid built entry. Update drops the command in that case.
        /// </summary>
        bool PrivateChangePolygonMaterial(FlagPolygon flagPolygon, Material destinationMaterial)
        {
            Sellelia.SabreCSG.Polygon srcPolygon = flagPolygon.Polygon;
            Brush brush = flagPolygon.Brush;
            Material sourceMaterial = srcPolygon.Material;

            // assign the material to the master polygon
            srcPolygon.Material = destinationMaterial;

            // get the polygon entry keyed by the unique index of the source polygon
            PolygonEntry sourceEntry = GetVisualPolygonEntry(srcPolygon.UniqueIndex);
            if (false == PolygonEntry.IsValidAndBuilt(sourceEntry))
            {
                return false;
            }

            // assign the material to the polygon entry
            Mesh sourceMesh = sourceEntry.BuiltMesh;
            // Positions and Triangles of the entry are per polygon; their lengths give how many
            // vertices and indices to move.
            int sourceVertexCount = sourceEntry.Positions.Length;
            int sourceTriangleCount = sourceEntry.Triangles.Length;

            // get the mesh of the destination material passing the vertex size of the source polygon
            GameObject go = null;
            // The mesh is chosen so that it still has room for this polygon's vertices; go
            // receives the object that renders it.
            Mesh meshForMaterial = GetMeshForMaterial(destinationMaterial, out go, sourceVertexCount);

            // determine if the destination mesh is different to the current mesh
            if (meshForMaterial != sourceMesh)
            {
                // get a reference to the destination triangle array
                int[] tris = meshForMaterial.GetTrianglesSafe();

                // get references to all the arrays of the source mesh (we need to modify them so this actually pulls out the mesh arrays)
                int[] sourceTriangles = sourceMesh.triangles;
                Vector3[] sourceVertices = sourceMesh.vertices;
                Vector2[] sourceUVs = sourceMesh.uv;
                Vector2[] sourceUV2 = sourceMesh.uv2;
                Color[] sourceVertexColours = sourceMesh.colors;
                Vector3[] sourceNormals = sourceMesh.normals;
                Vector4[] sourceTangents = sourceMesh.tangents;

                // get references to the destination mesh arrays
                Vector3[] destinationVertices = meshForMaterial.vertices;
                Vector2[] destinationUVs = meshForMaterial.uv;
                Vector2[] destinationUV2 = meshForMaterial.uv2;
                Color[] destinationVertexColours = meshForMaterial.colors;
                Vector3[] destinationNormals = meshForMaterial.normals;
                Vector4[] destinationTangents = meshForMaterial.tangents;

                int destinationVertexCount = destinationVertices.Length;
                // Trace: destination has 10 vertices and 12 indices, and the source polygon has 4
                // vertices and 6 indices. The arrays grow to 14 and 18, and source indices
                // 0,1,2,0,2,3 become 10,11,12,10,12,13.
                int destinationTriangleCount = tris.Length;

                // resize the destination arrays to accompany an additional vertex count
                Array.Resize(ref destinationVertices, destinationVertexCount + sourceVertexCount);
                Array.Resize(ref destinationUVs, destinationVertexCount + sourceVertexCount);
                Array.Resize(ref destinationUV2, destinationVertexCount + sourceVertexCount);
                Array.Resize(ref destinationVertexColours, destinationVertexCount + sourceVertexCount);
                Array.Resize(ref destinationNormals, destinationVertexCount + sourceVertexCount);
                Array.Resize(ref destinationTangents, destinationVertexCount + sourceVertexCount);

                // cycle through all vertices of the source polygon
                for (int i = 0; i < sourceEntry.Positions.Length; i++)
                {
                    // copy the position, UV and normal to the destination mesh
                    destinationVertices[destinationVertexCount + i] = sourceVertices[sourceEntry.BuiltVertexOffset + i];
                    destinationUVs[destinationVertexCount + i] = sourceUVs[sourceEntry.BuiltVertexOffset + i];
                    destinationNormals[destinationVertexCount + i] = sourceNormals[sourceEntry.BuiltVertexOffset + i];
                }

                // Optional channels are copied only when the source mesh has them; otherwise the
                // resized destination slots keep default values.
                if (sourceUV2.Length > 0)
                {
                    // copy the alternate UV as well
                    for (int i = 0; i < sourceEntry.Positions.Length; i++)
                    {
                        destinationUV2[destinationVertexCount + i] = sourceUV2[sourceEntry.BuiltVertexOffset + i];
                    }
                }

                if (sourceTangents.Length > 0)
                {
                    // copy the tangents as well
                    for (int i = 0; i < sourceEntry.Positions.Length; i++)
                    {
                        destinationTangents[destinationVertexCount + i] = sourceTangents[sourceEntry.BuiltVertexOffset + i];
                    }
                }

                if (sourceVertexColours.Length > 0)
                {
                    // copy the vertex colours as well
                    for (int i = 0; i < sourceEntry.Positions.Length; i++)
                    {
                        destinationVertexColours[destinationVertexCount + i] = sourceVertexColours[sourceEntry.BuiltVertexOffset + i];
                    }
                }


                // change the size of the destination triangle array and copy the triangle winding of the source mesh
                Array.Resize(ref tris, destinationTriangleCount + sourceTriangleCount);


                for (int i = 0; i < sourceEntry.Triangles.Length; i++)
                {
                    // Entry triangle indices are relative to the polygon, so the destination
                    // vertex count is added to point at the copied vertices.
                    tris[destinationTriangleCount + i] = sourceEntry.Triangles[i] + destinationVertexCount;
                }

                // generate degenerate triangles on the source mesh. This is to mask the source triangle and avoid rebuilding the source mesh
                for (int i = 0; i < sourceEntry.Triangles.Length; i++)
                {
                    // All three indices of each old triangle become 0, giving zero-area triangles
                    // that render nothing. The source mesh keeps its size and vertex layout.
                    sourceTriangles[sourceEntry.BuiltTriangleOffset + i] = 0;
                }

                // assign the temp arrays to the mesh
                meshForMaterial.vertices = destinationVertices;
                meshForMaterial.uv = destinationUVs;
                meshForMaterial.uv2 = destinationUV2;
                meshForMaterial.colors = destinationVertexColours;
                meshForMaterial.normals = destinationNormals;
                meshForMaterial.tangents = destinationTangents;
                meshForMaterial.triangles = tris;

                // reassign the triangles of the source mesh.
                sourceMesh.triangles = sourceTriangles;

                // update the source polygon entry to accompany the new material mesh
                sourceEntry.Material = destinationMaterial;
                sourceEntry.BuiltMesh = meshForMaterial;
                sourceEntry.BuiltTriangleOffset = destinationTriangleCount;
                sourceEntry.BuiltVertexOffset = destinationVertexCount;
               
            }

            else
            {
                // we're assigning the same material to the polygon as it already is so just update the polygon entry
                sourceEntry.Material = destinationMaterial;
            }

            // Polygons are recached first; both the cached built polygons and the model's built
            // polygons with the same UniqueIndex then get the new material.
            brush.RecachePolygons(false);

            for (int i = 0; i < brush.BrushCache.BuiltVisualPolygons.Count; i++)
            {
                if (brush.BrushCache.BuiltVisualPolygons[i].UniqueIndex == srcPolygon.UniqueIndex)
                {
                    brush.BrushCache.BuiltVisualPolygons[i].Material = destinationMaterial;
                }
            }

            foreach (Sellelia.SabreCSG.Polygon builtPoly in BuiltPolygonsByIndex(srcPolygon.UniqueIndex))
            {
                builtPoly.Material = destinationMaterial;
            }

            // The destination object gets the same layer and collider treatment as a freshly built
            // mesh.
            ApplyModelAttributes(go, meshForMaterial);

            // retriger has dirty to force it to re-evaluate all triangles
            List<MaterialMeshDictionary.MeshObjectMapping> arrMap = materialMeshDictionary[sourceMaterial];
            for (int i = 0; i < arrMap.Count; ++i)
            {
                if (arrMap[i].GameObject != null)
                {
                    arrMap[i].GameObject.SetActive(false);
                    arrMap[i].GameObject.SetActive(true);
                }
            }
            return true;
        }
        /// <summary>
        /// Reuses the newest mesh for the material when it has room. Example: 100 vertices plus 24
        /// needed must give a sum strictly below MESH_VERTEX_LIMIT. Otherwise a new mesh and object
        /// are created and registered under the material.
        /// </summary>
        Mesh GetMeshForMaterial(Material sourceMaterial, out GameObject gameObject, int fitVertices=0)
        {
            // check if the material mesh dictionary has an entry for this material and if so if the last mesh has enough space 
            if (materialMeshDictionary.Contains(sourceMaterial))
            {
                List<MaterialMeshDictionary.MeshObjectMapping> arrMap = materialMeshDictionary[sourceMaterial];
                Mesh lastMesh = arrMap[arrMap.Count - 1].Mesh;
                if (lastMesh.vertices.Length + fitVertices < MESH_VERTEX_LIMIT)
                {
                    gameObject = arrMap[arrMap.Count - 1].GameObject;
                    return lastMesh;
                }
                // the mesh has reached the limit, it'll fall through to the bottom and create a new one
            }

            Mesh mesh = new Mesh();
            Material actualMaterial = sourceMaterial;
            gameObject = CSGFactory.CreateMaterialMesh(transform, actualMaterial, mesh);
            materialMeshDictionary.Add(sourceMaterial, mesh, gameObject);
            return mesh;
        }
        /// <summary>
        /// Sets shadow casting and reflection-probe usage to Off on every child MeshRenderer; the
        /// bEnable argument does not change this.
        /// </summary>
        void EnableShadow(bool bEnable)
        {
            MeshRenderer[] renders = GetComponentsInChildren<MeshRenderer>();
            if (renders != null)
            {
                for (int i = 0; i < renders.Length; ++i)
                {
                    renders[i].shadowCastingMode = ShadowCastingMode.Off;
                    renders[i].reflectionProbeUsage = ReflectionProbeUsage.Off;
                }
            }
        }
        void DisableCollider(Material mat)
        {
            // Any exception from the lookup or the loop is swallowed, and the method returns with
            // the colliders handled so far.
            try
            {
                List<MaterialMeshDictionary.MeshObjectMapping> arrMap = materialMeshDictionary[mat];
                for (int i=0;i < arrMap.Count; ++i)
                {
                    if (arrMap[i] != null)
                    {
                        MeshCollider mapping = arrMap[i].GameObject.GetComponent<MeshCollider>();
                        if (mapping != null)
                        {
                            mapping.enabled = false;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion
        #region 多边形其他方法
        /// <summary>
        /// Rebuilds the list from every EmBrush under this model while the dirty flag is set, but
        /// does not clear the flag. It returns the cached list object itself, so callers see it
        /// change on later refreshes.
        /// </summary>
        public List<FlagPolygon> GetHitableFlagPolys()
        {
            if (m_bUpdateHitablePolygon)
            {
                m_hitableFlagPolys.Clear();
                EmBrush[] emBrushes = gameObject.GetComponentsInChildren<EmBrush>();
                foreach (var item in emBrushes)
                {
                    if (item != null)
                    {
                        List<FlagPolygon> arr = item.GetHitablePolygons();
                        if (arr.Count > 0)
                        {
                            m_hitableFlagPolys.AddRange(arr);
                        }
                    }
                }
            }
            return m_hitableFlagPolys;
        }
        /// <summary>
        /// Expands the cached flag polygons into the built polygons sharing each UniqueIndex, then
        /// clears the dirty flag. It reads m_hitableFlagPolys without refreshing it, so
        /// GetHitableFlagPolys must be called first after the caches are dirtied. Otherwise this
        /// list is built from a stale flag list and stays stale.
        /// </summary>
        public List<Sellelia.SabreCSG.Polygon> GetHitablePolys()
        {
            if (m_bUpdateHitablePolygon)
            {
                m_hitablePolys.Clear();
                for (int i = 0; i < m_hitableFlagPolys.Count; ++i)
                {
                    List<Sellelia.SabreCSG.Polygon> polys = GetBuiltPolygons(m_hitableFlagPolys[i].Polygon.UniqueIndex);
                    m_hitablePolys.AddRange(polys);
                }
                m_bUpdateHitablePolygon = false;
            }
            return m_hitablePolys;
        }

        public void MarkHitablePolysDirty()
        {
            m_bUpdateHitablePolygon = true;
        }

        #endregion
    }

    /// <summary>
    /// Coroutine yield that waits while the model still has queued material changes.
    /// </summary>
    public class YieldMaterialChanging : CustomYieldInstruction
    {
        BrushModel m_Model;
        public YieldMaterialChanging(BrushModel model)
        {
            m_Model = model;
        }
        public override bool keepWaiting
        {
            get
            {
                // A destroyed or missing model ends the wait instead of blocking the coroutine
                // forever.
                if (null == m_Model)
                {
                    return false;
                }
                return m_Model.IsChangingMaterial();
            }
        }
    }
}
