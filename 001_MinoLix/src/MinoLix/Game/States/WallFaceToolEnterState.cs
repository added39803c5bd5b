/*
 * Sets up and runs an editing mode that views the current floor from a camera placed above and
 * behind its largest room, and handles mouse and keyboard camera control. On entry it hides
 * levels, the ceiling, furniture, drop ceilings and decorative lighting, turns off window-door and
 * furniture shadows, and shows the wall-face view. On exit it makes furniture, drop ceilings and
 * lighting visible again and hides that view. While active, right-drag orbits around a fixed
 * look-at point, middle-drag pans, and scroll or WASD move the camera within limits. Q and E
 * rotate the camera by fixed steps.
 */
using UnityEngine;
using System;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.Edit3D;
using MinoLix;
using MinoLix.WallFace;

namespace MinoLix.Game.States
{
    public class WallFaceToolEnterState : BaseState
    {
        /// <summary>
        /// Pivot for every rotation in this state and reference point for the forward and back
        /// limits. InitField recomputes it on each Enter.
        /// </summary>
        Vector3 m_vLookAtPos = Vector3.zero;
        /// <summary>
        /// Initial camera position. Its distance to the look-at point caps how far Back can pull
        /// the camera away.
        /// </summary>
        Vector3 m_vStartPos = Vector3.zero;

        protected Vector2 m_vMidPos = Vector2.zero; //存储中键和右键事件
        /// <summary>
        /// Holds the last cursor position, set on button down and replaced on each drag move, so
        /// each move applies only the new increment.
        /// </summary>
        protected Vector2 m_vRightPos = Vector3.zero;

        public WallFaceToolEnterState() : base()
        {
        }

        /// <summary>
        /// InitField must run before InitCameraInfo, which reads both computed points. Coming from
        /// OverlookState or WallFaceEditState keeps the existing camera pose, but the look-at point
        /// is still recomputed.
        /// </summary>
        public override void Enter(BaseState PreState, System.Object UserData)
        {
            base.Enter(PreState, UserData);
            UIController.Instance().GetView<WallFaceToolEnterView>().SetPreState(PreState);
            CameraManager.Instance().SwitchCamera(CameraState.Overlook);
            InitField();

            if (!(PreState is OverlookState) && !(PreState is WallFaceEditState))
            {
                InitCameraInfo();
            }

            LevelManager.Instance().ShowLevel(false, true);
            var editView = UIController.Instance().GetView<Edit3DView>();
            editView.ShowDropCelling(false);
            editView.ShowDecorativeLighting(false);
            editView.ShowFurnitures(false);

            House.Instance().ShowCeiling(false);
            House.Instance().UpdateOuterWallTransparency(true);
            ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
            ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));

