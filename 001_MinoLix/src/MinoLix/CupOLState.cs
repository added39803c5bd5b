/*
 * Runs an overlook camera state for cupboard editing. On entry it frames the current floor from
 * above and behind, hides the level, ceiling and lighting views, shows furniture, makes outer
 * walls transparent and sets shadows, then runs a callback passed as user data. This setup is
 * skipped when returning from a save state that was entered from this same state. Each input
 * handler first offers the event to the base state and, if the base declines it, orbits, pans or
 * dollies the camera around m_vLookAt, which InitCameraInfo sets and the rotation and zoom limits
 * share. Each input handler returns true, so no event passes beyond this state.
 */
using MinoLix.CameraMgr;
using MinoLix.CupboardTool;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Main;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix
{
    class CupOLState : CupboardEditState
    {
        /// <summary>
        /// Orbit centre and reference point for the zoom limits. It stays zero until InitCameraInfo
        /// first runs, so until then the camera orbits around, and measures distance from, the
        /// world origin.
        /// </summary>
        private Vector3 m_vLookAt = Vector3.zero;

        public CupOLState()
        {
        }

        public override void Enter(StatMgr.BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState st = PreState as SaveState;
            // Setup runs for any predecessor except a SaveState whose own predecessor is this
            // state. Returning from a save therefore keeps the camera where the user left it and
            // skips the callback.
            if (null == st || (null != st && st.PreState != this))
            {
                Sington<CameraManager>.Instance().SwitchCamera(CameraState.Overlook);
                InitCameraInfo();
                Sington<LevelManager>.Instance().ShowLevel(false, true);
                CupboardEditModel model = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                model.IsCameraSwitch = true;
                model.PostChanged();
                CupboardEditView view = Sington<UIController>.Instance().GetView<CupboardEditView>();
                view.ShowDropCelling(false);
                view.ShowDecorativeLighting(false);
                view.ShowFurnitures(true);
                Sington<House>.Instance().ShowCeiling(false);
                Sington<House>.Instance().UpdateOuterWallTransparency(true);
                Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
                // The callback runs only after the scene has been configured, and only when
                // UserData is a StateCallBackFunc; any other user data is ignored.
                StateCallBackFunc callback = UserData as StateCallBackFunc;
                if (null != callback)
                {
                    callback();
                }
            }
        }

        public override void Exit(StatMgr.BaseState NextState)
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
                    {
                        // The pixel delta is scaled by 1/50 here and by 20 below, 0.4 per pixel
                        // overall: a 100-pixel move right gives offset (2, 0) and rotation input
                        // (40, 0). The inherited m_vRightPos is updated on every move, so each
                        // delta counts only from the previous event.
                        Vector2 offset = (new Vector2(pos.x, pos.y) - m_vRightPos) / 50f;
                        m_vRightPos = new Vector2(pos.x, pos.y);

                        m_bMovingCamera = true;

                        // While the model reports overlook rendering, the vertical component is
                        // dropped, so a right-drag only turns the camera horizontally.
                        if (Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>().IsRenderingOverLook())
                        {
                            offset.y = 0;
                        }
                        else if (Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>().IsRenderingOverLook())
                        {
                            offset.y = 0;
                        }

                        Vector2 Data = offset * 20f;
                        // m_bRotate is set after the first right-drag move; both branches orbit
                        // around m_vLookAt.
                        if (m_bRotate)
                        {
                            Sington<CameraManager>.Instance().Current.CameraRotate(Data, m_vLookAt);
                        }
                        else
                        {
                            Sington<CameraManager>.Instance().Current.CameraRotate(Data, m_vLookAt);
                            m_bRotate = true;
                        }

                    }
                    break;
                case PressedKey.PK_MiddleMouseButton:
                    {
                        // Middle-drag pans in world space by the pixel delta over 50, so a
                        // 100-pixel drag becomes an offset of 2.
                        Vector2 offset = (new Vector2(pos.x, pos.y) - m_vMidPos) / 50f;
                        m_vMidPos = new Vector2(pos.x, pos.y);

                        m_bMovingCamera = true;

                        Sington<CameraManager>.Instance().Current.CameraPositionMove(offset, UnityEngine.Space.World);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns true without consulting the base state, so key presses stop here; only held keys
        /// move the camera.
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

            // Positive scroll dollies toward m_vLookAt; zero or negative scroll dollies away. Both
            // are subject to the distance limits in PrivateMoveCamera.
            if (delta > 0)
            {
                PrivateMoveCamera(true);
            }
            else
            {
                PrivateMoveCamera(false);
            }
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Only the hold state moves the camera; other key states and unlisted keys do nothing
            // but still return true.
            switch (eKeyStat)
            {
                case PressedKey.PK_Hold:
                    {
                        switch (key)
                        {
                            case KeyCode.A:
                                m_bMovingCamera = true;
                                Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Left);
                                break;
                            case KeyCode.D:
                                m_bMovingCamera = true;
                                Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Right);
                                break;
                            case KeyCode.Q:
                                m_bMovingCamera = true;
                                // Q and E orbit by 20 horizontally per hold event, the same input
                                // a 50-pixel right-drag produces.
                                Sington<CameraManager>.Instance().Current.CameraRotate(new Vector2(-20f, 0.0f), m_vLookAt);
                                break;
                            case KeyCode.E:
                                m_bMovingCamera = true;
                                Sington<CameraManager>.Instance().Current.CameraRotate(new Vector2(20f, 0.0f), m_vLookAt);
                                break;
                            case KeyCode.W:
                                m_bMovingCamera = true;
                                PrivateMoveCamera(true);
                                break;
                            case KeyCode.S:
                                m_bMovingCamera = true;
                                PrivateMoveCamera(false);
                                break;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Steps forward only while farther than 1.2 from m_vLookAt and back only while nearer than
        /// 20. The check comes before the step, so the final distance also depends on the step
        /// size. At distance 1.1, W and scroll-up do nothing while S still moves back.
        /// </summary>
        private void PrivateMoveCamera(bool bForward)
        {
            if (bForward)
            {
                if (Vector3.Distance(Sington<CameraManager>.Instance().Current.GetPosition(), m_vLookAt) > 1.2f)
                {
                    Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
                }
            }
            else
            {
                if (Vector3.Distance(Sington<CameraManager>.Instance().Current.GetPosition(), m_vLookAt) < 20f)
                {
                    Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Back);
                }
            }
        }

        /// <summary>
        /// Frames the current floor. The look-at point is the centre of the floor's largest bound
        /// at its start height. The camera sits twice the bound's y size behind along -z and the
        /// same amount above. For a bound 6 deep the length is 12, so the camera is 12 back and 12
        /// up, looking down at 45 degrees.
        /// </summary>
        private void InitCameraInfo()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Rect AABB = floor.GetBiggestBound();
            m_vLookAt = CGMath.Vector2ToVector3(AABB.center, floor.GetStartHeight());

            float length = AABB.size.y * 2.0f;
            Vector3 defaultPos = m_vLookAt + Vector3.back * length;
            defaultPos.y = floor.GetStartHeight() + length;
            Vector3 cameraForward = (m_vLookAt - defaultPos).normalized;
            // Crossing forward with world right gives an up vector perpendicular to both, so the
            // view has no roll. For forward (0,-1,1)/√2 the up vector is (0,1,1)/√2.
            Vector3 cameraUp = Vector3.Cross(cameraForward, Vector3.right);
            Vector3 cameraAngle = Quaternion.LookRotation(cameraForward, cameraUp).eulerAngles;
            Sington<CameraManager>.Instance().Current.SetPosition(defaultPos);
            Sington<CameraManager>.Instance().Current.SetEulerRotation(cameraAngle);

        }
    }
}
