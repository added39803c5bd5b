/*
 * Asks a server for the latest client version and turns the answer into a CheckVersionEvent. The
 * constructor stores the version type, the local version string and the event, and InitValues
 * sends the version type as the request value. AnalyseResult parses the JSON reply into the
 * protected fields. FinishUpload then reads those fields, decides through IsDownloadAPP whether a
 * newer build should be downloaded, and fills the event. The event is dispatched through the
 * EventDispatcher singleton on every path, so listeners must check IsCheckSuccess rather than
 * assume a success.
 */
using UnityEngine;

using LitJson;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.UIMgr;
using MinoLix.Net;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;
using MinoLix.UI;
using MinoLix.DownloadMgr;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Client.Gimo;

using Debug = UnityEngine.Debug;

namespace MinoLix.Impl
{
    class CheckVersion : Uploader
    {
        /// <summary>
        /// Passes 30000 as the base's second argument; the local version string is kept as given
        /// and is only split into dot-separated parts in FinishUpload.
        /// </summary>
        public CheckVersion(string url, string version_type, string currentVersion, CheckVersionEvent versionEvent) : base(url, 30000)
        {
            m_VersionType = version_type;
            m_CurrentVersion = currentVersion;
            m_CheckVersionEvent = versionEvent;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("version_type", new DataVariant(m_VersionType), true);
        }
        protected override UploadState AnalyseResult(string strRecieve)
        {
            // Null and empty replies are rejected without parsing. Every failure below also maps
            // to UpState_InvalidData, so the state alone cannot tell a bad reply from a server
            // error code.
            if (!string.IsNullOrEmpty(strRecieve))
            {
                Debug.LogWarning(strRecieve);
                try
                {
                    JsonData tmpData = JsonMapper.ToObject(strRecieve);
                    // The errorcode is compared as text after ToString, so a numeric 0 and a
                    // quoted "0" both count as success.
                    m_ErrorCode = tmpData["errorcode"].ToString();
                    if (m_ErrorCode == "0")
                    {
                        JsonData jsonObj = tmpData["data"];
                        m_Version = jsonObj["latest_version"].ToString();
                        // The int casts need integer JSON values. A missing key or a value of
                        // another type throws, and the catch below logs it; fields already
                        // assigned before the throw keep their new values.
                        m_ForceUpdate = (int)jsonObj["force_update"];
                        m_DownloadUrl = jsonObj["download_url"].ToString();
                        m_CurrentVersionState = (int)jsonObj["state"];
                        m_strMsg = jsonObj["msg"].ToString();
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        Debug.Log("errorcode:" + tmpData["errorcode"].ToString() + "_msg:" + tmpData["msg"].ToString());
                        // The server message goes into the inherited m_strError; this path leaves
                        // m_Version and the other data fields untouched.
                        m_strError = tmpData["msg"].ToString();
                        return UploadState.UpState_InvalidData;
                    }                  
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Recieve wrong information about checkversion, exception occurs: " + ex.Message);
                }
                return UploadState.UpState_InvalidData;
            }
            else
            {
                return UploadState.UpState_InvalidData;
            }
        }

