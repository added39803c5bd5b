using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PritaDex.Exporter;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;

namespace MinoLix.Exporter
{
    /// <summary>
    /// Collects the scene of a render task (or of a 3ds Max export) through SceneCollectorData and
    /// writes it to a scene file in the render-task cache: the collected scene, the gap materials
    /// and their textures, as JSON. The render service reads that file.
    /// </summary>
    public class SceneCollector : Sington<SceneCollector>
    {
        /// <summary>
        /// An object of the scene and how many meshes it adds, in the order its meshes were added;
        /// light exclude lists are turned into mesh offsets from it.
        /// </summary>
        public class Object3DInfo
        {
            public string Object3DName;
            public int Object3DMeshCount;
        }

        /// <summary>
        /// What the scene file holds.
        /// </summary>
        private class SceneFileData
        {
            public string Engine;
            public object Scene;
            public List<CppMaterial> Materials;
            public List<TGAFILE> Textures;
        }

        /// <summary>
        /// Collects the scene the task's camera sees with the task's engine (VRAY for VRAY, HRAY
        /// otherwise), writes the scene file and fills task.Scene (file and counts). When the
        /// collection stops early (no camera) the coroutine waits no further and task.Scene.File
        /// stays unset.
        /// </summary>
        public IEnumerator Collector(RenderTask task)
        {
            ESceneType eType = ERenderEngine.VRAY == task.Engine ? ESceneType.VRAY : ESceneType.HRAY;
            SceneCollectorData data = new SceneCollectorData(new List<Object3DInfo>(), eType, task);
            yield return new AsyncSceneCollector(data);

            object scene = ESceneType.VRAY == eType ? (object)data.m_VraySceneInfo : data.m_SceneInfo;
            task.Scene.File = WriteSceneFile(eType, scene, data);
            task.Scene.VertexCount = 0;
            task.Scene.TriCount = 0;
            for (int i = 0; i < data.m_meshInfoList.Count; i++)
            {
                task.Scene.VertexCount += data.m_meshInfoList[i].Vertices.Length;
                task.Scene.TriCount += data.m_meshInfoList[i].Indices.Length / 3;
            }
            task.Scene.MaterialsCount = null != data.m_tempMats ? data.m_tempMats.Count : 0;
            if (ESceneType.VRAY == eType)
            {
                task.Scene.PointLightCount = data.m_VraySceneInfo.PointLights.Length;
                task.Scene.SpotLightCount = data.m_VraySceneInfo.SpotLights.Length;
                task.Scene.AreaLightCount = data.m_VraySceneInfo.AreaLights.Length;
                task.Scene.DirectionalLightCount = data.m_VraySceneInfo.HasDirectionalLight;
            }
            else
            {
                task.Scene.PointLightCount = data.m_SceneInfo.PointLights.Length;
                task.Scene.SpotLightCount = data.m_SceneInfo.SpotLights.Length;
                task.Scene.AreaLightCount = data.m_SceneInfo.AreaLights.Length;
                task.Scene.DirectionalLightCount = data.m_SceneInfo.HasDirectionalLight;
            }
        }

        /// <summary>
        /// Collects the VRAY scene of the whole floor for a 3ds Max export (furniture limited to
        /// the included goods and, when rooms are given, to those rooms), writes the scene file and
        /// hands its path to onSceneFile.
        /// </summary>
        public IEnumerator CollectorMaxScene(List<Room> lstRooms, List<string> lstIncludeObj3DGUID, bool bExportLights, Action<string> onSceneFile)
        {
            SceneCollectorData data = new SceneCollectorData(new List<Object3DInfo>(), lstRooms, lstIncludeObj3DGUID, bExportLights);
            yield return new AsyncSceneCollector(data);

            string strFile = WriteSceneFile(ESceneType.VRAY, data.m_VraySceneInfo, data);
            if (null != onSceneFile)
            {
                onSceneFile(strFile);
            }
        }

        /// <summary>
        /// Writes the scene file under a new name in the render-task cache and returns its path.
        /// </summary>
        private string WriteSceneFile(ESceneType eType, object scene, SceneCollectorData data)
        {
            SceneFileData file = new SceneFileData();
            file.Engine = eType.ToString();
            file.Scene = scene;
            file.Materials = data.m_tempMats ?? new List<CppMaterial>();
            file.Textures = data.m_tempTextures ?? new List<TGAFILE>();
            string strPath = Path.Combine(Sington<UserHelper>.Instance().GetRenderingTaskCache(), Guid.NewGuid().ToString() + ".scene");
            File.WriteAllText(strPath, JsonConvert.SerializeObject(file));
            return strPath;
        }
    }
}
