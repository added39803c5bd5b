/*
 * Puts the cupboard editor into a top-down orthographic view. On entry it switches to the top-view
 * camera and fits it over the current floor. It then hides the ceiling, drop ceiling and lighting
 * strips, shows furniture, turns window/door and furniture shadows off, and runs any callback
 * passed as entry data. Middle-drag pans by the world distance the cursor travels, the wheel steps
 * the camera forward or back, and leaving the state clears the model's control-panel flag.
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
using PritaDex.OM.GPCWrapper;
using MinoLix.Main;
using Tween;
using MinoLix.Game;

namespace MinoLix
{
    class CupTVState : CupboardEditState
    {
        // 鼠标中键按下的位置
        private Vector3 m_vPressedInWorld = Vector3.zero;

        public CupTVState() : base() { }

        public override void Enter(StatMgr.BaseState PreState,object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState save_state = PreState as SaveState;
            // Setup is skipped only when coming back from a SaveState that was entered from this
            // same state, keeping the view as it was. InitCameraPos must follow SwitchCamera,
            // since it does nothing unless the top-view camera is current.
            if (save_state == null || (save_state != null && save_state.PreState != this))
            {
                // 镜头切换顶视图视角
                CameraManager.Instance().SwitchCamera(CameraState.TopView);

                // 设置楼层状态
                LevelManager.Instance().ShowLevel(false, true);

                // 恢复镜头
                InitCameraPos();

                // 关闭其他的状态
                // 显示吊顶
                House.Instance().ShowCeiling(false);

                // 设置漫游状态
                CupboardEditModel model = UIController.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                model.IsCameraSwitch = true; // 相机切换
                model.PostChanged();

                // 设置吊顶状态
                CupboardEditView view = UIController.Instance().GetView<CupboardEditView>();
                view.ShowDropCelling(false);

                // 设置光带状态
                view.ShowDecorativeLighting(false);

                //设置家具状态
                view.ShowFurnitures(true);

                // 设置外墙阴影显示状态
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, false));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, false));

                // The callback runs after all display and shadow settings are in place.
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
            // The flag is cleared after base Exit, so it is false in whatever state follows.
            UIController.Instance().GetModel<CupboardEditView, CupboardEditModel>().m_bShowCtrlPanel = false;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // The base result is ignored; the click is always reported handled.
            base.OnLButtonDown(pos);
            return true;
        }

        // 鼠标左键弹起
        public override bool OnLButtonUp(Vector3 pos)
        {
            base.OnLButtonUp(pos);
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);
            TopViewCamera top_camera = CameraManager.Instance().Current as TopViewCamera;
            if(top_camera == null){
                return false;
            }
            // Records the world point under the cursor as the pan reference; when the top-view
            // camera is not current, false is returned and the old reference stays.
            m_vPressedInWorld = top_camera.GetCamera().ScreenToWorldPoint(pos);
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            if (ePressedKey == PressedKey.PK_MiddleMouseButton)
            {
                TopViewCamera top_camera = CameraManager.Instance().Current as TopViewCamera;
                if(top_camera == null){
                    return false;
                }
                Vector3 pos_in_world = top_camera.GetCamera().ScreenToWorldPoint(pos);
                // Pans by the world distance the cursor moved, negated on x and z: a cursor point
                // moving from x 3 to x 5 gives a move distance x of -2.
                Vector3 delta = pos_in_world - m_vPressedInWorld;
                top_camera.SetMoveDistance(new Vector2(-delta.x, -delta.z));
                top_camera.CameraPositionMove(CameraMoveState.None);

                // Re-read after the camera has moved, so the next delta covers only new cursor
                // movement and not the shift the pan itself caused.
                m_vPressedInWorld = top_camera.GetCamera().ScreenToWorldPoint(pos);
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

            // Wheel steps are ignored while any mouse button is held, but still reported handled.
            if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown)
            {
                return true;
            }

            // Mathf.Sign returns 1 for zero, so a delta of 0 steps forward.
            if(Mathf.Sign(delta) > 0){
                CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
            }else{
                CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Back);
            }
            return true;
        }

        // 初始化相机位置和尺寸，保证俯视整个画面
        public void InitCameraPos()
        {
            TopViewCamera top_camera = CameraManager.Instance().Current as TopViewCamera;
            if(top_camera == null){
                return;
            }
            Camera cam = top_camera.GetCamera();
            if (cam != null)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                Rect bounds = floor.GetBound();
                // The larger floor extent times 0.7 becomes the orthographic half-height: bounds
                // 10 wide and 6 long give a size of 7, a view 14 units tall.
                float length = bounds.max.y - bounds.min.y;
                float wide = bounds.max.x - bounds.min.x;
                // 求出正交投影的视野尺寸
                if (wide <= length)
                {
                    cam.orthographicSize = length * 0.7f;
                }
                else
                {
                    cam.orthographicSize = wide * 0.7f;
                }
                Vector3 center_pos = CGMath.Vector2ToVector3(bounds.center, 0);
                // Only x and z come from the bound center; the camera keeps its own height.
                cam.transform.position = new Vector3(center_pos.x, cam.transform.position.y, center_pos.z);
            }
        }
    }
}
