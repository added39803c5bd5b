using MinoLix.UIMgr;
using MinoLix.WebPage;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.Tests.Edit3D
{
    /// <summary>
    /// The backend's page list reaching a bound web view under its WebName, the page loading in
    /// the view's browser when the view shows, a refused list changing nothing, and a page's MH_
    /// call (through GlobalJSFunctions) reaching the view above its browser.
    /// </summary>
    public class WebPageTests
    {
        public class ProbeWebView : WebView
        {
            public override string WebName
            {
                get { return "edit3d_probe_url"; }
            }
        }

        [Fact]
        public void PageListReachesViewWhichLoadsItOnShow()
        {
            const string strUrl = "http://127.0.0.1:18480/files/probe.html?a=1";
            UIController ui = new UIController();
            ProbeWebView view = ui.Bind<ProbeWebView>("ProbeWebCanvas", null, false);
            ui.Tick(0f);

            Sington<WebPageManager>.Instance().SetPages("{\"errorcode\":\"0\",\"msg\":\"ok\",\"data\":{\"edit3d_probe_url\":"
                + "{\"url\":\"" + strUrl + "\",\"title\":\"Probe\",\"width\":800,\"height\":600}}}");
            Assert.Equal("Probe", view.PageInfo.TitleName);
            Assert.Equal(600f, view.PageInfo.PageSize.y);
            Assert.Equal("", view.BrowserURL);

            ui.ShowView(typeof(ProbeWebView), true, ShowManner.OverLapped);
            ui.Tick(0f);
            Assert.Equal(strUrl, view.BrowserURL);

            Sington<WebPageManager>.Instance().SetPages("{\"errorcode\":\"1\",\"msg\":\"no\",\"data\":\"\"}");
            Assert.Equal(strUrl, Sington<WebPageManager>.Instance().GetAllPageInfo()["edit3d_probe_url"].Url);
        }

        [Fact]
        public void PageCallReachesTheViewAboveItsBrowser()
        {
            UIController ui = new UIController();
            ProbeWebView view = ui.Bind<ProbeWebView>("ProbeCallCanvas", null, false);
            ui.ShowView(typeof(ProbeWebView), true, ShowManner.OverLapped);
            Browser browser = view.GetComponentInChildren<Browser>();
            int nLoads = 0;
            browser.onLoad += delegate (JSONNode result) { nLoads++; };

            GlobalJSFunctions.Init();
            Assert.True(browser.FireFunction("MH_Reload", null));
            Assert.Equal(1, nLoads);
            Assert.False(browser.FireFunction("MH_NoSuchFunction", null));
        }
    }
}
