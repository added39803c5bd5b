/*
 * Two event listeners that pass their stored user object to a callback when fired; CommonListener
 * also passes a success flag that starts as true.
 */
using UnityEngine;

namespace MinoLix.Impl
{
    public class CommonListener : EventListener<CommonCallback>
    {
        public bool IsSuccess { get; set; }

        public CommonListener(CommonCallback callback, object userData)
            : base(callback, userData)
        {
            IsSuccess = true;
        }

        public override void Fire()
        {
            // A null callback is skipped here, whereas SimpleListener.Fire calls its callback
            // unchecked and so needs one.
            if (m_callback != null)
            {
                m_callback(m_userData, IsSuccess);
            }
        }
    }

    public class SimpleListener : EventListener<SimpleCallback>
    {
        public SimpleListener(SimpleCallback callback, object userData)
            : base(callback, userData)
        {

        }

        public override void Fire()
        {
            m_callback(m_userData);
        }
    }
}
