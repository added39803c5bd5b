using System.Collections;
using System.Collections.Generic;
using LitJson;
using MinoLix.Manager.ConfigMgr;
using UnityEngine;

namespace MinoLix.WebPage
{
    /// <summary>
    /// Knows the backend's pages and the panels that show them. InitPages asks the page list at
    /// URLconfig.WebPageConfigUrl: {"errorcode":"0","data":{name:{"url","title","width","height"}}};
    /// each panel (added by its PostInit) gets the page configured under its WebName, and a panel
    /// added after the list arrived gets it at once. A failed request leaves the list as it was.
    /// </summary>
    public class WebPageManager : Sington<WebPageManager>
    {
        private Dictionary<string, WebPageInfo> m_dicPageInfo = new Dictionary<string, WebPageInfo>();
        private List<IWebBrowser> m_lstWebBrowsers = new List<IWebBrowser>();

        /// <summary>
        /// Whether the panels reload their pages as soon as the page list arrives; when off they
        /// load them on their next show.
        /// </summary>
        public bool StartReload { get; set; }

        /// <summary>
        /// The configured pages by name; empty until the page list arrives.
        /// </summary>
        public Dictionary<string, WebPageInfo> GetAllPageInfo()
        {
            return m_dicPageInfo;
        }

        /// <summary>
        /// Asks the backend for the page list (in the background); see the class summary.
        /// </summary>
        public void InitPages()
        {
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(RequestPages(Sington<URLconfig>.Instance().WebPageConfigUrl));
        }

        private IEnumerator RequestPages(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("[WebPageManager] page list request failed: " + www.error);
                yield break;
            }
            SetPages(www.text);
        }

        /// <summary>
        /// Reads a page list answer and hands each known panel its page; an answer whose
        /// errorcode is not "0", or that is not JSON, is logged and changes nothing.
        /// </summary>
        private void SetPages(string strReceive)
        {
            try
            {
                JsonData jd = JsonMapper.ToObject(strReceive);
                if (jd["errorcode"].ToString() != "0")
                {
                    Debug.LogError("[WebPageManager] page list refused: " + jd["msg"]);
                    return;
                }
                JsonData pages = jd["data"];
                foreach (string strName in pages.Keys)
                {
                    JsonData page = pages[strName];
                    WebPageInfo info = new WebPageInfo(page["url"].ToString());
                    info.TitleName = page.ContainsKey("title") ? page["title"].ToString() : string.Empty;
                    if (page.ContainsKey("width") && page.ContainsKey("height"))
                    {
                        info.PageSize = new Vector2(float.Parse(page["width"].ToString()), float.Parse(page["height"].ToString()));
                    }
                    m_dicPageInfo[strName] = info;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("[WebPageManager] bad page list: " + e.Message);
                return;
            }
            foreach (IWebBrowser browser in m_lstWebBrowsers)
            {
                GivePage(browser);
            }
            if (StartReload)
            {
                ReloadAllWebView();
            }
        }

        /// <summary>
        /// Keeps a panel to hand its page to; it gets its page now if the list is already here.
        /// </summary>
        public void AddWebBrowser(IWebBrowser browser)
        {
            m_lstWebBrowsers.Add(browser);
            GivePage(browser);
        }

        private void GivePage(IWebBrowser browser)
        {
            WebPageInfo info;
            if (m_dicPageInfo.TryGetValue(browser.WebName, out info))
            {
                // Each panel gets its own copy, so one panel pointing its page elsewhere leaves the
                // others on the configured address.
                WebPageInfo copy = new WebPageInfo(info.Url);
                copy.TitleName = info.TitleName;
                copy.PageSize = info.PageSize;
                browser.SetPageInfo(copy);
            }
        }

        /// <summary>
        /// Marks every panel's page for reloading (visible panels reload at once), e.g. after the
        /// window was resized.
        /// </summary>
        public void ReloadAllWebView()
        {
            foreach (IWebBrowser browser in m_lstWebBrowsers)
            {
                browser.MarkDirty();
            }
        }
    }
}
