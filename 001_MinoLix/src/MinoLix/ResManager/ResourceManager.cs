using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Main;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.Utility;
using PritaDex.Utility;
using UnityEngine;
namespace MinoLix.ResManager
{
	/// <summary>
	/// Class ResourceManager.
	/// </summary>
	/// <seealso cref="Sington&lt;MinoLix.ResManager.ResourceManager&gt;" />
	internal class ResourceManager : Sington<ResourceManager>
	{
		/// <summary>
		/// The floo r_ loadin g_ bo x_ path
		/// </summary>
		private const string FLOOR_LOADING_BOX_PATH = "Prefab\\Models\\Loading\\Progressbar_floor";
		/// <summary>
		/// The wal l_ loadin g_ bo x_ path
		/// </summary>
		private const string WALL_LOADING_BOX_PATH = "Prefab\\Models\\Loading\\Progressbar_wall";
		/// <summary>
		/// The ceilin g_ loadin g_ bo x_ path
		/// </summary>
		private const string CEILING_LOADING_BOX_PATH = "Prefab\\Models\\Loading\\Progressbar_ceiling";

		/// <summary>
		/// The m_ loaded models
		/// </summary>
		private Dictionary<string, UnityEngine.Object> m_LoadedModels = new Dictionary<string, UnityEngine.Object>();
		/// <summary>
		/// The m_ loaded materials
		/// </summary>
		private Dictionary<string, UnityEngine.Object> m_LoadedMaterials = new Dictionary<string, UnityEngine.Object>();
		/// <summary>
		/// The m_ loadings
		/// </summary>
		private List<string> m_Loadings = new List<string>();
		/// <summary>
		/// The m_dic refrence counts
		/// </summary>
		private Dictionary<string, int> m_dicRefrenceCounts = new Dictionary<string, int>();
		/// <summary>
		/// The m_LST permanent resource
		/// </summary>
		private List<string> m_lstPermanentRes = new List<string>();
		/// <summary>
		/// The m_paths cache
		/// </summary>
		private Dictionary<string, string> m_pathsCache = new Dictionary<string, string>();
		/// <summary>
		/// The m_ ayn c_ loads
		/// </summary>
		private CoroutineQueue m_AyncLoads = new CoroutineQueue(3);

