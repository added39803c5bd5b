/*
 * Downloads a picture for a combination group item and, once the file arrives, stores the
 * GroupItem record through DatabaseHelper. PostDownload writes the result flag and
 * IsDownloadSuccess reads it, both under the same lock object.
 */
using MinoLix.CupboardTool;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;
using MinoLix.DownloadMgr;
using MinoLix.Tool;  
using System;

namespace MinoLix.Impl
{
    /// <summary>
    /// 下载组合素材分类的图片
    /// </summary>
    class CupboardImgDownload : ImageDownloader
    {
        public CupboardImgDownload(string strUrl, string strPath, int timeOut, GroupItem itemObj) : base(strUrl, strPath, timeOut)
        {
            m_GroupItem = itemObj;
        }
        public override void PostDownload(string strMsg)
        {
            lock (m_objSync)
            {
                // A non-empty message means the download failed; null or empty counts as success.
                if (!string.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                }
                else
                {
                    // The flag is set before the database write, so a database exception is only
                    // logged and the download still reads as successful.
                    m_IsDownloadSuccess = true;
                    try
                    {
                        if (m_GroupItem != null)
                        {
                            Sington<DatabaseHelper>.Instance().GroupItemDataOne(m_GroupItem);
                        }

                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.Log("Database Download ::::::::::::::::::::::::::::::::" + ex.Message);
                    }
                }
            }
        }

        public bool IsDownloadSuccess()
        {
            lock (m_objSync)
            {
                return m_IsDownloadSuccess;
            }
        }
        private GroupItem m_GroupItem;       
        public bool m_IsDownloadSuccess = false;
        private object m_objSync = new object();
        public static void Download(object[] obj)
        {
            // The downloader created here is this class.
            ThreadHelper.CreateImageDownloader<CupboardImgDownload>(obj);
        }
    }
}
