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
    }
}
