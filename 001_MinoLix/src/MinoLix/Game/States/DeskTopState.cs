/*
 * Runs the desktop state. On entry it hides the HUD resource message, updates the main bar home
 * button, switches to the 2D camera and shows the design navigation web view and the main bar;
 * Exit reverses the HUD, web-view and home-button changes. The database is initialised only when
 * arriving from InitState or LoginState. A StateCallBackFunc passed as UserData runs after the
 * views are set up. The LoadHome console command picks an hpack file and hands it to
 * LoadHpackState.
 */
using System;
using PritaDex;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.MainBar;

using MinoLix.DatabaseOption;
using MinoLix.AutoSaveMgr;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;

namespace MinoLix.Game.States
{
    class DeskTopState : BaseState
    {
        public DeskTopState()
        {
            
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            Sington<UIController>.Instance().GetView<HUDView>().ShowResMessage(false);
            Sington<UIController>.Instance().GetView<MainBarView>().UpdateHomeBtn(true);

            if (PreState is InitState || PreState is LoginState)
            {
                Sington<DatabaseHelper>.Instance().InitDatabase();
            }

            Sington<CameraManager>.Instance().SwitchCamera(CameraState.TwoDView);
            Sington<UIHelper>.Instance().ShowDesignNavWebView(true);
            Sington<UIHelper>.Instance().ShowMainBar(true);
            Sington<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();
            Sington<UIHelper>.Instance().Show3DSidePanelCtrlView(false);

            // UserData of any other type, or null, is ignored.
            StateCallBackFunc function = UserData as StateCallBackFunc;
            if (function != null)
            {
                function();
            }
            // When IsFirstIn reports true, the auto-save web view is shown if there is a crash
            // record, an auto-save file or an ignore marker.
            if (IsFirstIn())
            {
                if (Sington<AutoSaveManager>.Instance().IsCrashExist()
                    || Sington<AutoSaveManager>.Instance().IsAutoSaveFileExist() 
                    || Sington<AutoSaveManager>.Instance().IsIgnoreExist())
                {
                    Sington<UIHelper>.Instance().ShowAutoSaveWebView(true);
                }
            }
        }
        public override void Exit(BaseState NextState)
        {
            Sington<UIController>.Instance().GetView<HUDView>().ShowResMessage(true);
            Sington<UIHelper>.Instance().ShowDesignNavWebView(false);
            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);
            Sington<UIHelper>.Instance().ShowCustomUrlWebView(false);
            Sington<UIController>.Instance().GetView<MainBarView>().UpdateHomeBtn(false);
        }



        [Console]
        static void LoadHome()
        {
            // This is an exact type check, so states derived from DeskTopState are rejected too.
            if (Sington<StateMgr>.Instance().GetCurState().GetType() != typeof(DeskTopState))
            {
                Debug.LogError("只能在桌面状态使用LoadHome命令");
                return;
            }

            string pFile =  null;
            // A dialog result of 0 returns without loading. An empty chosen path is also ignored
            // below.
            if (PritaDex.Utility.StaticFuncs.DisplayFileSelect(Utility.PcWindowsSetting.ParentHandle,"loadHome", "hpack文件(*.hpack)|*.hpack||", ref pFile) == 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(pFile))
            {
                // The path is stored on House before the asynchronous switch to LoadHpackState.
                Sington<House>.Instance().SetLoadingPath(pFile);
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(LoadHpackState));
            }
        }
    }
}
