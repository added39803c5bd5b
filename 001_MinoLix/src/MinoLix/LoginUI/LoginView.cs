/*
 * Drives the login screen: when shown it restores remembered credentials and may start an
 * automatic token login, and otherwise it logs in when the login button or Enter is pressed. Both
 * login paths run as coroutines that post headers through ThreadHelper.CreateUploader<Impl.Login>,
 * wait until the uploader finishes, and then either switch StateMgr to DeskTopState or show the
 * error and any captcha through ProcessError. BeforeLogin and EndLogin bracket each attempt by
 * setting m_bLogining, which blocks repeated logins and makes Tick animate a loading message in
 * ErrorMsg. LoginModel carries the remembered token data and flags shared by PreShow, DoLogin and
 * ProcessError.
 */
using System.Collections;
using System.Collections.Generic;
using MinoLix.StatMgr;
using MinoLix.Impl;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using MinoLix.Utility;

namespace MinoLix.LoginUI
{
    public class LoginView : ViewPresenter
    {
        /// <summary>
        /// Anchored positions for the login panel; InitLoginPanelPos uses the second only at an
        /// exact 1440×900 screen and the first for every other size.
        /// </summary>
        private Vector2 m_LoginPanelPos_Default = new Vector2(-304.0f, -235.0f);
        private Vector2 m_LoginPanelPos_1440_900 = new Vector2(-100.0f, -175.0f);

        /// <summary>
        /// Loading text that Tick animates: the character at m_nDotIndex is set to (char)0 and the
        /// positions behind it to '.', so the marker moves over indices 10 to 13.
        /// </summary>
        private char[] m_pszLoadingTip = new char[] {'L','o','a','d','i','n','g','.','.','.','.','.','.',(char)0};
        private const int m_nDoTBeginIndex = 10;

        

        [SerializeField]
        private GameObject ExiteBtn = null;
        [SerializeField]
        private InputField NameFed = null;
        [SerializeField]
        private InputField PwdFed = null;
        [SerializeField]
        private GameObject LoginBtn = null;
        [SerializeField]
        private Toggle AutoLoginTog = null;
        [SerializeField]
        private Toggle RemPasswordTog = null;
        [SerializeField]
        private Text ErrorMsg = null;
        [SerializeField]
        private GameObject Captcha = null;
        [SerializeField]
        private GameObject CaptchaImage = null;
        [SerializeField]
        private GameObject WxLogin = null;
        [SerializeField]
        private GameObject m_RegeistBtn = null;

        [SerializeField]
        private RectTransform m_LoginPanelTrans = null;

        private string m_strRemenbedUsername = "";
        /// <summary>
        /// Current marker position in m_pszLoadingTip, reset to m_nDoTBeginIndex at the start of
        /// each login.
        /// </summary>
        private int m_nDotIndex = m_nDoTBeginIndex;
        private bool m_bLogining = false;
        private float m_fLoadingTime = 0;
        /// <summary>
        /// Captcha URL from the last failed login, reused when the captcha image is clicked to load
        /// a fresh one.
        /// </summary>
        private string m_strCaptchaImageUrl = "";
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(LoginBtn).onClick = OnClickLogin;
            UIEventListener.Get(ExiteBtn).onClick = ExiteApplication;
            UIEventListener.Get(CaptchaImage).onClick = RefreshCaptchImage;
            UIEventListener.Get(WxLogin).onClick = OnClickWxLogin;
        }

        private void ExiteApplication(GameObject obj)
        {
            Application.Quit();
        }

