/*
 * Downloads a blueprint image and, on success, saves its BluePrintInfo row locally, exposing the
 * outcome through IsDownloadSuccess. PostDownload and IsDownloadSuccess share m_objSync, so a read
 * of the flag cannot overlap its write.
 */
using MinoLix.Message;
using System;
using UnityEngine;
using MinoLix.UploadMgr;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;

namespace MinoLix.Impl
{
    internal class MyBluePrintImgDownload : ImageDownloader
    {
        private BluePrintInfo m_BluePrintInfo;
        public bool m_IsDownloadSuccess = false;
        private System.Object m_objSync = new System.Object();
        public MyBluePrintImgDownload(string strUrl, string strPath, int timeOut, BluePrintInfo itemObj)
            : base(strUrl, strPath, timeOut)
        {
            m_BluePrintInfo = itemObj;
        }

        public override void PostDownload(string strMsg)
        {
            lock (m_objSync)
            {
                // Any message text means failure and skips the database.
                if (!string.IsNullOrEmpty(strMsg))
                {
                    m_IsDownloadSuccess = false;
                    return;
                }
                else
                {
                    // Success is recorded before the database write, so a failed insert is only
                    // logged and the download still reports success.
                    m_IsDownloadSuccess = true;
                    try
                    {
                        // A null info skips the database step entirely.
                        if (m_BluePrintInfo != null)
                        {
                            Sington<DatabaseHelper>.Instance().BulePrintDataOne(m_BluePrintInfo);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Database MyBluePrintImgDownload ::::::::::::::::::::::::::::::::" + e.Message);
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

        public static void Download(object[] obj)
        {
            // obj follows the constructor order: url, path, timeout, info; the downloader is not
            // returned.
            MinoLix.Tool.ThreadHelper.CreateImageDownloader<MyBluePrintImgDownload>(obj);
        }
    }
}
