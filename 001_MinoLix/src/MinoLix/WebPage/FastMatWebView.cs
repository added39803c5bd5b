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
    }
}
