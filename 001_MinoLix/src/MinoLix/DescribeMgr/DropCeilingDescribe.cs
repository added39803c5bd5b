/*
 * Binds one drop ceiling to an input panel that shows and edits its thickness in millimetres,
 * while the model stores meters. BindView must follow construction: it hooks the end-edit and
 * click handlers, fills the field and places the panel. Clicking the field begins a drop-ceiling
 * 2D action on the attached room and selects the ceiling. A committed value that really changes
 * the thickness ends that action and marks the drop-ceiling operation dirty. The panel sits at the
 * contour vertex with the largest X, and among ties the largest Y.
 */
using MinoLix.DropCeilings;
using PritaDex.OM.GPCWrapper;
using MinoLix.Actions;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.DescribeMgr
{
    public class DropCeilingDescribe
    {
        public delegate Vector2 DelMeterToScreen(Vector2 ptInOpLayer);
        DropCeiling m_AttachDropCeil;
        DelMeterToScreen m_delMeterToScreen;
        GameObject m_goContentPanel;

        InputField m_inputField;

        /// <summary>
        /// Tolerance used when grouping vertices that share the largest X in CalculatePosition.
        /// </summary>
        static float m_fPrecision = 0.01f;
        public static bool m_IsDirty = false;
        public delegate void OnClickEditArea();

        public DropCeilingDescribe(DropCeiling attach, DelMeterToScreen delMeterToScreen)
        {
            m_AttachDropCeil = attach;
            m_delMeterToScreen = delMeterToScreen;
        }

        public void BindView(GameObject panel)
        {
            m_goContentPanel = panel;
            Transform trans_input = m_goContentPanel.transform.Find("InputField");
            m_inputField = trans_input.gameObject.GetComponent<InputField>();
            UIEventListener.AddInputOnEndEdit(m_inputField.gameObject, OnValueChanged);
            UIEventListener.Get(m_inputField.gameObject).onClick = OnClickInputfile;

            // Converts meters to millimetres with no decimals, so 0.25 becomes "250".
            float t = m_AttachDropCeil.Thickness * 1000;
            m_inputField.text = t.ToString("f0");

    		ResetPosition();
        }

        /// <summary>
        /// Takes the extreme vertex of each contour, then the extreme among those picks; returns
        /// without moving the panel when the inner polygon's Contour is null.
        /// </summary>
        public void ResetPosition()
        {
            List<Vertex> lstVer = new List<Vertex>();
            VertexList[] arrVer = m_AttachDropCeil.GetInnerPolygon().Contour;
            if (arrVer == null)
            {
                return;
            }

            for (int i = 0; i < arrVer.Length; i++)
            {
                lstVer.Add(CalculatePosition(arrVer[i].arrVertex));
            }
            Vertex ptIn = CalculatePosition(lstVer);
            Vector2 ptOut = m_delMeterToScreen(ptIn.ToVector2());
            SetPosition(new Vector2((float)ptOut.x, (float)ptOut.y));
        }

        /// <summary>
        /// Divides by the canvas scale factor because anchoredPosition is in unscaled canvas units,
        /// then shifts 5 left and 5 up: scale 2 and (400,300) give (195,155).
        /// </summary>
        public void SetPosition(Vector2 vPos)
        {
            // 缩放父节点会影响子节点的屏幕坐标
            float scale = 1 / m_goContentPanel.GetComponentInParent<Canvas>().scaleFactor;
            (m_goContentPanel.transform as RectTransform).anchoredPosition = vPos * scale + new Vector2(-1, 1) * 5;
        }

        /// <summary>
        /// Takes millimetres with the sign ignored, so -300 becomes 0.3 m. Only a change beyond
        /// IsZeroFloat's tolerance ends the action and marks dirty, but the field is always
        /// rewritten from the stored value.
        /// </summary>
        public void SetThickness(float fThickness)
        {
            float fMeter = Mathf.Abs(fThickness) / 1000;
            bool bDirty = !CGMath.IsZeroFloat(fMeter - m_AttachDropCeil.Thickness);
            m_AttachDropCeil.Thickness = fMeter;
            if (bDirty)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).End(Sington<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                Sington<Game.DropCeilOpera>.Instance().MarkDirty();
            }

            m_inputField.text = (m_AttachDropCeil.Thickness * 1000).ToString("f0");
        }

        public void Show(bool bShow)
        {
    		ResetPosition ();
            m_goContentPanel.SetActive(bShow);
        }

        public void Destroy()
        {
            GameObject.Destroy(m_goContentPanel);
        }

        /// <summary>
        /// Rejects text that does not parse, that exceeds the current floor height in millimetres
        /// by more than 0.001 (a 2.8 m floor allows up to 2800), or that fails IsLessThanMin. On
        /// rejection it restores the field to the current thickness.
        /// </summary>
        void OnValueChanged(string value)
        {
            Floor curFloor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            float t = 0;
            if (!float.TryParse(value, out t) || t - (curFloor.GetHeight() * 1000) > 0.001f || IsLessThanMin(t))
            {
                t = m_AttachDropCeil.Thickness * 1000;
                m_inputField.text = t.ToString("f0");
                return;
            }
            SetThickness(t);
        }

        /// <summary>
        /// Probes the Thickness setter: it assigns the candidate in meters and reports true if the
        /// property reads back a different value. The previous thickness is restored either way, so
        /// the ceiling is unchanged on return.
        /// </summary>
        bool IsLessThanMin(float value)
        {
            float fTemp = m_AttachDropCeil.Thickness;
            float fMeter = Mathf.Abs(value) / 1000;
            m_AttachDropCeil.Thickness = fMeter;
            if (m_AttachDropCeil.Thickness != fMeter)
            {
                m_AttachDropCeil.Thickness = fTemp;
                return true;
            }
            m_AttachDropCeil.Thickness = fTemp;
            return false;
        }

        /// <summary>
        /// Begins the action that SetThickness later ends; selection is skipped when the edit
        /// view's model is not a DropCeilingEditModel.
        /// </summary>
        void OnClickInputfile(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_AttachDropCeil.AttachRoom);
            DropCeilingEditModel model = Sington<UIController>.Instance().GetModel<DropCeilingEditView>() as DropCeilingEditModel;
            if (model == null)
            {
                return;
            }
            model.SetSelectedDropCeil(m_AttachDropCeil);
        }

        /// <summary>
        /// Finds the largest X, keeps the vertices within 0.01 of it, and returns the one with the
        /// largest Y: from (1,0), (1.005,2) and (0,5) it returns (1.005,2). An empty list returns
        /// the (-100000000,-100000000) start value.
        /// </summary>
        Vertex CalculatePosition(List<Vertex> lstVer)
        {
            Vertex ptMaxXMaxY = new Vertex(-100000000, -100000000);

            List<Vertex> lstMaxX = new List<Vertex>();

            double maxx = -100000000;
            for (int i = 0; i < lstVer.Count; ++i)
            {
                if (lstVer[i].X > maxx)
                {
                    maxx = lstVer[i].X;
                }
            }
            for (int i = 0; i < lstVer.Count; ++i)
            {
                if (Mathf.Abs((float)(lstVer[i].X - maxx)) < m_fPrecision)
                {
                    lstMaxX.Add(lstVer[i]);
                }
            }

            double maxy = -100000000;
            for (int i = 0; i < lstMaxX.Count; ++i)
            {
                if (maxy < lstMaxX[i].Y)
                {
                    ptMaxXMaxY = lstMaxX[i];
                    maxy = lstMaxX[i].Y;
                }
            }
            return ptMaxXMaxY;
        }
    }
}
