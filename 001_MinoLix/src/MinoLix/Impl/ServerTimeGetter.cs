/*
 * Downloads the current server time from the URL in URLconfig.ServerTimeUrl. Only when
 * PostDownload gets a null or empty message does it decode the received bytes as UTF-8 JSON and
 * keep data.time as a string for GetTime. A nonzero errorcode or a parse exception changes
 * m_eState to an invalid or exception state. A non-empty message is logged unless the HTTP wrapper
 * reports a cancelled request.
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
using System.Text;
using UnityEngine;
using MinoLix.Game.Event;

namespace MinoLix.Impl
{
    class ServerTimeGetter : Downloader
    {
        /// <summary>
        /// Stays null until a successful reply is parsed, and GetTime returns it as is, so callers
        /// see null while the request is pending or after it fails.
        /// </summary>
        private string m_strTime;

        public ServerTimeGetter()
        {
            m_nTimeout = 15000;
            // The URL is read from the config singleton once, when the object is built.
            m_strUrl = Sington<URLconfig>.Instance().ServerTimeUrl;
        }

        /// <summary>
        /// Returns the downloader so the caller can poll GetTime on it.
        /// </summary>
        public static ServerTimeGetter CreateAsync()
        {
            ServerTimeGetter dumper = ThreadHelper.CreateNormalDownloader<ServerTimeGetter>();
            return dumper;
        }

        public string GetTime()
        {
            return m_strTime;
        }

        public override void PostDownload(string strMsg)
        {
            if (string.IsNullOrEmpty(strMsg))
            {
                try
                {
                    // The whole receive buffer is decoded in one go before parsing.
                    JsonData json = JsonMapper.ToObject(Encoding.UTF8.GetString(m_ReceiveBytes.ToArray()));
                    if (json["errorcode"].ToString()=="0")
                    {
                        m_strTime = json["data"]["time"].ToString();
                    }
                    else {
                        // Marks the state invalid even though a body was received, and keeps msg
                        // in m_strError.
                        m_eState=DownloadState.DownState_InvalidData;
                        m_strError = json["msg"].ToString();
                        UnityEngine.Debug.LogError("[ServerTimeGetter] Failed to get server time: " + json["msg"].ToString() + "(" + json["errorcode"].ToString() + ")");
                    }
                }
                catch (Exception e)
                {
                    m_eState=DownloadState.DownState_ExceptionBase;
                    UnityEngine.Debug.LogError("[ServerTimeGetter] analyse received data error: " + e.Message + "\n" + e.StackTrace);
                }
            }
            else
            {
                // Cancelled requests are not logged as errors. When there is no wrapper, the
                // message is still logged.
                if (null == m_HttpWrapper || m_HttpWrapper.GetExceptionCode() != System.Net.WebExceptionStatus.RequestCanceled)
                {
                    UnityEngine.Debug.LogError("[ServerTimeGetter] Failed to get server time: " + strMsg);
                }
            }
        }
    }
}
