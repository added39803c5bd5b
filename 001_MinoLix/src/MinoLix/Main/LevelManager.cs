using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MinoLix.ResManager;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

namespace MinoLix.Main
{
    class LevelManager : Sington<LevelManager> 
    {
        GameObject m_objSky = null;
        /// <summary>
        /// Only ShowLevel reads this, so setting it changes nothing until the next ShowLevel call.
        /// </summary>
        private bool m_bForceHideOutDoorSky = false;//强行隐藏阳光布光
        private string m_CurrentSkyName = "";
        private bool m_bVisible = true;
        bool m_bShowSun = true;


        private bool m_IsLoadingSkyBox = false;
        private Coroutine m_SkyBoxCoroutine;
        private OutDoorType m_loadOutDoorType = OutDoorType.Hide;

        Dictionary<OutDoorType, GameObject> m_dicObjSky = new Dictionary<OutDoorType, GameObject>();

        public string GetOutdoorName()
        {
            return this.m_CurrentSkyName;
        }

        /// <summary>
        /// 强制打开或隐藏阳光布光,默认ｆａｌｓｅ
        /// </summary>
        public bool ForceHideOutDoorSky
        {
            get
            {
                return this.m_bForceHideOutDoorSky;
            }
            set
            {
                this.m_bForceHideOutDoorSky = value;
            }
        }
        /// <summary>
        /// Hide keeps the current sky object and only hides it. Day and Night reuse a cached object
        /// or start one async load. Requests made while a load is in progress are ignored.
        /// </summary>
        public void LoadOutDoor(OutDoorType type)
        {
            string strOutDoorPath = "";
            switch (type)
            {
                case OutDoorType.Day:
                    strOutDoorPath = FilePathMgr.FilePathManager.GetStreamingAssetPath(DefaultProperty.DAY_SKY_PATH);
                    break;
                case OutDoorType.Night:
                    strOutDoorPath = FilePathMgr.FilePathManager.GetStreamingAssetPath(DefaultProperty.NIGHT_SKY_PATH);
                    break;
                case OutDoorType.Hide:
                    this.ShowLevel(false, true);
                    return;
            }
             
            if (!string.IsNullOrEmpty(strOutDoorPath))
            {
                 
                // The old sky is deactivated first. m_objSky stays null during an async load,
                // which makes PrivateShowLevel wait.
                if (null != this.m_objSky)
                { 
                    m_objSky.SetActive(false);
                    m_objSky = null;
                    m_CurrentSkyName = "";
                }
                GameObject sky = GetSkyObject(type);
                if (null != sky)
                {
                    m_objSky = sky;
                    m_objSky.SetActive(m_bVisible);
                    m_CurrentSkyName = strOutDoorPath;
                    UpdateSunVisibility();
                }
                else
                {
                    if (!m_IsLoadingSkyBox)
                    {
                        m_IsLoadingSkyBox = true;
                        // The type is remembered so the loaded object is cached under the right
                        // key.
                        m_loadOutDoorType = type;
                        DatabaseTableObj.Resource resouce = new DatabaseTableObj.Resource();
                        resouce.SetCurtomPath(strOutDoorPath);
                        ResourceManager.Instance().LoadAssetAsync<ICoroutineTool>(resouce, OnOutdoorLoaded);
                    }
                }
            }
        }
        public GameObject GetSkyObject()
        {
            return this.m_objSky;
        }

        public void ShowLevel(bool bVisible, bool bShowSun = true)
        {
            // The force-hide flag overrides the requested visibility.
            m_bVisible = bVisible && !m_bForceHideOutDoorSky;
            m_bShowSun = bShowSun;
            // Only one pending show coroutine exists; a newer call replaces the older one.
            if (m_SkyBoxCoroutine != null)
            {
                SingtonWithComponent<SystemManager>.Instance().StopCoroutine(m_SkyBoxCoroutine);
            }
            m_SkyBoxCoroutine = SingtonWithComponent<SystemManager>.Instance().StartCoroutine(PrivateShowLevel(m_bVisible));
        }

        IEnumerator PrivateShowLevel(bool bVisible)
        {
            // Polls each frame until a sky exists, so a ShowLevel call made during a load takes
            // effect once loading finishes.
            while (null == m_objSky)
            {
                yield return null;
            }
            m_objSky.SetActive(bVisible);
            UpdateSunVisibility();
        }

        void  UpdateSunVisibility()
        {
            // The sun is shown only when the sky path contains "day" (case-sensitive) and
            // m_bShowSun is set.
            if (m_CurrentSkyName.Contains("day") && m_bShowSun)
            {
                SingtonWithComponent<SystemManager>.Instance().m_Sun.SetActive(true);
            }
            else
            {
                SingtonWithComponent<SystemManager>.Instance().m_Sun.SetActive(false);
            }
        }

        private void OnOutdoorLoaded(DatabaseTableObj.Resource res, object userData, bool bSuccess)
        {
            if(!bSuccess)
            {
                // Clearing the flag on failure lets a later LoadOutDoor try again.
                m_IsLoadingSkyBox = false;
                return;
            }
            
            InstantiateAssetManager.Instance().AddItem(new InstantiateItem(res,userData,OutdoorLoaded));
           }
        private void OutdoorLoaded(DatabaseTableObj.Resource res, object userData)
        {
            string path = res.GetAssetPathByLevel();
            //防止再次加载
            var obj = ResourceManager.Instance().GetModelObject(path);
            if (obj != null)
            {
                m_objSky = obj as GameObject;
                if (m_objSky != null)
                {
                    m_CurrentSkyName = path;
                    UpdateSunVisibility();
                    m_objSky.SetActive(m_bVisible);
                    AddSkyObject(m_loadOutDoorType,m_objSky);
                    m_IsLoadingSkyBox = false;
                }
            }
        }

        private GameObject GetSkyObject(OutDoorType type)
        {
            if(m_dicObjSky.ContainsKey(type))
            {
                return m_dicObjSky[type];
            }
            return null;
        }

        private void AddSkyObject(OutDoorType type,GameObject obj)
        {
            // The first object stored per type is kept; later ones do not replace it.
            if (!m_dicObjSky.ContainsKey(type))
            {
                m_dicObjSky.Add(type,obj);
            }
        }
    }
}
