using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// Runs coroutines with at most a fixed number at the same time; the others wait in order and
    /// start as running ones finish.
    /// </summary>
    public class CoroutineQueue
    {
        int m_nMaxActive;
        int m_nActive = 0;
        /// <summary>
        /// Bumped by Reset, so routines of an earlier batch that finish later start nothing.
        /// </summary>
        int m_nGeneration = 0;
        Queue<KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>>> m_Waiting = new Queue<KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>>>();

        /// <summary>
        /// nMaxActive below 1 is taken as 1.
        /// </summary>
        public CoroutineQueue(int nMaxActive)
        {
            m_nMaxActive = Mathf.Max(1, nMaxActive);
        }

        /// <summary>
        /// Starts the routine through starter at once when fewer than the limit run, else queues
        /// it.
        /// </summary>
        public void Run(IEnumerator routine, Func<IEnumerator, Coroutine> starter)
        {
            if (routine == null || starter == null)
                return;

            if (m_nActive < m_nMaxActive)
            {
                Start(routine, starter);
            }
            else
            {
                m_Waiting.Enqueue(new KeyValuePair<IEnumerator, Func<IEnumerator, Coroutine>>(routine, starter));
            }
        }

        /// <summary>
        /// Drops the waiting routines; the running ones finish, but no longer count.
        /// </summary>
        public void Reset()
        {
            m_Waiting.Clear();
            m_nActive = 0;
            m_nGeneration++;
        }

        void Start(IEnumerator routine, Func<IEnumerator, Coroutine> starter)
        {
            m_nActive++;
            starter(Wrap(routine, m_nGeneration));
        }

        IEnumerator Wrap(IEnumerator routine, int nGeneration)
        {
            yield return routine;

            if (nGeneration != m_nGeneration)
                yield break;

            m_nActive--;
            if (m_Waiting.Count > 0 && m_nActive < m_nMaxActive)
            {
                var next = m_Waiting.Dequeue();
                Start(next.Key, next.Value);
            }
        }
    }
}
