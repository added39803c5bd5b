/*
 * Undo step for a pillar's scale: OnInstantiate stores the start scale, OnEnd the end scale,
 * Execute keeps the step only when the scale has moved, and Undo or Redo set the stored vector
 * back.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.Actions
{
    /// <summary>
    /// Records a pillar's scale at Begin and End.
    /// </summary>
    class PillarPropertyChangeAction : ActionBase
    {
        private Pillar m_Pillar;
        //起始
        Vector3 m_StartScale = Vector3.zero;
        
        //结束
        Vector3 m_EndScale = Vector3.zero;
        
        public override void OnInstantiate(object obj, params object[] args)
        {
            // Any object that is not a Pillar leaves m_Pillar null, so Execute returns false and
            // both scales stay Vector3.zero.
            m_Pillar = obj as Pillar;
            if (m_Pillar != null)
            {
                m_StartScale = m_Pillar.GetScale();
            }
        }

        public override void OnEnd()
        {
            if (m_Pillar != null)
            {
                // Redo applies this value, read once the edit is finished.
                m_EndScale = m_Pillar.GetScale();
            }
        }

        public override bool Execute()
        {
            // All three axes are compared; a change of 0.0001 or less is not recorded.
            return m_Pillar != null && (!CGMath.IsZeroVector(m_Pillar.GetScale() - m_StartScale, 0.0001f));
        }

        public override void Undo()
        {
            if (m_Pillar != null)
            {
                m_Pillar.SetScale(m_StartScale);
            }
        }

        public override void Redo()
        {
            if (m_Pillar != null)
            {
                m_Pillar.SetScale(m_EndScale);
            }
        }
    }
}
