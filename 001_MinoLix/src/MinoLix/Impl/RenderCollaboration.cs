/*
 * Holds two image transfers. RenderImageDownload is an ImageDownloader that records whether a
 * download succeeded and, after a successful download, writes its ScreenShotInfo to the local
 * database; its result flag is guarded by m_objSync. RenderImageFinish posts a guid with a JPEG
 * file and maps the errorcode in the JSON reply to an upload state, keeping the code and message
 * on failure.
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
using UnityEngine;
using System;
using MinoLix.Game.Event;

namespace MinoLix.Impl
{
    class RenderImageDownload : ImageDownloader
    {

        private ScreenShotInfo m_Info;
        /// <summary>
        /// Written inside PostDownload under m_objSync and read through IsDownloadSuccess under the
        /// same lock.
        /// </summary>
        public bool m_bSuccess;
        object m_objSync = new object();

        public RenderImageDownload(string strUrl,string strPath,int timeOut,ScreenShotInfo info):base(strUrl, strPath, timeOut)
        {
            m_Info = info;
        }

        /// <summary>
        /// A null or empty message counts as success and triggers the database write. The message
        /// "file to download exists" also counts as success but skips the write, and any other
        /// message is failure.
        /// </summary>
        public override void PostDownload(string strMsg)
        {
            lock (m_objSync)
            {
                if (!string.IsNullOrEmpty(strMsg))
                {
                    if (strMsg.Equals("file to download exists"))
                    {
                        m_bSuccess = true;
                    }
                    else
                    {
                        m_bSuccess = false;
                    }
                }
                else
                {
                    m_bSuccess = true;
                    // Database exceptions are only logged, so m_bSuccess stays true even if the
                    // row was not stored.
                    try
                    {
                        if (m_Info != null)
                        {
                            Sington<DatabaseHelper>.Instance().ScreenShotDataOne(m_Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("Database ImageDownload ::::::::::::::::::::::::::::::::" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Factory that passes all four constructor arguments to ThreadHelper and returns the
        /// created downloader.
        /// </summary>
        public static RenderImageDownload ImgDownload(string url, string path, int tiemOut,ScreenShotInfo info)
        {
            RenderImageDownload pano = ThreadHelper.CreateImageDownloader<RenderImageDownload>(url, path, tiemOut, info);
            return pano;
        }

        public bool IsDownloadSuccess()
        {
            lock (m_objSync)
            {
                return m_bSuccess;
            }
        }

    }


    class RenderImageFinish : Uploader
    {

        protected int m_nErrorcode;

        protected string m_strGuid = string.Empty;
        protected string m_strImage = string.Empty;

        /// <summary>
        /// Uses the two-argument base constructor with 50000, which the list requests do not pass.
        /// </summary>
        public RenderImageFinish(string url, string guid, string image) : base(url, 50000)
        {
            m_strUrl = url;
            m_strGuid = guid;
            m_strImage = image;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("guid", new DataVariant(m_strGuid));
            // Attaches the image at m_strImage as the field named file with a JPEG content type.
            AddFile(m_strImage, "file", false, "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // There is no null check or try here, so a null or non-JSON reply, or a missing
            // errorcode or msg field, throws out of AnalyseResult.
            JsonData json = JsonMapper.ToObject(strRecieve);
            if (json["errorcode"].ToString() == "0")
            {
                UnityEngine.Debug.Log("[RenderImageFinish]   " + json["msg"].ToString());
                return UploadState.UpState_Success;
            }
            else
            {
                UnityEngine.Debug.Log("errorcode:" + json["errorcode"].ToString() + "_msg:" + json["msg"].ToString());
                // Convert.ToInt32 throws on a non-numeric errorcode, after the log line above has
                // already been written.
                m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                m_strError = json["msg"].ToString();

                return UploadState.UpState_InvalidData;
            }

        }

        /// <summary>
        /// Overridden with an empty body, so nothing runs in this hook for this request.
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
