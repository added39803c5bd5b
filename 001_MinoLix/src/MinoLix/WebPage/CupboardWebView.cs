using System.Collections.Generic;
using MinoLix.CupboardTool;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The cupboard tool's library page; its model (CupboardEditModel) holds the download
    /// progress of the cupboard resources, which the page is sent on each change.
    /// </summary>
    public class CupboardWebView : WebView
    {
        public override string WebName
        {
            get { return "cupboard_panel_url"; }
        }

        public override void ApplyModelChanged()
        {
            base.ApplyModelChanged();
            SendDownloadSchedule(this, m_Model as CupboardEditModel);
        }

        /// <summary>
        /// Sends the page each resource's progress (editorClient_downloadSchedule with guid and
        /// progress); nothing before the page's browser is set up.
        /// </summary>
        internal static void SendDownloadSchedule(WebPanel panel, CupboardEditModel model)
        {
            if (model == null || string.IsNullOrEmpty(panel.BrowserURL))
            {
                return;
            }
            foreach (KeyValuePair<string, float> pair in model.DicDownload)
            {
                panel.CallFunction("editorClient_downloadSchedule", pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The page's request for the download progress of its cupboard resources.
        /// </summary>
        public void UpdateGroupInfo(JSONNode node)
        {
            SendDownloadSchedule(this, m_Model as CupboardEditModel);
        }
    }
}
