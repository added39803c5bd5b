/*
 * Builds the scene description for an HRAY render, a VRAY render or a VRAY export, using data read
 * from the Unity scene and the house model. Each constructor starts one coroutine on the
 * SystemManager singleton. That coroutine fills m_SceneInfo or m_VraySceneInfo with the camera,
 * render settings, lights and two mesh lists. Its last step sets m_isFinished. The VRAY paths also
 * record per-object mesh counts in the caller's Object3DInfo list. Those counts are turned into
 * mesh offsets, and the offsets go into each light's and the sun's exclude list.
 */
using System;
using System.Collections.Generic;
using PritaDex.Exporter;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.Game.HouseManager;


namespace MinoLix.Exporter
{

    /// <summary>
    /// Work is spread over Unity frames by coroutines. Results are read from the public fields,
    /// which are complete only once m_isFinished has been set at the end of a coroutine.
    /// </summary>
    class SceneCollectorData : AsyncBase
    {
        /// <summary>
        /// Scene filled only by the HRAY path (EnumStaticMeshes). The VRAY and export paths leave
        /// it default-constructed.
        /// </summary>
        public CppScene m_SceneInfo = new CppScene();
        /// <summary>
        /// Scene filled by both VRAY paths: the render path and the export path.
        /// </summary>
        public CppVrayScene m_VraySceneInfo = new CppVrayScene();

        /// <summary>
        /// Stays null unless a collection reaches the tile-material step. Each run that reaches it
        /// replaces both this list and m_tempTextures with new lists, so they hold only the
        /// materials from the combined tile objects of the latest run.
        /// </summary>
        public List<CppMaterial> m_tempMats;
        /// <summary>
        /// Each entry pairs texture data with a file record initialised from the dictionary key
        /// that PACKINFO.EnumMaterials produced.
        /// </summary>
        public List<TGAFILE> m_tempTextures;
        /// <summary>
        /// Gets one CppMesh for every GameObject gathered in Meshes1 (table holes, brush meshes,
        /// ceilings, tiles). It keeps growing if one instance runs more than one collection.
        /// </summary>
        public List<CppMesh> m_clearMeshInfos = new List<CppMesh>();
        /// <summary>
        /// Holds the same CppMesh objects as m_clearMeshInfos, added in the same order.
        /// </summary>
        public List<CppMesh> m_meshInfoList = new List<CppMesh>();

        /// <summary>
        /// Picks the coroutine from the scene type. A type other than HRAY or VRAY starts nothing,
        /// so no scene is filled and m_isFinished is never set by this class.
        /// </summary>
        public SceneCollectorData(List<SceneCollector.Object3DInfo> obj3Ds, ESceneType eSceneType, RenderTask task)
        {
            switch (eSceneType)
            {
                case ESceneType.HRAY:
                    // Both branches need the SystemManager component to be alive, because that
                    // component runs the coroutine.
                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(EnumStaticMeshes(obj3Ds, task));
                    break;
                case ESceneType.VRAY:
                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(EnumVrayStaticMeshes(obj3Ds, task));
                    break;
            }
        }

        //the export data
        public SceneCollectorData(List<SceneCollector.Object3DInfo> obj3Ds, List<Room> exportRooms, List<string> IncludeObj3DGUIDList, bool isExportLight)
        {
            // The export constructor always builds a VRAY scene and takes no camera or RenderTask.
            // The coroutine it starts has no yield return, so the whole body runs on its first
            // step.
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(EnumVrayStaticMeshesForExport(obj3Ds, exportRooms, IncludeObj3DGUIDList, isExportLight));
        }

