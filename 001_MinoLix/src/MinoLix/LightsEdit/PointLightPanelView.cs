/*
 * Edits one point light's color, intensity, height above the floor and range from a side panel,
 * keeping its sliders, input fields and the light in step. SelectLight registers this panel, the
 * floor's associated-light manager and LightsEditView as observers of the light, then fills the
 * controls with their value listeners detached so filling them does not write back into the light.
 * User edits go from a slider to a Set helper on the light, while input fields only validate text
 * and move the slider, whose handler then applies the value. Pressing a slider begins an action on
 * the AMT_Light2D ActionManager and releasing it ends the action, so a whole drag forms one step.
 * OnNotify redraws the controls when the light is changed from elsewhere, and OnShow picks which
 * controls appear from the floor's applied light type.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Game;
using System.Collections.Generic;
using MinoLix.Actions;
using MinoLix.Utility;
using System;
using HSData;
using MinoLix.Game.HouseManager;

namespace MinoLix.LightsEdit
{
    class PointLightPanelView : SidePanelViewPresenter,IObserver
    {
        [SerializeField]
        private GameObject m_PointColorImg;
        [SerializeField]
        private Slider m_PointIntensitySlider;
        [SerializeField]
        private InputField m_PointIntensityInputField;
        [SerializeField]
        private Slider m_PointHeightSlider;
        /// <summary>
        /// Holds the same value as m_PointHeightSlider: moving it sets the main slider, whose
        /// handler moves the light and sets this one back to the same value.
        /// </summary>
        [SerializeField]
        private Slider m_PointHeightShowSlider;//列表中不可见，仅作展示用
        [SerializeField]
        private Slider m_PointRangeSlider;
        [SerializeField]
        private InputField m_PointHeightInputField;
        [SerializeField]
        private InputField m_PointRangeInputField;
        [SerializeField]
        private GameObject m_CloseBtn;
        [SerializeField]
        private GameObject m_ColorCopyBtn;
        [SerializeField]
        private GameObject m_ColorPasteBtn;
        [SerializeField]
        private GameObject m_VrayParameterBtn;


        /// <summary>
        /// The light being edited; while it is null, every value and input handler returns without
        /// doing anything.
        /// </summary>
        private EmLight m_SelectedLight;
        /// <summary>
        /// The Vray button's normal sprite, captured once in PostInit so ChangeBtnSprite can
        /// restore it after swapping in the disabled sprite.
        /// </summary>
        private Sprite m_CommonSprite;

        /// <summary>
        /// Wires the click and pointer handlers once. The intensity and range sliders begin an
        /// attribute-set action on press, the two height sliders begin a move action, and all of
        /// them end it through OnActionUp on release.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_CommonSprite = m_VrayParameterBtn.GetComponent<Image>().sprite;
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIEventListener.Get(m_PointColorImg).onClick = ClickColorImg;
            UIEventListener.Get(m_ColorCopyBtn).onClick = OnClickCopyColorBtn;
            UIEventListener.Get(m_ColorPasteBtn).onClick = OnClickPasteColorBtn;
            UIEventListener.Get(m_PointIntensitySlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_PointIntensitySlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_PointHeightSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_PointHeightSlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_PointHeightShowSlider.gameObject).onDown = OnMoveSliderDown;
            UIEventListener.Get(m_PointHeightShowSlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_PointRangeSlider.gameObject).onDown = OnAttributeSliderDown;
            UIEventListener.Get(m_PointRangeSlider.gameObject).onUp = OnActionUp;

            UIEventListener.Get(m_VrayParameterBtn).onClick = OnClickVaryParameterBtn;
        }
        /// <summary>
        /// Value-change and end-edit handlers, attached only after the controls hold the light's
        /// values; ClearListenerEvent detaches them again by passing null.
        /// </summary>
        private void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_PointIntensitySlider.gameObject, OnPointIntensitySliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_PointHeightSlider.gameObject, OnPointHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_PointHeightShowSlider.gameObject, OnPointShowHeightSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_PointRangeSlider.gameObject, OnPointRangeSliderValueChanged);

            UIEventListener.AddInputOnEndEdit(m_PointIntensityInputField.gameObject, OnPointIntensityInputField);
            UIEventListener.AddInputOnEndEdit(m_PointHeightInputField.gameObject, OnPointHeightInputField);
            UIEventListener.AddInputOnEndEdit(m_PointRangeInputField.gameObject, OnPointRangeInputField);
        }
        private void ClearListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_PointIntensitySlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_PointHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_PointRangeSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_PointIntensityInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_PointHeightInputField.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_PointRangeInputField.gameObject, null);
        }

        /// <summary>
        /// Observers on the previously selected light are removed before the field is replaced. The
        /// clear, init, add order keeps the slider writes in InitPanelData from firing handlers
        /// that would push values back into the light. A null light only removes the old observers
        /// and leaves the controls as they are.
        /// </summary>
        public void SelectLight(EmLight light)
        {
            RemoveObserver();
            m_SelectedLight = light;
            if (m_SelectedLight != null)
            {
                m_SelectedLight.AddObserver(this);
                m_SelectedLight.AddObserver(House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.AddObserver(UIController.Instance().GetView<LightsEditView>());
                ClearListenerEvent();
                InitPanelData();
                AddListenerEvent();
            }
        }

        /// <summary>
        /// With AppliedRenderServer the intensity row is shown and the Vray button hidden. With
        /// Applied3dMaxVary the row is hidden, the button shown, and its sprite set from whether
        /// the Vray web view is open. Any other type leaves the controls unchanged.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            LightAppliedType bState = House.Instance().GetCurrentFloor().CurrentLightAppliedType;
            switch (bState)
            {
                case LightAppliedType.AppliedRenderServer:
                    m_VrayParameterBtn.SetActive(false);
                    m_PointIntensitySlider.transform.parent.gameObject.SetActive(true);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    m_VrayParameterBtn.SetActive(true);
                    m_PointIntensitySlider.transform.parent.gameObject.SetActive(false);
                    ChangeBtnSprite(UIController.Instance().GetView<WebPage.VrayLightSettingWebView>().IsVisible());
                    break;
            }
        }

        /// <summary>
        /// Observers are removed, but m_SelectedLight is kept.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            RemoveObserver();
        }
        /// <summary>
        /// Removes the same three observers SelectLight adds, looking the manager and view up again
        /// through the current floor at the time of the call.
        /// </summary>
        private void RemoveObserver()
        {
            if (m_SelectedLight != null)
            {
                m_SelectedLight.RemoveObserver(this);
                m_SelectedLight.RemoveObserver(House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight);
                m_SelectedLight.RemoveObserver(UIController.Instance().GetView<LightsEditView>());
            }
        }

        /// <summary>
        /// Senders that are not EmLight are ignored. For a delete event the light is first dropped
        /// from its associated group. The controls are then redrawn with listeners detached, so the
        /// redraw does not set the light again.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight emLight = sender as EmLight;
            if (emLight != null)
            {
                if (e is ObjDeleteEvent)
                {
                    House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.RemoveAssociatedLights(emLight);
                }
                ClearListenerEvent();
                UpdateUIData(emLight,e);
                AddListenerEvent();
            }
        }

        /// <summary>
        /// Copies the color shown on the swatch, not the value read from the light.
        /// </summary>
        private void OnClickCopyColorBtn(GameObject obj)
        {
            Color col = m_PointColorImg.GetComponent<Image>().color;
            LightsEditOperation.Instance().CopyColor(col);
        }
        /// <summary>
        /// Does something only when the clipboard holds a color and a light is selected, and then
        /// updates both the light and the swatch.
        /// </summary>
        private void OnClickPasteColorBtn(GameObject obj)
        {
            Color32 col;
            if (LightsEditOperation.Instance().PasteColor(out col))
            {
                if (m_SelectedLight != null)
                {
                    SetLightColor(col);
                    ChangePanelColor(col);
                }
            }
        }

        private void ClickCloseBtn(GameObject obj)
        {
            UIHelper.Instance().ShowPointLightEditPanelView(false);
        }

        /// <summary>
        /// The sprite is switched to the new visibility before the web view is toggled, and the
        /// selected light is handed to the view.
        /// </summary>
        private void OnClickVaryParameterBtn(GameObject obj)
        {
            bool visible = UIController.Instance().GetView<WebPage.VrayLightSettingWebView>().IsVisible();
            ChangeBtnSprite(!visible);
            UIHelper.Instance().ShowVrayLightSettingWebView(!visible, m_SelectedLight);
        }

        /// <summary>
        /// A true argument shows the Button's disabled sprite; false restores the sprite captured
        /// in PostInit.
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

        /// <summary>
        /// Runs begin and end of an attribute-set action around the color dialog, so the whole
        /// color change falls inside one action.
        /// </summary>
        private void ClickColorImg(GameObject obj)
        {
            OnAttributeSliderDown(obj);
            Image backgroundImg = obj.GetComponent<Image>();
            OnPanelColorClick(backgroundImg.color);
            OnActionUp(obj);
        }
        private void OnPointIntensitySliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
               return; 
            }
            LightIntensityChange(value);
        }
        /// <summary>
        /// Returns early when the value matches the light within CGMath's zero tolerance, which
        /// skips slider writes that carry the light's own value. The field shows two decimals, so
        /// 1.5 becomes "1.50".
        /// </summary>
        private void LightIntensityChange(float fNewValue)
        {
            float oldValue = m_SelectedLight.GetIntensity();
            if (CGMath.IsZeroFloat(fNewValue - oldValue))
            {
                return;
            }
            SetLightIntensity(fNewValue);
            m_PointIntensityInputField.text = fNewValue.ToString("f2");
        }
        /// <summary>
        /// Moving the mirror slider only sets the main slider; the main slider's handler does the
        /// rest.
        /// </summary>
        private void OnPointShowHeightSliderValueChanged(float fValue)
        {
            m_PointHeightSlider.value = fValue;
        }
        /// <summary>
        /// The slider value is measured from the floor's start height: with a start height of 3.0
        /// and a slider value of 1.2, the light's y becomes 4.2. SetGroundLevel runs after the
        /// move, and the field and mirror slider then follow the value.
        /// </summary>
        private void OnPointHeightSliderValueChanged(float fValue)
        {
            if (m_SelectedLight != null)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                Vector3 position = m_SelectedLight.GetPosition();
                position.y = fValue + floor.GetStartHeight();
                SetLightPosition(position);
                m_SelectedLight.SetGroundLevel();
                m_PointHeightInputField.GetComponent<EmInputField>().SetText(fValue);
                m_PointHeightShowSlider.value = fValue;
            }
        }
        private void OnPointRangeSliderValueChanged(float value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            LightRangeChange(value);
        }
        /// <summary>
        /// Same tolerance check as the intensity change; the field is written through
        /// EmInputField.SetText rather than as formatted text.
        /// </summary>
        private void LightRangeChange(float fNewValue)
        {
            float oldValue = m_SelectedLight.GetRange();
            if (CGMath.IsZeroFloat(fNewValue - oldValue))
            {
                return ;
            }            
            SetLightRange(fNewValue);
            m_PointRangeInputField.GetComponent<EmInputField>().SetText(fNewValue);
        }
        /// <summary>
        /// Text that does not parse or falls outside the slider's limits puts the light's current
        /// intensity back in the field. A valid value only sets the slider, whose change handler
        /// applies it to the light and rewrites the field. Unlike height and range, intensity is
        /// compared without UNIT_RATIO.
        /// </summary>
        private void OnPointIntensityInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float oldValue = m_SelectedLight.GetIntensity();
            float newValue = 0.0f;
            if (!float.TryParse(value.ToString(), out newValue)
                || newValue > m_PointIntensitySlider.maxValue
                || newValue < m_PointIntensitySlider.minValue)
            {
                m_PointIntensityInputField.GetComponent<InputField>().text = oldValue.ToString("f2");
                return;
            }
            if (CGMath.IsZeroFloat(newValue - oldValue))
            {
                return ;
            }
            m_PointIntensitySlider.value = newValue;
        }
        /// <summary>
        /// Typed heights are in display units, slider value times UNIT_RATIO, so the limits are
        /// scaled up before the check and the value is divided back down. A rejected entry restores
        /// the field from the slider's current value.
        /// </summary>
        private void OnPointHeightInputField(string strValue)
        {
            if (m_SelectedLight != null)
            {
                float fHeight = 0f;
                if (!float.TryParse(strValue, out fHeight)
                    || fHeight > m_PointHeightSlider.maxValue * DefaultProperty.UNIT_RATIO
                    || fHeight < m_PointHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
                {
                    // Passes a slider-unit value, the same form SetText receives everywhere else
                    // in this class.
                    m_PointHeightInputField.GetComponent<EmInputField>().SetText(m_PointHeightSlider.value);
                    return;
                }
                float fHeightValue = fHeight / DefaultProperty.UNIT_RATIO;
                m_PointHeightSlider.value = fHeightValue;
                m_PointHeightShowSlider.value = m_PointHeightSlider.value;
            }
        }
        /// <summary>
        /// The 0.0001 margin on each limit lets a typed value that was rounded at the slider's
        /// minimum or maximum still pass. The comparison with the old range happens after dividing
        /// by UNIT_RATIO, so both sides are in slider units.
        /// </summary>
        private void OnPointRangeInputField(string value)
        {
            if (m_SelectedLight == null)
            {
                return;
            }
            float oldRange =  m_SelectedLight.GetRange();
            float newRange = 0f;
            if (!float.TryParse(value, out newRange)
                || newRange > m_PointRangeSlider.maxValue * DefaultProperty.UNIT_RATIO +0.0001f
                || newRange < m_PointRangeSlider.minValue * DefaultProperty.UNIT_RATIO -0.0001f )
            {
                m_PointRangeInputField.GetComponent<EmInputField>().SetText(oldRange);
                return;
            }
            newRange = newRange / DefaultProperty.UNIT_RATIO;
            if (CGMath.IsZeroFloat(newRange - oldRange))
            {
                return;
            }
            m_PointRangeSlider.value = newRange;
        }

        /// <summary>
        /// Each Set helper detaches this panel for the single call, so the change it makes produces
        /// no OnNotify redraw of the very controls being edited. The other two observers stay
        /// attached.
        /// </summary>
        private void SetLightIntensity(float fNewIntensity)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetIntensity(fNewIntensity);
            m_SelectedLight.AddObserver(this);
        }

        private void SetLightRange(float fNewRange)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetRange(fNewRange);
            m_SelectedLight.AddObserver(this);
        }
        private void SetLightPosition(Vector3 fNewPos)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetPosition(fNewPos);
            m_SelectedLight.AddObserver(this);
        }
        private void SetLightColor(Color col)
        {
            m_SelectedLight.RemoveObserver(this);
            m_SelectedLight.SetColor(col);
            m_SelectedLight.AddObserver(this);
        }
        /// <summary>
        /// The dialog takes and returns colors as 0x00BBGGRR with red in the low byte: (255,128,0)
        /// packs to 0x000080FF. Alpha is always set to 255 on the way back. The swatch is updated
        /// even when no light is selected.
        /// </summary>
        private void OnPanelColorClick(Color initColor)
        {
            IntPtr hParent = PcWindowsSetting.ParentHandle;
            Color32 initColorEx = initColor;
            UInt32 uiInitColor = (uint)((((uint)initColorEx.r) & 0xFF) | ((((uint)initColorEx.g) << 8) & 0x00FF00) | ((((uint)initColorEx.b) << 16) & 0xFF0000));
            UInt32 uiNewColor = 0;
            bool result = Win32Wrapper.ColorDialog(hParent, uiInitColor, ref uiNewColor);
            if (result)
            {
                Color32 newColor = new Color32((byte)(uiNewColor & 0x000000FF),
                                               (byte)((uiNewColor & 0x0000FF00) >> 8), (byte)((uiNewColor & 0x00FF0000) >> 16),
                                               (byte)255);
                if (m_SelectedLight != null)
                {
                    SetLightColor(newColor);
                }
                ChangePanelColor(newColor);
            }
        }

        private void ChangePanelColor(Color32 col)
        {
            m_PointColorImg.GetComponent<Image>().color = col;
        }

        /// <summary>
        /// Only point lights fill the panel. The height slider runs from 0 to the floor height
        /// minus its start height, so the values it shows are relative to the floor's base.
        /// </summary>
        public void InitPanelData()
        {
            if (m_SelectedLight != null && m_SelectedLight.LightType == LightType.Point)
            {//颜色
                Color colVal = m_SelectedLight.GetColor();
                m_PointColorImg.GetComponent<Image>().color = colVal;
                //亮度
                float fVal = m_SelectedLight.GetIntensity();
                m_PointIntensitySlider.value = fVal;
                m_PointIntensitySlider.minValue = DefaultProperty.MIN_LIGHT_INTENSITY;
                m_PointIntensitySlider.maxValue = DefaultProperty.MAX_LIGHT_INTENSITY;
                m_PointIntensityInputField.text = fVal.ToString("f2");

                Floor floor = House.Instance().GetCurrentFloor();
                float fMaxHeight = floor.GetHeight() - floor.GetStartHeight();
                float fMinHeight = 0.0f;
                float fCenterHeight = m_SelectedLight.GetPosition().y - floor.GetStartHeight();
                //高度
                m_PointHeightInputField.GetComponent<EmInputField>().SetText(fCenterHeight);
                m_PointHeightSlider.maxValue = fMaxHeight;
                m_PointHeightSlider.minValue = fMinHeight;
                m_PointHeightSlider.value = fCenterHeight;

                m_PointHeightShowSlider.maxValue = fMaxHeight;
                m_PointHeightShowSlider.minValue = fMinHeight;
                m_PointHeightShowSlider.value = fCenterHeight;
                //演示范围
                float fRange = m_SelectedLight.GetRange();
                m_PointRangeSlider.value = fRange;
                m_PointRangeSlider.minValue = DefaultProperty.MIN_LIGHT_RANGE;
                m_PointRangeSlider.maxValue = DefaultProperty.MAX_LIGHT_RANGE;
                m_PointRangeInputField.GetComponent<EmInputField>().SetText(fRange);
            }
        }
        /// <summary>
        /// If the light belongs to an associated group, the action covers every light under that
        /// group's tag; otherwise it covers only this light.
        /// </summary>
        private void OnAttributeSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                string strTag = "";
                if (House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight,out strTag))
                {
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strTag]);
                }
                else
                {
                    List<EmLight> lightlist = new List<EmLight>();
                    lightlist.Add(m_SelectedLight);
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<LightAttributeSetAction>(lightlist);
                }
            }
        }

        /// <summary>
        /// If the light belongs to a group, the move action covers the group; otherwise it covers
        /// the current selection. With neither, no action begins here, though OnActionUp still
        /// calls End on release.
        /// </summary>
        private void OnMoveSliderDown(GameObject obj)
        {
            if (m_SelectedLight != null)
            {
                List<Object3D> selected = SelectionManager.Instance().Selected;
                string strTag = "";
                if (House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.IsAssociated(m_SelectedLight, out strTag))
                {
                    List<Object3D> apartlist = new List<Object3D>();
                    for(int i=0;i< House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strTag].Count;i++)
                    {
                        apartlist.Add(House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AssociatedLights[strTag][i]);
                    }
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(apartlist);
                }
                else if(selected!=null&& selected.Count > 0)
                {
                    ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(selected);
                }
            }
        }

        /// <summary>
        /// Ends the current AMT_Light2D action and passes LightsEditView's UpdateRedoUndo as the
        /// callback.
        /// </summary>
        private void OnActionUp(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_Light2D).End(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        /// <summary>
        /// Redraws only when the event is for the selected light, and only the controls tied to
        /// that event type. Intensity here is shown with one decimal, while other paths use two.
        /// </summary>
        public void UpdateUIData(EmLight light,ObservedEvent e)
        {
            if (m_SelectedLight == light)
            {
                if(e is LightIntensity)
                {
                    m_PointIntensitySlider.value = m_SelectedLight.GetIntensity();
                    m_PointIntensityInputField.text = m_SelectedLight.GetIntensity().ToString("f1");
                }else if(e is LightColor)
                {
                    m_PointColorImg.GetComponent<Image>().color = m_SelectedLight.GetColor();
                }else if(e is LightRange)
                {
                    m_PointRangeSlider.value = m_SelectedLight.GetRange();
                    m_PointRangeInputField.GetComponent<EmInputField>().SetText(m_SelectedLight.GetRange());
                }else if(e is Obj3DMoved)
                {
                    Floor floor = House.Instance().GetCurrentFloor();
                    float fCenterHeight = m_SelectedLight.GetPosition().y - floor.GetStartHeight();
                    m_PointHeightSlider.value = fCenterHeight;
                    m_PointHeightShowSlider.value = m_PointHeightSlider.value;
                    m_PointHeightInputField.GetComponent<EmInputField>().SetText(fCenterHeight);
                }
            }
        }

        /// <summary>
        /// Returns true when the press lands on the panel, testing SidePanelItem's rect when it
        /// exists and the panel's own transform otherwise.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            bool result = ScreenPointTest(SidePanelItem!=null? SidePanelItem.GetComponent<RectTransform>():(RectTransform)m_objTransform, pos);
            if (result)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The button-up and right-button tests below use only the panel's own transform.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            bool result = ScreenPointTest((RectTransform)m_objTransform, pos);
            if (result)
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            bool result = ScreenPointTest((RectTransform)m_objTransform, pos);
            if (result)
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            bool result = ScreenPointTest((RectTransform)m_objTransform, pos);
            if (result)
            {
                return true;
            }
            return false;
        }
    }
}
