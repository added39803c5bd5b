/*
 * French window that cannot be rotated. On initialisation it turns its model toward the reversed
 * wall normal at its current position.
 */
using UnityEngine;
namespace MinoLix.Game.WinDoor
{
    [Selection(SelectMask.WinDoor)]
    public class FrenchWindow : WinDoorBase
    {
        public FrenchWindow()
        {
            m_bRotatable = false;
        }
        protected override void InitRotation()
        {
            Vector3 newPos = CGMath.Vector2ToVector3(-m_vNormal, 0) + m_GameObject.transform.position;
            m_GameObject.transform.LookAt(newPos);
        }
    }

}
