using MinoLix.DatabaseTableObj;
using MinoLix.Draw2D;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The doors and windows library, a side panel of both the 2D and the 3D editor; its model
    /// (WindoorListModel) holds the door or window selected in the 3D scene. Choosing an item
    /// (MH_ClickWindoorItem, node[0] the resource guid) fetches it and replaces the selected door
    /// or window's model as an undoable action (in the 2D plan with its 2D rebuild).
    /// </summary>
    public class WindoorWebView : WebView
    {
        public override string WebName
        {
            get { return "windoor_panel_url"; }
        }

        /// <summary>
        /// Shows the list of doors and windows from its start page.
        /// </summary>
        public void ShowWindoorList()
        {
            LoadUrl(m_pageInfo.Url);
        }

        public void ClickResItem(JSONNode node)
        {
            StartCoroutine(GoodsWebView.FetchResource(node[0].Value.ToString(), ReplaceSelected));
        }

        /// <summary>
        /// Replaces the selected door or window (the 2D selection in the plan, the model's in 3D)
        /// with the resource; nothing happens when none is selected.
        /// </summary>
        private void ReplaceSelected(Resource res)
        {
            if (Sington<StateMgr>.Instance().GetCurState() is Draw2DState)
            {
                WinDoorBase winDoor2D = Sington<SelectionManager>.Instance().Selected.Count > 0 ? Sington<SelectionManager>.Instance().Selected[0] as WinDoorBase : null;
                if (winDoor2D != null)
                {
                    ActionManager mgr = ActionManager.Get(ActionType.AMT_2D);
                    mgr.Begin<Obj3DWinDoorReplaceAction2D>(winDoor2D, res);
                    mgr.End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
                }
                return;
            }

            WinDoorBase winDoor = (m_Model as WindoorListModel).SelectObj as WinDoorBase;
            if (winDoor != null)
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                mgr.Begin<Obj3DWinDoorReplaceAction>(winDoor, res);
                mgr.End(Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
        }
    }
}
