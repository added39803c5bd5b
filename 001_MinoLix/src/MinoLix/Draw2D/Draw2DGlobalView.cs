/*
 * Drives the side panel that shows and edits house-wide 2D drawing settings: house name, area,
 * wall color, floor height, three transparency sliders and the view scale. House-level edits are
 * made on the info returned by GetHouseInfoCopy and written back with SetHouseInfo, while
 * transparency and wall color go to Draw2DView and scale goes to Draw2DModel. PostInit wires the
 * scale slider, color panel, default button and the house's floor height callback; OnShow attaches
 * the remaining handlers again and reloads every displayed value. Sliders work in percent, so a
 * model value of 1.0 shows as 100 %.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.HUD.Automation.View.Generic;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    class Draw2DGlobalView : SidePanelViewPresenter
    {
        [SerializeField] InputField m_inputHouseModelName;
        [SerializeField] Text m_textArea;
        [SerializeField] Image m_imgColorPanel;
        [SerializeField] Slider m_sliderWallTransParent;
        [SerializeField] Text m_textWallTransParent;
        [SerializeField] InputField m_inputFloorHeight;
        [SerializeField] Slider m_sliderBgImgTransParent;
        [SerializeField] Text m_textBgImgTransParent;
        [SerializeField] Slider m_sliderHmImgTransParent;
        [SerializeField] Text m_textHmImgTransParent;
        [SerializeField] Slider m_sliderScale;
        [SerializeField] Text m_textScale;

        [SerializeField] GameObject m_DefaultBtn;

        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.AddSliderOnValueChanged(m_sliderScale.gameObject, OnScaleSliderValueChange);
            UIEventListener.Get(m_imgColorPanel.gameObject).onClick = ClickWallColorPanel;
            UIEventListener.Get(m_DefaultBtn).onClick = OnClickDefaultBtn;
            
            // The house-map slider starts at the default floor transparency as a percent, the
            // constant times 100.
            m_sliderHmImgTransParent.value = DefaultProperty.NORMAL_FLOOR_TRANS * 100;
            // Lets the house push floor height changes into the height input, so heights set
            // elsewhere appear here.
            Sington<House>.Instance().SetFloorHeightCall = UpdateInputHeightValue;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Each show first registers null for these five controls, then attaches the real
            // handlers further down.
            UIEventListener.AddInputOnEndEdit(m_inputHouseModelName.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_inputFloorHeight.gameObject, null);

            UIEventListener.AddSliderOnValueChanged(m_sliderHmImgTransParent.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderBgImgTransParent.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallTransParent.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_inputHouseModelName.gameObject, HouseModelNameChanged);
            m_inputHouseModelName.text = Sington<House>.Instance().GetHouseInfoCopy().m_strName;
            RefreshHouseInfoShow();

            UIEventListener.AddInputOnEndEdit(m_inputFloorHeight.gameObject, OnInputHeightEnd);

            UIEventListener.AddSliderOnValueChanged(m_sliderHmImgTransParent.gameObject, OnHouseMapSliderValueChange);
            UIEventListener.AddSliderOnValueChanged(m_sliderBgImgTransParent.gameObject, OnCopyMapSliderValueChange);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallTransParent.gameObject, OnWallSliderValueChange);

            // Pixel scale is shown as a percent: a scale of 1.25 becomes slider value 125 and
            // label "125 %".
            m_sliderScale.value = m_Model.Cast<Draw2DModel>().GetPixelScale() * 100;
            m_textScale.text = m_sliderScale.value + " %";
            m_textWallTransParent.text = m_sliderWallTransParent.value + " %";
            m_textBgImgTransParent.text = m_sliderBgImgTransParent.value + " %";
            m_textHmImgTransParent.text = m_sliderHmImgTransParent.value + " %";

            m_inputFloorHeight.GetComponent<EmInputField>().SetText(Sington<House>.Instance().GetCurrentFloor().GetHeight());
        }

        public void InitScaleSlider()
        {
            m_sliderScale.value = m_Model.Cast<Draw2DModel>().GetPixelScale() * 100;
            m_textScale.text = m_sliderScale.value + " %";
        }

        void OnScaleSliderValueChange(float value)
        {
            // The slider's percent is turned back into the model's scale, so 80 becomes 0.8, and
            // the wall length input view is refreshed after each change.
            m_Model.Cast<Draw2DModel>().SetPixelScale(value / 100);
            m_textScale.text = m_sliderScale.value + " %";
            Sington<UIController>.Instance().GetView<WallLengthInputView>().Refresh();
        }

        void OnWallSliderValueChange(float value)
        {
            Sington<UIController>.Instance().GetView<Draw2DView>().OnTransparentsWall(value);
            m_textWallTransParent.text = m_sliderWallTransParent.value + " %";
        }

        void OnCopyMapSliderValueChange(float value)
        {
            Sington<UIController>.Instance().GetView<Draw2DView>().OnTransparencyChangeValue(value);
            m_textBgImgTransParent.text = m_sliderBgImgTransParent.value + " %";
        }

        void OnHouseMapSliderValueChange(float value)
        {
            Sington<UIController>.Instance().GetView<Draw2DView>().OnFloorTransparencyChangeValue(value);
            m_textHmImgTransParent.text = m_sliderHmImgTransParent.value + " %";
        }

        void UpdateInputHeightValue(float height)
        {
            m_inputFloorHeight.GetComponent<EmInputField>().SetText(height);
        }

        void HouseModelNameChanged(string name)
        {
            HouseInfo hfCopy = Sington<House>.Instance().GetHouseInfoCopy();
            // Null is stored as an empty string, so this handler never writes a null name.
            if (name == null)
            {
                name = "";
            }
            // The changed name reaches the house only when the info is passed back to
            // SetHouseInfo.
            hfCopy.m_strName = name;
            Sington<House>.Instance().SetHouseInfo(hfCopy, true);
        }

        void ClickWallColorPanel(GameObject obj)
        {
            Image image = obj.GetComponent<Image>();
            OnPanelColorClick(image.color);
        }

        void OnInputHeightEnd(string height)
        {
            float h = 0;
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            // The input is in display units: it is accepted only if it parses as a float and lies
            // between MIN_FLOOR_HEIGHT and MAX_FLOOR_HEIGHT, each multiplied by UNIT_RATIO. Empty
            // or non-numeric text fails the same check.
            if (!float.TryParse(height, out h) || h > DefaultProperty.MAX_FLOOR_HEIGHT * DefaultProperty.UNIT_RATIO || h < DefaultProperty.MIN_FLOOR_HEIGHT * DefaultProperty.UNIT_RATIO)
            {
                // On rejection the user gets a message built from the two limits, and the field is
                // reset to the floor's current height, so the floor is left unchanged.
                string strMess = string.Format("楼层高度不能超过{0}米或者矮于{1}米", DefaultProperty.MAX_FLOOR_HEIGHT, DefaultProperty.MIN_FLOOR_HEIGHT);
                Sington<UIHelper>.Instance().LogMessage(strMess, MessageColor.Black);
                m_inputFloorHeight.GetComponent<EmInputField>().SetText(floor.GetHeight());
                return;
            }
            // Dividing by UNIT_RATIO converts back to the unit the floor stores, which is the same
            // form GetHeight returns and SetText receives elsewhere in this panel.
            h /= DefaultProperty.UNIT_RATIO;
            m_inputFloorHeight.GetComponent<EmInputField>().SetText(h);
            floor.SetHeight(h);
        }

        void OnClickDefaultBtn(GameObject go)
        {
            // Default restores a light grey wall color with full alpha and slider values of 50, 0,
            // 0 and 100. It writes the grey into the house info, then notifies the model.
            UnityEngine.Color32 color = new Color32(188, 188, 188, 255);
            m_imgColorPanel.color = color;
            Sington<UIController>.Instance().GetView<Draw2DView>().SetWallColor(color);
            m_sliderHmImgTransParent.value = 50;
            m_sliderBgImgTransParent.value = 0;
            m_sliderWallTransParent.value = 0;
            m_sliderScale.value = 100;

            HouseInfo info = Sington<House>.Instance().GetHouseInfoCopy();
            info.m_cWall2DColor = color;
            Sington<House>.Instance().SetHouseInfo(info, true);
            m_Model.Cast<Draw2DModel>().PostChanged();
        }

        void OnPanelColorClick(Color initColor)
        {
            System.IntPtr hwndParent = PcWindowsSetting.ParentHandle;
            Color32 initColor32 = initColor;
            // Packs the color into one integer with red in bits 0-7, green in 8-15 and blue in
            // 16-23, so (255, 128, 0) gives 0x80FF.
            uint initSelected = ((uint)initColor32.r) | (((uint)initColor32.g) << 8) | (((uint)initColor32.b) << 16);
            uint selectedColor = 0;
            // Only a confirmed dialog changes anything; otherwise the panel, view and house keep
            // their current color.
            if (Win32Wrapper.ColorDialog(hwndParent, initSelected, ref selectedColor))
            {
                // Unpacking reverses the layout above and forces alpha to 255, so 0x80FF gives
                // back (255, 128, 0, 255).
                Color32 newColor = new Color32((byte)(selectedColor & 0x0000ff), (byte)((selectedColor & 0x00ff00) >> 8), (byte)((selectedColor & 0xff0000) >> 16), 255);
                // The new color is written to the panel swatch, the 2D view and the house info.
                m_imgColorPanel.color = newColor;
                Sington<UIController>.Instance().GetView<Draw2DView>().SetWallColor(newColor);
                HouseInfo info = Sington<House>.Instance().GetHouseInfoCopy();
                info.m_cWall2DColor = newColor;
                Sington<House>.Instance().SetHouseInfo(info, true);
            }
        }

        public void RefreshHouseInfoShow()
        {
            HouseInfo info = Sington<House>.Instance().GetHouseInfoCopy();
            // Area is shown with two decimals, so 12.5 displays as "12.50".
            m_textArea.text = info.m_fArea.ToString("0.00");
        }

        public void SetColorPanel(Color col)
        {
            m_imgColorPanel.color = col;
        }

        public void ApplyHouseNameChange()
        {
            m_inputHouseModelName.text = Sington<House>.Instance().GetHouseInfoCopy().m_strName;
        }

        public void SetViewArea(float area)
        {
            m_textArea.text = area.ToString("0.00");
        }

        public void ResetScaleValue()
        {
            // Reloads the slider and its label from the model's current scale, as InitScaleSlider
            // does.
            m_sliderScale.value = m_Model.Cast<Draw2DModel>().GetPixelScale() * 100;
            m_textScale.text = m_sliderScale.value + " %";
        }
    }
}
