using MinoLix.Game;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The renderer's settings page of one light or of the sun: the selected one is sent to the
    /// page once it loads (EC_SetLightSetting, a JSON object of its property values) and the page
    /// writes values back by the same names (MH_SetLightSetting, MH_SetSunSetting).
    /// </summary>
    public class VrayLightSettingWebView : WebView
    {
        private EmLight m_Light;
        private UnrealSun m_Sun;

        public override string WebName
        {
            get { return "vray_light_setting_url"; }
        }

        /// <summary>
        /// Shows the settings of that light from now on.
        /// </summary>
        public void SelectLight(EmLight light)
        {
            m_Light = light;
            m_Sun = null;
            SendSetting();
        }

        /// <summary>
        /// Shows the settings of the sun from now on.
        /// </summary>
        public void SelectSun(UnrealSun sun)
        {
            m_Sun = sun;
            m_Light = null;
            SendSetting();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            SendSetting();
        }

        /// <summary>
        /// node[0] is an object of setting name to value for the selected light; ignored while
        /// the sun is selected.
        /// </summary>
        public void SetLightSetting(JSONNode node)
        {
            if (m_Light != null)
            {
                SetProperties(m_Light, node[0]);
            }
        }

        /// <summary>
        /// node[0] is an object of setting name to value for the sun; ignored while a light is
        /// selected.
        /// </summary>
        public void SetSunSetting(JSONNode node)
        {
            if (m_Sun != null)
            {
                SetProperties(m_Sun, node[0]);
            }
        }

        private void SendSetting()
        {
            object selected = m_Light != null ? (object)m_Light : m_Sun;
            if (selected != null && m_Browser != null)
            {
                CallFunction("EC_SetLightSetting", PropertiesToJson(selected));
            }
        }
    }
}
