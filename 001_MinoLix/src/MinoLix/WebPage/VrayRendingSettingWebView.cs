using MinoLix.RenderView;
using MinoLix.Tool;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The page of the renderer's fine settings (colour mapping, sampling, GI…) beside the render
    /// panel. Once loaded the page is sent the current VrayRenderSetting as a JSON object of its
    /// property values (EC_SetRendingSetting); the page writes values back by the same names
    /// (MH_SetRendingSetting), restores the defaults (MH_OnClickDefault) or closes (MH_OnClickOK).
    /// </summary>
    public class VrayRendingSettingWebView : WebView
    {
        public override string WebName
        {
            get { return "vray_rending_setting_url"; }
        }

        /// <summary>
        /// Loads the page again with the camera type the render panel chose, so the page shows the
        /// settings of that kind of picture.
        /// </summary>
        public void ReloadUrl()
        {
            LoadUrl(m_pageInfo.Url + "&camera_type=" + Sington<VrayRenderSetting>.Instance().CameraType);
        }

        protected override void OnShow()
        {
            IsRefreshOnShow = false;
            base.OnShow();
            ReloadUrl();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            SendRendingSetting();
        }

        /// <summary>
        /// The page's values: node[0] is an object of setting name to value (see SetProperties).
        /// </summary>
        public void SetRendingSetting(JSONNode node)
        {
            SetProperties(Sington<VrayRenderSetting>.Instance(), node[0]);
        }

        /// <summary>
        /// The page's OK: closes the settings.
        /// </summary>
        public void CloseUIFromWeb(JSONNode node)
        {
            Sington<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
        }

        /// <summary>
        /// The page's Default: back to the high-quality preset, which the page is shown again.
        /// </summary>
        public void ResetFromWeb(JSONNode node)
        {
            Sington<VrayRenderSetting>.Instance().HighVrayRenderSetting();
            SendRendingSetting();
        }

        private void SendRendingSetting()
        {
            CallFunction("EC_SetRendingSetting", PropertiesToJson(Sington<VrayRenderSetting>.Instance()));
        }
    }
}
