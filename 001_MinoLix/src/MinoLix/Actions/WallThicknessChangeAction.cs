/*
 * Captures a wall's thickness at the start and end, and Execute reports a change only when the
 * current thickness differs from the start beyond the 0.0001 tolerance. After each undo or redo,
 * the wall's segment description is refreshed through DescribeManager.
 */
using MinoLix.Game.HouseManager;
using MinoLix.DescribeMgr;
using MinoLix.UIMgr;
using MinoLix.Draw2D;

namespace MinoLix.Actions
{
    public class WallThicknessChangeAction : ActionBase
    {
        #region Impl ActionBase
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Wall = obj as Wall;
            if (null != m_Wall)
                m_StartWallThickness = m_Wall.GetThickness();
        }

        public override void OnEnd()
        {
            if (null != m_Wall)
                m_EndWallThickness = m_Wall.GetThickness();
        }

        public override bool Execute()
        {
            if(m_Wall!=null)
                return !CGMath.IsZeroFloat(m_Wall.GetThickness() - m_StartWallThickness, 0.0001f);
            return false;
        }

        public override void Undo()
        {
            if (null != m_Wall)
            {
                m_Wall.TrySetThickness(m_StartWallThickness);
                UpdateDescribe();
            }
        }
            
        public override void Redo()
        {
            if (null != m_Wall)
            {
                m_Wall.TrySetThickness(m_EndWallThickness);
                UpdateDescribe();
            }
        }

        /// <summary>
        /// Reads the wall description line type from Draw2DView at call time, so the refreshed
        /// description follows the view's current setting.
        /// </summary>
        void UpdateDescribe()
        {
            Sington<DescribeManager>.Instance().UpdateSegmentDescribeWithThickness(m_Wall, Sington<UIController>.Instance().GetView<Draw2DView>().GetCurrentWalldesLineType()); // 改变thickness就Update描述
        }

        #endregion

        #region Member variables

        Wall m_Wall;
        float m_StartWallThickness;
        float m_EndWallThickness;

        #endregion
    }
}
