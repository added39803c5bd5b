// Stand-in for Unity's UnityEngine.UI.Selectable and its transition data (engine stand-in, UI
// half): the interactable state and the looks a control would take; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Colours of a control's states.</summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public float colorMultiplier { get; set; }
    }

    /// <summary>Sprites of a control's states.</summary>
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    /// <summary>
    /// Base of the controls: whether the user may use them, and how their states look. A press
    /// lands on the control itself (so that its click is sent to it) and selects it.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private ColorBlock m_Colors;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private bool m_Interactable = true;
        private Graphic m_TargetGraphic;

        /// <summary>Whether the control reacts to the user.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>The graphic that shows the state; null when not set.</summary>
        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
            set { m_SpriteState = value; }
        }

        /// <summary>
        /// A control on a placeholder (which stands for unwritten prefab data) shows its state with
        /// its own Image, the graphic Unity's editor assigns to a new control.
        /// </summary>
        protected virtual void Awake()
        {
            if (m_TargetGraphic == null && gameObject.m_bPlaceholder)
            {
                m_TargetGraphic = gameObject.GetComponent<Image>();
            }
        }

        /// <summary>True while the control is interactable.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        /// <summary>A left press on an interactable control makes it the selected object.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
