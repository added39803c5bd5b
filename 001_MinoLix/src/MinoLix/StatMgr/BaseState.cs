using UnityEngine;

namespace MinoLix.StatMgr
{
    /// <summary>
    /// Base of every program state. StateMgr makes one instance per state type and keeps it, so a
    /// state keeps its fields between visits. Enter/Exit run on each switch; while current, the
    /// state gets Tick, OnRender and the mouse and key events the views did not take. The handlers
    /// return true when they used the event; the base ones use nothing.
    /// </summary>
    public class BaseState : IEventProcessor
    {
        private int m_nEnterCount = 0;

        /// <summary>
        /// Called when the state becomes current. PreState is the state left (null at the start);
        /// UserData is what the caller of GotoState passed. Overrides call the base first.
        /// </summary>
        public virtual void Enter(BaseState PreState, object UserData)
        {
            m_nEnterCount++;
        }

        /// <summary>
        /// Called when another state takes over; NextState is that state.
        /// </summary>
        public virtual void Exit(BaseState NextState)
        {
        }

        /// <summary>
        /// True during the first visit of this state since the program started.
        /// </summary>
        public bool IsFirstIn()
        {
            return 1 == m_nEnterCount;
        }

        public virtual void Tick(float deltaTime) { }
        public virtual void OnRender() { }
        public virtual bool OnLButtonDown(Vector3 pos) { return false; }
        public virtual bool OnLButtonUp(Vector3 pos) { return false; }
        public virtual bool OnRButtonDown(Vector3 pos) { return false; }
        public virtual bool OnRButtonUp(Vector3 pos) { return false; }
        public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey) { return false; }
        public virtual bool OnMButtonDown(Vector3 pos) { return false; }
        public virtual bool OnMButtonUp(Vector3 pos) { return false; }
        public virtual bool OnMouseScroll(float delta) { return false; }
        public virtual bool OnKeyDown(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnKeyUp(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnKeyHold(KeyCode key, PressedKey eKeyStat) { return false; }
    }
}