        protected override void PreShow()
        {
            base.PreShow();
            ErrorMsg.text = "";
            InitLoginPanelPos();

            // 判断用户是否记住密码
            if (Sington<StateMgr>.Instance().GetPreState() is Game.States.InitState && Sington<UserHelper>.Instance().IsRemenberPwd())
            {
                // The password box gets the "******" placeholder instead of a real password;
                // DoLogin compares against this exact text to decide on a token login.
                Dictionary<string, DataVariant> dicUserinfos = Sington<UserHelper>.Instance().ReadUserinfo();
                NameFed.text = (string)dicUserinfos["username"];
                PwdFed.text = "******";
                m_strRemenbedUsername = (string)dicUserinfos["username"];
                LoginModel loginModel = m_Model.Cast<LoginModel>();
                loginModel.RemenberedToken = (string)dicUserinfos["token"];
                loginModel.RemenberedTokenKey = (string)dicUserinfos["tokenkey"];
                if ((int)dicUserinfos["isRemenber"] == 1)
                {
                    RemPasswordTog.isOn = true;
                    loginModel.UseTokenUrlLogin = true;
                }
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            // 判断用户是否选中了 “自动登陆”
            if (Sington<UserHelper>.Instance().IsAutoLogin())
            {
                // Runs after PreShow, so a remembered username and token are already in place when
                // the automatic login starts.
                StartCoroutine(AutoLoginAsync());
            }
        }

        private void InitLoginPanelPos()
        {
            if (Screen.width == 1440 && Screen.height == 900)
            {
                m_LoginPanelTrans.anchoredPosition = m_LoginPanelPos_1440_900;
            }
            else
            {
                m_LoginPanelTrans.anchoredPosition = m_LoginPanelPos_Default;
            }
        }

        IEnumerator AutoLoginAsync()
        {
            BeforeLogin();

            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            // Sends only version headers, with no user or password, to the token login URL; the
            // remember and auto-login flags come from the saved user info.
            postHeader.Add("version_type", Sington<UserHelper>.Instance().AppName);
            postHeader.Add("version", Sington<UserHelper>.Instance().AppVersion); 


            Dictionary<string, DataVariant> dicUserinfos = Sington<UserHelper>.Instance().ReadUserinfo();
            var loginUId = ThreadHelper.CreateUploader<Impl.Login>(postHeader, Sington<URLconfig>.Instance().TokenLoginUrl,
                    (int)dicUserinfos["isRemenber"] == 1, (int)dicUserinfos["isAutoLogin"] == 1);
            // Unlike DoLogin, this wait has no timeout, and EndLogin runs before the result is
            // checked.
            while (!loginUId.IsFinished())
            {
                yield return null;
            }

            EndLogin();

            if (Impl.Login.IsLogin())
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), null);

