using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// Counts the long operations under way (loading, saving) and shows the waiting canvas
    /// ("WaitingCanvas" under the UI root) while the count is above zero. Each Push must be matched
    /// by one Pop; a Pop at zero is ignored.
    /// </summary>
    public class WaitingViewMgr : Sington<WaitingViewMgr>
    {
        private int m_nCount = 0;

        public int Count
        {
            get { return m_nCount; }
        }

        public void PushWaitingStack()
        {
            m_nCount++;
            if (1 == m_nCount)
            {
                ShowWaiting(true);
            }
        }

        public void PopWaitingStack()
        {
            if (m_nCount <= 0)
            {
                return;
            }
            m_nCount--;
            if (0 == m_nCount)
            {
                ShowWaiting(false);
            }
        }

        private void ShowWaiting(bool bShow)
        {
            GameObject root = GameObject.Find("UIRoot");
            Transform waiting = null == root ? null : root.transform.Find("WaitingCanvas");
            if (null != waiting)
            {
                waiting.gameObject.SetActive(bShow);
            }
        }
    }
}
