using UnityEngine;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.LightsEdit;

namespace MinoLix.Game.States
{
    /// <summary>
    /// Shared base of the light editor's states (top view, overlook, roam). Arriving from outside
    /// the light editor it remembers the state to go back to and shows the light editor's panels;
    /// leaving the light editor it hides them. Moving between its own states, or through a save and
    /// back, leaves the panels as they are. It keeps which mouse buttons are held and where a
    /// right or middle drag started, for the subclasses' camera moves.
    /// </summary>
    class LightsEditState : BaseState
    {
        protected bool m_bMovingCamera = false;
        protected bool m_bMidButtonDown = false;
        protected bool m_bLeftButtonDown = false;
        protected bool m_bRightButtonDown = false;
        protected Vector3 m_vPressedInWorld = Vector3.zero;
        protected Vector2 m_vMidPos = Vector2.zero;
        protected Vector2 m_vRightPos = Vector2.zero;

        public LightsEditState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState saveState = PreState as SaveState;
            bool bBackFromSave = saveState != null && saveState.PreState is LightsEditState;
            if (!(PreState is LightsEditState) && !bBackFromSave)
            {
                Sington<UIController>.Instance().GetView<LightsEditView>().SetPreState(PreState);
                Sington<UIHelper>.Instance().ShowLightsEdit(true);
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            if (!(NextState is LightsEditState) && !(NextState is SaveState))
            {
                Sington<UIHelper>.Instance().ShowLightsEdit(false);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Sington<SpawnManager>.Instance().Tick(deltaTime);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            m_bRightButtonDown = true;
            m_vRightPos = pos;
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            m_bRightButtonDown = false;
            m_bMovingCamera = false;
            return false;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            m_bMidButtonDown = true;
            m_vMidPos = pos;
            return false;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bMidButtonDown = false;
            m_bMovingCamera = false;
            return false;
        }
    }
}
