/*
 * Looks up the image URL of a single render image by its guid and reports it through a callback.
 * InitValues sends the guid. AnalyseResult accepts the reply only when errorcode is 0 and data.img
 * is a non-empty string, keeping that string in m_imgUrl. FinishUpload then passes its state and
 * m_imgUrl to the callback. PostRequest starts the request.
 */
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Http;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using MinoLix.Manager.ConfigMgr;
using UnityEngine;
using System;
using MinoLix.Game.Event;

namespace MinoLix.Impl
{
    class RenderNormalImageInfo : Uploader
    {

        protected int m_nErrorcode;
        private string m_imgGuid;
        /// <summary>
        /// Optional: FinishUpload skips the call when it is null.
        /// </summary>
        Action<UploadState, string> m_callBack;
        /// <summary>
        /// Set only in AnalyseResult, so the callback can receive null, or an empty string when
        /// data.img was empty.
        /// </summary>
        string m_imgUrl;
        public RenderNormalImageInfo(string url, string imageGuid, Action<UploadState, string> cb) : base(url)
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_imgGuid = imageGuid;
            m_callBack = cb;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("guid", new DataVariant(m_imgGuid));
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData json = JsonMapper.ToObject(strRecieve);
            if (json["errorcode"].ToString() == "0")
            {
                // Every case other than errorcode 0 with a non-empty img falls through to
                // UpState_InvalidData below. A null or non-JSON reply throws instead.
                if (json["data"]["img"] != null)
                {
                    m_imgUrl = json["data"]["img"].ToString();
                    if (!string.IsNullOrEmpty(m_imgUrl))
                    {
                       return UploadState.UpState_Success;
                    }
                }
            }
            return UploadState.UpState_InvalidData;
            
        }

        protected override void FinishUpload(UploadState eState)
        {
            if (m_callBack != null)
            {
                m_callBack(eState, m_imgUrl);
            }
        }
        /// <summary>
        /// Creates the uploader with the constructor's three arguments and discards the instance,
        /// so the result only arrives through cb.
        /// </summary>
        public static void PostRequest(string url, string imageGuid, Action<UploadState, string> cb)
        {
            ThreadHelper.CreateUploader<RenderNormalImageInfo>(url, imageGuid, cb);
        }

        public int GetErrorcode()
        {
            return m_nErrorcode;
        }
    }
}
