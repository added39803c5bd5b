/*
 * Downloads a goods image and, when it succeeds, writes the goods item to the local database
 * through DatabaseHelper. A lock-guarded flag lets callers ask whether the download succeeded.
 */
using System;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using UnityEngine;


namespace MinoLix.Impl
{
    internal class GoodsImgDownload : ImageDownloader
    {
        private GoodsItem m_GoodsItem;
        public bool m_IsDownloadSuccess = false;
        private object m_objSync = new object();

        public GoodsImgDownload(string strUrl, string strPath, int timeOut, GoodsItem itemObj)
            : base(strUrl, strPath, timeOut)
        {
            m_GoodsItem = itemObj;
        }

        public override void PostDownload(String strMsg)
        {
            // The database write runs while the lock is held, so IsDownloadSuccess cannot return
            // true until that write has finished or failed.
            lock (m_objSync)
            {
                if (!String.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }

                m_IsDownloadSuccess = true;
                try
                {
                    if (m_GoodsItem != null)
                    {
                        Sington<DatabaseHelper>.Instance().GoodsItemDataOne(m_GoodsItem);
                    }
                }
                catch (Exception ex)
                {
                    // A database error is only logged. The flag stays true because the download
                    // itself reported success.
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
        /// Passes the object array to ThreadHelper and keeps no reference, so this path gives the
        /// caller nothing to poll.
        /// </summary>
        public static void Download(object[] obj)
        {
            MinoLix.Tool.ThreadHelper.CreateImageDownloader<GoodsImgDownload>(obj);
        }
    }
}
