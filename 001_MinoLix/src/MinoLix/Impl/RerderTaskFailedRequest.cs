/*
 * Reports a single render task as failed by sending its guid. Only errorcode 0 returns success,
 * with a warning log. A null or empty reply, or a nonzero errorcode, falls through to the shared
 * failure log and UpState_InvalidData, while parse exceptions are logged and return
 * UpState_ExceptionBase.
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
using System;
using UnityEngine;


namespace MinoLix.Impl
{
    public class RerderTaskFailedRequest : Uploader
    {
        private string m_guid;

        public RerderTaskFailedRequest(string url, string guid) : base(url)
        {
            m_guid = guid;
        }

        public override void InitValues()
        {
            base.InitValues();
            // The guid is the only field this request adds to the base values.
            AddValue("guid", new DataVariant(m_guid));
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // An empty reply is treated like a null one here, while most other requests here check
            // only for null.
            if(!string.IsNullOrEmpty(strRecieve))
            {
                try
                {
                    JsonData json = JsonMapper.ToObject(strRecieve);
                    // A nonzero errorcode leaves the try without returning and reaches the failure
                    // path below.
                    if (json["errorcode"].ToString() == "0")
                    {
                        UnityEngine.Debug.LogWarning("渲染失败请求成功！ Guid ：" + m_guid);
                        return UploadState.UpState_Success;
                    }
                   
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("RerderTaskFailedRequest::  " + e.Message);
                    return UploadState.UpState_ExceptionBase;
                }

            }
            UnityEngine.Debug.LogWarning("渲染失败请求失败！ Guid ：" + m_guid);
            return UploadState.UpState_InvalidData;
        }
        
        /// <summary>
        /// Returns the created uploader to the caller.
        /// </summary>
        public static RerderTaskFailedRequest PostRequest(string url, string guid)
        {
            RerderTaskFailedRequest uploader = ThreadHelper.CreateUploader<RerderTaskFailedRequest>(url, guid);
            return uploader;
        }
    }
}
