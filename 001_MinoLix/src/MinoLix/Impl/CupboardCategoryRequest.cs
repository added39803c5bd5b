/*
 * Requests the goods categories for cupboards. On a zero errorcode it builds one GoodsCategory per
 * key of the data object and registers each id with the CupboardUploadModel as it goes. It then
 * passes the finished list to the model and to DatabaseHelper.
 */
using MinoLix.CupboardTool;
using MinoLix.UploadMgr;
using LitJson;
using System;
using MinoLix.DatabaseTableObj;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game.Scene.HouseModel;

namespace MinoLix.Impl
{
    public class CupboardCategoryRequest : Uploader
    {
        public CupboardCategoryRequest(string url, CupboardUploadModel model)
            : base(url, 5000)
        {
            m_strUrl = url;
            m_nTimeout = 5000;     //设置超时时间为5000毫秒
            m_nReadTimeout = 10000; //设置读取超时时间
            m_nWriteTimeout = 10000; //设置写超时时间
            m_model = model;
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        /// <summary>
        /// Does nothing, not even base.InitValues, so no request values are added here.
        /// </summary>
        public override void InitValues()
        {
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve == null)
            {
                return UploadState.UpState_InvalidData;
            }

            try
            {
                JsonData tmpData = JsonMapper.ToObject(strRecieve);
                if(tmpData["errorcode"].ToString() == "0")
                {
                    JsonData jsonObj = tmpData["data"];
                    // index enters as 0 and is raised to 1 inside GetCategoryDataObjList, so every
                    // category is registered through SetFirstCatId with 1.
                    GetCategoryDataObjList(System.Linq.Enumerable.ToDictionary(jsonObj.Keys, k => k, k => jsonObj[k]), 0, "","");
                    m_model.SetGoodsCategory(CategoryList);
                    Sington<DatabaseOption.DatabaseHelper>.Instance().GoodsCategroyDataFill(CategoryList);

                    return UploadState.UpState_Success;
                }
                else
                {
                    lock (this)
                    {
                        // A non-numeric errorcode makes Convert.ToInt32 throw, which turns this
                        // reply into UpState_ExceptionBase instead of UpState_InvalidData.
                        m_nErrorcode = Convert.ToInt32(tmpData["errorcode"].ToString());
                    }
                    lock (this)
                    {
                        m_strError = tmpData["msg"].ToString();
                    }
                    Debug.LogWarning("[CategoryRequest.AnalyseResult] error code: " + m_nErrorcode);
                    return UploadState.UpState_InvalidData;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[CategoryRequest.AnalyseResult] " + e.Message + "\n" + e.StackTrace);
                m_strError = e.Message;
                return UploadState.UpState_ExceptionBase;
            }
        }

        private void GetCategoryDataObjList(IDictionary<string, JsonData> Dic, int index, string id, string pid)
        {
            index++;
            JsonData Obj = null;

            foreach (string CategoryId in Dic.Keys)
            {
                Dic.TryGetValue(CategoryId, out Obj);
                if (Obj != null)
                {
                    GoodsCategory cData = new GoodsCategory();
                    cData.GoodsCategoryId = CategoryId;
                    cData.CategoryName = Obj.ToString();
                    // Each category is marked with IsEnd 1; the flat key-to-name map gives no
                    // nesting that could set it otherwise.
                    cData.IsEnd = 1;

                    // Called once per non-null value, before the entry joins CategoryList.
                    m_model.SetFirstCatId(cData.GoodsCategoryId, index);
                    CategoryList.Add(cData);
                }
            }
        }

        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected CupboardUploadModel m_model;

        /// <summary>
        /// Appended to on every successful parse and never cleared here.
        /// </summary>
        public List<GoodsCategory> CategoryList = new List<GoodsCategory>();
    }
}
