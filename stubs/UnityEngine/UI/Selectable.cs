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
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        /// <summary>Unity's default colours.</summary>
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    /// <summary>Sprites of a control's states.</summary>
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    /// <summary>Base of the controls: whether the user may use them, and how their states look.</summary>
    public class Selectable : UIBehaviour
    {
        /// <summary>How the control shows its state.</summary>
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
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

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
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

        /// <summary>The target graphic when it is an Image, else null.</summary>
        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        /// <summary>True while the control is interactable.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        /// <summary>Makes this control the event system's selected object.</summary>
        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }
}
