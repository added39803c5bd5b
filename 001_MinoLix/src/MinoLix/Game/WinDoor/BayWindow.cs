/*
 * Places and orients a bay window on its wall. The constructor marks it non-rotatable.
 * InitRotation turns the model to face the reversed wall normal. InitPosition sets its height from
 * the floor and the drag info, and offsets its centre off the wall line by its scaled depth.
 * QuickRotate mirrors the window by negating its z scale instead of turning it.
 */
using MinoLix.Game.HouseManager;
using UnityEngine;
namespace MinoLix.Game.WinDoor
{
    [Selection(SelectMask.WinDoor)]
    public class BayWindow : WinDoorBase
    {
        public BayWindow()
        {
            m_bRotatable = false;
            m_eRotState = RotateAroundState.State_Z;
        }
        public override void QuickRotate()
        {
            Vector3 vScale = m_SpawnInfo.GetScale();
            // Negating z mirrors the model across its depth axis. Because the next call negates
            // the current value again, two calls restore the starting sign.
            vScale.z = vScale.z * -1;
            SetScale(vScale);
        }
        protected override void InitRotation()
        {
            // The target is the object's own position shifted by the reversed wall normal, with 0
            // as the height component, so the model turns toward -m_vNormal.
            Vector3 newPos = CGMath.Vector2ToVector3(-m_vNormal, 0) + m_GameObject.transform.position;
            m_GameObject.transform.LookAt(newPos);
        }

        protected override void InitPosition()
        {
            Floor ownerFloor = this.GetOwner<Wall>().GetOwner<Floor>();
            Drag2DInfo dragInfo = this.GetDragInfo();
            Vector3 vec = Vector3.zero;
            if (dragInfo != null)
            {
                float wallThinkNess = this.GetOwner<Wall>().GetThickness();
                float zOffset = m_SpawnInfo.GetSize().z;
                float zScale = m_SpawnInfo.GetScale().z;
                // The offset is half the wall thickness minus half the scaled depth. Example:
                // thickness 0.24, depth 0.5 and z scale 1 give 0.12 - 0.25 = -0.13, so subtracting
                // v moves the centre 0.13 along the normal. A z scale of -1 (after QuickRotate)
                // gives 0.37 and moves it 0.37 the other way.
                Vector2 v = m_vNormal * (wallThinkNess * 0.5f - zOffset * zScale * 0.5f);
                vec = CGMath.Vector2ToVector3(
                           dragInfo.GetvPos() - v,
                           ownerFloor.GetStartHeight() + dragInfo.GetBaseHeight()
                       );
            }
            else
            {
                vec = m_GameObject.transform.position;
                // Without drag info there is no base height, so the height is the spawn position's,
                // as the other doors and windows place themselves.
                vec.y = m_SpawnInfo.GetPosition().y;
            }
            // Translating by the difference lands the transform exactly on vec. A null relativeTo
            // makes Unity apply the movement in world space.
            m_GameObject.transform.Translate((vec - m_GameObject.transform.position), null);

        }
    }

}
