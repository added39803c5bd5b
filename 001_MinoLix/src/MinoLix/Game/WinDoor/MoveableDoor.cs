/*
 * Moveable door marked non-rotatable. QuickRotate chooses the single-door or double-door flip by
 * the drag type kept as the spawn info's user data, and ignores other types.
 */
using UnityEngine;
namespace MinoLix.Game.WinDoor
{
    [Selection(SelectMask.WinDoor)]
    public class MoveableDoor : WinDoorBase
    {
        public MoveableDoor()
        {
            m_bRotatable = false;
        }
        public override void QuickRotate()
        {
            DragType eDragType = (m_SpawnInfo.GetUserData() as Drag2DInfo).m_eType;
            switch (eDragType)
            {
                case DragType.SingleDoor:
                    QuickRotateforSingleDoor();
                    break;
                case DragType.DoubleDoor:
                    QuickRotateForDoubleDoor();
                    break;
                default:
                    break;
            }
        }

    }

}
