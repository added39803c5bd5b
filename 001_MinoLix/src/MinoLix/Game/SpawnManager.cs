/*
 * Creates and tracks Object3D instances and loads their models in stages. Spawn builds an object,
 * fills its SpawnInfo and queues it when the asset file exists; Tick drains that queue through
 * SpawnAssets, which starts an async asset load, and OnModelLoaded hands each successful load to
 * InstantiateAssetManager, whose PrivateSpawn callback attaches the GameObject through
 * OnMeshInited. StartToInitModelAsync runs a coroutine that looks up resource info by guid and
 * either reuses a local file or downloads one, ending in ReplaceModel, which queues the object
 * again. The two object lists are changed under locks on themselves, and the pending queue under
 * guard.
 */
using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;
using System;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Event;
using MinoLix.StatMgr;
using MinoLix.Game.WinDoor;
using MinoLix.Game.States;
using MinoLix.Impl;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
using System.Collections;
using MinoLix.AutoSaveMgr;
using System.IO;
using MinoLix.Edit3D;
using MinoLix.UIMgr;
using MinoLix.LoginUI;
using MinoLix.MessageBox;

namespace MinoLix.Game
{
	/// <summary>
	/// Holds an object's placement and load parameters: place type, base size, transform, asset
	/// path, load name and user data; Spawn fills it before OnInstantiated, and the load steps read
	/// it back later.
	/// </summary>
	public class SpawnInfo
	{
        protected PlaceType m_ePlaceType;
        /// <summary>
        /// Unscaled model size; GetRealSize multiplies it by m_vScale and SetRealSize divides by
        /// it, so SetRealSize needs every component nonzero.
        /// </summary>
        protected Vector3 m_vSize = Vector3.zero;

        protected Vector3 m_vPosition = Vector3.zero;
        protected Quaternion m_qRotation = Quaternion.identity;
        protected Vector3 m_vScale = Vector3.one;
        /// <summary>
        /// Set by Spawn and ReplaceModel; DownloadResource reads it back and treats it as a
        /// Drag2DInfo when it is one.
        /// </summary>
        protected object m_UserData;
        protected string m_strAssetPath = "";
        /// <summary>
        /// Null means PrivateSpawn fetches the model by path alone; any non-null value selects the
        /// bundle lookup by path plus this name.
        /// </summary>
        string m_LoadName;
        protected string m_strName = string.Empty;

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public SpawnInfo() { }
        /// <summary>
        /// Copies place type, size, scale, position, rotation, asset path and name; user data and
        /// load name are not copied and keep their defaults.
        /// </summary>
        public SpawnInfo(SpawnInfo copyBase)
        {
            this.SetPlaceType(copyBase.GetPlaceType());
            this.SetSize(copyBase.GetSize());
            this.SetScale(copyBase.GetScale());
            this.SetPosition(copyBase.GetPosition());
            this.SetRotation(copyBase.GetRotation());
            this.SetAssetPath(copyBase.GetAssetPath());
            Name = copyBase.Name;
        }

        public void SetPlaceType(PlaceType eType) {m_ePlaceType = eType;}
        public PlaceType GetPlaceType() { return m_ePlaceType; }

        public void SetSize(Vector3 vSize){m_vSize = vSize;}

        public void SetLocationInfo(Vector3 vPos, Quaternion qRot, Vector3 vScale)
        {
            m_vPosition = vPos;
            m_qRotation = qRot;
            m_vScale = vScale;
        }

        public void SetAssetPath(string path){m_strAssetPath = path;}
        public void SetUserData(object userdata) { m_UserData = userdata; }

        public string GetAssetPath(){return m_strAssetPath;}

        public void SetLoadName(string name)
        {
            m_LoadName = name;
        }
        public string GetLoadName()
        {
            return m_LoadName;
        }

        public object GetUserData() { return m_UserData; }
        public Vector3 GetSize() { return m_vSize; }
        
