/*
 * Double door that can be rotated, starting in the Z rotate state. QuickRotate picks the
 * single-door or double-door flip from the drag type stored as the spawn info's user data, and
 * does nothing for any other type.
 */
using UnityEngine;
namespace MinoLix.Game.WinDoor
{
    [Selection(SelectMask.WinDoor)]
    public class DoubleDoor : WinDoorBase
    {
        public DoubleDoor()
        {
            m_bRotatable = true;
            m_eRotState = RotateAroundState.State_Z;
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
