/*
 * Posts a "backurl" value to the URL taken from URLconfig and keeps the string the server returns
 * in "data". When "errorcode" is "0", AnalyseResult stores that string for GetBackUrl. Otherwise
 * it copies "msg" into m_strError and reports invalid data. Parse exceptions are logged and also
 * end as UpState_InvalidData.
 */
using System;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using UnityEngine;
using LitJson;

namespace MinoLix.Impl
{
    public class BackStageUrlRequest : Uploader
    {
        /// <summary>
        /// Result parsed from the reply; null until a successful AnalyseResult.
        /// </summary>
        string m_BackStageUrl;

        /// <summary>
        /// Value sent as "backurl"; null when the constructor default is used, while
        /// PostBackStageRequest passes "" by default.
        /// </summary>
        string m_BackUrl;
        
        public BackStageUrlRequest(string url, string backUrl = null)
            : base(url, 5000)
        {
            m_BackUrl = backUrl;
        }

        public override void InitValues()
        {
            AddValue("backurl", new DataVariant(m_BackUrl), true);
        }
        public string GetBackUrl()
        {
            return m_BackStageUrl;
        }
    
        protected override UploadState AnalyseResult(string strReceive)
        {
            if (strReceive != null)
                try
                {

                    JsonData jd = JsonMapper.ToObject(strReceive);
                    if (jd["errorcode"].ToString() == "0")
                    {
                        m_BackStageUrl = jd["data"].ToString();
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        // The server message is kept in m_strError so callers can read why the
                        // request failed.
                        m_strError = jd["msg"].ToString();
                        Debug.Log(m_strError);
                        return UploadState.UpState_InvalidData;
                    }

                }
                catch (System.Exception e)
                {
                    // Unlike AddressInfoRequest, an exception here does not return a separate
                    // state; it falls through to UpState_InvalidData.
                    Debug.LogError("BackStageRequestFail" + e.Message);
                }

            return UploadState.UpState_InvalidData;
        }

        public static BackStageUrlRequest PostBackStageRequest(string backUrl = "")
        {
            return ThreadHelper.CreateUploader<BackStageUrlRequest>(new object[] { URLconfig.Instance().GetssourlUrl, backUrl });
        }
    }
}
