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

        public int Total { get { return m_nTotal; } }
        public int Done { get { return m_nDone; } }

        /// <summary>
        /// Done / Total, from 0 to 1; 1 when nothing is to load.
        /// </summary>
        public float Progress
        {
            get { return 0 == m_nTotal ? 1f : (float)m_nDone / m_nTotal; }
        }

        public void AddResourceCount(int nCount)
        {
            m_nTotal += nCount;
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            if (m_nDone < m_nTotal)
            {
                m_nDone++;
            }
        }
    }
}
