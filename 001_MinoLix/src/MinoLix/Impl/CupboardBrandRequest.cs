/*
 * Requests the cupboard brand list. On a zero errorcode it turns each key and value of the reply's
 * data object into a Brand, hands the list to the CupboardUploadModel and writes it through
 * DatabaseHelper. Non-zero error codes are stored under the instance lock for GetErrorCode.
 */
using MinoLix.CupboardTool;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Game.Scene.HouseModel;
using MinoLix.UploadMgr;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Impl
{
    public class CupboardBrandRequest : Uploader
    {
        /// <summary>
        /// Passes 5000 to the base, then sets the connect, read and write limits directly on the
        /// inherited fields; these assignments run after the base constructor and so overwrite what
        /// it stored.
        /// </summary>
        public CupboardBrandRequest(string url, CupboardUploadModel model)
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
        /// Left empty without calling base.InitValues, so this request adds no values of its own.
        /// </summary>
        public override void InitValues()
        {
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // Only null is screened here; any other text that cannot be parsed throws inside the
            // try and ends as UpState_ExceptionBase.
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
                    // data must be a JSON object keyed by brand id. An array or a scalar there
                    // has no keys to read, and the catch turns that into ExceptionBase.
                    GetBrandDataObjList(System.Linq.Enumerable.ToDictionary(jsonObj.Keys, k => k, k => jsonObj[k]), 0,"","");
                    // CupboardBrandList is never cleared, so a second successful parse on the same
                    // instance appends to the earlier entries before the model and the database
                    // receive the list.
                    m_model.SetCupboardBrand(CupboardBrandList);
                    Sington<DatabaseOption.DatabaseHelper>.Instance().BrandDataFill(CupboardBrandList);

                    return UploadState.UpState_Success;
                }
                else
                {
                    lock (this)
                    {
                        // Convert.ToInt32 throws on a non-numeric code, and a missing msg key
                        // throws as well. Both land in the catch as UpState_ExceptionBase, with
                        // m_nErrorcode possibly already updated.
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

        private void GetBrandDataObjList(IDictionary<string, JsonData> Dic, int index, string id, string pid)
        {
            index++;
            JsonData Obj = null;

            foreach (string BrandId in Dic.Keys)
            {
                // Entries whose value is null are skipped. For data {"12":"Oak","15":"Ash"} the
                // list gains two brands: id 12 named Oak and id 15 named Ash.
                Dic.TryGetValue(BrandId, out Obj);
                if (Obj != null)
                {
                    Brand bData = new Brand();
                    bData.BrandId = BrandId;
                    bData.BrandName = Obj.ToString();
                    CupboardBrandList.Add(bData);
                }
            }
        }

        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected CupboardUploadModel m_model;

        public List<Brand> CupboardBrandList = new List<Brand>();
    }
}
