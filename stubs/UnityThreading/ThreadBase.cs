// Stand-in for the UnityThreading plug-in's ThreadBase (only the members the project calls).
namespace UnityThreading
{
    /// <summary>
    /// A worker thread of the threading plug-in. Code running on one reads CurrentThread to see
    /// whether it was asked to stop.
    /// </summary>
    public abstract class ThreadBase
    {
        [System.ThreadStatic]
        private static ThreadBase s_Current;

        /// <summary>
        /// The plug-in thread running the calling code; null on any other thread.
        /// </summary>
        public static ThreadBase CurrentThread
        {
            get { return s_Current; }
            protected set { s_Current = value; }
        }

        /// <summary>
        /// True once the thread was asked to stop; its work loop then ends.
        /// </summary>
        public bool ShouldStop { get; protected set; }
    }
}
