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
        /// form closes; the description sent (ext) lists the member lights. Opened without a group (the menu's 打组 / 打组并上传 on selected lights),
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
            m_ObjGroup.DataInfo.SingleInfos.Clear();
            foreach (Object3D member in m_ObjGroup.Children)
            {
                if (member is EmLight)
                {
                    m_ObjGroup.DataInfo.SingleInfos.Add(DetailOf((EmLight)member));
                }
            }
            string strImage = Sington<UserHelper>.Instance().GetScreenShotPath(System.Guid.NewGuid() + ".jpg");
            ScreenShot.TakeWithSize(Sington<CameraManager>.Instance().GetCamera(), 400, 300, strImage);
            LightsGroupUpload.Create(m_ObjGroup, strImage, JsonMapper.ToObject(node[0].AsJSON));
            CancelUpload(node);
        }

        /// <summary>
        /// A member light as the group's description keeps it (the fields LightSingleDetailInfo's
        /// getters read back when the group is placed from the library): its place and turn
        /// relative to the group, its type and its settings, as text.
        /// </summary>
        private static LightSingleDetailInfo DetailOf(EmLight light)
        {
            LightSingleDetailInfo info = new LightSingleDetailInfo();
            info.m_strRelativePosition = light.GetTransform().localPosition.ToString("f10");
            info.m_strRelativeRotation = light.GetTransform().localRotation.ToString("f10");
            info.m_LightType = ((int)light.GetLightType()).ToString();
            info.m_Intensity = light.GetIntensity().ToString();
            info.m_Color = light.GetColor().ToString();
            info.m_Width = light.GetWidth().ToString();
            info.m_Lengh = light.GetHeight().ToString();
            info.m_Rang = light.GetRange().ToString();
            info.m_Ies = light.GetIES();
            info.m_Temperature = light.Temperature.ToString();
            info.m_ShadowBias = light.ShadowBias.ToString();
            info.m_Cutoff = light.Cutoff.ToString();
            info.m_Subdivs = light.Subdivs.ToString();
            info.m_Units = light.Units.ToString();
            info.m_ColorMode = light.ColorMode.ToString();
            info.m_IsCastShadows = light.IsCastShadows.ToString();
            info.m_IsDoubleSided = light.IsDoubleSided.ToString();
            info.m_IsInvisible = light.IsInvisible.ToString();
            info.m_IsNoDecay = light.IsNoDecay.ToString();
            info.m_IsSkylightPortal = light.IsSkylightPortal.ToString();
            info.m_IsStoreWithIrradianceMap = light.IsStoreWithIrradianceMap.ToString();
            info.m_IsAffectDiffuse = light.IsAffectDiffuse.ToString();
            info.m_IsAffectSpecular = light.IsAffectSpecular.ToString();
            info.m_IsAffectReflections = light.IsAffectReflections.ToString();
            info.m_IntensityAt = light.IntensityAt.ToString();
            info.m_EmitLength = light.EmitLength.ToString();
            info.m_EmitWidth = light.EmitWidth.ToString();
            info.m_EmitRadius = light.EmitRadius.ToString();
            info.m_Contrast = light.Contrast.ToString();
            info.m_SoftenDiffuseEdge = light.SoftenDiffuseEdge.ToString();
            info.m_ShadowGenerator = light.ShadowGenerator.ToString();
            info.m_IntensityType = light.IntensityType.ToString();
            info.m_EmitLightType = light.EmitLightType.ToString();
            info.m_IsAmbientOnly = light.IsAmbientOnly.ToString();
            return info;
        }
    }
}
