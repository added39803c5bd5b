using MinoLix.UIMgr;
using MinoLix.WebPage;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.Tests.Edit3D
{
    /// <summary>
    /// A page's MH_ call (through GlobalJSFunctions) reaching the view above its browser; the
    /// backend's page list reaching the desktop's page is in StartTests.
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
