using MinoLix.DownloadMgr;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.UploadMgr;

namespace MinoLix.Tool
{
    /// <summary>
    /// Runs the network requests (the Impl classes): each Create* makes the request from args
    /// (handed to its constructor), queues it on the factory of its kind and returns it at once;
    /// the request runs asynchronously and reports through its own events. Each kind has its
    /// own limit of requests running at once. Init makes the factories (the first request makes
    /// them when Init has not run); UnInit stops every queued and running request.
    /// </summary>
    public static class ThreadHelper
    {
        private static UploadFactory s_Uploads = null;
        private static DownloadFactory<Downloader> s_NormalDownloads = null;
        private static DownloadFactory<ImageDownloader> s_ImageDownloads = null;
        private static DownloadFactory<ResourceDownloader> s_ResDownloads = null;
        private static DownloadFactory<HouseDownloader> s_HouseDownloads = null;
        private static DownloadFactory<DesignDownloader> s_DesignDownloads = null;

        public static void Init()
        {
            s_Uploads = new UploadFactory();
            s_NormalDownloads = NewFactory<Downloader>(2);
            s_ImageDownloads = NewFactory<ImageDownloader>(4);
            s_ResDownloads = NewFactory<ResourceDownloader>(4);
            s_HouseDownloads = NewFactory<HouseDownloader>(1);
            s_DesignDownloads = NewFactory<DesignDownloader>(1);
        }

        /// <summary>
        /// Force-finishes every queued and running request; Init must run again before new ones.
        /// </summary>
        public static void UnInit()
        {
            if (null == s_Uploads)
            {
                return;
            }
            s_Uploads.Clear();
            s_NormalDownloads.Clear();
            s_ImageDownloads.Clear();
            s_ResDownloads.Clear();
            s_HouseDownloads.Clear();
            s_DesignDownloads.Clear();
            s_Uploads = null;
        }

        /// <summary>
        /// Uploads run one at a time, in order. Returns null when args fit no constructor of T
        /// (logged by the factory).
        /// </summary>
        public static T CreateUploader<T>(params object[] args) where T : Uploader
        {
            EnsureInit();
            return s_Uploads.CreateAsyncUploader<T>(args);
        }

        /// <summary>
        /// The download* calls return the request already queued or running for the same file
        /// path, if any.
        /// </summary>
        public static T CreateNormalDownloader<T>(params object[] args) where T : Downloader
        {
            EnsureInit();
            return s_NormalDownloads.CreateAsyncDownloader<T>(args);
        }

        public static T CreateImageDownloader<T>(params object[] args) where T : ImageDownloader
        {
            EnsureInit();
            return s_ImageDownloads.CreateAsyncDownloader<T>(args);
        }

        public static T CreateResDownloader<T>(params object[] args) where T : ResourceDownloader
        {
            EnsureInit();
            return s_ResDownloads.CreateAsyncDownloader<T>(args);
        }

        public static T CreateHouseDownloader<T>(params object[] args) where T : HouseDownloader
        {
            EnsureInit();
            return s_HouseDownloads.CreateAsyncDownloader<T>(args);
        }

        public static T CreateDesignDownloader<T>(params object[] args) where T : DesignDownloader
        {
            EnsureInit();
            return s_DesignDownloads.CreateAsyncDownloader<T>(args);
        }

        private static DownloadFactory<T> NewFactory<T>(int nCount) where T : Downloader
        {
            DownloadFactory<T> factory = new DownloadFactory<T>();
            factory.CreateDownloader(nCount);
            return factory;
        }

        private static void EnsureInit()
        {
            if (null == s_Uploads)
            {
                Init();
            }
        }
    }
}
