/*
 * Fetches one blueprint's details by guid and turns a successful reply into a MyBluePrintDetails
 * whose FilePath points into the user's design pack folder. GetBluePrintDetails returns that
 * object once AnalyseResult has run. On a server error, the code is stored under a lock for
 * GetErrorCode.
 */
using System;
using LitJson;
using Object = UnityEngine.Object;
using MinoLix.Net;
using MinoLix.Message;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.UploadMgr;
using MinoLix.Tool;

namespace MinoLix.Impl
{
    internal class MyBluePrintDetailsRequest : Uploader
    {
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected string m_strGuid;
        /// <summary>
        /// Null until a reply is analysed; AnalyseResult can also leave it only partly filled.
        /// </summary>
        MyBluePrintDetails m_Details = null;
        public MyBluePrintDetailsRequest(string url, string guid)
            : base(url, 5000)
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_strGuid = guid;
        }
        public MyBluePrintDetails GetBluePrintDetails() { return m_Details; }
        public int GetErrorCode()
        {
            // Reads and writes of the error code are serialized by locking on the request itself.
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

            AddValue("guid", new DataVariant(m_strGuid), true);
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    JsonData jd = JsonMapper.ToObject(strRecieve);
                    if (jd["errorcode"].ToString() == "0")
                    {
                        JsonData data = jd["data"];
                        // The object is assigned before its fields are parsed. A missing key or a
                        // non-integer add_time or mdy_time throws into the catch and leaves a
                        // partly filled m_Details, which GetBluePrintDetails still returns.
                        m_Details = new MyBluePrintDetails();
                        m_Details.Guid = data["guid"].ToString();
                        m_Details.Title = data["title"].ToString();
                        m_Details.Desc = data["desc"].ToString();
                        m_Details.CreateTime = int.Parse(data["add_time"].ToString());
                        m_Details.UpdateTime = int.Parse(data["mdy_time"].ToString());
                        m_Details.FileUrl = data["file"].ToString();
                        // The local path is the pack folder plus the guid and .hpack, so guid abc
                        // gives <pack>/abc.hpack.
                        string tempStr = System.IO.Path.Combine(Sington<UserHelper>.Instance().GetDesignPackPath(), m_Details.Guid + ".hpack");
                        m_Details.FilePath = tempStr;
                        return UploadState.UpState_Success;
                    }
                    m_nErrorcode = Convert.ToInt32(jd["errorcode"].ToString());
                    // The field is written directly and then again under the lock through
                    // SetErrorCode.
                    SetErrorCode(m_nErrorcode);
                    m_strErrorMsg = jd["msg"].ToString();
                    return UploadState.UpState_InvalidData;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("MybluePrintDetailsRequest::  " + ex.Message);
                }

            }

            return UploadState.UpState_InvalidData;
        }


        public static MyBluePrintDetailsRequest PostRequest(object[] obj)
        {
            // obj follows the constructor order: url, guid.
            return MinoLix.Tool.ThreadHelper.CreateUploader<MyBluePrintDetailsRequest>(obj);
        }
    }
}
