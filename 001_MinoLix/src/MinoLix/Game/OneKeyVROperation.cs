/*
 * Launches an external panorama viewer, Em720.exe, from the install folder recorded in a Windows
 * uninstall registry entry, but only after checking the installed version against a server.
 * OneKeyVR or OneKeyVRRoam parses the JSON payload, saves it together with a mode, and starts
 * CheckPlugin. CheckPlugin sends the installed version, and the answer comes back later in
 * PostCheckVersion. If no download is required, PostCheckVersion starts the loader for that mode,
 * which fetches the cube faces into the cache folder and then calls StartEm720. m_coroutine
 * doubles as a busy flag: it is set when a request starts and cleared when the viewer starts,
 * fails to start, or a prompt ends the request.
 */
using MinoLix.DataMgr;
using MinoLix.Game.Event;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.MessageBox;
using MinoLix.Net;
using MinoLix.Tool;
using MinoLix.UIMgr;
using PritaDex.Exporter;
using LitJson;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
namespace MinoLix.Game
{
    class OneKeyVROperation : Sington<OneKeyVROperation>
    {
        /// <summary>
        /// Parallel to m_ImagesKey by index: the file saved for face i is m_ImagesName[i], and its
        /// URL is read from the JSON field m_ImagesKey[i], so "l.jpg" holds the "left" face. Both
        /// arrays must keep the same length and order.
        /// </summary>
        string[] m_ImagesName = { "l.jpg", "r.jpg", "u.jpg", "d.jpg", "f.jpg", "b.jpg" };
        string[] m_ImagesKey = { "left", "right", "up", "down", "front", "back" };
        const string INSTALL_REG_KEY = "InstallLocation";
        const string INSTALL_REG_VERSION = "DisplayVersion";
        /// <summary>
        /// Uninstall registry key under HKEY_LOCAL_MACHINE, read both for the install folder
        /// (InstallLocation) and for the version (DisplayVersion).
        /// </summary>
        const string INSTALL_REG_VALUE = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{2CCA5A77-06AC-43A8-9B39-0C6FD917623F}_is1";
        /// <summary>
        /// True when CheckPlugin found a usable installed version; PostCheckVersion uses it to
        /// choose between an update prompt and an install prompt.
        /// </summary>
        bool m_bGetVersion;
        /// <summary>
        /// Set from the version-check reply when a download is offered; OnConfirmSuccess opens it
        /// only if it is non-empty.
        /// </summary>
        string m_APPDownloadUrl = "";
        private CppProcess m_process;
        /// <summary>
        /// Non-null while a request is running; both entry points refuse to start while it is set.
        /// </summary>
        private Coroutine m_coroutine = null;
        /// <summary>
        /// Payload and mode saved by the entry point for PostCheckVersion, which runs later from an
        /// event callback.
        /// </summary>
        JsonData m_OneKeyData = null;
        OneKeyState m_OneKeyState;

