namespace MinoLix.WebPage
{
    /// <summary>
    /// A view of its own (bound by UIController) that shows a page in an embedded browser; the
    /// page's MH_ calls reach the nearest WebView above the calling browser. A WebPanel inside
    /// it, closer to its own browser, is found as the panel.
    /// </summary>
    public abstract class WebView : WebPanel
    {
    }
}
