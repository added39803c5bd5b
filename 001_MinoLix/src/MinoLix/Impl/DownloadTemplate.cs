/*
 * Logs the progress and result of image downloads as a sample ImageDownloader subclass, and
 * TestDownload starts three downloads of one source into three local files through ThreadHelper.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Tool;
using System.Threading;
using UnityEngine;

namespace MinoLix.Impl
{
    public class DownloadTemplate : ImageDownloader
    {

        /// <summary>
        /// The timeout is fixed at 5000 for every instance, so only the url and the target path
        /// vary.
        /// </summary>
        public DownloadTemplate(string url, string path) : base(url, path, 5000)
        {
        }

        /// <summary>
        /// An empty message is read as success and logs the saved file path; any other text is
        /// logged as the error.
        /// </summary>
        public override void PostDownload(string strMsg)
        {
            if (strMsg.Length == 0)
                Debug.Log(GetName() + " success, file location: " + GetFilePath());
            else
                Debug.Log(GetName() + " error: " + strMsg);
        }

        public override void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress)
        {
            // Logging the managed thread id shows which thread reports progress.
            Debug.Log("Thread id: " + Thread.CurrentThread.ManagedThreadId);
            Debug.Log("download " + m_strUrl + " " + "c: " + lCurDataSize + " " + "progress: " + progress.ToString("f2"));
        }

        /// <summary>
        /// Only the first downloader is returned, and the other two run with no reference kept.
        /// Each array gives a url and a path in the constructor's order.
        /// </summary>
        public static DownloadTemplate TestDownload()
        {

            DownloadTemplate dt = ThreadHelper.CreateImageDownloader<DownloadTemplate>(new object[]
            {
                "http://img01.taopic.com/140908/235110-140ZPG15845.jpg","D:\\test.jpg"
            });
            ThreadHelper.CreateImageDownloader<DownloadTemplate>(new object[]
            {
                "http://img01.taopic.com/140908/235110-140ZPG15845.jpg","D:\\test1.jpg"
            });
            ThreadHelper.CreateImageDownloader<DownloadTemplate>(new object[]
            {
                "http://img01.taopic.com/140908/235110-140ZPG15845.jpg","D:\\test2.jpg"
            });
            return dt;

        }
    }
}
