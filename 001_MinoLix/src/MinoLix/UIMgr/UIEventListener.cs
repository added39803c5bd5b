using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// Turns the pointer events the event system delivers to a UI object into plain callbacks
    /// taking that object: Get(go) gives the object's listener (adding one when missing), and a
    /// view sets onClick, onDown, onUp, onEnter or onExit. An unset callback ignores its event.
    /// The static Add* helpers hook an InputField's end of edit or a Slider's value change on an
    /// object; each call replaces the object's earlier callback and null removes it.
    /// </summary>
    public class UIEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void VoidDelegate(GameObject go);
        public delegate void InputOnEndEdit(string strValue);
        public delegate void InputOnEndEditWithObj(GameObject go, string strValue);
        public delegate void InputOnEndEditWithData(string strValue, object userData);
        public delegate void SliderOnValueChanged(float fValue);

        public VoidDelegate onClick;
        public VoidDelegate onDown;
        public VoidDelegate onUp;
        public VoidDelegate onEnter;
        public VoidDelegate onExit;

        /// <summary>
        /// Free data a view keeps with the object (e.g. which item a button stands for).
        /// </summary>
        public object m_UserData;

        private InputOnEndEdit m_cbEndEdit;
        private InputOnEndEditWithObj m_cbEndEditWithObj;
        private InputOnEndEditWithData m_cbEndEditWithData;
        private object m_EndEditData;
        private SliderOnValueChanged m_cbSlider;
        private bool m_bInputHooked = false;
        private bool m_bSliderHooked = false;

        /// <summary>
        /// The listener of go, added on first use.
        /// </summary>
        public static UIEventListener Get(GameObject go)
        {
            UIEventListener listener = go.GetComponent<UIEventListener>();
            if (null == listener)
            {
                listener = go.AddComponent<UIEventListener>();
            }
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (null != onClick) onClick(gameObject);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (null != onDown) onDown(gameObject);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (null != onUp) onUp(gameObject);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (null != onEnter) onEnter(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (null != onExit) onExit(gameObject);
        }

        /// <summary>
        /// Calls cb with the text when the InputField on go ends editing; without cb, clears the
        /// handler set before.
        /// </summary>
        public static void AddInputOnEndEdit(GameObject go, InputOnEndEdit cb = null)
        {
            UIEventListener listener = Get(go);
            listener.m_cbEndEdit = cb;
            listener.HookInput();
        }

        /// <summary>
        /// Like AddInputOnEndEdit, but cb also gets the object.
        /// </summary>
        public static void AddInputOnEndEditWithObj(GameObject go, InputOnEndEditWithObj cb)
        {
            UIEventListener listener = Get(go);
            listener.m_cbEndEditWithObj = cb;
            listener.HookInput();
        }

        /// <summary>
        /// Like AddInputOnEndEdit, but cb also gets userData.
        /// </summary>
        public static void AddInputOnEndEditWithData(GameObject go, InputOnEndEditWithData cb, object userData)
        {
            UIEventListener listener = Get(go);
            listener.m_cbEndEditWithData = cb;
            listener.m_EndEditData = userData;
            listener.HookInput();
        }

        /// <summary>
        /// Calls cb with the new value when the Slider on go changes.
        /// </summary>
        public static void AddSliderOnValueChanged(GameObject go, SliderOnValueChanged cb)
        {
            UIEventListener listener = Get(go);
            listener.m_cbSlider = cb;
            if (!listener.m_bSliderHooked)
            {
                Slider slider = go.GetComponent<Slider>();
                if (null == slider)
                {
                    Debug.LogError("[UIEventListener] " + go.name + " has no Slider.");
                    return;
                }
                listener.m_bSliderHooked = true;
                slider.onValueChanged.AddListener(listener.OnSliderChanged);
            }
        }

        private void HookInput()
        {
            if (m_bInputHooked)
            {
                return;
            }
            InputField input = GetComponent<InputField>();
            if (null == input)
            {
                Debug.LogError("[UIEventListener] " + name + " has no InputField.");
                return;
            }
            m_bInputHooked = true;
            input.onEndEdit.AddListener(OnInputEndEdit);
        }

        private void OnInputEndEdit(string strValue)
        {
            if (null != m_cbEndEdit) m_cbEndEdit(strValue);
            if (null != m_cbEndEditWithObj) m_cbEndEditWithObj(gameObject, strValue);
            if (null != m_cbEndEditWithData) m_cbEndEditWithData(strValue, m_EndEditData);
        }

        private void OnSliderChanged(float fValue)
        {
            if (null != m_cbSlider) m_cbSlider(fValue);
        }
    }
}