        public Vector3 GetPosition(){return m_vPosition;}
        public void SetPosition(Vector3 vPos){m_vPosition = vPos;}
        public Quaternion GetRotation(){return m_qRotation;}
        public void SetRotation(Quaternion qRotation){m_qRotation = qRotation;}
        public void SetScale(Vector3 vScale){m_vScale = vScale;}
        public Vector3 GetScale(){return m_vScale;}
        /// <summary>
        /// Mirrored objects have negative scale components; this returns their magnitudes, e.g.
        /// (-2, 1, 1) gives (2, 1, 1).
        /// </summary>
        public Vector3 GetAbsScale()
        {
            return new Vector3(Mathf.Abs(m_vScale.x), Mathf.Abs(m_vScale.y), Mathf.Abs(m_vScale.z));
        }

        /// <summary>
        /// Derives scale from a wanted world size: base size (2, 1, 4) and target (4, 1, 2) give
        /// scale (2, 1, 0.5).
        /// </summary>
        public void SetRealSize(Vector3 vSize)
        {
            m_vScale.x = vSize.x / m_vSize.x;
            m_vScale.y = vSize.y / m_vSize.y;
            m_vScale.z = vSize.z / m_vSize.z;
        }

        /// <summary>
        /// Inverse of SetRealSize: base size (2, 1, 4) times scale (2, 1, 0.5) gives (4, 1, 2).
        /// </summary>
        public Vector3 GetRealSize()
        {
            float x = m_vSize.x * m_vScale.x;
            float y = m_vSize.y * m_vScale.y;
            float z = m_vSize.z * m_vScale.z;

            return new Vector3(x, y, z);
        }

        public Matrix4x4 GetTransformMatrix()
        {
            Quaternion q = GetRotation();
            // q is a local copy of the struct, so normalizing it for TRS leaves the stored
            // rotation unchanged.
            CGMath.NormalizeQuaternion(ref q);
            return Matrix4x4.TRS(GetPosition(), q, GetScale());
        }

        public override string ToString()
        {
            return string.Format("Spawn Res: {0}", m_strAssetPath);
        }
    }

    class SpawnItem
    {
        public Object3D Obj;
        public string Path;
        public SpawnItem(Object3D obj, string path)
        {
            Obj = obj;
            Path = path;
        }
    }
    class SpawnManager : Sington<SpawnManager>, IObserver
    {
        /// <summary>
        /// Objects ticked each frame and searched by name; objects moved to the transparent list
        /// leave this list.
        /// </summary>
        List<Object3D> m_Object3Ds = new List<Object3D>();
        /// <summary>
        /// Objects waiting for a model load, each at most once; access goes through guard, and
        /// SpawnAssets drains it on every Tick.
        /// </summary>
        Queue<Object3D> m_WillSpawns = new Queue<Object3D>();
        /// <summary>
        /// Holds objects moved out by AddToTransparent; Tick does not tick them and ReplaceModel
        /// rejects them.
        /// </summary>
        List<Object3D> m_TranparentObjects = new List<Object3D>();
        static bool s_bShowLight = false;

        object guard = new object();

        public static bool GlobalShowLight
        {
            get { return s_bShowLight; }
            set { s_bShowLight = value; }
        }

        /// <summary>
        /// Passes a null load name, so PrivateSpawn later takes the non-bundle path lookup.
        /// </summary>
        public T Spawn<T>(LogicObject owner, string path, Vector3 vSize, Vector3 vPos, Quaternion vRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor) where T : Object3D
        {
            return Spawn<T>(owner, path, null, vSize, vPos, vRot, vScale, userdata, eType);
        }