        public void OneKeyVR(JSONNode node)
        {
            // A request is still in progress, so only a wait notice is shown and the new payload
            // is dropped.
            if (m_coroutine!=null)
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "正在启动VR程序，请稍等！", MessageBoxStyle.MB_YES, OnYesBtn, true);
                return;
            }
            m_OneKeyState = OneKeyState.OneKeyVR;
            // Ends any viewer started by an earlier request before the new one begins.
            CloseProcess();
            // Only the first node's value is parsed; for this mode it must be an object with left,
            // right, up, down, front and back URL fields.
            m_OneKeyData = JsonMapper.ToObject(node[0].Value.ToString());
            m_coroutine = SingtonWithComponent<SystemManager>.Instance().StartCoroutine(CheckPlugin());
        }

        public void OneKeyVRRoam(JSONNode node)
        {
            if (m_coroutine!=null)
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "正在启动VR程序，请稍等！",MessageBoxStyle.MB_YES,OnYesBtn,true);
                return;
            }
            m_OneKeyState = OneKeyState.OneKeyVRRoam;
            // Unlike OneKeyVR, no running viewer is closed here. The payload is an object keyed by
            // folder names, and each entry holds an "imgs" object of face URLs.
            m_OneKeyData = JsonMapper.ToObject(node[0].Value.ToString());
            m_coroutine = SingtonWithComponent<SystemManager>.Instance().StartCoroutine(CheckPlugin());
        }

        /// <summary>
        /// Dismisses the wait notice shown by the entry points.
        /// </summary>
        void OnYesBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowMessageBox(false);
        }

        void CloseProcess()
        {
            if (m_process != null)
            {
                m_process.Destroy();
            }
        }

        IEnumerator LoadPanoramaImages(JsonData jData)
        {
            // Each face is deleted and downloaded again, one at a time; the next download starts
            // only after the previous nested coroutine finishes.
            for (int i = 0; i < m_ImagesName.Length; i++)
            {
                var filePath = Path.Combine(GetLocalPanoramaImgPath(), m_ImagesName[i]);
                if (File.Exists(filePath))
                {
                    EmFile.Delete(filePath);
                }
                yield return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(DowloadBgImg(jData[m_ImagesKey[i]].ToString(), filePath));
            }
            // Launches the viewer on the whole cache folder once all six faces are in place.
            StartEm720();
        }

        IEnumerator LoadPanoramaRoamImages(JsonData jData)
        {
            for (int i = 0; i < jData.Count; i++)
            {
                // jData[i] and Keys.ElementAt(i) are taken to name the same entry, so the i-th
                // value's images are stored in a folder named after the i-th key.
                var PanoramaImgs = jData[i]["imgs"];
                var dictionary = jData.Keys.ToDictionary(k => k, k => jData[k]);
                var guid = dictionary.Keys.ElementAt(i);
                var basePath = Path.GetFullPath(GetLocalPanoramaImgPath());
                var guidPath = Path.GetFullPath(Path.Combine(basePath, guid));
                // Keys that resolve outside the cache folder are skipped: with base
                // "C:\cache\PanoramaImgs", key "room1" gives "C:\cache\PanoramaImgs\room1" and
                // passes, while "..\x" gives "C:\cache\x" and is skipped.
                if (!IsInsideFolder(basePath, guidPath))
                {
                    Debug.LogWarning("Invalid panorama key: " + guid);
                    continue;
                }
                for (int ImageIndex = 0; ImageIndex < m_ImagesName.Length; ImageIndex++)
                {
                    var strPath = guidPath;
                    if (!Directory.Exists(strPath))
                    {
                        Directory.CreateDirectory(strPath);
                    }
                    strPath = Path.Combine( strPath, m_ImagesName[ImageIndex]);
                    // An existing file is reused without downloading. Either way the URL in the
                    // payload is replaced by the local path, so the saved JSON points the viewer
                    // at files on disk.
                    if (File.Exists(strPath))
                    {
                        var jTemp = new JsonData();
                        jTemp = strPath;
                        PanoramaImgs[m_ImagesKey[ImageIndex]] = jTemp;
                        continue;
                    }
                    yield return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(DowloadBgImg(PanoramaImgs[m_ImagesKey[ImageIndex]].ToString(), strPath));
                    var tmpImg = new JsonData();
                    tmpImg = strPath;
                    PanoramaImgs[m_ImagesKey[ImageIndex]] = tmpImg;
                }
            }
            // The rewritten payload is saved next to the images, and its path, not the folder, is
            // passed to the viewer.
            var jsonPath = GetLocalPanoramaImgPath() + "\\jsonInfo.txt";
            CreateOrOPenFile(jsonPath, jData.ToJson());
            StartEm720(jsonPath);
        }

        private static bool IsInsideFolder(string basePath, string path)
        {
            // Appending one separator stops a sibling such as "PanoramaImgs2" from passing as
            // inside "PanoramaImgs"; a path equal to the base itself also fails. The comparison
            // ignores case.
            var root = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        IEnumerator DowloadBgImg(string url, string filePath)
        {
            // The listener registered here is empty; the coroutine waits on the AsyncNetOp that
            // wraps the download, not on the event.
            var imageDownLoadEvent = new ImageDownloadEvent(null, "");
            Sington<EventDispatcher>.Instance().RegistEventListener(imageDownLoadEvent, (eb) => {  });
            var imageDlownload = ImageDownload.ImgDownload(url, filePath, 30000, imageDownLoadEvent);
            yield return new AsyncNetOp(imageDlownload);
        }

        void StartEm720()
        {
            // An empty path means the registry key was absent or could not be read, so the user is
            // offered the download instead of a launch.
            var strPath = FindAPPInstallationPath();
            if (string.IsNullOrEmpty(strPath))
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "您还没有安装 WelraLix VR 插件，请点击确定下载安装", MessageBoxStyle.MB_YESNO, OnConfirmSuccess, strPath, true);
                m_coroutine = null;
                return;
            }
            try
            {
                var jPath = GetLocalPanoramaImgPath();
                m_process = new CppProcess();
                m_process.SetPath(Path.Combine(strPath, "Em720.exe"));
                // Mode 0 passes the folder that holds the six face files; the roam overload uses
                // mode 1 with a JSON file path.
                m_process.SetArguments($"-type 0 -Path \"{jPath}\"");
                m_process.SetStartShowWindow(ShowWindowFlags.ShowMaximized);
                m_process.Start();
            }
            catch (Exception e)
            {
                // On failure any half-made process is destroyed; finally clears the busy flag
                // after both success and failure, so a new request can start.
                CloseProcess();
                Debug.LogWarning("启动 Em720 失败: " + e.Message);
            }
            finally
            {
                m_coroutine = null;
            }
        }

        void CreateOrOPenFile(string path,string info)
        {
            // Writes UTF-8 without a byte order mark. The file is replaced, not appended to, and
            // WriteLine adds a trailing newline.
            var utf8 = new UTF8Encoding(false);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            StreamWriter sw = new StreamWriter(path, false, utf8);
            sw.WriteLine(info);
            sw.Close();
            sw.Dispose();
        }

        void StartEm720(string JsonPath)
        {
            var strPath = FindAPPInstallationPath();
            if (string.IsNullOrEmpty(strPath))
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "您还没有安装EmHome VR 插件，请点击确定下载安装", MessageBoxStyle.MB_YESNO, OnConfirmSuccess, strPath, true);
                m_coroutine = null;
                return;
            }
            try
            {
                m_process = new CppProcess();
                m_process.SetPath(Path.Combine(strPath, "Em720.exe"));
                // Mode 1, given the path of the jsonInfo.txt written by LoadPanoramaRoamImages.
                m_process.SetArguments($"-type 1 -Path \"{JsonPath}\"");
                m_process.SetStartShowWindow(ShowWindowFlags.ShowMaximized);
                m_process.Start();
            }
            catch (Exception e)
            {
                CloseProcess();
                Debug.LogWarning("启动 Em720 失败: " + e.Message);
            }
            finally
            {
                m_coroutine = null;
            }
        }

        string FindAPPInstallationPath()
        {
            // Returns "" when the key is absent or access is refused; callers treat "" as not
            // installed.
            string path = "";
            try
            {
                var Key = Registry.LocalMachine.OpenSubKey(INSTALL_REG_VALUE, false);
                if (Key != null)
                {
                    path = Key.GetValue(INSTALL_REG_KEY).ToString();
                }
            }
            catch (SecurityException e)
            {
                Debug.LogWarning("e " + e.Message);
                Debug.LogWarning("The APP installation path is not find!");
            }
            return path;
        }

        void OnConfirmSuccess(GameObject obj)
        {
            // Buttons are told apart by GameObject name; any click, including "NoBtn", hides the
            // box.
            switch (obj.name)
            {
                case "YesBtn":
                    if (!string.IsNullOrEmpty(m_APPDownloadUrl))
                    {
                        Sington<WebBrowser>.Instance().Open(m_APPDownloadUrl);
                    }
                    break;

                case "NoBtn":
                    break;
            }
            Sington<UIHelper>.Instance().HideMessageBox();
        }

        string GetLocalPanoramaImgPath()
        {
            // A cache subfolder, created on demand so callers can write into it at once.
            var localPath = Path.Combine(Sington<UserHelper>.Instance().GetCacheDirectory(), string.Format("PanoramaImgs"));
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }
            return localPath;
        }

        IEnumerator CheckPlugin()
        {
            int nMain, nSubMain, nInner;
            // Product name sent with the version to the check URL.
            string checkStr = "em720";
            if (GetVersionNumber(out nMain, out nSubMain, out nInner))
            {
                m_bGetVersion = true;
            }
            else
            {
                m_bGetVersion = false;
            }
            // Formats the installed version, for example "2.3.0"; when none was found the string
            // is "0.0.0" and m_bGetVersion is false.
            string version = string.Format("{0}.{1}.{2}", nMain, nSubMain, nInner);
            var recordEvent = new CheckVersionEvent();
            // The reply arrives later through PostCheckVersion; this coroutine only starts the
            // upload and yields once.
            Sington<EventDispatcher>.Instance().RegistEventListener(recordEvent, new EventDispatcher.EventCallback(PostCheckVersion));
            ThreadHelper.CreateUploader<CheckVersion>(Sington<URLconfig>.Instance().CheckVersionUrl, checkStr, version, recordEvent);
            yield return 0;
        }

        bool GetVersionNumber(out int main, out int subMain, out int inner)
        {
            main = 0;
            subMain = 0;
            inner = 0;
            try
            {
                var Key = Registry.LocalMachine.OpenSubKey(INSTALL_REG_VALUE, false);
                if (Key != null)
                {
                    // DisplayVersion is split on dots: "2.3" gives 2, 3, 0, and "2.3.7" gives 2,
                    // 3, 7; a fourth part is ignored.
                    var temp = Key.GetValue(INSTALL_REG_VERSION).ToString().Split('.');
                    main = Int32.Parse(temp[0]);
                    subMain = Int32.Parse(temp[1]);
                    if (temp.Length > 2)
                    {
                        inner = Int32.Parse(temp[2]);
                    }
                    else
                    {
                        inner = 0;
                    }

                }
            }
            catch (SecurityException e)
            {
                Debug.LogWarning("e " + e.Message);
                Debug.LogWarning("The APP DisplayVersion path is not find!");
                return false;
            }
            // Only a main part above zero counts as found, so "0.9.1" or a missing key returns
            // false.
            if (main > 0 && subMain >= 0 && inner >= 0)
            {
                return true;
            }

            return false;

        }

        void PostCheckVersion(EventBase eventBase)
        {
            CheckVersionEvent recordEvent = eventBase as CheckVersionEvent;
            // A successful check with IsDownload means the installed viewer is missing or
            // outdated: the prompt offers the URL and nothing is launched.
            if (recordEvent.IsCheckSuccess)
            {
                if (recordEvent.IsDownload)
                {
                    m_APPDownloadUrl = recordEvent.DownloadUrl;
                    if (m_bGetVersion)
                    {
                        Sington<UIHelper>.Instance().ShowMessageBox("提示", "有新版本，请更新到新版本。", MessageBox.MessageBoxStyle.MB_YES, OnConfirmSuccess, true);
                    }
                    else
                    {
                        Sington<UIHelper>.Instance().ShowMessageBox("提示", "您还没有安装 WelraLix VR 插件，请点击确定下载安装", MessageBox.MessageBoxStyle.MB_YESNO, OnConfirmSuccess, true);
                    }
                    m_coroutine = null;
                    return;
                }
                // Without a saved payload there is nothing to load, so the request ends.
                if (m_OneKeyData == null)
                {
                    m_coroutine = null;
                    return;
                }
                // The loader coroutine is not stored; m_coroutine stays set until StartEm720
                // clears it.
                if (m_OneKeyState == OneKeyState.OneKeyVR)
                {
                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(LoadPanoramaImages(m_OneKeyData));
                }
                else if(m_OneKeyState == OneKeyState.OneKeyVRRoam)
                {
                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(LoadPanoramaRoamImages(m_OneKeyData));
                }
            }
            else
            {
                // On a failed check the request ends with a notice, and the busy flag is cleared.
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "请求下载地址失败，请重新操作", MessageBox.MessageBoxStyle.MB_YES, OnConfirmUnSuccess, true);
                m_coroutine = null;
            }
        }

        void OnConfirmUnSuccess(GameObject obj)
        {
        }
    }
}
