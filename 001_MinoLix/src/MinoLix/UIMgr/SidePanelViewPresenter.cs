using System.Collections.Generic;
using UnityEngine;
using MinoLix.SidePanel;

namespace MinoLix.UIMgr
{
    public class SidePanelViewPresenter : ViewPresenter
    {
        /// <summary>
        /// The side panel views placed inside this one (a web page in the panel…), found when the
        /// view is bound.
        /// </summary>
        protected List<SidePanelViewPresenter> m_lstChildPanels = new List<SidePanelViewPresenter>();

        protected override void PostInit()
        {
            base.PostInit();

            this.InitCanvas(transform);
            m_lstChildPanels.AddRange(GetComponentsInChildren<SidePanelViewPresenter>(true));
            m_lstChildPanels.Remove(this);
        }

        /// <summary>
        /// Walks up to the root transform and takes its Canvas; m_Canvas becomes null if the root
        /// has none.
        /// </summary>
        public virtual void InitCanvas(Transform tran)
        {

            if (tran.parent != null)
            {
                InitCanvas(tran.parent);
            }
            else
            {
                m_Canvas = tran.GetComponent<Canvas>();
            }
        }

        /// <summary>
        /// The side panel item.
        /// </summary>
        public SidePanelItem SidePanelItem { protected get; set; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <returns>The size.</returns>
        public override Vector2 GetSize()
        {
            if (m_objTransform == null)
            {

                // The size comes from the first child, which must exist and be a RectTransform.
                m_objTransform = gameObject.transform.GetChild(0) as RectTransform;
            }
            return m_objTransform.sizeDelta;
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="size">Size.</param>
        public void SetSize(Vector2 size)
        {
            if (m_objTransform == null)
            {
                m_objTransform = gameObject.transform.GetChild(0) as RectTransform;
            }
            m_objTransform.sizeDelta = size;
            // The new size is recorded for both the 3D and 2D panel entries, keyed by the concrete
            // view type.
            Sington<SidePanelMgr>.Instance().Set3DSidePanelItemSize(GetType(), size);
            Sington<SidePanelMgr>.Instance().Set2DSidePanelItemSize(GetType(), size);
        }


    }

}
