/*
 * Keeps a list of LengthLabel instances parented under this view and places them from pairs of
 * endpoints. Init sets the prefab path, falling back to a default when it is empty, and the
 * screen-mapping delegate handed to each new label. The setter methods create labels on demand;
 * showing the view refreshes them all, and hiding it destroys them all. Endpoints must therefore
 * be set again after the view is hidden and shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game;

namespace MinoLix.Draw2D
{
    public class LengthLabelView : ViewPresenter
    {
        protected string m_strLengthLabelPath = "Prefab/Models/LengthLabelPanel";
        protected DelMeterToScreen m_delMeterToScreen;
        protected List<LengthLabel> m_lstLengthLabel = new List<LengthLabel>();

        /// <summary>
        /// LengthLabel.Refresh also reads this as a fallback when a label has no delegate of its
        /// own.
        /// </summary>
        public DelMeterToScreen MeterToScreen
        {
            get { return m_delMeterToScreen; }
        }

        public void Init(DelMeterToScreen delMeterToScreen, string prefabPath)
        {
            m_delMeterToScreen = delMeterToScreen;
            if (string.IsNullOrEmpty(prefabPath))
            {
                m_strLengthLabelPath = "Prefab/Models/LengthLabelPanel";
            }
            else
            {
                m_strLengthLabelPath = prefabPath;
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            RefreshAllLengthLabel();
        }

        protected override void OnHide()
        {
            base.OnHide();
            ClearAllLengthLabel();
        }

        /// <summary>
        /// Labels created before Init receive a null delegate and fall back to MeterToScreen in
        /// Refresh.
        /// </summary>
        protected void CreateOneLabel(float fDis = 30f)
        {
            LengthLabel temp = new LengthLabel(fDis);
            temp.Init(m_strLengthLabelPath, this.transform, m_delMeterToScreen);
            m_lstLengthLabel.Add(temp);
        }

        public void SetVector(Vector2 vStart, Vector2 vEnd, float fDis = 30f)
        {
            // Index 0 is created on first use. fDis applies only at that point, so an existing
            // label keeps its distance.
            if (m_lstLengthLabel.Count <= 0)
            {
                CreateOneLabel(fDis);
            }
            m_lstLengthLabel[0].SetVector(vStart, vEnd);
        }

        public void SetVectorByIndex(int index, Vector2 vStart, Vector2 vEnd, float fDis = 30f)
        {
            // Fills the list up to index. For example, with no labels, index 2 creates three, all
            // using fDis, and only the last gets these endpoints while the others keep zero
            // vectors.
            if (m_lstLengthLabel.Count < index + 1)
            {
                int nAddCount = index + 1 - m_lstLengthLabel.Count;
                for (int i = 0; i < nAddCount; ++i)
                {
                    CreateOneLabel(fDis);
                }
            }
            m_lstLengthLabel[index].SetVector(vStart, vEnd);
        }

        /// <summary>
        /// Always appends a new label, unlike SetVector, which reuses index 0.
        /// </summary>
        public void AddVector(Vector2 vStart, Vector2 vEnd, float fDis = 30f)
        {
            CreateOneLabel(fDis);
            m_lstLengthLabel[m_lstLengthLabel.Count - 1].SetVector(vStart, vEnd);
        }

        public void RefreshAllLengthLabel()
        {
            for (int i = 0; i < m_lstLengthLabel.Count; ++i)
            {
                m_lstLengthLabel[i].Refresh();
            }
        }

        protected void ClearAllLengthLabel()
        {
            // Each label's panel is destroyed before the list is emptied, so no panel outlives its
            // entry.
            for (int i = m_lstLengthLabel.Count - 1; i >= 0; --i)
            {
                m_lstLengthLabel[i].OnDestory();
            }
            m_lstLengthLabel.Clear();
        }
    }
}
