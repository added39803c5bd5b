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
    /// AutoSaveManager leaves their auto-saves until they are saved again.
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
    }
}
