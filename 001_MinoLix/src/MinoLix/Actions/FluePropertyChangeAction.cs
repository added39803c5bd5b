/*
 * Records a change to a flue's size and angle. Both are read when the action begins and again in
 * OnEnd, and Undo and Redo write the chosen pair back, size first, then angle. With no flue, every
 * step does nothing and Execute returns false.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.Actions
{
    public class FluePropertyChangeAction : ActionBase
    {
        private Flue m_Flue;
        //起始
        Vector2 m_StartSize = Vector2.zero;
        private float m_fStartAngle;

        //结束
        Vector2 m_EndSize = Vector2.zero;
        private float m_fEndAngle;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Flue;
            if (m_Flue != null)
            {
                m_StartSize = m_Flue.GetSize();
                m_fStartAngle = m_Flue.GetAngle();
            }
        }

        public override void OnEnd()
        {
            if (m_Flue != null)
            {
                m_EndSize = m_Flue.GetSize();
                m_fEndAngle = m_Flue.GetAngle();
            }
        }

        public override bool Execute()
        {
            if (m_Flue != null)
            {
                // A change in either value is enough. For example, a size going from (1,2) to
                // (1,2.5) with the angle left at 90 gives a difference of (0,0.5), which is not
                // zero, so the result is true.
                Vector2 size = m_Flue.GetSize() - m_StartSize;
                float angle = m_Flue.GetAngle() - m_fStartAngle;
                return !CGMath.IsZeroVector2(size, 0.0001f) || !CGMath.IsZeroFloat(angle, 0.0001f);
            }
            return false;
        }

        public override void Undo()
        {
            if (m_Flue != null)
            {
                m_Flue.SetSize(m_StartSize);
                m_Flue.SetAngle(m_fStartAngle);
            }
        }

        public override void Redo()
        {
            if (m_Flue != null)
            {
                m_Flue.SetSize(m_EndSize);
                m_Flue.SetAngle(m_fEndAngle);
            }
        }
    }
}
