/*
 * Holds the state for uploading a composed cupboard. The selected items are split into one main
 * item and a list of sub-items, and the main item's size seeds the width, height and depth. Text
 * picked in the view's dropdowns is mapped to category and brand ids through lists that callers
 * must fill first with SetGoodsCategory and SetCupboardBrand(List). SetSelectCupboardParts has to
 * run before SpawnGroup, which builds a Group from the stored parts and fields. UploadCupboardInfo
 * then turns that group's details into JSON and hands them, with the image path, to an uploader.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using MinoLix.DatabaseTableObj;
using System.Collections.Generic;
using LitJson;
using MinoLix.Impl;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.ResManager;
using MinoLix.Game.Main;
using MinoLix.StatMgr;
using System.Linq;
using UnityEngine;

namespace MinoLix.CupboardTool
{
    public class CupboardUploadModel : UIModel
    {
        /// <summary>
        /// Null until SetSelectCupboardParts runs; afterwards it holds every selected item except
        /// the main one.
        /// </summary>
        private List<CupboardItem> m_subObj3Ds;
        private CupboardItem m_mainObj3D;
        //橱柜品牌列表
        public List<Brand> m_CupboardBrand = new List<Brand>();
        public List<GoodsCategory> m_GoodsCategroy = new List<GoodsCategory>();
        public List<GoodsCategory> m_BtnCategroy = new List<GoodsCategory>();

        /// <summary>
        /// Path sent with the upload as the cupboard picture; it stays empty until SetTexture is
        /// called.
        /// </summary>
        public string m_strImagePath = "";
        public string m_strName;
        public string m_strType;
        public string m_strBrandId;
        public Texture2D m_RawTexture;

        //上传三围属性
        public float m_fWidth;
        public float m_fHeight;
        public float m_fDepth;
        public float m_fAngle;
        public float m_fClearance;
        public string m_sMainScale;

        /// <summary>
        /// Guards only the first category id and level. The brand and category lists are locked on
        /// the model instance itself.
        /// </summary>
        public object m_objSync = new object();
        private string m_firstCatId;
        private int m_Level;

        public CupboardItem GetCurMainObj()
        {
            return m_mainObj3D;
        }

        public List<CupboardItem> GetCurSubObjs()
        {
            return m_subObj3Ds;
        }

        /// <summary>
        /// Mutates the caller's list by removing the main item from it. The list must hold at least
        /// one item, because objs[mainIndex] is read unconditionally. Example: [A, B, C] where B
        /// matches gives main B, leaves the caller's list as [A, C], and copies [A, C] into the sub
        /// list.
        /// </summary>
        public void SetSelectCupboardParts(List<CupboardItem> objs)
        {
            int mainIndex = GetMainObjIndex(objs);

            m_mainObj3D = objs[mainIndex];
            objs.RemoveAt(mainIndex);

            m_subObj3Ds = new List<CupboardItem>();
            for (int i = 0; i < objs.Count; i++)
            {
                m_subObj3Ds.Add(objs[i]);
            }
            InitData();
        }

        /// <summary>
        /// Returns the index of the first item whose goods category id, parsed as an int, is in the
        /// edit view's m_cabArray. If none matches, it falls back to index 0.
        /// </summary>
        private int GetMainObjIndex(List<CupboardItem> objs)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                string guid = (objs[i].GetSpawnInfo().GetUserData() as Resource).Guid;
                GoodsItem item = Sington<ResourceManager>.Instance().GetGoodsItemByGuid(guid);
                int databaseCatId = 0;
                // A non-numeric CategoryId leaves databaseCatId at 0, and that 0 is still looked
                // up in the array.
                int.TryParse(item.CategoryId, out databaseCatId);
                bool isGlass = Sington<UIController>.Instance().GetView<CupboardEditView>().m_cabArray.Contains(databaseCatId);
                if (isGlass)
                {
                    return i;
                }
            }
            return 0;
        }

        private void InitData()
        {
            // The sizes are the spawn info's unscaled size; the main item's scale is stored
            // separately through SetMainScale.
            if (m_mainObj3D != null)
            {
                SpawnInfo infor = m_mainObj3D.GetSpawnInfo();
                m_fWidth = infor.GetSize().x;
                m_fHeight = infor.GetSize().y;
                m_fDepth = infor.GetSize().z;
            }
        }

        public void SetTexture(string strPath, Texture2D tex)
        {
            m_strImagePath = strPath;
            m_RawTexture = tex;
        }

        public void SetCupboardName(string name)
        {
            m_strName = name;
        }

        public void SetMainScale(string scale)
        {
            m_sMainScale = scale;
        }

        /// <summary>
        /// The first category whose name matches wins. An unmatched name leaves the previous
        /// m_strType unchanged.
        /// </summary>
        public void SetCupboardType(string name)
        {
            for (int i = 0; i < m_GoodsCategroy.Count; i++)
            {
                if (name == m_GoodsCategroy[i].CategoryName)
                {
                    m_strType = m_GoodsCategroy[i].GoodsCategoryId;
                    return;
                }
            }
        }

        /// <summary>
        /// The first brand whose name matches wins. An unmatched name keeps the previous
        /// m_strBrandId.
        /// </summary>
        public void SetCupboardBrand(string name)
        {
            for (int i = 0; i < m_CupboardBrand.Count; i++)
            {
                if (name == m_CupboardBrand[i].BrandName)
                {
                    m_strBrandId = m_CupboardBrand[i].BrandId;
                    return;
                }
            }
        }

        public Group SpawnGroup()
        {
            Group group = new Group(m_mainObj3D, m_subObj3Ds);
            // The angle and clearance go in as they currently are on the model, so edits made in
            // the view must be written back before this call.
            group.SetCupboardInfo(m_strName, m_strType, m_strBrandId, m_fWidth, m_fHeight, m_fDepth, m_fAngle, m_fClearance, m_sMainScale);
            Group.SetLayer(group.SubItems);
            return group;
        }

        public void UploadCupboardInfo(Group cupboardGroup)
        {
            // A null group is ignored, and nothing is uploaded.
            if (cupboardGroup == null)
            {
                return;
            }
            GroupDetailInfo info = cupboardGroup.GroupInfo;

            JsonData jGroupData = new JsonData();
            jGroupData["MainGUID"] = info.MainGuid;
            jGroupData["width"] = info.Width;
            jGroupData["height"] = info.Height;
            jGroupData["depth"] = info.Depth;
            jGroupData["angle"] = info.Angle;
            jGroupData["clearance"] = info.Clearance;
            jGroupData["count"] = info.SingleDetailInfos.Count;
            jGroupData["MainScale"] = info.MainObjScale;
            jGroupData["list"] = new JsonData();
            for (int i = 0; i < info.SingleDetailInfos.Count; i++)
            {
                // Each detail object is serialised and parsed back, which yields a JsonData node
                // that can be appended to the list.
                JsonData jItemData = JsonMapper.ToObject(JsonMapper.ToJson(info.SingleDetailInfos[i]));
                jGroupData["list"].Add(jItemData);
            }

            string jsondata = jGroupData.ToJson();
            // Name, type and brand travel as separate arguments taken from the group info,
            // alongside the JSON body and the image path.
            ThreadHelper.CreateUploader<UploadGroupInfo>(Sington<URLconfig>.Instance().UploadCupboardInfoUrl, info.Name, info.Type, info.Brand, jsondata, m_strImagePath);
        }

        /// <summary>
        /// 设置橱柜品牌
        /// </summary>
        /// <param name="brands"></param>
        public void SetCupboardBrand(List<Brand> brands)
        {
            lock (this)
            {
                m_CupboardBrand.Clear();
                m_CupboardBrand.AddRange(brands);
            }
        }

        /// <summary>
        /// 获取物品分类
        /// </summary>
        public List<GoodsCategory> GetGoodsCategory()
        {
            // Returns a copy, so callers can iterate it without holding the lock while another
            // thread replaces the list.
            List<GoodsCategory> list = new List<GoodsCategory>();
            lock (this)
            {
                list.AddRange(m_GoodsCategroy);
            }
            return list;
        }

        /// <summary>
        /// 设置物品分类
        /// </summary>
        /// <param name="categories"></param>
        public void SetGoodsCategory(List<GoodsCategory> categories)
        {
            lock (this)
            {
                m_GoodsCategroy.Clear();
                m_GoodsCategroy.AddRange(categories);
            }
        }

        /// <summary>
        /// 保存一级分类领取
        /// </summary>
        /// <param name="id"></param>
        /// <param name="level"></param>
        public void SetFirstCatId(string id, int level)
        {
            lock (m_objSync)
            {
                m_firstCatId = id;
                m_Level = level;
            }
        }

        /// <summary>
        /// 保存的一级分类领取
        /// </summary>
        /// <returns></returns>
        public string GetFirstCatId()
        {
            lock (m_objSync)
            {
                return m_firstCatId;
            }
        }

        /// <summary>
        /// 保存的一级分类领取
        /// </summary>
        /// <returns></returns>
        public int GetLevel()
        {
            lock (m_objSync)
            {
                return m_Level;
            }
        }

    }
}
