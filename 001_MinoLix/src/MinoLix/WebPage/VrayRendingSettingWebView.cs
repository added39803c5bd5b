using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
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
        /// The page's values: node[0] is an object of property name to value. Names the setting
        /// does not have, and values that do not convert to the property's type, are skipped.
        /// </summary>
        public void SetRendingSetting(JSONNode node)
        {
            VrayRenderSetting setting = Sington<VrayRenderSetting>.Instance();
            Dictionary<string, JSONNode> values = node[0].Value as Dictionary<string, JSONNode>;
            if (values == null)
            {
                return;
            }
            foreach (KeyValuePair<string, JSONNode> pair in values)
            {
                PropertyInfo prop = typeof(VrayRenderSetting).GetProperty(pair.Key);
                if (prop == null || !prop.CanWrite || pair.Value.Value == null)
                {
                    continue;
                }
                try
                {
                    Type type = prop.PropertyType.IsEnum ? Enum.GetUnderlyingType(prop.PropertyType) : prop.PropertyType;
                    object value = Convert.ChangeType(pair.Value.Value, type, CultureInfo.InvariantCulture);
                    prop.SetValue(setting, prop.PropertyType.IsEnum ? Enum.ToObject(prop.PropertyType, value) : value, null);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[VrayRendingSettingWebView] " + pair.Key + ": " + e.Message);
                }
            }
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
            VrayRenderSetting setting = Sington<VrayRenderSetting>.Instance();
            Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();
            foreach (PropertyInfo prop in typeof(VrayRenderSetting).GetProperties())
            {
                object value = prop.GetValue(setting, null);
                if (value is bool)
                {
                    values[prop.Name] = (bool)value;
                }
                else if (value is string)
                {
                    values[prop.Name] = (string)value;
                }
                else if (value is IConvertible && !(value is Enum))
                {
                    values[prop.Name] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }
            CallFunction("EC_SetRendingSetting", new JSONNode(values));
        }
    }
}
