using System.Collections.Generic;
using System.IO;
using MinoLix.AutoSaveMgr;
using MinoLix.Game.HouseManager;
using MinoLix.StatMgr;
using MinoLix.Tool;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The page of auto-saved houses offered after a crash. Opening one (node[0] its house id,
    /// node[1] the saved pack's path) loads it and hands its id to House.InitHouseGuid /
    /// InitPlanGuid, so the house keeps its identity; the ids of crashed houses are kept, so
    /// AutoSaveManager leaves their auto-saves until they are saved again. The page is sent the
    /// crashed houses on request (SendData); deleting removes a house's auto-save folder, ignoring
    /// turns its crash log into an ignore flag, so it is no longer offered.
    /// </summary>
    public class AutoSaveWebView : WebView
    {
        private string m_strOpenHouseId;
        private List<string> m_lstHouseIdCrashOrNoSave;

        public override string WebName
        {
            get { return "auto_save_url"; }
        }

        /// <summary>
        /// The id of the auto-saved house being opened; null when none.
        /// </summary>
        public string GetOpenHouseId()
        {
            return m_strOpenHouseId;
        }

        public void ResetOpenHouseId()
        {
            m_strOpenHouseId = null;
        }

        /// <summary>
        /// The ids of the houses whose auto-save folders hold a crash log, newest first, read once;
        /// the list is the view's own, so a caller removing an id removes it here.
        /// </summary>
        public List<string> GetHouseIdCrashOrNoSave()
        {
            if (m_lstHouseIdCrashOrNoSave == null)
            {
                m_lstHouseIdCrashOrNoSave = new List<string>();
                foreach (DirectoryInfo dir in Sington<AutoSaveManager>.Instance().GetExistCrashLogDirectory())
                {
                    m_lstHouseIdCrashOrNoSave.Add(dir.Name);
                }
            }
            return m_lstHouseIdCrashOrNoSave;
        }

        public void ClickOpenBtn(JSONNode node)
        {
            m_strOpenHouseId = node[0].Value.ToString();
            Sington<UIHelper>.Instance().ShowAutoSaveWebView(false);
            Sington<House>.Instance().SetLoadingPath(node[1].Value.ToString());
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.LoadHpackState));
        }

        /// <summary>
        /// The page's request for its data: it is sent the crashed houses as an array of
        /// {"id", "time", "file"} (the folder's name, its last write time and its newest
        /// auto-saved pack, "" when it holds none) through editorClient_setAutoSaveData.
        /// </summary>
        public void SendData(JSONNode node)
        {
            List<JSONNode> houses = new List<JSONNode>();
            foreach (DirectoryInfo dir in Sington<AutoSaveManager>.Instance().GetExistCrashLogDirectory())
            {
                FileInfo[] packs = dir.GetFiles("backups_*.hpack");
                Sington<AutoSaveManager>.Instance().SortFilesByTime(packs);
                Dictionary<string, JSONNode> house = new Dictionary<string, JSONNode>();
                house["id"] = dir.Name;
                house["time"] = dir.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                house["file"] = packs.Length > 0 ? packs[0].FullName : "";
                houses.Add(new JSONNode(house));
            }
            CallFunction("editorClient_setAutoSaveData", new JSONNode(houses));
        }

        /// <summary>
        /// node[0] is the house id whose auto-save folder is deleted.
        /// </summary>
        public void ClickDeleteBtn(JSONNode node)
        {
            DeleteHouse(node[0].Value.ToString());
        }

        public void ClickDeleteAllBtn(JSONNode node)
        {
            foreach (DirectoryInfo dir in Sington<AutoSaveManager>.Instance().GetExistCrashLogDirectory())
            {
                DeleteHouse(dir.Name);
            }
        }

        /// <summary>
        /// node[0] is the house id whose crash is ignored: its crash log goes and an ignore flag
        /// stays, so the auto-save is kept but no longer offered.
        /// </summary>
        public void ClickIgnoreBtn(JSONNode node)
        {
            string strId = node[0].Value.ToString();
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Sington<UserHelper>.Instance().GetAutoSaveDirectory(), strId));
            if (!dir.Exists)
            {
                return;
            }
            foreach (FileInfo crash in dir.GetFiles("*crash*"))
            {
                crash.Delete();
            }
            File.WriteAllText(Path.Combine(dir.FullName, "IgnoreFlag"), "");
            GetHouseIdCrashOrNoSave().Remove(strId);
        }

        private void DeleteHouse(string strId)
        {
            string strDir = Path.Combine(Sington<UserHelper>.Instance().GetAutoSaveDirectory(), strId);
            if (Directory.Exists(strDir))
            {
                Directory.Delete(strDir, true);
            }
            GetHouseIdCrashOrNoSave().Remove(strId);
        }
    }
}
