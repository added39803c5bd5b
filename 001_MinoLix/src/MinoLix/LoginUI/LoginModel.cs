/*
 * Holds the login screen's remembered-login state: a token, its key, a flag for token-URL login
 * and an auto-login flag, each a plain get/set field that starts empty or false. CleanLoginState
 * deletes the stored user-info file through UserHelper and resets the token, key and token-URL
 * flag. It leaves the auto-login flag as it was.
 */
using MinoLix.Tool;
using MinoLix.UIMgr;

namespace MinoLix.LoginUI
{
    public class LoginModel:UIModel
    {
        /// <summary>
        /// 记住密码文字
        /// </summary>
        public const string REMEMBER_PWD_TEXT = "******";

        public void CleanLoginState()
        {
            Sington<UserHelper>.Instance().CleanUserInfoFile();
            m_RemenberedToken = "";
            m_RemenberedTokenKey = "";
            m_bUseTokenUrlLogin = false;
        }
        public string RemenberedToken
        {
            get { return m_RemenberedToken; }
            set { m_RemenberedToken = value; }
        }

        public string RemenberedTokenKey
        {
            get { return m_RemenberedTokenKey; }
            set { m_RemenberedTokenKey = value; }
        }

        public bool UseTokenUrlLogin
        {
            get { return m_bUseTokenUrlLogin; }
            set { m_bUseTokenUrlLogin = value; }
        }


        public bool IsDoLoginAuto
        {
            get { return m_bIsDoLoginAuto; }
            set { m_bIsDoLoginAuto = value; }
        }
        
        private string m_RemenberedToken = "";
        private string m_RemenberedTokenKey = "";
        private bool m_bUseTokenUrlLogin = false;
        private bool m_bIsDoLoginAuto = false;
    }
}
