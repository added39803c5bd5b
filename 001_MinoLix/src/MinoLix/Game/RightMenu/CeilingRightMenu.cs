using MinoLix.Game.HouseManager;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 顶角线菜单: on a room's ceiling in the roaming view, creates the room's ceiling line when it
    /// has none, or deletes the one it has. userData that is not a Room does nothing.
    /// </summary>
    class CeilingRightMenu : RightMenuContent
    {
        private RightMenuItem m_CreateItem;
        private RightMenuItem m_DeleteItem;

        public CeilingRightMenu()
        {
            m_CreateItem = AddItem(null, "创建顶线", OnCreate);
            m_DeleteItem = AddItem(null, "删除顶线", OnDelete);
        }

        public override void PreShow(RightMenuParamter value)
        {
            base.PreShow(value);
            Room room = value.userData as Room;
            bool bExist = room != null && room.IsExistCeilingLine();
            m_CreateItem.SetActive(room != null && !bExist);
            m_DeleteItem.SetActive(bExist);
        }

        private void OnCreate(RightMenuParamter data)
        {
            Room room = data.userData as Room;
            if (room != null && !room.IsExistCeilingLine())
            {
                room.CreateCeilingLine();
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            Room room = data.userData as Room;
            if (room != null)
            {
                room.DeleteCeilingLine();
            }
        }
    }
}
