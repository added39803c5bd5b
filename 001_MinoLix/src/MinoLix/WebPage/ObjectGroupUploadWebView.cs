using MinoLix.Tool;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The form that uploads a furniture group to the library; cancelling closes it.
    /// </summary>
    public class ObjectGroupUploadWebView : WebView
    {
        public override string WebName
        {
            get { return "objgroup_upload_url"; }
        }

        public void CancelUpload(JSONNode node)
        {
            Sington<UIHelper>.Instance().ShowObjectGroupUploadWebView(false);
        }
    }
}
