/*
 * Downloads the preview image for a house's details and, when the download succeeds, saves those
 * HouseModelDetails to the local database. A lock-guarded flag records the outcome for
 * IsDownloadSuccess.
 */
using System;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.Impl
{
    internal class HouseModelDetailsImgDowload : ImageDownloader
    {
        private HouseModelDetails m_HouseModelDetails;
        public bool m_IsDownloadSuccess = false;
        private object m_objSync = new object();

        public HouseModelDetailsImgDowload(string strUrl, string strPath, int timeOut, HouseModelDetails itemObj)
            : base(strUrl, strPath, timeOut)
        {
            m_HouseModelDetails = itemObj;
        }

        public override void PostDownload(String strMsg)
        {
            lock (m_objSync)
            {
                if (!String.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }

                // The flag is set before the database write but under the same lock, so
                // IsDownloadSuccess waits until the write ends. A null details object skips the
                // write.
                m_IsDownloadSuccess = true;
                try
                {
                    if (m_HouseModelDetails != null)
                    {
                        Sington<DatabaseHelper>.Instance().HouseModelDetailsDataOne(m_HouseModelDetails);
                    }
                }
                catch (Exception ex)
                {
                    // Database errors are logged and swallowed, and the success flag stays true.
                    Debug.Log("HouseModelDetails imag download Database Download ::::::::::::::::::::::::::::::::" + ex.Message);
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
        /// Returns the created instance so the caller can poll IsDownloadSuccess.
        /// </summary>
        public static HouseModelDetailsImgDowload Download(object[] obj)
        {
            return MinoLix.Tool.ThreadHelper.CreateImageDownloader<HouseModelDetailsImgDowload>(obj);
        }
    }
}
