/*
 * Tracks the cupboard editor's selection, camera and render flags, and per-resource download
 * progress keyed by GUID. Progress lives in one static dictionary shared by every instance, and
 * registration, updates, reads and snapshots of it all lock m_objSync. Each progress update
 * notifies the cupboard web and replace views when they are visible, then this model. A read that
 * finds progress at 1 or above removes the entry, so a finished download reports -1, the same as
 * an untracked GUID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.CupboardTool
{
    public class CupboardEditModel : CupboardUploadModel
    {
        // 门正面的开关状态
        private Dictionary<MinoLix.Game.CupboardItem, bool> m_OpenState;
        public Dictionary<MinoLix.Game.CupboardItem, bool> DoorfaceOpenStateMap
        {
            get {
                return m_OpenState;
            }
            set {
                m_OpenState = value;
            }
        }

        private MinoLix.Game.Main.Group m_SelectedGroup;

        /// <summary>
        /// Static, so all instances read and write the same progress table; assigning DicDownload
        /// swaps it for every instance.
        /// </summary>
        public static Dictionary<string, float> m_dicDownload = new Dictionary<string, float>();
        public Dictionary<string, float> DicDownload
        {
            get {
                return m_dicDownload;
            }
            set {
                m_dicDownload = value;
            }
        }

        public MinoLix.Game.Main.Group GetCurGroup()
        {
            return m_SelectedGroup;
        }

        private bool m_IsRendering = false;  //制作渲染图标志

        /// <summary>
        /// True only when the rendering flag is set and the state manager's current state is a
        /// CupOLState.
        /// </summary>
        public bool IsRenderingOverLook()
        {
            if (m_IsRendering)
            {
                MinoLix.StatMgr.BaseState baseState = Sington<MinoLix.StatMgr.StateMgr>.Instance().GetCurState();
                return (baseState is CupOLState);
            }

            return false;
        }

        private bool m_bDrawCamera = true;
        public bool IsDrawCamera
        {
            get { return m_bDrawCamera; }
            set { m_bDrawCamera = value; }
        }

        public bool m_bShowCtrlPanel = false;

        /// <summary>
        /// Whatever was selected before, the argument ends up stored, null included.
        /// </summary>
        public void SetSelectedGroup(MinoLix.Game.Main.Group group)
        {
            m_SelectedGroup = null;
            if (m_SelectedGroup != group)
            {
                m_SelectedGroup = group;
            }
        }

        private bool m_bIsCameraSwitch;
        /// <summary>
        /// The dictionary write happens under the lock, but the view notifications run after the
        /// lock is released.
        /// </summary>
        public void SetResDowloadProgress(string guid, float progress)
        {
            lock (m_objSync)
            {
                DicDownload[guid] = progress;
            }

            if (Sington<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.WebPage.CupboardWebView>().IsVisible())
            {
                Sington<MinoLix.UIMgr.UIController>.Instance()
                    .GetView<MinoLix.WebPage.CupboardWebView>()
                    .GetModel()
                    .PostChanged();
            }

            if (Sington<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.WebPage.CupboardReplaceView>().IsVisible())
            {
                Sington<MinoLix.UIMgr.UIController>.Instance()
                    .GetView<MinoLix.WebPage.CupboardReplaceView>()
                    .GetModel()
                    .PostChanged();
            }

            PostChanged();
        }
        /// <summary>
        /// A group resource with this GUID decides alone: any UpdateTime difference means an
        /// update. Otherwise, a catalog resource with an equal UpdateTime means no update; a
        /// missing one or a differing time returns true.
        /// </summary>
        public bool IsDownloadUpdate(MinoLix.DatabaseTableObj.Resource res)
        {
            MinoLix.DatabaseTableObj.Resource resTmp = null;
            lock (m_objSync)
            {
                // 组装
                resTmp = Sington<MinoLix.ResManager.ResourceManager>.Instance().GetGroupResourcesByGuid(res.Guid);
                if (resTmp != null)
                {
                    if (resTmp.UpdateTime != res.UpdateTime)
                    {
                        return true;
                    }

                    return false;
                }

                // 目录资源
                resTmp = Sington<MinoLix.ResManager.ResourceManager>.Instance().GetResourcesByGuid(res.Guid);
                if (resTmp != null)
                {
                    if (resTmp.UpdateTime == res.UpdateTime)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Example: a stored 0.4 returns 0.4; a stored 1.0 removes the entry and returns -1, as
        /// does an unknown GUID.
        /// </summary>
        public float GetResDowloadProgress(string guid)
        {
            lock (m_objSync)
            {
                float progress = 0;
                if (DicDownload.TryGetValue(guid, out progress))
                {
                    if (DicDownload[guid] >= 1)
                    {
                        RemoveDownloadResource(guid);
                        return -1;
                    }

                    return progress;
                }
                return -1;
            }
        }

        /// <summary>
        /// Takes no lock itself; the caller in GetResDowloadProgress already holds m_objSync.
        /// </summary>
        public void RemoveDownloadResource(string guid)
        {
            if (DicDownload.ContainsKey(guid))
            {
                DicDownload.Remove(guid);
            }
        }

        /// <summary>
        /// Reading is one-shot: a set flag yields true once and is cleared, so the next read
        /// returns false.
        /// </summary>
        public bool IsCameraSwitch
        {
            get
            {
                if (m_bIsCameraSwitch)
                {
                    m_bIsCameraSwitch = false;
                    return true;
                }
                return m_bIsCameraSwitch;
            }
            set { m_bIsCameraSwitch = value; }
        }

        public Dictionary<string, float> GetDownloadProgress()
        {
            lock (m_objSync)
            {
                // A copy lets callers iterate without holding the lock while downloads keep
                // updating.
                var launcher = new Dictionary<string, float>();
                foreach (var pair in DicDownload)
                {
                    launcher[pair.Key] = pair.Value;
                }
                return launcher;
            }
        }

        /// <summary>
        /// An existing entry keeps its current progress; only new GUIDs are added with resData.
        /// </summary>
        public void RegistGuidResDownload(string guid, float resData)
        {
            lock (m_objSync)
            {
                if (!DicDownload.ContainsKey(guid))
                {
                    DicDownload.Add(guid, resData);
                }
            }
        }

        public bool IsMoving;
    }
}
