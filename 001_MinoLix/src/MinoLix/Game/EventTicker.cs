using System;
using System.Collections.Generic;

namespace MinoLix.Game
{
    /// <summary>
    /// Runs work posted from any thread on the main thread: the game loop calls Tick once a
    /// frame and every action posted before that call runs in posting order. An action posted
    /// while Tick runs waits for the next Tick.
    /// </summary>
    public class EventTicker
    {
        private List<Action> m_Pending = new List<Action>();

        /// <summary>
        /// Queues an action for the next Tick. Null is ignored.
        /// </summary>
        public void Post(Action action)
        {
            if (null == action)
            {
                return;
            }
            lock (m_Pending)
            {
                m_Pending.Add(action);
            }
        }

        /// <summary>
        /// Runs the queued actions. An action that throws is logged and the rest still run.
        /// </summary>
        public void Tick()
        {
            Action[] actions;
            lock (m_Pending)
            {
                if (0 == m_Pending.Count)
                {
                    return;
                }
                actions = m_Pending.ToArray();
                m_Pending.Clear();
            }
            for (int i = 0; i < actions.Length; i++)
            {
                try
                {
                    actions[i]();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("[EventTicker.Tick] " + e.Message + "\n" + e.StackTrace);
                }
            }
        }
    }
}
