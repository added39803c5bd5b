/*
 * Routes logout and app-exit requests through a save check. SysOperation inspects House's current
 * floor and the current state: with no floor, in DeskTopState, or when a non-empty floor is not
 * dirty it acts at once; otherwise it shows a yes/no discard prompt for an empty floor or a
 * yes/no/cancel save prompt. The operation travels as int user data that OnConfirmEmpty and
 * OnConfirm read back from the clicked button's UIEventListener. Logout posts a logout request,
 * and its event callback clears login data and switches to LoginState.
 */
using MinoLix.AutoSaveMgr;
using MinoLix.Game;
using MinoLix.Impl;
using MinoLix.LoginUI;
using MinoLix.Manager.ConfigMgr;
using MinoLix.MessageBox;
using MinoLix.StatMgr;
using PritaDex.Utility;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game.Event;
using MinoLix.Edit3D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Tool;

namespace MinoLix.Game
{
    /// <summary>
    /// 处理系统级的操作，比如退出，注销等
    /// </summary>
    class SystemOperationCtrl : Sington<SystemOperationCtrl>
    {
        /// <summary>
        /// Example: ExitApp with a non-empty, dirty floor while in Draw2DState shows the save
        /// prompt; the same request in DeskTopState quits at once.
        /// </summary>
        public void SysOperation(SysOperationType sysType)
        {
            if(Sington<House>.Instance().GetCurrentFloor() != null)
            {
                BaseState curState = Sington<StateMgr>.Instance().GetCurState();
                // An empty floor asks about discarding changes without checking the dirty flag,
                // unless the state is DeskTopState.
                if (Sington<House>.Instance().GetCurrentFloor().IsEmpty())
                {
                    //相同情况不做保存提示
                    if (curState is DeskTopState)
                    {
                        switch (sysType)
                        {
                            case SysOperationType.Logout:
                                {
                                    Logout();
                                    break;
                                }
                            case SysOperationType.ExitApp:
                                {
                                    AppExit();
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // The operation is boxed as int so the button callback can cast it back to
                        // SysOperationType.
                        Sington<UIHelper>.Instance().ShowMessageBox("提示",
                            "是否放弃修改?", MessageBoxStyle.MB_YESNO, OnConfirmEmpty, (int)sysType, true);
                    }
                }
                else
                {
                    // DeskTopState skips the save prompt even when the house is dirty.
                    if (Sington<House>.Instance().IsDirty() && !(curState is DeskTopState))
                    {
                        Sington<UIHelper>.Instance().ShowMessageBox("提示",
                            "是否保存?", MessageBoxStyle.MB_YESNOCANCEL, OnConfirm, (int)sysType, true);
                    }
                    else
                    {
                        switch (sysType)
                        {
                            case SysOperationType.Logout:
                                {
                                    Logout();
                                    break;
                                }
                            case SysOperationType.ExitApp:
                                {
                                    AppExit();
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                switch (sysType)
                {
                    case SysOperationType.Logout:
                        {
                            Logout();
                            break;
                        }
                    case SysOperationType.ExitApp:
                        {
                            AppExit();
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        void AppExit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Closes the box first, then branches on the clicked GameObject's name: "YesBtn" deletes
        /// the autosave file and runs the stored operation, while "NoBtn" and any other name only
        /// close it.
        /// </summary>
        private void OnConfirmEmpty(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            UIEventListener listener = obj.GetComponent<UIEventListener>();
            string name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    {
                        Sington<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                        switch ((SysOperationType)listener.m_UserData)
                        {
                            case SysOperationType.Logout:
                                {
                                    Logout();
                                    break;
                                }
                            case SysOperationType.ExitApp:
                                {
                                    AppExit();
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case "NoBtn":
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// The house type sent with the save is 2D when the current state is Draw2DState and 3D
        /// otherwise. "YesBtn" saves and then acts, "NoBtn" drops the autosave and acts at once,
        /// and "CancelBtn" only closes the box.
        /// </summary>
        private void OnConfirm(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            UIEventListener listener = obj.GetComponent<UIEventListener>();
            // Read before the switch so the save-completion delegate can capture the operation.
            int type = (int)listener.m_UserData;
            Draw2DState ds = Sington<StateMgr>.Instance().GetCurState() as Draw2DState;
            HouseType ht = HouseType.e_None;
            if (ds != null)
            {
                ht = HouseType.e_2DType;
            }
            else
            {
                ht = HouseType.e_3DType;
            }
            string name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    {
                        BaseState curstate = Sington<StateMgr>.Instance().GetCurState();
                        // ExecuteAction is the completion delegate, so logout or exit happens when
                        // SaveOffState invokes it, not when this line runs.
                        SingtonWithComponent<SystemManager>.Instance().StartCoroutine(SaveState.SaveOffState(new SavingOptions(curstate.GetType(), ht,"",false, delegate ()
                        {
                            ExecuteAction((SysOperationType)type);
                        })));
                        // These resets run right after the save coroutine starts, before the save
                        // finishes.
                        Sington<House>.Instance().InitCamera = true;
                        Sington<House>.Instance().ResetShowStatus();
                        Sington<UIController>.Instance().GetView<Edit3DView>().ResetShowBtnStatus();
                        break;
                    }
                case "NoBtn":
                    {
                        Sington<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                        Sington<House>.Instance().InitCamera = true;
                        Sington<House>.Instance().ResetShowStatus();
                        Sington<UIController>.Instance().GetView<Edit3DView>().ResetShowBtnStatus();
                        switch ((SysOperationType)type)
                        {
                            case SysOperationType.Logout:
                                {
                                    Logout();
                                    break;
                                }
                            case SysOperationType.ExitApp:
                                {
                                    AppExit();
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case "CancelBtn":
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as the inline switches; values other than Logout and ExitApp do nothing.
        /// </summary>
        void ExecuteAction(SysOperationType type)
        {
            switch (type)
            {
                case SysOperationType.Logout:
                    {
                        Logout();
                        break;
                    }
                case SysOperationType.ExitApp:
                    {
                        AppExit();
                        break;
                    }
                default:
                    break;
            }
        }
        void Logout()
        {
            LoginOutEvent evt = new LoginOutEvent(null);
            // The listener is registered on the event before the request is posted, so the
            // response event has a handler when it comes back.
            Sington<EventDispatcher>.Instance().RegistEventListener(evt, LoginOutCall);
            LoginOutRequest.PostRequest(new object[] { Sington<URLconfig>.Instance().UserLoginOutUrl,evt });
        }
        /// <summary>
        /// Login data is cleared from the model and the view before the asynchronous switch to
        /// LoginState begins.
        /// </summary>
        private void LoginOutCall(EventBase eBase)
        {
            Sington<UIController>.Instance().GetModel<LoginView, LoginModel>().CleanLoginState();
            Sington<UIController>.Instance().GetView<LoginView>().ClearUserInfo();
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(LoginState), null);
        }
    }
}
