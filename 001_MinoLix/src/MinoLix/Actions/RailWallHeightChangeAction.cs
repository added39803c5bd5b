/*
 * Records a change to a rail's upper wall height as an undoable step. The height is read when the
 * action begins and again in OnEnd, and Undo or Redo writes the matching value back through
 * SetUpWallHeight. Without a rail, every step does nothing.
 */
using MinoLix.Game;

namespace MinoLix.Actions
{
    class RailWallHeightChangeAction : ActionBase
    {
        private Rail m_Rail;

        //起始
        float m_StartWallHeight;

        //结束
        float m_EndWallHeight;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Rail = obj as Rail;
            if (m_Rail != null)
            {
                m_StartWallHeight = m_Rail.GetUpWallHeight();
            }
        }

        public override void OnEnd()
        {
            if (m_Rail != null)
            {
                m_EndWallHeight = m_Rail.GetUpWallHeight();
            }
        }

        public override void Undo()
        {
            if (m_Rail != null)
            {
                m_Rail.SetUpWallHeight(m_StartWallHeight);
            }
        }

        public override void Redo()
        {
            if (m_Rail != null)
            {
                m_Rail.SetUpWallHeight(m_EndWallHeight);
            }
        }
    }
}
