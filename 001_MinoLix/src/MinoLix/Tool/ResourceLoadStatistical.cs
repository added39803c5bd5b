using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// Counts resources to load and resources done: loaders add what they will load
    /// (AddResourceCount) and register this as an observer of each template, which notifies it
    /// once per resource finished (loaded or failed).
    /// </summary>
    public class ResourceLoadStatistical : IObserver
    {
        private int m_nTotal = 0;
        private int m_nDone = 0;

        private float m_fLastNotifyTime = 0f;

        /// <summary>
        /// How many resources are to load.
        /// </summary>
        public int ResourceCount { get { return m_nTotal; } }

        /// <summary>
        /// Time.realtimeSinceStartup of the last count added or resource reported; 0 before any.
        /// </summary>
        public float LastNotifyTime { get { return m_fLastNotifyTime; } }

        /// <summary>
        /// The resources counted but not reported yet.
        /// </summary>
        public int GetUnfinished()
        {
            return m_nTotal - m_nDone;
        }

        /// <summary>
        /// The line the load progress shows, e.g. "资源加载 3/5".
        /// </summary>
        public string GetResourceStatisticalData()
        {
            return string.Format("资源加载 {0}/{1}", m_nDone, m_nTotal);
        }

        public void AddResourceCount(int nCount)
        {
            m_nTotal += nCount;
            m_fLastNotifyTime = Time.realtimeSinceStartup;
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            if (m_nDone < m_nTotal)
            {
                m_nDone++;
            }
            m_fLastNotifyTime = Time.realtimeSinceStartup;
        }
    }
}
