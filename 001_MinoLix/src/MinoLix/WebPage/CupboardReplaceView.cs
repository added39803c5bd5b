using MinoLix.CupboardTool;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The page of cupboards that can replace the selected one, listed by category (CatId, set
    /// before each show); like CupboardWebView it is sent the download progress on each change. A
    /// chosen item replaces the parts of its kind in the cupboard editor.
    /// </summary>
    public class CupboardReplaceView : WebView
    {
        public override string WebName
        {
            get { return "cupboard_replace_url"; }
        }

        public int CatId { get; set; }

        protected override void PostInit()
        {
            base.PostInit();
            IsRefreshOnShow = false;
        }

        protected override void OnShow()
        {
            base.OnShow();
            LoadUrl(m_pageInfo.Url + "&cat_id=" + CatId);
        }

        public override void ApplyModelChanged()
        {
            base.ApplyModelChanged();
            CupboardWebView.SendDownloadSchedule(this, m_Model as CupboardEditModel);
        }

        /// <summary>
        /// The page's request for the download progress of its cupboard resources.
        /// </summary>
        public void UpdateCupItems(JSONNode node)
        {
            CupboardWebView.SendDownloadSchedule(this, m_Model as CupboardEditModel);
        }

        /// <summary>
        /// The page's choice (node[0] the resource guid): once fetched, the cupboard editor
        /// replaces every door, handle or drawer of the chosen kind with it.
        /// </summary>
        public void ClickCupItems(JSONNode node)
        {
            StartCoroutine(GoodsWebView.FetchResource(node[0].Value.ToString(), res =>
                Sington<UIController>.Instance().GetView<CupboardEditView>().DoClickExGoodsItem(res.Guid)));
        }
    }
}
