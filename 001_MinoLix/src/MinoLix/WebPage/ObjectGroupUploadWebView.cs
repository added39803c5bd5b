using LitJson;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Impl;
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

        /// <summary>
        /// The page's form (node[0], a JSON object of its fields) is uploaded with the selected
        /// group and a picture of the current view, as light groups are; nothing is sent when no
        /// group is selected.
        /// </summary>
        public void CommitObjGroup(JSONNode node)
        {
            ObjectGroup objGroup = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
            if (objGroup == null)
            {
                Sington<UIHelper>.Instance().LogMessage("请先选中一个组");
                return;
            }
            string strImage = Sington<UserHelper>.Instance().GetScreenShotPath(System.Guid.NewGuid() + ".jpg");
            ScreenShot.TakeWithSize(Sington<CameraManager>.Instance().GetCamera(), 400, 300, strImage);
            LightsGroupUpload.Create(objGroup, strImage, JsonMapper.ToObject(node[0].AsJSON));
            CancelUpload(node);
        }
    }
}
