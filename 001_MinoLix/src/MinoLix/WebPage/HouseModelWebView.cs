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
    /// The library of house models shown to replace the current house's structure. Choosing a
    /// model (MH_ChangeHouseModel) keeps the current house's identity and bound in
    /// House.TempHouseInfo / TempRectBound, marks the house as replacing, fetches the model's
    /// details and pack file and loads it through LoadHpackState, which keeps the placed objects
    /// (OverlookState finishes the replacement). A failed request leaves the house as it was.
    /// </summary>
    public class HouseModelWebView : WebView
    {
        public override string WebName
        {
            get { return "house_model_url"; }
        }

        /// <summary>
        /// Hides the library.
        /// </summary>
        public void Close()
        {
            Sington<UIHelper>.Instance().ShowReplaceHouseModelView(false);
        }

        /// <summary>
        /// The page's choice: node[0] is the guid of the house model to put in place.
        /// </summary>
        public void ReplaceHouseModel(JSONNode node)
        {
            string strGuid = node[0].Value.ToString();
            House house = Sington<House>.Instance();
            house.TempHouseInfo = house.GetHouseInfoCopy();
            house.TempRectBound = house.GetCurrentFloor().GetBound();
            house.IsReplaceHouseModel = true;
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(LoadHouseModel(strGuid));
        }

        private IEnumerator LoadHouseModel(string strGuid)
        {
            DesignNavModel model = new DesignNavModel();
            HouseModelDetailsRequest req = HouseModelDetailsRequest.PostRequest(new object[] { Sington<URLconfig>.Instance().HouseModelDetailsUrl, strGuid, model });
            yield return new AsyncNetOp(req);
            if (req.GetState() != UploadState.Succeed)
            {
                Sington<House>.Instance().IsReplaceHouseModel = false;
                Sington<UIHelper>.Instance().LogMessage("户型详细信息请求失败(~@~)");
                yield break;
            }

            HouseModelDetails details = model.GetHouseDetails();
            DownloadHouseFileEvent evt = new DownloadHouseFileEvent(details.FilePath);
            Sington<EventDispatcher>.Instance().RegistEventListener(evt, OnHouseFileDownloaded);
            HouseModelDataFileDownload.Download(new object[] { details.FileUrl, details.FilePath, 30000, details, evt });
        }

        private void OnHouseFileDownloaded(EventBase eventBase)
        {
            DownloadHouseFileEvent evt = eventBase as DownloadHouseFileEvent;
            Sington<EventDispatcher>.Instance().RemoveEventListener(evt, OnHouseFileDownloaded);
            if (evt.ResponseMsg != ResMessages.Success)
            {
                Sington<House>.Instance().IsReplaceHouseModel = false;
                Sington<UIHelper>.Instance().LogMessage("户型文件下载失败(~@~)");
                return;
            }
            Close();
            Sington<House>.Instance().SetLoadingPath(evt.DataFilePath);
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.LoadHpackState));
        }
    }
}
