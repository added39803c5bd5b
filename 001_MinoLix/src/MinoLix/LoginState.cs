/*
 * Shows the login screen. Entering sets the window title, switches to the 2D view camera, sets up
 * the web pages with reload turned off, and shows the login UI. Exiting hides that UI again.
 */
using UnityEngine;

namespace MinoLix
{
    namespace Game.States
    {
        using BaseState = StatMgr.BaseState;
        using CameraState = CameraMgr.CameraState;
        using CameraManager = CameraMgr.CameraManager;
        using UIHelper = MinoLix.Tool.UIHelper;
        using WebPageManager = MinoLix.WebPage.WebPageManager;
        using PcWindowsSetting = MinoLix.Utility.PcWindowsSetting;

		internal class LoginState : BaseState
        {
            public LoginState()
            {

            }

            public override void Enter(BaseState PreState, object UserData)
            {
                base.Enter(PreState, UserData);

                PcWindowsSetting.SetWindowTitle("Acme Studio");

                CameraManager.Instance().SwitchCamera(CameraState.TwoDView);

                WebPageManager.Instance().InitPages();
                // StartReload is reset after InitPages so that no page reload is pending while the
                // login screen is up.
                WebPageManager.Instance().StartReload = false;

                UIHelper.Instance().ShowLogin(true);
            }

            public override void Exit(BaseState NextState)
            {
                UIHelper.Instance().ShowLogin(false);
            }
        }
    }
}
