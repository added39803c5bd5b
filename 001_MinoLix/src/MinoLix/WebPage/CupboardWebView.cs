using System.Collections.Generic;
using MinoLix.CupboardTool;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.PelvaRo;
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
        /// The page's choice (node[0] the resource guid): once fetched it is placed at the view's
        /// drop point on the current floor as an undoable cupboard creation.
        /// </summary>
        public void ClickCupboardItem(JSONNode node)
        {
            StartCoroutine(GoodsWebView.FetchResource((string)node[0], res =>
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
            }));
        }
    }
}