		/// <summary>
		/// The m_progressbar_ceiling
		/// </summary>
		GameObject m_Progressbar_ceiling = null;
		/// <summary>
		/// The m_progressbar_floor
		/// </summary>
		GameObject m_Progressbar_floor = null;
		/// <summary>
		/// The m_progressbar_wall
		/// </summary>
		GameObject m_Progressbar_wall = null;
		/// <summary>
		/// Adds the permanent resource.
		/// </summary>
		/// <param name="path">The path.</param>
		public void AddPermanentRes(string path)
		{
			// Permanent entries are keyed by file name without extension, the same key the caches
			// use, so two paths with the same file name share one permanence flag.
			string name = System.IO.Path.GetFileNameWithoutExtension(path);
			StaticFuncs.ListAddUnique(ref m_lstPermanentRes, name);
		}
		/// <summary>
		/// Loads the asset.
		/// </summary>
		/// <param name="res">The resource.</param>
		/// <param name="cbAssetLoaded">The cb asset loaded.</param>
		/// <param name="userData">The user data.</param>
		/// <returns>IEnumerator.</returns>
        public IEnumerator LoadAsset(Resource res, OnAssetLoaded cbAssetLoaded = null, object userData = null)
		{
			string resPath = res.GetAssetPathByLevel();
			// Every cache in this class is keyed by bare file name, so "a/chair.bundle" and
			// "b/chair.bundle" both map to "chair".
			string key = System.IO.Path.GetFileNameWithoutExtension(resPath);
			bool bNewAsset = false;
			// A path not seen before marks the load as new; the first path for a key is kept, so a
			// later clash is reported against it.
			if(!m_pathsCache.Values.Contains(resPath))//not found path in cache
			{
				bNewAsset = true;
				if(!m_pathsCache.Keys.Contains(key))
				{
					m_pathsCache[key] = resPath;
				}
			}
			// Another coroutine is already loading this key; wait frame by frame until it calls
			// EndLoading rather than loading the bundle twice.
			if (m_Loadings.Contains(key))
			{
				while (m_Loadings.Contains(key))
				{
					yield return 0;
				}
			}
			if (m_LoadedModels.ContainsKey(key))
			{
				// The key is cached but this path was never seen, so a different file with the
				// same name is being served the earlier asset.
				if(bNewAsset)
				{
					Debug.LogErrorFormat("不同文件路径下出现相同文件名. name : {0}  new path : {1}  old path : {2}", key, resPath, m_pathsCache[key]);
					Sington<UIHelper>.Instance().LogMessage("加载资源过程中，试图加载不同文件路径下的相同文件名文件，这可能导致部分异常", MessageColor.Black);
				}
				if (null != cbAssetLoaded)
				{
					cbAssetLoaded(res, userData, true);
				}
			}
			else if(m_LoadedMaterials.ContainsKey(key))
			{
				if(bNewAsset)
				{
					Debug.LogErrorFormat("不同文件路径下出现相同文件名. name : {0}  new path : {1}  old path : {2}", key, resPath, m_pathsCache[key]);
					Sington<UIHelper>.Instance().LogMessage("加载资源过程中，试图加载不同文件路径下的相同文件名文件，这可能导致部分异常", MessageColor.Black);
				}
				if (null != cbAssetLoaded)
				{
					cbAssetLoaded(res, userData, true);
				}
			}
			else
			{
				// Register the key before any yield so concurrent callers for the same key wait
				// above instead of starting a second load.
				m_Loadings.Add(key);
				// Free cached assets before loading only when something is tracked and available
				// physical memory is under 1024 MB.
				if(m_dicRefrenceCounts.Count > 0 && IsOverAvailPhysLimitOfCatch(1024))
				{
					yield return CacheCollection();
				}
				byte[] bytes = null;
				bytes =  Sington<CacheManager>.Instance().GetCache(resPath);
				if (null == bytes || 0 == bytes.Length)
				{
					string url = "file://" + resPath;
					using (var loader = new VisionAssetLoader(url))
					{
						yield return loader;
						bytes = loader.bytes;
					}
				}
				else
				{
					Sington<CacheManager>.Instance().RemoveCache(resPath);
				}
				AssetBundleCreateRequest reqCreate = AssetBundle.LoadFromMemoryAsync(bytes);
				yield return reqCreate;
				AssetBundle bundle = reqCreate.assetBundle;

				if (null != bundle)
				{
					UnityEngine.Object[] allassets = null;
					// IS_LOAD_ASYNC of 0 or -1 loads synchronously; any other value loads across
					// frames.
					if(DefaultProperty.IS_LOAD_ASYNC == 0 || DefaultProperty.IS_LOAD_ASYNC == -1)
					{
						allassets = bundle.LoadAllAssets();
					}
					else
					{
						AssetBundleRequest request = bundle.LoadAllAssetsAsync();
						yield return request;
						allassets = request.allAssets;
					}
					// An empty result or a null first asset counts as a failed load and releases
					// everything the bundle created.
					if (null == allassets || allassets.Length < 1 || null == allassets[0])
					{
						EndLoading(key, cbAssetLoaded, res, userData, false);
						bundle.Unload(true);
					}
					else
					{
						UnityEngine.Object obj = null;
						// Scan from the end and take the first GameObject that has a MeshFilter on
						// itself or a child as the model.
						for (int i = allassets.Length - 1; i > -1; i--)
						{
							var tempGo = allassets[i] as GameObject;
							if (null == tempGo)
							{
								continue;
							}
							var mf = tempGo.GetComponent<MeshFilter>();
							var renderer = tempGo.transform.GetComponentInChildren<MeshFilter>();
							if (mf != null || renderer != null)
							{
								obj = tempGo;
								break;
							}
						}
						if (null != obj)
						{
							m_LoadedModels[key] = obj;
						}
						else if (allassets.Length >= 1 && null != (allassets[0] as Material))
						{
							string matName = allassets[0].name;
							// Every "_l" in the material name is removed, not only a suffix:
							// "wood_lite_l" becomes "woodite".
							if(matName.IndexOf("_l") > -1)
							{
								allassets[0].name = matName.Replace("_l", string.Empty);
							}
							m_LoadedMaterials[key] = allassets[0];
						}
						else
						{
							EndLoading(key, cbAssetLoaded, res, userData, false);
							bundle.Unload(true);
							yield break;
						}
						EndLoading(key, cbAssetLoaded, res, userData, true);
						// Unload(false) keeps the extracted assets alive in the dictionaries while
						// freeing the bundle itself.
						bundle.Unload(false);
					}
				}
				else
				{
					EndLoading(key, cbAssetLoaded, res, userData, false);
				}
			}
		}
        private void EndLoading(string key, OnAssetLoaded cb, Resource res, object userData, bool bSuccess)
		{
			if (null != cb)
			{
				cb(res, userData, bSuccess);
			}
			m_Loadings.Remove(key);
		}
        /// <summary>
        /// The limit is in megabytes; 1024 becomes 1,073,741,824 bytes. A limit of zero or less
        /// always reports over.
        /// </summary>
        public bool IsOverAvailPhysLimitOfCatch(int limit)//the limit unit is 1MB
        {
            if (limit <= 0)
            {
                return true;
            }
            var result = Win32Wrapper.GetGlobalMemoryStatus();
            ulong cacheLimit = (ulong)limit * 1024 * 1024;
            // A limit above total physical memory can never be reached, so it reports not over
            // instead of forcing a collection.
            if (cacheLimit > result.ullTotalPhys)
            {
                return false;
            }
            if (cacheLimit <= result.ullAvailPhys)
            {
                return false;
            }
            return true;
        }
		/// <summary>
		/// Caches the collection.
		/// </summary>
		/// <returns>IEnumerator.</returns>
		public IEnumerator CacheCollection(int gen = 0)
		{
			// Wait for the end of the frame so objects destroyed this frame are gone before unused
			// assets are scanned.
			yield return new WaitForEndOfFrame();
			List<string> keys = GetResourceKeysByGeneration(gen);
			if(keys.Count == 0)
			{
				yield break;
			}
			yield return Resources.UnloadUnusedAssets();
			bool bGcCollect = false;
			for (int i = 0; i < keys.Count; ++i)
			{
				string key = keys[i];
                // Permanent resources are skipped and keep both their asset and their reference
                // count entry.
                if (!m_lstPermanentRes.Contains(key))
                {
				    if (m_LoadedModels.ContainsKey(key))
				    {
                        bGcCollect = true;
					    var res = m_LoadedModels[key];
					    m_LoadedModels.Remove(key);
					    // DestroyImmediate with allowDestroyingAssets true is needed to destroy
					    // the loaded asset itself rather than a scene instance.
					    UnityEngine.Object.DestroyImmediate(res, true);
					    m_dicRefrenceCounts.Remove(key);
				    }
				    else if (m_LoadedMaterials.ContainsKey(key))
				    {
                        bGcCollect = true;
					    var res = m_LoadedMaterials[key];
					    m_LoadedMaterials.Remove(key);
					    UnityEngine.Object.DestroyImmediate(res, true);
					    m_dicRefrenceCounts.Remove(key);
				    }
                }
			}
			if(bGcCollect)
			{
                System.GC.Collect();
			}
			// A second unload picks up dependencies freed by the destroys and the GC above.
			yield return Resources.UnloadUnusedAssets();
		}
		/// <summary>
		/// Gets the resource keys by generation.
		/// </summary>
		/// <returns>List&lt;System.String&gt;.</returns>
		private List<string> GetResourceKeysByGeneration(int gen)
		{
			// Keys exist only for assets handed out at least once, so assets loaded but never
			// requested are never collected here.
			if (gen == -1)
			{
				return m_dicRefrenceCounts.Keys.ToList();
			}
			return m_dicRefrenceCounts.Where(v => v.Value == gen).Select(v => v.Key).ToList();
		}
		/// <summary>
		/// Loads the asset in the background: the load waits its turn in the load queue (three
		/// at a time) and runs as a coroutine of userData when given (an object that hosts
		/// coroutines), else of the SystemManager; userData is handed to the callback.
		/// </summary>
		public void LoadAssetAsync<T>(Resource res, OnAssetLoaded cbAssetLoaded = null, T userData = null) where T : class, ICoroutineTool
		{
			ICoroutineTool host = userData;
			Func<IEnumerator, Coroutine> starter;
			if (host != null)
				starter = host.StartCoroutine;
			else
				starter = SingtonWithComponent<SystemManager>.Instance().StartCoroutine;
			m_AyncLoads.Run(LoadAsset(res, cbAssetLoaded, userData), starter);
		}
		/// <summary>
		/// Clears the coroutine queue.
		/// </summary>
		public void ClearCoroutineQueue()
		{
			m_AyncLoads.Reset();
		}
		/// <summary>
		/// Gets the material object.
		/// </summary>
		/// <param name="strAssetPath">The string asset path.</param>
		/// <returns>Material.</returns>
		public Material GetMaterialObject(string strAssetPath)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(strAssetPath);
			if (m_LoadedMaterials.ContainsKey(name))
			{
				// Each call returns a new Instantiate copy and adds one reference; ReleaseRefrence
				// must be called once per copy for the count to reach zero.
				if(m_dicRefrenceCounts.ContainsKey(name))
				{
					++m_dicRefrenceCounts[name];
				}
				else
				{
					m_dicRefrenceCounts.Add(name, 1);
				}

				return UnityEngine.Object.Instantiate(m_LoadedMaterials[name]) as Material;
			}
			return null;
		}
		/// <summary>
		/// Determines whether [is loaded asset] [the specified asset path].
		/// </summary>
		/// <param name="assetPath">The asset path.</param>
		/// <returns><c>true</c> if [is loaded asset] [the specified asset path]; otherwise, <c>false</c>.</returns>
		public bool IsLoadedAsset(string assetPath)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(assetPath);
			if (m_LoadedMaterials.ContainsKey(name))
			{
				return true;
			}
			if (m_LoadedModels.ContainsKey(name))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Determines whether [is loaded asset] [the specified resource].
		/// </summary>
		/// <param name="res">The resource.</param>
		/// <returns><c>true</c> if [is loaded asset] [the specified resource]; otherwise, <c>false</c>.</returns>
		public bool IsLoadedAsset(Resource res)
		{
			return IsLoadedAsset(res.AssetPath);
		}
        /// <summary>
        /// Gets the loading object.
        /// </summary>
        /// <param name="eType">Type of the e.</param>
        /// <returns>GameObject.</returns>
        public GameObject GetLoadingObject(PlaceType eType)
        {
            switch (eType)
            {
                case PlaceType.Floor:
                // Doors and windows share the floor progress bar; prefabs load lazily once and
                // each call returns a fresh instance.
                case PlaceType.DoorAndWindow:
                    {
                        if (null == m_Progressbar_floor)
                        {
                            m_Progressbar_floor = Resources.Load<GameObject>(FLOOR_LOADING_BOX_PATH);
                        }
                        return UnityEngine.Object.Instantiate<GameObject>(m_Progressbar_floor);
                    }
                case PlaceType.Wall:
                    {
                        if (null == m_Progressbar_wall)
                        {
                            m_Progressbar_wall = Resources.Load<GameObject>(WALL_LOADING_BOX_PATH);
                        }
                        return UnityEngine.Object.Instantiate<GameObject>(m_Progressbar_wall);
                    }
                case PlaceType.Ceiling:
                case PlaceType.DropCeiling:
                    {
                        if (null == m_Progressbar_ceiling)
                        {
                            m_Progressbar_ceiling = Resources.Load<GameObject>(CEILING_LOADING_BOX_PATH);
                        }
                        return UnityEngine.Object.Instantiate<GameObject>(m_Progressbar_ceiling);
                    }
                // Place types without a progress bar return null, so callers must check.
                default:
                    return null;
            }
		}

