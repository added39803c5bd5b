using System.Collections;
using MinoLix.DatabaseTableObj;
using MinoLix.DesignNav;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The start page after login: the house-model library and the user's designs. Opening a
    /// house model or a design (node[0] its guid) fetches its details and pack file and loads it
    /// through LoadHpackState; a failed request is reported and leaves the house as it was.
    /// Creating a house model starts an empty 2D plan.
    /// </summary>
    public class DesignNavWebView : WebView
    {
        public override string WebName
        {
            get { return "design_nav_url"; }
        }

        public void CreateHouseModel(JSONNode node)
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.NewHouseState));
        }

        public void OpenHouseModel(JSONNode node)
        {
            LoadHouseModel(node[0].Value.ToString());
        }

        public void OpenBluePrint(JSONNode node)
        {
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(LoadBluePrint(node[0].Value.ToString()));
        }

        public void OpenUserCenter(JSONNode node)
        {
            Sington<UIHelper>.Instance().ShowUserCenterWebView(true);
        }

        /// <summary>
        /// Fetches the house model of that guid and loads it (see the class summary); a failure
        /// also ends a model replacement that was under way.
        /// </summary>
        public void LoadHouseModel(string strGuid)
        {
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(RequestHouseModel(strGuid));
        }

        private IEnumerator RequestHouseModel(string strGuid)
        {
            DesignNavModel model = new DesignNavModel();
            HouseModelDetailsRequest req = HouseModelDetailsRequest.PostRequest(new object[] { Sington<URLconfig>.Instance().HouseModelDetailsUrl, strGuid, model });
            yield return new AsyncNetOp(req);
            if (req.GetState() != UploadState.Succeed)
            {
                OnLoadFailed("户型详细信息请求失败(~@~)");
                yield break;
            }
            HouseModelDetails details = model.GetHouseDetails();
            HouseModelDataFileDownload.Download(new object[] { details.FileUrl, details.FilePath, 30000, details, NewDownloadEvent(details.FilePath) });
        }

        private IEnumerator LoadBluePrint(string strGuid)
        {
            MyBluePrintDetailsRequest req = MyBluePrintDetailsRequest.PostRequest(new object[] { Sington<URLconfig>.Instance().BluePrintDetailsUrl, strGuid });
            yield return new AsyncNetOp(req);
            if (req.GetState() != UploadState.Succeed)
            {
                OnLoadFailed("方案详细信息请求失败(~@~)");
                yield break;
            }
            MyBluePrintDetails details = req.GetBluePrintDetails();
            MyBluePrintDataFileDownload.Download(new object[] { details.FileUrl, details.FilePath, 30000, details, NewDownloadEvent(details.FilePath) });
        }

        private DownloadHouseFileEvent NewDownloadEvent(string strPath)
        {
            DownloadHouseFileEvent evt = new DownloadHouseFileEvent(strPath);
            Sington<EventDispatcher>.Instance().RegistEventListener(evt, OnHouseFileDownloaded);
            return evt;
        }

        private void OnHouseFileDownloaded(EventBase eventBase)
        {
            DownloadHouseFileEvent evt = eventBase as DownloadHouseFileEvent;
            Sington<EventDispatcher>.Instance().RemoveEventListener(evt, OnHouseFileDownloaded);
            if (evt.ResponseMsg != ResMessages.Success)
            {
                OnLoadFailed("文件下载失败(~@~)");
                return;
            }
            Sington<House>.Instance().SetLoadingPath(evt.DataFilePath);
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.LoadHpackState));
        }

        private void OnLoadFailed(string strMessage)
        {
            Sington<House>.Instance().IsReplaceHouseModel = false;
            Sington<UIHelper>.Instance().LogMessage(strMessage);
        }
    }
}
