/*
 * Moves a Transform in a straight line from where it is when Init is called to a target point over
 * the tween duration. The timing comes from TweenBase.
 */
using UnityEngine;

namespace SimpleTween
{
    public class LinearMoveTween : TweenBase
    {
        private Vector3 m_vStart = Vector3.zero;
        private Vector3 m_vEnd = Vector3.zero;

        public LinearMoveTween(Transform trans)
            : base(trans)
        {
        }

        public void Init(Vector3 vEnd , float duration)
        {
            this.m_fDuration = duration;
            // The start is captured here, so Init must be called while the object is at its
            // intended starting position.
            this.m_vStart = m_Transform.position;
            this.m_vEnd = vEnd;
        }

        protected override void Run()
        {
            // Lerp clamps its fraction to 0..1, so the last frame, where the timer reaches the
            // duration, lands exactly on the end point.
            m_Transform.position = Vector3.Lerp(m_vStart, m_vEnd, m_Timer / this.m_fDuration);
        }
    }
}
