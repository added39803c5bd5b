// Stand-in for the embedded browser plug-in's browser component (ZenFulcrum.EmbeddedBrowser.Browser).
// A browser is a renderer, and no page is rendered here: the component keeps its id, the URL it
// was sent to and the calls the project makes into the page (printed to the log), and lets a
// caller fire a global page function of JsFuncManager as the page would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Browser : MonoBehaviour
    {
        /// <summary>
        /// A function the page can call on any browser; it is told which browser called.
        /// </summary>
        public delegate void GlobalSubJsCallback(int browserId, JSONNode args);

        private static readonly Dictionary<int, Browser> s_mapBrowsers = new Dictionary<int, Browser>();
        private static int s_nNextId = 1;

        private int m_nBrowserId;

        /// <summary>
        /// Fired once a page has loaded, with {"status":200,"url":...}.
        /// </summary>
        public event Action<JSONNode> onLoad;

        /// <summary>
        /// Unique per browser component, given on first use; 0 is never a browser.
        /// </summary>
        public int browserId
        {
            get
            {
                if (m_nBrowserId == 0)
                {
                    m_nBrowserId = s_nNextId++;
                    s_mapBrowsers[m_nBrowserId] = this;
                }
                return m_nBrowserId;
            }
        }

        /// <summary>
        /// The URL of the current page; "" before any load.
        /// </summary>
        public string Url { get; private set; } = "";

        protected virtual void Awake()
        {
            int nId = browserId;
        }

        protected virtual void OnDestroy()
        {
            s_mapBrowsers.Remove(m_nBrowserId);
        }

        /// <summary>
        /// The browser with that id; null for an unknown or destroyed one.
        /// </summary>
        public static Browser GetBrowser(int nBrowserId)
        {
            Browser browser;
            s_mapBrowsers.TryGetValue(nBrowserId, out browser);
            return browser;
        }

        /// <summary>
        /// Goes to a page. Nothing is fetched or drawn; onLoad fires at once with status 200.
        /// Loading the current URL again does nothing unless force is set.
        /// </summary>
        public void LoadURL(string url, bool force)
        {
            if (!force && url == Url)
            {
                return;
            }
            Url = url ?? "";
            Debug.Log("Browser " + browserId + " load " + Url);
            JSONNode result = new JSONNode();
            result["status"] = 200;
            result["url"] = Url;
            if (onLoad != null)
            {
                onLoad(result);
            }
        }

        /// <summary>
        /// Calls a function of the page. No page runs here, so the call is printed to the log.
        /// </summary>
        public void CallFunction(string name, params JSONNode[] arguments)
        {
            List<JSONNode> args = new List<JSONNode>(arguments ?? new JSONNode[0]);
            Debug.Log("Browser " + browserId + " call " + name + new JSONNode(args).AsJSON);
        }

        /// <summary>
        /// Calls a function as the page would, with the arguments as a JSON array: the global one
        /// of JsFuncManager (told this browser's id). Returns false when none has that name.
        /// </summary>
        public bool FireFunction(string name, JSONNode args)
        {
            args = args ?? new JSONNode(new List<JSONNode>());
            GlobalSubJsCallback global = JsFuncManager.GetGlobalSubFunction(name);
            if (global == null)
            {
                return false;
            }
            global(browserId, args);
            return true;
        }
    }
}
