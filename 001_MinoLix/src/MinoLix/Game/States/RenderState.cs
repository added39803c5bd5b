/*
 * Base state shared by the render sub-states. It toggles the render UI only when a transition
 * crosses between render and non-render states, ticks the spawn manager every frame, and records
 * the screen position of each mouse button press so that subclasses can compute drag deltas in
 * their mouse-move handlers. The button and movement flags are protected state for subclasses;
 * this class writes only the positions.
 */
using UnityEngine;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.RenderView;
using MinoLix.Tool;
using MinoLix.Main;
using MinoLix.Edit3D;

namespace MinoLix.Game.States
{
    class RenderState : BaseState
    {
        private enum SideIndicate
        {
            Front,
            Back,
            Left,
            Right
        }

        protected bool m_bMovingCamera = false;
        protected bool m_bMidButtonDown = false;
        protected bool m_bLeftButtonDown = false;
        protected bool m_bRightButtonDown = false;
        protected bool m_bRotate = false;
        protected bool m_bLeftCtrlIsHold = false;

        protected Vector2 m_vMidPos = Vector2.zero;
        protected Vector2 m_vLeftPos = Vector2.zero;
        protected Vector2 m_vRightPos = Vector2.zero;

        public RenderState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            // A move between two render sub-states, such as Overlook to Roam, skips this block, so
            // the main bar background and the 3D view are set only on first entry from outside the
            // render family.
            if (!(PreState is RenderState))
            {
                Sington<UIHelper>.Instance().ShowMainBarBackground(false);
                Sington<UIHelper>.Instance().ShowRenderIn3DView(true);
            }


            Sington<UIController>.Instance().GetView<MiniMapView>().SetStateBtnSprite();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            // Teardown runs only when leaving the render family, so switching between render
            // sub-states keeps the camera flags, FOV and web views as they are.
            if (!(NextState is RenderState))
            {
                Sington<CameraManager>.Instance().ResetRoamCameraFOV();
                Sington<RenderCameraFlagMgr>.Instance().Exit();
                Sington<UIHelper>.Instance().ShowRenderIn3DView(false);
                Sington<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
                Sington<UIHelper>.Instance().ShowRenderPriceWebView(false, null, 0, null);
                Sington<UIHelper>.Instance().ShowNormalPicView(false, null, null);
                Sington<UIHelper>.Instance().ShowCustomUrlWebView(false);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            Sington<SpawnManager>.Instance().Tick(deltaTime);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            m_vRightPos = pos;
            return true;
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            m_vLeftPos = pos;

            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            m_vMidPos = pos;

            return true;
        }
    }
}
