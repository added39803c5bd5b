/*
 * Overlook render mode. On entry it switches to the overlook camera, places it above and behind
 * the current floor's bounding rectangle looking at its centre, hides ceilings and drop ceilings,
 * and enables furniture shadows but not window/door shadows. Right-drag orbits horizontally around
 * the stored look-at point, middle-drag pans, Q and E rotate by fixed steps, and the wheel and
 * W/A/S/D go through PrivateMoveCamera. m_vLookAtPos and m_vStartPos are set by InitCameraInfo and
 * read by the rotate and move handlers, so InitCameraInfo must run before them.
 */
using UnityEngine;
using MinoLix;
using MinoLix.StatMgr;
using MinoLix.CameraMgr;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using MinoLix.Main;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.States
{
    class Render_OverlookState : RenderState
    {
        private Vector3 m_vLookAtPos = Vector3.zero;
        /// <summary>
        /// Initial camera position. Its distance from m_vLookAtPos is the limit that Back movement
        /// may not exceed by more than 1.
        /// </summary>
        private Vector3 m_vStartPos = Vector3.zero;

        public Render_OverlookState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            SaveState saveState = PreState as SaveState;
            // Returning from a save that was started in this state skips re-initialisation, so the
            // camera keeps the pose it had before saving.
            if (saveState != null && saveState.PreState == this)
            {
                return;
            }


            Sington<CameraManager>.Instance().SwitchCamera(CameraState.Overlook);
            InitCameraInfo();
            Sington<House>.Instance().ShowCeiling(false);
            Sington<House>.Instance().UpdateOuterWallTransparency(true);

            RenderIn3DView renderView = Sington<UIController>.Instance().GetView<RenderIn3DView>();
            renderView.ShowDropCelling(false);
            renderView.ShowDecorativeLighting(false);
            renderView.ShowFurnitures(true);
            Sington<LevelManager>.Instance().ShowLevel(false, true);
            
            Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
            Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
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
                    // The pixel delta is divided by 50 and then multiplied by 20, a net factor of
                    // 0.4: a 100-pixel horizontal drag gives a rotation of (40, 0). Because y is
                    // zeroed, a vertical drag does not rotate the camera.
                    Vector2 tmpVer2 = ((Vector2)pos - m_vRightPos) / 50;
                    m_vRightPos = pos;
                    m_bMovingCamera = true;
                    tmpVer2.y = 0;
                    Vector2 rot = tmpVer2 * 20;

                    Sington<CameraManager>.Instance().Current.CameraRotate(rot, m_vLookAtPos);
                    break;
                case PressedKey.PK_MiddleMouseButton:
                    // Pan uses the pixel delta divided by 50 in the camera's local space, so a
                    // 50-pixel drag to the right passes (1, 0).
                    Vector2 dis = ((Vector2)pos - m_vMidPos) / 50;
                    m_vMidPos = pos;
                    m_bMovingCamera = true;

                    Sington<CameraManager>.Instance().Current.CameraPositionMove(dis, Space.Self);
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Key presses are consumed without action; movement comes from OnKeyHold.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            
            // Scroll never zooms directly. Any positive delta moves Forward and a zero or negative
            // delta moves Back, each gated by PrivateMoveCamera.
            if (delta > 0)
                PrivateMoveCamera(CameraMoveState.Forward);
            else
                PrivateMoveCamera(CameraMoveState.Back);


            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // When eKeyStat is anything but PK_Unknown, these keys do nothing but are still
            // reported as handled.
            if (PressedKey.PK_Unknown == eKeyStat)
            {
                switch (key)
                {
                    case KeyCode.W:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Forward);
                        break;
                    case KeyCode.A:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Left);
                        break;
                    case KeyCode.S:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Back);
                        break;
                    case KeyCode.D:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(CameraMoveState.Right);
                        break;
                    case KeyCode.Q:
                        m_bMovingCamera = true;
                        Sington<CameraManager>.Instance().Current.CameraRotate(new Vector2(-20, 0), m_vLookAtPos);
                        break;
                    case KeyCode.E:
                        m_bMovingCamera = true;
                        Sington<CameraManager>.Instance().Current.CameraRotate(new Vector2(20, 0), m_vLookAtPos);
                        break;
                }
            }


            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            switch (key)
            {
                case KeyCode.W:
                case KeyCode.A:
                case KeyCode.S:
                case KeyCode.D:
                case KeyCode.Q:
                case KeyCode.E:
                    m_bMovingCamera = false;
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Gates a camera step by its direction. Forward is allowed while the camera faces the
        /// look-at point (positive dot product) or is at or above its height. Back is allowed while
        /// the distance to the look-at point is under the start distance plus 1: with a start
        /// distance of 10, a current distance of 10.5 allows another step and 11 stops it. Left and
        /// Right always pass, and any other state does nothing.
        /// </summary>
        private void PrivateMoveCamera(CameraMoveState state)
        {
            CameraController current = Sington<CameraManager>.Instance().Current;
            Vector3 curPos = current.GetPosition();
            Vector3 curDir = current.GetCamera().transform.forward;

            Vector3 lookDir = (m_vLookAtPos - curPos).normalized;
            float downDis = Vector3.Distance(curPos, m_vLookAtPos);
            float upDis = Vector3.Distance(m_vLookAtPos, m_vStartPos);
            bool excuted = false;
            if (state == CameraMoveState.Forward)
            {
                //It's positon may be lower than lookat.
                if (Vector3.Dot(curDir, lookDir) > 0 || curPos.y >= m_vLookAtPos.y)
                {
                    excuted = true;
                }
            }
            else if (state == CameraMoveState.Back && downDis < upDis + 1)
            {
                excuted = true;
            }
            else if (state == CameraMoveState.Left || state == CameraMoveState.Right)
            {
                excuted = true;
            }

            if (excuted)
            {
                Sington<CameraManager>.Instance().Current.CameraPositionMove(state);
            }
        }
        
        public void InitCameraInfo()
        {
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            Rect boundRect = currentFloor.GetBiggestBound();
            // The look-at point is built from the rectangle centre and the floor's start height.
            // With a rectangle height of 8, startDis is 16, so the camera starts 16 back along -z
            // and 16 above the floor's start height.
            m_vLookAtPos = CGMath.Vector2ToVector3(boundRect.center, currentFloor.GetStartHeight());
            float startDis = boundRect.size.y * 2;
            m_vStartPos = m_vLookAtPos + Vector3.back * startDis;
            m_vStartPos.y = currentFloor.GetStartHeight() + startDis;

            Vector3 forwardDir = (m_vLookAtPos - m_vStartPos).normalized;
            // forwardDir has no x component, so crossing it with Vector3.right gives a vector
            // perpendicular to it in the same plane. LookRotation uses that vector as the up hint,
            // so the camera has no roll.
            Vector3 rightDir = Vector3.Cross(forwardDir, Vector3.right);
            Vector3 eulerAngle = Quaternion.LookRotation(forwardDir, rightDir).eulerAngles;

            Sington<CameraManager>.Instance().Current.SetPosition(m_vStartPos);
            Sington<CameraManager>.Instance().Current.SetEulerRotation(eulerAngle);
        }
    }
}
