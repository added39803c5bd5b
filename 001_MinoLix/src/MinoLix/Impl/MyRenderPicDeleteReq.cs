/*
 * Asks the server to delete rendered pictures named by a guids string and keeps the server's error
 * code and message when it refuses. A successful reply changes nothing locally, because
 * AnalyseResult only turns errorcode into an upload state.
 */
using System;
using LitJson;
using Object = UnityEngine.Object;
using MinoLix.UploadMgr;

namespace MinoLix.Impl
{
    public class MyRenderPicDeleteReq : Uploader
    {
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected string m_Header = "";
        /// <summary>
        /// Passed unchanged as the guids form field.
        /// </summary>
        protected string m_Guids;
        public MyRenderPicDeleteReq(string url, string guids)
            : base(url, 5000)
        {
            m_strUrl = url;
            // Timeout fields are assigned directly: 5000 ms, then 10000 ms each for read and
            // write.
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_Guids = guids;
        }

        public int GetErrorCode()
        {
            // Instance lock shared with SetErrorCode, so the read and the write of the code never
            // interleave.
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        public void SetErrorCode(int nErrorCode)
        {
            lock (this)
            {
                m_nErrorcode = nErrorCode;
            }
        }

        public override void InitValues()
        {
            base.InitValues();

            AddValue("guids", new DataVariant(m_Guids), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    // Bad JSON or a missing errorcode or msg key is caught and logged and ends as
                    // invalid data, with the stored error code unchanged.
                    JsonData jd = JsonMapper.ToObject(strRecieve);
                    if (jd["errorcode"].ToString() == "0")
                    {
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        UnityEngine.Debug.Log("errorcode:" + jd["errorcode"] + "_msg:" + jd["msg"]);
                        m_nErrorcode = Convert.ToInt32(jd["errorcode"].ToString());
                        // Stored once directly and again under the lock.
                        SetErrorCode(m_nErrorcode);
                        m_strErrorMsg = jd["msg"].ToString();
                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("MyRenderPicRequest::   " + ex.Message);
                }

            }

            return UploadState.UpState_InvalidData;
        }

        public static void PostRequest(object[] obj)
        {
            // obj must be {url, guids} in constructor order. Nothing is returned, so the caller
            // keeps no handle to read the error code.
            MinoLix.Tool.ThreadHelper.CreateUploader<MyRenderPicDeleteReq>(obj);
        }
    }
}
