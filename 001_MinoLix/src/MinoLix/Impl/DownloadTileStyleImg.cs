/*
 * Downloads one tile style image and records under a lock whether the download reported an error,
 * so IsDownloadSuccess can read a consistent flag from another thread.
 */
using System;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using UnityEngine;


namespace MinoLix.Impl
{
    public class DownloadTileStyleImg : ImageDownloader
    {
        public bool m_bSuccess = false;
        private object m_objSync = new object();

        public DownloadTileStyleImg(string strUrl, string strPath, int timeOut)
            : base(strUrl, strPath, timeOut)
        {

        }

        public override void PostDownload(String strMsg)
        {
            // A null or empty message counts as success and any text marks failure. The flag
            // starts false, so it reads false until PostDownload has run.
            lock (m_objSync)
            {
                if (!String.IsNullOrEmpty(strMsg))
                {
                    m_bSuccess = false;
                }
                else
                {
                    m_bSuccess = true;
                }
            }
        }

        public bool IsDownloadSuccess()
        {
            lock (m_objSync)
            {
                return m_bSuccess;
            }
        }
    }
}
