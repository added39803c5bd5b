/*
 * Uploads a group description with a JPEG image. The constructor collects title, type, an optional
 * brand and a JSON ext string into m_Dic. InitValues sends those entries as form values and
 * attaches the image as img. AnalyseResult maps errorcode 0 to success and otherwise keeps the
 * code and message.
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
using System.Collections.Generic;

namespace MinoLix.Impl
{
    class UploadGroupInfo : Uploader
    {
        protected int m_nErrorcode;
        protected Dictionary<string, string> m_Dic = new Dictionary<string, string>();
        private string m_strFilePath;

        public UploadGroupInfo(string url, string name, string type, string brand, string jsonString, string imagePath) : base(url, 50000)
        {
            // Read and write timeouts are raised to 50000, the same value given to the base
            // constructor.
            SetWriteTimeout(50000);
            SetReadTimeout(50000);
            m_strFilePath = imagePath;
            m_Dic.Add("title", name);
            m_Dic.Add("type", type);
            // The brand field is left out when brand is null or empty.
            if (!string.IsNullOrEmpty(brand))
            {
                m_Dic.Add("brand", brand);
            }

            // A jsonString longer than 5000 characters is logged and the constructor returns
            // before adding ext, so the request is built without ext but keeps the other fields
            // and the image. jsonString must not be null, since Length is read first.
            if (jsonString.Length > 5000)
            {
                Debug.LogError("上传部件数量超出限制");
                return;
            }

            m_Dic.Add("ext", jsonString);
        }

        public override void InitValues()
        {
            base.InitValues();
            foreach (string s in m_Dic.Keys)
            {
                AddValue(s, new DataVariant(m_Dic[s]));
            }
            AddFile(m_strFilePath, "img", false, "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // There is no null check or try, so a null or non-JSON reply throws.
            JsonData json = JsonMapper.ToObject(strRecieve);
            if (json["errorcode"].ToString() == "0")
            {
                return UploadState.UpState_Success;
            }
            else
            {
                Debug.Log("errorcode:" + json["errorcode"].ToString() + "_msg:" + json["msg"].ToString());
                m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                m_strError = json["msg"].ToString();
                return UploadState.UpState_InvalidData;
            }

        }

        /// <summary>
        /// Empty override, so nothing runs in this hook after the upload.
        /// </summary>
        protected override void FinishUpload(UploadState eState)
        {

        }

        public int GetErrorcode()
        {
            return m_nErrorcode;
        }
    }
}
