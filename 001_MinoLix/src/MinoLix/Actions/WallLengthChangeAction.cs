/*
 * Captures a wall's length at the start and end so the change can be undone and redone with
 * TrySetLength. Execute counts the edit as a change only when the current length differs from the
 * start by more than what CGMath.IsZeroFloat treats as zero at tolerance 0.0001.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.Actions
{
    public class WallLengthChangeAction : ActionBase
    {
        #region Impl ActionBase
        public override void OnInstantiate(object obj, params object[] args)
        {
            // A null or non-Wall argument makes every method a no-op and makes Execute return
            // false.
            m_Wall = obj as Wall;
            if (null != m_Wall)
                m_StartWallLength = m_Wall.GetLength();
        }

        public override void OnEnd()
        {
            if (null != m_Wall)
                m_EndWallLength = m_Wall.GetLength();
        }

        public override bool Execute()
        {
            if(m_Wall!=null)
                return !CGMath.IsZeroFloat(m_Wall.GetLength() - m_StartWallLength, 0.0001f);
            return false;
        }

        public override void Undo()
        {
            if (null != m_Wall)
                m_Wall.TrySetLength(m_StartWallLength);
        }

        public override void Redo()
        {
            if (null != m_Wall)
                m_Wall.TrySetLength(m_EndWallLength);
        }

        #endregion

        #region Member variables

        Wall m_Wall;
        float m_StartWallLength;
        float m_EndWallLength;

        #endregion
    }
}
