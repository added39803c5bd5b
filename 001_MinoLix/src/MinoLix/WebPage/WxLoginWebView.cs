using System.Collections;
using System.Collections.Generic;
using MinoLix.Manager.ConfigMgr;
using MinoLix.StatMgr;
using MinoLix.Tool;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The WeChat sign-in page. Once the user signed in there, the page hands the session
    /// (node[0] uid, node[1] token, node[2] token key); the client keeps it and signs in with the
    /// token, as the automatic sign-in does, then goes to the desktop. A refused token is
    /// reported and the login screen stays.
    /// </summary>
    public class WxLoginWebView : WebView
    {
        public override string WebName
        {
            get { return "wx_login_url"; }
        }

        public void SetToken(JSONNode node)
        {
            Sington<UserHelper>.Instance().SetUserInfo((int)node[0], (string)node[1], (string)node[2]);
            Sington<UIHelper>.Instance().ShowWxLoginWebView(false);
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(TokenLogin());
        }

        private IEnumerator TokenLogin()
        {
            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            postHeader.Add("version_type", Sington<UserHelper>.Instance().AppName);
            postHeader.Add("version", Sington<UserHelper>.Instance().AppVersion);
            var login = ThreadHelper.CreateUploader<Impl.Login>(postHeader, Sington<URLconfig>.Instance().TokenLoginUrl, false, false);
            while (!login.IsFinished())
            {
                yield return null;
            }
            if (Impl.Login.IsLogin())
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), null);
            }
            else
            {
                Sington<UIHelper>.Instance().LogMessage(login.GetErrorMsg());
            }
        }
    }
}
