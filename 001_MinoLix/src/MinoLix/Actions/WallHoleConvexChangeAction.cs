/*
 * Records whether a wall hole is convex before and after an edit. Execute reports a change only
 * when the current state differs from the start, and Undo and Redo set the stored start or end
 * state.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.Actions
{
    internal class WallHoleConvexChangeAction : ActionBase
    {
        private WallHole m_WallHole;
        private bool m_StartIsConvex;
        private bool m_EndIsConvex;
        public override void OnInstantiate(object obj, params object[] args)
        {
            // A non-WallHole argument makes every method a no-op and makes Execute return false.
            m_WallHole = obj as WallHole;

            if(m_WallHole!=null)
            {
                m_StartIsConvex = m_WallHole.IsConvex();
            }
        }

        public override void OnEnd()
        {
            if(m_WallHole!=null)
            {
                m_EndIsConvex = m_WallHole.IsConvex();
            }
        }

        public override bool Execute()
        {
            if(m_WallHole!=null)
            {
                // Compares the live value, not m_EndIsConvex, against the start.
                if(m_StartIsConvex!=m_WallHole.IsConvex())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        public override void Undo()
        {
            if(m_WallHole!=null)
            {
                m_WallHole.SetConvex(m_StartIsConvex);
            }
        }

        public override void Redo()
        {
            if(m_WallHole!=null)
            {
                m_WallHole.SetConvex(m_EndIsConvex);
            }
        }
    }

}
