/*
 * Moves a Transform along a circular arc by rotating its position about an axis through a base
 * point, spreading a total angle over the tween duration. TweenBase drives Run each frame while
 * the tween runs and stops it once its timer reaches the duration. Only the position changes; the
 * object's own orientation is left as it was.
 */
using UnityEngine;

namespace SimpleTween
{
    public class CurvedTween : TweenBase
    {
        private Vector3 m_vBase = Vector3.zero;
        private Vector3 m_vAxis = Vector3.zero;
        private float m_fAngle = 0.0f;

        public CurvedTween(Transform trans)
            :base(trans)
        {
            
        }

        /// <summary>
        /// The rotation formula treats axis as a unit vector; angle is in degrees.
        /// </summary>
        public void Init(Vector3 basePoint ,Vector3 axis, float angle, float duration)
        {
            this.m_vBase = basePoint;
            this.m_vAxis = axis;
            this.m_fAngle = angle;
            this.m_fDuration = duration;
        }

        protected override void Run()
        {
            // The per-frame angle share is converted to radians; example: angle 90, duration 2 and
            // deltaTime 0.02 turn 0.9 degrees this frame.
            float t = m_fAngle * Time.deltaTime / this.m_fDuration * Mathf.Deg2Rad;
            float sina = Mathf.Sin(t);
            float cosa = Mathf.Cos(t);

            // The offset from the base point is rotated with the axis-angle rotation matrix and
            // then added back, keeping the distance to the base point.
            Vector3 vR = m_Transform.position - m_vBase;
            Vector3 newDir = vR;
            newDir.x = (m_vAxis.x * m_vAxis.x * ((1f - cosa)) + cosa) * vR.x + (m_vAxis.x * m_vAxis.y * ((1f - cosa)) - m_vAxis.z * sina) * vR.y + (m_vAxis.x * m_vAxis.z * ((1f - cosa)) + m_vAxis.y * sina) * vR.z;
            newDir.y = (m_vAxis.y * m_vAxis.x * ((1f - cosa)) + m_vAxis.z * sina) * vR.x + (m_vAxis.y * m_vAxis.y * ((1f - cosa)) + cosa) * vR.y + (m_vAxis.y * m_vAxis.z * ((1f - cosa)) - m_vAxis.x * sina) * vR.z;
            newDir.z = (m_vAxis.x * m_vAxis.z * ((1f - cosa)) - m_vAxis.y * sina) * vR.x + (m_vAxis.y * m_vAxis.z * ((1f - cosa)) + m_vAxis.x * sina) * vR.y + (m_vAxis.z * m_vAxis.z * ((1f - cosa)) + cosa) * vR.z;

            m_Transform.position = newDir + m_vBase;
        }
    }
}
