/*
 * Base class for the modes that OperationManager runs. Enter and Exit are empty hooks called when
 * a mode is switched in and out. Every input handler returns true unless a subclass overrides it,
 * and OnRender and Tick do nothing. It also keeps a list of observers that Notify calls in turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{
    /// <summary>
    /// Provide a basic operation to the state machine.
    /// </summary>
    public class OperationMode : IEventProcessor, IObserved
    {
        private List<IObserver> m_Observers = new List<IObserver>();
        private StatMgr.BaseState m_Parent;
        /// <summary>
        /// OperationManager.Goto assigns this before calling Enter.
        /// </summary>
        public StatMgr.BaseState Parent { get { return m_Parent; } set { m_Parent = value; } }
        internal virtual void Enter() { }
        internal virtual void Exit() { }

        #region IEventProcessor members

        /// <summary>
        /// The default result for every input handler is true, and OperationManager passes it back
        /// unchanged.
        /// </summary>
        public virtual bool OnKeyDown(KeyCode key, PressedKey eKeyStat) { return true; }
        public virtual bool OnKeyHold(KeyCode key, PressedKey eKeyStat) { return true; }
        public virtual bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        { return true; }

        public virtual bool OnLButtonDown(Vector3 pos) { return true; }

        public virtual bool OnLButtonUp(Vector3 pos) { return true; }

        public virtual bool OnMButtonDown(Vector3 pos) { return true; }

        public virtual bool OnMButtonUp(Vector3 pos) { return true; }

        public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey) { return true; }

        public virtual bool OnMouseScroll(float delta) { return true; }

        public virtual bool OnRButtonDown(Vector3 pos) { return true; }

        public virtual bool OnRButtonUp(Vector3 pos) { return true; }

        public virtual void OnRender() { }

        public virtual void Tick(float deltaTime) { }

        #endregion // IEventProcessor members

        #region IObserved Implementation

        public void AddObserver(IObserver observer)
        {
            // A null observer is ignored.
            if (observer != null)
            {
                PritaDex.Utility.StaticFuncs.ListAddUnique<IObserver>(ref m_Observers, observer);
            }
        }

        public void Notify(ObservedEvent e)
        {
            // Iterating over a copy means an observer that adds or removes observers inside
            // OnNotify does not shift this loop. The call goes to the observers registered when
            // Notify began.
            var list = new List<IObserver>(m_Observers);
            for (int i = 0; i < list.Count; ++i)
            {
                // This null check skips any null entry in the list.
                if (list[i] != null)
                {
                    list[i].OnNotify(this, e);
                }
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            if (observer != null)
            {
                // List.Remove deletes only the first matching entry and does nothing if the
                // observer is absent.
                m_Observers.Remove(observer);
            }
        }

        #endregion // IObserved Implementation
    }
}
