using MinoLix.DatabaseTableObj;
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
        /// The page's choice of a light group (node[0] its guid, node[1] its description): the
        /// group is placed at the view's drop point as object groups are.
        /// </summary>
        public void ClickLightGroupItem(JSONNode node)
        {
            ObjGroupResource res = new ObjGroupResource();
            res.Guid = (string)node[0];
            res.ObjGroupDescription = (string)node[1];
            GoodsWebView.PlaceObjGroup(res);
        }
    }
}
