namespace MinoLix.Exporter
{
    /// <summary>
    /// Work that finishes over several frames (a scene collection, a visibility filter): the
    /// subclass sets m_isFinished when its work has ended. Wait for it with
    /// `yield return new AsyncSceneCollector(op)`.
    /// </summary>
    public abstract class AsyncBase
    {
        protected bool m_isFinished = false;

        /// <summary>
        /// True once the work has ended; stays false when it stopped early.
        /// </summary>
        public bool IsFinished()
        {
            return m_isFinished;
        }
    }
}