                // 记录下 自动登陆的行为，以便下次登陆时，给后台发包
                LoginModel model = m_Model.Cast<LoginModel>();
                // Cleared again by DoLogin after a successful manual login.
                model.IsDoLoginAuto = true;
            }
            else
            {
                ProcessError(loginUId);
            }
        }

        private void OnClickLogin(GameObject go)
        {
            OnLogin();
        }

        /// <summary>
        /// Both the login button and Enter come here; m_bLogining stops a second coroutine while
        /// one attempt is still running.
        /// </summary>
        private void OnLogin()
        {
            if(m_bLogining)
            {
                Debug.LogWarning("莫要重复点击");
                return;
            }
           
            if (!CheckParams())
                return;
            StartCoroutine(LoginAsync());
        }

        private bool CheckParams()
        {
            if(string.IsNullOrEmpty(NameFed.text)||string.IsNullOrEmpty(PwdFed.text))
            {
                ErrorMsg.color = Color.red;
                ErrorMsg.text = "用户名或密码不能为空";
                ErrorMsg.gameObject.SetActive(true);
                return false;
            }
            return true;
        }

        private void BeforeLogin()
        {
            // Resets the loading animation so it starts from index 10 again; disabling the toggles
            // keeps the remember and auto-login flags fixed while the request runs.
            m_fLoadingTime = 0;
            m_nDotIndex = m_nDoTBeginIndex;
            m_pszLoadingTip[m_nDotIndex] = (char)0;
            m_bLogining = true;
            RemPasswordTog.interactable = false;
            AutoLoginTog.interactable = false;
            ErrorMsg.gameObject.SetActive(true);
        }

        private void EndLogin()
        {
            m_bLogining = false;
            RemPasswordTog.interactable = true;
            AutoLoginTog.interactable = true;
        }

        IEnumerator LoginAsync()
        {
            BeforeLogin();

            yield return DoLogin(NameFed.text, PwdFed.text);
        }

        private void ProcessError(Impl.Login loginUld)
        {
            Debug.Log("[LoginView.ProcessError] login failed.");
            ErrorMsg.color = Color.red;
            ErrorMsg.text = loginUld.GetErrorMsg();
            ErrorMsg.alignment = TextAnchor.MiddleCenter;

            ErrorMsg.gameObject.SetActive(true);

            if (loginUld.GetCaptcha() != "")
            {
                StartCoroutine(ShowChaptcha(loginUld.GetCaptcha()));
                m_strCaptchaImageUrl = loginUld.GetCaptcha();
                Captcha.SetActive(true);
                CaptchaImage.SetActive(true);
            }

            // token失效
            if(loginUld.GetErrorcode() == 30004)
            {
                // Deletes the saved user info file and clears both fields, so the stale token is
                // not offered again.
                Sington<UserHelper>.Instance().CleanUserInfoFile();

                NameFed.text = "";
                PwdFed.text = "";
            }

            // Every failure turns off remember-password and token login, so the next attempt sends
            // the typed credentials.
            RemPasswordTog.isOn = false;
            LoginModel model = m_Model.Cast<LoginModel>();
            model.UseTokenUrlLogin = false;
        }

        IEnumerator DoLogin(string name, string pwd)
        {
            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            string url = "";
            bool bRemenber = RemPasswordTog.isOn;
            bool bAutoLogin = AutoLoginTog.isOn;

            // 客户端本地已经保存了 token 跟 tokenkey 
            // 客户端选择了记住密码
            LoginModel model = m_Model.Cast<LoginModel>();
            // Token login needs all four to match: the remembered username, the placeholder
            // password, a non-empty token and key, and UseTokenUrlLogin. Editing either field
            // therefore falls back to a credential login.
            if ( name == m_strRemenbedUsername && pwd == "******" 
                && model.RemenberedToken != "" && model.RemenberedTokenKey != ""
                && model.UseTokenUrlLogin == true)
            {
                url = Sington<URLconfig>.Instance().TokenLoginUrl;
            }
            else
            {
                postHeader.Add("user", name);
                // The password is passed through HttpHeader.RSAFuction before sending, and the
                // first entry from MachineMac.GetMacByNetworkInterface is sent as the identity.
                postHeader.Add("pwd", HttpHeader.RSAFuction(pwd));
                postHeader.Add("identity", MachineMac.GetMacByNetworkInterface()[0]);
                // The captcha code is added only when the captcha field is not empty.
                if (Captcha.GetComponent<InputField>().text != "")
                {
                    postHeader.Add("code",Captcha.GetComponent<InputField>().text);
                }
                url = Sington<URLconfig>.Instance().LoginUrl;
            }

            postHeader.Add("version_type", Sington<UserHelper>.Instance().AppName);
            postHeader.Add("version", Sington<UserHelper>.Instance().AppVersion);


            var loginUId = ThreadHelper.CreateUploader<Impl.Login>(postHeader, url, bRemenber, bAutoLogin);
            // 超时处理代码
            while (!loginUId.IsFinished())
            {
                // 31000 is passed to IsTimeout; once it reports a timeout, ForceFinish ends the
                // request and the result check below takes the failure path.
                if(loginUId.IsTimeout(31000))
                {
                    loginUId.ForceFinish("超时");
                    break;
                }
               
                yield return null;
            }
            // 登录成功，跳转到桌面场景
            if (Impl.Login.IsLogin())
            {
                // Clears and hides the captcha so it is not shown again the next time this view
                // opens.
                Captcha.GetComponent<InputField>().text = "";
                Captcha.SetActive(false);
                CaptchaImage.SetActive(false);
                ErrorMsg.gameObject.SetActive(false);
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), null);

                model.IsDoLoginAuto = false;
            }
            else
            {
                ProcessError(loginUId);
            }
            // Runs after the result is handled, so Tick keeps drawing the loading text until this
            // point.
            EndLogin();
        }

        private void RefreshCaptchImage(GameObject obj)
        {
            // Loads the image again from the stored URL rather than one from a new login response.
            StartCoroutine(ShowChaptcha(m_strCaptchaImageUrl));
            Captcha.SetActive(true);
            CaptchaImage.SetActive(true);
        }

        private void OnClickWxLogin(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowWxLoginWebView(true);
            
        }
        IEnumerator ShowChaptcha(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            // The sprite is replaced only when the download has no error; it covers the whole
            // texture and uses a centered pivot.
            if (www.isDone && www.error == null)
            {
                CaptchaImage.GetComponent<Image>().overrideSprite = Sprite.Create(www.texture,
                    new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Auto-login checks remember-password on every frame, so the two cannot stay apart
            // while auto-login is on.
            if(AutoLoginTog.isOn)
            {
                RemPasswordTog.isOn = true;
            }

            if (!m_bLogining)
                return;

            m_fLoadingTime += deltaTime;
            // Moves the marker every time more than 0.15 s has built up; after index 13 it wraps
            // back to 10.
            if (m_fLoadingTime>0.15f)
            {
                m_pszLoadingTip[m_nDotIndex] = '.';
                if (m_nDotIndex > 12)
                {
                    m_nDotIndex = m_nDoTBeginIndex;
                }
                else
                {
                    ++m_nDotIndex;
                }
                m_pszLoadingTip[m_nDotIndex] = (char)0;
                m_fLoadingTime = 0;
            }
            // While a login is running, ErrorMsg shows the loading text in green, which overwrites
            // any earlier error text.
            ErrorMsg.text = "               " + new string(m_pszLoadingTip);
            ErrorMsg.color = Color.green;
        }

        public void ClearUserInfo()
        {
            // The username is left in place; only the password and both toggles are cleared.
            PwdFed.text = "";
            RemPasswordTog.isOn = false;
            AutoLoginTog.isOn = false;
        }


        #region 操作反馈
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if(eKeyStat == PressedKey.KEY_DOWN)
            {
                if ( key == KeyCode.Return || key == KeyCode.KeypadEnter) 
                {
                    OnLogin();                    
                }
            } 
            // Returns true for every key, whether or not the key triggered a login.
            return true;
        }

  

        #endregion
    }
}
