/*
 * Shows a segment's length as an editable label beside a dimension line, and lets the user type a
 * new length on the keyboard. Init supplies two delegates: one maps segment points to screen
 * points, and the other receives an accepted length. SetVector stores the endpoints and calls
 * Refresh, which places and rotates the panel. Key-down starts an edit that clears the buffer, and
 * key-up appends digits, a point or a backspace to m_strValue. Enter parses the buffer,
 * range-checks it, passes it to the length delegate and ends the edit.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.OM;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.HUD;

namespace MinoLix.Draw2D
{
    public class LengthInputView : ViewPresenter
    {
        [SerializeField] protected GameObject m_Panel;
        [SerializeField] protected InputField m_InputField;
        [SerializeField] protected Image m_LineImg;

        /// <summary>
        /// Holds the typed or formatted number without the unit suffix, which only the input field
        /// text carries.
        /// </summary>
        protected string  m_strValue = string.Empty;

        protected DelMeterToScreen m_delMeterToScreen;
        protected DelSetLength     m_delSetLength;
        protected Vector2          m_vStart  = Vector2.zero;
        protected Vector2          m_vEnd    = Vector2.zero;
        /// <summary>
        /// Both limits are compared after dividing by DefaultProperty.UNIT_RATIO, so they use the
        /// same units as the distance between m_vStart and m_vEnd. The lower bound is exclusive and
        /// the upper bound is inclusive.
        /// </summary>
        protected float            m_fMaxLimit = 10f;
        protected float            m_fMinLimit = 0.12f;
        /// <summary>
        /// Screen-space offset of the panel from the line's midpoint, measured along the line's
        /// normal; SetVector overwrites it.
        /// </summary>
        private float m_fDistance = 30f;

        /// <summary>
        /// True between StartEdit and EndEdit; while it is set, Refresh leaves m_strValue and the
        /// field text untouched.
        /// </summary>
        protected bool             m_bEdit;
        protected RectTransform    m_LineRectTransform;

        protected override void PostInit()
        {
            base.PostInit();
            // Cached here because Refresh returns early while this transform is null.
            m_LineRectTransform = m_LineImg.GetComponent<RectTransform>();
        }

        protected override void OnShow()
        {
            base.OnShow();
            Refresh();
        }

        public void Init(DelMeterToScreen delMeterToScreen, DelSetLength delSetLength)
        {
            m_delMeterToScreen = delMeterToScreen;
            m_delSetLength     = delSetLength;
        }

        public void SetVector(Vector2 vStart, Vector2 vEnd, float fDis=30f)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;
            m_fDistance = fDis;
            Refresh();
        }

        public void Refresh()
        {
            // Refresh does nothing until Init has supplied the mapping delegate and PostInit has
            // cached the line transform.
            if (m_delMeterToScreen == null || m_LineRectTransform == null)
            {
                return;
            }
            if (!m_bEdit)
            {
                float length = Vector2.Distance(m_vStart, m_vEnd);
                // The format string comes from DefaultProperty.UNIT_DECIMAL_DIGITS. The unit is
                // appended only to the field text, so m_strValue holds just the number.
                m_strValue = (length * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_InputField.text = m_strValue + DefaultProperty.UNIT;
            }

            Vector2 vS = m_delMeterToScreen(m_vStart);
            Vector2 vE = m_delMeterToScreen(m_vEnd);
            float fDist = Vector2.Distance(vS, vE);

            // Only the width follows the screen-space length; the height from the layout is kept.
            m_LineRectTransform.sizeDelta = new Vector2(fDist, m_LineRectTransform.sizeDelta.y);

            Vector2 vNormal = CGMath.VectorNormal(vE - vS);
            Vector2 vCenter = (vS + vE) / 2;
            // Subtracting this view's position expresses the screen-space midpoint relative to
            // this view. The normal times m_fDistance then moves the panel off the line.
            m_Panel.transform.localPosition = vCenter - new Vector2(transform.position.x, transform.position.y) + vNormal * m_fDistance;

            Vector2 vDir = (m_vEnd - m_vStart).normalized;
            // Vector2.Angle is unsigned (0 to 180), and the branches below give a direction and
            // its reverse the same rotation. Traced: (1,1) gives 45 then -45, and (-1,-1) gives
            // 135 then -45. Likewise (-1,1) gives 135 then 45, (1,-1) stays 45, and (0,1) and
            // (0,-1) both give 90.
            float fAngle = Vector2.Angle(vDir, Vector2.right);
            if (vDir.y > 0)
            {
                if (vDir.x > 0)
                {
                    fAngle = -fAngle;
                }
                else
                {
                    fAngle = 180 - fAngle;
                }
            }
            else
            {
                if (vDir.x < 0)
                {
                    fAngle = -(180 - fAngle);
                }
            }
            // Resetting the rotation first makes Rotate set an absolute angle instead of adding to
            // the previous one.
            m_Panel.transform.localRotation = Quaternion.identity;
            m_Panel.transform.Rotate(Vector3.forward, fAngle);
        }

        /// <summary>
        /// Parses with the invariant culture, so the "." added by SetStrValueByKey is the decimal
        /// separator. An empty or unparsable string returns false with no message, and an
        /// out-of-range value logs a message and returns false. On success, length is converted
        /// back by dividing by UNIT_RATIO.
        /// </summary>
        protected bool IsStrValueAvailable(out float length)
        {
            if (float.TryParse(m_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out length))
            {
                if (length / DefaultProperty.UNIT_RATIO > m_fMinLimit && length / DefaultProperty.UNIT_RATIO <= m_fMaxLimit)
                {
                    length = length / DefaultProperty.UNIT_RATIO;
                    return true;
                }
                else
                {
                    Sington<UIHelper>.Instance().LogMessage(string.Format("输入超出限制"), MessageColor.Black);
                }
            }

            return false;
        }

        protected void StartEdit()
        {
            // The field keeps showing the old text until the first key-up writes the new buffer.
            m_strValue = string.Empty;
            // Grey text marks edit mode; EndEdit restores black.
            m_InputField.textComponent.color = new Color(0.3f, 0.3f, 0.3f);
            m_bEdit = true;
        }

        public void EndEdit()
        {
            m_InputField.textComponent.color = Color.black;
            m_bEdit = false;
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Ending the edit on hide means the next Refresh shows the computed length instead of
            // a half-typed value.
            EndEdit();
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Any key other than Enter starts an edit, but only when a length delegate exists;
            // Enter is handled on key-up. Returning false leaves the key unconsumed.
            if (KeyCode.Return != key && KeyCode.KeypadEnter != key)
            {
                if (m_delSetLength != null)
                {
                    if (!m_bEdit)
                    {
                        StartEdit();
                    }
                }
            }
            return false;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // While OpVertexManager reports measuring, every key-up is consumed without touching
            // the text.
            if (Sington<OpVertexManager>.Instance().IsMeasure())
                return true;

            if (KeyCode.Return == key || KeyCode.KeypadEnter == key)
            {
                float length;
                // If no edit happened, m_strValue still holds the formatted current length, so
                // pressing Enter submits that value again.
                if (IsStrValueAvailable(out length))
                {
                    if (m_delSetLength != null)
                    {
                        m_delSetLength(length);
                    }
                }

                EndEdit();
                // With m_bEdit cleared, Refresh rewrites the field from the current endpoints,
                // replacing the typed text.
                Refresh();
                return true;
            }
            else
            {
                if (m_delSetLength != null && SetStrValueByKey(key))
                {
                    // When Backspace empties the buffer, the field is not rewritten and keeps its
                    // last text.
                    if (!string.IsNullOrEmpty(m_strValue))
                    {
                        m_InputField.text = m_strValue + DefaultProperty.UNIT;
                    }
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Applies one key to m_strValue and reports whether it was taken as an edit. Backspace
        /// always returns true, even on an empty buffer. A second "." and any unlisted key return
        /// false.
        /// </summary>
        protected bool SetStrValueByKey(KeyCode key)
        {
            string setValue = null;
            switch (key)
            {
                case KeyCode.Keypad1:
                case KeyCode.Alpha1:
                    setValue = "1";
                    break;
                case KeyCode.Keypad2:
                case KeyCode.Alpha2:
                    setValue = "2";
                    break;
                case KeyCode.Keypad3:
                case KeyCode.Alpha3:
                    setValue = "3";
                    break;
                case KeyCode.Keypad4:
                case KeyCode.Alpha4:
                    setValue = "4";
                    break;
                case KeyCode.Keypad5:
                case KeyCode.Alpha5:
                    setValue = "5";
                    break;
                case KeyCode.Keypad6:
                case KeyCode.Alpha6:
                    setValue = "6";
                    break;
                case KeyCode.Keypad7:
                case KeyCode.Alpha7:
                    setValue = "7";
                    break;
                case KeyCode.Keypad8:
                case KeyCode.Alpha8:
                    setValue = "8";
                    break;
                case KeyCode.Keypad9:
                case KeyCode.Alpha9:
                    setValue = "9";
                    break;
                case KeyCode.Keypad0:
                case KeyCode.Alpha0:
                    setValue = "0";
                    break;
                case KeyCode.Period:
                case KeyCode.KeypadPeriod:
                    // Only one decimal point is allowed; the break leaves setValue null, so the
                    // method returns false.
                    if (m_strValue.IndexOf(".") != -1)
                    {
                        break;
                    }
                    if (m_strValue.Length > 0)
                    {
                        setValue = ".";
                    }
                    else
                    {
                        // A leading point becomes "0.", so typing ".5" yields "0.5".
                        setValue = "0" + ".";
                    }
                    break;
                case KeyCode.Backspace:
                    if (m_strValue.Length > 0)
                    {
                        m_strValue = m_strValue.Remove(m_strValue.Length - 1, 1);
                    }
                    return true;
                default:
                    break;
            }

            if (setValue != null)
            {
                // A lone "0" is replaced by the next digit but kept before a point. For example,
                // keys 0,0,7 give "0", "0", "7", and keys 0,. give "0.".
                if (string.IsNullOrEmpty(m_strValue) ||
                    (m_strValue.Length == 1 && m_strValue[0] == '0' && setValue != "."))
                {
                    m_strValue = setValue;
                }
                else
                {
                    m_strValue += setValue;
                }
                return true;
            }
            return false;
        }
    }
}