            UIHelper.Instance().ShowWallFaceToolEnterView(true);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            var editView = UIController.Instance().GetView<Edit3DView>();
            editView.ShowFurnitures(true);
            editView.ShowDropCelling(true);
            editView.ShowDecorativeLighting(true);
            UIHelper.Instance().ShowWallFaceToolEnterView(false);
        }

        /// <summary>
        /// Keeps spawning and shadow updates running every frame while this state is active.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            SpawnManager.Instance().Tick(deltaTime);
            ShadowManager.Instance().Tick();
        }

        /// <summary>
        /// Every button handler reports the event as handled. The down handlers for the right and
        /// middle buttons also record where the drag starts.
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
            m_vRightPos = pos;
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            m_vMidPos = pos;
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            return true;
        }

        /// <summary>
        /// The base class gets the event first. If it handles the move, no camera motion happens
        /// here.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
                return true;
            switch (ePressedKey)
            {
                case PressedKey.PK_RightMouseButton:
                    // Moving 100 pixels right gives v = (2, 0) and rot = (40, 0), which is applied
                    // as a rotation about the look-at point.
                    Vector2 v = (Vector2)pos - m_vRightPos;
                    v /= 50;
                    m_vRightPos = pos;
                    Vector2 rot = v * 20;
                    CameraManager.Instance().Current.CameraRotate(rot, m_vLookAtPos);
                    break;
                case PressedKey.PK_MiddleMouseButton:
                    // Moving 100 pixels gives a pan of (2, 0) in the camera's own space.
                    Vector2 midDelta = (Vector2)pos - m_vMidPos;
                    midDelta /= 50.0f;
                    m_vMidPos = pos;
                    CameraManager.Instance().Current.CameraPositionMove(midDelta, Space.Self);
                    break;
                default:
                    break;
            }
            
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta)) return true;
            // Only a positive delta moves forward, so a zero delta moves back.
            if (delta > 0.0f)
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
            if (base.OnKeyHold(key, eKeyStat)) return true;
            // Movement keys act only when the key state is PK_Key. Any other state still returns
            // true without moving the camera.
            if (eKeyStat == PressedKey.PK_Key)
            {
                switch (key)
                {
                    case KeyCode.W:
                        PrivateMoveCamera(CameraMoveState.Forward);
                        break;
                    case KeyCode.S:
                        PrivateMoveCamera(CameraMoveState.Back);
                        break;
                    case KeyCode.A:
                        PrivateMoveCamera(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        PrivateMoveCamera(CameraMoveState.Right);
                        break;
                    case KeyCode.Q:
                        // Each hold event rotates by a fixed 20 units around the look-at point,
                        // independent of frame time.
                        CameraManager.Instance().Current.CameraRotate(new Vector2(-20.0f, 0), m_vLookAtPos);
                        break;
                    case KeyCode.E:
                        CameraManager.Instance().Current.CameraRotate(new Vector2(20.0f, 0), m_vLookAtPos);
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        /// <summary>
        /// Checks a per-direction rule before moving the camera. Left and right are never blocked,
        /// and any other state is ignored.
        /// </summary>
        private void PrivateMoveCamera(CameraMoveState state)
        {
            CameraController cameraCtrl = CameraManager.Instance().Current;
            Vector3 pos = cameraCtrl.GetPosition();
            Vector3 v3Forward = cameraCtrl.GetCamera().transform.forward;
            Vector3 v3CenterDir = (m_vLookAtPos - pos).normalized;
            float distance = Vector3.Distance(pos, m_vLookAtPos);
            float originalDistance = Vector3.Distance(m_vLookAtPos, m_vStartPos);

                bool moveable = false;
            if (state == CameraMoveState.Forward)
            {
                // Forward is allowed while the camera faces toward the look-at point or sits at or
                // above its height. Forward stops once the camera is below the point and facing
                // away from it.
                if (Vector3.Dot(v3Forward, v3CenterDir) > 0.0 || pos.y >= m_vLookAtPos.y)
                {
                    moveable = true;
                }
            }
            else if (state == CameraMoveState.Back)
            {
                // For example, if the start position is 28 units from the look-at point, Back is
                // refused once the camera is 29 or more units away.
                if (distance < originalDistance + 1.0f)
                {
                    moveable = true;
                }
            }
            else if (state == CameraMoveState.Left || state == CameraMoveState.Right)
            {
                moveable = true;
            }

            if (moveable)
            {
                CameraManager.Instance().Current.CameraPositionMove(state);
            }
        }

        void InitCameraInfo()
        {
            Vector3 v3Direction = (m_vLookAtPos - m_vStartPos).normalized;
            // The up vector is the cross product of the view direction with world right. It is
            // nonzero here because the direction has no x component.
            Vector3 up = Vector3.Cross(v3Direction, Vector3.right);
            Vector3 t = Quaternion.LookRotation(v3Direction, up).eulerAngles;

            CameraManager.Instance().Current.SetPosition(m_vStartPos);
            CameraManager.Instance().Current.SetEulerRotation(t);
        }

        void InitField()
        {
            Floor floor = House.Instance().GetCurrentFloor();
            Rect maxRoom = floor.GetBiggestBound();
            m_vLookAtPos = CGMath.Vector2ToVector3(maxRoom.center, floor.GetStartHeight());

            // The distance is twice the height of the largest room bound. A bound 6 units tall
            // places the camera 12 units back along negative z and 12 units above the floor's
            // start height.
            float distance = maxRoom.size.y * 2.0f;
            m_vStartPos = m_vLookAtPos + Vector3.back * distance;
            m_vStartPos.y = floor.GetStartHeight() + distance;
        }

    }
}
