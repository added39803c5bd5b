/*
 * Undo record for resizing a cupboard item: its scale is stored at OnInstantiate and at OnEnd, and
 * one of them is written back on Undo or Redo.
 */
using UnityEngine;
using MinoLix.Actions;
using MinoLix.Game;

namespace MinoLix
{
    public class GroupScaleAction : ActionBase
    {
        private CupboardItem m_objScaling;
        private Vector3 m_InitScale = Vector3.one;
        private Vector3 m_EndScale = Vector3.one;

        public override void OnInstantiate(object obj, params object[] args)
        {
            // Null when obj is not a CupboardItem; each method then skips its work and Execute
            // returns false.
            m_objScaling = obj as CupboardItem;
            if (m_objScaling != null)
            {
                m_InitScale = m_objScaling.GetScale();
            }
        }

        public override void OnEnd()
        {
            if (m_objScaling != null)
            {
                m_EndScale = m_objScaling.GetScale();
            }
        }

        public override bool Execute()
        {
            // Recorded only when some scale component differs from the start by more than 0.0001,
            // for example 1 to 1.2 in x.
            return m_objScaling != null && !CGMath.IsZeroVector(m_objScaling.GetScale() - m_InitScale, 0.0001f);
        }

        public override void Undo()
        {
            if (m_objScaling != null)
            {
                m_objScaling.SetScale(m_InitScale);
            }
        }

        public override void Redo()
        {
            if (m_objScaling != null)
            {
                m_objScaling.SetScale(m_EndScale);
            }
        }
    }
}
