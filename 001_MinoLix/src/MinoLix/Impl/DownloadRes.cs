/*
 * Downloads one Resource asset and reports byte counts and progress to the speed and progress
 * singletons. On success it writes the Resource record through DatabaseHelper. Progress is keyed
 * by the goods id when one is given and by the resource guid otherwise, while SpawnsLoadProgress
 * always uses the guid. PostDowloadRes registers that key before the downloader is created.
 */
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.Utility;
using UnityEngine;
using MinoLix.Net;

namespace MinoLix.Impl
{
    public class DownloadRes : ResourceDownloader
    {
        public DownloadRes(Resource res, string url, string savePath, string goodsId = "") : base(url, savePath, 120000)
        {
            m_Resource = res;
            m_goodsId = goodsId;
            // The read limit is set to 60000, separately from the 120000 passed to the base.
            SetReadTimeout(60000);
            Sington<SpawnsLoadProgress>.Instance().AddAsset(m_Resource.Guid);
        }

        public override void PostDownload(string strMsg)
        {
            string asset = string.IsNullOrEmpty(m_goodsId) ? m_Resource.Guid : m_goodsId;
            // strMsg must not be null; empty means success. On failure both trackers are told
            // false and the record is not written.
            if (strMsg.Length > 0)
            {
                Debug.LogError(string.Format("DownloadRes Failed : {0} , Guid : {1}", strMsg,m_Resource.Guid));
                Sington<SpawnsLoadProgress>.Instance().OneAssetLoad(m_Resource.Guid, false);
                Sington<DownloadProgressManager>.Instance().FinishDownload(asset, false);
                return;
            }
            Sington<SpawnsLoadProgress>.Instance().OneAssetLoad(m_Resource.Guid, true);
            // The database record is written before DownloadProgressManager hears of the finish.
            Sington<DatabaseHelper>.Instance().ResourceDataOne(m_Resource);          
            Sington<DownloadProgressManager>.Instance().FinishDownload(asset, true);
        }

        public override void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress)
        {
            Sington<HttpSpeedWrapper>.Instance().UpdateHttpSpeedSubInfo(m_Resource.Guid, lOnceDatasize, HttpSpeedWrapper.HttpDUType.Download);

            string asset = string.IsNullOrEmpty(m_goodsId) ? m_Resource.Guid : m_goodsId;
            Sington<DownloadProgressManager>.Instance().SetResDowloadProgress(asset, progress);
        }

        public static DownloadRes PostDowloadRes(Resource res, string goodsId = "")
        {
            string asset = string.IsNullOrEmpty(goodsId) ? res.Guid : goodsId;
            Sington<DownloadProgressManager>.Instance().RegisterGuidResDownload(asset);
            return ThreadHelper.CreateResDownloader<DownloadRes>(res, res.GetAssetUrlByLevel(), res.GetAssetPathByLevel(), asset);
        }

        public bool IsDownloadSuccess()
        {
            DownloadState eState = GetState();
            if (eState == DownloadState.DownState_Success || DownloadState.DownState_FileExist == eState)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the state to 100 for a success or an existing file, 0 for a timeout and -1 for any
        /// other state.
        /// </summary>
        public int GetDownloadResult()
        {
            DownloadState eState = GetState();
            if (eState == DownloadState.DownState_Success || eState == DownloadState.DownState_FileExist)
            {
                return 100;
            }
            else if (eState == DownloadState.DownState_Timeout)
            {
                return 0;
            }
            return -1;
        }

        protected Resource m_Resource;
        protected string m_goodsId;

    }
}
