/*
 * Drives the 3D setting controls: the time and sky brightness sliders, the light model and half
 * wall toggles, and the roam camera's height and move speed, each edited by both a slider and a
 * text field. The owning view assigns every UI reference before calling PostInit, which registers
 * all listeners, and InitUI then loads the current roam camera values. Text entries are in display
 * units and are divided by Game.DefaultProperty.UNIT_RATIO before they reach the camera, while
 * sliders carry the camera's own units. Writing a slider value from a text handler fires that
 * slider's listener, which pushes the value into the camera and rewrites the text.
 */
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Edit3D
{
    internal class Edit3DSettingPanel
    {
        /// <summary>
        /// Text colours keep the same grey and differ only in alpha: 0xff when enabled and 0x4c,
        /// about 30% opacity, when disabled.
        /// </summary>
        private Color32 colUsedText = new Color32(0x33, 0x33, 0x33, 0xff);
        private Color32 colUnUsedText = new Color32(0x33, 0x33, 0x33, 0x4c);

        /// <summary>
        /// Slider fill colours likewise switch alpha between 0xff and 0x8d, about 55% opacity.
        /// </summary>
        private Color32 colUsedImage = new Color32(0xfB, 0xCF, 0x84, 0xff);
        private Color32 colUnUsedImage = new Color32(0xfB, 0xCF, 0x84, 0x8d);
        
        #region 先行显示物
        public Slider m_TimeSlider;
        public Text m_txtTime;
        public Slider m_SkyBrightnessSlider;
        #endregion

        #region 漫游相机参数
        public GameObject m_imageCameraHeightPanel;
        public GameObject m_imageMoveSpeedPanel;
        public GameObject m_txtCameraHeight;
        public GameObject m_txtMoveSpeed;
 
        #endregion
        #region 灯光模型
        public Toggle m_ShowLightModelToggle;
        #endregion

        #region 隐藏半墙
        public Toggle m_ShowHalfWallToggle;
        #endregion
        
        #region 相机
        public Slider m_CameraSpeedSlide;
        public Slider m_CameraHeightSlide;

        public GameObject[] m_StateBtn;

        #region 漫游相机和移动速度的字体和图片
        public Text m_textCameraHeightLable;
        public Text m_textMoveSpeedLable;
        public Text m_textChangeAlphaLable1;
        public Text m_textChangeAlphaLable2;
        public Image m_sliderChangeAlphaCamera;
        public Image m_sliderChangeAlphaSpeed;
        #endregion

        #endregion

        public void PostInit()
        {
            UIEventListener.AddInputOnEndEdit(m_txtCameraHeight, OnSetCameraHeightText);
            UIEventListener.AddInputOnEndEdit(m_txtMoveSpeed, OnSetMoveSpeedText);

            m_TimeSlider.onValueChanged.AddListener((float a) =>
            {
                TimeValueChangeCheck();
            });

            // Brightness runs from 0.3 to 1.0 as a continuous value and starts from the red
            // channel of the current ambient light, which matches the grey colour
            // SkyBrightnessValueChangeCheck writes.
            m_SkyBrightnessSlider.wholeNumbers = false;
            m_SkyBrightnessSlider.minValue = 0.3f;
            m_SkyBrightnessSlider.maxValue = 1.0f;
            m_SkyBrightnessSlider.value = RenderSettings.ambientLight.r;
            m_SkyBrightnessSlider.onValueChanged.AddListener((float a) =>
            {
                SkyBrightnessValueChangeCheck();
            });

            UIEventListener.Get(m_ShowLightModelToggle.gameObject).onClick = ShowLightModel;
            UIEventListener.Get(m_ShowHalfWallToggle.gameObject).onClick = ShowHalfWall;

            m_CameraSpeedSlide.onValueChanged.AddListener(OnCameraSpeedSliderValueChanged);
            m_CameraHeightSlide.onValueChanged.AddListener(OnCameraHeightSliderValueChanged);
        }

        #region 灯光模型
        /// <summary>
        /// Sets the toggle and the global light flag together, so the shown state and the spawn
        /// manager agree.
        /// </summary>
        public void UpdateLightModelState(bool isShow)
        {
            m_ShowLightModelToggle.isOn = isShow;
            Game.SpawnManager.GlobalShowLight = isShow;
        }
        #endregion

        #region 相机参数

        /// <summary>
        /// Acts only when the roam controller exists. The height slider's maximum is the current
        /// floor height, so the slider cannot move the camera above it.
        /// </summary>
        public void InitUI()
        {
            CameraMgr.RoamCamera roam = Sington<CameraMgr.CameraManager>.Instance().GetCtrl(CameraMgr.CameraState.Roam) as CameraMgr.RoamCamera;
            if (roam != null)
            {
                SetCameraHeightText(roam.GetCameraHeight());
                SetMoveSpeedText(roam.m_MoveSpeed);
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                m_CameraHeightSlide.maxValue = floor.GetHeight();
                m_CameraHeightSlide.value = roam.GetCameraHeight();
            }
        }
        public void SetCameraHeightText(float fHeight)
        {
            m_txtCameraHeight.GetComponent<EmInputField>().SetText(fHeight);
        }

        public void SetMoveSpeedText(float fSpeed)
        {
            m_txtMoveSpeed.GetComponent<EmInputField>().SetText(fSpeed);
        }
        /// <summary>
        /// Greys out or restores the camera inputs. Each input object must have a child named
        /// "Text", since transform.Find returns null otherwise and the colour assignment throws.
        /// </summary>
        public void EnableCameraInput(bool bEnable)
        {
            m_imageCameraHeightPanel.GetComponent<Image>().enabled = bEnable;
            m_imageMoveSpeedPanel.GetComponent<Image>().enabled = bEnable;
            m_txtCameraHeight.GetComponent<InputField>().enabled = bEnable;
            m_txtMoveSpeed.GetComponent<InputField>().enabled = bEnable;
            m_CameraSpeedSlide.interactable = bEnable;
            m_CameraHeightSlide.interactable = bEnable;
            if (bEnable)
            {
                m_textMoveSpeedLable.color = colUsedText;
                m_textCameraHeightLable.color = colUsedText;
                m_textChangeAlphaLable1.color = colUsedText;
                m_textChangeAlphaLable2.color = colUsedText;
                m_sliderChangeAlphaCamera.color = colUsedImage;
                m_sliderChangeAlphaSpeed.color = colUsedImage;
  
                m_txtCameraHeight.transform.Find("Text").GetComponent<Text>().color = colUsedText;
                m_txtMoveSpeed.transform.Find("Text").GetComponent<Text>().color = colUsedText;
            }
            else
            {
                m_textMoveSpeedLable.color = colUnUsedText;
                m_textCameraHeightLable.color = colUnUsedText;
                m_textChangeAlphaLable1.color = colUnUsedText;
                m_textChangeAlphaLable2.color = colUnUsedText;
                m_sliderChangeAlphaCamera.color = colUnUsedImage;
                m_sliderChangeAlphaSpeed.color = colUnUsedImage;
                m_txtCameraHeight.transform.Find("Text").GetComponent<Text>().color = colUnUsedText;
                m_txtMoveSpeed.transform.Find("Text").GetComponent<Text>().color = colUnUsedText;

            }
        }
        #endregion
        

        private void TimeValueChangeCheck()
        {
            m_txtTime.GetComponent<Text>().text = m_TimeSlider.value.ToString();
        }
        private void SkyBrightnessValueChangeCheck()
        {
            // Writes the slider value into all three colour channels, so 0.6 gives ambient light
            // (0.6, 0.6, 0.6, 1).
            float fLight = m_SkyBrightnessSlider.value;
            RenderSettings.ambientLight = new Color(fLight, fLight, fLight, 1.0f);
        }
        private void OnSetCameraHeightText(string strValue)
        {
            CameraMgr.RoamCamera roaming = Sington<CameraMgr.CameraManager>.Instance().Current as CameraMgr.RoamCamera;
            if (roaming != null)
            {
                float fHeight = 0;
                float house_height = Sington<House>.Instance().GetCurrentFloor().GetHeight();
                // Rejects unparsable text and any height that exceeds the floor height times
                // UNIT_RATIO by more than 0.001, restoring the camera's height in the field. An
                // accepted value is divided by UNIT_RATIO, so entering exactly the floor height
                // times UNIT_RATIO puts the camera at floor height.
                if (float.TryParse(strValue.ToString(), out fHeight) == false || fHeight - house_height * Game.DefaultProperty.UNIT_RATIO > 0.001f)
                {
                    Sington<Tool.UIHelper>.Instance().LogMessage("相机高度范围为 0m - "+ house_height+"m", HUD.MessageColor.Black);
                    this.SetCameraHeightText(roaming.GetCameraHeight());
                    return;
                }
                float fNewHeight = fHeight / Game.DefaultProperty.UNIT_RATIO;
                roaming.SetCameraHeight(fNewHeight);
                // Setting the slider fires OnCameraHeightSliderValueChanged, which applies the
                // height again and rewrites the text from the camera.
                m_CameraHeightSlide.value = fNewHeight;
            }
        }

        private void OnSetMoveSpeedText(string strValue)
        {
            CameraMgr.RoamCamera roaming = Sington<CameraMgr.CameraManager>.Instance().Current as CameraMgr.RoamCamera;
            if (roaming != null)
            {
                float fSpeed = 0;
                // The accepted range is the speed slider's minimum to maximum, scaled by
                // UNIT_RATIO; text outside that range, or text that is not a number, is replaced
                // by the camera's current speed.
                if (float.TryParse(strValue.ToString(), out fSpeed) == false ||
                    fSpeed > m_CameraSpeedSlide.maxValue * Game.DefaultProperty.UNIT_RATIO || fSpeed < m_CameraSpeedSlide.minValue * Game.DefaultProperty.UNIT_RATIO)
                {
                    this.SetMoveSpeedText(roaming.m_MoveSpeed);
                    return;
                }
                float fMoveSpeed = fSpeed  / Game.DefaultProperty.UNIT_RATIO;
                roaming.m_MoveSpeed = fMoveSpeed;
                // As on the height path, this triggers OnCameraSpeedSliderValueChanged, which
                // stores the same speed and refreshes the text.
                m_CameraSpeedSlide.value = fMoveSpeed;
            }
        }

        private void ShowLightModel(GameObject obj)
        {
            Game.SpawnManager.GlobalShowLight = m_ShowLightModelToggle.isOn;
        }

        /// <summary>
        /// Applies the toggle's current state to the global light flag without a click, for callers
        /// outside this panel.
        /// </summary>
        public void ShowLights()
        {
            Game.SpawnManager.GlobalShowLight = m_ShowLightModelToggle.isOn;
        }

        private void ShowHalfWall(GameObject obj)
        {
            // Does nothing while the toggle is disabled, the state
            // Edit3DSettingView.CloseToggleState sets.
            if (!m_ShowHalfWallToggle.interactable)
            {
                return;
            }
            //修改墙体显示效果
            Sington<House>.Instance().ShowHalfWall(m_ShowHalfWallToggle.isOn);
        }

        private void OnCameraSpeedSliderValueChanged(float value)
        {
            CameraMgr.RoamCamera roaming = Sington<CameraMgr.CameraManager>.Instance().Current as CameraMgr.RoamCamera;
            if(roaming != null)
            {
                // Slider values are stored unscaled, in the camera's own units, unlike text input.
                roaming.m_MoveSpeed = value;
                this.SetMoveSpeedText(roaming.m_MoveSpeed);
            }
        }

        private void OnCameraHeightSliderValueChanged(float value)
        {
            CameraMgr.RoamCamera roaming = Sington<CameraMgr.CameraManager>.Instance().Current as CameraMgr.RoamCamera;
            if(roaming != null)
            {
                roaming.SetCameraHeight(value);
                this.SetCameraHeightText(roaming.GetCameraHeight());
            }
 
        }
    }
}