        /// <summary>
        /// T is built with Activator.CreateInstance, so it needs a public parameterless
        /// constructor. The object is registered and observed whatever the path, but a model load
        /// is queued only when path is non-empty and names an existing file; a missing file is only
        /// logged, and the object is still returned without a model.
        /// </summary>
        public T Spawn<T>(LogicObject owner, string path, string loadName, Vector3 vSize, Vector3 vPos, Quaternion vRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor) where T : Object3D
        {
            Object3D spawned = Activator.CreateInstance(typeof(T)) as Object3D;
            if (spawned == null)
            {
                return null;
            }
            lock (m_Object3Ds)
            {
                m_Object3Ds.Add(spawned);
            }

            Logger.Info("[SpawnManager] Create Spawn! name : " + spawned.GetName());

            // Three observers are attached: House, SelectionManager and this manager, whose
            // OnNotify takes no action.
            spawned.AddObserver(Sington<House>.Instance());
            spawned.AddObserver(Sington<SelectionManager>.Instance());
            spawned.AddObserver(this);

            spawned.SetOwner(owner);
            SpawnInfo info = spawned.GetSpawnInfo();

            //let user to set specific info at spawned Instantiated callback
            info.SetPlaceType(eType);
            info.SetSize(vSize);
            info.SetLocationInfo(vPos, vRot, vScale);
            info.SetAssetPath(path);
            info.SetUserData(userdata);
            info.SetLoadName(loadName);
            // Runs after every SpawnInfo field is set, so the callback can read or override them;
            // Name is taken afterwards so it reflects what OnInstantiated produced.
            spawned.OnInstantiated();
            //get the spawned preset name
            info.Name = spawned.GetGameObjectName();

            if (!string.IsNullOrEmpty(path))
            {
                if (System.IO.File.Exists(path))
                    AddSpawnAction(spawned);
                else
                {
                    Debug.LogError("资源文件不存在 path : " + path);
                }
            }

            return spawned as T;
        }

        /// <summary>
        /// Moves the object to the transparent list, so Tick stops ticking it and GetObject3DByName
        /// and ReplaceModel no longer find it. Null is ignored, and ListAddUnique keeps the list
        /// free of duplicates. The two locks are taken one after the other, never nested.
        /// </summary>
        public void AddToTransparent(Object3D obj)
        {
            if (null == obj)
                return;
            lock (m_Object3Ds)
            {
                m_Object3Ds.Remove(obj);
            }
            lock (m_TranparentObjects)
            {
                StaticFuncs.ListAddUnique(ref m_TranparentObjects, obj);
            }
        }

        /// <summary>
        /// Reverse of AddToTransparent: the object leaves the transparent list and rejoins
        /// m_Object3Ds once, so Tick resumes ticking it.
        /// </summary>
        public void RemoveFromTransparent(Object3D obj)
        {
            if (null == obj)
                return;
            lock (m_TranparentObjects)
            {
                m_TranparentObjects.Remove(obj);
            }
            lock (m_Object3Ds)
            {
                StaticFuncs.ListAddUnique(ref m_Object3Ds, obj);
            }
        }

