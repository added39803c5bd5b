namespace MinoLix.Impl
{
    /// <summary>
    /// Holds a callback and the user data handed back to it; subclasses decide how Fire calls it.
    /// </summary>
    public abstract class EventListener<T>
    {
        protected T m_callback;
        protected object m_userData;

        public EventListener(T callback, object userData)
        {
            m_callback = callback;
            m_userData = userData;
        }

        /// <summary>
        /// The user data given at construction (may be null), handed back to the callback on Fire.
        /// </summary>
        public object GetUserData()
        {
            return m_userData;
        }

        public abstract void Fire();
    }
}
