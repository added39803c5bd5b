/*
 * Runs the free 3D overlook view of the current floor. A fresh entry places the camera above and
 * behind the floor's centre and hides the level and ceiling. It makes outer walls transparent and
 * closes light shadows, which Exit restores. It also completes any pending house-model
 * replacement. Right-drag orbits around m_vLookAtPos, middle-drag pans, and scroll or W/S zooms.
 * A/D strafe and Q/E turn in fixed steps. Arrow keys slide a selected wall-placed object.
 * m_bMovingCamera is set by the camera moves, and the button-up handlers clear it and swallow that
 * release, so a camera move does not also count as a click.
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
        using LevelManager = MinoLix.Main.LevelManager;
        using Floor = MinoLix.Game.HouseManager.Floor;
        using Edit3DModel = Edit3D.Edit3DModel;
        using DropCellingEditModel = MinoLix.DropCeilings.DropCeilingEditModel;
        using House = MinoLix.Game.HouseManager.House;
        using DecorativeLightingEditModel = DecorativeLightingEdit.DecorativeLightingEditModel;
        using HouseModelWebView = MinoLix.WebPage.HouseModelWebView;
        using HouseInfo = MinoLix.Game.HouseManager.HouseInfo;
        using UIHelper = MinoLix.Tool.UIHelper;
        using WaitingViewMgr = MinoLix.Tool.WaitingViewMgr;
        using Object3D = MinoLix.Game.Object3D;
        using UIController = MinoLix.UIMgr.UIController;
		using Edit3DView = MinoLix.Edit3D.Edit3DView;
        using CupboardEditView = MinoLix.CupboardTool.CupboardEditView;


        internal class OverlookState : ThreeDState
        {
            public OverlookState()
            {

            }

            public override void Enter(BaseState PreState, object UserData)
            {
                base.Enter(PreState, UserData);

                SaveState state = PreState as SaveState;

                // Returning from a SaveState that began in this state skips the setup, so saving
                // does not reset the camera.
                if (state == null || state.PreState != this)
                {
                    CameraManager.Instance().SwitchCamera(CameraState.Overlook);
                    InitCameraInfo();
                    LevelManager.Instance().ShowLevel(false);
                    Edit3DModel model3d = UIController.Instance().GetModel<Edit3DView, Edit3DModel>();
                    // Setting IsCameraSwitch and then calling PostChanged tells the 3D edit UI
                    // that the camera changed.
                    model3d.IsCameraSwitch = true;
                    model3d.PostChanged();
                    Edit3DView view3d = UIController.Instance().GetView<Edit3DView>();
                    view3d.ShowDropCelling(false);
                    view3d.ShowDecorativeLighting(false);
                    view3d.ShowFurnitures(true);
                    House.Instance().ShowCeiling(false);


                    House.Instance().UpdateOuterWallTransparency(true);

                    CloseLightShadow();

                    StateCallBackFunc CallBackFunc = UserData as StateCallBackFunc;

                    if (CallBackFunc != null)
                    {
                        CallBackFunc();
                    }

                    // This finishes the model replacement that LoadHpackState began: it completes
                    // the model swap, closes the house-model web view and clears the flag, so the
                    // step runs once.
                    if (House.Instance().IsReplaceHouseModel)
                    {
                        UnityEngine.Debug.Log("IsReplaceHouseModel true");
						House.Instance().OnFinishReplaceModel();
                        UIController.Instance().GetView<HouseModelWebView>().Close();
                        House.Instance().IsReplaceHouseModel = false;
                    }
                }
            }

            public override void Exit(BaseState NextState)
            {
                RecoverLightShadow();
                base.Exit(NextState);
            }

            #region touch event

            // right
            public override bool OnRButtonUp(Vector3 pos)
            {
                // A right release that ends a camera drag is consumed here and not passed to the
                // base handler.
                if (m_bMovingCamera)
                {
                    m_bMovingCamera = false;
                    return true;
                }
                return base.OnRButtonUp(pos);
            }

            public override bool OnMButtonUp(Vector3 pos)
            {
                if (m_bMovingCamera)
                {
                    m_bMovingCamera = false;
                    return true;
                }
                return base.OnMButtonUp(pos);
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
                            // The pixel delta is divided by 50 and then multiplied by 20, so
                            // rotation is 0.4 degrees-units per pixel. A 10-pixel drag gives an
                            // offset of 0.2 and a rotate of 4.
                            Vector3 offset = (pos - m_vRightPos) / 50;
                            m_vRightPos = pos;
                            m_bMovingCamera = true;

                            Vector2 rotate = (Vector2)offset * 20;
                            // Once a rotation has started, every further drag rotates. Before
                            // that, a drag that began on an object must go past 1 on either axis,
                            // about 2.5 pixels, before it rotates. This keeps a small jitter
                            // during a right-click on an object from turning the view.
                            if (m_bRotate)
                            {
                                CameraManager.Instance().Current.CameraRotate(rotate, m_vLookAtPos);
                            }
                            else
                            {
                                if (m_RDownHit.HitObject3D != null)
                                {
                                    if (Mathf.Abs(rotate.x) > 1f || Mathf.Abs(rotate.y) > 1f)
                                    {
                                        CameraManager.Instance().Current.CameraRotate(rotate, m_vLookAtPos);
                                        m_bRotate = true;
                                    }
                                    else
                                    {
                                        // Below the threshold the drag is not counted as camera
                                        // movement, so the right release can still reach the base
                                        // handler.
                                        m_bMovingCamera = false;
                                    }
                                }
                                else
                                {
                                    CameraManager.Instance().Current.CameraRotate(rotate, m_vLookAtPos);
                                    m_bRotate = true;
                                }
                            }
                        }
                        break;
                    case PressedKey.PK_MiddleMouseButton:
                        {
                            Vector3 offset = (pos - m_vMidPos) / 50;
                            m_vMidPos = pos;
                            m_bMovingCamera = true;
                            // Panning uses the same /50 scaling in the camera's own space, so a
                            // 50-pixel drag moves the camera one unit along its local axes.
                            CameraManager.Instance().Current.CameraPositionMove(offset, Space.Self);
                        }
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

                // A zero delta counts as backward here. PrivateMoveCamera may still refuse the
                // move.
                if (delta > 0)
                {
                    PrivateMoveCamera(CameraMoveState.Forward);
                }
                else
                {
                    PrivateMoveCamera(CameraMoveState.Back);
                }

                return true;

            }

            public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
            {
                if (base.OnKeyHold(key, eKeyStat))
                {
                    return true;
                }

                if (PressedKey.PK_KeyDown == eKeyStat)
                {
                    switch (key)
                    {
                        case KeyCode.W:
                            {
                                m_bMovingCamera = true;
                                PrivateMoveCamera(CameraMoveState.Forward);
                                break;
                            }

                        case KeyCode.S:
                            {
                                m_bMovingCamera = true;
                                PrivateMoveCamera(CameraMoveState.Back);
                                break;
                            }

                        case KeyCode.A:
                            {
                                m_bMovingCamera = true;
                                PrivateMoveCamera(CameraMoveState.Left);
                                break;
                            }

                        case KeyCode.D:
                            {
                                m_bMovingCamera = true;
                                PrivateMoveCamera(CameraMoveState.Right);
                                break;
                            }

                        case KeyCode.Q:
                            {
                                m_bMovingCamera = true;
                                // Q and E turn by a fixed 20 around the look-at point for each
                                // key-down event.
                                CameraManager.Instance().Current.CameraRotate(new Vector2(-20, 0), m_vLookAtPos);
                                break;
                            }

                        case KeyCode.E:
                            {
                                m_bMovingCamera = true;
                                CameraManager.Instance().Current.CameraRotate(new Vector2(20, 0), m_vLookAtPos);
                                break;
                            }
                    }
                    // ArrowMove is tried for every held key, so arrow keys that match no case
                    // above still move the selected object.
                    ArrowMove(key);
                    return true;
                }

                return true;
            }

            public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
            {
                if (base.OnKeyUp(key, eKeyStat))
                {
                    return true;
                }

                // Only the camera keys clear m_bMovingCamera; releasing an arrow key leaves it
                // unchanged.
                switch (key)
                {
                    case KeyCode.W:
                    case KeyCode.S:
                    case KeyCode.A:
                    case KeyCode.D:
                    case KeyCode.Q:
                    case KeyCode.E:
                        m_bMovingCamera = false;
                        break;
                }

                return true;
            }

            protected override bool ArrowMove(KeyCode key)
            {
                if (!ValidArrowMove())
                {
                    return false;
                }

                // Only objects placed on a wall can be slid with the arrow keys, and they move in
                // the wall's plane along their own right and up axes.
                if (m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
                {
                    return false;
                }

                Vector3 dir = new Vector3();
                switch (key)
                {
                    case KeyCode.LeftArrow:
                        dir = m_arrowMoveObj.GetTransform().right;
                        break;
                    case KeyCode.RightArrow:
                        dir = -m_arrowMoveObj.GetTransform().right;
                        break;
                    case KeyCode.UpArrow:
                        dir = m_arrowMoveObj.GetTransform().up;
                        break;
                    case KeyCode.DownArrow:
                        dir = -m_arrowMoveObj.GetTransform().up;
                        break;
                    default:
                        return false;
                }

                // The speed is 0.5 units per second, scaled by frame time. At 60 frames per second
                // one frame moves about 0.0083 units. The left arrow moves along the object's
                // positive right axis.
                Vector3 pos = m_arrowMoveObj.GetPosition() + 0.5f * dir * Time.deltaTime;
                m_arrowMoveObj.SetPosition(pos);
                return true;
            }

            #endregion

            #region private
            /// <summary>
            /// Moves the camera one step only when the step is allowed. Forward is allowed while
            /// the camera faces the look-at point, or while the camera is at or above it. Back is
            /// allowed while the distance to the look-at point is less than the start distance plus
            /// 1, so zooming out stops about one unit past the start position. Left and right are
            /// always allowed. Any other move state is ignored.
            /// </summary>
            private void PrivateMoveCamera(CameraMoveState state)
            {
                MinoLix.CameraMgr.CameraController CamtrollerHandler = CameraManager.Instance().Current;
                Vector3 _trans = CamtrollerHandler.GetPosition();
                Vector3 _front = CamtrollerHandler.GetCamera().transform.forward;
                Vector3 _dir = (m_vLookAtPos - _trans).normalized;
                float distance = Vector3.Distance(_trans, m_vLookAtPos);
                float moveDis = Vector3.Distance(m_vLookAtPos, m_vStartPos);

                bool bCanMove = false;
                if (state == CameraMoveState.Forward)
                {
                    if (Vector3.Dot(_front, _dir) > 0 || _trans.y >= m_vLookAtPos.y)
                    {
                        bCanMove = true;
                    }
                }
                else if (state == CameraMoveState.Back)
                {
                    if (distance < (moveDis + 1))
                    {
                        bCanMove = true;
                    }
                }
                else if (state == CameraMoveState.Left || state == CameraMoveState.Right)
                {
                    bCanMove = true;
                }

                if (bCanMove)
                {
                    CameraManager.Instance().Current.CameraPositionMove(state);
                }
            }
            #endregion

            /// <summary>
            /// Places the camera to look at the centre of the floor's biggest bound, at the floor's
            /// start height. The camera sits dis behind on world z and dis above that height, where
            /// dis is twice the bound's height. For a bound 10 tall, dis is 20, so the view
            /// direction is (0, −1, 1) normalised.
            /// </summary>
            public void InitCameraInfo()
            {
                Floor floor = House.Instance().GetCurrentFloor();
                Rect r = floor.GetBiggestBound();
                m_vLookAtPos = CGMath.Vector2ToVector3(r.center, floor.GetStartHeight());
                float dis = r.size.y * 2;
                m_vStartPos = m_vLookAtPos + Vector3.back * dis;
                m_vStartPos.y = floor.GetStartHeight() + dis;

                Vector3 elipMid = (m_vLookAtPos - m_vStartPos).normalized;
                // Crossing the view direction with world right gives an up vector at right angles
                // to the view, with no roll. For (0, −1, 1)/√2 this is (0, 1, 1)/√2, so
                // LookRotation gives a pitch of 45 degrees.
                Vector3 up = Vector3.Cross(elipMid, Vector3.right);
                Vector3 rot = Quaternion.LookRotation(elipMid, up).eulerAngles;
                CameraManager.Instance().Current.SetPosition(m_vStartPos);
                CameraManager.Instance().Current.SetEulerRotation(rot);
            }

            /// <summary>
            /// These are set by InitCameraInfo. The look-at point is the centre for rotation and
            /// zoom, and the start position sets how far back zooming may go.
            /// </summary>
            Vector3 m_vLookAtPos = Vector3.zero;
            Vector3 m_vStartPos = Vector3.zero;
        }

    }
}
