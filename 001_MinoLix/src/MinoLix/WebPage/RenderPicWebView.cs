namespace MinoLix.WebPage
{
    /// <summary>
    /// The page listing the user's rendered pictures.
    /// </summary>
    public class RenderPicWebView : WebView
    {
        public override string WebName
        {
            get { return "render_pic_url"; }
        }
    }
}