        /// <summary>
        /// HRAY collection steps, in order: camera, post-process and light settings; then sky and
        /// visible-object meshes into huaJiaoMeshs; then the scene lights; then house geometry into
        /// Meshes1, whose meshes are also converted to CppMesh. The obj3Ds argument is not read
        /// here.
        /// </summary>
        System.Collections.IEnumerator EnumStaticMeshes(List<SceneCollector.Object3DInfo> obj3Ds, RenderTask task)
        {
            //step0. init camera information
            UnityEngine.Vector3 cameraPosition = task.Camera.Position;
            ECameraType cameraType = task.Camera.Type;
            int MaxIteration = task.Hray.MaxItration;
            int Level = task.Level;

            int bounceCount = task.Hray.IndirectLightingBounces;
            bool isCube360 = (cameraType == ECameraType.TopView);
            bool isOverLook = cameraType == ECameraType.OverLook;
            //initial camera
            CppCameraInfo cameraInfo = new CppCameraInfo();
            // With no usable Unity camera the coroutine ends here, before any lights or meshes are
            // set. The m_isFinished assignment at the end is also skipped.
            if (!InitCamerainfo(ref cameraInfo, isCube360, cameraPosition))
                yield break;
            m_SceneInfo.SetCameraInfo(cameraInfo);


            CppPostProcessSetting ppSetting = new CppPostProcessSetting();
            m_SceneInfo.SetPostProcessSetting(ppSetting);
            //initial render setting
            CppLightSULSetting lightSetting = new CppLightSULSetting();
            lightSetting.SetMaxIterationCount(MaxIteration);
            // The native setting takes a byte, so the flag is passed as 1 for the TopView camera
            // type and 0 otherwise.
            lightSetting.SetIsCube360((byte)((isCube360) ? 1 : 0));
            lightSetting.SetSkyLightBoost(1.0f);
            // Reads back the value just set, so the cube-360 iteration limit is copied from the
            // task only for TopView cameras.
            if (lightSetting.GetIsCube360() > 0)
            {
                lightSetting.SetCube360MaxIteration(MaxIteration);
            }
            lightSetting.SetUseHDR(0);
            lightSetting.SetNumIndirectLightingBounces(bounceCount);
            m_SceneInfo.SetLightSULSetting(lightSetting);

            List<UnityEngine.GameObject> Meshes = new List<UnityEngine.GameObject>();
            List<UnityEngine.GameObject> Meshes1 = new List<UnityEngine.GameObject>();
            List<UnityEngine.GameObject> huaJiaoMeshs = new List<UnityEngine.GameObject>();



            // In this path the sky meshes go into huaJiaoMeshs before any object meshes, and only
            // when the camera is not OverLook.
            if (!isOverLook)
            {
                UnityEngine.GameObject lists = MinoLix.Main.LevelManager.Instance().GetSkyObject();
                if (lists != null)
                {
                    UnityEngine.MeshFilter[] allChildNode = lists.GetComponentsInChildren<UnityEngine.MeshFilter>();
                    for (int i = 0; i < allChildNode.Length; i++)
                    {
                        huaJiaoMeshs.Add(allChildNode[i].gameObject);
                    }
                }

            }
            // A TopView (cube-360) capture filters visibility from the task's camera position.
            // Every other type uses the live main camera's world position. InitCamerainfo has
            // already returned false in this frame if no camera could be found.
            UnityEngine.Vector3 wPos = isCube360 ? cameraPosition : GetMainCamera().transform.position;
            // Levels 0 and 1 both count as the lowest floor for the visibility filter.
            bool minFloor = Level <= 1;
            MinoLix.Game.CameraVisibleObjFilter.CameraVisibleObjFilter obj3DFilter = new MinoLix.Game.CameraVisibleObjFilter.CameraVisibleObjFilter(wPos, minFloor, !isOverLook);
            // The coroutine yields an AsyncSceneCollector that wraps the filter. Visible objects,
            // rooms and lights are read from the filter only after the coroutine resumes.
            yield return new AsyncSceneCollector(obj3DFilter);

            List<Object3D> obj3Dlist = obj3DFilter.GetVisibleObjs();
            List<Room> rooms = obj3DFilter.GetRooms();
            List<EmLight> lights = obj3DFilter.GetLights();
            //point lights
            EnumPointLights(ref m_SceneInfo, lights);
            //spot lights
            EnumSpotLights(ref m_SceneInfo, lights);
            //area lights
            EnumAreaLights(ref m_SceneInfo, lights);
            //sun
            InitDirecionalLight(ref m_SceneInfo);

            // Meshes of each visible object are appended to huaJiaoMeshs in object order. The
            // "_part" name list is reset for every object, so the same prefix is matched only
            // within one object.
            for (int i = 0; i < obj3Dlist.Count; i++)
            {

                Object3D obj3D = obj3Dlist[i];


                UnityEngine.MeshFilter[] MeshFilters = obj3D.GetRoot().GetComponentsInChildren<UnityEngine.MeshFilter>();

                List<string> name = new List<string>();
                for (int j = 0; j < MeshFilters.Length; j++)
                {
                    UnityEngine.MeshFilter filter = MeshFilters[j];
                    // Only the first mesh for each prefix before the first "_part" is kept. For
                    // example "sofa_part1", "sofa_part2" and "leg" give "sofa_part1" and "leg".
                    // Names without "_part" are always kept, duplicates included.
                    if (filter.name.Contains("_part"))
                    {
                        int j_index = filter.name.IndexOf("_part");
                        string find = filter.name.Substring(0, j_index);
                        if (name.Contains(find))
                            continue;
                        name.Add(find);

                    }
                    huaJiaoMeshs.Add(filter.gameObject);
                }

            }




            // Every group's table-hole object that is not null is added to Meshes1, whatever the
            // camera type.
            List<Group> House_Groups = House.Instance().GetAllGroup();

            List<UnityEngine.GameObject> TableHoleObj = new List<UnityEngine.GameObject>();

            foreach (var m_Group in House_Groups)
            {
                if (null != m_Group.TableHoleObj)
                {
                    TableHoleObj.Add(m_Group.TableHoleObj);
                }
            }
            Meshes1.AddRange(TableHoleObj);


            List<UnityEngine.GameObject> houseBrushMesh = null;

            // The house brush set depends on the camera: OverLook uses its own collection, and
            // every other type uses the Roam collection.
            if (isOverLook)
                houseBrushMesh = House.Instance().GetBrushMeshes(HouseBspCollectionEnum.OverLook);
            else
                houseBrushMesh = House.Instance().GetBrushMeshes(HouseBspCollectionEnum.Roam);

            Meshes1.AddRange(houseBrushMesh);
            // Drop ceilings are added only when the camera is not OverLook.
            if (!isOverLook)
            {
                #region 添加天花板
                Meshes1.AddRange(DropCeilings.CeilingManager.Instance().GetMeshObject());
                #endregion
            }
            #region 添加拼接的物体
            // The combined tile GameObjects come from the rooms the visibility filter returned.
            // The same objects go into Meshes1 and are also scanned for gap materials below.
            List<UnityEngine.GameObject> meshObjectTiles = House.Instance().GetCurrentFloor().CombinGameObjMgr.GetCombineGameObj(obj3DFilter.GetExportableVisibelMeshesTile(rooms));
            Meshes1.AddRange(meshObjectTiles);


            if (null != meshObjectTiles)
            {
                m_tempMats = new List<CppMaterial>();
                m_tempTextures = new List<TGAFILE>();

                for (var i = 0; i < meshObjectTiles.Count; i++)
                {
                    UnityEngine.MeshFilter meshFilter = meshObjectTiles[i].GetComponent<UnityEngine.MeshFilter>();

                    List<HSMaterial> materials = new List<HSMaterial>();
                    Dictionary<string, TGADATA> textures = new Dictionary<string, TGADATA>();
                    // Only objects whose name, up to the first '-', is exactly "GapMaterial" get
                    // materials and textures enumerated. For example "GapMaterial-3" qualifies and
                    // "Floor-3" adds nothing.
                    if (meshFilter.gameObject.name.Split('-')[0] == "GapMaterial")
                    {
                        List<UnityEngine.MeshFilter> meshfilters = new List<UnityEngine.MeshFilter>();
                        meshfilters.Add(meshFilter);
                        PACKINFO.EnumMaterials(meshfilters, ref materials, ref textures);
                    }

                    for (int j = 0; j < materials.Count; j++)
                    {
                        HSMaterial item = materials[j];
                        // The material name stored in the native material info is set from the
                        // HSMaterial's own name before the info is collected.
                        item.m_MatInfo.SetMaterialName(item.m_strName);
                        m_tempMats.Add(item.m_MatInfo);
                    }
                    // Each texture keyed by its string becomes one TGAFILE, with the data from the
                    // value and the file record built from the key.
                    foreach (var Item in textures)
                    {
                        TGAFILE inst;
                        inst = new TGAFILE();
                        inst.data = Item.Value;
                        inst.file.InitFromString(Item.Key);
                        m_tempTextures.Add(inst);
                    }
                }
            }
            #endregion


            // Each GameObject in Meshes1 gets its own CppMesh, filled by InitFromMesh. Index i in
            // the array matches index i in Meshes1.
            CppMesh[] array_meshInfo = null;
            if (Meshes1.Count > 0)
            {
                array_meshInfo = new CppMesh[Meshes1.Count];
                for (int i = 0; i < Meshes1.Count; i++)
                {
                    array_meshInfo[i] = new CppMesh();
                    CppMesh.InitFromMesh(Meshes1[i], ref array_meshInfo[i]);
                    m_clearMeshInfos.Add(array_meshInfo[i]);
                }
            }

            m_meshInfoList.AddRange(array_meshInfo);
            Meshes.AddRange(Meshes1);

            // The first array holds sky and visible-object meshes. The second holds the house
            // geometry that was also converted to CppMesh above.
            m_SceneInfo.InitMeshes(huaJiaoMeshs.ToArray(), Meshes.ToArray());
            //reset state
            m_isFinished = true;

        }

