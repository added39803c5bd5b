/*
 * Drives the top menu bar. PostInit wires click, enter and exit callbacks through UIEventListener,
 * and OnShow fills in the nickname and avatar with coroutines that poll UserHelper once per frame.
 * Hovering the home, settings and resize buttons shows one shared tooltip image, taken from the
 * GameObject stored in each listener's m_UserData. F11 and the resize buttons switch between full
 * screen and the last listed resolution. Returning home checks the House singleton's current floor
 * and dirty flag before StateMgr moves to DeskTopState, either directly, through a confirmation
 * dialog, or through SaveState.
 */
using System.Collections;
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.MainBar
{
    /// <summary>
    /// 主菜单栏UI控制
    /// </summary>
    public class MainBarView : ViewPresenter
    {
        #region PROPERTIES
        [SerializeField]
        private GameObject  BackgroundPanel;                       //背景图片
        [SerializeField]
        private GameObject  UserInfoBtn;                           //个人按钮
        [SerializeField]
        private GameObject  m_btnSet;                              //设置按钮
        [SerializeField]
        private GameObject m_btnHome;                              //首页返回按钮
        [SerializeField]
        private Text m_NickName;                                   //用户名
        [SerializeField]
        private Image m_Avatar;                                    //用户头像
        [SerializeField]
        private GameObject m_btnBlowUp;                            //放大按钮
        [SerializeField]
        private GameObject m_btnShrink;                            //缩小按钮
        [SerializeField]
        private GameObject m_MenuBarPanel;                         //菜单栏面板
        [SerializeField]
        private GameObject m_imgHome;                              //返回首页    
        [SerializeField]
        private GameObject m_imgFull;                              //全屏按钮
        [SerializeField]
        private GameObject m_imgUnFull;                            //取消全屏按钮
        [SerializeField]
        private GameObject m_imgSet;                               //设置按钮
        [SerializeField]
        private GameObject m_SelectBtnPanel;                       //点击了个人中心按钮时候弹出的面板
        [SerializeField]
        private GameObject m_btnPersonalCenter;                    //个人中心按钮
        [SerializeField]
        private GameObject m_btnEnterBackGround;                   //进入后台系统按钮
        [SerializeField]
        private GameObject m_btnExit;                              //退出系统按钮
        [SerializeField]
        private GameObject m_btnHelp;                              //帮助按钮
        [SerializeField]
        private GameObject m_HelpBtnPanel;                         //点击了帮助按钮所弹出的面板
        [SerializeField]
        private GameObject m_btnNoviceGuide;                       //新手指南按钮
        [SerializeField]
        private GameObject m_btnOperationManual;                   //操作流程按钮
        [SerializeField]
        private GameObject m_btnBeautifulSchool;                   //美丽学校按钮
        [SerializeField]
        private GameObject m_btnGarnevelOffWeb;                    //官网按钮
        [SerializeField]
        private GameObject m_imgTitleLine;                         //非启动器状态下信息提示文字下的线条
        [SerializeField]
        private Image m_CircleMaskImg;                             //一个圆形遮罩
        #endregion

        #region PRIVATE_VARIABLE
        /// <summary>
        /// Alpha given to dimmed controls by HomeHideFunc and DisableBtnOrActiveBtn; active
        /// controls get 1.0 instead.
        /// </summary>
        float m_fDisableAlpha = 0.3f;   //禁用透明度
        #endregion
        #region VIRTUAL_FUNC
        /// <summary>
        /// The help and user-info buttons open their sub panels on pointer enter rather than on
        /// click. The four tooltip buttons share ShowChildOnEnterBtn and HideChildOnExitBtn. Each
        /// of them needs m_UserData set to its tooltip image object, because the enter handler
        /// casts that value back to a GameObject.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnPersonalCenter).onClick                = ClickUserInfoBtn;
            UIEventListener.Get(m_btnEnterBackGround).onClick         = OnEnterBackStageBtnClick;
            UIEventListener.Get(m_btnExit).onClick                         = OnClickLogout;
            UIEventListener.Get(m_btnHelp).onEnter                         = OnHelpBtnEnter;
            UIEventListener.Get(m_btnNoviceGuide).onClick                  = OnNoviceGuideBtnClick;
            UIEventListener.Get(m_btnOperationManual).onClick              = OnOperationManualtnClick;
            UIEventListener.Get(m_btnBeautifulSchool).onClick              = OnBeautifulClick;
            UIEventListener.Get(m_btnGarnevelOffWeb).onClick               = OnCalveToNteClick;
            UIEventListener.Get(UserInfoBtn).onEnter                       = EnterUserInfoBtn;
            UIEventListener.Get(m_btnSet).onClick                          = OnClickSet;
            UIEventListener.Get(m_btnHome).onClick                         = OnClickReturn;
            UIEventListener.Get(m_btnBlowUp).onClick                       = OnClickBlowUp;
            UIEventListener.Get(m_btnShrink).onClick                       = OnClickShrink;
            // Stores the tooltip source image on the listener, so the shared enter handler can
            // tell which image belongs to the hovered button.
            UIEventListener.Get(m_btnHome).m_UserData = m_imgHome;
            UIEventListener.Get(m_btnHome).onEnter                         = ShowChildOnEnterBtn;
            UIEventListener.Get(m_btnSet).m_UserData = m_imgSet;
            UIEventListener.Get(m_btnSet).onEnter                          = ShowChildOnEnterBtn;
            UIEventListener.Get(m_btnBlowUp).m_UserData = m_imgFull;
            UIEventListener.Get(m_btnBlowUp).onEnter                       = ShowChildOnEnterBtn;
            UIEventListener.Get(m_btnShrink).m_UserData = m_imgUnFull;
            UIEventListener.Get(m_btnShrink).onEnter                       = ShowChildOnEnterBtn;
            UIEventListener.Get(m_btnHome).onExit                          = HideChildOnExitBtn;
            UIEventListener.Get(m_btnSet).onExit                           = HideChildOnExitBtn;
            UIEventListener.Get(m_btnBlowUp).onExit                        = HideChildOnExitBtn;
            UIEventListener.Get(m_btnShrink).onExit                        = HideChildOnExitBtn;

        }

        /// <summary>
        /// The nickname and avatar load asynchronously, so the bar shows first and the text and
        /// image fill in once UserHelper has them. UpdateToolBar then picks which resize button is
        /// visible for the current resolution.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            UpdateUserNikeName();
            StartCoroutine(LoaderAvatarImg());
            UpdateToolBar();
           
        }

        protected override void OnHide()
        {
            base.OnHide();
            //主面板下的按钮子菜单关掉
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
            // Closes through UIHelper both the tooltip image and the hovered sub panel that the
            // enter handlers opened.
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(false, AlertSubPanelView.SubPanelType.None, null);
        }
        /// <summary>
        /// 显示子菜单栏
        /// </summary>
        private void ShowChildOnEnterBtn(GameObject obj)
        {
            // obj is the hovered button. Its listener's m_UserData holds the tooltip image
            // assigned in PostInit, and a button without that assignment would make showChildObj
            // null here.
            GameObject showChildObj = obj.GetComponent<UIEventListener>().m_UserData as GameObject;
            RectTransform listenerRectTran = showChildObj.GetComponent<RectTransform>();
            // Passes on the image's sprite and world position, so the tooltip is placed at that
            // image.
            Sington<UIHelper>.Instance().ShowAlertImgView(true, showChildObj.GetComponent<Image>().sprite, listenerRectTran.position);
        }

        /// <summary>
        /// Enables or dims only the home button. With false, alpha drops to 0.3 and raycastTarget
        /// is turned off, so the Image stops catching pointer events, and the title line is hidden
        /// as well.
        /// </summary>
        public void HomeHideFunc(bool isActive)
        {
            float desiredAlpha = isActive ? 1.0f : m_fDisableAlpha;

            Image ins = m_btnHome.GetComponent<Image>();
            ins.raycastTarget = isActive;
            var color = ins.color;
            color.a = desiredAlpha;
            ins.color = color;

            m_imgTitleLine.SetActive(isActive);
        }
        /// <summary>
        /// 隐藏子菜单栏
        /// </summary>
        private void HideChildOnExitBtn(GameObject obj)
        {
            // All four tooltip buttons share this exit handler. It ignores obj and hides the
            // single shared tooltip.
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        /// <summary>
        /// F11 acts like a click on whichever resize button is visible: blow-up when windowed,
        /// shrink otherwise. It returns true to mark the key as handled, and any other key returns
        /// false.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (key == KeyCode.F11)
            {
                if (m_btnBlowUp.activeSelf)
                {
                    OnClickBlowUp(m_btnBlowUp);
                }
                else
                {
                    OnClickShrink(m_btnShrink);
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新用户名称
        /// </summary>
        public void UpdateUserNikeName()
        {
            // Runs as a coroutine because the nickname may not be available yet; UserNickName
            // waits for it.
            StartCoroutine(UserNickName());
        }
        /// <summary>
        /// 更新工具条
        /// </summary>
        public void UpdateToolBar()
        {
            // OnClickBlowUp passes (-1, -1) to SetResolution, so a negative width here is treated
            // as full screen and shows the shrink button. A width of 1280, for example, shows the
            // blow-up button instead.
            if(DefaultProperty.VCURRENT_RESOLUTION.x < 0)
            {
                //显示缩小
                ShowShrinkBtn();
            }else
            {
                //显示放大
                ShowBlowUpBtn();
            }
        }

        /// <summary>
        /// Only one of the two resize buttons is active at a time, and OnKeyDown relies on this to
        /// decide what F11 does.
        /// </summary>
        private void ShowBlowUpBtn()
        {
            m_btnBlowUp.SetActive(true);
            m_btnShrink.SetActive(false);
        }

        private void ShowShrinkBtn()
        {
            m_btnShrink.SetActive(true);
            m_btnBlowUp.SetActive(false);
        }

        public void OnSelectBtnClick(GameObject obj)
        {

        }

        /// <summary>
        /// 进入后台管理系统按钮（功能界面就没有这项按钮）
        /// </summary>
        /// <param name="obj"></param>
        public void OnEnterBackStageBtnClick(GameObject obj)
        {
            // Fetching the back-office URL takes a network round trip, so the work runs in a
            // coroutine.
            StartCoroutine(OpenBackStageUrl());
        }
        IEnumerator OpenBackStageUrl(string backUrl = "")
        {
            // Posts the request and waits on AsyncNetOp until it completes, then opens the URL
            // from the response in WebBrowser.
            var req = Impl.BackStageUrlRequest.PostBackStageRequest("");
            yield return new Net.AsyncNetOp(req);

            Sington<WebBrowser>.Instance().Open(req.GetBackUrl());
        }

        /// <summary>
        /// 帮助按钮移入事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnHelpBtnEnter(GameObject obj)
        {
            // Opens the help panel as a MainBarHelp sub panel on pointer enter; OnHide closes it
            // by passing the None type.
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.MainBarHelp, m_HelpBtnPanel);
        }
        /// <summary>
        /// 帮助按钮移出事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnHelpBtnExit(GameObject obj)
        {
        }

        /// <summary>
        /// 新手指南按钮点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnNoviceGuideBtnClick(GameObject obj)
        {
            // Opens the novice guide in the shared web view, identified by the key user_guide_url.
            Sington<UIHelper>.Instance().ShowGeneralWebView(true, "user_guide_url", "");
        }
        /// <summary>
        /// 操作流程按钮点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnOperationManualtnClick(GameObject obj)
        {
        }
        /// <summary>
        /// 美丽学校按钮点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnBeautifulClick(GameObject obj)
        {
        }
        /// <summary>
        /// 官网按钮点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnCalveToNteClick(GameObject obj)
        {
        }

        public void UpdateHomeBtn(bool isActive)
        {
        }

        /// <summary>
        /// Enables or dims every Image, Text and Button under the menu bar panel. Alpha becomes 1.0
        /// or 0.3, raycastTarget follows isActive, and each Button's interactable is set.
        /// GetComponentsInChildren with no argument skips inactive children, so objects hidden at
        /// call time keep their old state.
        /// </summary>
        public void DisableBtnOrActiveBtn(bool isActive)
        {
            float desiredAlpha = isActive ? 1.0f : m_fDisableAlpha;
            Image[] imgList = m_MenuBarPanel.GetComponentsInChildren<Image>();
            foreach (Image img in imgList)
            {
                img.raycastTarget = isActive;
                var imgColor = img.color;
                imgColor.a = desiredAlpha;
                img.color = imgColor;
            }
            Text[] textList = m_MenuBarPanel.GetComponentsInChildren<Text>();
            foreach (Text textItem in textList)
            {
                textItem.raycastTarget = isActive;
                var textColor = textItem.color;
                textColor.a = desiredAlpha;
                textItem.color = textColor;
            }
            Button[] buttonList = m_MenuBarPanel.GetComponentsInChildren<Button>();
            foreach (Button btn in buttonList)
            {
                btn.interactable = isActive;
            }

            //更新提示框背景透明度
            var maskColor = m_CircleMaskImg.color;
            // The circular mask is set fully opaque whatever isActive is, so it does not follow
            // the dimming.
            maskColor.a = 1.0f;
            m_CircleMaskImg.color = maskColor;
        }

        public void SetAvatar()
        {
            string Url = Sington<UserHelper>.Instance().GetAvatarPath();
            StartCoroutine(getTexture2d("file://" + Url));
        }

        /// <summary>
        /// Polls once per frame until UserHelper reports that the avatar download has finished. The
        /// avatar is set only on success; on failure the existing image stays.
        /// </summary>
        IEnumerator LoaderAvatarImg()
        {
            while (!Sington<UserHelper>.Instance().IsAvatarImgFinished())
            {
                yield return null;
            }

            if (Sington<UserHelper>.Instance().IsAvatarSuccess())
            {
                SetAvatar();
            }
        }

        IEnumerator LoaderLogoImg()
        {
            while (!Sington<UserHelper>.Instance().IsLogoImgFinished())
            {
                yield return null;
            }

            Sington<UserHelper>.Instance().IsLogoSuccess();
        }

        /// <summary>
        /// After the WWW load, a sprite covering the whole texture with a centred pivot (0.5, 0.5)
        /// becomes the overrideSprite, leaving the Image's own sprite as the fallback. On an error
        /// nothing changes.
        /// </summary>
        IEnumerator getTexture2d(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.isDone && www.error == null)
            {
                m_Avatar.overrideSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        public void ClickUserInfoBtn(GameObject obj)
        {
            // Closes the hovered user-info panel first, so that it does not remain open over the
            // user-center web view.
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(false, AlertSubPanelView.SubPanelType.None, null);
            Sington<UIHelper>.Instance().ShowUserCenterWebView(true);
        }

        private void EnterUserInfoBtn(GameObject obj)
        {
            // Hovering the user button opens the select panel, which holds the personal-center,
            // back-office and exit buttons.
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.MainBarUserInfo, m_SelectBtnPanel);
        }

        private void EixtUserInfoBtn(GameObject obj)
        {
        }

        /// <summary>
        /// Logs out through SystemOperationCtrl, then hides the tooltip and the select panel so
        /// neither stays visible.
        /// </summary>
        public void OnClickLogout(GameObject obj)
        {
            Sington<SystemOperationCtrl>.Instance().SysOperation(SysOperationType.Logout);
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
            m_SelectBtnPanel.SetActive(false);
        }

        void OnClickEixtApp(GameObject obj)
        {
            Sington<SystemOperationCtrl>.Instance().SysOperation(SysOperationType.ExitApp);
        }

        private void OnClickSet(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowSettingView(true);
        }

        /// <summary>
        /// Does nothing when already on the desktop. Otherwise it closes the user-center view and
        /// then chooses a path. An empty current floor brings a yes/no discard question, and
        /// unsaved changes bring a yes/no/cancel save question. When there is no floor, or nothing
        /// has changed, it goes straight to DeskTopState and sets InitCamera on House.
        /// </summary>
        private void OnClickReturn(GameObject obj)
        {
            if (Sington<StateMgr>.Instance().GetCurState() as DeskTopState != null)
            {
                return;
            }

            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);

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
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));    //匹配桌台
                    Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                }
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));    //匹配桌台
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;

            }
        }

        /// <summary>
        /// Callback of the discard dialog. obj is the clicked button and is identified by its
        /// GameObject name. Yes deletes the auto-save file, goes to the desktop and resets the show
        /// states of House and Edit3DView; No only closes the box.
        /// </summary>
        private void OnConfirmEmptyDesktop(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name == "YesBtn")
            {
              
                Sington<AutoSaveMgr.AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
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
        /// Callback of the save dialog. The current state decides what kind of house is saved:
        /// Draw2DState means 2D, and any other state means 3D.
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
                // Yes saves through SaveState, with DeskTopState as the state to enter after
                // saving. No deletes the auto-save file and goes straight to the desktop. A button
                // with any other name only closes the box.
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(DeskTopState), type)); //保存完毕发送回到首页消息
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                Sington<Game.HouseManager.House>.Instance().ResetShowStatus();
                Sington<UIMgr.UIController>.Instance().GetView<Edit3D.Edit3DView>().ResetShowBtnStatus();
            }
            else if (obj.name == "NoBtn")
            {

                Sington<AutoSaveMgr.AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState));    //不保存返回桌台信息
                Sington<Game.HouseManager.House>.Instance().InitCamera = true;
                Sington<Game.HouseManager.House>.Instance().ResetShowStatus();
                Sington<UIMgr.UIController>.Instance().GetView<Edit3D.Edit3DView>().ResetShowBtnStatus();
            }
        }

        /// <summary>
        /// Full screen is requested with (-1, -1), which UpdateToolBar recognises by its negative
        /// width.
        /// </summary>
        private void OnClickBlowUp(GameObject obj)
        {
            Sington<UIHelper>.Instance().SetResolution(new Vector2(-1, -1));
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        private void OnClickShrink(GameObject obj)
        {
            // Leaves full screen by choosing the last entry of RESOLUTION_LIST. An empty list
            // makes the index -1, and the indexer then throws ArgumentOutOfRangeException.
            List<Vector2> resList = DefaultProperty.RESOLUTION_LIST;
            Vector2 v2 = resList[resList.Count -1];
            Sington<UIHelper>.Instance().SetResolution(v2);
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }
        public void ShowBackground(bool isShow)
        {
            BackgroundPanel.SetActive(isShow);
        }

        /// <summary>
        /// Applies the background visibility from MainBarModel whenever the model reports a change.
        /// </summary>
        public override void ApplyModelChanged()
        {
            ShowBackground(m_Model.Cast<MainBarModel>().isShowBackground);
        }

        /// <summary>
        /// Shows a placeholder, then polls GetNickname once per frame until it returns true.
        /// </summary>
        IEnumerator UserNickName()
        {
            m_NickName.text = "获取中……";
            string strName = "";
            while (!Sington<UserHelper>.Instance().GetNickname(out strName))
            {
                yield return null;
            }

            // Names longer than 5 characters are cut to 5 characters plus an ellipsis; a
            // 7-character name, for example, shows its first 5 characters followed by ……. Names of
            // 5 characters or fewer show in full.
            if (strName.Length > 5)
            {
                strName = strName.Substring(0, 5) + "……";
            }
            m_NickName.text = strName;
        }
        #endregion

    }
}