		/// <summary>
		/// Gets the model object.
		/// </summary>
		/// <param name="strAssetPath">The string asset path.</param>
		/// <param name="loadName">Name of the load.</param>
		/// <returns>Object.</returns>
		public UnityEngine.Object GetModelObject(string strAssetPath, string loadName = null)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(strAssetPath);
			if (m_LoadedModels.ContainsKey(name))
			{
				// The count rises even when loadName matches no child and null is returned.
				if (m_dicRefrenceCounts.ContainsKey(name))
				{
					++m_dicRefrenceCounts[name];
				}
				else
				{
					m_dicRefrenceCounts.Add(name, 1);
				}
				if (null == loadName)
				{
					return UnityEngine.Object.Instantiate(m_LoadedModels[name]);
				}
				else
				{
					GameObject com = (m_LoadedModels[name] as GameObject);
					if (null != com)
					{
						var body = com.transform;
						int cnt = body.childCount;
						for (int i = 0; i < cnt; ++i)
						{
							// The first direct child whose name contains loadName is used, so a
							// short loadName can match an unintended child.
							if (body.GetChild(i).name.Contains(loadName))
							{
								var obj = UnityEngine.Object.Instantiate(body.GetChild(i).gameObject);
								// Prefix the instance with the model name so its name and mesh
								// name show which model it came from.
								obj.name = com.name + "." + obj.name;
								var tempMesh = obj.GetComponent<MeshFilter>();
								if(tempMesh != null)
								{
									tempMesh.mesh.name = obj.name;
								}
								return obj;
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Releases the refrence.
		/// </summary>
		/// <param name="strAssetPath">The string asset path.</param>
		public void ReleaseRefrence(string strAssetPath)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(strAssetPath);
			// The count never goes below zero, and a key that is not tracked is ignored.
			if (m_dicRefrenceCounts.ContainsKey(name) && m_dicRefrenceCounts[name] > 0)
			{
				--m_dicRefrenceCounts[name];
			}
		}
		/// <summary>
		/// Gets the resources by unique identifier.
		/// </summary>
		/// <param name="guid">The unique identifier.</param>
		/// <returns>Resource.</returns>
		public Resource GetResourcesByGuid(string guid)
		{

			Dictionary<string, object> conditions = new Dictionary<string, object>();
			conditions.Add("Guid", guid);
            string tableName = TableBase.GetTableName<Resource>();
            return Sington<DatabaseHelper>.Instance().SelectDataOne<Resource>(tableName, conditions);
		}

		/// <summary>
		/// Gets the group resources by unique identifier.
		/// </summary>
		/// <param name="guid">The unique identifier.</param>
		/// <returns>GroupResource.</returns>
		public GroupResource GetGroupResourcesByGuid(string guid)
		{

			Dictionary<string, object> conditions = new Dictionary<string, object>();
			conditions.Add("Guid", guid);
			return Sington<DatabaseHelper>.Instance().SelectDataOne<GroupResource>("GroupResource", conditions);
		}

		/// <summary>
		/// Gets the goods item by unique identifier.
		/// </summary>
		/// <param name="guid">The unique identifier.</param>
		/// <returns>GoodsItem.</returns>
		public GoodsItem GetGoodsItemByGuid(string guid)
		{
			Dictionary<string, object> conditions = new Dictionary<string, object>();
			conditions.Add("ResGuid", guid);
			return Sington<DatabaseHelper>.Instance().SelectDataOne<GoodsItem>("GoodsItem", conditions);
		}

        [Console]
        static void GC()
        {
            Sington<MinoLix.Game.HouseManager.House>.Instance().Destroy(true);
            // Console command: destroys the house first so its instances drop, then collects every
            // non-permanent asset.
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(Sington<ResourceManager>.Instance().CacheCollection(-1));
        }
	}
}