        /// <summary>
        /// VRAY version of the HRAY collection. It adds stereo-360 and VRAY settings. It rebuilds
        /// obj3Ds with each visible object's name and mesh count, then uses those counts to turn
        /// the names in light exclude lists into mesh offsets. Lights must be visible to be
        /// included.
        /// </summary>
        System.Collections.IEnumerator EnumVrayStaticMeshes(List<SceneCollector.Object3DInfo> obj3Ds, RenderTask task)
        {
            //step0. init camera information
            UnityEngine.Vector3 cameraPosition = task.Camera.Position;
            ECameraType cameraType = task.Camera.Type;
            int Level = task.Level;

            bool isCube360 = (cameraType == ECameraType.TopView);
            bool isOverLook = cameraType == ECameraType.OverLook;
            //initial camera
            CppCameraInfo cameraInfo = new CppCameraInfo();
            if (!InitCamerainfo(ref cameraInfo, isCube360, cameraPosition))
                yield break;

            // Stereo output is switched on only for TopView cameras; otherwise it stays at the
            // camera info's default.
            if (isCube360)
                cameraInfo.SetStereo360(1);

            m_VraySceneInfo.SetCameraInfo(cameraInfo);


            // Every VRAY setting is copied from the VrayRenderSetting singleton at this moment.
            // Later changes to the singleton do not reach this scene.
            CppVrayRenderingSetting vraySetting = InitVrayRenderSetting();

            m_VraySceneInfo.SetVrayRendingSetting(vraySetting);

            List<UnityEngine.GameObject> Meshes = new List<UnityEngine.GameObject>();
            List<UnityEngine.GameObject> Meshes1 = new List<UnityEngine.GameObject>();
            List<UnityEngine.GameObject> huaJiaoMeshs = new List<UnityEngine.GameObject>();



            // The caller's list is emptied and refilled below, so after the filter has resumed it
            // holds only this run's visible objects.
            obj3Ds.Clear();

            UnityEngine.Vector3 wPos = isCube360 ? cameraPosition : GetMainCamera().transform.position;
            bool minFloor = Level <= 1;
            MinoLix.Game.CameraVisibleObjFilter.CameraVisibleObjFilter obj3DFilter = new MinoLix.Game.CameraVisibleObjFilter.CameraVisibleObjFilter(wPos, minFloor, !isOverLook);

            yield return new AsyncSceneCollector(obj3DFilter);

            List<Object3D> obj3Dlist = obj3DFilter.GetVisibleObjs();
            for (int i = 0; i < obj3Dlist.Count; i++)
            {
                // The count is taken before this object's meshes are added, so the difference
                // below is the number kept after "_part" de-duplication.
                int addedBefore = huaJiaoMeshs.Count;

                Object3D obj3D = obj3Dlist[i];


                UnityEngine.MeshFilter[] MeshFilters = obj3D.GetRoot().GetComponentsInChildren<UnityEngine.MeshFilter>();

                List<string> name = new List<string>();
                for (int j = 0; j < MeshFilters.Length; j++)
                {
                    UnityEngine.MeshFilter filter = MeshFilters[j];
                    if (filter.name.Contains("_part"))
                    {
                        int j_index = filter.name.IndexOf("_part");
                        string find = filter.name.Substring(0, j_index);
                        if (name.Contains(find))
                            continue;
                        name.Add(find);

                    }
                    huaJiaoMeshs.Add(filter.gameObject);
                }

                // Entries are added in the same order as the meshes in huaJiaoMeshs. Because of
                // this, the sum of the counts of earlier entries is the position of this object's
                // first mesh.
                SceneCollector.Object3DInfo obj3DInfo = new SceneCollector.Object3DInfo();
                obj3DInfo.Object3DName = obj3D.GetName();
                // The number of meshes actually added above is stored here, without the "_part"
                // duplicates that were skipped. The offsets use this count.
                obj3DInfo.Object3DMeshCount = huaJiaoMeshs.Count - addedBefore;
                obj3Ds.Add(obj3DInfo);

            }

            // The exclude lists are resolved against the filled obj3Ds before the lights are
            // passed to the scene.
            List<Room> rooms = obj3DFilter.GetRooms();
            List<EmLight> lights = obj3DFilter.GetLights();


            //handle light exclude
            HandleLightExculdeIndex(lights, obj3Ds);

            //handle direcionalLight exclude
            HandleDirecionalLightExculdeIndex(obj3Ds);


            //point lights
            EnumVrayPointLights(ref m_VraySceneInfo, lights, true);
            //spot lights
            EnumVraySpotLights(ref m_VraySceneInfo, lights, true);
            //area lights
            EnumVrayAreaLights(ref m_VraySceneInfo, lights, true);
            //sun
            InitVrayDirecionalLight(ref m_VraySceneInfo);

            // Sky meshes are appended only after every object's meshes. This keeps the object mesh
            // offsets, which start at zero in huaJiaoMeshs, in line with the exclude indexes
            // already computed.
            if (!isOverLook)
            {
                UnityEngine.GameObject lists = MinoLix.Main.LevelManager.Instance().GetSkyObject();
                if (lists != null)
                {
                    UnityEngine.MeshFilter[] allChildNode = lists.GetComponentsInChildren<UnityEngine.MeshFilter>();
                    for (int i = 0; i < allChildNode.Length; i++)
                    {
                        huaJiaoMeshs.Add(allChildNode[i].gameObject);
                    }
                }

            }

            List<Group> House_Groups = House.Instance().GetAllGroup();

            List<UnityEngine.GameObject> TableHoleObj = new List<UnityEngine.GameObject>();

            foreach (var m_Group in House_Groups)
            {
                if (null != m_Group.TableHoleObj)
                {
                    TableHoleObj.Add(m_Group.TableHoleObj);
                }
            }
            Meshes1.AddRange(TableHoleObj);

            List<UnityEngine.GameObject> houseBrushMesh = null;
            // Writes the OverLook flag and then the brush mesh count to the warning log.
            UnityEngine.Debug.LogWarning(isOverLook.ToString());
            if (isOverLook)
                houseBrushMesh = House.Instance().GetBrushMeshes(HouseBspCollectionEnum.OverLook);
            else
                houseBrushMesh = House.Instance().GetBrushMeshes(HouseBspCollectionEnum.Roam);

            UnityEngine.Debug.LogWarning("house bsp model count : " + houseBrushMesh.Count);

            Meshes1.AddRange(houseBrushMesh);
            if (!isOverLook)
            {
                #region 添加天花板
                Meshes1.AddRange(DropCeilings.CeilingManager.Instance().GetMeshObject());
                #endregion
            }
            #region 添加拼接的物体
            // Same tile step as the HRAY path: the visible rooms' combined tiles go into Meshes1,
            // and those named "GapMaterial" also give up their materials and textures.
            List<UnityEngine.GameObject> meshObjectTiles = House.Instance().GetCurrentFloor().CombinGameObjMgr.GetCombineGameObj(obj3DFilter.GetExportableVisibelMeshesTile(rooms));
            Meshes1.AddRange(meshObjectTiles);


            if (null != meshObjectTiles)
            {
                m_tempMats = new List<CppMaterial>();
                m_tempTextures = new List<TGAFILE>();

                for (var i = 0; i < meshObjectTiles.Count; i++)
                {
                    UnityEngine.MeshFilter meshFilter = meshObjectTiles[i].GetComponent<UnityEngine.MeshFilter>();

                    List<HSMaterial> materials = new List<HSMaterial>();
                    Dictionary<string, TGADATA> textures = new Dictionary<string, TGADATA>();
                    if (meshFilter.gameObject.name.Split('-')[0] == "GapMaterial")
                    {
                        List<UnityEngine.MeshFilter> meshfilters = new List<UnityEngine.MeshFilter>();
                        meshfilters.Add(meshFilter);
                        PACKINFO.EnumMaterials(meshfilters, ref materials, ref textures);
                    }

                    for (int j = 0; j < materials.Count; j++)
                    {
                        HSMaterial item = materials[j];
                        item.m_MatInfo.SetMaterialName(item.m_strName);
                        m_tempMats.Add(item.m_MatInfo);
                    }
                    foreach (var Item in textures)
                    {
                        TGAFILE inst;
                        inst = new TGAFILE();
                        inst.data = Item.Value;
                        inst.file.InitFromString(Item.Key);
                        m_tempTextures.Add(inst);
                    }
                }
            }
            #endregion


            // Converts each house-geometry object into a CppMesh, as in the HRAY path.
            CppMesh[] array_meshInfo = null;
            if (Meshes1.Count > 0)
            {
                array_meshInfo = new CppMesh[Meshes1.Count];
                for (int i = 0; i < Meshes1.Count; i++)
                {
                    array_meshInfo[i] = new CppMesh();
                    CppMesh.InitFromMesh(Meshes1[i], ref array_meshInfo[i]);
                    m_clearMeshInfos.Add(array_meshInfo[i]);
                }
            }

            m_meshInfoList.AddRange(array_meshInfo);
            Meshes.AddRange(Meshes1);

            // Both arrays go to the VRAY scene, and the completion flag is set right after.
            m_VraySceneInfo.InitMeshes(huaJiaoMeshs.ToArray(), Meshes.ToArray());
            //reset state
            m_isFinished = true;

        }

