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

        public abstract void Fire();
    }
}
