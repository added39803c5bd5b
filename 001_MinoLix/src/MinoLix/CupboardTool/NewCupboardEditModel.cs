/*
 * Keeps state for the new cupboard edit view: a copied-on-read category list, the first-level
 * category id and level, per-guid download progress, goods pagers cached by category id, the
 * selected cupboard and UI flags. GetResDowloadProgress reports progress and drops finished
 * entries. IsDownloadUpdate decides whether a resource must be fetched again by comparing it with
 * the database copy, and removes a stale local asset when it does. GoodsPager keeps one pager per
 * category and points GoodsItemPager at the one last used, and ResetPageSize acts on that pager.
 */
using MinoLix.UIMgr;
using MinoLix.Game.Main;
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Edit3D;
using MinoLix.StatMgr;
using MinoLix.Game.States;
using PritaDexWrapper.VO;
using MinoLix.Tool;
using MinoLix.ResManager;
using PritaDex.Utility;

namespace MinoLix.CupboardTool
{
    public class NewCupboardEditModel : UIModel, ModelInterface
    {
        private List<NewCupboardGoods> m_GoodsCategroy = new List<NewCupboardGoods>();
        private object m_objSync = new object();
        /// <summary>
        /// Maps a resource guid to its download progress. A value of 1 or more counts as finished.
        /// </summary>
        private Dictionary<string, float> m_dicDownload = new Dictionary<string, float>();
        private string m_firstCatId;
        private int m_Level;

        private bool m_bDrawCamera = true;
        public Dictionary<string, float> DicDownload
        {
            get { return m_dicDownload; }
            set { m_dicDownload = value; }
        }

        /// <summary>
        /// Returns a copy, so callers can iterate it while another thread replaces the list.
        /// </summary>
        public List<NewCupboardGoods> GetGoodsCategory()
        {
            List<NewCupboardGoods> list = new List<NewCupboardGoods>();
            lock (this)
            {
                list.AddRange(m_GoodsCategroy);
            }
            return list;
        }

        public void SetGoodsCategory(List<NewCupboardGoods> categories)
        {
            lock (this)
            {
                m_GoodsCategroy.Clear();
                m_GoodsCategroy.AddRange(categories);
            }
        }

        public void SetFirstCatId(string id, int level)
        {
            lock (m_objSync)
            {
                m_firstCatId = id;
                m_Level = level;
            }
        }

        public string GetFirstCatId()
        {
            lock (m_objSync)
            {
                return m_firstCatId;
            }
        }

        public bool IsDrawCamera
        {
            get { return m_bDrawCamera; }
            set { m_bDrawCamera = value; }
        }

        public int GetLevel()
        {
            lock (m_objSync)
            {
                return m_Level;
            }
        }

        private PagerList<GoodsItem> m_GoodsItemPager;
        public PagerList<GoodsItem> GoodsItemPager
        {
            get
            {
                lock (m_objSync)
                {
                    return m_GoodsItemPager;
                }
            }
            set
            {
                lock (m_objSync)
                {
                    m_GoodsItemPager = value;
                }
            }
        }

