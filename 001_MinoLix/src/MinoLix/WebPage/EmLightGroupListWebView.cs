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
    }
}
