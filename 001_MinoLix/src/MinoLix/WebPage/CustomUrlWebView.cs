/*
 * Sets its title text and operation bar directly on serialized scene objects, and hands its
 * requests to open a design or a house model unchanged to the DesignNavWebView, which fetches and
 * loads them.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// A page at an address a caller gives (PageInfo.CurrentUrl), under a title, with or without
    /// its operation bar.
    /// </summary>
    public class CustomUrlWebView : WebView
    {
        [SerializeField]
        private Text m_textTitle;
        [SerializeField]
        private GameObject m_OperationPanel;

        public override string WebName
        {
            get { return "custom_url"; }
        }

        public void SetTitle(string strTitle)
        {
            m_textTitle.text = strTitle;
        }

        public void SetOperationPanelVisible(bool bVisible)
        {
            m_OperationPanel.SetActive(bVisible);
        }

        /// <summary>
        /// The node is passed whole, and DesignNavWebView reads node[0] as the design's guid.
        /// </summary>
        public void OpenBluePrint(JSONNode node)
        {
            Sington<UIMgr.UIController>.Instance().GetView<DesignNavWebView>().OpenBluePrint(node);
        }

        /// <summary>
        /// As with designs, node[0] is taken there as the house model's guid.
        /// </summary>
        public void OpenHouseModel(JSONNode node)
        {
            Sington<UIMgr.UIController>.Instance().GetView<DesignNavWebView>().OpenHouseModel(node);
        }
    }
}
