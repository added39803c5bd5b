/*
 * Holds at most one active OperationMode on behalf of one state and forwards every input, render
 * and tick call to it. Goto switches modes: it exits the old mode, then sets the new mode's Parent
 * and enters it. With no active mode, input handlers return false and OnRender and Tick do
 * nothing.
 */
using UnityEngine;

namespace MinoLix.OM
{
    public class OperationManager : IEventProcessor
    {
        private OperationMode m_CurrentMode;
        /// <summary>
        /// The state is assigned as Parent to each mode passed to Goto.
        /// </summary>
        private StatMgr.BaseState m_State;

        public OperationManager(StatMgr.BaseState state)
        {
            this.m_State = state;
        }

        protected OperationMode CurrentMode
        {
            get { return m_CurrentMode; }
        }
        public void Goto(OperationMode mode)
        {
            // The old mode is exited and cleared before the new one enters. Passing the same
            // instance again exits it and then enters it once more.
            if (m_CurrentMode != null)
            {
                m_CurrentMode.Exit();
                m_CurrentMode = null;
            }

            // Passing null just leaves no mode active after the old one exits.
            if (mode != null)
            {
                // Parent is set before Enter, so code in Enter and in later handlers can read the
                // owning state.
                mode.Parent = m_State;
                m_CurrentMode = mode;
                mode.Enter();
            }
        }
        #region IEventProcessor Implementation

        public bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Returns false when no mode is active, and otherwise passes the mode's own result
            // straight back. Every handler below follows this rule.
            return (CurrentMode != null) ? CurrentMode.OnKeyDown(key, eKeyStat) : false;
        }
        public bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            return (CurrentMode != null) ? CurrentMode.OnKeyHold(key, eKeyStat) : false;
        }
        public bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return (CurrentMode != null) ? CurrentMode.OnKeyUp(key, eKeyStat) : false;
        }
        public bool OnLButtonDown(Vector3 pos)
        {
            return (CurrentMode != null) ? CurrentMode.OnLButtonDown(pos) : false;
        }
        public bool OnLButtonUp(Vector3 pos)
        {
            return (CurrentMode != null) ? CurrentMode.OnLButtonUp(pos) : false;
        }
        public bool OnMButtonDown(Vector3 pos)
        {
            return (CurrentMode != null) ? CurrentMode.OnMButtonDown(pos) : false;
        }
        public bool OnMButtonUp(Vector3 pos)
        {
            return (CurrentMode != null) ? CurrentMode.OnMButtonUp(pos) : false;
        }
        public bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return (CurrentMode != null) ? CurrentMode.OnMouseMove(pos, ePressedKey) : false;
        }
        public bool OnMouseScroll(float delta)
        {
            return (CurrentMode != null) ? CurrentMode.OnMouseScroll(delta) : false;
        }
        public bool OnRButtonDown(Vector3 pos)
        {
            return (CurrentMode != null) ? CurrentMode.OnRButtonDown(pos) : false;
        }
        public bool OnRButtonUp(Vector3 pos)
        {
            return (CurrentMode != null) ? CurrentMode.OnRButtonUp(pos) : false;
        }
        /// <summary>
        /// Rendering and ticking return nothing, so without a mode they are simply skipped.
        /// </summary>
        public void OnRender()
        {
            if (CurrentMode != null) CurrentMode.OnRender();
        }

        public void Tick(float deltaTime)
        {
            if (CurrentMode != null) CurrentMode.Tick(deltaTime);
        }

        #endregion // IEventProcessor Implementation
    }
}
