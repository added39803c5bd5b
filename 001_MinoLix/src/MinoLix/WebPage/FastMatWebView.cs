using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The quick material page inside the house settings view.
    /// </summary>
    public class FastMatWebView : WebView
    {
        public override string WebName
        {
            get { return "fast_mat_url"; }
        }

        /// <summary>
        /// The material list's resources: marks those already downloaded (as UpdateResInfo).
        /// </summary>
        public void UpdateFastMat(JSONNode node)
        {
            UpdateResInfo(node);
        }

        /// <summary>
        /// The page's choice of a material (node[0] its guid): it is fetched to this machine and
        /// the page is told it is downloaded.
        /// </summary>
        public void ClickMatItem(JSONNode node)
        {
            string strGuid = (string)node[0];
            StartCoroutine(GoodsWebView.FetchResource(strGuid, res => CallFunction("editorClient_downloadSchedule", strGuid, 100)));
        }
    }
}