        /// <summary>
        /// Export collection without a camera. It gathers the house's exportable meshes, filtered
        /// by the GUID and room lists; then lights if requested; then the sky, house geometry,
        /// ceilings and the tiles of every room on the current floor.
        /// </summary>
        System.Collections.IEnumerator EnumVrayStaticMeshesForExport(List<SceneCollector.Object3DInfo> Object3DList, List<Room> ExportRooms, List<string> IncludeObj3DGUIDList, bool isExportLight = true)
        {
            List<UnityEngine.GameObject> Meshes = new List<UnityEngine.GameObject>();
            List<UnityEngine.GameObject> Meshes1 = new List<UnityEngine.GameObject>();
            List<UnityEngine.GameObject> huaJiaoMeshs = new List<UnityEngine.GameObject>();

            // The caller's list is rebuilt with one entry for each spawn that passes the filter,
            // in the order its meshes are appended.
            Object3DList.Clear();

            m_VraySceneInfo.SetVrayRendingSetting(InitVrayRenderSetting());


            // The argument true is passed to GetExportableMeshes. Each spawn found is checked
            // against the filters below.
            var AllSpawns = House.Instance().GetExportableMeshes(true);
            for (int i = 0; i < AllSpawns.Count; i++)
            {


                MinoLix.DatabaseTableObj.Resource res = AllSpawns[i].GetSpawnInfo().GetUserData() as MinoLix.DatabaseTableObj.Resource;
                // Only furniture that has a Resource is filtered. Any other spawn, or furniture
                // without a Resource, is always exported.
                if (res != null && AllSpawns[i] is Furniture)
                {
                    // Furniture whose Resource GUID is not in IncludeObj3DGUIDList is skipped. A
                    // GUID that is listed is then checked against the room list.
                    if (IncludeObj3DGUIDList.Exists((string x) => { return x == res.Guid; }))
                    {
                        // An empty room list means no room restriction. Otherwise the owner room
                        // must match one export room by name. Furniture with no owner room is
                        // kept.
                        if (ExportRooms.Count > 0)
                        {
                            Room OwnerRoom = AllSpawns[i].GetOwner<Room>();
                            if (OwnerRoom != null && !ExportRooms.Exists((Room x) => { return x.GetName() == OwnerRoom.GetName(); }))
                                continue;
                        }
                    }
                    else
                    {
                        continue;
                    }

                }
                UnityEngine.MeshFilter[] MeshFilters = AllSpawns[i].GetRoot().GetComponentsInChildren<UnityEngine.MeshFilter>();
                // Records where this spawn's meshes begin. The difference after the loop is the
                // count stored for exclude-offset lookups.
                int addedBefore = huaJiaoMeshs.Count;

                List<string> name = new List<string>();
                for (int j = 0; j < MeshFilters.Length; j++)
                {
                    UnityEngine.MeshFilter filter = MeshFilters[j];
                    if (filter.name.Contains("_part"))
                    {
                        int j_index = filter.name.IndexOf("_part");
                        string find = filter.name.Substring(0, j_index);
                        if (name.Contains(find))
                            continue;
                        name.Add(find);

                    }
                    huaJiaoMeshs.Add(filter.gameObject);
                }

                SceneCollector.Object3DInfo obj3DInfo = new SceneCollector.Object3DInfo();
                obj3DInfo.Object3DName = AllSpawns[i].GetName();
                obj3DInfo.Object3DMeshCount = huaJiaoMeshs.Count - addedBefore;
                Object3DList.Add(obj3DInfo);
            }


            // When lights are not exported, no light lists are set on the scene and no exclude
            // lists are changed.
            if (isExportLight)
            {
                // The lights come from the current floor's light group that is applied for VRAY.
                // Visibility is not required for them, unlike the render path.
                List<EmLight> lights = House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(LightAppliedType.Applied3dMaxVary).HSLights;

                //handle light exclude
                HandleLightExculdeIndex(lights, Object3DList);

                //handle direcionalLight exclude
                HandleDirecionalLightExculdeIndex(Object3DList);


                //point lights
                EnumVrayPointLights(ref m_VraySceneInfo, lights, false);
                //spot lights
                EnumVraySpotLights(ref m_VraySceneInfo, lights, false);
                //area lights
                EnumVrayAreaLights(ref m_VraySceneInfo, lights, false);
                //sun
                m_VraySceneInfo.AddVrayDirectionalLight(House.Instance().UnrealSun);

            }


            // In export, sky meshes are always added after the spawn meshes, so the exclude
            // offsets computed above still begin at zero.
            UnityEngine.GameObject lists = MinoLix.Main.LevelManager.Instance().GetSkyObject();
            if (lists != null)
            {
                UnityEngine.MeshFilter[] allChildNode = lists.GetComponentsInChildren<UnityEngine.MeshFilter>();
                for (int i = 0; i < allChildNode.Length; i++)
                {
                    huaJiaoMeshs.Add(allChildNode[i].gameObject);
                }
            }

            List<Group> House_Groups = House.Instance().GetAllGroup();

            List<UnityEngine.GameObject> TableHoleObj = new List<UnityEngine.GameObject>();

            foreach (var m_Group in House_Groups)
            {
                if (null != m_Group.TableHoleObj)
                {
                    TableHoleObj.Add(m_Group.TableHoleObj);
                }
            }
            Meshes1.AddRange(TableHoleObj);

            List<UnityEngine.GameObject> houseBrushMesh = null;

            // Export always uses the Roam brush collection and always adds the ceilings, because
            // there is no camera type to choose from.
            houseBrushMesh = House.Instance().GetBrushMeshes(HouseBspCollectionEnum.Roam);

            UnityEngine.Debug.LogWarning("house bsp model count : " + houseBrushMesh.Count);

            Meshes1.AddRange(houseBrushMesh);

            Meshes1.AddRange(DropCeilings.CeilingManager.Instance().GetMeshObject());

            #region 添加拼接的物体
            // Unlike the render paths, the tiles come from every room on the current floor, not
            // only the visible rooms.
            List<UnityEngine.GameObject> meshObjectTiles = new List<UnityEngine.GameObject>();
            Floor curFloor = House.Instance().GetCurrentFloor();
            List<Room> rooms = curFloor.GetRooms();
            // Each room's tiles are appended to Meshes1 and to meshObjectTiles, so every room's
            // tiles add materials below.
            for (int i = 0; i < rooms.Count; i++)
            {
                List<UnityEngine.GameObject> roomTiles = curFloor.CombinGameObjMgr.GetCombineGameObj(rooms[i].GetExportableVisibelMeshesTile());
                Meshes1.AddRange(roomTiles);
                meshObjectTiles.AddRange(roomTiles);
            }

            if (null != meshObjectTiles)
            {
                m_tempMats = new List<CppMaterial>();
                m_tempTextures = new List<TGAFILE>();

                for (var i = 0; i < meshObjectTiles.Count; i++)
                {
                    UnityEngine.MeshFilter meshFilter = meshObjectTiles[i].GetComponent<UnityEngine.MeshFilter>();

                    List<HSMaterial> materials = new List<HSMaterial>();
                    Dictionary<string, TGADATA> textures = new Dictionary<string, TGADATA>();
                    // Gap-material objects are selected by name here the same way as in the render
                    // paths.
                    if (meshFilter.gameObject.name.Split('-')[0] == "GapMaterial")
                    {
                        List<UnityEngine.MeshFilter> meshfilters = new List<UnityEngine.MeshFilter>();
                        meshfilters.Add(meshFilter);
                        PACKINFO.EnumMaterials(meshfilters, ref materials, ref textures);
                    }

                    for (int j = 0; j < materials.Count; j++)
                    {
                        HSMaterial item = materials[j];
                        CppMaterial inst = new CppMaterial();
                        inst = item.m_MatInfo;
                        inst.SetMaterialName(item.m_strName);
                        m_tempMats.Add(inst);
                    }
                    foreach (var Item in textures)
                    {
                        TGAFILE inst;
                        inst = new TGAFILE();
                        inst.data = Item.Value;
                        inst.file.InitFromString(Item.Key);
                        m_tempTextures.Add(inst);
                    }
                }
            }
            #endregion

            // The same CppMesh conversion as the render paths, applied to the export's house
            // geometry.
            CppMesh[] array_meshInfo = null;
            if (Meshes1.Count > 0)
            {
                array_meshInfo = new CppMesh[Meshes1.Count];
                for (int i = 0; i < Meshes1.Count; i++)
                {
                    array_meshInfo[i] = new CppMesh();
                    CppMesh.InitFromMesh(Meshes1[i], ref array_meshInfo[i]);
                    m_clearMeshInfos.Add(array_meshInfo[i]);
                }
            }

            m_meshInfoList.AddRange(array_meshInfo);
            Meshes.AddRange(Meshes1);

            // Both mesh arrays go to the VRAY scene. The flag is set before the coroutine returns.
            m_VraySceneInfo.InitMeshes(huaJiaoMeshs.ToArray(), Meshes.ToArray());
            //reset state
            m_isFinished = true;
            // The method has no yield return, so this yield break is what makes it an iterator. It
            // ends on the first MoveNext.
            yield break;
        }

