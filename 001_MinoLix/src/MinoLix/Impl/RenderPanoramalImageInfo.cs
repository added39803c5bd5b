/*
 * Looks up the panorama image URL for a render image guid and hands it to a callback. InitValues
 * sends the guid as the only added field. AnalyseResult succeeds only when errorcode is 0 and
 * data.img is a non-empty string, which it keeps in m_imgUrl. FinishUpload forwards its state and
 * that URL to the callback.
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
    class RenderPanoramalImageInfo : Uploader
    {

        protected int m_nErrorcode;
        private string m_imgGuid;
        /// <summary>
        /// May be null, in which case FinishUpload does nothing.
        /// </summary>
        Action<UploadState, string> m_callBack;
        /// <summary>
        /// Null until a reply carrying data.img is parsed. It can be empty when data.img was an
        /// empty string.
        /// </summary>
        string m_imgUrl;
        public RenderPanoramalImageInfo(string url, string imageGuid, Action<UploadState, string> cb) : base(url)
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
                // Any other reply shape ends at UpState_InvalidData below, while a null or
                // non-JSON reply throws from ToObject.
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
        /// The created instance is not returned, so callers get the outcome only through cb.
        /// </summary>
        public static void PostRequest(string url, string imageGuid, Action<UploadState, string> cb)
        {
            ThreadHelper.CreateUploader<RenderPanoramalImageInfo>(url, imageGuid, cb);
        }
    }
}
