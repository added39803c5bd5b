using System.Collections.Generic;
using MinoLix.Game.Event;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>Sign-in, token sign-in through the user file, and sign-out.</summary>
    [Collection("Network")]
    public class LoginTests
    {
        private readonly NetworkFixture m_Fixture;

        public LoginTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        internal static Login SignIn(string strUser, string strPwd, bool bRemember)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("user", strUser);
            // The password is passed through RSAFuction before it is sent, never as typed.
            fields.Add("pwd", HttpHeader.RSAFuction(strPwd));
            // Uses the first address from MachineMac.GetMacByNetworkInterface as the device
            // identity.
            fields.Add("identity", MachineMac.GetMacByNetworkInterface()[0]);
            // When bRemember is true, the token is kept in the user file, which the test with the
            // remembered token checks.
            return NetworkFixture.Wait(ThreadHelper.CreateUploader<Login>(fields, Sington<URLconfig>.Instance().LoginUrl, bRemember, false));
        }

        private static Login TokenSignIn()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("version_type", "MinoLix");
            // The token sign-in sends no user or password. With nothing in memory, its token can
            // only come from the user file.
            return NetworkFixture.Wait(ThreadHelper.CreateUploader<Login>(fields, Sington<URLconfig>.Instance().TokenLoginUrl, true, false));
        }

        [Fact]
        public void WrongPasswordIsRefusedWithACaptcha()
        {
            Login login = SignIn("demo", "not-the-password", false);

            Assert.False(Login.IsLogin());
            // The server's code for a wrong password is 30001, and the reply also names a captcha
            // image.
            Assert.Equal(30001, login.GetErrorcode());
            Assert.EndsWith("/files/captcha.png", login.GetCaptcha());
        }

        [Fact]
        public void SignInOutlivesAServerRestart()
        {
            SignIn("alice", "alice-pass", true);
            Assert.True(Login.IsLogin());

            // The restart wipes the server's memory but keeps its state folder. Clearing the user
            // and the login flag then makes the sign-in below depend only on the stored token.
            m_Fixture.Server.Restart();
            Sington<UserHelper>.Instance().SetUserInfo(0, "", "");
            Login.SetLoginState(false);
            Login again = TokenSignIn();

            // On failure, the message shows the error code, the message and the state.
            Assert.True(Login.IsLogin(), again.GetErrorcode() + " " + again.GetErrorMsg() + " " + again.GetState());
            // The stored token signs alice back in, with her uid 1002.
            Assert.Equal(1002, Sington<UserHelper>.Instance().GetUid());
        }

        [Fact]
        public void RememberedTokenSignsInUntilSignOut()
        {
            SignIn("demo", "demo123", true);
            Assert.True(Login.IsLogin());
            Assert.True(Sington<UserHelper>.Instance().IsUserFileExist());

            // A fresh start: nothing in memory, the token comes from the user file.
            Sington<UserHelper>.Instance().SetUserInfo(0, "", "");
            Login.SetLoginState(false);
            TokenSignIn();
            Assert.True(Login.IsLogin());

            LoginOutEvent outEvent = new LoginOutEvent();
            NetworkFixture.Wait(ThreadHelper.CreateUploader<LoginOutRequest>(Sington<URLconfig>.Instance().LoginOutUrl, outEvent));

            Login expired = TokenSignIn();
            Assert.False(Login.IsLogin());
            // After sign-out, the same token is refused with code 30004, and the login flag stays
            // false.
            Assert.Equal(30004, expired.GetErrorcode());
        }
    }
}