        //判断下载模型是否是最新值
        public bool IsDownloadUpdate(Resource res)
        {
            lock (m_objSync)
            {
                //根据编辑模型的guid去数据库中查询
                Resource findRes = Sington<ResourceManager>.Instance().GetResourcesByGuid(res.Guid);
                if (findRes != null)
                {
                    string assetPath = findRes.GetAssetPathByLevel();
                    if (!System.String.IsNullOrEmpty(assetPath) && findRes.UpdateTime == res.UpdateTime && System.IO.File.Exists(assetPath))
                    {
                        return false;
                    }
                    else
                    {
                        if (System.IO.File.Exists(assetPath))
                        {
                            EmFile.Delete(assetPath);
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// 获取当前资源下载进度
        /// </summary>
        /// <returns></returns>
        public float GetResDowloadProgress(string guid)
        {
            lock (m_objSync)
            {
                float fVal = 0.0f;
                if (DicDownload.TryGetValue(guid, out fVal))
                {
                    if (DicDownload[guid] >= 1.0f)
                    {
                        RemoveDownloadResource(guid);
                        return -1.0f;
                    }
                    else
                    {
                        return fVal;
                    }
                }
                else
                {
                    return -1.0f;
                }
            }
        }

        /// <summary>
        /// 下载完成后将其移除字段
        /// </summary>
        /// <param name="guid"></param>
        public void RemoveDownloadResource(string guid)
        {
            // Takes no lock of its own; GetResDowloadProgress calls it while already holding
            // m_objSync. An unknown guid is ignored.
            if (DicDownload.ContainsKey(guid))
            {
                DicDownload.Remove(guid);
            }
        }

        /// <summary>
        /// 橱柜渲染
        /// </summary>
        /// <returns></returns>
        private bool m_IsRendering = false;
        public bool IsRenderingOverLook()
        {
            // True only when the rendering flag is set and the current state is OverlookState.
            return m_IsRendering && Sington<StateMgr>.Instance().GetCurState() is OverlookState;
        }

        public bool GetRenderingState()
        {
            return m_IsRendering;
        }

        /// <summary>
        /// 选中橱柜
        /// </summary>
        private CupboardItem m_SelectedCup;
        public CupboardItem GetSelected()
        {
            return m_SelectedCup;
        }

        public void ClearSelected()
        {
            m_SelectedCup = null;
        }

        /// <summary>
        /// The field is cleared first, so the comparison succeeds for any non-null cup. Even
        /// reselecting the same cupboard stores it again and refreshes NewCupboardEditView. Passing
        /// null leaves the selection cleared and skips the refresh.
        /// </summary>
        public void SetSelectedCup(CupboardItem cup)
        {
            m_SelectedCup = null;

            if (m_SelectedCup != cup)
            {
                m_SelectedCup = cup;
                Sington<UIController>.Instance().GetView<NewCupboardEditView>().InitData();
            }
        }

        //物品分页
        private Dictionary<string, PagerList<GoodsItem>> m_dicPager = new Dictionary<string, PagerList<GoodsItem>>();
        /// <summary>
        /// A null or empty category sets the current pager and returns without using the cached
        /// lookup.
        /// </summary>
        public void GoodsPager(IList<GoodsItem> lists, string categoryId, int total, int pageIndex = 1, int pageSize = 12)
        {
            PagerList<GoodsItem> pager = null;
            if (string.IsNullOrEmpty(categoryId))
            {
                pager = new PagerList<GoodsItem>(lists, total, pageIndex, pageSize, categoryId);
                GoodsItemPager = pager;
                return;
            }

            // A pager that is already cached is updated in place with the new items, total and
            // page index. The pageSize argument is ignored here, so the page size set when the
            // pager was created stays.
            if (m_dicPager.ContainsKey(categoryId))
            {
                m_dicPager.TryGetValue(categoryId, out pager);
                pager.TotalItemCount = total;
                pager.GetPageList = lists;
                pager.CurrentPageIndex = pageIndex;
                GoodsItemPager = pager;
                return;
            }
            //第一次进来添加分页
            pager = new PagerList<GoodsItem>(lists, total, pageIndex, pageSize, categoryId);
            GoodsItemPager = pager;
            m_dicPager.Add(categoryId, pager);
        }

        private bool m_bIsCameraSwitch = false;
        /// <summary>
        /// Reading this property consumes the flag: after it is set to true, the next read returns
        /// true and resets it, and later reads return false until it is set again.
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
                else
                {
                    return false;
                }
            }
            set { m_bIsCameraSwitch = value; }
        }

        /// <summary>
        /// These public flags are read and written directly by the view, with no locking.
        /// </summary>
        public bool m_bShowCtrlPanel;        
        public bool m_bDecorativeLightIsOn = true;
        public bool m_bIsDctLightInteractive = true;
        public bool m_bIsShowFurniture = true;

        /// <summary>
        /// 重置PageSize为默认值
        /// </summary>
        public void ResetPageSize()
        {
            // Acts on whichever pager GoodsPager or the setter installed last, so GoodsItemPager
            // must already be set.
            GoodsItemPager.PageSize = 12;
        }
    }
}
