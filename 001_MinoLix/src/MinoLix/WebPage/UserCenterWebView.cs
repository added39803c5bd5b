using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The user's own page (account, designs, house models); opening a design or a house model
    /// loads it as the start page does.
    /// </summary>
    public class UserCenterWebView : WebView
    {
        public override string WebName
        {
            get { return "user_center_url"; }
        }

        public void OpenBluePrint(JSONNode node)
        {
            Sington<UIController>.Instance().GetView<DesignNavWebView>().OpenBluePrint(node);
        }

        public void OpenHouseModel(JSONNode node)
        {
            Sington<UIController>.Instance().GetView<DesignNavWebView>().OpenHouseModel(node);
        }
    }
}
