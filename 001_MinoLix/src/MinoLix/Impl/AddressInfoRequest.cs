/*
 * Fetches the list of areas for one pid and turns the JSON reply into an id-to-name dictionary.
 * The constructor keeps the pid, InitValues adds it as the "pid" value, and AnalyseResult fills
 * m_areaIdName from the "data" array when "errorcode" is "0". PostRequest builds the request
 * through ThreadHelper, and GetAddressInfo returns the dictionary as AnalyseResult left it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.Tool;
using UnityEngine;
using LitJson;

namespace MinoLix.Impl
{
    public class AddressInfoRequest : Uploader
    {
        private string m_pid;
        /// <summary>
        /// Filled only by AnalyseResult; it stays empty until a reply with errorcode "0" has been
        /// parsed.
        /// </summary>
        private Dictionary<string, string> m_areaIdName = new Dictionary<string, string>();
        public AddressInfoRequest(string url, string pid)
            : base(url, 5000)
        {
            m_pid = pid;
        }


        public override void InitValues()
        {
            AddValue("pid", new DataVariant(m_pid), true);

        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
                try
                {
                    JsonData jd = JsonMapper.ToObject(strRecieve);
                    // A non-zero errorcode skips the loop and falls through to
                    // UpState_InvalidData; a null reply does the same.
                    if (jd["errorcode"].ToString() == "0")
                    {
                        int count = jd["data"].Count;
                        for (int i = 0; i < count; i++)
                        {
                            // Dictionary.Add throws on a repeated id, so the catch below returns
                            // UpState_ExceptionBase, and entries added before that id remain.
                            m_areaIdName.Add(jd["data"][i]["id"].ToString(), jd["data"][i]["name"].ToString());
                        }

                        return UploadState.UpState_Success;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[AddressInfoRequest]  " + e.Message);
                    return UploadState.UpState_ExceptionBase;
                }

            return UploadState.UpState_InvalidData;
        }

        public static AddressInfoRequest PostRequest(string url, string pid)
        {
            // The array gives the arguments in the same order as the constructor's parameters
            // (url, pid).
            return ThreadHelper.CreateUploader<AddressInfoRequest>(new object[] { url, pid });
        }
        public Dictionary<string, string> GetAddressInfo()
        {
            return m_areaIdName;
        }
    }
}
