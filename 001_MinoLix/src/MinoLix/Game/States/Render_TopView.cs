/*
 * Top-view render mode. On entry it switches to the top-view camera, hides ceilings, drop
 * ceilings, decorative lighting and both shadow types, and initialises and shows camera flags
 * through RenderCameraFlagMgr. Middle-drag pans by keeping the world point under the cursor fixed,
 * and the wheel steps the camera Forward or Back unless a mouse-button flag is set. Axis3D is
 * ticked each frame in this state and hidden on exit.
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
    class Render_TopView : RenderState
    {
        /// <summary>
        /// World point under the cursor at the last middle-press or drag event; each pan delta is
        /// measured from it.
        /// </summary>
        private Vector3 m_vPressedInWorld = Vector3.zero;

        public Render_TopView()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            SaveState saveState = PreState as SaveState;
            if (saveState != null && saveState.PreState == this)
            {
                return;
            }


            Sington<CameraManager>.Instance().SwitchCamera(CameraState.TopView);
            Sington<LevelManager>.Instance().ShowLevel(false, true);
            Sington<House>.Instance().ShowCeiling(false);
            Sington<House>.Instance().UpdateOuterWallTransparency(false);
            
            Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
            Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));

            RenderIn3DView renderView = Sington<UIController>.Instance().GetView<RenderIn3DView>();
            RenderTaskPanelView taskPanelView = Sington<UIController>.Instance().GetView<RenderTaskPanelView>();
            renderView.ShowDropCelling(false);
            renderView.ShowDecorativeLighting(false);
            renderView.ShowFurnitures(true);
            taskPanelView.SetCurCameraPos();

            Sington<RenderCameraFlagMgr>.Instance().InitCameraFlag();
            Sington<RenderCameraFlagMgr>.Instance().ShowAllCameraFlag();
            renderView.RefreshDisableCameraFlagButton();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            //Tick Axis
            Sington<Axis3D>.Instance().Tick(deltaTime);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            Sington<Axis3D>.Instance().HideAxis();
        }

        /// <summary>
        /// Both left-button handlers defer to the base and then report the event as handled,
        /// whatever the base returned.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            base.OnLButtonDown(pos);
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            base.OnLButtonUp(pos);

            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);
            
            // When the current camera is not a TopViewCamera, this returns false and leaves the
            // previous anchor in place.
            if (!(Sington<CameraManager>.Instance().Current is TopViewCamera))
            {
                return false;
            }
            
            m_vPressedInWorld = Sington<CameraManager>.Instance().Current.GetCamera().ScreenToWorldPoint(pos);
            
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            switch (ePressedKey)
            {
                case PressedKey.PK_MiddleMouseButton:
                    TopViewCamera curCamera = Sington<CameraManager>.Instance().Current as TopViewCamera;
                    if (curCamera == null)
                        return false;

                    Vector3 screenToWorldPoint = curCamera.GetCamera().ScreenToWorldPoint(pos);
                    // Moving the camera by the negative of the cursor's world delta keeps the
                    // pressed point under the cursor. If the cursor now maps 2 units further along
                    // +x, (-2, -dis.z) is passed, so the scene follows the mouse.
                    Vector3 dis = screenToWorldPoint - m_vPressedInWorld;
                    curCamera.SetMoveDistance(new Vector2(-dis.x, -dis.z));
                    //There are compatible with others camera controller. 
                    //So don't modify the param type of CameraPositionMove.
                    curCamera.CameraPositionMove(CameraMoveState.None);

                    // Re-sampling after the move, instead of reusing screenToWorldPoint, measures
                    // the next delta against the moved camera, so each event applies only the
                    // movement since the previous one.
                    m_vPressedInWorld = curCamera.GetCamera().ScreenToWorldPoint(pos);

                    m_bMovingCamera = true;
                    break;
                default:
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

            if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown)
            {
                //比细节，如果拖拽式缩放时再滚滚轮，暂时不缩放
                return true;
            }
            
            // Mathf.Sign returns 1 for zero, so a zero delta moves Forward.
            if (Mathf.Sign(delta) > 0)
            {
                Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
            }
            else
            {
                Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Back);
            }


            return true;
        }
    }
}
