using MinoLix.Manager.ConfigMgr;

namespace MinoLix.NatureLanguage
{
    /// <summary>
    /// The program's texts by number, read from the [Text] section of the NatureLanguage config
    /// file (key: the number). A missing number gives "" (logged by ConfigFileMgr).
    /// </summary>
    public class NatureLanguageManager : Sington<NatureLanguageManager>
    {
        public string GetText(int nId)
        {
            return Sington<ConfigFileMgr>.Instance().GetValue("NatureLanguage", "Text", nId.ToString());
        }
    }
}
