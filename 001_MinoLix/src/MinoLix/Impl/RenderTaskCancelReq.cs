/*
 * Cancels one or more render tasks in a single request by sending their guids as one comma-joined
 * guid field. AnalyseResult maps errorcode 0 to success and otherwise keeps the code and message.
 * A null reply is invalid data, and parse exceptions are logged and return UpState_ExceptionBase.
 * The error code accessors lock on this instance.
 */
using MinoLix.Http;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using System;
using MinoLix.Tool;
using UnityEngine;
namespace MinoLix.Impl
{
    public class RenderTaskCancelReq : Uploader
    {
        /// <summary>
        /// Stored as passed, and GetGuids returns this same array, so callers can match a result to
        /// the tasks it covered.
        /// </summary>
        protected string[] m_guids;
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;

        public RenderTaskCancelReq(string url,params string[] guids) : base(url)
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_guids = guids;
        }

        public override void InitValues()
        {
            base.InitValues();

            //拼接guid数组
            string guidStr = string.Join(",", m_guids);
            // Example: guids "a", "b", "c" are sent as "a,b,c"; a single guid is sent without a
            // comma, and an empty array gives an empty string.
            AddValue("guid", new DataVariant(guidStr));
        }

        public string[] GetGuids()
        {
            return m_guids;
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        /// <summary>
        /// Lets other code overwrite the stored code under the same lock GetErrorCode takes.
        /// </summary>
        public void SetErrorCode(int nErrorCode)
        {
            lock (this)
            {
                m_nErrorcode = nErrorCode;
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (null != strRecieve)
            {
                try
                {
                    JsonData json = JsonMapper.ToObject(strRecieve);
                    // A nonzero code keeps both the numeric code and the msg text. Convert.ToInt32
                    // throws on a non-numeric code, which the catch below turns into
                    // UpState_ExceptionBase.
                    if (json["errorcode"].ToString() == "0")
                    {
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                        m_strErrorMsg = json["msg"].ToString();

                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("RenderTaskCancelReq::  " + e.Message);
                    return UploadState.UpState_ExceptionBase;
                }
            }
            else
            {
                return UploadState.UpState_InvalidData;
            }
        }

        /// <summary>
        /// Returns the uploader so the caller can later read GetErrorCode or GetGuids from it.
        /// </summary>
        public static RenderTaskCancelReq PostRequest(string url,params string[] guids)
        {
            RenderTaskCancelReq uploader = ThreadHelper.CreateUploader<RenderTaskCancelReq>(url, guids);
            return uploader;
        }
    }
}
