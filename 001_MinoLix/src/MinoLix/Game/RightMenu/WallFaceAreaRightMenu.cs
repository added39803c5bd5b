/*
 * Context menu with a single delete entry; choosing it asks the shared WallFaceOperation singleton
 * to remove its currently selected area.
 */
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.WallFace;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 硬装右键菜单
    /// </summary>
    class WallFaceAreaRightMenu : RightMenuContent
    {
        public WallFaceAreaRightMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        private void OnDelete(RightMenuParamter data)
        {
            Sington<WallFaceOperation>.Instance().DeleteSelectedArea();
        }
    }
}
