/*
 * Hosts the 3D setting side panel and hands its serialized controls to an Edit3DSettingPanel,
 * which holds the control logic. PostInit copies each reference into the panel before calling the
 * panel's PostInit, and every show refreshes the camera values through InitUI. The view itself
 * manages whether the half wall toggle is available: it enables the toggle and applies its state
 * when half walls are loaded, and reverts and disables it when they are unloaded.
 */
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Edit3D
{
    internal class Edit3DSettingView : SidePanelViewPresenter
    {

        #region 先行显示物
        [SerializeField] private Slider m_TimeSlider;
        [SerializeField] private Text m_txtTime;
        [SerializeField] private Slider m_SkyBrightnessSlider;
        #endregion

        #region 漫游相机参数
        [SerializeField] public GameObject m_imageCameraHeightPanel;
        [SerializeField] public GameObject m_imageMoveSpeedPanel;
        [SerializeField] private GameObject m_txtCameraHeight;
        [SerializeField] private GameObject m_txtMoveSpeed;
        #endregion

        #region 灯光模型
        [SerializeField] private Toggle m_ShowLightModelToggle;
        #endregion

        #region 隐藏半墙
        [SerializeField] private Toggle m_ShowHalfWallToggle;
        [SerializeField] private Text m_ToggleLable;
        #endregion

        #region 相机
        [SerializeField] private Slider m_CameraSpeedSlider;
        [SerializeField] private Slider m_CameraHeightSlider;

        #region 漫游相机和移动速度的字体和图片
        [SerializeField] private Text m_textCameraHeightLable;
        [SerializeField] private Text m_textMoveSpeedLable;
        [SerializeField] private Text m_textChangeAlphaLable1;
        [SerializeField] private Text m_textChangeAlphaLable2;
        [SerializeField] private Image m_sliderChangeAlphaCamera;
        [SerializeField] private Image m_sliderChangeAlphaSpeed;
        #endregion
        #endregion

        /// <summary>
        /// Created with the view and exposed through Get3DSettingPanleInstance, so other code
        /// reaches this same panel instance.
        /// </summary>
        private Edit3DSettingPanel m_Edit3DSettingPanel = new Edit3DSettingPanel();
    
        protected override void PostInit()
        {
            base.PostInit();
            m_Edit3DSettingPanel.m_TimeSlider = m_TimeSlider;
            m_Edit3DSettingPanel.m_txtTime = m_txtTime;
            m_Edit3DSettingPanel.m_SkyBrightnessSlider = m_SkyBrightnessSlider;

            m_Edit3DSettingPanel.m_txtCameraHeight = m_txtCameraHeight;
            m_Edit3DSettingPanel.m_txtMoveSpeed = m_txtMoveSpeed;
            m_Edit3DSettingPanel.m_ShowLightModelToggle = m_ShowLightModelToggle;
            m_Edit3DSettingPanel.m_ShowHalfWallToggle = m_ShowHalfWallToggle;
            m_Edit3DSettingPanel.m_CameraSpeedSlide = m_CameraSpeedSlider;
            m_Edit3DSettingPanel.m_CameraHeightSlide = m_CameraHeightSlider;
            m_Edit3DSettingPanel.m_imageCameraHeightPanel = m_imageCameraHeightPanel;
            m_Edit3DSettingPanel.m_imageMoveSpeedPanel = m_imageMoveSpeedPanel;
            m_Edit3DSettingPanel.m_textCameraHeightLable = m_textCameraHeightLable;
            m_Edit3DSettingPanel.m_textMoveSpeedLable = m_textMoveSpeedLable;
            m_Edit3DSettingPanel.m_textChangeAlphaLable1 = m_textChangeAlphaLable1;
            m_Edit3DSettingPanel.m_textChangeAlphaLable2 = m_textChangeAlphaLable2;
            m_Edit3DSettingPanel.m_sliderChangeAlphaCamera = m_sliderChangeAlphaCamera;
            m_Edit3DSettingPanel.m_sliderChangeAlphaSpeed = m_sliderChangeAlphaSpeed;

            // Must come after the assignments above, because the panel's PostInit registers
            // listeners on these references and would hit null otherwise.
            m_Edit3DSettingPanel.PostInit();
        } 

        protected override void OnShow()
        {
            base.OnShow();
            // Reloads camera height, speed and slider range each time the view opens, so the
            // fields show the roam camera's values at that moment.
            m_Edit3DSettingPanel.InitUI();
        }

        public Edit3DSettingPanel Get3DSettingPanleInstance()
        {
            return m_Edit3DSettingPanel;
        }

        public void LoadHalfWall()
        {
            OpenToggleState();
            if (m_ShowHalfWallToggle.isOn)
            {
                Sington<Game.HouseManager.House>.Instance().ShowHalfWall(true);
            }
        }

        public void ReloadHalfWall()
        {
            // isOn is read before CloseToggleState forces it off, so ShowHalfWall(false) is called
            // only if half walls were showing.
            if (m_ShowHalfWallToggle.isOn)
            {
                Sington<Game.HouseManager.House>.Instance().ShowHalfWall(false);
            }
            CloseToggleState();
        }

        public void OpenToggleState()    
        {
            m_ShowHalfWallToggle.interactable = true;
            // Only alpha changes, so the label keeps its colour: 1.0 here and 0.3 in
            // CloseToggleState.
            Color color =  m_ToggleLable.color;
            color.a = 1.0f;
            m_ToggleLable.color = color;
        }
        public void CloseToggleState()
        {
            // Turning the toggle off and making it non-interactable also makes
            // Edit3DSettingPanel.ShowHalfWall ignore clicks until OpenToggleState runs.
            m_ShowHalfWallToggle.isOn = false;
            m_ShowHalfWallToggle.interactable = false;
            Color color  = m_ToggleLable.color;
            color.a = 0.3f;
            m_ToggleLable.color = color;
        }
    }
}
