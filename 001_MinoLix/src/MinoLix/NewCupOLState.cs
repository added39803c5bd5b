/*
 * Puts the newer cupboard editor into an orbit view around the current floor. On entry it switches
 * to the overlook camera and places it above and behind the floor's biggest bound, looking at its
 * center. It hides the ceiling, drop ceiling, lighting strips and furniture, makes outer walls
 * transparent, turns window/door shadows off and furniture shadows on, then runs any callback
 * passed as entry data. The pivot m_vLookAt set there is shared by right-drag and Q/E orbiting and
 * by the zoom limits in PrivateMoveCamera. Middle-drag pans in camera space.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.CupboardTool;
using MinoLix.Game;
using MinoLix.CameraMgr;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using PritaDex.OM.GPCWrapper;
using MinoLix.Main;
using Tween;

namespace MinoLix
{
    class NewcupOLState : NewCupboardEditState
    {
        // 相机看向的目标位置
        private Vector3 m_vLookAt = Vector3.zero;

        public NewcupOLState() : base() { }

        public override void Enter(StatMgr.BaseState PreState,object UserData)
        {
            // 基类函数handles the state enter.
            base.Enter(PreState, UserData);
            SaveState save_state = PreState as SaveState;
            // Setup is skipped only when returning from a SaveState that was entered from this
            // same state, so the orbit view is kept as it was.
            if (save_state == null || (save_state != null && save_state.PreState != this))
            {
                // 切换视角
                CameraManager.Instance().SwitchCamera(CameraState.Overlook);
                // Must follow SwitchCamera because it positions whichever camera is now current;
                // it also sets the pivot that all later input orbits and zooms around.
                InitCameraInfo();

                // 设置楼层状态
                LevelManager.Instance().ShowLevel(false, true);

                // 设置漫游状态
                NewCupboardEditModel model = UIController.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>();
                model.IsCameraSwitch = true; // 相机切换
                model.PostChanged();

                // 显示吊顶
                House.Instance().ShowCeiling(false);
                // 设置户型透明，显示3D物体
                House.Instance().UpdateOuterWallTransparency(true); // 设置透明，隔断
                // 设置吊顶状态
                NewCupboardEditView view = UIController.Instance().GetView<NewCupboardEditView>();
                view.ShowDropCelling(false);

                // 设置光带状态
                view.ShowDecorativeLighting(false);

                //设置家具状态
                view.ShowFurnitures(false);

                // 设置外墙阴影显示状态
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));

                // The callback runs after every display and shadow setting is applied.
                StateCallBackFunc stateCallBackFunc = UserData as StateCallBackFunc;
                if (stateCallBackFunc != null)
                {
                    stateCallBackFunc();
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
                        // 根据鼠标移动距离计算应该是偏移量,它的实际值大小是每次15、20左右
                        Vector2 mouseMove = ((Vector2)pos - m_vRightPos) / 50;
                        m_vRightPos = pos;
                        m_bMovingCamera = true;
                        // 当效果图模式的时候不上下移动
                        if (UIController.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>().IsRenderingOverLook())
                        {
                            // In rendering overlook mode vertical drag is dropped, so only
                            // horizontal orbiting remains.
                            mouseMove.y = 0;
                        }
                        else if (UIController.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>().IsRenderingOverLook())
                        {
                            mouseMove.y = 0;
                        }

                        Vector2 LookAroundSpeed = mouseMove * 20;
                        // 鼠标移动距镜头移动旋转角度
                        if (m_bRotate)
                        {
                            // Orbits around the pivot m_vLookAt rather than around the camera's
                            // own position.
                            CameraManager.Instance().Current.CameraRotate(LookAroundSpeed, m_vLookAt);
                        }
                        else
                        {
                            CameraManager.Instance().Current.CameraRotate(LookAroundSpeed, m_vLookAt);
                            m_bRotate = true;
                        }
                        break;
                    }
                case PressedKey.PK_MiddleMouseButton:
                    {
                        // 根据鼠标移动距离计算应该是偏移量,它的实际值大小是每次15、20左右
                        Vector2 mouseMove = ((Vector2)pos - m_vMidPos) / 50;
                        m_vMidPos = pos;
                        m_bMovingCamera = true;
                        CameraManager.Instance().Current.CameraPositionMove(mouseMove, Space.Self);
                        break;
                    }
            }

            return true;
        }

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

            // Only a positive delta zooms in; zero and negative both zoom out.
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
            if(base.OnKeyHold(key, eKeyStat)) {
                return true;
            }
            if (eKeyStat == PressedKey.PK_KeyDown)
            {
                switch (key)
                {
                    case KeyCode.W:
                        m_bMovingCamera = true;
                        // 根据目标点和现在的相机位置的距离就够判断目标是否能继续向前移动
                        PrivateMoveCamera(true);
                        break;
                    case KeyCode.S:
                        m_bMovingCamera = true;
                        PrivateMoveCamera(false);
                        break;
                    case KeyCode.A:
                        m_bMovingCamera = true;
                        // A and D slide sideways with no distance limit, unlike W and S; Q and E
                        // orbit by a fixed 20 around the pivot.
                        CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        m_bMovingCamera = true;
                        CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Right);
                        break;
                    case KeyCode.Q:
                        m_bMovingCamera = true;
                        CameraManager.Instance().Current.CameraRotate(new Vector2(-20, 0), m_vLookAt);
                        break;
                    case KeyCode.E:
                        m_bMovingCamera = true;
                        CameraManager.Instance().Current.CameraRotate(new Vector2(20, 0), m_vLookAt);
                        break;
                }
            }
            return true;
        }
        
        /// <summary>
        /// 前后按键移动距离
        /// </summary>
        private void PrivateMoveCamera(bool bForward)
        {
            // The distance is checked before stepping, so one step can end slightly inside 1.2 or
            // beyond 20; after that, further steps in that direction stop.
            if (bForward)
            {
                if (Vector3.Distance(CameraManager.Instance().Current.GetPosition(), m_vLookAt) > 1.2f)
                {
                    CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
                }
            }
            else
            {
                if (Vector3.Distance(CameraManager.Instance().Current.GetPosition(), m_vLookAt) < 20f)
                {
                    CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Back);
                }
            }
        }

        /// <summary>
        /// 根据收集的户型信息计算应该显示什么样的初始画面，主要是为了确定视角位置和视角方向
        /// </summary>
        private void InitCameraInfo()
        {
            Floor floor = House.Instance().GetCurrentFloor();
            // Uses the floor's biggest bound; the camera distance d is twice its size.y, so a
            // size.y of 5 gives 10.
            Rect bounds = floor.GetBiggestBound();

            // 相机看向的目标位置
            m_vLookAt = CGMath.Vector2ToVector3(bounds.center, floor.GetStartHeight());
            // 相机偏移的距离
            float camera_distance = bounds.size.y * 2;
            // 相机实际的位置，增加对中俯视
            Vector3 tmp_cam_pos = m_vLookAt + Vector3.back * camera_distance;
            // The camera is set back by d along -z and raised to start height plus d; with the
            // target at start height the offset is (0, d, -d), a 45-degree downward view.
            tmp_cam_pos.y = floor.GetStartHeight() + camera_distance;

            Vector3 dir = (m_vLookAt - tmp_cam_pos).normalized;
            // The up vector is the cross product of the view direction with world right: for dir
            // (0,-0.707,0.707) it is (0,0.707,0.707), perpendicular to dir, so the view has no
            // roll.
            Vector3 left_dir = Vector3.Cross(dir, Vector3.right);
            Vector3 eulerAngle = Quaternion.LookRotation(dir, left_dir).eulerAngles;

            // Position is set before rotation, and both go to the current camera, which Enter has
            // just switched to overlook.
            CameraManager.Instance().Current.SetPosition(tmp_cam_pos);
            CameraManager.Instance().Current.SetEulerRotation(eulerAngle);
        }
           
    }
}
