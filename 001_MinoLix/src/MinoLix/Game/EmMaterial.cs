/*
 * Wraps a Unity Material identified by an asset ID, tracks its loading through LoadState, and
 * writes or reads its ID, name and business to XML. AsyncLoad is a coroutine that downloads the
 * resource info and then the file when the asset is not on disk, and then asks ResourceManager to
 * load it. OnAssetLoaded and InitFromRes then mark the material Loaded and record the asset path.
 * The material property lazily fetches the Material from the ResourceManager cache by that path,
 * falling back to a shared loading placeholder. An empty asset ID means the material comes from
 * DefaultProperty by name instead. Destroyable records whether this object holds a cache reference
 * or its own instance that Destroy must release.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;
using MinoLix.ResManager;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using PritaDex.Utility;
using MinoLix.Net;
using MinoLix.Tool;
using MinoLix.HUD;

namespace MinoLix.Game
{
    public class EmMaterial
    {
        private string m_ResPath = null;
        private Material m_LoadedMaterial = null;
        private bool m_bDestroyable = false;
        /// <summary>
        /// Shared placeholder, loaded from Resources on first access. IsEmpty treats it as empty,
        /// so Destroy never touches it.
        /// </summary>
        private static Material s_LoadingMaterial = null;

		public enum LoadState
		{
			Initialize,  	// 初始状态
			DwnInfo,		// 正在下载info
			CheckInfo, 		// 下载info成功，检查
			DwnRes,			// 正在下载资源
			LoadingRes,		// 正在加载资源
			Loaded,			// 加载成功
			Failed,			// 加载失败
		}
        /// <summary>
        /// Checks such as "&lt; Loaded" depend on declaration order. In-progress states must stay
        /// before Loaded, and Failed comes after it.
        /// </summary>
        private LoadState m_eLoadState = LoadState.Initialize;

        private string ResPath
        {
            get { return m_ResPath;}
            set { m_ResPath = value; }
        }

        private bool Destroyable
        {
        	get { return m_bDestroyable; }
        	set { m_bDestroyable = value; }
        }

        public static Material LOADING_MATERIAL
        {
            get
            {
                if (null == s_LoadingMaterial)
                {
                    s_LoadingMaterial = Resources.Load("Materials/Material-Loading") as Material;
                }
                return s_LoadingMaterial;
            }
        }

        public LoadState CurrentState
        {
        	get { return m_eLoadState; }
        	set { m_eLoadState = value; }
        }

        public bool IsEmpty()
        {
            return m_LoadedMaterial == null || m_LoadedMaterial == LOADING_MATERIAL;
        }

        public Material material
        {
            get
            {
            	// Initialize and in-progress states return null. Failed is declared after Loaded,
            	// so a failed material passes this check and ends at the cache lookup or the
            	// placeholder.
            	if (CurrentState < LoadState.Loaded)
            		return null;

                if (m_LoadedMaterial != null)
                {
                    return m_LoadedMaterial;
                }

                // A cache hit makes this instance responsible for releasing the reference in
                // Destroy. A miss stores the placeholder, and because the field is then non-null,
                // later reads return the placeholder without looking up the cache again.
                Material mat = string.IsNullOrEmpty(ResPath) ? null : ResourceManager.Instance().GetMaterialObject(ResPath);
                if (mat != null)
                {
                    m_LoadedMaterial = mat;
                    Destroyable = true;
                }
                else
                {
                	// 资源管理器缓存中无此材质
                    m_LoadedMaterial = LOADING_MATERIAL;
                    Destroyable = false;
                }

                return m_LoadedMaterial;
            }
        }

        public void Destroy()
        {
            if (!IsEmpty() && Destroyable)
            {
                ResourceManager.Instance().ReleaseRefrence(ResPath);
                UnityEngine.Object.Destroy(m_LoadedMaterial);

                // CurrentState is left unchanged. A Loaded material that has been destroyed is
                // fetched from the cache again on the next material read.
                m_LoadedMaterial = null;
            }
        }

        public IEnumerator AsyncLoad()
        {
        	// A caller arriving while a load is in progress polls every frame until Loaded or
        	// Failed and starts nothing new. Calls made in the Loaded or Failed state restart the
        	// whole load.
        	if (CurrentState > LoadState.Initialize && CurrentState < LoadState.Loaded)
        	{
        		// 正在加载中，等待加载结束
        		while (CurrentState < LoadState.Loaded)
        			yield return 0;
        		yield break;
        	}
        	
        	CurrentState = LoadState.DwnInfo;
        	
        	// An empty asset ID resolves synchronously from the default materials by name; an
        	// empty name as well gives Failed.
        	if (string.IsNullOrEmpty(m_strAssetID))
        	{
        		// 当 AssetID 为空时，加载材质球库里的默认材质
        		if (string.IsNullOrEmpty(m_strMatName))
        		{
        			CurrentState = LoadState.Failed;
        			yield break;
        		}
        		
        		LoadDefaultMaterial(m_strMatName);
        		yield break;
        	}
        	
        	bool bDwnInfoFirst = false;						// 是否需要先下载info
        	Resource res =  ResourceManager.Instance().GetResourcesByGuid(m_strAssetID);
        	// Info is downloaded only when the GUID is unknown or no file exists at the
        	// level-specific asset path.
        	if (res == null || !System.IO.File.Exists(res.GetAssetPathByLevel()))
        	{
        		bDwnInfoFirst = true;
        	}
        	
        	bool bLoadedAsset = false;
        	if (!bDwnInfoFirst)
        	{
        		bLoadedAsset = ResourceManager.Instance().IsLoadedAsset(res);
        	}

        	// When the file is already on disk, both downloads are skipped and loading starts
        	// straight from the file.
        	if (!bLoadedAsset && bDwnInfoFirst)
        	{      
        		DownloadResInfo infoGetter = DownloadResInfo.PostRequestDownloadResInfo(m_strAssetID);
        		yield return new AsyncNetOp(infoGetter);
        		CurrentState = LoadState.CheckInfo;
        		
        		if (!infoGetter.IsUploadSuccess())
        		{
        			UIHelper.Instance().LogMessage("资源信息请求失败！ " + m_strAssetID, MessageColor.Black);
        			Debug.LogError("[HSMaterial] can not download material info (" + m_strAssetID + ") : " + infoGetter.GetErrorMsg());
        			
        			CurrentState = LoadState.Failed;
        			yield break;
        		}

        		res = infoGetter.GetResource();

        		// check sometime
        		if (res == null)
        		{
        			Debug.LogError("[HSMaterial] can not get material info (" + m_strAssetID + ") : Unknown exception!");
        			CurrentState = LoadState.Failed;
        			yield break;
        		}

        		// download it
        		CurrentState = LoadState.DwnRes;
        		DownloadRes downloader = DownloadRes.PostDowloadRes(res, "");
        		yield return new AsyncNetOp(downloader);
        		// A reported success still counts as failure if the file is not at the
        		// level-specific asset path.
        		if (!downloader.IsDownloadSuccess() || !System.IO.File.Exists(res.GetAssetPathByLevel()))
        		{
        			Debug.LogError("[HSMaterial] can not download material (" + m_strAssetID + ") : " + downloader.GetErrorMsg());
        			
        			CurrentState = LoadState.Failed;
        			yield break;
        		}
        	}

            // Load From File
            CurrentState = LoadState.LoadingRes;
            // The final Loaded or Failed state is set in OnAssetLoaded, not here.
            yield return ResourceManager.Instance().LoadAsset(res, OnAssetLoaded, null);
        }

        private void OnAssetLoaded(Resource res, object userData, bool bSuccess)
		{
			if (bSuccess)
			{
				InitFromRes(res);
			}
			else
			{
				CurrentState = LoadState.Failed;
			}
		}

		private void InitFromRes(Resource res)
		{
			if (res == null)
			{
				CurrentState = LoadState.Failed;
				return;
			}
			
            // Loaded is set before material is read, because the getter returns null for states
            // below Loaded. The getter then resolves ResPath through the cache.
            CurrentState = LoadState.Loaded;
            ResPath = res.GetAssetPathByLevel();
            
            // material loaded
            if (material == null)
            {
            	CurrentState = LoadState.Failed;
            }
            
            // 在这里设置name是为了适应老版本（那时name只有32字节）， 新版中放在info里
            if (string.IsNullOrEmpty(m_strMatName))
            {
            	string oldMatName = StaticFuncs.ResourceNameOfInstance(material.name);
	            string pre32Name = System.IO.Path.GetFileNameWithoutExtension(ResPath);

	            if (!oldMatName.Contains("."))
	            {
	                material.name = pre32Name + "." + material.name;
	            }
	            else if (pre32Name.Length >= 32)
	            {
	                material.name = pre32Name.Substring(0, 32) + material.name.Substring(material.name.IndexOf("."));
	            }
	            
	            m_strMatName = oldMatName;
            }
            
            // business
            if (string.IsNullOrEmpty(m_strBussiness))
            {
            	m_strBussiness = res.Description;
            }
		}

		public string AssetID
		{
			get {
				return m_strAssetID;
			}
		}
		
		public string Name
		{
			get {
				return m_strMatName;
			}
		}
		
		public string Bussiness
		{
			get {
				return m_strBussiness;
			}
		}
		
		public EmMaterial()
		{
		}
		
		/// <summary>
		/// Leaves the state at Initialize, so AsyncLoad must run before material returns anything.
		/// </summary>
		public EmMaterial(string assetID)
		{
			m_strAssetID = assetID;
		}
		
		public EmMaterial(Resource res)
		{
			if (res == null)
				return;
			
			m_strAssetID = res.Guid;
		}
		
		/// <summary>
		/// With an empty asset ID the default material is resolved at once, and no AsyncLoad is
		/// needed.
		/// </summary>
		public EmMaterial(string assetID, string name, string bussiness)
		{
			m_strMatName = name;
			m_strAssetID = assetID;
			m_strBussiness = bussiness;
            
            if (string.IsNullOrEmpty(m_strAssetID))
            {
            	LoadDefaultMaterial(m_strMatName);
            }
		}
		
		/// <summary>
		/// Wraps an existing Material without owning it, so Destroy will neither release nor
		/// destroy it.
		/// </summary>
		public EmMaterial(Material mat, string assetID, string name, string bussiness)
		{
			m_LoadedMaterial = mat;
			Destroyable = false;
			CurrentState = (mat != null) ? LoadState.Loaded : LoadState.Failed;

			m_strMatName = name;
			m_strAssetID = assetID;
			m_strBussiness = bussiness;
		}
		
		/// <summary>
		/// These default to empty strings, so the IsNullOrEmpty checks send objects with no asset
		/// ID to the default-material path.
		/// </summary>
		private string m_strAssetID = "";
		private string m_strMatName = "";
		private string m_strBussiness = "";

        /// <summary>
        /// Returns null unless Loaded. Owned materials are instantiated again, so each copy can
        /// destroy its own. Shared ones, such as defaults, are reused as they are.
        /// </summary>
        public EmMaterial DeepCopy()
        {
        	if (CurrentState != LoadState.Loaded)
        		return null;
        	
            EmMaterial mat = new EmMaterial(m_strAssetID, m_strMatName, m_strBussiness);
            mat.ResPath = ResPath;
            // If the Material has not been fetched yet, the copy only gets ResPath and fetches it
            // lazily through the material getter.
            if (m_LoadedMaterial != null)
            {
            	if (Destroyable)
            	{
	                mat.m_LoadedMaterial = UnityEngine.Object.Instantiate(m_LoadedMaterial) as Material;
	                mat.Destroyable = true;
	            }
	            else
	            {
	            	mat.m_LoadedMaterial = m_LoadedMaterial;
	                mat.Destroyable = false;
	            }
            }

			mat.CurrentState = LoadState.Loaded;
            return mat;
        }

        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateNode(doc, parent, "AssetID", m_strAssetID);
            XmlWrapper.CreateNode(doc, parent, "Name", m_strMatName);
            XmlWrapper.CreateNode(doc, parent, "Business", m_strBussiness);
        }

        /// <summary>
        /// Returns false only for a null parent. A non-empty asset ID leaves the state unchanged,
        /// so AsyncLoad is still needed.
        /// </summary>
        public bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            if (parent == null)
                return false;
			
            m_strAssetID = XmlWrapper.GetNodeValue(parent, "AssetID");
            m_strMatName = XmlWrapper.GetNodeValue(parent, "Name");
            m_strBussiness = XmlWrapper.GetNodeValue(parent, "Business");
            
            if (string.IsNullOrEmpty(m_strAssetID))
            {
            	LoadDefaultMaterial(m_strMatName);
            }
            
            return true;
        }
        
        /// <summary>
        /// Default materials are shared, so they are marked not destroyable.
        /// </summary>
        private void LoadDefaultMaterial(string name)
        {
	   		m_LoadedMaterial = DefaultProperty.GetDefaultMaterial(name);
	        CurrentState = (m_LoadedMaterial != null) ? LoadState.Loaded : LoadState.Failed;
			Destroyable = false;
        }
    }
}
