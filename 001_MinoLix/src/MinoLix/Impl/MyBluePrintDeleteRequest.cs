/*
 * Asks the server to delete a blueprint and, once the server confirms, deletes the matching
 * BluePrintInfo row locally. When the server refuses, the local row stays and the server's code
 * and message are kept.
 */
using System;
using LitJson;
using Object = UnityEngine.Object;
using MinoLix.UploadMgr;
using MinoLix.DatabaseOption;
using System.Collections.Generic;
using MinoLix.DatabaseTableObj;

namespace MinoLix.Impl
{
    internal class MyBluePrintDeleteRequest : Uploader
    {
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected string m_strGuid;
        public MyBluePrintDeleteRequest(string url, string guid)
            : base(url, 5000)
        {
            m_strUrl = url;
            // Timeout fields are set directly: 5000 ms, then 10000 ms each for read and write.
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_strGuid = guid;
        }


        public override void InitValues()
        {
            base.InitValues();

            // The guid is sent under the name guids, and the same whole string is later matched as
            // a single Guid in the local delete.
            AddValue("guids", new DataVariant(m_strGuid), true);
        }


        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                // JSON errors are not caught in this method.
                JsonData jd = JsonMapper.ToObject(strRecieve);
                if (jd["errorcode"].ToString() == "0")
                {

                    Dictionary<string, object> whereDic = new Dictionary<string, object>();
                    whereDic.Add("Guid", m_strGuid);
                    // The local removal happens only after the server reports success, so a
                    // refused request leaves the row in place.
                    Sington<DatabaseHelper>.Instance().DeletData("BluePrintInfo", whereDic);


                    return UploadState.UpState_Success;
                }
                UnityEngine.Debug.Log("errorcode:" + jd["errorcode"] + "_msg:" + jd["msg"]);
                m_nErrorcode = Convert.ToInt32(jd["errorcode"].ToString());
                m_strErrorMsg = jd["msg"].ToString();
                return UploadState.UpState_InvalidData;
            }

            return UploadState.UpState_InvalidData;
        }

        public static MyBluePrintDeleteRequest PostRequest(object[] obj)
        {
            // obj follows the constructor order: url, guid.
            return MinoLix.Tool.ThreadHelper.CreateUploader<MyBluePrintDeleteRequest>(obj);
        }
    }
}
