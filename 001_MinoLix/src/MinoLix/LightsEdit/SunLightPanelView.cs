/*
 * Side panel that edits the house's sun: colour, intensity and elevation angle, plus a button that
 * toggles a V-Ray sun settings web view. On show it sets up that button from the current floor's
 * light applied type, loads the sun's values into the controls with listeners detached, reattaches
 * them, and registers both itself and LightsEditView as observers of House's UnrealSun; OnHide
 * removes both. Slider handlers write into the sun, while the input handlers check the text and
 * only move the slider, so the sun is updated through the slider's change handler. OnNotify
 * refreshes the controls from sun events, and pressing and releasing a slider brackets one
 * undoable action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;


namespace MinoLix.LightsEdit
{
    /// <summary>
    /// 阳光编辑面板
    /// </summary>
    class SunLightPanelView : UIMgr.SidePanelViewPresenter,IObserver
    {
        #region   界面挂件
        [SerializeField]
        private Slider m_SunIntensitySlider;

        [SerializeField]
        private InputField m_SunIntensityInputField;

        [SerializeField]
        private Slider m_SunAngleSlider;

        [SerializeField]
        private InputField m_SunAngleInputField;

        [SerializeField]
        private GameObject m_CloseBtn;

        [SerializeField]
        private GameObject m_SunColorImg;

        [SerializeField]
        private GameObject m_ColorCopyBtn;
        
        [SerializeField]
        private GameObject m_ColorPasteBtn;

        [SerializeField]
        private GameObject m_VrayParameterBtn;

        /// <summary>
        /// The V-Ray button's original sprite, saved in PostInit and put back by
        /// ChangeBtnSprite(false).
        /// </summary>
        private Sprite m_CommonSprite;
        #endregion


        protected override void PostInit()
        {
            base.PostInit();
            // Read before anything swaps the sprite, so the saved value is the button's normal
            // look.
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIMgr.UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIMgr.UIEventListener.Get(m_SunColorImg).onClick = ClickColorImg;
            UIMgr.UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIMgr.UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;
            // Down and up on both sliders start and end one ActionManager action, so a whole drag
            // becomes one undo step.
            UIMgr.UIEventListener.Get(m_SunAngleSlider.gameObject).onDown = OnAttributeDown;
            UIMgr.UIEventListener.Get(m_SunAngleSlider.gameObject).onUp = OnAttributeUp;

            UIMgr.UIEventListener.Get(m_SunIntensitySlider.gameObject).onDown = OnAttributeDown;
            UIMgr.UIEventListener.Get(m_SunIntensitySlider.gameObject).onUp = OnAttributeUp;

            UIMgr.UIEventListener.Get(m_VrayParameterBtn).onClick = ClickVrayParameterBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Decides whether the V-Ray button shows, based on the current floor's light applied
            // type.
            SetPanelParameter(House.Instance().GetCurrentFloor().CurrentLightAppliedType); 
            // Handlers are detached while InitPanelData writes the sun's own values into the
            // controls, so those writes do not feed back into the sun; AddListenerEvent then
            // reattaches them.
            ClearListenerEvent();
            InitPanelData();
            AddListenerEvent();       
            // LightsEditView is registered along with this panel, and OnHide removes the same two
            // observers, so both get sun changes only while the panel is shown.
            House.Instance().UnrealSun.AddObserver(UIMgr.UIController.Instance().GetView<LightsEditView>());
            House.Instance().UnrealSun.AddObserver(this);
        }

        protected override void OnHide()
        {
            base.OnHide();
            House.Instance().UnrealSun.RemoveObserver(UIMgr.UIController.Instance().GetView<LightsEditView>());
            House.Instance().UnrealSun.RemoveObserver(this);
        }

        private void AddListenerEvent()
        {
            UIMgr.UIEventListener.AddSliderOnValueChanged(m_SunAngleSlider.gameObject, OnSunAngleSliderValueChanged);
            UIMgr.UIEventListener.AddSliderOnValueChanged(m_SunIntensitySlider.gameObject, OnSunIntensitySliderValueChanged);
            UIMgr.UIEventListener.AddInputOnEndEdit(m_SunAngleInputField.gameObject, OnSunAngleInputInputField);
            UIMgr.UIEventListener.AddInputOnEndEdit(m_SunIntensityInputField.gameObject, OnSunIntensityInputField);
        }

        /// <summary>
        /// Passes null as the handler for each of the four controls; OnShow and OnNotify call it
        /// before changing control values from code.
        /// </summary>
        private void ClearListenerEvent()
        {
            UIMgr.UIEventListener.AddSliderOnValueChanged(m_SunAngleSlider.gameObject, null);
            UIMgr.UIEventListener.AddSliderOnValueChanged(m_SunIntensitySlider.gameObject, null);
            UIMgr.UIEventListener.AddInputOnEndEdit(m_SunAngleInputField.gameObject, null);
            UIMgr.UIEventListener.AddInputOnEndEdit(m_SunIntensityInputField.gameObject, null);
        }

        private void ClickColorImg(GameObject obj)
        {
            // obj is m_SunColorImg, as registered in PostInit, and its current colour seeds the
            // colour dialog.
            var image = obj.GetComponent<Image>();
            OnPanelColorClick(image.color);
        }
        private void OnClickCopyColorBtn(GameObject obj)
        {
            Color color = m_SunColorImg.GetComponent<Image>().color;
            LightsEditOperation.Instance().CopyColor(color);
        }
        private void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 color;
            // Nothing changes unless PasteColor returns true and hands back a colour.
            if (LightsEditOperation.Instance().PasteColor(out color))
            {
                House.Instance().UnrealSun.SunColor = color;
                ChangePanelColor(color);
            }
        }

        private void ClickVrayParameterBtn(GameObject obj)
        {
            // Toggles: the current visibility of the web view is read, then the button sprite and
            // the view are both set to the opposite state.
            var isVisible = UIMgr.UIController.Instance().GetView<WebPage.VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!isVisible);
            Tool.UIHelper.Instance().ShowVraySunSettingWebView(!isVisible, House.Instance().UnrealSun);
        }

        /// <summary>
        /// bShow true puts the Button's disabled sprite from its sprite state on the Image; false
        /// restores the sprite saved in PostInit.
        /// </summary>
        public void ChangeBtnSprite(bool bShow)
        {
            if (bShow)
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_VrayParameterBtn.GetComponent<Button>().spriteState.disabledSprite;
            }
            else
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_CommonSprite;
            }
        }

        private void InitPanelData()
        {
            m_SunColorImg.GetComponent<Image>().color = House.Instance().UnrealSun.SunColor;
            // Intensity uses the DefaultProperty light range and the angle uses 0 to 90; the input
            // handlers check typed text against these same slider limits.
            m_SunIntensitySlider.value = House.Instance().UnrealSun.Intensity;
            m_SunIntensitySlider.minValue = Game.DefaultProperty.MIN_LIGHT_INTENSITY;
            m_SunIntensitySlider.maxValue = Game.DefaultProperty.MAX_LIGHT_INTENSITY;
            // Intensity is shown with one decimal and the angle as a whole number; for example an
            // angle of 45.6 shows as "46".
            m_SunIntensityInputField.text = House.Instance().UnrealSun.Intensity.ToString("f1");
            m_SunAngleSlider.value = House.Instance().UnrealSun.AngleX;
            m_SunAngleSlider.maxValue = 90;
            m_SunAngleSlider.minValue = 0;
            m_SunAngleInputField.text = House.Instance().UnrealSun.AngleX.ToString("f0");
        }
        private void ClickCloseBtn(GameObject obj)
        {
            Tool.UIHelper.Instance().ShowSunLightEditPanelView(false);
        }

        private void OnPanelColorClick(Color initColor)
        {            
            IntPtr parentHandle = Utility.PcWindowsSetting.ParentHandle;
            Color32 iColor = initColor;
            // Packs the colour with red in the low byte, then green, then blue in bits 16 to 23,
            // the Win32 COLORREF order; for example r=255, g=128, b=0 gives 0x000080FF.
            uint colorFormt = (uint)iColor.r | ((uint)iColor.g) << 8 | ((uint)iColor.b) << 16;
            uint selectColor = 0;
                        
            // The sun changes only when the dialog returns true; otherwise the old colour stays.
            if (Utility.Win32Wrapper.ColorDialog(parentHandle, colorFormt, ref selectColor))
            {
                // Unpacks the bytes in the same order as the packing above, and alpha is always
                // set to 255.
                Color32 color = new Color32((byte)(selectColor & 0xff), (byte)((selectColor & 0xff00) >> 8), (byte)((selectColor & 0xff0000) >> 16), 0xff);
                House.Instance().UnrealSun.SunColor = color;
                ChangePanelColor(color);
            }
        }
        private void ChangePanelColor(Color32 col)
        {          
            m_SunColorImg.GetComponent<Image>().color = col;
        }

        private void OnSunAngleSliderValueChanged(float value)
        {
            Game.HouseManager.Floor currentFloor = House.Instance().GetCurrentFloor();
            House.Instance().UnrealSun.AngleX =value ;
            // Besides storing AngleX, the sun is repositioned from the angle and the centre of the
            // current floor's bounds.
            House.Instance().UnrealSun.SetSun(value, currentFloor.GetBound().center.Vector2ToVector3());
            m_SunAngleInputField.text = value.ToString("f0");
        }

        private void OnSunAngleInputInputField(string value)
        {
            float res = 0;
            // Text that does not parse, or lies outside the slider range, is replaced by the sun's
            // current angle; for example "120" is above the maximum of 90 and is reset.
            if (!float.TryParse(value.ToString(), out res) || res > m_SunAngleSlider.maxValue || res < m_SunAngleSlider.minValue)
            {
                m_SunAngleInputField.text = House.Instance().UnrealSun.AngleX.ToString("f0");
                return;
            }
            else
            {
                // Only the slider is moved here; the angle reaches the sun through
                // OnSunAngleSliderValueChanged.
                m_SunAngleSlider.value = res;
            }
        }

        private void OnSunIntensitySliderValueChanged(float value)
        {          
            House.Instance().UnrealSun.Intensity = value;
            m_SunIntensityInputField.text = value.ToString("f1");
        }

        private void OnSunIntensityInputField(string value)
        {
            float res = 0;
            // Same check as for the angle, against the intensity slider's DefaultProperty limits.
            if (!float.TryParse(value.ToString(), out res) || res > m_SunIntensitySlider.maxValue || res < m_SunIntensitySlider.minValue)
            {
                m_SunIntensityInputField.GetComponent<InputField>().text = House.Instance().UnrealSun.Intensity.ToString("f2");
                return;
            }
            else
            {
                m_SunIntensitySlider.value = res;
        }
        }


        private void SetPanelParameter(Game.HouseManager.LightAppliedType type)
        {
            // AppliedRenderServer hides the V-Ray button, Applied3dMaxVary shows it and matches
            // its sprite to the web view's visibility, and any other type leaves the button as it
            // is.
            switch (House.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case Game.HouseManager.LightAppliedType.AppliedRenderServer:
                    m_VrayParameterBtn.SetActive(false);
                    break;

                case Game.HouseManager.LightAppliedType.Applied3dMaxVary:
                    m_VrayParameterBtn.SetActive(true);
                    ChangeBtnSprite(UIController.Instance().GetView<WebPage.VrayLightSettingWebView>().IsVisible());
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// 光属性变化回调
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            // Notifications that do not come from an UnrealSun are ignored.
            var sunParameter = sender as Game.UnrealSun;
            if (sunParameter == null)
            {
                return;
            }
            // Handlers stay detached while the controls are set from the sun, so the refresh does
            // not write back into the sun; only the controls matching the event type are updated
            // before they are reattached.
            ClearListenerEvent();

            if (e is Game.UnrealSunColorEvent)
            {
                m_SunColorImg.GetComponent<Image>().color = sunParameter.SunColor;
            }
            else if (e is Game.UnrealSunIntensityEvent)
            {
                m_SunIntensitySlider.value = sunParameter.Intensity;
                m_SunIntensityInputField.text = sunParameter.Intensity.ToString("f1");
            }
            else if (e is Game.UnrealSunAngleXEvent)
            {
                m_SunAngleSlider.value = sunParameter.AngleX;
                m_SunAngleInputField.text = sunParameter.AngleX.ToString("f0");
            }
            AddListenerEvent();
        }

        private void OnAttributeDown(GameObject obj)
        {
            if (null != House.Instance().UnrealSun)
            {
                // A sun attribute action is begun on the Light2D action manager only when a sun
                // exists.
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<MinoLix.Actions.UnSunAttributAction>(House.Instance().UnrealSun);
            }
        }

        private void OnAttributeUp(GameObject obj)
        {
            // Ends the action whether or not one was begun, with LightsEditView.UpdateRedoUndo as
            // the callback.
            MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).End(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }



        public override bool OnLButtonDown(Vector3 pos)
        {
            // Tests against SidePanelItem's RectTransform when there is one, and against
            // m_objTransform otherwise; the other button handlers test only m_objTransform.
            if (ScreenPointTest(SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
    }
}
