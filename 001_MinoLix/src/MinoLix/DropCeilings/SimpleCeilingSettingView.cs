/*
 * Dialog for a ceiling's thickness and lamp-strip sizes, shown in millimetres while CeilingData
 * stores metres. Init copies the data into the view's fields (×1000), and OnShow writes them into
 * the input boxes. Each end-edit handler updates a field and sets a dirty flag only when the
 * parsed value really changes. Close asks whether to save if anything changed, OK saves directly
 * and Cancel discards. SaveData writes the values back divided by 1000 and marks the drop-ceiling
 * operation dirty.
 */
using MinoLix.MessageBox;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MinoLix.DropCeilings
{

    class SimpleCeilingSettingView : ViewPresenter
    {
        /// <summary>
        /// Working values in millimetres; these defaults are overwritten by Init.
        /// </summary>
        float m_width = 200;            // 吊顶宽度
        float m_thickness = 200;        // 吊顶厚度
        float m_lampWidth = 160;        // 灯带宽度
        float m_lampHeight = 80;        // 灯带高度

        [SerializeField]
        InputField m_widthField = null;
        [SerializeField]
        InputField m_thicknessField = null;
        [SerializeField]
        InputField m_lampWidthField = null;
        [SerializeField]
        InputField m_lampHeightField = null;
        [SerializeField]
        Button m_closeBtn = null;
        [SerializeField]
        Button m_okBtn = null;
        [SerializeField]
        Button m_cancelBtn = null;

        CeilingData m_ceilingData = null;
        /// <summary>
        /// Set by the edit handlers and cleared by OnShow; decides whether Close prompts and
        /// whether OK saves.
        /// </summary>
        bool m_bDirty = false;

        public void Init(CeilingData data)
        {
            m_ceilingData = data;
            // A stored thickness of 0 is treated as unset and shown as 200 mm; otherwise e.g. 0.15
            // m shows as 150.
            m_thickness = data.Thickness == 0 ? 200 : data.Thickness * 1000;
            if (!data.LampStripData.HasValue)     // 如果之前没有保存过，则为空-->创建
            {
                // The defaults go straight into data, so the ceiling gains lamp-strip data even if
                // the dialog is later cancelled; 0.2, 0.16 and 0.08 m match the 200, 160 and 80 mm
                // field defaults.
                CeilingLampStripData defaults = new CeilingLampStripData();
                defaults.Width = 200f / 1000;
                defaults.LampWidth = 160f / 1000;
                defaults.LampHeight = 80f / 1000;
                data.LampStripData = defaults;
            }
            CeilingLampStripData lampData = data.LampStripData.Value;
            m_width = lampData.Width * 1000;
            m_lampHeight = lampData.LampHeight * 1000;
            m_lampWidth = lampData.LampWidth * 1000;
        }

        /// <summary>
        /// Init must have supplied data before OK or the Yes answer reaches SaveData, which writes
        /// into m_ceilingData.
        /// </summary>
        protected override void PostInit()
        {
            m_widthField.onEndEdit.AddListener(OnWidthEndEdit);
            m_thicknessField.onEndEdit.AddListener(OnThicknessEndEdit);
            m_lampWidthField.onEndEdit.AddListener(OnLampWidthEndEdit);
            m_lampHeightField.onEndEdit.AddListener(OnLampHeightEndEdit);

            m_closeBtn.onClick.AddListener(OnClose);
            m_okBtn.onClick.AddListener(OnOK);
            m_cancelBtn.onClick.AddListener(OnCancel);
        }

        protected override void OnShow()
        {
            // "f0" rounds to whole millimetres, e.g. 159.6 displays as 160.
            m_widthField.text = m_width.ToString("f0");
            m_thicknessField.text = m_thickness.ToString("f0");
            m_lampWidthField.text = m_lampWidth.ToString("f0");
            m_lampHeightField.text = m_lampHeight.ToString("f0");
            m_bDirty = false;
        }

        void OnWidthEndEdit(string value)
        {
            float width = 0;
            // Unparseable text is ignored: the field keeps its old value while the box shows the
            // typed text until the next OnShow.
            if (float.TryParse(value, out width))
            {
                // A value within CGMath's zero tolerance of the current one is not a change and
                // leaves the dirty flag alone.
                if (!CGMath.IsZeroFloat(width - m_width))
                {
                    m_width = width;
                    m_bDirty = true;
                }
            }
        }

        void OnThicknessEndEdit(string value)
        {
            float thickness = 0;
            if (float.TryParse(value, out thickness))
            {
                if (!CGMath.IsZeroFloat(thickness - m_thickness))
                {
                    m_thickness = thickness;
                    m_bDirty = true;
                }
            }
        }

        void OnLampWidthEndEdit(string value)
        {
            float width = 0;
            if (float.TryParse(value, out width))
            {
                if (!CGMath.IsZeroFloat(width - m_lampWidth))
                {
                    m_lampWidth = width;
                    m_bDirty = true;
                }
            }
        }

        void OnLampHeightEndEdit(string value)
        {
            float thickness = 0;
            if (float.TryParse(value, out thickness))
            {
                if (!CGMath.IsZeroFloat(thickness - m_lampHeight))
                {
                    m_lampHeight = thickness;
                    m_bDirty = true;
                }
            }
        }

        void OnClose()
        {
            // With unsaved edits, a yes/no box routes the answer to OnConfirmExit; otherwise the
            // dialog closes at once.
            if (m_bDirty)
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBoxStyle.MB_YESNO, OnConfirmExit, true);
            else
                Sington<UIHelper>.Instance().ShowCeilingLampEditView(false);
        }


        void OnCancel()
        {
            Sington<UIHelper>.Instance().ShowCeilingLampEditView(false);
        }

        void OnOK()
        {
            if (m_bDirty)
                SaveData();
            Sington<UIHelper>.Instance().ShowCeilingLampEditView(false);
        }

        void OnConfirmExit(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            // Only the button object named "YesBtn" saves; any other answer closes without saving.
            if (name == "YesBtn")
                SaveData();
            Sington<UIHelper>.Instance().ShowCeilingLampEditView(false);
        }

        void SaveData()
        {
            Sington<DropCeilOpera>.Instance().MarkDirty();
            // A fresh lamp-strip record is built each time, so every lamp value is overwritten
            // from the fields; e.g. 160 mm becomes 0.16 m.
            CeilingLampStripData lampData = new CeilingLampStripData();
            lampData.Width = m_width / 1000;
            lampData.LampWidth = m_lampWidth / 1000;
            lampData.LampHeight = m_lampHeight / 1000;
            m_ceilingData.LampStripData = lampData;
            m_ceilingData.Thickness = m_thickness / 1000;
        }
    }
}
