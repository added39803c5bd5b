/*
 * Base for simple tweens that an owner advances by calling Update every frame. Start sets the
 * running flag and marks the cup as animating. Update then accumulates time and calls the
 * subclass's Run each frame. Once the timer reaches the duration, it resets and stops, clears the
 * cup's animating flag and reparents the cup's transform to cup.Parent when one is set.
 */
using MinoLix.Game;
using UnityEngine;

namespace SimpleTween
{
    public class TweenBase
    {
        protected Transform m_Transform;
        protected float m_Timer;
        protected float m_fDuration = 1.0f;
        protected bool m_bRun = false;
        /// <summary>
        /// Must be assigned before Start or Update, since both read it without a null check.
        /// </summary>
        public CupboardItem cup;

        public TweenBase(Transform trans)
        {
            this.m_Transform = trans;
        }

        public void Start()
        {
            m_bRun = true;
            cup.IsAnimating = true;
        }

        protected virtual void Run()
        {

        }

        public virtual void Update()
        {
            if (m_bRun)
            {
                m_Timer = m_Timer + Time.deltaTime;
                // Run is called before the finish check, so the frame that reaches the duration
                // still applies its movement.
                Run();
                if (m_Timer >= m_fDuration)
                {
                    // Resetting the timer lets the same tween run again after another Start.
                    m_Timer = 0.0f;
                    m_bRun = false;
                    cup.IsAnimating = false;

                    if (null!= cup.Parent)
                    {
                        cup.GetTransform().SetParent(cup.Parent);
                    }
                }
            }
        }
    }
}
