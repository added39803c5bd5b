/*
 * Edits one area light selected in the 2D light editor: its color, intensity, height above the
 * floor, tilt angle, length and width. SelectLight registers the panel, the current floor's
 * associated-light manager and LightsEditView as observers of the light, then fills the widgets
 * with their value handlers detached. Sliders write to the light through the Set helpers, and
 * input fields check and rescale typed text and then move their slider. Pressing a slider begins
 * an undoable Light2D action and releasing it ends the action. OnNotify pulls changes made
 * elsewhere back into the widgets, and the mouse overrides turn drags on the handle head into
 * rotation through Lights2DOperation.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.SidePanel;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.WebPage;
using MinoLix.Game.HSLights2D;
using MinoLix.Actions;
using System.Collections.Generic;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Presenter for a side panel that is also an observer of the selected EmLight, so OnNotify
    /// receives that light's change and delete events.
    /// </summary>
    class AreaLightPanelView : SidePanelViewPresenter, IObserver
    {
        [SerializeField]
        private GameObject m_AreaColorImg;
        [SerializeField]
        private Slider m_AreaIntensitySlider;
        [SerializeField]
        private InputField m_AreaIntensityInputField;
        [SerializeField]
        private Slider m_AreaHeightSlider;
        /// <summary>
        /// Second height slider that mirrors m_AreaHeightSlider; each one's handler copies its
        /// value into the other.
        /// </summary>
        [SerializeField]
        private Slider m_AreaHeightShowSlider;
        [SerializeField]
        private Slider m_AreaAngleSlider;
        [SerializeField]
        private Slider m_AreaLengthSlider;
        [SerializeField]
        private Slider m_AreaWidthSlider;
        [SerializeField]
        private InputField m_AreaHeightInputField;
        [SerializeField]
        private InputField m_AreaAngleInputField;
        [SerializeField]
        private InputField m_AreaLengthInputField;
        [SerializeField]
        private InputField m_AreaWidthInputField;
        [SerializeField]
        private GameObject m_CloseBtn;
        [SerializeField]
        private GameObject m_ColorCopyBtn;
        [SerializeField]
        private GameObject m_ColorPasteBtn;
        /// <summary>
        /// Arrow graphic rotated to show the tilt angle; its world corners drive arrow drawing,
        /// hover tests and handle dragging.
        /// </summary>
        [SerializeField]
        private GameObject m_HandleHead;
        [SerializeField]
        private GameObject m_VrayParameterBtn;

        /// <summary>
        /// Light being edited; null means none, and most handlers then return without doing
        /// anything.
        /// </summary>
        private EmLight m_SelectedLight;
        /// <summary>
        /// Normal sprite of the V-Ray button, captured in PostInit so ChangeBtnSprite can put it
        /// back after showing the disabled sprite.
        /// </summary>
        private Sprite m_CommonSprite;
        /// <summary>
        /// Set by IsDrawLightHandel; OnRenderUI draws the handle arrow only while this is true.
        /// </summary>
        private bool m_bIsDrawHandel = true;

        /// <summary>
        /// Wires pointer events once: a slider press begins an action (attribute set, move or
        /// rotate by slider) and every release goes to OnActionUp, so one drag becomes one undo
        /// step.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            // Read before any ChangeBtnSprite call so the sprite saved here is the button's
            // original image.
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIEventListener.Get(m_AreaColorImg).onClick = ClickColorImg;
            UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;
            UIEventListener.Get(m_AreaIntensitySlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_AreaIntensitySlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_AreaHeightSlider.gameObject).onDown = OnMoveDown;
            UIEventListener.Get(m_AreaHeightSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_AreaHeightShowSlider.gameObject).onDown = OnMoveDown;
            UIEventListener.Get(m_AreaHeightShowSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_AreaAngleSlider.gameObject).onDown = OnRotateActionDown;
            UIEventListener.Get(m_AreaAngleSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_AreaLengthSlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_AreaLengthSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_AreaWidthSlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_AreaWidthSlider.gameObject).onUp = OnActionUp;
            UIEventListener.Get(m_HandleHead).onClick = ClickHandle;
            UIEventListener.Get(m_VrayParameterBtn).onClick = ClickVrayParameterBtn;
        }

        /// <summary>
        /// Attaches the value-changed and end-edit handlers that write slider and text input back
        /// into the light.
        /// </summary>
        private void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_AreaIntensitySlider.gameObject, OnAreaIntensitySliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaHeightSlider.gameObject, OnAreaHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaHeightShowSlider.gameObject, OnAreaShowHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaAngleSlider.gameObject, AreaAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaLengthSlider.gameObject, OnAreaLenghSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AreaWidthSlider.gameObject, OnAreaWidthSliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_AreaIntensityInputField.gameObject, OnAreaIntensityInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaHeightInputField.gameObject, OnAreaHeightInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaAngleInputField.gameObject, OnAreaAngleInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaLengthInputField.gameObject, OnAreaLenghInputField);
            UIEventListener.AddInputOnEndEdit(m_AreaWidthInputField.gameObject, OnAreaWidthInputField);
        }

        /// <summary>
        /// Passes null to the same registration calls; SelectLight and OnNotify run it before
        /// setting widget values, so that programmatic writes do not fire the handlers and push
        /// values back into the light.
        /// </summary>
        private void ClearListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_AreaIntensitySlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaAngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaLengthSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AreaWidthSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaIntensityInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaHeightInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaAngleInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaLengthInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_AreaWidthInputField.gameObject, null);
        }

        public void SelectLight(EmLight light)
        {
            // Detaches all three observers from the light selected before, so it stops updating
            // this panel once another light is chosen.
            RemoveObserver();

            m_SelectedLight = light;
            if (m_SelectedLight != null)
            {
                m_SelectedLight.AddObserver(this);
                // The associated-light manager and LightsEditView observe the same light;
                // RemoveObserver must remove these same three objects.
                m_SelectedLight.AddObserver(Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.AddObserver(Sington<UIController>.Instance().GetView<LightsEditView>());
                // Clear, fill, re-add: InitPanelData only sets widget values, and the handlers
                // come back afterwards. A null light skips all of this and leaves the widgets
                // showing the last light.
                ClearListenerEvent();
                InitPanelData();
                AddListenerEvent();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Picks the widget layout for the floor's current lighting mode each time the panel
            // opens.
            SetPanelParameter(Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType);
        }

        protected override void OnHide()
        {
            base.OnHide();
            RemoveObserver();
        }

        void SetPanelParameter(LightAppliedType type)
        {
            // Switches on the floor's current type read again here, not on the type argument. Any
            // type not listed leaves the widgets as they are.
            switch (Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        m_VrayParameterBtn.SetActive(false);
                        // The intensity row (the slider's parent object) shows only in
                        // render-server mode; in 3ds Max V-Ray mode intensity is set through the
                        // V-Ray web view.
                        m_AreaIntensitySlider.transform.parent.gameObject.SetActive(true);
                        break;
                    }
                case LightAppliedType.Applied3dMaxVary:
                    {
                        m_VrayParameterBtn.SetActive(true);
                        m_AreaIntensitySlider.transform.parent.gameObject.SetActive(false);
                        // Keeps the button's look in line with whether the V-Ray settings view is
                        // already open.
                        bool visible = Sington<UIController>.Instance().GetView<VrayLightSettingWebView>().IsVisible();
                        ChangeBtnSprite(visible);
                        break;
                    }
            }
        }

        /// <summary>
        /// Unity fills the four world-space corners of the handle's rect: bottom-left, top-left,
        /// top-right, bottom-right.
        /// </summary>
        private Vector3[] GetHandleCorners()
        {
            var handle_corners = m_HandleHead.GetComponent<RectTransform>();
            var corners = new Vector3[4];
            handle_corners.GetWorldCorners(corners);
            return corners;
        }
        private void ClickHandle(GameObject obj)
        {

        }
        /// <summary>
        /// Toggles the V-Ray settings web view for the selected light and flips the button sprite
        /// to match the new state.
        /// </summary>
        private void ClickVrayParameterBtn(GameObject obj)
        {
            bool bActive = Sington<UIController>.Instance().GetView<VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!bActive);
            Sington<UIHelper>.Instance().ShowVrayLightSettingWebView(!bActive, m_SelectedLight);
        }

        public void ChangeBtnSprite(bool bShow)
        {
            // While the view is shown, the button displays its disabled sprite from the Button's
            // spriteState; otherwise it shows the sprite saved in PostInit.
            if (bShow)
            {
                m_VrayParameterBtn.GetComponent<Image>().sprite = m_VrayParameterBtn.GetComponent<Button>().spriteState.disabledSprite;
                return;
            }
            m_VrayParameterBtn.GetComponent<Image>().sprite = m_CommonSprite;
        }

        /// <summary>
        /// Mirror of the registration in SelectLight; it does nothing when no light is selected.
        /// </summary>
        private void RemoveObserver()
        {
            if (m_SelectedLight != null)
            {
                m_SelectedLight.RemoveObserver(this);
                m_SelectedLight.RemoveObserver(Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.RemoveObserver(Sington<UIController>.Instance().GetView<LightsEditView>());
            }
        }

        public void OnNotify(System.Object sender, ObservedEvent e)
        {
            // Only notifications sent by an EmLight are handled; other senders are ignored.
            EmLight light = sender as EmLight;
            if (light != null)
            {
                if (e is ObjDeleteEvent)
                {
                    // A deleted light is first taken out of its associated-light group, so later
                    // group actions no longer include it.
                    Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.RemoveAssociatedLights(light);
                }
                // Handlers are detached while UpdateUIData writes values, so the refresh does not
                // echo back into the light as a new edit.
                ClearListenerEvent();
                UpdateUIData(light, e);
                AddListenerEvent();
            }
        }

        private void OnClickCopyColorBtn(GameObject obj)
        {
            // Copies the swatch color shown in the panel, which InitPanelData and UpdateUIData
            // keep equal to the light's color.
            Color copyColor = m_AreaColorImg.GetComponent<Image>().color;
            Sington<LightsEditOperation>.Instance().CopyColor(copyColor);
        }

        private void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 colorValue;
            // Paste does nothing when the clipboard operation reports no stored color or no light
            // is selected.
            if (Sington<LightsEditOperation>.Instance().PasteColor(out colorValue) && m_SelectedLight != null)
            {
                SetLightColor(colorValue);
                ChangePanelColor(colorValue);
            }
        }

        private void ClickCloseBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAreaLightEditPanelView(false, null);
        }

        private void ClickColorImg(GameObject obj)
        {
            // Begins an attribute action before the color dialog opens, so a chosen color is
            // recorded as one undo step; OnPanelColorClick ends it on both OK and cancel.
            OnAttributeSliderDown(obj);
            Image img = obj.GetComponent<Image>();
            OnPanelColorClick(img.color);
        }

        private void OnAreaIntensitySliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightIntensityChange(value);
        }

        /// <summary>
        /// Skips changes smaller than 0.0001 from the light's current value; otherwise it sets the
        /// light and shows two decimals, e.g. 1.5 becomes "1.50".
        /// </summary>
        private void LightIntensityChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetIntensity();
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
            {
                return;
            }
            SetLightIntensity(fNewValue);
            m_AreaIntensityInputField.text = fNewValue.ToString("f2");
        }

        private void OnAreaShowHeightSliderValueChanged(float fValue)
        {
            // Forwards to the main height slider, whose handler moves the light.
            m_AreaHeightSlider.value = fValue;
        }

        /// <summary>
        /// The slider holds height above the floor's start height. World y is value plus start
        /// height: start 3.0 and value 1.2 give y = 4.2. Only y changes; x and z stay.
        /// </summary>
        private void OnAreaHeightSliderValueChanged(float fValue)
        {
            if (m_SelectedLight != null)
            {
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                Vector3 vecPos = m_SelectedLight.GetPosition();
                vecPos.y = fValue + floor.GetStartHeight();
                SetLightPosition(vecPos);

                // Re-evaluated after the move, once the new position is set on the light.
                m_SelectedLight.SetGroundLevel();

                m_AreaHeightInputField.GetComponent<EmInputField>().SetText(fValue);
                // The two height sliders set each other. Unity's Slider raises no event when the
                // value is unchanged, so the exchange stops after one round.
                m_AreaHeightShowSlider.value = fValue;
            }
        }

        private void AreaAngleSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            // Called before the new angle is applied, with no check for an unchanged value, unlike
            // the intensity, length and width paths.
            m_SelectedLight.SetHSLightAngle();
            LightAreaAngleChange(value);
        }

        private void LightAreaAngleChange(float fNewValue)
        {
            SetLightAngle(fNewValue);
            // The arrow turns the opposite way to the angle: 30 degrees gives a z rotation of 330,
            // which draws the arrow 30 degrees clockwise on screen.
            UpdateArrowRotation(360 - fNewValue);
            m_AreaAngleInputField.text = fNewValue.ToString("f0");
        }

        private void UpdateArrowRotation(float value)
        {
            // Only the z axis turns, since the handle is a flat UI element.
            m_HandleHead.transform.rotation = Quaternion.Euler(0, 0, value);
        }

        private void OnAreaLenghSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightLenghChange(value);
        }

        /// <summary>
        /// The length slider is backed by the light's GetHeight/SetHeight pair, not by its
        /// position. Changes under 0.0001 are ignored.
        /// </summary>
        private void LightLenghChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetHeight();
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
            {
                return;
            }
            SetLightLength(fNewValue);
            m_AreaLengthInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }

        private void OnAreaWidthSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightWidthChange(value);
        }

        /// <summary>
        /// Same pattern as length: skip changes under 0.0001, set the light, then show the value in
        /// the input field.
        /// </summary>
        private void LightWidthChange(float fNewValue)
        {
            float fOldValue = m_SelectedLight.GetWidth();
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
            {
                return;
            }
            SetLightWidth(fNewValue);
            m_AreaWidthInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }

        /// <summary>
        /// Typed intensity is checked against the slider's own range, with no unit ratio.
        /// Unparsable or out-of-range text is replaced by the light's current value.
        /// </summary>
        private void OnAreaIntensityInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float fOldValue = m_SelectedLight.GetIntensity();
            float fNewValue = 0;
            if (!float.TryParse(value.ToString(), out fNewValue) ||
                fNewValue > m_AreaIntensitySlider.maxValue ||
                fNewValue < m_AreaIntensitySlider.minValue)
            {
                m_AreaIntensityInputField.GetComponent<InputField>().text = fOldValue.ToString("f2");
                return;
            }
            // A valid value only moves the slider. Its handler then sets the light and rewrites
            // the text, so every change takes one path.
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
            {
                return;
            }
            m_AreaIntensitySlider.value = fNewValue;
        }

        /// <summary>
        /// Typed height is in slider units times DefaultProperty.UNIT_RATIO. The range check scales
        /// the slider's limits by that ratio, and a bad entry restores the slider's current value.
        /// </summary>
        private void OnAreaHeightInputField(string strValue)
        {
            if (m_SelectedLight != null)
            {
                float fNewValue = 0;
                if (!float.TryParse(strValue, out fNewValue) ||
                    fNewValue > m_AreaHeightSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                    fNewValue < m_AreaHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
                {
                    m_AreaHeightInputField.GetComponent<EmInputField>().SetText(m_AreaHeightSlider.value);
                    return;
                }
                // Dividing by the ratio converts the typed height back to slider units. The mirror
                // slider is set as well.
                m_AreaHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
                m_AreaHeightShowSlider.value = m_AreaHeightSlider.value;
            }
        }

        /// <summary>
        /// Typed angles must lie within the angle slider's range. Bad text is replaced by the
        /// light's raw x rotation, without the CalculateAngle adjustment.
        /// </summary>
        private void OnAreaAngleInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float fNewValue = 0;
            if (!float.TryParse(value.ToString(), out fNewValue) ||
                fNewValue > m_AreaAngleSlider.maxValue ||
                fNewValue < m_AreaAngleSlider.minValue)
            {
                m_AreaAngleInputField.text = m_SelectedLight.GetRotation().eulerAngles.x.ToString("f0");
                return;
            }
            m_AreaAngleSlider.value = fNewValue;
        }

        /// <summary>
        /// Same scheme as height: validate in display units, divide by UNIT_RATIO, then compare
        /// with the light's value within 0.0001 before moving the slider.
        /// </summary>
        private void OnAreaLenghInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float fOldValue = m_SelectedLight.GetHeight();
            float fNewValue = 0;
            if (!float.TryParse(value.ToString(), out fNewValue) ||
                fNewValue > m_AreaLengthSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_AreaLengthSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_AreaLengthInputField.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            fNewValue /= DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
            {
                return;
            }
            m_AreaLengthSlider.value = fNewValue;
        }

        /// <summary>
        /// Same scheme as length, applied to the light's width.
        /// </summary>
        private void OnAreaWidthInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float fOldValue = m_SelectedLight.GetWidth();
            float fNewValue = 0;
            if (!float.TryParse(value.ToString(), out fNewValue) ||
                fNewValue > m_AreaWidthSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_AreaWidthSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_AreaWidthInputField.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            fNewValue /= DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(fNewValue - fOldValue, 0.0001f))
            {
                return;
            }
            m_AreaWidthSlider.value = fNewValue;
        }

        /// <summary>
        /// Each Set helper detaches the panel while it changes the light and reattaches it
        /// afterwards, so the change notification does not come back into OnNotify and rewrite the
        /// widget being dragged.
        /// </summary>
        void SetLightAngle(float fNewValue)
        {
            m_SelectedLight.RemoveObserver(this);
            // The slider angle becomes the x (pitch) rotation. The current y is kept and z is
            // forced to 0.
            m_SelectedLight.SetRotation(Quaternion.Euler(fNewValue, m_SelectedLight.GetRotation().eulerAngles.y, 0));
            m_SelectedLight.AddObserver(this);
        }

        void SetLightIntensity(float fNewIntensity)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetIntensity(fNewIntensity);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightLength(float fNewHeight)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetHeight(fNewHeight);
            m_SelectedLight.AddObserver(this);
        }

        void SetLightWidth(float fNewWidth)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetWidth(fNewWidth);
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
        /// Opens the native Win32 color picker, parented to the application window, with the
        /// swatch's current color preselected.
        /// </summary>
        void OnPanelColorClick(Color initColor)
        {
            System.IntPtr handle = PcWindowsSetting.ParentHandle;
            Color32 color32 = initColor;
            // Packs the color as a Windows COLORREF, 0x00BBGGRR. For example, r=255, g=128, b=0
            // gives 0x000080FF.
            uint nInitColor = (uint)((color32.r & 0xFF) | ((color32.g << 8) & 0xFF00) | ((color32.b << 16) & 0xFF0000));
            uint nColor = 0;
            bool bOk = Win32Wrapper.ColorDialog(handle, nInitColor, ref nColor);
            if (bOk)
            {
                // Unpacks red, green and blue from the low three bytes and sets alpha to fully
                // opaque.
                Color32 colorValue = new Color32((byte)((nColor & 0xFF)), (byte)((nColor & 0xFF00) >> 8), (byte)((nColor & 0xFF0000) >> 16), 255);
                if (m_SelectedLight != null)
                {
                    SetLightColor(colorValue);
                }

                // The swatch is updated even with no light selected; ChangePanelColor also ends
                // the action begun in ClickColorImg.
                ChangePanelColor(colorValue);
            }
            else
            {
                // A cancelled dialog still ends that action.
                OnActionUp(m_AreaColorImg);
            }
        }

        /// <summary>
        /// Updates the swatch, then ends the current Light2D action, so a color change closes its
        /// undo step.
        /// </summary>
        private void ChangePanelColor(Color32 col)
        {
            Image img = m_AreaColorImg.GetComponent<Image>();
            img.color = col;
            OnActionUp(img.gameObject);
        }

        /// <summary>
        /// Fills every widget from the selected light. Only lights of type Area are loaded; any
        /// other type leaves the widgets unchanged.
        /// </summary>
        public void InitPanelData()
        {
            if (m_SelectedLight != null && m_SelectedLight.LightType == LightType.Area)
            {
                m_AreaColorImg.GetComponent<Image>().color = m_SelectedLight.GetColor();

                float fIntensity = m_SelectedLight.GetIntensity();
                m_AreaIntensitySlider.value = fIntensity;
                m_AreaIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
                m_AreaIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
                m_AreaIntensityInputField.text = fIntensity.ToString("f2");

                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                // The height range runs from 0 to the floor's height minus its start height. For
                // example, height 5.8 and start 3.0 give a range of 0 to 2.8, with the current
                // value measured from the floor start.
                float fTopHeight = floor.GetHeight() - floor.GetStartHeight();
                float fBottomHeight = 0;
                float fHeight = m_SelectedLight.GetPosition().y - floor.GetStartHeight();
                m_AreaHeightInputField.GetComponent<EmInputField>().SetText(fHeight);
                m_AreaHeightSlider.maxValue = fTopHeight;
                m_AreaHeightSlider.minValue = fBottomHeight;
                m_AreaHeightSlider.value = fHeight;
                m_AreaHeightShowSlider.maxValue = fTopHeight;
                m_AreaHeightShowSlider.minValue = fBottomHeight;
                m_AreaHeightShowSlider.value = fHeight;

                float fAngle = m_SelectedLight.GetRotation().eulerAngles.x;
                // The angle shown goes through CalculateAngle, so a light with z near 180 is
                // displayed in the same convention as UpdateUIData uses.
                fAngle = CalculateAngle(fAngle);
                m_AreaAngleSlider.value = fAngle;
                m_AreaAngleInputField.text = fAngle.ToString("f0");
                // The arrow is aligned with the angle just shown, using the same 360 minus value
                // mapping as a slider change.
                UpdateArrowRotation(360 - m_AreaAngleSlider.value);

                float fLength = m_SelectedLight.GetHeight();
                m_AreaLengthSlider.value = fLength;
                m_AreaLengthSlider.minValue = DefaultProperty.MIN_LIGHT_HEIGHT;
                m_AreaLengthSlider.maxValue = DefaultProperty.MAX_LIGHT_HEIGHT;
                m_AreaLengthInputField.GetComponent<EmInputField>().SetText(fLength);

                float fWidth = m_SelectedLight.GetWidth();
                m_AreaWidthSlider.value = fWidth;
                m_AreaWidthSlider.minValue = DefaultProperty.MIN_LIGHT_WIDTH;
                m_AreaWidthSlider.maxValue = DefaultProperty.MAX_LIGHT_WIDTH;
                m_AreaWidthInputField.GetComponent<EmInputField>().SetText(fWidth);
            }
        }

        private float CalculateAngle(float fAngle)
        {
            if (CGMath.IsZeroFloat((m_SelectedLight.GetRotation().eulerAngles.z - 180.0f), 0.01f))  // 当灯在墙体内侧时，角度值需要根据实际情况进行调整的换算
            {
                // When z is within 0.01 of 180: x = 30 maps to 150, and x = 350 maps to 360 - 350
                // + 180 = 190.
                return (fAngle <= 180) ? 180 - fAngle : 360 - fAngle + 180;
            }
            else
            {
                return fAngle;
            }
        }

        /// <summary>
        /// Begins an attribute-set action. If the light belongs to an associated group, the action
        /// covers the whole group so the group is undone together; otherwise it covers a one-item
        /// list.
        /// </summary>
        private void OnAttributeSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string strLightGroupID;
                if (Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strLightGroupID))
                {
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(Sington<House>.Instance().
                        GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strLightGroupID]);
                }
                else
                {
                    List<EmLight> objLightList = new List<EmLight>();
                    objLightList.Add(m_SelectedLight);
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(objLightList);
                }
            }
        }

        private void OnMoveDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                // Without a group, the move action covers the current selection, not just
                // m_SelectedLight. An empty or null selection begins nothing.
                List<Object3D> selectedObj = Sington<SelectionManager>.Instance().Selected;

                string strLightGroupID;
                if (Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strLightGroupID))
                {
                    List<Object3D> light2DList = new List<Object3D>();
                    // The group's lights are copied into a List<Object3D>, the list type the move
                    // action takes here.
                    for(int i = 0;i < Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strLightGroupID].Count; ++i)
                    {
                        light2DList.Add(Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strLightGroupID][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(light2DList);
                }
                else if (selectedObj != null && selectedObj.Count > 0)
                {
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(selectedObj);
                }
            }
        }

        private void OnRotateActionDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string strLightGroupID;
                if (Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strLightGroupID))
                {
                    // As in OnMoveDown, the whole associated group is rotated as one action.
                    List<Object3D> light2DList = new List<Object3D>();
                    for (int i = 0; i < Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strLightGroupID].Count; ++i)
                    {
                        light2DList.Add(Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strLightGroupID][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DRotateAction>(light2DList);
                }
                else
                {
                    List<Object3D> selectedObj = Sington<SelectionManager>.Instance().Selected;       // 灯旋转
                    if (selectedObj != null && selectedObj.Count > 0)
                    {
                        // A non-empty selection is only a gate here; the rotate action is begun on
                        // the selected light alone.
                        ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DRotateAction>(m_SelectedLight);
                    }
                }
            }
        }

        private void OnActionUp(GameObject obj)
        {
            // Ends whatever Light2D action is open and hands LightsEditView.UpdateRedoUndo to End
            // as its callback.
            ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        /// <summary>
        /// Public refresh: it acts only when the event comes from the selected light, and updates
        /// just the widgets that match the event type, then returns.
        /// </summary>
        public void UpdateUIData(EmLight light, ObservedEvent e)
        {
            if (m_SelectedLight == light)
            {
                if (e is LightIntensity)
                {
                    m_AreaIntensitySlider.value = light.GetIntensity();
                    // The text shows the intensity with one decimal here, while InitPanelData and
                    // the intensity handlers use two.
                    m_AreaIntensityInputField.text = m_SelectedLight.GetIntensity().ToString("f1");
                    return;
                }

                if (e is LightColor)
                {
                    m_AreaColorImg.GetComponent<Image>().color = light.GetColor();
                    return;
                }

                if (e is LightWidth)
                {
                    m_AreaWidthSlider.value = light.GetWidth();
                    m_AreaWidthInputField.GetComponent<EmInputField>().SetText(light.GetWidth());
                    return;
                }

                if (e is LightLength)
                {
                    m_AreaLengthSlider.value = light.GetHeight();
                    m_AreaLengthInputField.GetComponent<EmInputField>().SetText(light.GetHeight());
                    return;
                }

                if (e is Obj3DRotated)
                {
                    // The same CalculateAngle conversion as InitPanelData, so the slider and the
                    // arrow stay in one convention.
                    float fAngle = CalculateAngle(light.GetRotation().eulerAngles.x);
                    // The slider's handler is detached while it takes the angle, as in
                    // InitPanelData: SetLightAngle keeps the read-back yaw, which would turn a light
                    // with z at 180 round.
                    UIEventListener.AddSliderOnValueChanged(m_AreaAngleSlider.gameObject, null);
                    m_AreaAngleSlider.value = fAngle;
                    UIEventListener.AddSliderOnValueChanged(m_AreaAngleSlider.gameObject, AreaAngleSliderValueChanged);
                    m_AreaAngleInputField.text = fAngle.ToString("f0");
                    UpdateArrowRotation(360 - fAngle);
                    return;
                }

                if (e is Obj3DMoved)
                {
                    Floor floor = Sington<House>.Instance().GetCurrentFloor();
                    // Height is measured from the floor's start height and copied into the mirror
                    // slider.
                    m_AreaHeightSlider.value = light.GetPosition().y - Sington<House>.Instance().GetCurrentFloor().GetStartHeight();
                    m_AreaHeightShowSlider.value = m_AreaHeightSlider.value;
                    m_AreaHeightInputField.GetComponent<EmInputField>().SetText(m_SelectedLight.GetPosition().y - floor.GetStartHeight());
                    return;
                }
            }
        }
        /// <summary>
        /// A shrunk side panel hides the handle arrow and an unwound one shows it again. Other
        /// states leave the flag as it is.
        /// </summary>
        public void IsDrawLightHandel(SidePanelScaleState state)
        {
            switch (state)
            {
                case SidePanelScaleState.Shrink:
                    m_bIsDrawHandel = false;
                    break;
                case SidePanelScaleState.Unwind:
                    m_bIsDrawHandel = true;
                    break;
            }
        }
        /// <summary>
        /// The arrow is redrawn on each render call while the flag is set.
        /// </summary>
        public override void OnRenderUI()
        {
            base.OnRenderUI();
            if(m_bIsDrawHandel == true)
            {
                // m_SelectedLight is read without a null check, so a light must be selected
                // whenever this runs with the flag on. Its x angle is truncated to int, e.g. 44.9
                // becomes 44.
                Sington<Lights2DOperation>.Instance().DrawArrow(m_HandleHead.transform.position
                    , (int)m_SelectedLight.GetRotation().eulerAngles.x, GetHandleCorners());
            }
            
        }
        /// <summary>
        /// While a handle drag is active, each move rotates the light through Lights2DOperation and
        /// the event is consumed. Otherwise it is left for other views.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
         
            if (Sington<Lights2DOperation>.Instance().IsUIHandleOperation == true)
            {
                Sington<Lights2DOperation>.Instance().UpdateUIHandleRotation(pos, GetHandleCorners(), m_HandleHead);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hit-tests the side panel item's rect when there is one, else the panel's own transform.
        /// Every click inside is consumed, but a handle drag starts only when the pointer is over
        /// the handle.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(SidePanelItem!=null?SidePanelItem.GetComponent<RectTransform>(): m_objTransform, pos))
            {
                if (Sington<Lights2DOperation>.Instance().IsHoverUIHandle(pos, m_HandleHead.transform.position, GetHandleCorners()))
                {
                    Sington<Lights2DOperation>.Instance().BeginUIHandleOperation(pos, m_HandleHead.transform.position, GetHandleCorners()
                        , m_SelectedLight);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// An active handle drag is ended wherever the button is released. Otherwise the release is
        /// consumed only inside the panel.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
         
            if (Sington<Lights2DOperation>.Instance().IsUIHandleOperation == true)
            {
                Sington<Lights2DOperation>.Instance().EndUIHandleOperatoin();
                return true;
            }

            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Right-button presses and releases inside the panel are consumed so they do not reach the
        /// scene behind it.
        /// </summary>
        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }
    }
}
