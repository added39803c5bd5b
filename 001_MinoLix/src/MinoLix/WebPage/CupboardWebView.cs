using System.Collections;
using System.Collections.Generic;
using LitJson;
using MinoLix.CupboardTool;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.ResManager;
using MinoLix.Actions;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The cupboard tool's library page; its model (CupboardEditModel) holds the download
    /// progress of the cupboard resources, which the page is sent on each change.
    /// </summary>
    public class CupboardWebView : WebView
    {
        public override string WebName
        {
            get { return "cupboard_panel_url"; }
        }

        public override void ApplyModelChanged()
        {
            base.ApplyModelChanged();
            SendDownloadSchedule(this, m_Model as CupboardEditModel);
        }

        /// <summary>
        /// Sends the page each resource's progress (editorClient_downloadSchedule with guid and
        /// progress); nothing before the page's browser is set up.
        /// </summary>
        internal static void SendDownloadSchedule(WebPanel panel, CupboardEditModel model)
        {
            if (model == null || string.IsNullOrEmpty(panel.BrowserURL))
            {
                return;
            }
            foreach (KeyValuePair<string, float> pair in model.DicDownload)
            {
                panel.CallFunction("editorClient_downloadSchedule", pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The page's request for the download progress of its cupboard resources.
        /// </summary>
        public void UpdateGroupInfo(JSONNode node)
        {
            SendDownloadSchedule(this, m_Model as CupboardEditModel);
        }

        /// <summary>
        /// The page's "define your own" button: opens the cupboard designer in its overview camera
        /// (NewcupOLState, the one its exit leads back to the cupboard tool's overview from).
        /// </summary>
        public void ClickSelfDefineBtn(JSONNode node)
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(NewcupOLState));
        }

        /// <summary>
        /// The page's choice (node[0] a guid). A cabinet of the group library (/group/download
        /// knows the guid) is fetched with each of its parts, its progress kept in
        /// CupboardEditModel.DicDownload and sent to the page, and is built at the view's drop
        /// point on the current floor as one undoable cupboard step; any other guid is a good,
        /// placed there alone as an undoable cupboard creation. A part that can't be fetched
        /// places nothing.
        /// </summary>
        public void ClickCupboardItem(JSONNode node)
        {
            StartCoroutine(PlaceCupboardItem((string)node[0]));
        }

        private IEnumerator PlaceCupboardItem(string strGuid)
        {
            DownloadCupboardInfo info = DownloadCupboardInfo.PostRequestDownloadCupboardInfo(strGuid, false);
            yield return new AsyncNetOp(info);
            if (!info.IsUploadSuccess())
            {
                yield return GoodsWebView.FetchResource(strGuid, PlaceGoods);
                yield break;
            }
            GroupResource res = ResourceManager.Instance().GetGroupResourcesByGuid(strGuid);
            JsonData json = JsonMapper.ToObject(res.GroupDescription);
            List<string> lstParts = new List<string> { json["MainGUID"].ToString() };
            for (int i = 0; i < json["list"].Count; ++i)
            {
                lstParts.Add(json["list"][i]["m_GUID"].ToString());
            }
            CupboardEditModel model = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
            int nReady = 0;
            for (int i = 0; i < lstParts.Count; ++i)
            {
                yield return GoodsWebView.FetchResource(lstParts[i], r => ++nReady);
                if (nReady <= i)
                {
                    yield break;
                }
                model.SetResDowloadProgress(strGuid, (float)nReady / lstParts.Count);
            }
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            ActionManager mgr = ActionManager.Get(ActionType.AMT_Cupboard);
            mgr.Begin<GroupCreateAction>(Group.Create(res, GoodsWebView.GetDropPoint(floor), Quaternion.identity));
            mgr.End(Sington<UIController>.Instance().GetView<CupboardEditView>().UpdateUndoRedo);
        }

        /// <summary>
        /// A good of the page, spawned at the drop point of the current floor as an undoable
        /// cupboard creation.
        /// </summary>
        private static void PlaceGoods(Resource res)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            ActionManager mgr = ActionManager.Get(ActionType.AMT_Cupboard);
            Obj3DCreateAction action = mgr.Begin<Obj3DCreateAction>(floor);
            if (action.Spawn<CupboardItem>(res.GetAssetPathByLevel(), res.GetSize(), GoodsWebView.GetDropPoint(floor), Quaternion.identity, Vector3.one, res.DeepCopy(), (PlaceType)res.Position) != null)
            {
                mgr.End(action, Sington<UIController>.Instance().GetView<CupboardEditView>().UpdateUndoRedo);
            }
            else
            {
                mgr.End(true, null);
            }
        }
    }
}
