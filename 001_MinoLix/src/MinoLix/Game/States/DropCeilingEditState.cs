/*
 * Runs the suspended-ceiling editing state. Entry refreshes the system operation controls,
 * switches to the 2D camera and shows the suspended-ceiling view, and exit hides that view again.
 */
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using MinoLix.OM;
using MinoLix.MainBar;


namespace MinoLix.Game.States
{
    class DropCeilingEditState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            Sington<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();
            Sington<CameraManager>.Instance().SwitchCamera(CameraState.TwoDView);
            Sington<UIHelper>.Instance().ShowSuspendCelling(true);
        }
        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            Sington<UIHelper>.Instance().ShowSuspendCelling(false);
        }
    }
}
