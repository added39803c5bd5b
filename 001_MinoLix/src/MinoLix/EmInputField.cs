/*
 * Keeps a numeric InputField and its unit label in step with the unit setting. Start subscribes to
 * the setting's unit-change event and OnDestroy unsubscribes, so destroyed fields stop receiving
 * it. On each change the current number is rescaled and the label refreshed. SetText writes a
 * value scaled into the display unit.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Setting;
using MinoLix.Game;

namespace MinoLix
{
    public class EmInputField : MonoBehaviour
    {
        [SerializeField]
        Text m_UnitText;

        [SerializeField]
        bool m_UseChinese;

        InputField m_InputField = null;

        /// <summary>
        /// Finds the sibling InputField on first use and caches it; if none is attached it stays
        /// null, and every caller checks for that.
        /// </summary>
        private InputField mInputField
        {
            get
            {
                if (m_InputField == null)
                {
                    m_InputField = GetComponent<InputField>();
                }

                return m_InputField;
            }
        }

        /// <summary>
        /// Refreshes the label before returning it, so callers see the current unit.
        /// </summary>
        public Text UnitText
        {
            get
            {
                UpdateUnitText();
                return m_UnitText;
            }
        }

        void Start()
        {
            Sington<SettingOperation>.Instance().UpdateUnitEvent += UpdateUnit;
            UpdateUnitText();
        }

        void OnDestroy()
        {
            Sington<SettingOperation>.Instance().UpdateUnitEvent -= UpdateUnit;
        }

        void UpdateUnit()
        {
            if (mInputField != null)
            {
                float value = 0;
                // Text that doesn't parse, including empty text, is left as it is; only the label
                // updates.
                if (float.TryParse(mInputField.text, out value))
                {
                    mInputField.text = (value * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                }

                UpdateUnitText();
            }
        }

        void UpdateUnitText()
        {
            if (m_UnitText != null)
            {
                string text = DefaultProperty.UNIT.ToString();
                // Only the exact unit strings m and mm are translated; any other unit is shown
                // unchanged.
                if (m_UseChinese)
                {
                    if (text.Equals("m"))
                    {
                        text = "米";
                    }
                    else if (text.Equals("mm"))
                    {
                        text = "毫米";
                    }
                }

                m_UnitText.text = text;
            }
        }

        public void SetText(float value)
        {
            if (mInputField != null)
            {
                mInputField.text = (value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            }

        }
    }
}
