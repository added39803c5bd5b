/*
 * Controls the system-operation popup, which offers logout, exit, close and return-home actions.
 * The pointer drives its visibility: hovering the trigger area opens it, leaving that area closes
 * it, and releasing the left button outside the panel also closes it. Return home runs the same
 * floor and dirty checks as the main bar before moving to DeskTopState. OnShow hides the cancel
 * button while the desktop state is current.
 */
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.MainBar
{
    class SystemOperationView : ViewPresenter
    {
        [SerializeField]
        GameObject  m_CancelBtn;                   //取消按钮
        [SerializeField]
        GameObject  m_ExitBtn;                     //退出按钮
        [SerializeField]
        GameObject  m_CloseBtn;                    //关闭按钮
        [SerializeField]
        GameObject  m_Panel;                       //本面板
        [SerializeField]
        GameObject  m_btnHome;                     //返回主页
        [SerializeField]
        GameObject  m_btnLogout;                   //退出当前用户
        [SerializeField]
        GameObject  m_btnOnExitPanel;              //鼠标移动到此处显示信息框

        /// <summary>
        /// The logout button and the cancel button share ClickCancelBtn, which logs out. The
        /// trigger area opens the popup on pointer enter and closes it on exit.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CancelBtn).onClick      = ClickCancelBtn;
            UIEventListener.Get(m_ExitBtn).onClick        = ClickExitBtn;
            UIEventListener.Get(m_CloseBtn).onClick       = CloseBtnClick;
            UIEventListener.Get(m_btnHome).onClick        = OnClickReturn;
            UIEventListener.Get(m_btnLogout).onClick      = ClickCancelBtn;
            UIEventListener.Get(m_btnOnExitPanel).onExit  = CloseBtnClick;
            UIEventListener.Get(m_btnOnExitPanel).onEnter = ShowBtnClick;
        }

        protected override void OnShow()
        {
            base.OnShow();
            MenuItemCtrl();
        }

        /// <summary>
        /// Tests each mouse move against the trigger area's RectTransform and shows or hides the
        /// popup to match. It returns false, so the move is not marked as handled.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if( ScreenPointTest(m_btnOnExitPanel.GetComponent<RectTransform>(),pos))
            {
                Sington<UIHelper>.Instance().ShowSystemOperationView(true);
            }
            else
            {
                Sington<UIHelper>.Instance().ShowSystemOperationView(false);
            }
            return false;
        }

        /// <summary>
        /// A left-button release outside the panel's rect closes the popup. Inside the rect, only
        /// the buttons' own click handlers act.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (!ScreenPointTest(m_Panel.GetComponent<RectTransform>(), pos))
            {
                Sington<UIHelper>.Instance().ShowSystemOperationView(false);
            }
            return false;
        }

        /// <summary>
        /// On the desktop only logout is offered; in any other state only return home is offered.
        /// </summary>
        public void StateCtrl()
        {
            if (Sington<StateMgr>.Instance().GetCurState() as DeskTopState != null)
            {
                m_btnHome.SetActive(false);
                m_btnLogout.SetActive(true);
            }
            else
            {
                m_btnHome.SetActive(true);
                m_btnLogout.SetActive(false);
            }
        }

        /// <summary>
        /// The cancel button, which logs out, is hidden while the desktop state is current and
        /// shown in any other state.
        /// </summary>
        private void MenuItemCtrl()
        {
            if (Sington<StateMgr>.Instance().GetCurState() as DeskTopState != null)
            {
                m_CancelBtn.SetActive(false);
            }
            else
            {
                m_CancelBtn.SetActive(true);
            }
        }

        /// <summary>
        /// Closes the user-center view and this popup first, then follows the same branches as
        /// MainBarView.OnClickReturn. Unlike that method, it does not return early when the desktop
        /// state is already current.
        /// </summary>
        private void OnClickReturn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);
            Sington<UIHelper>.Instance().ShowSystemOperationView(false);
           

            if (Sington<Game.HouseManager.House>.Instance().GetCurrentFloor() != null)
            {
                if (Sington<Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
                {
                    Sington<UIHelper>.Instance().ShowMessageBox("提示", "是否放弃修改?", MessageBox.MessageBoxStyle.MB_YESNO, OnConfirmEmptyDesktop);
                }
                else if (Sington<Game.HouseManager.House>.Instance().IsDirty())
                {
                    Sington<UIHelper>.Instance().ShowMessageBox("提示", "是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmReturnDesktop);
                }
                else
                {
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));
                    Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                }
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;

            }

        }

        /// <summary>
        /// Yes goes to the desktop and resets the show states of House and Edit3DView; No only
        /// closes the box.
        /// </summary>
        private void OnConfirmEmptyDesktop(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
               
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                Sington<Game.HouseManager.House>.Instance().ResetShowStatus();
                Sington<UIMgr.UIController>.Instance().GetView<Edit3D.Edit3DView>().ResetShowBtnStatus();
            }
            else if (name == "NoBtn")
            {
               
            }
        }

        /// <summary>
        /// Draw2DState saves as 2D and any other state saves as 3D. Yes saves through SaveState and
        /// then enters DeskTopState, No returns without saving, and any other button only closes
        /// the box.
        /// </summary>
        private void OnConfirmReturnDesktop(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();

            Game.States.Draw2DState s2d = Sington<StateMgr>.Instance().GetCurState() as Game.States.Draw2DState;
            Game.HouseManager.HouseType type = Game.HouseManager.HouseType.e_None;
            if (s2d != null)
            {
                type = Game.HouseManager.HouseType.e_2DType;
            }
            else
            {
                type = Game.HouseManager.HouseType.e_3DType;
            }

            if (obj.name == "YesBtn")
            {
              
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(DeskTopState), type));
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                Sington<Game.HouseManager.House>.Instance().ResetShowStatus();
                Sington<UIMgr.UIController>.Instance().GetView<Edit3D.Edit3DView>().ResetShowBtnStatus();
            }
            else if (obj.name == "NoBtn")
            {
                
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));    
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                Sington<Game.HouseManager.House>.Instance().ResetShowStatus();
                Sington<UIMgr.UIController>.Instance().GetView<Edit3D.Edit3DView>().ResetShowBtnStatus();

            }
        }

        private void CloseBtnClick(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowSystemOperationView(false);
        }

        private void ShowBtnClick(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowSystemOperationView(true);
        }

        /// <summary>
        /// Closes the popup, then logs out through SystemOperationCtrl.
        /// </summary>
        private void ClickCancelBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowSystemOperationView(false);
            Sington<SystemOperationCtrl>.Instance().SysOperation(SysOperationType.Logout);
        }

        /// <summary>
        /// Closes the popup, then asks SystemOperationCtrl to exit the application.
        /// </summary>
        private void ClickExitBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowSystemOperationView(false);
            Sington<SystemOperationCtrl>.Instance().SysOperation(SysOperationType.ExitApp);
        }

    }
}
