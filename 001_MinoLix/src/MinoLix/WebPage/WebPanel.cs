using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using MinoLix.DatabaseTableObj;
using MinoLix.ResManager;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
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
        /// <summary>
        /// The big picture a library page shows beside an item on hover; views without one leave
        /// it unset.
        /// </summary>
        [SerializeField]
        protected RawImage m_BigImg;

        protected Browser m_Browser;

        /// <summary>
        /// Never null: an empty page until WebPageManager hands the configured one.
        /// </summary>
        protected WebPageInfo m_pageInfo = new WebPageInfo(string.Empty);

        private bool m_bDirty;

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
            if (m_BigImg != null)
            {
                m_BigImg.gameObject.SetActive(false);
            }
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
        /// Points the browser at an address (loading it again when it is the current one).
        /// </summary>
        public void LoadUrl(string url)
        {
            m_Browser.LoadURL(url, true);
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
        /// The page's hover on an item (MH_ShowBigImg): node[0] is the address of its big picture,
        /// shown once loaded (blank if the load fails).
        /// </summary>
        public void ShowBigImg(JSONNode node)
        {
            m_BigImg.texture = null;
            m_BigImg.gameObject.SetActive(true);
            StartCoroutine(LoadImage((string)node[0], m_BigImg));
        }

        public void HideBigImg(JSONNode node)
        {
            m_BigImg.gameObject.SetActive(false);
        }

        protected IEnumerator LoadImage(string strUrl, RawImage img)
        {
            WWW www = new WWW(strUrl);
            yield return www;
            if (www.error == null)
            {
                img.texture = www.texture;
            }
        }

        /// <summary>
        /// The page's list of the resources it shows (node[0], an array of guids): the page is
        /// told each one whose model is already on this machine (editorClient_downloadSchedule
        /// with progress 100), so it marks them as downloaded.
        /// </summary>
        public void UpdateResInfo(JSONNode node)
        {
            for (int i = 0; i < node[0].Count; ++i)
            {
                string strGuid = (string)node[0][i];
                Resource res = ResourceManager.Instance().GetResourcesByGuid(strGuid);
                if (res != null && File.Exists(res.GetAssetPathByLevel()))
                {
                    CallFunction("editorClient_downloadSchedule", strGuid, 100);
                }
            }
        }

        /// <summary>
        /// Runs once a page has loaded, with the browser's load result.
        /// </summary>
        protected virtual void OnBrowserLoad(JSONNode obj)
        {
        }

        /// <summary>
        /// The public bool, number and string properties of a settings object as a JSON object
        /// by property name, as the settings pages read them.
        /// </summary>
        protected static JSONNode PropertiesToJson(object obj)
        {
            Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();
            foreach (PropertyInfo prop in obj.GetType().GetProperties())
            {
                if (prop.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value = prop.GetValue(obj, null);
                if (value is bool)
                {
                    values[prop.Name] = (bool)value;
                }
                else if (value is string)
                {
                    values[prop.Name] = (string)value;
                }
                else if (value is IConvertible && !(value is Enum))
                {
                    values[prop.Name] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }
            return new JSONNode(values);
        }

        /// <summary>
        /// Writes a settings page's values (a JSON object of property name to value) into the
        /// object's writable properties of those names. Unknown names, null values and values
        /// that do not convert to the property's type are skipped with a warning.
        /// </summary>
        protected static void SetProperties(object obj, JSONNode values)
        {
            Dictionary<string, JSONNode> dicValues = values.Value as Dictionary<string, JSONNode>;
            if (dicValues == null)
            {
                return;
            }
            foreach (KeyValuePair<string, JSONNode> pair in dicValues)
            {
                PropertyInfo prop = obj.GetType().GetProperty(pair.Key);
                if (prop == null || !prop.CanWrite || pair.Value.Value == null)
                {
                    Debug.LogWarning("[WebPanel] setting skipped: " + pair.Key);
                    continue;
                }
                try
                {
                    Type type = prop.PropertyType.IsEnum ? Enum.GetUnderlyingType(prop.PropertyType) : prop.PropertyType;
                    object value = Convert.ChangeType(pair.Value.Value, type, CultureInfo.InvariantCulture);
                    prop.SetValue(obj, prop.PropertyType.IsEnum ? Enum.ToObject(prop.PropertyType, value) : value, null);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[WebPanel] setting skipped: " + pair.Key + ": " + e.Message);
                }
            }
        }
    }
}