        /// <summary>
        /// Linear scan returning the first object whose root GameObject has this exact name;
        /// objects without a root yet are skipped, and null means no match.
        /// </summary>
        public Object3D GetObject3DByName(string name)
        {
            foreach (Object3D obj in m_Object3Ds)
            {
                if (null != obj && null != obj.GetRoot() && obj.GetRoot().name == name)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Swaps the model of a managed object by updating size, path and user data and queueing a
        /// reload; position, rotation and scale stay as they are. It returns false for objects not
        /// in m_Object3Ds (including transparent ones) or without a root.
        /// </summary>
        public bool ReplaceModel(Object3D obj3d, string path, Vector3 vSize, object userdata = null)
        {
            Logger.Info("[SpawnManager] RepalceModel, name ：　" + obj3d.GetName());

            lock (m_Object3Ds)
            {
                if (!m_Object3Ds.Contains(obj3d))
                {
                    Debug.LogWarning("[SpawnManager.ReplaceModel] attempt to replace unmanaged object3d, QUIT!");
                    return false;
                }
            }

            if (null == obj3d.GetRoot())
            {
                Debug.LogWarning("[SpawnManager.ReplaceModel] null gameobject root, QUIT!");
                return false;
            }

            Sington<House>.Instance().MarkDirty();
            SpawnInfo info = obj3d.GetSpawnInfo();
            info.SetSize(vSize);
            info.SetAssetPath(path);
            info.SetUserData(userdata);
            // AddSpawnAction ignores duplicates, and SpawnAssets reads the path only when it
            // dequeues, so several calls before the next Tick load just once, with the latest
            // path.
            AddSpawnAction(obj3d);
            return true;
        }

        /// <summary>
        /// An empty guid returns before any coroutine starts. The coroutine runs on SystemManager's
        /// component, and its handle is stored on the object so Destroy can stop it through
        /// StopSpawnCoroutine; the DownloadResource coroutine started later is a separate coroutine
        /// and is not stored.
        /// </summary>
        public void StartToInitModelAsync(Object3D obj3D, MinoLix.DatabaseTableObj.Resource info, Drag2DInfo dragInfo = null)
        {
            if (string.IsNullOrEmpty(info.Guid))
            {
                Debug.LogWarning("[SpawnManager.InitModelAsync] Empty guid.");
                return;
            }

            Coroutine coroutine = SingtonWithComponent<SystemManager>.Instance().StartCoroutine(InitModelAsync(obj3D, info, dragInfo));

            obj3D.SetSpawnCoroutine(coroutine);
        }

        /// <summary>
        /// The guid is registered with InitModelProcess on entry, and each exit reports
        /// OneTaskFinish once: failure when the info request fails, success when a local file is
        /// reused, or DownloadResource's own report after a download.
        /// </summary>
        IEnumerator InitModelAsync(Object3D obj3D, MinoLix.DatabaseTableObj.Resource info, Drag2DInfo dragInfo = null)
        {
            string guid = info.Guid;

            Sington<InitModelProcess>.Instance().AddOneLoadTask(guid);
            ///step1:check is the guid exist in the local database
            DownloadResInfo resInfoDownloader = DownloadResInfo.PostRequestDownloadResInfo(guid);
            // Suspends the coroutine until the resource-info request completes.
            yield return new AsyncNetOp(resInfoDownloader);

            if (!resInfoDownloader.IsUploadSuccess())
            {
                Sington<InitModelProcess>.Instance().OneTaskFinish(guid, false);
                Sington<UIHelper>.Instance().LogMessage("资源信息请求失败！ " + guid, HUD.MessageColor.Black);
                Debug.LogError(string.Format("downloader resinfo error : guid = {0},errorcode = {1},errormsg = {2}"
                    , guid, resInfoDownloader.GetErrorCode(), resInfoDownloader.GetErrorMsg()));
                yield break;
            }
            MinoLix.DatabaseTableObj.Resource res = Sington<ResourceManager>.Instance().GetResourcesByGuid(guid);
            // A local file is reused only when the resource is known locally, the file exists at
            // its level path, and TrySetUpdate returns false; in every other case the coroutine
            // falls through to a download.
            if (res != null && File.Exists(res.GetAssetPathByLevel()) && !resInfoDownloader.TrySetUpdate(res))
            {
                string filePath = res.GetAssetPathByLevel();
                // When a drag is in progress, its Drag2DInfo supplies the size and becomes the
                // user data, and its path field is updated to the local file.
                if (dragInfo != null)
                {
                    dragInfo.m_strResPath = filePath;
                    this.ReplaceModel(obj3D, filePath, dragInfo.GetSize(), dragInfo);
                }
                else
                {
                    this.ReplaceModel(obj3D, res.GetAssetPathByLevel(), info.GetSize(), info);
                }
                Sington<InitModelProcess>.Instance().OneTaskFinish(guid, true);
                yield break;
            }
            // Overwrites the caller's resource with the server's copy before downloading, so later
            // reads of info see the downloaded data.
            info.Copy(resInfoDownloader.GetResource());
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(DownloadResource(resInfoDownloader.GetResource(), obj3D));
        }

        public IEnumerator DownloadResource(MinoLix.DatabaseTableObj.Resource res, Object3D obj3D)
        {
            // The target path is fixed before the download; success needs both the success flag
            // and that file on disk afterwards.
            string guid = res.Guid; //正式模型库中请求模型，guid都不会变
            string resPath = res.GetAssetPathByLevel();

            Logger.Info("[SpawnManager] DownloadResource, guid : " + guid);

            ///step4：model not exist.download model 
            DownloadRes resDownloader = DownloadRes.PostDowloadRes(res, "");
            yield return new AsyncNetOp(resDownloader);

            ///step5：downloaded model exist?
            if (resDownloader.IsDownloadSuccess() && File.Exists(resPath))
            {

                // Reads back the user data set by Spawn or ReplaceModel, so a drag started earlier
                // keeps its Drag2DInfo size over the resource's size.
                Drag2DInfo tmpInfo = obj3D.GetSpawnInfo().GetUserData() as Drag2DInfo;
                if (tmpInfo != null)
                {
                    tmpInfo.m_strResPath = resPath;
                    this.ReplaceModel(obj3D, resPath, tmpInfo.GetSize(), tmpInfo);
                }
                else
                {
                    this.ReplaceModel(obj3D, resPath, res.GetSize(), res);
                }
                Sington<InitModelProcess>.Instance().OneTaskFinish(guid, true);
            }
            else
            {
                Logger.Info("[SpawnManager] download error, guid : " + guid);
                Sington<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + resDownloader.GetErrorMsg(), HUD.MessageColor.Black);
                Sington<InitModelProcess>.Instance().OneTaskFinish(guid, false);
            }
        }

        /// <summary>
        /// Removes the object from m_Object3Ds only, stops its stored spawn coroutine, then
        /// force-destroys it.
        /// </summary>
        public void Destroy(Object3D obj3D)
        {
            lock (m_Object3Ds)
            {
                m_Object3Ds.Remove(obj3D);
            }
            obj3D.StopSpawnCoroutine();
            obj3D.ForceDestroy();
        }


        /// <summary>
        /// Pending loads start before objects tick. Deleted objects stay in the list but are
        /// skipped.
        /// </summary>
        public void Tick(float deltaTime)
        {
            SpawnAssets();
            for (int i = 0; i < m_Object3Ds.Count; i++)
            {
                if (m_Object3Ds[i].IsDeleted() == false)
                {
                    m_Object3Ds[i].Tick(deltaTime);
                }
            }
        }

        /// <summary>
        /// Contains makes this a linear check, so an object already waiting is not queued twice.
        /// </summary>
        void AddSpawnAction(Object3D obj3D)
        {
            lock (guard)
            {
                if (!m_WillSpawns.Contains(obj3D))
                {
                    m_WillSpawns.Enqueue(obj3D);
                }
            }
        }

        /// <summary>
        /// Each entry is dequeued under guard but loaded outside the lock. A null or deleted entry
        /// ends the loop for this frame, and entries behind it wait for the next Tick.
        /// </summary>
        void SpawnAssets()
        {
            while (true)
            {
                Object3D obj3 = null;
                lock (guard)
                {
                    if (m_WillSpawns.Count < 1)
                        break;
                    obj3 = m_WillSpawns.Dequeue();
                }

                if (obj3 == null || obj3.IsDeleted())
                    break;

                string path = obj3.GetSpawnInfo().GetAssetPath();
                // A fresh Resource carrying the SpawnInfo path as its custom path makes the loader
                // use that file; the object travels as userData to OnModelLoaded.
                MinoLix.DatabaseTableObj.Resource res = new MinoLix.DatabaseTableObj.Resource();
                res.SetCurtomPath(path);
                Sington<ResourceManager>.Instance().LoadAssetAsync<Object3D>(res, OnModelLoaded, obj3);
            }
        }

        /// <summary>
        /// A failed load deletes the object. A successful one is handed to InstantiateAssetManager,
        /// which later calls PrivateSpawn with the same resource and object.
        /// </summary>
        void OnModelLoaded(MinoLix.DatabaseTableObj.Resource res, object userData, bool bSuccess)
        {
            if (!bSuccess)
            {
                Debug.Log("[OnLoadModel] load failed: " + res.GetAssetPathByLevel());
                (userData as Object3D).DeleteMe();
            }
            else
            {
                SingtonWithComponent<InstantiateAssetManager>.Instance().AddItem(new InstantiateItem(res, userData, new InstantiateAssetManager.OnInstantiate(PrivateSpawn)));
            }
        }

        /// <summary>
        /// destroyed is captured before instantiation, so an object deleted while its model loaded
        /// still gets its mesh and is then deleted. If mesh setup throws, the object is deleted in
        /// the catch block and destroyed is cleared to avoid a second DeleteMe.
        /// </summary>
        void PrivateSpawn(MinoLix.DatabaseTableObj.Resource res, object userData)
        {
            string path = res.GetAssetPathByLevel();
            Object3D obj3 = userData as Object3D;

            string loadName = obj3.GetSpawnInfo().GetLoadName();
            bool isBundle = loadName != null;
            string debugName = Path.GetFileNameWithoutExtension(path);
            bool destroyed = obj3.IsDeleted();
            GameObject modelInstance = null;

            modelInstance = isBundle ? ResourceManager.Instance().GetModelObject(path, loadName) as GameObject : ResourceManager.Instance().GetModelObject(path) as GameObject;

            if (modelInstance != null)
            {
                try
                {
                    // The bundle case keeps the text before the first '.'; a name without '.'
                    // makes IndexOf return -1, Substring throws, and the outer catch treats it as
                    // a load failure.
                    string instanceName = modelInstance.name.ResourceNameOfInstance();
                    if (isBundle)
                    {
                        //bundle资源的预设名可能使用'_'分割，InstanceName会把后面的参数丢弃掉
                        instanceName = instanceName.Substring(0, instanceName.IndexOf("."));
                    }
                    // The comparison ignores case: a path ending in "Chair.fbx" gives debugName
                    // "Chair", and an instance named "chair" counts as equal, so no rename
                    // happens.
                    if (string.Compare(debugName, instanceName, true) != 0)
                    {
                        try {
                            // If renaming throws, the model is parented under a new empty
                            // GameObject named debugName, and that wrapper is used as the
                            // instance.
                            modelInstance.name = debugName;
                        }catch(Exception e)
                        {
                            Debug.LogError("[SpawnManager.PrivateSpawn] ex : " + e.Message);

                            GameObject tmp = new GameObject(debugName);
                            modelInstance.transform.SetParent(tmp.transform, false);
                            modelInstance = tmp;
                        }
                        
                    }
                    else
                    {//如果是拆分后的属性预设件，长度+属性会超过Mesh.GetName的最大返回长度，种子渲染不了
                        // Names of 32 or more characters keep their first 32, e.g. a 40-character
                        // name loses its last 8.
                        if (debugName.Length >= 32)
                        { modelInstance.name = debugName.Substring(0, 32); }
                    }

                    obj3.OnMeshInited(modelInstance);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[SpawnManager.PrivateSpawn] failed to init mesh of " + obj3.GetName()
                        + ": " + e.Message + "\ncallback info: " + e.StackTrace);
                    obj3.OnLoadFailure();
                    obj3.DeleteMe();
                    if (modelInstance != null)
                    {
                        UnityEngine.Object.DestroyImmediate(modelInstance);
                    }
                    destroyed = false;
                }

                if (destroyed)
                {
                    obj3.DeleteMe();
                }
            }
            else
            {
                // A null instance is treated like a failed mesh setup: failure callback, then
                // delete.
                obj3.OnLoadFailure();
                obj3.DeleteMe();
            }
        }

        void IObserver.OnNotify(object sender, ObservedEvent e)
        {
            // Events from spawned objects arrive here, but the cast result is not used, so they
            // cause no action.
            Object3D src = sender as Object3D;
        }
    }

}
