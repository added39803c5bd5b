using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.Tool;

namespace MinoLix.Game.States
{
	/// <summary>
	/// 墙面编辑状态: the wall face chosen in WallFaceToolEnterState is edited in the 2D wall-face
	/// editor, with its web panel beside it.
	/// </summary>
	internal class WallFaceEditState : BaseState
	{
		/// <summary>
		/// Shows the wall-face web panel and edit view together. Exit hides both.
		/// </summary>
		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			CameraManager.Instance().SwitchCamera(CameraState.TwoDView);
			UIHelper.Instance().ShowWallFaceLeftPanelWebView(true);
			UIHelper.Instance().ShowWallFaceEditView(true);
		}

		public override void Exit(BaseState NextState)
		{
			base.Exit(NextState);
			UIHelper.Instance().ShowWallFaceLeftPanelWebView(false);
			UIHelper.Instance().ShowWallFaceEditView(false);
		}
	}
}
