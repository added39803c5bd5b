using System;
using System.Collections.Generic;
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.StatMgr
{
    /// <summary>
    /// Holds the current program state and switches between states. GotoState switches at once:
    /// the current state's Exit, then the game loop's DuringStateChanging, then the new state's
    /// Enter with the old one as PreState. GotoStateAsync only records the request; the switch is
    /// made at the start of the next Tick, and of several requests before that Tick the last
    /// wins. Each state type has one instance, made on first use.
    /// </summary>
    public class StateMgr : Sington<StateMgr>
    {
        private BaseState m_CurState = null;
        private BaseState m_PreState = null;
        private BaseGameLoop m_GameLoop = null;
        private Dictionary<Type, BaseState> m_dicStates = new Dictionary<Type, BaseState>();

        private bool m_bPending = false;
        private Type m_PendingType = null;
        private object m_PendingData = null;

        /// <summary>
        /// Sets the loop told about each switch (DuringStateChanging); null tells nobody.
        /// </summary>
        public void Init(BaseGameLoop loop)
        {
            m_GameLoop = loop;
        }

        public BaseState GetCurState()
        {
            return m_CurState;
        }

        /// <summary>
        /// The state left by the last switch; null before the second state.
        /// </summary>
        public BaseState GetPreState()
        {
            return m_PreState;
        }

        /// <summary>
        /// Switches now. A type that is not a BaseState is logged and ignored. Going to the current
        /// state's type exits and enters it again.
        /// </summary>
        public void GotoState(Type stateType, object UserData = null)
        {
            BaseState newState = GetState(stateType);
            if (null == newState)
            {
                Debug.LogError("[StateMgr.GotoState] invalid state type: " + stateType);
                return;
            }
            BaseState oldState = m_CurState;
            if (null != oldState)
            {
                oldState.Exit(newState);
            }
            if (null != m_GameLoop)
            {
                m_GameLoop.DuringStateChanging(oldState, newState);
            }
            m_PreState = oldState;
            m_CurState = newState;
            newState.Enter(oldState, UserData);
        }

        /// <summary>
        /// Asks for a switch at the start of the next Tick; safe to call from inside a state's
        /// Enter, Exit or handlers. A type that is not a state is refused: false, nothing asked.
        /// </summary>
        public bool GotoStateAsync(Type stateType, object UserData = null)
        {
            if (null == GetState(stateType))
            {
                Debug.LogError("[StateMgr.GotoStateAsync] invalid state type: " + stateType);
                return false;
            }
            m_bPending = true;
            m_PendingType = stateType;
            m_PendingData = UserData;
            return true;
        }

        /// <summary>
        /// The same with a callback as the next state's UserData, so a caller may pass a method.
        /// </summary>
        public bool GotoStateAsync(Type stateType, MinoLix.Game.States.StateCallBackFunc cbFunc)
        {
            return GotoStateAsync(stateType, (object)cbFunc);
        }

        /// <summary>
        /// Makes a requested switch, then ticks the current state.
        /// </summary>
        public void Tick(float deltaTime)
        {
            if (m_bPending)
            {
                m_bPending = false;
                Type stateType = m_PendingType;
                object data = m_PendingData;
                m_PendingType = null;
                m_PendingData = null;
                GotoState(stateType, data);
            }
            if (null != m_CurState)
            {
                m_CurState.Tick(deltaTime);
            }
        }

        public void OnRender()
        {
            if (null != m_CurState)
            {
                m_CurState.OnRender();
            }
        }

        /// <summary>
        /// The one instance of a state type, made on first use; null for a type that is not a
        /// BaseState.
        /// </summary>
        private BaseState GetState(Type stateType)
        {
            if (null == stateType || !typeof(BaseState).IsAssignableFrom(stateType))
            {
                return null;
            }
            BaseState state;
            if (!m_dicStates.TryGetValue(stateType, out state))
            {
                state = (BaseState)Activator.CreateInstance(stateType, true);
                m_dicStates.Add(stateType, state);
            }
            return state;
        }
    }
}
