/*
 * Drives a side panel that edits one spot light: its colour swatch, intensity, height, beam angle,
 * range, IES profile and a draggable arrow handle. The panel observes the selected light through
 * IObserver, so light changes reach OnNotify and then UpdateUIData. UI edits go the other way
 * through the Set* helpers, which detach this panel for the write so the change does not echo back
 * into the sliders. Pressing a slider begins an undoable AMT_Light2D action and releasing it ends
 * the action. SelectLight must run before any edit, and every programmatic refresh is wrapped in
 * ClearListenerEvent and AddListenerEvent so that filling in values does not write them back to
 * the light.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Actions;
using MinoLix.UIMgr;
using MinoLix.SidePanel;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.Utility;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Also receives raw mouse input from its presenter base, and returns true from those overrides
    /// to consume events over the panel or during a handle drag.
    /// </summary>
    class SpotLightPanelView : SidePanelViewPresenter , IObserver
    {
        [SerializeField]
        GameObject m_SpotColorImg;

        [SerializeField]
        Slider m_SpotIntensitySlider;
        [SerializeField]
        InputField m_SpotIntensityInputField;

        [SerializeField]
        Slider m_SpotHeightSlider;
        /// <summary>
        /// Second height slider that mirrors m_SpotHeightSlider; each value written to one is
        /// copied to the other.
        /// </summary>
        [SerializeField]
        Slider m_SpotHeightShowSlider;
        [SerializeField]
        Slider m_SpotAngleSlider;
        [SerializeField]
        Slider m_SpotRangeSlider;
        [SerializeField]
        InputField m_SpotHeightInputField;
        [SerializeField]
        InputField m_SpotAngleInputField;
        [SerializeField]
        InputField m_SpotRangeInputField;

        [SerializeField]
        GameObject m_CloseBtn;

        [SerializeField]
        GameObject m_ColorCopyBtn;

        [SerializeField]
        GameObject m_ColorPasteBtn;

        /// <summary>
        /// Arrow graphic that UpdateArrowRotation turns to show the beam angle; its world corners
        /// are the hit area for handle dragging.
        /// </summary>
        [SerializeField]
        GameObject m_HandleHead;

        [SerializeField]
        GameObject m_MainContentPanel;

        /// <summary>
        /// Swaps the main content for the light-type list; OnRenderUI stops drawing the arrow while
        /// that list is open.
        /// </summary>
        [SerializeField]
        GameObject m_ShowLightTypePanelBtn;
        [SerializeField]
        GameObject m_LightTypePanel;
        [SerializeField]
        GameObject m_HideLighTypePanelBtn;

        /// <summary>
        /// Light being edited; null until SelectLight receives a light, and every handler that
        /// writes to it checks for null first.
        /// </summary>
        MinoLix.Game.EmLight m_SelectedLight;
        /// <summary>
        /// Cached in PostInit so OnMouseScroll can hit-test the type list without a lookup on each
        /// scroll.
        /// </summary>
        RectTransform m_rectLightTypePanel;
        /// <summary>
        /// Set by IsDrawLightHandel from the side panel's shrink state; OnRenderUI skips drawing
        /// the arrow while it is false.
        /// </summary>
        bool m_bIsDrawHandel = true;

        /// <summary>
        /// Each button's GameObject name is an IES profile name without its extension: clicking
        /// appends ".IES", and InitIESData matches the light's profile against these names.
        /// </summary>
        [SerializeField]
        GameObject[] m_IESBtns;

        [SerializeField]
        GameObject m_VrayParameterBtn;
        /// <summary>
        /// Sprite the V-Ray button had at PostInit, restored by ChangeBtnSprite(false) after the
        /// disabled sprite has been shown.
        /// </summary>
        Sprite m_CommonSprite;

        /// <summary>
        /// Wires the press, release and click events once. The value-changed handlers are left to
        /// AddListenerEvent so they can be detached and reattached around refreshes.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            // Captured before anything can swap the sprite, so ChangeBtnSprite always has the
            // normal look to return to.
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;

            UIEventListener.Get(m_SpotColorImg).onClick = ClickColorImg;
            UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;

            // Init button event
            UIEventListener.Get(m_SpotIntensitySlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_SpotIntensitySlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotHeightSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_SpotHeightSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotHeightShowSlider.gameObject).onDown = OnMoveSliderDown;  //跟高度滑块效果一样
            UIEventListener.Get(m_SpotHeightShowSlider.gameObject).onUp = OnActionUp;  //跟高度滑块效果一样
            UIEventListener.Get(m_SpotAngleSlider.gameObject).onDown = OnActionDown;
            UIEventListener.Get(m_SpotAngleSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_SpotRangeSlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_SpotRangeSlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_VrayParameterBtn).onUp = OnClickVaryParameterBtn;

            UIEventListener.Get(m_ShowLightTypePanelBtn).onClick = OnClickShowLightTypePanelBtn;
            UIEventListener.Get(m_HideLighTypePanelBtn).onClick = OnClickHideLightTypePanelBtn;

            // Every IES button shares one handler, which reads the profile name from the clicked
            // object.
            for (int i = 0; i < m_IESBtns.Length; i++)
            {
                UIEventListener.Get(m_IESBtns[i]).onClick = OnClickIESItemBtn;
            }
            m_rectLightTypePanel = m_LightTypePanel.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Attaches the live edit handlers; sliders write to the light while dragged, and input
        /// fields apply only when editing ends.
        /// </summary>
        private void AddListenerEvent()
        {
            // 注册事件
            UIEventListener.AddSliderOnValueChanged(m_SpotIntensitySlider.gameObject, OnSpotIntensitySliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotHeightSlider.gameObject, OnSpotHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotHeightShowSlider.gameObject, OnSpotShowHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotAngleSlider.gameObject, SpotAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_SpotRangeSlider.gameObject, OnSpotRangeSliderValueChanged);

            UIEventListener.AddInputOnEndEdit(m_SpotIntensityInputField.gameObject, OnSpotIntensityInputField);
            UIEventListener.AddInputOnEndEdit(m_SpotHeightInputField.gameObject, OnSpotHeightInputField);
            UIEventListener.AddInputOnEndEdit(m_SpotAngleInputField.gameObject, OnSpotAngleInputField);
            UIEventListener.AddInputOnEndEdit(m_SpotRangeInputField.gameObject, OnSpotRangeInputField);
        }

        /// <summary>
        /// Passing null detaches a handler, so value assignments made while detached change only
        /// the widgets and not the light.
        /// </summary>
        private void ClearListenerEvent()
        {
            // 取消注册事件
            UIEventListener.AddSliderOnValueChanged(m_SpotIntensitySlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SpotHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SpotAngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_SpotRangeSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_SpotIntensityInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SpotHeightInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SpotAngleInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_SpotRangeInputField.gameObject, null);
        }
        /// <summary>
        /// Moves the observer registrations from the previous light to the new one and repopulates
        /// the widgets.
        /// </summary>
        public void SelectLight(MinoLix.Game.EmLight light)
        {
            // Runs while m_SelectedLight still holds the old light; reassigning first would leave
            // the old light notifying this panel, the group manager and LightsEditView.
            RemoveObserver();

            m_SelectedLight = light as MinoLix.Game.EmLight;
            if (m_SelectedLight != null)
            {
                // Three observers are registered: this panel, the floor's associated-light group
                // manager and LightsEditView. RemoveObserver takes off the same three.
                m_SelectedLight.AddObserver(this);
                m_SelectedLight.AddObserver(Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.AddObserver(Sington<UIController>.Instance().GetView<LightsEditView>());

                // Handlers are detached while InitPanelData sets the slider values, otherwise each
                // assignment would call back into the Set* helpers and rewrite the light with its
                // own values.
                ClearListenerEvent();

                InitPanelData();

                AddListenerEvent();
            }
        }

        /// <summary>
        /// Shows different controls for each applied light type. The render-server mode edits
        /// intensity here. The 3ds Max V-Ray mode hides the intensity row and shows the V-Ray
        /// parameter button. Any other type leaves the controls as they were.
        /// </summary>
        override protected void OnShow()
        {
            base.OnShow();

            LightAppliedType eLightAppliedType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;

            switch (eLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    m_VrayParameterBtn.SetActive(false);
                    m_SpotIntensitySlider.transform.parent.gameObject.SetActive(true);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    m_VrayParameterBtn.SetActive(true);
                    m_SpotIntensitySlider.transform.parent.gameObject.SetActive(false);
                    // Brings the button's sprite in line with the web view, which may already be
                    // open when the panel is shown.
                    ChangeBtnSprite(Sington<UIController>.Instance().GetView<MinoLix.WebPage.VrayLightSettingWebView>().IsVisible());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true to consume the wheel when the light-type list is open and the cursor is
        /// over it.
        /// </summary>
        override public bool OnMouseScroll(float delta)
        {
            //阻挡鼠标滚动切换类型列表
            if (m_LightTypePanel.activeSelf && RectTransformUtility.RectangleContainsScreenPoint(m_rectLightTypePanel, Input.mousePosition))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops the observer registrations but keeps m_SelectedLight, so a later SelectLight still
        /// removes nothing twice.
        /// </summary>
        override protected void OnHide()
        {
            base.OnHide();

            RemoveObserver();
        }

        /// <summary>
        /// Unity fills the four world corners in the order bottom-left, top-left, top-right,
        /// bottom-right. A new array is built on each call.
        /// </summary>
        private Vector3[] GetHandleCorners()
        {
            RectTransform rect = m_HandleHead.GetComponent<RectTransform>();
            Vector3[] cornors = new Vector3[4];
            rect.GetWorldCorners(cornors);
            return cornors;
        }

        private void RemoveObserver()
        {
            if (m_SelectedLight != null)
            {
                m_SelectedLight.RemoveObserver(this);
                m_SelectedLight.RemoveObserver(Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.RemoveObserver(Sington<UIController>.Instance().GetView<LightsEditView>());
            }
        }

        /// <summary>
        /// Refreshes the widgets when the observed light reports a change, so edits made elsewhere
        /// (scene handles, undo) show up here.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            var light = sender as MinoLix.Game.EmLight;
            if (light != null)
            {
                // A deleted light is taken out of its associated-light group before the widgets
                // are refreshed.
                ObjDeleteEvent toDeleteEvent = e as ObjDeleteEvent;
                if (toDeleteEvent != null)
                {
                    Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.RemoveAssociatedLights(light);
                }

                // Detached for the same reason as in SelectLight: UpdateUIData assigns slider
                // values that would otherwise write back to the light.
                ClearListenerEvent();

                UpdateUIData(light, e);

                AddListenerEvent();
            }
        }

        /// <summary>
        /// Copies the swatch's colour rather than asking the light, so it copies what the panel
        /// currently shows.
        /// </summary>
        private void OnClickCopyColorBtn(GameObject obj)
        {
            Image HanderIcon = m_SpotColorImg.GetComponent<Image>();
            Color32 lightColor = HanderIcon.color;
            Sington<LightsEditOperation>.Instance().CopyColor(lightColor);
        }

        private void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 stAttribute;
            // Does nothing when no colour has been copied or no light is selected. Otherwise the
            // light and the swatch both take the pasted colour.
            if (Sington<LightsEditOperation>.Instance().PasteColor(out stAttribute) && m_SelectedLight != null)
            {
                SetLightColor(stAttribute);
                ChangePanelColor(stAttribute);
            }
        }

        private void OnClickShowLightTypePanelBtn(GameObject obj)
        {
            m_LightTypePanel.SetActive(true);
            m_MainContentPanel.SetActive(false);
        }

        private void OnClickHideLightTypePanelBtn(GameObject obj)
        {
            m_LightTypePanel.SetActive(false);
            m_MainContentPanel.SetActive(true);
        }

        /// <summary>
        /// The clicked object's name plus ".IES" is the profile file name, e.g. a button named "A1"
        /// sets "A1.IES".
        /// </summary>
        void OnClickIESItemBtn(GameObject obj)
        {
            string fileName = obj.name + ".IES";
            if (m_SelectedLight != null)
            {
                Debug.Log("SetIES : " + fileName);
                m_SelectedLight.SetIES(fileName);
            }

            // The toggle is forced on even when no light is selected, so the clicked item always
            // looks chosen.
            Toggle item = obj.GetComponent<Toggle>();
            item.isOn = true;
        }

        void ClickCloseBtn(GameObject obj) 
        {
            Sington<UIHelper>.Instance().ShowSpotLightEditPanelView(false, null);
        }
      
        /// <summary>
        /// Opens an attribute-set action before the colour dialog so the colour change is recorded;
        /// OnPanelColorClick ends it whether the dialog is confirmed or cancelled.
        /// </summary>
        void ClickColorImg(GameObject obj)
        {
            OnAttributeSliderDown(obj);
            Image img = obj.GetComponent<Image>();
            OnPanelColorClick(img.color);
        }

        void OnSpotIntensitySliderValueChanged(float value)
        {
            if (m_SelectedLight == null) return;
            LightIntensityChange(value);
        }

        /// <summary>
        /// Writes only when the value moves by more than 0.0001, e.g. old 1.5 and new 1.50005
        /// return early. The text field shows two decimals.
        /// </summary>
        void LightIntensityChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetIntensity();
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
                return;
             SetLightIntensity(fNewValue);
             m_SpotIntensityInputField.text = fNewValue.ToString("f2");
        }

        
        /// <summary>
        /// Forwards to the main height slider, whose handler moves the light and copies the value
        /// back here; Unity's Slider does not raise onValueChanged when the value is unchanged, so
        /// the round trip stops.
        /// </summary>
        void OnSpotShowHeightSliderValueChanged(float fValue)
        {
            m_SpotHeightSlider.value = fValue;
        }

        /// <summary>
        /// Slider values are heights above the current floor's start height. For example, start
        /// height 3.0 and slider 1.2 put the light at world y 4.2.
        /// </summary>
        void OnSpotHeightSliderValueChanged(float fValue)
        {
            if(m_SelectedLight != null)
            {
                var currentFloor = Sington<House>.Instance().GetCurrentFloor();

                Vector3 newPos = m_SelectedLight.GetPosition();  
                newPos.y = fValue + currentFloor.GetStartHeight();
                SetLightPosition(newPos);
               
                // Called after the move so the light's ground level follows its new position.
                m_SelectedLight.SetGroundLevel();

                m_SpotHeightInputField.GetComponent<EmInputField>().SetText(fValue);
                m_SpotHeightShowSlider.value = fValue;
            }
        }

        void SpotAngleSliderValueChanged(float value)
        {
            if (m_SelectedLight == null) return;
            LightSpotAngleChange(value);

        }
        /// <summary>
        /// Sets the pitch and refreshes the light's angle state, then turns the on-screen arrow and
        /// updates the whole-degree text.
        /// </summary>
        void LightSpotAngleChange(float fNewValue)
        {
           SetLightAngle(fNewValue);
           m_SelectedLight.SetHSLightAngle();

           // The arrow's z rotation is 360 minus the pitch, e.g. a 30 degree pitch turns the arrow
           // to 330.
           UpdateArrowRotation(360 - fNewValue);
           m_SpotAngleInputField.text = fNewValue.ToString("f0");
        }

        void UpdateArrowRotation(float value)
        {
            Transform trans = m_HandleHead.transform;
            trans.rotation = Quaternion.Euler(0, 0, value);
        }

        void OnSpotRangeSliderValueChanged(float value)
        {
            if (m_SelectedLight == null) return;
            LightRangeChange(value);
        }

        /// <summary>
        /// Uses the same 0.0001 threshold as LightIntensityChange to avoid rewriting an unchanged
        /// range.
        /// </summary>
        void LightRangeChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetRange();
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
                return;
            SetLightRange(fNewValue);
            m_SpotRangeInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }


        /// <summary>
        /// Valid text is applied by assigning the slider, whose value-changed handler then writes
        /// the light; invalid or out-of-range text restores the light's current intensity.
        /// </summary>
        void OnSpotIntensityInputField(string value)
        {
            if (m_SelectedLight == null) return;
           float oldValue =  m_SelectedLight.GetIntensity();
            float fValue = 0;
            if (!float.TryParse(value.ToString(), out fValue))
            {
                //错误输入 //输入框内的值保持原样
                m_SpotIntensityInputField.GetComponent<InputField>().text = oldValue.ToString("f2");
                return;
            }

            // Bounds come from the slider, which InitPanelData sets to the MIN and MAX light
            // intensity constants.
            if (fValue > m_SpotIntensitySlider.maxValue || fValue < m_SpotIntensitySlider.minValue)
            {
                m_SpotIntensityInputField.GetComponent<InputField>().text = oldValue.ToString("f2");
                return;
            }

            if (CGMath.IsZeroFloat(fValue - oldValue, 0.0001f))
                return;

            m_SpotIntensitySlider.value = fValue;
        }

        /// <summary>
        /// Typed heights are in a unit DefaultProperty.UNIT_RATIO times the slider's. Bounds are
        /// scaled up before the check, and the value is divided down before it reaches the slider.
        /// </summary>
        void OnSpotHeightInputField(string strValue)
        {
            if(m_SelectedLight != null)
            {
                float fValue = 0;
                if (!float.TryParse(strValue, out fValue)
                    || fValue > m_SpotHeightSlider.maxValue * DefaultProperty.UNIT_RATIO
                    || fValue < m_SpotHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
                {
                    // 还原成旧数据
                    m_SpotHeightInputField.GetComponent<EmInputField>().SetText(m_SpotHeightSlider.value);
                    return;
                }

                // Assigning the slider runs OnSpotHeightSliderValueChanged, which moves the light
                // and updates both the field and the mirror slider.
                m_SpotHeightSlider.value = fValue / DefaultProperty.UNIT_RATIO;

                m_SpotHeightShowSlider.value = m_SpotHeightSlider.value;
            }

        }

        /// <summary>
        /// Parses whole degrees within the angle slider's range and applies them through the
        /// slider, which runs LightSpotAngleChange.
        /// </summary>
        void OnSpotAngleInputField(string value)
        {
            if (m_SelectedLight == null) return;

            float fValue = 0;
            if (!float.TryParse(value.ToString(), out fValue))
            {
                // On bad input the text reverts to the light's current x rotation, whole degrees.
                m_SpotAngleInputField.text = m_SelectedLight.GetRotation().eulerAngles.x.ToString("f0");
                return;
            }

            if (fValue > m_SpotAngleSlider.maxValue || fValue < m_SpotAngleSlider.minValue)
            {
                m_SpotAngleInputField.text = m_SelectedLight.GetRotation().eulerAngles.x.ToString("f0");
                return;
            }
            m_SpotAngleSlider.value = fValue;
        }

        /// <summary>
        /// Accepts typed ranges in the UNIT_RATIO-scaled unit. Both bounds are widened by 0.0001 so
        /// a value typed exactly at a limit is not refused because of float rounding.
        /// </summary>
        void OnSpotRangeInputField(string value) 
        {
            if (m_SelectedLight == null) return;
            float oldValue = m_SelectedLight.GetRange();
            float fValue = 0;

            if(!float.TryParse(value.ToString(), out fValue)
                || fValue > m_SpotRangeSlider.maxValue * DefaultProperty.UNIT_RATIO + 0.0001f
                || fValue<  m_SpotRangeSlider.minValue * DefaultProperty.UNIT_RATIO-0.0001f)
            {
                m_SpotRangeInputField.GetComponent<EmInputField>().SetText(oldValue);
                return;
            }

            // Converted to slider units before the no-change test, because GetRange is compared in
            // slider units.
            fValue /= DefaultProperty.UNIT_RATIO;

            if (CGMath.IsZeroFloat(fValue - oldValue, 0.0001f))
                return;

            m_SpotRangeSlider.value = fValue;
        }

        /// <summary>
        /// Sets the pitch to fNewValue, keeps the current yaw and sets roll to 0.
        /// </summary>
        void SetLightAngle(float fNewValue)
        {
            // Each Set* helper detaches this panel around the setter. The light's notification
            // still reaches the group manager and LightsEditView, but it does not run OnNotify
            // here and reassign the slider being dragged.
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetRotation(Quaternion.Euler(fNewValue, m_SelectedLight.GetRotation().eulerAngles.y, 0));
            m_SelectedLight.AddObserver(this);
        }

        void SetLightIntensity(float fNewIntensity)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetIntensity(fNewIntensity);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightRange(float fNewRange)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetRange(fNewRange);
            m_SelectedLight.AddObserver(this);
        }


        void SetLightPosition(Vector3 fNewPos)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetPosition(fNewPos);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightColor(Color col)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetColor(col);
            m_SelectedLight.AddObserver(this);
        }

        /// <summary>
        /// Packs the initial colour as a Windows COLORREF with red in the low byte, green in the
        /// next and blue in bits 16 to 23; e.g. r 255, g 128, b 0 gives 0x000080FF.
        /// </summary>
        void OnPanelColorClick(Color initColor)
        {
            System.IntPtr handle = PcWindowsSetting.ParentHandle;
            uint uiColor = (uint)((Color32)initColor).r | ((uint)((Color32)initColor).g << 8) | ((uint)((Color32)initColor).b << 16);
            uint colorRst = 0;
            if (Win32Wrapper.ColorDialog(handle, uiColor, ref colorRst))
            {
                // Unpacks the chosen colour with the same layout. Alpha is always set to 255, so
                // the dialog cannot make the light translucent.
                byte r = (byte)(colorRst & 0x0000ff);
                byte g = (byte)((colorRst & 0x00ff00) >> 8);
                byte b = (byte)((colorRst & 0xff0000) >> 16);
                byte a = 255;

                Color32 col = new Color32(r, g, b, a);
                if (m_SelectedLight != null)
                {
                    SetLightColor(col);
                }
                ChangePanelColor(col);
            }
            else
            {
                // A cancelled dialog still ends the action ClickColorImg began, leaving no action
                // open.
                OnActionUp(m_SpotColorImg);
            }
        }

        /// <summary>
        /// Updates the swatch and ends the current AMT_Light2D action, which also refreshes undo
        /// and redo.
        /// </summary>
        void ChangePanelColor(Color32 col)
        {
            Image HanderIcon = m_SpotColorImg.GetComponent<Image>();
            HanderIcon.color = col;
            OnActionUp(HanderIcon.gameObject);
        }

        /// <summary>
        /// Fills every widget from the light. It does nothing unless the light is a spot light, and
        /// it expects the listeners to be detached by the caller.
        /// </summary>
        public void InitPanelData()
        {
            if (m_SelectedLight != null)
            {
                if(m_SelectedLight.LightType == LightType.Spot)
                {
                    // Init handle color
                    Image HandleImg = m_SpotColorImg.GetComponent<Image>();
                    HandleImg.color = m_SelectedLight.GetColor();

                    // Init light intensity
                    float fIntensity = m_SelectedLight.GetIntensity();
                    m_SpotIntensitySlider.value = fIntensity;
                    m_SpotIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
                    m_SpotIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
                    m_SpotIntensityInputField.text = fIntensity.ToString("f2");

                    // Init light position
                    var currentFloor = Sington<House>.Instance().GetCurrentFloor();
            
                    // Height slider range runs from 0 to the floor's height minus its start
                    // height; e.g. GetHeight 6 and GetStartHeight 3 give 0 to 3. A light at y 4.5
                    // then sits at 1.5.
                    float fFloorHeight = currentFloor.GetHeight() - currentFloor.GetStartHeight();
                    float fStartHeightWall = 0;
                    float fPos = (m_SelectedLight.GetPosition().y - currentFloor.GetStartHeight());
                    m_SpotHeightInputField.GetComponent<EmInputField>().SetText(fPos);
                    m_SpotHeightSlider.maxValue = fFloorHeight;
                    m_SpotHeightSlider.minValue = fStartHeightWall;
                    m_SpotHeightSlider.value = fPos;

                    m_SpotHeightShowSlider.maxValue = fFloorHeight;
                    m_SpotHeightShowSlider.minValue = fStartHeightWall;
                    m_SpotHeightShowSlider.value = fPos;

                    // Init light angle
                    float angle = m_SelectedLight.GetRotation().eulerAngles.x;
                    // Euler angles read back from the rotation may carry a 180 degree roll;
                    // CalculateAngle turns that into the pitch the slider expects.
                    angle = CalculateAngle(angle);
                    m_SpotAngleSlider.value = angle;
                    m_SpotAngleInputField.text = angle.ToString("f0");

                    UpdateArrowRotation(360 - angle);

                    // Init light range
                    float fRange = m_SelectedLight.GetRange();
                    m_SpotRangeSlider.value = fRange;
                    m_SpotRangeSlider.minValue = DefaultProperty.MIN_LIGHT_RANGE;
                    m_SpotRangeSlider.maxValue = DefaultProperty.MAX_LIGHT_RANGE;
                    m_SpotRangeInputField.GetComponent<EmInputField>().SetText(fRange);

                    // Init ies data
                    InitIESData();
                }
            }
        }

        /// <summary>
        /// 计算UI上的光源角度
        /// </summary>

        private float CalculateAngle(float fAngle)
        {
            // Used only when the read-back roll is within 0.01 of 180. Otherwise the pitch is
            // returned as it is.
            if(!CGMath.IsZeroFloat(m_SelectedLight.GetRotation().eulerAngles.z - 180, 0.01f))
                return fAngle;

            // With a 180 roll, pitch 30 maps to 150. A pitch above 180, such as 350, takes the
            // other branch: 360 - 350 + 180 = 190.
            if((180- fAngle)>=0)
                return 180 - fAngle;
            else
                return 360 - fAngle + 180f;
        }

        /// <summary>
        /// Marks the IES toggle whose name starts the light's profile string, ignoring case; e.g.
        /// profile "a1.ies" selects the button named "A1". Other toggles are switched off.
        /// </summary>
        private void InitIESData()
        {
            if (m_SelectedLight != null
                && m_IESBtns.Length > 0)
            {
                string szIES = m_SelectedLight.GetIES();
                bool isSelected = false;

                for (int i = 0; i < m_IESBtns.Length; i++)
                {
                    GameObject iesItemObj = m_IESBtns[i];

                    if (szIES.StartsWith(iesItemObj.name, System.StringComparison.OrdinalIgnoreCase))
                    {
                        iesItemObj.GetComponent<Toggle>().isOn = true;
                        isSelected = true;
                    }
                    else
                    {
                        iesItemObj.GetComponent<Toggle>().isOn = false;
                    }
                }

                // When no name matches, the first button is turned on so some profile always
                // appears selected.
                if (!isSelected)
                {
                    m_IESBtns[0].GetComponent<Toggle>().isOn = true;
                }
            }
        }

        /// <summary>
        /// When the light belongs to an associated group, the action covers every light in that
        /// group so one undo restores them all. Otherwise it covers just this light.
        /// </summary>
        void OnAttributeSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string groupName = "";

                //群组处理
                if (Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out groupName))
                {
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<MinoLix.Actions.LightAttributeSetAction>(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName]);
                    return;
                }
                else  //单一属性调整
                {
                    List<MinoLix.Game.EmLight> selectedLight = new List<MinoLix.Game.EmLight>();
                    selectedLight.Add(m_SelectedLight);

                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<MinoLix.Actions.LightAttributeSetAction>(selectedLight);
                }
            }
        }
        /// <summary>
        /// Begins a move action for the height sliders. A grouped light moves its whole group, with
        /// members copied into an Object3D list. Otherwise the current scene selection is used, and
        /// an empty selection begins nothing.
        /// </summary>
        void OnMoveSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                List<Object3D> selecteds = Sington<MinoLix.Game.SelectionManager>.Instance().Selected;

                string groupName = "";
                //群组处理
                if(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight , out groupName))
                {
                    List<Object3D> group = new List<Object3D>();
                    for(int i = 0; i< Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName].Count; ++i)
                    {
                          group.Add(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName][i]);
                    }
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(group);
                    return;
                }
                //(旧) 单一群组处理
                else if (selecteds != null && selecteds.Count > 0)
                {
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(selecteds);
                }
            }
        }

        /// <summary>
        /// Begins a rotate action for the angle slider. Grouped lights rotate as a group. Otherwise
        /// the selected light alone is rotated, and only when the scene selection is not empty.
        /// </summary>
        void OnActionDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                //群组处理
                string groupName = "";
                if(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out groupName))
                {
                    List<Object3D> group = new List<Object3D>();
                    for (int i = 0; i < Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName].Count; ++i)
                    {
                        group.Add(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[groupName][i]);
                    }
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<Obj3DRotateAction>(group);
                }
                else //(旧) 单一属性调整
                {
                    List<Object3D> selecteds = Sington<MinoLix.Game.SelectionManager>.Instance().Selected;

                    if (selecteds != null && selecteds.Count > 0)
                    {
                        MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_Light2D).Begin<Obj3DRotateAction>(m_SelectedLight);
                    }
                }
            }
        }

        /// <summary>
        /// Ends whichever AMT_Light2D action is open and passes LightsEditView.UpdateRedoUndo as
        /// the callback that refreshes the undo and redo buttons.
        /// </summary>
        void OnActionUp(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        /// <summary>
        /// Toggles the V-Ray settings web view for the selected light; the button shows its
        /// disabled sprite while the view is open.
        /// </summary>
        void OnClickVaryParameterBtn(GameObject obj)
        {
            bool isVisible = Sington<UIController>.Instance().GetView<MinoLix.WebPage.VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!isVisible);
            Sington<UIHelper>.Instance().ShowVrayLightSettingWebView(!isVisible , m_SelectedLight);
        }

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

        /// <summary>
        /// Ignores events from any light other than the selected one. Event types are tried in
        /// order (intensity, colour, range, rotation, move) and only the first match is handled;
        /// other events change nothing.
        /// </summary>
        public void UpdateUIData(MinoLix.Game.EmLight light, ObservedEvent e)
        {
            if (m_SelectedLight == light)
            {
                LightIntensity lightIntensityEvent = e as LightIntensity;
                if (lightIntensityEvent != null)
                {
                    m_SpotIntensitySlider.value = light.GetIntensity();
                    // Unlike the edit paths, which use two decimals, this refresh writes the
                    // intensity with one decimal.
                    m_SpotIntensityInputField.text = m_SelectedLight.GetIntensity().ToString("f1");
                }
                else
                {
                    LightColor lightColorEvent = e as LightColor;
                    if (lightColorEvent != null)
                    {
                        m_SpotColorImg.GetComponent<Image>().color = light.GetColor();
                    }
                    else
                    {
                        LightRange lightRangeEvent = e as LightRange;
                        if (lightRangeEvent != null)
                        {
                            m_SpotRangeSlider.value = light.GetRange();
                            m_SpotRangeInputField.GetComponent<EmInputField>().SetText(light.GetRange());
                        }
                        else
                        {
                            Obj3DRotated rotateEvent = e as Obj3DRotated;
                            if (rotateEvent != null)
                            {
                                float angle = CalculateAngle(light.GetRotation().eulerAngles.x);
                                // The slider's handler is detached while it takes the angle, as
                                // in InitPanelData: SetLightAngle keeps the read-back yaw, which
                                // would turn a beam with z at 180 round.
                                UIEventListener.AddSliderOnValueChanged(m_SpotAngleSlider.gameObject, null);
                                m_SpotAngleSlider.value = angle;
                                UIEventListener.AddSliderOnValueChanged(m_SpotAngleSlider.gameObject, SpotAngleSliderValueChanged);
                                m_SpotAngleInputField.text = angle.ToString("f0");

                                UpdateArrowRotation(360 - angle);
                            }
                            else
                            {
                                Obj3DMoved moveEvent = e as Obj3DMoved;
                                if (moveEvent != null)
                                {
                                    var currentFloor = Sington<House>.Instance().GetCurrentFloor();
                                    // Converted back to height above the floor's start, the
                                    // inverse of OnSpotHeightSliderValueChanged.
                                    m_SpotHeightSlider.value =
                                    (light.GetPosition().y - Sington<House>.Instance().GetCurrentFloor().GetStartHeight());
                                    m_SpotHeightShowSlider.value = m_SpotHeightSlider.value;

                                    m_SpotHeightInputField.GetComponent<EmInputField>().SetText(m_SelectedLight.GetPosition().y - currentFloor.GetStartHeight());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shrink hides the arrow handle and Unwind shows it; any other state keeps the current
        /// setting.
        /// </summary>
        public void IsDrawLightHandel(SidePanelScaleState state)
        {
            switch (state)
            {
                case MinoLix.SidePanel.SidePanelScaleState.Shrink:
                    m_bIsDrawHandel = false;
                    break;
                case MinoLix.SidePanel.SidePanelScaleState.Unwind:
                    m_bIsDrawHandel = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws the beam arrow each UI frame at the handle head, passing the light's pitch
        /// truncated to whole degrees.
        /// </summary>
        public override void OnRenderUI()
        {
            base.OnRenderUI();

            if (!m_bIsDrawHandel) return;
            if (m_LightTypePanel.activeSelf) return;

            Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().DrawArrow(m_HandleHead.transform.position,
                (int)m_SelectedLight.GetRotation().eulerAngles.x, GetHandleCorners());
        }

        /// <summary>
        /// While a handle drag is active, each mouse move updates the drag from the handle's
        /// corners and the event is consumed.
        /// </summary>
        override public bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().IsUIHandleOperation)
            {
                Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().UpdateUIHandleRotation(pos, GetHandleCorners(), m_HandleHead);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Clicks inside the panel are always consumed. A click that also lands on the arrow handle
        /// starts a drag that rotates the selected light.
        /// </summary>
        override public bool OnLButtonDown(Vector3 pos)
        {
            // Hit-tests the side panel item's rect when one exists, otherwise the view's own
            // transform.
            RectTransform rt = (SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform);

            if (ViewPresenter.ScreenPointTest(rt, pos))
            {
                if (Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().IsHoverUIHandle(pos, m_HandleHead.transform.position, GetHandleCorners()))
                {
                    Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().BeginUIHandleOperation(pos, m_HandleHead.transform.position, GetHandleCorners(), m_SelectedLight);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Releasing the button ends an active handle drag before anything else, even when the
        /// cursor has left the panel.
        /// </summary>
        override public bool OnLButtonUp(Vector3 pos)
        {
            if (Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().IsUIHandleOperation)
            {
                Sington<MinoLix.Game.HSLights2D.Lights2DOperation>.Instance().EndUIHandleOperatoin();
                return true;
            }

            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Right-button events inside the panel are consumed so they do not reach the scene behind
        /// it.
        /// </summary>
        override public bool OnRButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }

        override public bool OnRButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// World position of the mirror height slider's handle.
        /// </summary>
        Vector3 GetHeightHandlePos()
        {
            return m_SpotHeightShowSlider.handleRect.transform.position;
        }
    }
}
