/*
 * Shows one resource's detail page in an embedded browser panel. Setting ResourceGuid loads the
 * panel's base URL with that guid appended, while an empty guid loads an empty URL. The page calls
 * the public JSONNode methods to close, to start a goods drag through a host-registered callback,
 * or to move a goods URL into GoodsWebView. CallDownloadSchedule pushes download progress back to
 * the page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.UIMgr;



namespace MinoLix.WebPage
{
    // 查看商品属性详情的web页面
    class ResourceInfoWebView : WebPanel
    {
        private string m_resourceGuid;
        public string ResourceGuid
        {
            get { return m_resourceGuid; }
            set
            {
                // A null or empty guid is still stored but loads an empty URL rather than a guid
                // query.
                if (string.IsNullOrEmpty(value))
                {
                    LoadUrl(string.Empty);
                    m_resourceGuid = value;
                    return;
                }

                m_resourceGuid = value;
                // For guid "abc" this loads the base URL followed by "&guid=abc".
                string url = m_pageInfo.Url + "&guid=" + m_resourceGuid;
                LoadUrl(url);
            }
        }

        public override string WebName
        {
            get
            {
                return "resource_panel_url";
            }

        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        // 回调函数
        private Action<string, string> m_beginDragGoodsItemCallback;
        public void RegistBeginDragGoodsItemCallFunction(Action<string, string> cb)
        {
            m_beginDragGoodsItemCallback = cb;
        }

        /// <summary>
        /// The page's pick of one of its goods (node[0] the resource guid, node[1] the goods guid
        /// when the page sends one) starts a drag through the registered callback; none
        /// registered, nothing happens.
        /// </summary>
        public void BeginDragGoodsItem(JSONNode node)
        {
            if (m_beginDragGoodsItemCallback != null)
            {
                m_beginDragGoodsItemCallback((string)node[0], node.Count > 1 ? (string)node[1] : null);
            }
        }

        public void OnClickClose(JSONNode node)
        {
            Hide();
        }
        private void Hide()
        {
            this.gameObject.SetActive(false);
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding loads an empty URL after the base hide handling.
            LoadUrl(string.Empty);
        }



        // 下载资源打开显示进度
        List <string> m_lstDownResIDCatch = new List<string>();
    
        
        // 重定向 商品的get请求数据
        public void OnClickRedirectGoodsWebView(JSONNode node)
        {
            // The page passes the target URL as its first argument; the goods view is unfolded
            // before loading it, then this panel hides.
            string url = (string)node[0];
            GoodsWebView m_l = Sington<UIController>.Instance().GetView<GoodsWebView>();
            m_l.Unfold();
            m_l.LoadUrl(url);
            this.Hide();
        }

        // 刷新下载进度
        public void CallDownloadSchedule(string guid, int progress)
        {
            // Sends the guid and the progress value to that page function, in that order.
            CallFunction("editorClient_downloadSchedule", new JSONNode[] { guid, progress });
        }

    
    }
}
