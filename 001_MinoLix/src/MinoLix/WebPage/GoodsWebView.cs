using System.Collections;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using UnityEngine;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The goods library of the 3D editor, a page on the left that Edit3DView slides in and out
    /// while it is folded. Its resource panel (ResourceInfoWebView) shows one resource's details.
    /// </summary>
    public class GoodsWebView : WebView
    {
        [SerializeField]
        private ResourceInfoWebView m_ResourceInfoPanel;

        private bool m_bUnFold;

        public override string WebName
        {
            get { return "goods_panel_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            // The resource panel is a part of this view, not a view of its own: it is set up here.
            m_ResourceInfoPanel.Init(null, m_Canvas);
            m_ResourceInfoPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The object the page is drawn on, which Edit3DView slides.
        /// </summary>
        public GameObject GetBrowserPanel()
        {
            return m_BrowserImgPanel;
        }

        /// <summary>
        /// Whether the library is unfolded in place; it is then not slid with the left panels.
        /// </summary>
        public bool IsUnFoldState()
        {
            return m_bUnFold;
        }

        /// <summary>
        /// Unfolds the library in place, at the left edge.
        /// </summary>
        public void Unfold()
        {
            m_bUnFold = true;
            RectTransform rect = m_BrowserImgPanel.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
        }

        /// <summary>
        /// Opens the resource panel on the resource of that guid.
        /// </summary>
        public void ShowResourceInfoPanel(string strGuid)
        {
            m_ResourceInfoPanel.gameObject.SetActive(true);
            m_ResourceInfoPanel.ResourceGuid = strGuid;
        }

        /// <summary>
        /// Shows the goods of a door or window kind: asks the backend the goods link of that map
        /// id and loads it; a failed request leaves the page as it was.
        /// </summary>
        public void SetMapId(string strMapId)
        {
            StartCoroutine(LoadMapIdGoods(strMapId));
        }

        private IEnumerator LoadMapIdGoods(string strMapId)
        {
            MapIdUrlRequest req = MapIdUrlRequest.PostRequest(strMapId);
            yield return new AsyncNetOp(req);
            if (req.GetState() != UploadState.Succeed)
            {
                Sington<UIHelper>.Instance().LogMessage("商品列表请求失败(~@~)");
                yield break;
            }
            LoadUrl(req.GetRefreshUrl());
        }
    }
}