        protected override void FinishUpload(UploadState eState)
        {
            // Starts as false, so a failed upload state and any path that never reaches an
            // explicit success dispatch the event marked as failed.
            m_CheckVersionEvent.IsCheckSuccess = false;
            try
            {
                if (eState == UploadState.UpState_Success)
                {
                    m_CheckVersionEvent.VersionState = m_CurrentVersionState;
                    // Type em720 with state STATE_ENABLE compares versions here, whatever
                    // m_ForceUpdate holds. Type em720 with any other state falls to the else
                    // branch and reaches its inner else. There it reports success with the
                    // message, and the check at the end skips the window title.
                    if (m_VersionType == "em720" && m_CurrentVersionState == (int)CurrentVersionState.STATE_ENABLE)
                    {
                        // A null m_CurrentVersion makes Split throw; the catch then leaves
                        // IsCheckSuccess false, and the event is still dispatched.
                        string[] currentVersion = m_CurrentVersion.Split('.');
                        if (!string.IsNullOrEmpty(m_Version) && !string.IsNullOrEmpty(m_DownloadUrl))
                        {
                            string[] versionNumber = m_Version.Split('.');
                            // Both versions need at least three dot-separated parts. With fewer,
                            // IsCheckSuccess stays false and the event's download fields keep
                            // their earlier values.
                            if (versionNumber.Length >= 3 && currentVersion.Length >= 3)
                            {
                                m_bIsDownload = IsDownloadAPP(versionNumber, currentVersion);
                                m_CheckVersionEvent.IsCheckSuccess = true;
                                m_CheckVersionEvent.IsDownload = m_bIsDownload;
                                m_CheckVersionEvent.DownloadUrl = m_DownloadUrl;
                                m_CheckVersionEvent.Msg = m_strMsg;
                            }
                        }
                    }
                    else
                    {
                        // Other types compare versions only when the state is enabled and
                        // m_ForceUpdate equals NeedUpdate.NODCE_UPDATE; this path sets no Msg on
                        // the event.
                        if (m_CurrentVersionState == (int)CurrentVersionState.STATE_ENABLE && m_ForceUpdate == (int)NeedUpdate.NODCE_UPDATE)
                        {
                            string[] currentVersion = m_CurrentVersion.Split('.');
                            if (!string.IsNullOrEmpty(m_Version) && !string.IsNullOrEmpty(m_DownloadUrl))
                            {
                                string[] versionNumber = m_Version.Split('.');
                                if (versionNumber.Length >= 3 && currentVersion.Length >= 3)
                                {
                                    m_bIsDownload = IsDownloadAPP(versionNumber, currentVersion);
                                    m_CheckVersionEvent.IsCheckSuccess = true;
                                    m_CheckVersionEvent.IsDownload = m_bIsDownload;
                                    m_CheckVersionEvent.DownloadUrl = m_DownloadUrl;
                                }
                            }
                        }
                        else
                        {
                            // Any other state or force-update value counts as a successful check
                            // with no download decision, so IsDownload and DownloadUrl keep
                            // whatever the event already held.
                            m_CheckVersionEvent.IsCheckSuccess = true;
                            m_CheckVersionEvent.Msg = m_strMsg;
                        }

                        // Runs after either inner branch for types other than em720, even when the
                        // version comparison left IsCheckSuccess false.
                        if (m_VersionType != "em720")
                        {
                            PcWindowsSetting.SetWindowTitle(m_title);                            
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[CheckVersion.FinishUpload] exception : " + ex.Message);
                m_CheckVersionEvent.IsCheckSuccess = false;
            }
            finally
            {
                // Placed in finally so the event goes out after success, after a skipped
                // comparison and after an exception alike.
                Sington<EventDispatcher>.Instance().DispatchEvent(m_CheckVersionEvent);
            }         
        }
        /// <summary>
        ///  判断app更新包版本是否比本地版本新
        /// </summary>
        private bool IsDownloadAPP(string[] versionNumber, string[] currentVersion)
        {
            int newestMainVersion = 0, mainVersion = 0, newestMiddleVersion = 0, middleVersion = 0, newestaSmallVersion = 0, smallVersion = 0;
            int newestbuild = 0, build = 0;

            // If any of the first three parts fails to parse, in either version, the method
            // returns true, so an unreadable version leads to a download. The || chain stops at
            // the first failure.
            if (!int.TryParse(currentVersion[0], out mainVersion)
                || !int.TryParse(versionNumber[0], out newestMainVersion)
                || !int.TryParse(currentVersion[1], out middleVersion)
                || !int.TryParse(versionNumber[1], out newestMiddleVersion)
                || !int.TryParse(currentVersion[2], out smallVersion)
                || !int.TryParse(versionNumber[2], out newestaSmallVersion))
            {
                return true;
            }
            // The fourth part is parsed only when both versions have one; otherwise build and
            // newestbuild stay 0 and are never compared.
            if (versionNumber.Length >= 4 && currentVersion.Length >= 4)
            {
                if (!int.TryParse(currentVersion[3], out build)
                   || !int.TryParse(versionNumber[3], out newestbuild))
                {
                    return true;
                }
            }

            if (mainVersion > newestMainVersion)
            {
                return false;
            }
            else if (mainVersion < newestMainVersion)
            {
                return true;
            }
            else
            {
                if (middleVersion > newestMiddleVersion)
                {
                    return false;
                }
                else if (middleVersion < newestMiddleVersion)
                {
                    return true;
                }
                else
                {
                    if (smallVersion > newestaSmallVersion)
                    {
                        return false;
                    }
                    else if (smallVersion < newestaSmallVersion)
                    {
                        return true;
                    }
                    else
                    {
                        if (versionNumber.Length >= 4 && currentVersion.Length >= 4)
                        {
                            if (build > newestbuild)
                            {
                                return false;
                            }
                            else if (build < newestbuild)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The server-reported state, compared with CurrentVersionState.STATE_ENABLE and copied to
        /// the event as VersionState.
        /// </summary>
        protected int m_CurrentVersionState;
        protected string m_strMsg;
        /// <summary>
        /// Compared with NeedUpdate.NODCE_UPDATE only for version types that do not take the em720
        /// branch.
        /// </summary>
        protected int m_ForceUpdate;
        protected bool m_bIsDownload;
        private CheckVersionEvent m_CheckVersionEvent;
        private string m_VersionType = "";
        protected string m_ErrorCode = "";
        protected string m_Version = "";
        protected string m_CurrentVersion = "";
        protected string m_DownloadUrl = "";
        /// <summary>
        /// Passed to PcWindowsSetting.SetWindowTitle for version types other than em720.
        /// </summary>
        private string m_title = "Roomcraft Cloud";
    }
}
