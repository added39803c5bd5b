using UnityEngine;
using MinoLix.StatMgr;
using MinoLix.CameraMgr;
using MinoLix.UIMgr;
using MinoLix.Main;
using MinoLix.LightsEdit;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.States
{
    /// <summary>
    /// The light editor's overview: the overlook camera circles the centre of the current floor's
    /// biggest bound, starting behind and above it, with the ceiling hidden. A right drag orbits, a
    /// middle drag pans and the wheel zooms. Coming back from a save entered from here keeps the
    /// view.
    /// </summary>
    class LightsEditOverlookState : LightsEditState
    {
        private Vector3 m_vLookAtPos = Vector3.zero;

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState saveState = PreState as SaveState;
            if (saveState != null && saveState.PreState == this)
            {
                return;
            }
            Sington<CameraManager>.Instance().SwitchCamera(CameraState.Overlook);
            InitCameraInfo();
            Sington<House>.Instance().ShowCeiling(false);
            Sington<House>.Instance().UpdateOuterWallTransparency(true);
            LightsEditView view = Sington<UIController>.Instance().GetView<LightsEditView>();
            view.ShowDropCelling(false);
            view.ShowDecorativeLighting(false);
            view.ShowFurnitures(true);
            Sington<LevelManager>.Instance().ShowLevel(false, true);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            switch (ePressedKey)
            {
                case PressedKey.PK_RightMouseButton:
                    // As in the render overview: 50 pixels across turn the orbit by 20; vertical
                    // drags do not tilt it.
                    Vector2 rot = ((Vector2)pos - m_vRightPos) / 50 * 20;
                    rot.y = 0;
                    m_vRightPos = pos;
                    m_bMovingCamera = true;
                    Sington<CameraManager>.Instance().Current.CameraRotate(rot, m_vLookAtPos);
                    break;
                case PressedKey.PK_MiddleMouseButton:
                    Vector2 dis = ((Vector2)pos - m_vMidPos) / 50;
                    m_vMidPos = pos;
                    m_bMovingCamera = true;
                    Sington<CameraManager>.Instance().Current.CameraPositionMove(dis, Space.Self);
                    break;
            }
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            Sington<CameraManager>.Instance().Current.CameraPositionMove(delta > 0 ? CameraMoveState.Forward : CameraMoveState.Back);
            return true;
        }

        /// <summary>
        /// Looks at the centre of the floor's biggest bound from twice its depth behind and above.
        /// </summary>
        private void InitCameraInfo()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Rect bound = floor.GetBiggestBound();
            m_vLookAtPos = CGMath.Vector2ToVector3(bound.center, floor.GetStartHeight());
            float fStartDis = bound.size.y * 2;
            Vector3 vStartPos = m_vLookAtPos + Vector3.back * fStartDis;
            vStartPos.y = floor.GetStartHeight() + fStartDis;
            Vector3 vForward = (m_vLookAtPos - vStartPos).normalized;
            Vector3 vUp = Vector3.Cross(vForward, Vector3.right);
            Sington<CameraManager>.Instance().Current.SetPosition(vStartPos);
            Sington<CameraManager>.Instance().Current.SetEulerRotation(Quaternion.LookRotation(vForward, vUp).eulerAngles);
        }
    }
}
