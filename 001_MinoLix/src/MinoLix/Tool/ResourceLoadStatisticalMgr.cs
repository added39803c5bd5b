namespace MinoLix.Tool
{
    /// <summary>
    /// Holds the resource-load statistics of the house being loaded; InitStatisticalData starts
    /// a new count before a load.
    /// </summary>
    public class ResourceLoadStatisticalMgr : Sington<ResourceLoadStatisticalMgr>
    {
        private ResourceLoadStatistical m_ResStatistical = new ResourceLoadStatistical();

        public ResourceLoadStatistical ResStatistical
        {
            get { return m_ResStatistical; }
        }

        public void InitStatisticalData()
        {
            m_ResStatistical = new ResourceLoadStatistical();
        }
    }
}
