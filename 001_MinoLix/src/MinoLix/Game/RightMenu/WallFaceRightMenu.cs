/*
 * Context menu for a wall face with entries to copy, paste, and create or remove the owning room's
 * skirting lines. Show runs each time the menu opens. It sets which items are visible from three
 * things: the clicked face, the copy source held on the WallFaceOperation singleton, and whether
 * the room already has skirting lines. Copy stores the clicked face as that source. Paste clones
 * the source's area group onto the target, and asks first when the target already holds a valid
 * group. The face awaiting confirmation is kept in a field between OnPaste and the message-box
 * callback.
 */
using MinoLix.HUD;
using MinoLix.MessageBox;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WallFace;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 硬装右键菜单
    /// </summary>
    class WallFaceRightMenu : RightMenuContent
    {
        public WallFaceRightMenu()
        {
            m_CopyMenuItem = AddItem(null, "复制", OnCopy);
            m_PasteMenuItem = AddItem(null, "粘贴", OnPaste);
            m_DeleteRoomSkirtinglineItem = AddItem(null, "删除房间踢脚线", OnDestroyRoomSkirtinglines);
            m_AddRoomSkirtinglineItem = AddItem(null, "创建房间踢脚线", OnAddRoomSkirtinglines);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);

            WallFaceData wallFaceData = value.userData as WallFaceData;
            WallFaceData copyBase = Sington<WallFaceOperation>.Instance().WallFaceDataCopyBase;
            // Paste is offered only when a source exists and its segment differs from the clicked
            // face's segment by more than 0.001, so a face is never offered its own data.
            bool hasCopyBase = copyBase != null && !copyBase.Seg2D.EqualsWithTolerance(wallFaceData.Seg2D, 0.001f);
            bool isVaild = wallFaceData.AreaGroup.IsVaild;
            // Copy needs a valid area group and is hidden when the clicked face is already the
            // source; for example, after copying face A, right-clicking A shows neither copy nor
            // paste.
            bool isWallFaceCopyable = isVaild && (copyBase == null || hasCopyBase);
            m_CopyMenuItem.GetItemObj().SetActive(isWallFaceCopyable);
            m_PasteMenuItem.GetItemObj().SetActive(hasCopyBase);

            bool hasRoomSkirting = wallFaceData.OwnerRoom.HasSkirtingLines();
            m_AddRoomSkirtinglineItem.GetItemObj().SetActive(!hasRoomSkirting);
            m_DeleteRoomSkirtinglineItem.GetItemObj().SetActive(hasRoomSkirting);
        }

        private void OnCopy(RightMenuParamter data)
        {
            WallFaceData wallFaceData = data.userData as WallFaceData;
            Sington<WallFaceOperation>.Instance().WallFaceDataCopyBase = wallFaceData;
        }

        private void OnPaste(RightMenuParamter data)
        {
            WallFaceData wallFaceData = data.userData as WallFaceData;
            if (wallFaceData.AreaGroup.IsVaild)
            {
                // The message-box callback only receives the clicked button, so the target face is
                // remembered here.
                m_SelectedWallFaceData = wallFaceData;
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "是否更换当前墙面 ?", MessageBoxStyle.MB_YESNO, OnConfirmPaste, true);
                return;
            }

            // A target without a valid group is overwritten at once, with the copy built against
            // the target's own segment.
            WallFaceAreaGroup group = Sington<WallFaceOperation>.Instance().WallFaceDataCopyBase.AreaGroup.Copy(wallFaceData.Seg2D);
            wallFaceData.SetAreaGroupByCopy(group);
        }

        private void OnConfirmPaste(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();

            string btnName = obj.name;
            // Any other button only closes the box without pasting.
            if (btnName == "YesBtn")
            {
                WallFaceAreaGroup group = Sington<WallFaceOperation>.Instance().WallFaceDataCopyBase.AreaGroup.Copy(m_SelectedWallFaceData.Seg2D);
                m_SelectedWallFaceData.SetAreaGroupByCopy(group);
            }
        }

        #region RoomSkirtingLine
        private void OnDestroyRoomSkirtinglines(RightMenuParamter data)
        {
            WallFaceData wallFaceData = data.userData as WallFaceData;
            Sington<SkirtingLineOperation>.Instance().DeleteRoomSkirtingLines(wallFaceData.OwnerRoom);
            wallFaceData.UpdateSkirtinglineHoleData();
        }

        private void OnAddRoomSkirtinglines(RightMenuParamter data)
        {
            WallFaceData wallFaceData = data.userData as WallFaceData;
            Sington<SkirtingLineOperation>.Instance().CreateRoomSkirtingLines(wallFaceData.OwnerRoom);
            wallFaceData.UpdateSkirtinglineHoleData();
        }
        #endregion

        private RightMenuItem m_CopyMenuItem;
        private RightMenuItem m_PasteMenuItem;

        private RightMenuItem m_AddRoomSkirtinglineItem;
        private RightMenuItem m_DeleteRoomSkirtinglineItem;

        private WallFaceData m_SelectedWallFaceData;
    }
}
