/*
 * Draws one read-only length label: a prefab with a text and a line image, stretched along a
 * segment's screen projection and placed beside its midpoint. Init instantiates the prefab once
 * under the given canvas, SetVector stores the endpoints and calls Refresh, and OnDestory removes
 * the instance. Refresh follows the same sizing, offset and angle steps as
 * LengthInputView.Refresh, except that the offset is taken from the panel's parent.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Tool;

namespace MinoLix.Draw2D
{
    public class LengthLabel
    {
        private GameObject      m_Panel;
        private Text            m_Label;
        private Image           m_LineImg;
        private RectTransform   m_LineRectTransform;

        private DelMeterToScreen   m_delMeterToScreen;
        private Vector2            m_vStart = Vector2.zero;
        private Vector2            m_vEnd   = Vector2.zero;
        private float m_fDistance = 30f;

        public LengthLabel(float fDis)
        {
            m_fDistance = fDis;
        }

        public void Init(string resPath, Transform canvas, DelMeterToScreen delMeterToScreen)
        {
            // Only the first Init call takes effect; later calls keep the first prefab, canvas and
            // delegate.
            if (m_Panel == null)
            {
                GameObject prefab = Resources.Load<GameObject>(resPath);
                m_Panel = GameObject.Instantiate(prefab);
                if (m_Panel != null)
                {
                    // Requires prefab children named "LabelBackImg", with a Text somewhere below
                    // it, and "LineImg".
                    m_Label = m_Panel.transform.Find("LabelBackImg").GetComponentInChildren<Text>();
                    m_LineImg = m_Panel.transform.Find("LineImg").GetComponent<Image>();
                    m_LineRectTransform = m_LineImg.GetComponent<RectTransform>();
                    m_Panel.transform.SetParent(canvas);
                    // Resets the scale because SetParent keeps the world scale, which would
                    // otherwise leave the label scaled by the canvas.
                    m_Panel.transform.localScale = Vector3.one;
                    m_delMeterToScreen = delMeterToScreen;
                }
            }
        }

        public void SetVector(Vector2 vStart, Vector2 vEnd)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;
            Refresh();
        }

        public void Refresh()
        {
            if (m_delMeterToScreen == null)
            {
                // Without a delegate from Init, the label borrows the one held by the
                // LengthLabelView registered with UIController. If that is also null, the label is
                // left unchanged.
                m_delMeterToScreen = Sington<UIController>.Instance().GetView<LengthLabelView>().MeterToScreen;
                if (m_delMeterToScreen == null)
                {
                    return;
                }
            }
            float fLength = Vector2.Distance(m_vStart, m_vEnd);
            m_Label.text = (fLength * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS) + DefaultProperty.UNIT;

            Vector2 vS = m_delMeterToScreen(m_vStart);
            Vector2 vE = m_delMeterToScreen(m_vEnd);
            float fDist = Vector2.Distance(vS, vE);

            if (m_LineRectTransform != null)
            {
                m_LineRectTransform.sizeDelta = new Vector2(fDist, m_LineRectTransform.sizeDelta.y);
            }

            Vector2 vNormal = CGMath.VectorNormal(vE - vS);
            Vector2 vCenter = (vS + vE) / 2;

            Vector3 vParentPos = m_Panel.transform.parent.position;
            // Uses the parent's position because localPosition is relative to the parent.
            m_Panel.transform.localPosition = vCenter - new Vector2(vParentPos.x, vParentPos.y) + vNormal * m_fDistance;

            Vector2 vDir = (m_vEnd - m_vStart).normalized;

            // Uses the same mapping as LengthInputView: a direction and its reverse get the same
            // angle, so (1,1) and (-1,-1) both give -45.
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
            m_Panel.transform.localRotation = Quaternion.identity;
            m_Panel.transform.Rotate(Vector3.forward, fAngle);
        }

        public void OnDestory()
        {
            if (m_Panel != null)
            {
                // The panel reference is not cleared after destruction.
                GameObject.Destroy(m_Panel);
            }
        }
    }
}
