/*
 * Shows the picture view and hides the 3D render view on entry, and reverses both on exit, each
 * time before passing the transition to the base state.
 */
using UnityEngine;
using MinoLix;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.Tool;

namespace MinoLix.Game.States
{
    public class RenderPictureViewState : BaseState
    {
        public override void Enter(MinoLix.StatMgr.BaseState PreState, object UserData)
        {
            Sington<UIHelper>.Instance().ShowRenderPictureView(true);
            Sington<UIHelper>.Instance().ShowRenderIn3DView(false);
            base.Enter(PreState, UserData);
        }
        public override void Exit(MinoLix.StatMgr.BaseState NextState)
        {
            Sington<UIHelper>.Instance().ShowRenderPictureView(false);
            Sington<UIHelper>.Instance().ShowRenderIn3DView(true);
            base.Exit(NextState);
        }
    }
}
