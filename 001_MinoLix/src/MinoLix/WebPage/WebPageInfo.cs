using UnityEngine;

namespace MinoLix.WebPage
{
    /// <summary>
    /// One page the program shows in an embedded browser: the address configured for it, the
    /// address the browser shows now, and the title and size its view is laid out with.
    /// </summary>
    public class WebPageInfo
    {
        /// <summary>
        /// A page at that address; the current address starts as the same one, and the title and
        /// size are empty (a zero size keeps the view's own layout).
        /// </summary>
        public WebPageInfo(string url)
        {
            Url = url;
            CurrentUrl = url;
            TitleName = string.Empty;
        }

        /// <summary>
        /// The configured address; callers append their query arguments to it.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The address Refresh loads: the configured one unless a caller pointed the page elsewhere.
        /// </summary>
        public string CurrentUrl { get; set; }

        public string TitleName { get; set; }

        /// <summary>
        /// Width and height of the page in canvas units; zero or negative keeps the laid-out size.
        /// </summary>
        public Vector2 PageSize { get; set; }
    }
}
