/*
 * Downloads a house model image and, on success, stores the associated HouseModelInfo in the local
 * database through DatabaseHelper. The outcome is kept in a lock-guarded flag that
 * IsDownloadSuccess reads.
 */
using System;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Tool;
using UnityEngine;


namespace MinoLix.Impl
{
    internal class HouseModelImgDownload : ImageDownloader
    {
        private HouseModelInfo m_HouseModelInfo;
        public bool m_IsDownloadSuccess = false;
        private object m_objSync = new object();

        public HouseModelImgDownload(string strUrl, string strPath, int timeOut, HouseModelInfo itemObj)
            : base(strUrl, strPath, timeOut)
        {
            m_HouseModelInfo = itemObj;
        }

        public override void PostDownload(String strMsg)
        {
            lock (m_objSync)
            {
                // Any non-empty message counts as failure and returns before the database is
                // touched, leaving the flag false.
                if (!String.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }

                // The flag becomes true before the database write, but readers wait on the same
                // lock, so they see it only after the write ends. Database exceptions are logged
                // and do not clear the flag.
                m_IsDownloadSuccess = true;
                try
                {
                    //数据库操作
                    if (m_HouseModelInfo != null)
                    {
                        Sington<DatabaseHelper>.Instance().HouseModelInfoDataOne(m_HouseModelInfo);
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("Database Download ::::::::::::::::::::::::::::::::" + ex.Message);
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

        /// <summary>
        /// Returns the created downloader so its IsDownloadSuccess can be polled.
        /// </summary>
        public static HouseModelImgDownload Download(object[] obj)
        {
            return MinoLix.Tool.ThreadHelper.CreateImageDownloader<HouseModelImgDownload>(obj);
        }
    }
}
