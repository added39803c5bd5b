using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.LightsEdit;
using MinoLix.Actions;
using MinoLix.UIMgr;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
namespace MinoLix.WebPage
{
    /// <summary>
    /// The library of light groups.
    /// </summary>
    public class EmLightGroupListWebView : WebView
    {
        public override string WebName
        {
            get { return "light_group_list_url"; }
        }

        /// <summary>
        /// The page's choice of a light group (node[0] its guid, node[1] its description, the ext
        /// it was uploaded with): its lights are made from the description and grouped at the
        /// middle of the current floor, just under the ceiling as the editor places a new light,
        /// as one undoable step of the light editor. The placed group keeps that description under
        /// the library's guid, so the saved house holds its guid and lights. A description of
        /// fewer than two lights places nothing.
        /// </summary>
        public void ClickLightGroupItem(JSONNode node)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Vector3 vPos = floor.GetBound().center.Vector2ToVector3(floor.GetHeight() + floor.GetStartHeight() - 0.1f);
            ActionManager mgr = ActionManager.Get(ActionType.AMT_Light2D);
            LightObjGroupCreateAction action = mgr.Begin<LightObjGroupCreateAction>(floor, vPos, Quaternion.identity, (string)node[1]);
            mgr.End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            if (action != null && action.Inst != null)
            {
                ObjGroupDataInfo info = ObjGroupDataInfo.HSLightFromJsonString((string)node[1]);
                info.Guid = (string)node[0];
                action.Inst.DataInfo = info;
            }
        }
    }
}
