/*
 * Records a pillar drag. The start position is read when the action begins and the end position in
 * OnEnd, and Undo or Redo moves the pillar back to one of them with SetPos. Begin and End wrap the
 * drag, and End refreshes the 2D view's undo/redo state.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Actions
{
    class PillarMoveAction : ActionBase
    {
        private Pillar m_Pillar;
        Vector2 m_StartPos = Vector2.zero;
        Vector2 m_EndPos = Vector2.zero;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Pillar = obj as Pillar;
            if (m_Pillar != null)
            {
                m_StartPos = m_Pillar.Get2DPos();
            }
        }

        public override void OnEnd()
        {
            if (m_Pillar != null)
            {
                m_EndPos = m_Pillar.Get2DPos();
            }
        }

        public override bool Execute()
        {
            // A move counts only when CGMath does not treat the offset from the start position as
            // zero at tolerance 0.0001. A pillar dragged from (2,5) and dropped back at (2,5) has
            // an offset of (0,0), so the result is false.
            return m_Pillar != null && (!CGMath.IsZeroVector2(m_Pillar.Get2DPos() - m_StartPos, 0.0001f));
        }

        public override void Undo()
        {
            if (m_Pillar != null)
            {
                m_Pillar.SetPos(m_StartPos);
            }
        }

        public override void Redo()
        {
            if (m_Pillar != null)
            {
                m_Pillar.SetPos(m_EndPos);
            }
        }

        public static void Begin(Pillar pillar)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<PillarMoveAction>(pillar);
        }

        public static void End()
        {
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
