/*
 * Turns clicks on dropdown list items into option indices. On Start, each DropDownItemExt finds
 * the nearest DropDownExt on itself or an ancestor and subscribes that DropDownExt's OnClickItem
 * to its own onClick. A pointer click then passes the item's GameObject up. DropDownExt finds the
 * item's position under the list content and raises onValueUpdate with that position minus one. A
 * click on an item whose Start has not yet run reaches no DropDownExt.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Extention
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    class DropDownExt : MonoBehaviour
    {
        [Serializable]
        public class DropDownUpdateEvent : UnityEvent<int>
        { }
        
        #region custom events
        [SerializeField]
        private DropDownUpdateEvent m_OnValueUpdate = new DropDownUpdateEvent();
        /// <summary>
        ///   <para>A UnityEvent callback for when a option is selected.</para>
        /// </summary>
        public DropDownUpdateEvent onValueUpdate { get { return m_OnValueUpdate; } set { m_OnValueUpdate = value; } }
        #endregion

        /// <summary>
        /// Only children of the content transform are matched, so a GameObject found nowhere among
        /// children 1 and up raises nothing.
        /// </summary>
        public void OnClickItem(GameObject item)
        {
            var contenTransform = this.transform.Find("Dropdown List/Viewport/Content");
            // The list is looked up by path on each click, so it must exist under this object at
            // Dropdown List/Viewport/Content; with only the first child present there is no option
            // to report.
            if (contenTransform == null || contenTransform.childCount<=1)
            {
                return;
            }
            //Attention !!! The first item is '[None]'.
            for (int i = 1; i < contenTransform.childCount; i++)
            {
                if(item==contenTransform.GetChild(i).gameObject)
                {
                    // Clicking child 3 reports option 2.
                    onValueUpdate.Invoke(i-1);
                    break;
                }
            }
        }
    }
    class DropDownItemExt : MonoBehaviour, IPointerClickHandler
    {

        [Serializable]
        public class DropDownItemExtEvent : UnityEvent<GameObject>
        { }

        #region custom events
        [SerializeField]
        private GameObject m_selectBg;
        [SerializeField]
        private DropDownItemExtEvent  m_OnClick= new DropDownItemExtEvent();
        /// <summary>
        ///   <para>A UnityEvent callback for when a option is selected.</para>
        /// </summary>
        public GameObject SelectMark { get { return m_selectBg; } }
        public DropDownItemExtEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        #endregion

        DropDownExt m_dropDownExt;

        void Start()
        {
            m_dropDownExt = transform.GetComponentInParent<DropDownExt>();
            //Auto binding event
            if (m_dropDownExt!=null)
                this.onClick.AddListener(m_dropDownExt.OnClickItem);
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            onClick.Invoke(this.gameObject);
        }
    }
}
