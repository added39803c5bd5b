using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Main;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Game.States
{
    /// <summary>
    /// The 3D editor's top view: the orthographic top camera framed on the current floor (again
    /// on AdjustToHouse, e.g. after a resize), ceiling hidden and furniture shown, with
    /// middle-drag panning and wheel zoom; objects are edited as in the other 3D views (their
    /// height stays, MovableObject pins it here). Returning from a save it started keeps the view.
    /// </summary>
    public class TopViewState : ThreeDState
    {
        /// <summary>
        /// World point under the cursor at the middle press or last pan step: the pan's anchor.
        /// </summary>
        private Vector3 m_vPressedInWorld = Vector3.zero;

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            SaveState state = PreState as SaveState;
            if (state == null || state.PreState != this)
            {
                CameraManager.Instance().SwitchCamera(CameraState.TopView);
                LevelManager.Instance().ShowLevel(false, true);
                Edit3DModel model3d = UIController.Instance().GetModel<Edit3DView, Edit3DModel>();
                model3d.IsCameraSwitch = true;
                model3d.PostChanged();
                Edit3DView view3d = UIController.Instance().GetView<Edit3DView>();
                view3d.ShowDropCelling(false);
                view3d.ShowDecorativeLighting(false);
                view3d.ShowFurnitures(true);
                House.Instance().ShowCeiling(false);
                CloseLightShadow();

                StateCallBackFunc CallBackFunc = UserData as StateCallBackFunc;
                if (CallBackFunc != null)
                {
                    CallBackFunc();
                }
                // Framed last, on whatever floor is current after the callback.
                AdjustToHouse();
            }
        }

        public override void Exit(BaseState NextState)
        {
            RecoverLightShadow();
            base.Exit(NextState);
        }

        /// <summary>
        /// Fits the top camera to the current floor's bound (0.55 of its longer side as the half
        /// height, a small margin) and centres it over the floor, keeping its height.
        /// </summary>
        public void AdjustToHouse()
        {
            Camera camera = CameraManager.Instance().GetCtrl(CameraState.TopView).GetCamera();
            if (camera == null)
            {
                return;
            }
            Rect r = House.Instance().GetCurrentFloor().GetBound();
            camera.orthographicSize = Mathf.Max(r.width, r.height) * 0.55f;
            Vector3 p = CGMath.Vector2ToVector3(r.center, 0);
            camera.transform.position = new Vector3(p.x, camera.transform.position.y, p.z);
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            if (base.OnMButtonDown(pos))
            {
                TopViewCamera camera = CameraManager.Instance().Current as TopViewCamera;
                if (camera != null)
                {
                    m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
                }
                return true;
            }
            return false;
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

        /// <summary>
        /// A middle drag pans so the point under the cursor stays under it.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            TopViewCamera camera = CameraManager.Instance().Current as TopViewCamera;
            if (PressedKey.PK_MiddleMouseButton != ePressedKey || camera == null)
            {
                return false;
            }
            Vector3 vDelta = camera.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
            camera.SetMoveDistance(new Vector2(-vDelta.x, -vDelta.z));
            camera.CameraPositionMove(CameraMoveState.None);
            m_vPressedInWorld = camera.GetCamera().ScreenToWorldPoint(pos);
            m_bMovingCamera = true;
            return true;
        }

        /// <summary>
        /// The wheel zooms in (forward) or out (back).
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta))
            {
                return true;
            }
            CameraManager.Instance().Current.CameraPositionMove(delta > 0 ? CameraMoveState.Forward : CameraMoveState.Back);
            return true;
        }
    }
}
