using MinoLix.Edit3D;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The doors and windows library, a side panel of both the 2D and the 3D editor; its model
    /// (WindoorListModel) holds the door or window selected in the 3D scene, which a chosen item
    /// replaces.
    /// </summary>
    public class WindoorWebView : WebView
    {
        public override string WebName
        {
            get { return "windoor_panel_url"; }
        }

        /// <summary>
        /// Shows the list of doors and windows from its start page.
        /// </summary>
        public void ShowWindoorList()
        {
            LoadUrl(m_pageInfo.Url);
        }
    }
}
