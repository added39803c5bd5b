namespace MinoLix.Game
{
    /// <summary>
    /// A link a house file carries to a file kept on the server: its URL and its type (0 the
    /// screenshot; 100 plus a floor index a floor's background image).
    /// </summary>
    public class LinkInfo
    {
        public string m_strUrl;
        public int m_nType;

        public LinkInfo(string strUrl, int nType)
        {
            m_strUrl = strUrl;
            m_nType = nType;
        }

        public string GetUrl()
        {
            return m_strUrl;
        }
    }
}
