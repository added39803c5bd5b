/*
 * Records a wall's height and its main and special flags when the action is created and when it
 * ends, and writes the matching set back on undo and redo. There is no Execute override here, so
 * this class only captures and restores state; it never makes the change itself.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.Actions
{
    public class WallHeightChangeAction : ActionBase
    {
        #region Impl ActionBase
        public override void OnInstantiate(object obj, params object[] args)
        {
            // A non-Wall argument leaves m_Wall null and turns every later call into a no-op.
            m_Wall = obj as Wall;
            if (null != m_Wall)
            {
                m_StartWallHeight = m_Wall.GetHeight();
				m_bStartMainWall = m_Wall.IsMain();
                m_bStartSpecialWall = m_Wall.IsSpecial();
            }
        }

        public override void OnEnd()
        {
            if (null != m_Wall)
            {
                m_EndWallHeight = m_Wall.GetHeight();
				m_EndMainWall = m_Wall.IsMain();
                m_bEndSpecialWall = m_Wall.IsSpecial();
            }
        }

        public override void Undo()
        {
            if (null != m_Wall)
            {
                // Both Undo and Redo set the main and special flags before the height, and pass
                // true to SetHeight.
                m_Wall.SetMainWall(m_bStartMainWall);
                m_Wall.SetSpecialWall(m_bStartSpecialWall);
                m_Wall.SetHeight(m_StartWallHeight, true);
            }
        }

        public override void Redo()
        {
            if (null != m_Wall)
            {
				m_Wall.SetMainWall(m_EndMainWall);
                m_Wall.SetSpecialWall(m_bEndSpecialWall);
                m_Wall.SetHeight(m_EndWallHeight, true);
            }
        }

        #endregion

        #region Member variables

        Wall m_Wall;
        float m_StartWallHeight;
        float m_EndWallHeight;
		bool m_bStartMainWall;
		bool m_EndMainWall;
        bool m_bStartSpecialWall;
        bool m_bEndSpecialWall;

        #endregion
    }
}
