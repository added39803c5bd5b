namespace MinoLix.WebPage
{
    /// <summary>
    /// The drop-ceiling editor's page of shapes and lamp troughs.
    /// </summary>
    public class DropCeilWebView : WebView
    {
        public override string WebName
        {
            get { return "drop_ceil_url"; }
        }
    }
}
