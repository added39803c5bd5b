using MinoLix.DropCeilings;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 装饰吊顶右击菜单: deletes the drop ceiling the menu was opened on, as the Delete key of the
    /// drop ceiling editor does. userData that is not a DropCeiling does nothing.
    /// </summary>
    class DropCeilingRightMenu : RightMenuContent
    {
        public DropCeilingRightMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        private void OnDelete(RightMenuParamter data)
        {
            DropCeiling dropCeiling = data.userData as DropCeiling;
            if (dropCeiling != null)
            {
                Sington<DropCeilOpera>.Instance().DeleteDropCeiling(dropCeiling);
            }
        }
    }
}
