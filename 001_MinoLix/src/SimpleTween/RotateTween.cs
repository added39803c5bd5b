using UnityEngine;

namespace SimpleTween
{
    /// <summary>
    /// Turns a Transform about an axis by a total angle in degrees, spread over the tween duration.
    /// Each frame adds a share proportional to that frame's time.
    /// </summary>
    public class RotateTween : TweenBase
    {
        private Vector3 m_vAxis = Vector3.zero;
        private float m_fAngle = 0.0f;
        public RotateTween(Transform trans)
            : base(trans)
        {
        }

        public void Init(Vector3 axis, float angle, float duration)
        {
            this.m_fDuration = duration;
            this.m_vAxis = axis;
            this.m_fAngle = angle;
        }

        protected override void Run()
        {
            // Example: angle 180, duration 3 and deltaTime 0.02 turn 1.2 degrees; Transform.Rotate
            // with no Space argument uses the object's local axes.
            float angle = ( this.m_fAngle*Time.deltaTime) / m_fDuration;
            m_Transform.Rotate(m_vAxis, angle);
        }
    }
}
