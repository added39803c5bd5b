using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The library of house models shown to replace the current house's structure. Choosing a
    /// model (MH_ChangeHouseModel, node[0] its guid) keeps the current house's identity and bound
    /// in House.TempHouseInfo / TempRectBound, marks the house as replacing and loads the model
    /// as DesignNavWebView does; LoadHpackState then keeps the placed objects and OverlookState
    /// finishes the replacement. A failed load ends the replacement and leaves the house as it was.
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

        public void ReplaceHouseModel(JSONNode node)
        {
            House house = Sington<House>.Instance();
            house.TempHouseInfo = house.GetHouseInfoCopy();
            house.TempRectBound = house.GetCurrentFloor().GetBound();
            house.IsReplaceHouseModel = true;
            Sington<UIController>.Instance().GetView<DesignNavWebView>().LoadHouseModel(node[0].Value.ToString());
        }
    }
}
