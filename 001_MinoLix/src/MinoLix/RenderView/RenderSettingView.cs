/*
 * Side panel for choosing render quality and custom VRay settings. PostInit wires the toggles and
 * records the panel's full size. Each show adapts the panel to the current floor's light type: for
 * render-server lighting the custom option is switched off and disabled, and the panel is shrunk
 * by 75 units. For 3ds Max VRay lighting the custom option is enabled, and the settings button
 * follows it. The settings button opens the web settings view, and the high and low toggles apply
 * a preset when switched on.
 */
using UnityEngine;
using MinoLix.Actions;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.Game.States;
using MinoLix.Game.HSLib;
using MinoLix.Exporter;
using MinoLix.CameraMgr;
using MinoLix.Tool;
using MinoLix.HSUnityMesh;
using MinoLix.Edit3D.CmdImplement;
using UnityEngine.UI;
namespace MinoLix.RenderView
{
    class RenderSettingView : SidePanelViewPresenter
    {
        #region - variable -
        [SerializeField]
        UnityEngine.UI.Button m_vraySettingBtn;
        [SerializeField]
        UnityEngine.UI.Toggle m_vraySettingCustomBtn;
        [SerializeField]
        UnityEngine.UI.Toggle m_HighSettingBtn;
        [SerializeField]
        UnityEngine.UI.Toggle m_LowSettingBtn;
        [SerializeField]
        UnityEngine.UI.Toggle[] m_resolutionTgls;
        /// <summary>
        /// Exposes the resolution toggles; this class does not read them itself.
        /// </summary>
        public Toggle[] ResolutionTgls { get { return m_resolutionTgls; } }
        #endregion

        #region - method -
        /// <summary>
        /// The full size recorded in PostInit; OnShow shrinks from it and restores to it.
        /// </summary>
        Vector2 m_panelSize = Vector2.zero;
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_vraySettingBtn.gameObject).onClick = ClickVraySetting;
            // Both the click and the value change lead to CustomVarySettingChange, which reads the
            // toggle itself rather than its argument.
            UIEventListener.Get(m_vraySettingCustomBtn.gameObject).onClick = ClickCustomBtn;
            m_vraySettingCustomBtn.onValueChanged.AddListener(CustomVarySettingChange);
            m_HighSettingBtn.onValueChanged.AddListener(HighSettingChange);
            m_LowSettingBtn.onValueChanged.AddListener(LowSettingChange);
            m_panelSize = GetSize();
        }
        protected override void OnShow()
        {
            base.OnShow();
            //设置是服务器渲染或vary渲染手动设置
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            // The two branches cover only the render-server and VRay types; for any other type the
            // panel is left as it was.
            if (floor.CurrentLightAppliedType == LightAppliedType.AppliedRenderServer)
            {
                if (m_vraySettingCustomBtn.isOn)
                {
                    // Turning custom off falls back to the low toggle, whose listener applies the
                    // low preset if the toggle was not already on.
                    m_vraySettingCustomBtn.isOn = false;
                    m_LowSettingBtn.isOn = true;
                }
                m_vraySettingCustomBtn.interactable = false;
                // The panel loses 75 units of height; e.g. a 400-high panel becomes 325.
                SetSize(new Vector2(m_panelSize.x, m_panelSize.y - 75));
            }
            else if (floor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
            {
                m_vraySettingCustomBtn.interactable = true;
                if (m_vraySettingCustomBtn.isOn)
                {
                    m_vraySettingBtn.interactable = true;
                }
                else
                {
                    m_vraySettingBtn.interactable = false;
                }
                // Restores the height recorded in PostInit.
                SetSize(m_panelSize);
            }
        }

        void ClickCustomBtn(GameObject obj)
        {
            CustomVarySettingChange(m_vraySettingCustomBtn.isOn);
        }
        void CustomVarySettingChange(bool isSelected)
        {
            // The settings button is usable only while the custom toggle is on.
            if (m_vraySettingCustomBtn.isOn)
            {
                m_vraySettingBtn.interactable = true;
            }
            else
            {
                m_vraySettingBtn.interactable = false;
            }
        }
        void HighSettingChange(bool isOn)
        {
            // Only switching on applies the preset; switching off does nothing.
            if (isOn)
            {
                Sington<VrayRenderSetting>.Instance().HighVrayRenderSetting();
            }
        }
        void LowSettingChange(bool isOn)
        {
            if (isOn)
            {
                Sington<VrayRenderSetting>.Instance().LowVrayRenderSetting();
            }
        }
        void ClickVraySetting(GameObject obj)
        {
            // Guards the click, so a disabled button does not open the web view.
            if (m_vraySettingBtn.interactable)
            {
                Sington<UIHelper>.Instance().ShowVrayRendingSettingWebView(true);
            }
        }

        #endregion
    }
}