        /// <summary>
        /// Passes null when no object tagged "Sun" is found or it is inactive itself; otherwise
        /// passes the house's UnrealSun. Either way, exactly one AddDirectionalLight call is made.
        /// </summary>
        void InitDirecionalLight(ref CppScene Scene)
        {
            UnityEngine.GameObject sun = UnityEngine.GameObject.FindGameObjectWithTag("Sun");
            if (null == sun || !sun.activeSelf)
            {
                Scene.AddDirectionalLight(null);
                return;
            }
            Scene.AddDirectionalLight(House.Instance().UnrealSun);
        }

        // point lights
        void EnumPointLights(ref CppScene SceneInfo, List<EmLight> Lights)
        {
            // Keeps the lights of Unity type Point in their input order. An empty result is still
            // passed to the scene as an empty array.
            List<EmLight> pointLights = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                if (Lights[i].GetLightType() == UnityEngine.LightType.Point)
                {
                    pointLights.Add(Lights[i]);
                }
            }
            SceneInfo.InitPointLights(pointLights.ToArray());
        }

        // spot lights
        void EnumSpotLights(ref CppScene SceneInfo, List<EmLight> Lights)
        {
            // Same filter as for point lights, for Spot lights.
            List<EmLight> spotLights = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                if (Lights[i].GetLightType() == UnityEngine.LightType.Spot)
                {
                    spotLights.Add(Lights[i]);
                }
            }
            SceneInfo.InitSpotLights(spotLights.ToArray());
        }

        // area lights
        void EnumAreaLights(ref CppScene SceneInfo, List<EmLight> Lights)
        {
            // Same filter as for point lights, for Area lights.
            List<EmLight> areaLights = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                if (Lights[i].GetLightType() == UnityEngine.LightType.Area)
                {
                    areaLights.Add(Lights[i]);
                }
            }
            SceneInfo.InitAreaLights(areaLights.ToArray());
        }

        /// <summary>
        /// Uses Camera.main when there is one. Otherwise it takes the first active, enabled,
        /// non-orthographic camera from FindObjectsOfType and logs each camera it checks. It
        /// returns null if none qualify.
        /// </summary>
        UnityEngine.Camera GetMainCamera()
        {
            UnityEngine.Camera cpComponent = UnityEngine.Camera.main;
            if (cpComponent == null)
            {
                UnityEngine.Camera[] cs = UnityEngine.Object.FindObjectsOfType<UnityEngine.Camera>();
                for (int i = 0; i < cs.Length; i++)
                {
                    UnityEngine.Debug.Log("Camera " + i + " : " + cs[i].isActiveAndEnabled);
                    // Disabled and orthographic cameras are passed over, so an orthographic-only
                    // scene gives null.
                    if (cs[i].isActiveAndEnabled)
                    {
                        if (!cs[i].orthographic)
                        {
                            cpComponent = cs[i];
                            break;
                        }
                    }
                }
            }
            return cpComponent;
        }

        //calculate camera info
        bool InitCamerainfo(ref CppCameraInfo CameraInfo, bool isCube360, UnityEngine.Vector3 vCameraPos)
        {
            //step16. camera information
            UnityEngine.Camera mainCamera = GetMainCamera();

            // No camera makes the whole collection stop, even for cube-360, whose position comes
            // from vCameraPos.
            if (mainCamera == null)
            {
                return false;
            }
            // A normal view copies the live camera's transform through RENDER_MATRIX. Cube-360
            // uses fixed axes and the position passed in.
            if (!isCube360)// not cube360
            {
                // The position is multiplied by 100 after RENDER_MATRIX, and the U axis is the
                // negated right vector. For example, a point that the matrix maps to (1.5, 0, 2)
                // is sent as (150, 0, 200).
                UnityEngine.Matrix4x4 RenderMatrix = DataUtilsWrapper.RENDER_MATRIX;
                //1.position
                CameraInfo.SetCameraPos(new FVector(RenderMatrix.MultiplyPoint(mainCamera.transform.position) * 100));
                //2.right vector (u direction)
                CameraInfo.SetCameraU(new FVector(RenderMatrix.MultiplyVector(-mainCamera.transform.right)));
                //3.up vector (v direction)
                CameraInfo.SetCameraV(new FVector(RenderMatrix.MultiplyVector(mainCamera.transform.up)));
                //4.view vector (w direction)
                CameraInfo.SetCameraW(new FVector(RenderMatrix.MultiplyVector(mainCamera.transform.forward)));
                //5.FOV
                CameraInfo.SetFOV(mainCamera.fieldOfView);
                // The FOV is Unity's fieldOfView, which is the vertical angle of the camera.
                UnityEngine.Debug.Log("SceneInfo.CameraInfo.FOV = " + mainCamera.fieldOfView);
            }
            else
            {
                // Multiplying by an identity TRS leaves RENDER_MATRIX unchanged. The fixed axes
                // (-1,0,0), (0,1,0) and (0,0,1) are mapped through it, and FOV is set to 90 for
                // each cube face.
                UnityEngine.Matrix4x4 RenderMatrix = DataUtilsWrapper.RENDER_MATRIX * UnityEngine.Matrix4x4.TRS(UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, UnityEngine.Vector3.one);

                //1.position
                CameraInfo.SetCameraPos(new FVector(RenderMatrix.MultiplyPoint(vCameraPos) * 100));
                //2.right vector (u direction)
                CameraInfo.SetCameraU(new FVector(RenderMatrix.MultiplyVector(new UnityEngine.Vector3(-1, 0, 0))));
                //3.up vector (v direction)
                CameraInfo.SetCameraV(new FVector(RenderMatrix.MultiplyVector(new UnityEngine.Vector3(0, 1, 0))));
                //4.view vector (w direction)
                CameraInfo.SetCameraW(new FVector(RenderMatrix.MultiplyVector(new UnityEngine.Vector3(0, 0, 1))));
                //5.FOV
                CameraInfo.SetFOV(90);

            }

            // Screen size is taken from the current Unity screen. Lens radius 0 and focal distance
            // 10 are fixed values.
            CameraInfo.SetScreenSize(new FVector2D(UnityEngine.Screen.width, UnityEngine.Screen.height));
            CameraInfo.SetLensRadius(0);
            CameraInfo.SetFocalDistance(10);

            return true;
        }

        // direcionalLight
        void InitVrayDirecionalLight(ref CppVrayScene Scene)
        {
            // VRAY counterpart of InitDirecionalLight: it passes null when the tagged sun is
            // missing or inactive.
            UnityEngine.GameObject sun = UnityEngine.GameObject.FindGameObjectWithTag("Sun");
            if (null == sun || !sun.activeSelf)
            {
                Scene.AddVrayDirectionalLight(null);
                return;
            }

            Scene.AddVrayDirectionalLight(House.Instance().UnrealSun);
        }

        // vray point lights
        void EnumVrayPointLights(ref CppVrayScene Scene, List<EmLight> Lights, bool NeedKnowVisible = true)
        {
            // Point lights are kept in input order. With NeedKnowVisible true, a light is kept
            // only if IsVisible() returns true; with false, every point light is kept.
            List<EmLight> vrayPointLights = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                if (Lights[i].GetLightType() == UnityEngine.LightType.Point)
                {
                    if (!NeedKnowVisible || (NeedKnowVisible && Lights[i].IsVisible()))
                    {
                        vrayPointLights.Add(Lights[i]);
                    }

                }
            }
            Scene.InitVrayPointLights(vrayPointLights.ToArray());
        }

        // spot lights
        void EnumVraySpotLights(ref CppVrayScene Scene, List<EmLight> Lights, bool NeedKnowVisible = true)
        {
            // Same type-and-visibility filter, for Spot lights.
            List<EmLight> spotLights = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                if (Lights[i].GetLightType() == UnityEngine.LightType.Spot)
                {
                    if (!NeedKnowVisible || (NeedKnowVisible && Lights[i].IsVisible()))
                    {
                        spotLights.Add(Lights[i]);
                    }
                }
            }
            Scene.InitVraySpotLights(spotLights.ToArray());
        }

        // area lights
        void EnumVrayAreaLights(ref CppVrayScene Scene, List<EmLight> Lights, bool NeedKnowVisible = true)
        {
            // Same type-and-visibility filter, for Area lights.
            List<EmLight> areaLights = new List<EmLight>();
            for (int i = 0; i < Lights.Count; i++)
            {
                if (Lights[i].GetLightType() == UnityEngine.LightType.Area)
                {
                    if (!NeedKnowVisible || (NeedKnowVisible && Lights[i].IsVisible()))
                    {
                        areaLights.Add(Lights[i]);
                    }
                }
            }
            Scene.InitVrayAreaLights(areaLights.ToArray());
        }


        /// <summary>
        /// Copies each field of the VrayRenderSetting singleton into the native settings. The
        /// boolean settings are sent as 1 or 0.
        /// </summary>
        CppVrayRenderingSetting InitVrayRenderSetting()
        {
            VrayRenderSetting setting = Sington<VrayRenderSetting>.Instance();

            CppVrayRenderingSetting vraySetting = new CppVrayRenderingSetting();

            vraySetting.SetColorMappingBrightMult(setting.ColorMappingBrightMult);
            vraySetting.SetColorMappingDarkMult(setting.ColorMappingDarkMult);
            vraySetting.SetColorMappingGamma(setting.ColorMappingGamma);
            vraySetting.SetColorMappingType(setting.ColorMappingType);
            vraySetting.SetDmcEarlyTerminationAmount(setting.DmcEarlyTerminationAmount);
            vraySetting.SetDmcEarlyTerminationThreshold(setting.DmcEarlyTerminationThreshold);
            vraySetting.SetDmcSubdivsMult(setting.DmcSubdivsMult);
            vraySetting.SetDmcEarlyTerminationMinSamples(setting.DmcMinSamples);
            if (setting.DmcTimeDependent)
            {
                vraySetting.SetDmcTimeDependent(1);
            }
            else
            {
                vraySetting.SetDmcTimeDependent(0);
            }
            vraySetting.SetFilterKernel(setting.FilterKernel);
            if (setting.FilterOn)
            {
                vraySetting.SetFilterOn(1);
            }
            else
            {
                vraySetting.SetFilterOn(0);
            }
            vraySetting.SetFilterSize(setting.FilterSize);
            vraySetting.SetFilterParamA(setting.FilterParamA);
            vraySetting.SetFilterParamB(setting.FilterParamB);
            vraySetting.SetFilterParamC(setting.FilterParamC);
            vraySetting.SetGiAoAmount(setting.GIAoAmount);
            if (setting.GIAoOn)
            {
                vraySetting.SetGiAoOn(1);
            }
            else
            {
                vraySetting.SetGiAoOn(0);
            }
            vraySetting.SetGiAoRadius(setting.GIAoRadius);
            vraySetting.SetGiAoSubdivs(setting.GIAoSubdivs);
            vraySetting.SetGiIrradmapInterpSamples(setting.IrradmapInterpSamples);
            vraySetting.SetGiIrradmapPreset(setting.IrradmapPreset);
            vraySetting.SetGiIrradmapMinRate(setting.IrradmapMinRate);
            vraySetting.SetGiIrradmapMaxRate(setting.IrradmapMaxRate);
            vraySetting.SetGiIrradmapSubdivs(setting.IrradmapSubdivs);
            vraySetting.SetImageSamplerShadingRate(setting.ImageSamplerShadingRate);
            vraySetting.SetImageSamplerType(setting.ImageSamplerType);
            vraySetting.SetLightcacheSampleSize(setting.LightcacheSampleSize);
            vraySetting.SetLightcacheSubdivs(setting.LightcacheSubdivs);

            return vraySetting;
        }

        /// <summary>
        /// Returns the number of meshes that come before object Index, which is the sum of the
        /// counts of entries 0 to Index-1. For example, with counts [3, 2, 4], Index 2 gives 5 and
        /// Index 0 gives 0.
        /// </summary>
        int GetObject3DMeshCountByIndex(int Index, List<SceneCollector.Object3DInfo> Object3DList)
        {
            // A negative index gives 0.
            if (Index < 0)
                return 0;

            // An index past the end is clamped to the last entry, so with counts [3, 2, 4] an
            // Index of 7 gives 5. An empty list clamps to -1, the loop does not run, and the
            // result is 0.
            if (Index >= Object3DList.Count)
            {
                Index = Object3DList.Count - 1;
            }
            int meshCount = 0;
            for (int i = 0; i < Index; i++)
            {
                meshCount += Object3DList[i].Object3DMeshCount;
            }

            return meshCount;
        }

        /// <summary>
        /// For each light, every exclude name is matched against each object name. Every match adds
        /// that object's starting mesh offset, so two objects with the same name add two offsets.
        /// </summary>
        void HandleLightExculdeIndex(List<EmLight> Lights, List<SceneCollector.Object3DInfo> Object3DList)
        {
            for (int i = 0; i < Lights.Count; i++)
            {
                // Each light gets its own new list. A light whose exclude names match no object
                // gets no SetExcludeList call, so its exclude list is left as it was.
                List<int> executedMeshes = new List<int>();
                for (int j = 0; j < Lights[i].ExecludeNameList.Count; j++)
                {
                    for (int k = 0; k < Object3DList.Count; k++)
                    {
                        if (Object3DList[k].Object3DName == Lights[i].ExecludeNameList[j])
                        {
                            int index = GetObject3DMeshCountByIndex(k, Object3DList);
                            executedMeshes.Add(index);
                            // The same list object is passed again after each match, so the light
                            // ends up holding every offset found for it.
                            Lights[i].SetExcludeList(executedMeshes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same name-to-offset resolution as for the lights, applied to the house's UnrealSun
        /// and building one list. For example, with objects A:3, B:2 and C:4, excluding "C" gives
        /// [5].
        /// </summary>
        void HandleDirecionalLightExculdeIndex(List<SceneCollector.Object3DInfo> Object3DList)
        {
            UnrealSun DeirecionalLight = House.Instance().UnrealSun;
            List<int> executedMeshes = new List<int>();
            for (int j = 0; j < DeirecionalLight.ExecludeNameList.Count; j++)
            {
                for (int k = 0; k < Object3DList.Count; k++)
                {
                    if (Object3DList[k].Object3DName == DeirecionalLight.ExecludeNameList[j])
                    {
                        int index = GetObject3DMeshCountByIndex(k, Object3DList);
                        executedMeshes.Add(index);
                        // SetExcludeList is called only when a name matches. With no matches, the
                        // sun's existing exclude list is left as it was.
                        DeirecionalLight.SetExcludeList(executedMeshes);
                    }
                }
            }
        }

    }
}
