using System.Collections.Generic;
using LitJson;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.Impl;
using MinoLix.Tool;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The form that uploads a group of lights to the light-group library: shown for one object
    /// group, with the page's upload parameter (whether it uploads or only edits).
    /// </summary>
    public class EmLightObjGroupUploadWebView : WebView
    {
        private ObjectGroup m_ObjGroup;
        private int m_nUpload;

        public override string WebName
        {
            get { return "light_objgroup_upload_url"; }
        }

        public void SetObjGroup(ObjectGroup objGroup)
        {
            m_ObjGroup = objGroup;
        }

        /// <summary>
        /// The page is loaded on show with this value as its "upload" argument.
        /// </summary>
        public void SetURLParameter(int upload)
        {
            m_nUpload = upload;
            IsRefreshOnShow = false;
        }

        protected override void OnShow()
        {
            base.OnShow();
            LoadUrl(m_pageInfo.Url + "&upload=" + m_nUpload);
        }

        public void CancelUpload(JSONNode node)
        {
            m_ObjGroup = null;
            Sington<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(false, m_nUpload);
        }

        /// <summary>
        /// The page's form (node[0], a JSON object of its fields) is uploaded with the group and
        /// a picture of the current view; the backend's answer is reported by the upload and the
        /// form closes. Opened without a group (the menu's 打组 / 打组并上传 on selected lights),
        /// the selected lights are grouped first, and only uploaded when the page's upload
        /// argument is 1; fewer than two lights make no group and nothing is sent.
        /// </summary>
        public void Commit(JSONNode node)
        {
            if (m_ObjGroup == null)
            {
                Sington<GroupActionMgr>.Instance().GroupHSLight(new List<Object3D>(Sington<SelectionManager>.Instance().Selected));
                m_ObjGroup = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
            }
            if (m_ObjGroup == null || m_nUpload != 1)
            {
                CancelUpload(node);
                return;
            }
            string strImage = Sington<UserHelper>.Instance().GetScreenShotPath(System.Guid.NewGuid() + ".jpg");
            ScreenShot.TakeWithSize(Sington<CameraManager>.Instance().GetCamera(), 400, 300, strImage);
            LightsGroupUpload.Create(m_ObjGroup, strImage, JsonMapper.ToObject(node[0].AsJSON));
            CancelUpload(node);
        }
    }
}
