/*
 * Runs a 2D top-down camera mode for lighting edits. On a fresh entry it switches to the top-view
 * camera, hides the level, ceiling and some overlays, turns off window/door and furniture shadows,
 * and fits the orthographic camera to the current floor. Left and right clicks are swallowed. A
 * middle-button drag pans the camera, and scrolling zooms unless a mouse button is held. The
 * middle-button handlers share m_vPressedInWorld, the world point last under the cursor.
 */
using UnityEngine;

namespace MinoLix
{
    namespace Game.States
    {
        using BaseState = StatMgr.BaseState;
        using CameraManager = CameraMgr.CameraManager;
        using CameraState = CameraMgr.CameraState;
        using CameraMoveState = MinoLix.CameraMgr.CameraMoveState;
        using TopViewCamera = MinoLix.CameraMgr.TopViewCamera;
        using LevelManager = MinoLix.Main.LevelManager;
        using ShadowManager = MinoLix.Main.ShadowManager;
        using ShadowCommand = MinoLix.Main.ShadowCommand;
        using ShadowType = MinoLix.Main.ShadowType;
        using House = MinoLix.Game.HouseManager.House;
        using Object3D = MinoLix.Game.Object3D;
        using LightsEditView = MinoLix.LightsEdit.LightsEditView;
        using Draw2DModel = MinoLix.Draw2D.Draw2DModel;
        using Draw2DView = MinoLix.Draw2D.Draw2DView;
        using HouseModelWebView = MinoLix.WebPage.HouseModelWebView;
        using UIHelper = MinoLix.Tool.UIHelper;
        using WaitingViewMgr = MinoLix.Tool.WaitingViewMgr;
        using UIController = MinoLix.UIMgr.UIController;
        using WebPageManager = MinoLix.WebPage.WebPageManager;

        internal class LightsEditTopViewState : LightsEditState
        {
            public LightsEditTopViewState()
            {

            }
            public override void Enter(BaseState PreState, object UserData)
            {
                base.Enter(PreState, UserData);

                SaveState state = PreState as SaveState;

                // A SaveState whose PreState is this same state means a save started here is
                // returning, so the camera and view setup is skipped and the user's camera
                // position is kept.
                if (state == null || state.PreState != this)
                {
                    CameraManager.Instance().SwitchCamera(CameraState.TopView);
                    LevelManager.Instance().ShowLevel(false);
                    LightsEditView view = UIController.Instance().GetView<LightsEditView>();
                    view.ShowDropCelling(false);
                    view.ShowDecorativeLighting(false);
                    view.ShowFurnitures(true);
                    House.Instance().ShowCeiling(false);
                    ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                    ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));

                    // UserData may carry a callback; it runs after the scene is set up but before
                    // SetCameraPos fits the camera to the floor.
                    StateCallBackFunc CallBackFunc = UserData as StateCallBackFunc;

                    if (CallBackFunc != null)
                    {
                        CallBackFunc();
                    }
                    SetCameraPos();
                }

                UIHelper.Instance().ShowLightsEditTopView(true);
            }

            public override void Exit(BaseState NextState)
            {
                base.Exit(NextState);
                UIHelper.Instance().ShowLightsEditTopView(false);
            }

            /// <summary>
            /// Returning true marks left and right clicks as handled, so they do nothing in this
            /// view.
            /// </summary>
            public override bool OnLButtonDown(Vector3 pos)
            {
                return true;
            }

            public override bool OnLButtonUp(Vector3 pos)
            {
                return true;
            }

            public override bool OnRButtonDown(Vector3 pos)
            {
                return true;
            }

            public override bool OnRButtonUp(Vector3 pos)
            {
                return true;
            }

            public override bool OnMButtonDown(Vector3 pos)
            {
                base.OnMButtonDown(pos);
                TopViewCamera camera = CameraManager.Instance().Current as TopViewCamera;

                if (camera == null)
                {
                    return false;
                }

                // Stores the world point under the cursor when the drag starts, so OnMouseMove can
                // measure movement in world units and not in pixels.
                m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
                return true;
            }

            public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
            {
                if (base.OnMouseMove(pos, ePressedKey))
                {
                    return true;
                }

                if (PressedKey.PK_MiddleMouseButton == ePressedKey)
                {
                    TopViewCamera camera = CameraManager.Instance().Current as TopViewCamera;

                    if (camera == null)
                    {
                        return false;
                    }

                    // The camera moves by the negative of the world delta on x and z, so the
                    // grabbed point stays under the cursor. For example, if the point under the
                    // cursor shifts by +2 on x, the camera moves −2 on x.
                    Vector3 pressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
                    Vector3 dis = pressedInWorld - m_vPressedInWorld;
                    camera.SetMoveDistance(new Vector2(-dis.x, -dis.z));
                    camera.CameraPositionMove(CameraMoveState.None);
                    // The point is sampled again after the move because moving the camera changes
                    // which world point sits under the cursor; reusing the old value would make
                    // the pan speed up.
                    m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
                    m_bMovingCamera = true;
                }

                return true;
            }

            public override bool OnMouseScroll(float delta)
            {
                if (base.OnMouseScroll(delta))
                {
                    return true;
                }

                // Zooming is ignored while any mouse button is held, so a scroll during a drag
                // does not fight the pan.
                if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown)
                {
                    return true;
                }

                // Unity's Mathf.Sign returns 1 for zero, so a zero delta that reaches here zooms
                // forward.
                if (Mathf.Sign(delta) > 0f)
                {
                    CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
                }
                else
                {
                    CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Back);
                }

                return true;
            }

            /// <summary>
            /// Fits the top-view camera to the current floor's bound. The orthographic size is 0.55
            /// times the larger of width and height. Because orthographicSize is half the visible
            /// height, a bound 20 wide and 12 tall gets size 11 and shows 22 units vertically. The
            /// camera is then centred on the bound and keeps its own height.
            /// </summary>
            public void SetCameraPos()
            {
                Camera camera = (CameraManager.Instance().GetCtrl(CameraState.TopView) as TopViewCamera).GetCamera();
                if(camera != null)
                {
                    Rect r = House.Instance().GetCurrentFloor().GetBound();
                    float height = r.max.y - r.min.y;
                    float width = r.max.x - r.min.x;
                    if (width<= height)
                    {

                        camera.orthographicSize = height * 0.55f;
                    }
                    else
                    {
                        camera.orthographicSize = width * 0.55f;
                    }
                    // The Rect's y axis becomes world z, so only x and z of the converted centre
                    // are applied.
                    Vector3 p = CGMath.Vector2ToVector3(r.center, 0);
                    camera.transform.position = new Vector3(p.x, camera.transform.position.y, p.z);
                }
            }

            Vector3 m_vPressedInWorld = Vector3.zero;
        }
    }
}
