using MinoLix.UIMgr;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// A side panel that shows a page of the backend in an embedded browser. The browser sits on
    /// m_BrowserImgPanel; the page's address comes from WebPageManager under WebName. The page is
    /// loaded when the panel shows (always when IsRefreshOnShow, else only once marked dirty) and
    /// OnBrowserLoad runs once it has loaded. The page calls back through the MH_ functions of
    /// GlobalJSFunctions, which find the panel above the calling browser.
    /// </summary>
    public abstract class WebPanel : SidePanelViewPresenter, IWebBrowser
    {
        [SerializeField]
        protected GameObject m_BrowserImgPanel;

        protected Browser m_Browser;

        /// <summary>
        /// Never null: an empty page until WebPageManager hands the configured one.
        /// </summary>
        protected WebPageInfo m_pageInfo = new WebPageInfo(string.Empty);

        private bool m_bDirty = true;

        /// <summary>
        /// The name the page is configured under in the backend's page list.
        /// </summary>
        public abstract string WebName { get; }

        /// <summary>
        /// Whether every show reloads the page; a panel that loads its own address on show turns it
        /// off.
        /// </summary>
        public bool IsRefreshOnShow { get; protected set; } = true;

        /// <summary>
        /// The address the browser shows now; "" before the first load.
        /// </summary>
        public string BrowserURL
        {
            get { return m_Browser != null ? m_Browser.Url : string.Empty; }
        }

        public WebPageInfo PageInfo
        {
            get { return m_pageInfo; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            m_Browser = m_BrowserImgPanel.GetComponent<Browser>();
            m_Browser.onLoad += OnBrowserLoad;
            Sington<WebPageManager>.Instance().AddWebBrowser(this);
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (IsRefreshOnShow || m_bDirty)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Takes a new page and loads it now if the panel is visible, else on its next show.
        /// </summary>
        public void SetPageInfo(WebPageInfo info)
        {
            m_pageInfo = info;
            MarkDirty();
        }

        /// <summary>
        /// Marks the page for reloading: at once while visible, else on the next show.
        /// </summary>
        public void MarkDirty()
        {
            m_bDirty = true;
            if (IsVisible())
            {
                Refresh();
            }
        }

        /// <summary>
        /// Loads the page's current address again, even when the browser already shows it.
        /// </summary>
        public void Refresh()
        {
            m_bDirty = false;
            if (m_Browser != null)
            {
                m_Browser.LoadURL(m_pageInfo.CurrentUrl, true);
            }
        }

        /// <summary>
        /// Points the browser at an address; the same address as now is not loaded again.
        /// </summary>
        public void LoadUrl(string url)
        {
            m_Browser.LoadURL(url, false);
        }

        /// <summary>
        /// The page's MH_Reload: loads the current address again.
        /// </summary>
        public void Reload(JSONNode node)
        {
            Refresh();
        }

        /// <summary>
        /// Calls a function of the page with the given arguments.
        /// </summary>
        public void CallFunction(string name, params JSONNode[] args)
        {
            m_Browser.CallFunction(name, args);
        }

        /// <summary>
        /// Runs once a page has loaded, with the browser's load result.
        /// </summary>
        protected virtual void OnBrowserLoad(JSONNode obj)
        {
        }
    }
}
