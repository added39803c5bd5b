/*
 * Abstract Downloader bases that each raise the timeout to a minimum after the base constructor
 * runs: 30000 for images, houses and designs, and 60000 for resources. For example, a request of
 * 5000 becomes 30000 in ImageDownloader, while 90000 is kept.
 */
using UnityEngine;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.UIMgr;
using MinoLix.Net;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.DatabaseOption;

namespace MinoLix.Impl
{
    public abstract class ImageDownloader : Downloader
    {
        public ImageDownloader(string strUrl, string strPath, int nTimeout) : base(strUrl, strPath, nTimeout)
        {
            if (m_nTimeout < 30000)
                m_nTimeout = 30000;
        }
    }

    public abstract class ResourceDownloader : Downloader
    {
        public ResourceDownloader(string strUrl, string strPath, int nTimeout) : base(strUrl, strPath, nTimeout)
        {
            // ResourceDownloader gets the larger floor; DownloadRes passes 120000, which stays as
            // is.
            if (m_nTimeout < 60000)
                m_nTimeout = 60000;
        }
    }

    public abstract class HouseDownloader : Downloader
    {
        public HouseDownloader(string strUrl, string strPath, int nTimeout) : base(strUrl, strPath, nTimeout)
        {
            if (m_nTimeout < 30000)
                m_nTimeout = 30000;
        }
    }

    public abstract class DesignDownloader : Downloader
    {
        public DesignDownloader(string strUrl, string strPath, int nTimeout) : base(strUrl, strPath, nTimeout)
        {
            if (m_nTimeout < 30000)
                m_nTimeout = 30000;
        }
    }
}
