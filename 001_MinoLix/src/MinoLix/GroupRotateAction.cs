/*
 * Undo record for turning a cupboard item: the start rotation is stored at OnInstantiate and the
 * end rotation at OnEnd, and Undo/Redo restore one or the other.
 */
using UnityEngine;
using MinoLix.Actions;
using MinoLix.Game;

namespace MinoLix
{
    public class GroupRotateAction : ActionBase
    {
        private CupboardItem m_objRotating;
        private Quaternion m_InitRot = Quaternion.identity;
        private Quaternion m_EndRot = Quaternion.identity;

        public override void OnInstantiate(object obj, params object[] args)
        {
            // A non-CupboardItem leaves the field null, and every later step then does nothing.
            m_objRotating = obj as CupboardItem;
            if (m_objRotating != null)
            {
                m_InitRot = m_objRotating.GetRotation();
            }
        }

        public override void OnEnd()
        {
            if (m_objRotating != null)
            {
                m_EndRot = m_objRotating.GetRotation();
            }
        }

        public override bool Execute()
        {
            // Equal rotations have a dot product of 1, so a change shows as Dot − 1 outside
            // 0.0001. Example: a 10° yaw gives cos 5° ≈ 0.9962, a gap of 0.0038, so it is
            // recorded.
            return m_objRotating != null && !CGMath.IsZeroFloat(Quaternion.Dot(m_objRotating.GetRotation(), m_InitRot) - 1, 0.0001f);
        }

        public override void Undo()
        {
            if (m_objRotating != null)
            {
                m_objRotating.SetRotation(m_InitRot);
            }
        }

        public override void Redo()
        {
            if (m_objRotating != null)
            {
                m_objRotating.SetRotation(m_EndRot);
            }
        }
    }
}
