/*
 * Sends a logout request and reports it by dispatching the given LoginOutEvent. AnalyseResult
 * checks only errorcode and keeps the server's code and message on failure. It dispatches the
 * event from its finally block, while FinishUpload logs the outcome and then defers to the base.
 */
using System;
using MinoLix.Net;
using LitJson;
using Object = UnityEngine.Object;
using MinoLix.UploadMgr;
using MinoLix.Game.Event;
using MinoLix.Game;

namespace MinoLix.Impl
{
    internal class LoginOutRequest : Uploader
    {
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected LoginOutEvent m_outEvent;
        public LoginOutRequest(string url, LoginOutEvent outEvent)
            : base(url, 5000)
        {
            m_strUrl = url;
            m_outEvent = outEvent;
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
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        UnityEngine.Debug.Log("errorcode:" + jd["errorcode"] + "_msg:" + jd["msg"]);
                        m_nErrorcode = Convert.ToInt32(jd["errorcode"].ToString());
                        m_strErrorMsg = jd["msg"].ToString();

                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("LoginOutRequest   " + ex.Message);
                }
                finally
                {
                    // The event is dispatched on success, on a server error and on a parse
                    // failure, but not when no reply text arrived. This class sets nothing on the
                    // event.
                    Sington<EventDispatcher>.Instance().DispatchEvent(m_outEvent);
                }
            }

            return UploadState.UpState_InvalidData;
        }

        protected override void FinishUpload(UploadState eState)
        {
            UnityEngine.Debug.Log(GetName() + " finish with " + eState + " Exception: " + m_strError);
            base.FinishUpload(eState);
        }


        public static void PostRequest(object[] obj)
        {
            // obj must be {url, outEvent} in constructor order, and the created request is not
            // returned.
            MinoLix.Tool.ThreadHelper.CreateUploader<LoginOutRequest>(obj);
        }
    }
}
