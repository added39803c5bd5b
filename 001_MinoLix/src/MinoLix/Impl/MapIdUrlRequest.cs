/*
 * Asks the server for a fresh URL for the given map index and keeps it for GetRefreshUrl.
 * PostRequest builds the request against URLconfig.MapIdUrl, and InitValues sends the map id as
 * index. AnalyseResult stores data on success or keeps msg as the error.
 */
using UnityEngine;
using MinoLix.Message;
using MinoLix.Utility;
using LitJson;
using System;
using MinoLix.UploadMgr;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Impl
{
    public class MapIdUrlRequest : Uploader
    {
        private string m_goodUrl;
        private string m_mapId;
        public MapIdUrlRequest(string url, string mapId)
            : base(url, 5000)
        {
            m_mapId = mapId;
        }

        public override void InitValues()
        {
            // This override adds only the index field and does not call base.InitValues.
            AddValue("index", new DataVariant(m_mapId), true);
        }

        public string GetRefreshUrl()
        {
            // Null until a reply with errorcode 0 has been analysed.
            return m_goodUrl;
        }
        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                // Parse errors and missing keys are caught and logged, and the request then
                // reports invalid data.
                try
                {
                    JsonData jd = JsonMapper.ToObject(strRecieve);
                    if (jd["errorcode"].ToString() == "0")
                    {
                        m_goodUrl = jd["data"].ToString();
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        m_strError = jd["msg"].ToString();
                        Debug.Log(m_strError);
                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("WindoorListRequest::  " + ex.Message);
                }

            }

            return UploadState.UpState_InvalidData;
        }

        /// <summary>
        /// 获取换一批url
        /// </summary>
        /// <param name="mapId">当前地图唯一mapId</param>
        public static MapIdUrlRequest PostRequest(string mapId)
        {
            // The request is returned so the caller can read GetRefreshUrl after it finishes.
            return MinoLix.Tool.ThreadHelper.CreateUploader<MapIdUrlRequest>(new object[] { Sington<URLconfig>.Instance().MapIdUrl, mapId });
        }
    }
}
