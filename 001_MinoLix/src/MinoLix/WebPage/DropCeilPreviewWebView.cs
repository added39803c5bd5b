using ZenFulcrum.EmbeddedBrowser;
namespace MinoLix.WebPage
{
    /// <summary>
    /// The drop-ceiling library shown in the 3D preview.
    /// </summary>
    public class DropCeilPreviewWebView : WebView
    {
        public override string WebName
        {
            get { return "drop_ceil_preview_url"; }
        }

        /// <summary>
        /// The page's choice (node[0] the resource guid): fetched and placed as a goods item is.
        /// </summary>
        public void ClickResItem(JSONNode node)
        {
            StartCoroutine(GoodsWebView.FetchResource((string)node[0], GoodsWebView.PlaceGoods));
        }
    }
}
