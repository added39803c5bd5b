/*
 * Single door that can be rotated, starting in the X rotate state. QuickRotate dispatches on the
 * drag type stored as the spawn info's user data. After each scale change, the rotate state is
 * chosen again from the signs of the x and z scale, so flips made through scaling keep rotation
 * consistent.
 */
using System;
using UnityEngine;
namespace MinoLix.Game.WinDoor
{
    [Selection(SelectMask.WinDoor)]
    public class SingleDoor : WinDoorBase
    {
        public SingleDoor()
        {
            m_bRotatable = true;
            m_eRotState = RotateAroundState.State_X;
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

        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            Vector3 localscale = m_SpawnInfo.GetScale();
            Boolean a = localscale.x < 0;
            Boolean b = localscale.z < 0;
            // Exactly one negative axis among x and z selects Z; both negative or neither negative
            // selects X. Example: scale (-1, 1, 1) gives Z, and (-1, 1, -1) gives X.
            if (a ^ b)
            {
                m_eRotState = RotateAroundState.State_Z;
            }
            else
            {
                m_eRotState = RotateAroundState.State_X;
            }
        }
    }

}
