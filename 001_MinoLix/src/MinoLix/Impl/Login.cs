/*
 * Posts login parameters and, on success, records the uid, token and token key in memory. When
 * remember or auto-login is chosen, it also records them in the saved user file. The login flag is
 * static and shared by every Login, so the success, failure or timeout of any instance changes
 * what IsLogin reports. InitValues posts the given dictionary and AnalyseResult reads the reply,
 * while FinishUpload and ForceFinish clear the flag on any non-success.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Manager;
using LitJson;
using MinoLix.Net;
using MinoLix.Utility;
using System;
using MinoLix.UploadMgr;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Tool;

namespace MinoLix.Impl
{
    public class Login : Uploader
    {
        /// <summary>
        /// Shared by all instances. Set true only by a successful AnalyseResult or by
        /// SetLoginState, and cleared by failures and timeouts.
        /// </summary>
        protected static bool m_isLogin = false;
        protected int m_uid;
        protected string m_token;
        protected string m_token_key;
        protected bool m_isRem;
        protected bool m_isAuto;
        protected int m_nErrorcode;
        /// <summary>
        /// Filled only when a failed reply carries a string in data; otherwise it stays empty.
        /// </summary>
        protected string m_strCaptcha = "";

        protected Dictionary<string, string> m_Dic;


        public Login(Dictionary<string, string> pList, string url, bool isRemenberPwd, bool isAutoLogin)
            : base(url, 11000)
        {
            // Read and write limits are 10000 ms, below the 11000 passed to the base.
            SetWriteTimeout(10000);
            SetReadTimeout(10000);

            m_Dic = pList;
            m_isRem = isRemenberPwd;
            m_isAuto = isAutoLogin;
        }

        public static bool IsLogin()
        {
            return m_isLogin;
        }
        public static void SetLoginState(bool isLogin)
        {
            m_isLogin = isLogin;
        }

        public int GetErrorcode()
        {
            return m_nErrorcode;
        }

        public string GetCaptcha()
        {
            return m_strCaptcha;
        }

        public override void InitValues()
        {
            base.InitValues();

            foreach (string key in m_Dic.Keys)
            {
                AddValue(key, new DataVariant(m_Dic[key]), true);
            }
        }

        protected override void FinishUpload(UploadState eState)
        {
            Debug.Log(GetName() + " finish with " + eState + " Exception: " + m_strError);
            // Any state other than success clears the shared flag, even if a reply had set it
            // earlier.
            if (eState != UploadState.UpState_Success)
            {
                m_isLogin = false;
            }
        }

        public override void ForceFinish(string strError)
        {
            base.ForceFinish(strError);
            // Set after the base call, so the state ends as timeout whatever the base recorded.
            m_eUploadState = UploadState.UpState_Timeout;
            m_isLogin = false;
        }
        #region IUploadFileAdapter
        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {

                // JSON errors are not caught in this method.
                JsonData jd = JsonMapper.ToObject(strRecieve);
                if (jd["errorcode"].ToString() == "0")
                {
                    m_isLogin = true;
                    // uid must be an integer string; a non-numeric value throws.
                    m_uid = Convert.ToInt32(jd["data"]["uid"].ToString());
                    m_token = jd["data"]["token"].ToString();
                    m_token_key = jd["data"]["token_key"].ToString();
                    // With no user entry in the request, the name is read from the saved file
                    // before that file is cleaned, because WriteUserInfo needs it. This also adds
                    // user to m_Dic.
                    if (!m_Dic.ContainsKey("user"))
                    {
                        Dictionary<string, DataVariant> userfile = Sington<UserHelper>.Instance().ReadUserinfo();
                        m_Dic.Add("user", (string)userfile["username"]);
                    }
                    // The file is always cleared and is rewritten only when remember or auto-login
                    // is on, so an ordinary login removes earlier saved credentials.
                    Sington<UserHelper>.Instance().CleanUserInfoFile();
                    if (m_isRem || m_isAuto)
                    {
                        Sington<UserHelper>.Instance().WriteUserInfo(m_uid, m_Dic["user"],
                        m_token, m_token_key, m_isRem, m_isAuto);
                    }
                    Sington<UserHelper>.Instance().SetUserInfo(m_uid, m_token, m_token_key);
                    return UploadState.UpState_Success;
                }
                else
                {
                    Debug.LogError("errorcode:" + jd["errorcode"] + "_msg:" + jd["msg"]);
                    m_nErrorcode = Convert.ToInt32(jd["errorcode"].ToString());
                    m_strError = jd["msg"].ToString();
                    // A failed reply whose data is a string keeps that string as the captcha;
                    // other data types are ignored.
                    if (jd["data"].IsString)
                        m_strCaptcha = jd["data"].ToString();
                    return UploadState.UpState_InvalidData;
                }
            }

            return UploadState.UpState_InvalidData;
        }
        #endregion
    }
}
