using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using LitJson;
using MinoLix.Game.HouseManager;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// The signed-in user and the program's folders. Folders live under
    /// Application.persistentDataPath and are created when asked for. The remembered sign-in is a
    /// JSON file there (userinfo.json); SetUserInfo keeps the session and fetches the user's
    /// nickname, avatar and logo from the UserInfo address on a worker thread, which the
    /// Is*Finished / GetNickname calls report on.
    /// </summary>
    public class UserHelper : Sington<UserHelper>
    {
        private const string m_strUserFile = "userinfo.json";
        private const string m_strCrashLogFile = "crash.log";

        private int m_nUid = 0;
        private string m_strToken = "";
        private string m_strTokenKey = "";
        private string m_strSocketID = Guid.NewGuid().ToString();
        private string m_strSessionTime = DateTime.Now.ToString("yyyyMMddHHmmss");

        private volatile bool m_bUserInfoFinished = false;
        private volatile bool m_bAvatarFinished = false;
        private volatile bool m_bAvatarSuccess = false;
        private volatile bool m_bLogoFinished = false;
        private volatile bool m_bLogoSuccess = false;
        private string m_strNickname = "";
        private List<string> m_lstCrashLogs = new List<string>();

        /// <summary>
        /// The build type sent with version checks and sign-ins ([App] AppName in DefaultProperty).
        /// </summary>
        public string AppName
        {
            get { return Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "App", "AppName"); }
        }

        /// <summary>
        /// The program version "major.minor.revision.inner" ([App] AppVersion in DefaultProperty).
        /// </summary>
        public string AppVersion
        {
            get { return Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "App", "AppVersion"); }
        }

        /// <summary>
        /// Identifies this running program to the render socket server.
        /// </summary>
        public string SocketID
        {
            get { return m_strSocketID; }
        }

        public string GetRootDirectory()
        {
            return Application.persistentDataPath;
        }

        public string GetCacheDirectory() { return GetDirectory("Cache"); }
        public string GetGoodImagePath() { return GetDirectory("Cache/GoodImages"); }
        public string GetGoodInfoImagePath() { return GetDirectory("Cache/GoodInfoImages"); }
        public string GetHouseImagePath() { return GetDirectory("Cache/HouseImages"); }
        // Downloaded packs stay outside Cache: LoadHpackState.PreLoad empties Cache before it loads one.
        public string GetHousePackPath() { return GetDirectory("HousePacks"); }
        public string GetDesignPackPath() { return GetDirectory("DesignPacks"); }
        public string GetRenderingTaskCache() { return GetDirectory("Cache/RenderTasks"); }
        public string GetAutoSaveDirectory() { return GetDirectory("AutoSave"); }

        /// <summary>
        /// The house file the editor saves before switching views; always the same path, so the
        /// next save replaces it.
        /// </summary>
        public string GenerateCacheFilePath()
        {
            return Path.Combine(GetCacheDirectory(), "cache.hpack");
        }

        /// <summary>
        /// Temporary file of the house-info editor.
        /// </summary>
        public string GetHouseInfoTempFilePath()
        {
            return Path.Combine(GetCacheDirectory(), "houseinfo.tmp");
        }

        /// <summary>
        /// fileName inside the screenshot folder.
        /// </summary>
        public string GetScreenShotPath(string fileName)
        {
            return Path.Combine(GetDirectory("ScreenShots"), fileName);
        }

        /// <summary>
        /// The open house's autosave folder, named after the house's id as AutoSaveManager reads it
        /// (its file guid, else the initial house or plan guid of its type; this session's start
        /// time for a house with none). With bExistOnly it is returned only when it exists already
        /// ("" otherwise); else it is created and holds a crash log while this session runs, so a
        /// session that never exits cleanly (RemoveCrashLogs) is offered for recovery.
        /// </summary>
        public string GetDetailAutoSaveDirectory(bool bExistOnly)
        {
            HouseInfo info = Sington<House>.Instance().HouseInfos;
            string strId = info.m_strFileGuid;
            if (string.IsNullOrEmpty(strId))
            {
                strId = info.m_eHouseType == HouseType.e_2DType ? info.m_strInitHouseGuid
                    : (info.m_eHouseType == HouseType.e_3DType ? info.m_strInitPlanGuid : "");
            }
            string strDir = Path.Combine(GetAutoSaveDirectory(), string.IsNullOrEmpty(strId) ? m_strSessionTime : strId);
            if (bExistOnly)
            {
                return Directory.Exists(strDir) ? strDir : "";
            }
            Directory.CreateDirectory(strDir);
            string strCrashLog = Path.Combine(strDir, m_strCrashLogFile);
            if (!File.Exists(strCrashLog))
            {
                File.WriteAllText(strCrashLog, "session " + m_strSessionTime + " started\n");
                m_lstCrashLogs.Add(strCrashLog);
            }
            return strDir;
        }

        /// <summary>
        /// Removes the crash logs this session wrote (a clean exit); logs already gone (a saved
        /// house's, a deleted folder's) are skipped, logs left by an earlier session stay.
        /// </summary>
        public void RemoveCrashLogs()
        {
            foreach (string strCrashLog in m_lstCrashLogs)
            {
                if (File.Exists(strCrashLog))
                {
                    File.Delete(strCrashLog);
                }
            }
            m_lstCrashLogs.Clear();
        }

        /// <summary>
        /// The city new houses get.
        /// </summary>
        public string GetDefaultCity()
        {
            return Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "App", "DefaultCity");
        }

        public int GetUid() { return m_nUid; }
        public string GetToken() { return m_strToken; }
        public string GetTokenKey() { return m_strTokenKey; }

        /// <summary>
        /// True when strUid is the signed-in user's id.
        /// </summary>
        public bool IsMe(string strUid)
        {
            return strUid == m_nUid.ToString();
        }

        /// <summary>
        /// Keeps the session of a successful sign-in and starts fetching the user's details.
        /// </summary>
        public void SetUserInfo(int uid, string token, string tokenKey)
        {
            m_nUid = uid;
            m_strToken = token ?? "";
            m_strTokenKey = tokenKey ?? "";
            m_bUserInfoFinished = m_bAvatarFinished = m_bLogoFinished = false;
            m_bAvatarSuccess = m_bLogoSuccess = false;
            string strUrl = Sington<URLconfig>.Instance().UserInfoUrl;
            string strAvatar = GetAvatarPath();
            string strLogo = Path.Combine(GetCacheDirectory(), "logo.png");
            new Thread(() => FetchUserInfo(strUrl, strAvatar, strLogo)) { IsBackground = true }.Start();
        }

        public string GetAvatarPath()
        {
            return Path.Combine(GetCacheDirectory(), "avatar.png");
        }

        /// <summary>
        /// False while the user's details are being fetched; then true with the nickname ("" when
        /// the fetch failed).
        /// </summary>
        public bool GetNickname(out string strName)
        {
            strName = m_strNickname;
            return m_bUserInfoFinished;
        }

        public bool IsAvatarImgFinished() { return m_bAvatarFinished; }
        public bool IsAvatarSuccess() { return m_bAvatarSuccess; }
        public bool IsLogoImgFinished() { return m_bLogoFinished; }
        public bool IsLogoSuccess() { return m_bLogoSuccess; }

        public bool IsUserFileExist()
        {
            return File.Exists(GetUserFilePath());
        }

        /// <summary>
        /// Saves the sign-in to remember: uid, username, token, tokenkey, isRemenber and
        /// isAutoLogin (1 or 0).
        /// </summary>
        public void WriteUserInfo(int uid, string username, string token, string tokenKey, bool bRemenber, bool bAutoLogin)
        {
            JsonData data = new JsonData();
            data["uid"] = uid;
            data["username"] = username ?? "";
            data["token"] = token ?? "";
            data["tokenkey"] = tokenKey ?? "";
            data["isRemenber"] = bRemenber ? 1 : 0;
            data["isAutoLogin"] = bAutoLogin ? 1 : 0;
            File.WriteAllText(GetUserFilePath(), data.ToJson());
        }

        /// <summary>
        /// The remembered sign-in; strings for username, token and tokenkey, ints for uid,
        /// isRemenber and isAutoLogin. Without a (readable) file the strings are "" and the ints 0.
        /// </summary>
        public Dictionary<string, DataVariant> ReadUserinfo()
        {
            JsonData data = null;
            try
            {
                if (IsUserFileExist())
                {
                    data = JsonMapper.ToObject(File.ReadAllText(GetUserFilePath()));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[UserHelper.ReadUserinfo] " + e.Message);
            }
            Dictionary<string, DataVariant> dic = new Dictionary<string, DataVariant>();
            foreach (string key in new string[] { "username", "token", "tokenkey" })
            {
                dic[key] = new DataVariant(null != data && data.Keys.Contains(key) ? data[key].ToString() : "");
            }
            foreach (string key in new string[] { "uid", "isRemenber", "isAutoLogin" })
            {
                dic[key] = new DataVariant(null != data && data.Keys.Contains(key) && data[key].IsInt ? (int)data[key] : 0);
            }
            return dic;
        }

        public bool IsRemenberPwd()
        {
            return IsUserFileExist() && 1 == (int)ReadUserinfo()["isRemenber"];
        }

        public bool IsAutoLogin()
        {
            return IsUserFileExist() && 1 == (int)ReadUserinfo()["isAutoLogin"];
        }

        public void CleanUserInfoFile()
        {
            if (IsUserFileExist())
            {
                File.Delete(GetUserFilePath());
            }
        }

        private string GetUserFilePath()
        {
            return Path.Combine(GetRootDirectory(), m_strUserFile);
        }

        private string GetDirectory(string strSub)
        {
            string strDir = Path.Combine(GetRootDirectory(), strSub);
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        /// <summary>
        /// Posts uid and token to the UserInfo address; a reply {"errorcode":0,"data":{"nickname",
        /// "avatar","logo"}} gives the nickname and the image addresses, which are downloaded to
        /// the cache. Any failure finishes with nothing.
        /// </summary>
        private void FetchUserInfo(string strUrl, string strAvatarPath, string strLogoPath)
        {
            string strAvatarUrl = null;
            string strLogoUrl = null;
            try
            {
                using (WebClient client = new WebClient())
                {
                    var values = new System.Collections.Specialized.NameValueCollection();
                    values["uid"] = m_nUid.ToString();
                    values["token"] = m_strToken;
                    string strReply = System.Text.Encoding.UTF8.GetString(client.UploadValues(strUrl, values));
                    JsonData reply = JsonMapper.ToObject(strReply);
                    if (reply["errorcode"].ToString() == "0")
                    {
                        JsonData data = reply["data"];
                        m_strNickname = data.Keys.Contains("nickname") ? data["nickname"].ToString() : "";
                        strAvatarUrl = data.Keys.Contains("avatar") ? data["avatar"].ToString() : null;
                        strLogoUrl = data.Keys.Contains("logo") ? data["logo"].ToString() : null;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[UserHelper] user info: " + e.Message);
            }
            m_bUserInfoFinished = true;
            m_bAvatarSuccess = Download(strAvatarUrl, strAvatarPath);
            m_bAvatarFinished = true;
            m_bLogoSuccess = Download(strLogoUrl, strLogoPath);
            m_bLogoFinished = true;
        }

        private static bool Download(string strUrl, string strPath)
        {
            if (string.IsNullOrEmpty(strUrl))
            {
                return false;
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(strUrl, strPath);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[UserHelper] download " + strUrl + ": " + e.Message);
                return false;
            }
        }
    }
}
