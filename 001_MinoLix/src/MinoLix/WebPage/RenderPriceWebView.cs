using System;
using MinoLix.Tool;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The price page of a render job: shown with the task and the number of pictures, it answers
    /// the render panel's callback with (true, task) when the user confirms and (false, null) when
    /// the user closes it. Recharging opens the page's link in the system browser.
    /// </summary>
    public class RenderPriceWebView : WebView
    {
        private RenderTask m_task;
        private int m_nNum;
        private Action<bool, object> m_callback;

        public override string WebName
        {
            get { return "render_price_url"; }
        }

        /// <summary>
        /// The job to price and how many pictures it makes; the callback gets the user's answer.
        /// </summary>
        public void Init(RenderTask task, int num, Action<bool, object> callback)
        {
            m_task = task;
            m_nNum = num;
            m_callback = callback;
            IsRefreshOnShow = false;
        }

        protected override void OnShow()
        {
            base.OnShow();
            LoadUrl(m_pageInfo.Url + "&engine=" + m_task.Engine + "&level=" + m_task.Level + "&num=" + m_nNum);
        }

        public void OnClickClose(JSONNode node)
        {
            Answer(false, null);
        }

        public void OnClickRender(JSONNode node)
        {
            Answer(true, m_task);
        }

        /// <summary>
        /// node[0] is the address of the recharge page.
        /// </summary>
        public void OnClickRecharge(JSONNode node)
        {
            Sington<WebBrowser>.Instance().Open((string)node[0]);
        }

        private void Answer(bool bSuccess, object data)
        {
            // The callback is used once: a second click after the answer does nothing.
            Action<bool, object> callback = m_callback;
            m_callback = null;
            if (callback != null)
            {
                callback(bSuccess, data);
            }
        }
    }
}
