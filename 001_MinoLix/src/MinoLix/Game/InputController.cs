using System;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MinoLix.Game
{
    /// <summary>
    /// Reads the mouse and keyboard once a frame (Tick, from the game loop) and hands each event
    /// first to the views (UIController, top view first) and, when no view used it, to the current
    /// state. Also answers where the mouse is, how far it moved this frame and which buttons and
    /// modifier keys are held.
    /// </summary>
    public class InputController : Sington<InputController>
    {
        private static readonly KeyCode[] s_AllKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        private Vector2 m_vMousePos = Vector2.zero;
        private Vector2 m_vMouseDelta = Vector2.zero;
        private bool m_bFirstTick = true;
        /// <summary>
        /// Per mouse button (left, right, middle): its last press went to the UI, so neither that
        /// press nor its release is handed to the views and the state.
        /// </summary>
        private readonly bool[] m_abPressOnUI = new bool[3];

        public Vector2 GetMousePos()
        {
            return m_vMousePos;
        }

        /// <summary>
        /// How far the mouse moved since the last Tick, in pixels; zero on the first frame.
        /// </summary>
        public Vector2 GetMouseMoveDelta()
        {
            return m_vMouseDelta;
        }

        public bool OnCtrlKeyState
        {
            get { return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl); }
        }

        public bool OnAltKeyState
        {
            get { return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt); }
        }

        /// <summary>
        /// The held mouse buttons as PressedKey bits (PK_None when none).
        /// </summary>
        public PressedKey GetMouseKeyState()
        {
            PressedKey eKey = PressedKey.PK_None;
            if (Input.GetMouseButton(0)) eKey |= PressedKey.PK_LeftMouseButton;
            if (Input.GetMouseButton(1)) eKey |= PressedKey.PK_RightMouseButton;
            if (Input.GetMouseButton(2)) eKey |= PressedKey.PK_MiddleMouseButton;
            return eKey;
        }

        /// <summary>
        /// The held Ctrl, Shift and Alt keys as PressedKey bits (PK_None when none).
        /// </summary>
        public PressedKey GetKeyState()
        {
            PressedKey eKey = PressedKey.PK_None;
            if (Input.GetKey(KeyCode.LeftControl)) eKey |= PressedKey.PK_LeftCtrl;
            if (Input.GetKey(KeyCode.RightControl)) eKey |= PressedKey.PK_RightCtrl;
            if (Input.GetKey(KeyCode.LeftShift)) eKey |= PressedKey.PK_LeftShift;
            if (Input.GetKey(KeyCode.RightShift)) eKey |= PressedKey.PK_RightShift;
            if (Input.GetKey(KeyCode.LeftAlt)) eKey |= PressedKey.PK_LeftAlt;
            if (Input.GetKey(KeyCode.RightAlt)) eKey |= PressedKey.PK_RightAlt;
            return eKey;
        }

        /// <summary>
        /// Reads this frame's input and delivers its events: buttons down, then up, movement,
        /// scroll, then keys. A press made with the pointer over the UI (EventSystem
        /// IsPointerOverGameObject) belongs to the UI: neither it nor its release is delivered. A key event carries the other modifier keys held, not the key itself:
        /// holding Ctrl alone gives its hold events PK_None, holding Ctrl and Shift gives Shift's
        /// PK_LeftCtrl.
        /// </summary>
        public void Tick()
        {
            Vector2 vPos = Input.mousePosition;
            m_vMouseDelta = m_bFirstTick ? Vector2.zero : vPos - m_vMousePos;
            m_vMousePos = vPos;
            m_bFirstTick = false;
            Vector3 pos = vPos;

            bool bOverUI = null != EventSystem.current && EventSystem.current.IsPointerOverGameObject();
            for (int i = 0; i < m_abPressOnUI.Length; i++)
            {
                if (Input.GetMouseButtonDown(i))
                {
                    m_abPressOnUI[i] = bOverUI;
                }
            }
            if (Input.GetMouseButtonDown(0) && !m_abPressOnUI[0]) Deliver(p => p.OnLButtonDown(pos));
            if (Input.GetMouseButtonDown(1) && !m_abPressOnUI[1]) Deliver(p => p.OnRButtonDown(pos));
            if (Input.GetMouseButtonDown(2) && !m_abPressOnUI[2]) Deliver(p => p.OnMButtonDown(pos));
            if (Input.GetMouseButtonUp(0) && !m_abPressOnUI[0]) Deliver(p => p.OnLButtonUp(pos));
            if (Input.GetMouseButtonUp(1) && !m_abPressOnUI[1]) Deliver(p => p.OnRButtonUp(pos));
            if (Input.GetMouseButtonUp(2) && !m_abPressOnUI[2]) Deliver(p => p.OnMButtonUp(pos));
            if (m_vMouseDelta != Vector2.zero)
            {
                PressedKey eState = GetMouseKeyState() | GetKeyState();
                Deliver(p => p.OnMouseMove(pos, eState));
            }
            float fScroll = Input.GetAxis("Mouse ScrollWheel");
            if (fScroll != 0f)
            {
                Deliver(p => p.OnMouseScroll(fScroll));
            }
            PressedKey eHeld = GetKeyState();
            for (int i = 0; i < s_AllKeys.Length; i++)
            {
                KeyCode key = s_AllKeys[i];
                if ((int)key >= (int)KeyCode.Mouse0 && (int)key <= (int)KeyCode.Mouse0 + 6)
                {
                    continue;
                }
                PressedKey eKeyStat = eHeld & ~ModifierOf(key);
                if (Input.GetKeyDown(key)) Deliver(p => p.OnKeyDown(key, eKeyStat));
                else if (Input.GetKeyUp(key)) Deliver(p => p.OnKeyUp(key, eKeyStat));
                else if (Input.GetKey(key)) Deliver(p => p.OnKeyHold(key, eKeyStat));
            }
        }

        /// <summary>
        /// The PressedKey bit of a modifier key; PK_None for any other key.
        /// </summary>
        private static PressedKey ModifierOf(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.LeftControl: return PressedKey.PK_LeftCtrl;
                case KeyCode.RightControl: return PressedKey.PK_RightCtrl;
                case KeyCode.LeftShift: return PressedKey.PK_LeftShift;
                case KeyCode.RightShift: return PressedKey.PK_RightShift;
                case KeyCode.LeftAlt: return PressedKey.PK_LeftAlt;
                case KeyCode.RightAlt: return PressedKey.PK_RightAlt;
                default: return PressedKey.PK_None;
            }
        }

        /// <summary>
        /// Offers the event to the views, then to the current state when no view used it.
        /// </summary>
        private void Deliver(Func<IEventProcessor, bool> handler)
        {
            if (Sington<UIController>.Instance().ProcessEvent(handler))
            {
                return;
            }
            BaseState state = Sington<StateMgr>.Instance().GetCurState();
            if (null != state)
            {
                handler(state);
            }
        }
    }
}
