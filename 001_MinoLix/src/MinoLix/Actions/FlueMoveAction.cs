/*
 * Records a flue drag. The start position is read when the action begins and the end position in
 * OnEnd, and Undo or Redo moves the flue back to one of them with SetvPos. Begin and End wrap the
 * drag, and End refreshes the 2D view's undo/redo state.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Actions
{
    class FlueMoveAction : ActionBase
    {
        private Flue m_Flue;
        Vector2 m_StartPos = Vector2.zero;
        Vector2 m_EndPos = Vector2.zero;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Flue;
            if (m_Flue != null)
            {
                m_StartPos = m_Flue.Get2DPos();
            }
        }

        public override void OnEnd()
        {
            if (m_Flue != null)
            {
                m_EndPos = m_Flue.Get2DPos();
            }
        }

        public override bool Execute()
        {
            // A move counts only when CGMath does not treat the offset from the start position as
            // zero at tolerance 0.0001. Dragging a flue away and back to (3,4) gives an offset of
            // (0,0), so the result is false.
            return m_Flue != null && (!CGMath.IsZeroVector2(m_Flue.Get2DPos() - m_StartPos, 0.0001f));
        }

        public override void Undo()
        {
            if (m_Flue != null)
            {
                m_Flue.SetvPos(m_StartPos);
            }
        }

        public override void Redo()
        {
            if (m_Flue != null)
            {
                m_Flue.SetvPos(m_EndPos);
            }
        }

        public static void Begin(Flue flue)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FlueMoveAction>(flue);
        }

        public static void End()
        {
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
