/***************
 * 下载图片使用
 * *************/
using MinoLix.Game.Event;
using UnityEngine;

namespace MinoLix.Impl
{
    internal class ImageDownload : ImageDownloader
    {
        /// <summary>
        /// Event dispatched when the download ends; when it is null, nothing is dispatched.
        /// </summary>
        ImageDownloadEvent m_ImgEvent;
        public ImageDownload(string strUrl, string strPath, int timeOut, ImageDownloadEvent imgEvent) : base(strUrl, strPath, timeOut)
        {
            m_ImgEvent = imgEvent;
        }

        public bool IsDownloadSuccess
        {
            get
            {
                // A file that already exists at the path counts as success, just like a fresh
                // download.
                MinoLix.DownloadMgr.DownloadState state = GetState();
                return (state == MinoLix.DownloadMgr.DownloadState.DownState_FileExist ||
                    state == MinoLix.DownloadMgr.DownloadState.DownState_Success);
            }
        }
        public override void PostDownload(string strMsg)
        {
            if (m_ImgEvent != null)
            {
                // A null or empty message means success, and any text marks failure.
                if (string.IsNullOrEmpty(strMsg))
                    m_ImgEvent.ResponseMsg = ResMessages.Success;
                else
                    m_ImgEvent.ResponseMsg = ResMessages.Unsuccess;
                Sington<EventDispatcher>.Instance().DispatchEvent(m_ImgEvent);
            }
        }

        /// <summary>
        /// Starts the download of url into path; without a time limit it waits 30 s, without an
        /// event it reports through IsDownloadSuccess alone.
        /// </summary>
        public static ImageDownload ImgDownload(string url, string path, int timeOut = 30000, ImageDownloadEvent imgEvent = null)
        {
            // The argument array follows the constructor's parameter order: url, path, timeOut,
            // imgEvent.
            return MinoLix.Tool.ThreadHelper.CreateImageDownloader<ImageDownload>(new object[] { url, path, timeOut, imgEvent });
        }
    }
}
